/*
 * Shows server-level Service Broker event notifications in a grid and opens create, alter or drop
 * forms for them. GetTrl builds a ServiceBrokerServerEventNotificationListTrl from the connection,
 * and SetData binds that list to the grid. Alter and drop first find the per-notification trl that
 * matches the focused row by name, then pass it with an action entry to BaseDoeForm. Create passes
 * the list trl itself.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.ServerLevel
{
    public partial class ServiceBrokerServerEventNotification : ServiceBrokerBaseObjectControl
    {
        public ServiceBrokerServerEventNotification()
        {
            InitializeComponent();
        }

        #region Base Norlera Members

        protected override void CreateObjectClicked()
        {
            BaseDoeForm.Create(GetActionEntry(EnumActionType.Create), SqlTrl);
        }

        protected override void AlterObjectClicked()
        {
            // Nothing happens when no trl matches the focused row, so an empty grid or a
            // non-notification row opens no form.
            ServiceBrokerServerEventNotificationTrl trl = GetEventNotificationTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Alter), trl);
            }
        }

        protected override void DropObjectClicked()
        {
            ServiceBrokerServerEventNotificationTrl trl = GetEventNotificationTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                // The drop action goes through BaseDoeForm.Alter as well; the Drop action entry is
                // what selects the drop form.
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Drop), trl);
            }
        }

        /// <summary>
        /// The match is by name: the row's Name is compared with each child trl's
        /// Parser.DatabaseObject, and the first equal one is returned. Null comes back when the row
        /// is not an EventNotification or no name matches.
        /// </summary>
        private ServiceBrokerServerEventNotificationTrl GetEventNotificationTrlByRowHandle( int rowHandle )
        {
            EventNotification.EventNotification eventNotification = Grid.GridView.GetRow( rowHandle ) as EventNotification.EventNotification;
            if ( eventNotification != null )
            {
                ServiceBrokerServerEventNotificationListTrl mainTrl = SqlTrl as ServiceBrokerServerEventNotificationListTrl;
                foreach (ServiceBrokerServerEventNotificationTrl trl in mainTrl.GetTrls())
                {
                    if ( eventNotification.Name == trl.Parser.DatabaseObject )
                    {
                        return trl;
                    }
                }
            }

            return null;
        }

        #endregion

        internal override int ObjectIcon
        {
            get { return 838; }
        }

        /// <summary>
        /// The grid is filled only when SqlTrl is the list trl; otherwise the data source is left
        /// unchanged.
        /// </summary>
        protected override void SetData()
        {
            ServiceBrokerServerEventNotificationListTrl trl = SqlTrl as ServiceBrokerServerEventNotificationListTrl;
            if ( trl != null )
            {
                Grid.DataSource = trl.GetEventNotificationList();
            }
        }

        /// <summary>
        /// Event notifications here are server-level, so databaseName is not used and only the
        /// connection picks the list.
        /// </summary>
        protected override SqlTrl GetTrl( Quest.Toad.Db.IConnection connection, string databaseName )
        {
            return ServiceBrokerServerEventNotificationListTrl.GetTrl( connection );
        }

        /// <summary>
        /// Maps the action type to a form key under the ServiceBrokerEventNotification group. Alter
        /// and Drop have their own keys, and every other action type, including Create, gets the
        /// Create key.
        /// </summary>
        private ActionEntry GetActionEntry(EnumActionType actionType)
        {
            string entryKey;

            if (actionType == EnumActionType.Alter)
            {
                entryKey = "Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.EventNotificationEditForm.Alter";
            }
            else if (actionType == EnumActionType.Drop)
            {
                entryKey = "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter";
            }
            else
            {
                entryKey = "Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.EventNotificationEditForm.Create";
            }

            return GetActionEntry("ServiceBrokerEventNotification", entryKey);
        }
    }
}
