/*
 * Shows a database's event notifications in a grid and opens the create, alter and drop forms for
 * them. GetTrl supplies the list trl that the base class then exposes as SqlTrl. SetData binds
 * that trl's notification list to the grid, and alter and drop map the focused grid row back to
 * its own trl by name. Each action chooses an action entry key and passes it to the base
 * GetActionEntry under the object type "ServiceBrokerEventNotification".
 */
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification {
    public partial class ServiceBrokerEventNotificationsControl : ServiceBrokerBaseObjectControl {
        public ServiceBrokerEventNotificationsControl() {
            InitializeComponent();
        }

        protected override SqlTrl GetTrl(Quest.Toad.Db.IConnection connection, string databaseName) {
            return ServiceBrokerEventNotificationListTrl.GetTrl(connection, databaseName);
        }

        /// <summary>
        /// Every row is treated as alterable; the row handle is not inspected.
        /// </summary>
        protected override bool IsAlterableObject(int objectRowHandle) {
            return true;
        }

        protected override void CreateObjectClicked() {
            // Create passes the list trl itself, since no single notification is selected yet.
            BaseDoeForm.Create(GetActionEntry(EnumActionType.Create), base.SqlTrl);
        }

        protected override void AlterObjectClicked() {
            // Nothing opens when the focused row is not an EventNotification or no trl has a
            // matching name.
            ServiceBrokerEventNotificationTrl trl = GetEventNotificationTrlByRowHandle(Grid.GridView.FocusedRowHandle);

            if (trl != null) {
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Alter), new ITrl[] { trl });
            }
        }

        protected override void DropObjectClicked() {
            ServiceBrokerEventNotificationTrl trl = GetEventNotificationTrlByRowHandle(Grid.GridView.FocusedRowHandle);

            if (trl != null) {
                // Opened the same way as alter; only the action entry differs, and it selects the
                // drop form.
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Drop), new ITrl[] { trl });
            }
        }

        /// <summary>
        /// Matches the row's Name against each trl's Parser.DatabaseObject and returns the first
        /// hit, so duplicate names resolve to the earliest trl in GetTrls order; returns null when
        /// nothing matches.
        /// </summary>
        private ServiceBrokerEventNotificationTrl GetEventNotificationTrlByRowHandle(int rowHandle) {
            EventNotification eventNotification = Grid.GridView.GetRow(rowHandle) as EventNotification;

            if (eventNotification != null) {
                ServiceBrokerEventNotificationListTrl trls = base.SqlTrl as ServiceBrokerEventNotificationListTrl;

                foreach (ServiceBrokerEventNotificationTrl trl in trls.GetTrls()) {
                    if (eventNotification.Name == trl.Parser.DatabaseObject) {
                        return trl;
                    }
                }
            }

            return null;
        }

        protected override void SetData() {
            // Hard cast: throws InvalidCastException if SqlTrl is not the list trl returned by
            // GetTrl.
            Grid.DataSource = (((ServiceBrokerEventNotificationListTrl) base.SqlTrl).GetDatabaseNotificationList());
        }

        override internal int ObjectIcon {
            get { return 838; }
        }

        /// <summary>
        /// Alter and Drop get their own keys; every other value, Create included, falls through to
        /// the create entry.
        /// </summary>
        private ActionEntry GetActionEntry(EnumActionType actionType) {
            string actionEntryKey;

            if(actionType == EnumActionType.Alter) {
                actionEntryKey = "Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.EventNotificationEditForm.Alter";
            } else if(actionType == EnumActionType.Drop) {
                actionEntryKey = "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter";
            } else {
                actionEntryKey = "Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.EventNotificationEditForm.Create";
            }

            return GetActionEntry("ServiceBrokerEventNotification", actionEntryKey);
        }
    }
}
