namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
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
    /// Grid page listing the conversations of the selected database, with create, alter and drop actions.
    /// </summary>
    public class ServiceBrokerConversationsControl : ServiceBrokerBaseObjectControl
    {
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return ServiceBrokerConversationListTrl.GetTrl(connection, databaseName);
        }

        internal override int ObjectIcon
        {
            get { return 833; }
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
            ServiceBrokerConversationTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Alter), new ITrl[] { trl });
            }
        }

        protected override void DropObjectClicked()
        {
            ServiceBrokerConversationTrl trl = GetTrlByRowHandle(Grid.GridView.FocusedRowHandle);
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
        private ServiceBrokerConversationTrl GetTrlByRowHandle(int rowHandle)
        {
            ServiceBrokerConversationListTrl list = SqlTrl as ServiceBrokerConversationListTrl;
            if (list == null)
            {
                return null;
            }
            FastRow row = Grid.GridView.GetRow(rowHandle) as FastRow;
            if (row == null)
            {
                return null;
            }
            string name = DoeUtils.ReadSqlGuidField(row, "conversation_id").ToString();
            foreach (ServiceBrokerConversationTrl trl in list.GetTrls())
            {
                if (string.Equals(trl.Parser.DatabaseObject, name, StringComparison.OrdinalIgnoreCase))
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
                id = "Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations.ConversationEditForm.Alter";
            }
            else if (actionType == EnumActionType.Drop)
            {
                id = "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter";
            }
            else
            {
                id = "Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations.ConversationEditForm.Create";
            }

            return GetActionEntry("ServiceBrokerConversations", id);
        }
    }
}
