namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.RemoteServiceBindings
{
    using System;
    using Quest.FastData;
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.ServiceBroker;
    using Quest.Toad.Trl;

    /// <summary>
    /// Grid page listing the remote service bindings of the selected database, with drop action.
    /// </summary>
    public class ServiceBrokerRemoteBindingServicesControl : ServiceBrokerBaseObjectControl
    {
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return ServiceBrokerRemoteBindingServiceListTrl.GetTrl(connection, databaseName);
        }

        internal override int ObjectIcon
        {
            get { return 836; }
        }

        /// <summary>
        /// Only rows that match a listed object can be altered or dropped.
        /// </summary>
        protected override bool IsAlterableObject(int objectRowHandle)
        {
            return GetTrlByRowHandle(objectRowHandle) != null;
        }

        /// <summary>
        /// These objects have no editor here, so only drop and refresh are offered.
        /// </summary>
        protected override void AddBarLinks()
        {
            toolbar.ItemLinks.Add(barButtonDrop);
            toolbar.ItemLinks.Add(barButtonRefresh);
        }

        protected override void DropObjectClicked()
        {
            ServiceBrokerRemoteBindingServiceTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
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
        private ServiceBrokerRemoteBindingServiceTrl GetTrlByRowHandle(int rowHandle)
        {
            ServiceBrokerRemoteBindingServiceListTrl list = SqlTrl as ServiceBrokerRemoteBindingServiceListTrl;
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
            string name = DoeUtils.ReadSqlStringField(row, "Remote Service Binding Name");
            foreach (ServiceBrokerRemoteBindingServiceTrl trl in list.GetTrls())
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
            return GetActionEntry("ServiceBrokerRemoteServiceBindings", "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter");
        }
    }
}
