namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Routes
{
    using System;
    using Quest.FastData;
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.ServiceBroker;
    using Quest.Toad.Notification;
    using Quest.Toad.Trl;

    /// <summary>
    /// Grid page listing the routes of the selected database, with drop action.
    /// </summary>
    public class ServiceBrokerRoutesControl : ServiceBrokerBaseObjectControl
    {
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return ServiceBrokerRouteListTrl.GetTrl(connection, databaseName);
        }

        internal override int ObjectIcon
        {
            get { return 837; }
        }

        /// <summary>
        /// Only rows that match a listed object can be altered or dropped.
        /// </summary>
        protected override bool IsAlterableObject(int objectRowHandle)
        {
            return GetTrlByRowHandle(objectRowHandle) != null;
        }

        /// <summary>
        /// A route has no editor: its address is altered in the TCP/IP address dialog.
        /// </summary>
        protected override void AddBarLinks()
        {
            toolbar.ItemLinks.Add(barButtonAlter);
            toolbar.ItemLinks.Add(barButtonDrop);
            toolbar.ItemLinks.Add(barButtonRefresh);
        }

        protected override void AlterObjectClicked()
        {
            ServiceBrokerRouteTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl == null)
            {
                return;
            }
            RouteProperties properties = new RouteProperties(trl, true);
            using (TCPIPAddressForm form = new TCPIPAddressForm { Address = properties.Address })
            {
                if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                properties.Address = form.Address;
            }
            string script = properties.GetScript();
            ScriptEngineHelper.ExecuteWNotification(ref script, Connection, this, new NotificationInfoCollection(new NotificationInfo(ObjectActivity.Edit, trl, script)));
            DoRefresh();
        }

        protected override void DropObjectClicked()
        {
            ServiceBrokerRouteTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                // Drop goes through Alter with the drop action entry, so the drop form receives
                // the selected object as an existing one.
                BaseDoeForm.Alter(GetDropActionEntry(), new ITrl[] { trl });
            }
        }

        /// <summary>
        /// Finds the listed object of a grid row; null for an invalid handle or no match.
        /// </summary>
        private ServiceBrokerRouteTrl GetTrlByRowHandle(int rowHandle)
        {
            ServiceBrokerRouteListTrl list = SqlTrl as ServiceBrokerRouteListTrl;
            if (list == null)
            {
                return null;
            }
            FastRow row = Grid.GridView.GetRow(rowHandle) as FastRow;
            if (row == null)
            {
                return null;
            }
            string owner = DoeUtils.ReadSqlStringField(row, "Owner");
            string name = DoeUtils.ReadSqlStringField(row, "Route Name");
            foreach (ServiceBrokerRouteTrl trl in list.GetTrls())
            {
                if (trl.Parser.DatabaseObject == name && trl.Parser.Extra[1] == owner)
                {
                    return trl;
                }
            }
            return null;
        }

        /// <summary>
        /// The shared drop form, opened through its Alter entry.
        /// </summary>
        private ActionEntry GetDropActionEntry()
        {
            return GetActionEntry("ServiceBrokerRoutes", "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter");
        }
    }
}
