/*
 * Lists a database's Service Broker message types in a grid and opens create, alter and drop forms
 * for them. Rows come from ServiceBrokerMessageTypesListTrl. Alter and drop map the focused row
 * back to its ServiceBrokerMessageTypeTrl by name, and GetActionEntry picks the form for each
 * action.
 */
using System;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.ActionManagement;
using Quest.Toad.Trl;
using Quest.Toad.Doe;
using DevExpress.XtraGrid.Views.Base;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes
{
    public class ServiceBrokerMessageTypesControl : ServiceBrokerBaseObjectControl
    {
        #region Base methods

        protected override SqlTrl GetTrl(Db.IConnection connection, string databaseName)
        {
            return ServiceBrokerMessageTypesListTrl.GetTrl(connection, databaseName);
        }

        protected override void CreateObjectClicked()
        {
            BaseDoeForm.Create(GetActionEntry(EnumActionType.Create), SqlTrl);
        }

        /// <summary>
        /// Only rows whose Id is above 14 count as alterable, so Id 14 gives false and Id 15 gives
        /// true. A handle with no FastRow also gives false.
        /// </summary>
        protected override bool IsAlterableObject(int objectRowHandle)
        {
            FastRow row = Grid.GridView.GetRow(objectRowHandle) as FastRow;

            return row != null && DoeUtils.ReadSqlInt32Field(row, "Id") > 14;
        }

        protected override void AlterObjectClicked()
        {
            ITrl trl = GetMessageTypeTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Alter), new ITrl[] { trl });
            }
        }

        /// <summary>
        /// Drop also goes through BaseDoeForm.Alter. The drop form is chosen by the action entry,
        /// not by this method.
        /// </summary>
        protected override void DropObjectClicked()
        {
            ITrl trl = GetMessageTypeTrlByRowHandle(Grid.GridView.FocusedRowHandle);
            if (trl != null)
            {
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Drop), new ITrl[] { trl });
            }
        }

        /// <summary>
        /// Compares the row's name cell with each child's Parser.DatabaseObject using
        /// case-sensitive equality and returns the first match. It returns null when there is no
        /// row or no match. SqlTrl must be the list trl from GetTrl, because the result of the cast
        /// is not checked.
        /// </summary>
        private ServiceBrokerMessageTypeTrl GetMessageTypeTrlByRowHandle(int rowHandle)
        {
            FastRow row = Grid.GridView.GetRow(rowHandle) as FastRow;
            if (row != null)
            {
                string name = (string)row["Message Type Name"];
                ServiceBrokerMessageTypesListTrl trl = SqlTrl as ServiceBrokerMessageTypesListTrl;
                foreach (ServiceBrokerMessageTypeTrl searchTrl in trl.GetTrls())
                {
                    if (searchTrl.Parser.DatabaseObject == name)
                    {
                        return searchTrl;
                    }
                }
            }
            return null;
        }

        internal override int ObjectIcon
        {
            get { return 834; }
        }

        #endregion Base methods

        /// <summary>
        /// Gets the action entry matching target database product version
        /// </summary>
        /// <param name="actionType">Type of the action.</param>
        /// <returns>Selected ActionEntry</returns>
        private ActionEntry GetActionEntry(EnumActionType actionType)
        {
            string id;

            // Every action other than Alter or Drop, Create included, maps to the create form id.
            // The id is then looked up under the ServiceBrokerMessageTypes group.
            if (actionType == EnumActionType.Alter)
            {
                id = "Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes.MessageTypesEditForm.Alter";
            }
            else if (actionType == EnumActionType.Drop)
            {
                id = "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter";
            }
            else
            {
                id = "Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes.MessageTypesEditForm.Create";
            }

            return GetActionEntry("ServiceBrokerMessageTypes", id);
        }
    }
}
