namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Services
{
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.SqlServer.Trl.ServiceBroker;
    using Quest.Toad.Trl;

    /// <summary>
    /// Grid page listing the services of the selected database, with drop action.
    /// </summary>
    public class ServiceBrokerServicesControl : ServiceBrokerBaseObjectControl
    {
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return ServiceBrokerServiceListTrl.GetTrl(connection, databaseName);
        }

        protected override void SetData()
        {
            Grid.DataSource = ((ServiceBrokerServiceListTrl)SqlTrl).GetServiceList();
        }

        internal override int ObjectIcon
        {
            get { return 334; }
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
            ServiceBrokerServiceTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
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
        private ServiceBrokerServiceTrl GetTrlByRowHandle(int rowHandle)
        {
            ServiceBrokerServiceListTrl list = SqlTrl as ServiceBrokerServiceListTrl;
            if (list == null)
            {
                return null;
            }
            ServiceBrokerService service = Grid.GridView.GetRow(rowHandle) as ServiceBrokerService;
            if (service == null)
            {
                return null;
            }
            foreach (ServiceBrokerServiceTrl trl in list.GetTrls())
            {
                if (trl.Parser.DatabaseObject == service.ServiceName && trl.Parser.Extra[1] == service.ServiceOwner)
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
            return GetActionEntry("ServiceBrokerServices", "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter");
        }
    }
}
