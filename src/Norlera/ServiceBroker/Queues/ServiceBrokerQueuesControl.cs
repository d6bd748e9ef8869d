namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues
{
    using System;
    using Quest.FastData;
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.ServiceBroker;
    using Quest.Toad.Trl;

    /// <summary>
    /// Grid page listing the queues of the selected database, with create, alter and drop actions.
    /// </summary>
    public class ServiceBrokerQueuesControl : ServiceBrokerBaseObjectControl
    {
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return ServiceBrokerQueueListTrl.GetTrl(connection, databaseName);
        }

        internal override int ObjectIcon
        {
            get { return 835; }
        }

        /// <summary>
        /// Only rows that match a listed object can be altered or dropped.
        /// </summary>
        protected override bool IsAlterableObject(int objectRowHandle)
        {
            return GetTrlByRowHandle(objectRowHandle) != null;
        }

        protected override void CreateObjectClicked()
        {
            BaseDoeForm.Create(GetActionEntry(EnumActionType.Create), SqlTrl);
        }

        protected override void AlterObjectClicked()
        {
            ServiceBrokerQueueTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Alter), new ITrl[] { trl });
            }
        }

        protected override void DropObjectClicked()
        {
            ServiceBrokerQueueTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                // Drop goes through Alter with the drop action entry, so the drop form receives
                // the selected object as an existing one.
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Drop), new ITrl[] { trl });
            }
        }

        /// <summary>
        /// Finds the listed object of a grid row; null for an invalid handle or no match.
        /// </summary>
        private ServiceBrokerQueueTrl GetTrlByRowHandle(int rowHandle)
        {
            ServiceBrokerQueueListTrl list = SqlTrl as ServiceBrokerQueueListTrl;
            if (list == null)
            {
                return null;
            }
            FastRow row = Grid.GridView.GetRow(rowHandle) as FastRow;
            if (row == null)
            {
                return null;
            }
            string schema = DoeUtils.ReadSqlStringField(row, "Schema");
            string name = DoeUtils.ReadSqlStringField(row, "Queue Name");
            foreach (ServiceBrokerQueueTrl trl in list.GetTrls())
            {
                if (trl.Parser.DatabaseObject == name && trl.Parser.Extra[1] == schema)
                {
                    return trl;
                }
            }
            return null;
        }

        /// <summary>
        /// Alter and Drop have their own entries; every other action type falls back to Create.
        /// </summary>
        private ActionEntry GetActionEntry(EnumActionType actionType)
        {
            string id;
            if (actionType == EnumActionType.Alter)
            {
                id = "Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.QueueEditForm.Alter";
            }
            else if (actionType == EnumActionType.Drop)
            {
                id = "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter";
            }
            else
            {
                id = "Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.QueueEditForm.Create";
            }

            return GetActionEntry("ServiceBrokerQueues", id);
        }
    }
}
