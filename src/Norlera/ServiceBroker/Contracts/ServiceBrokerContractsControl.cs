/*
 * Lists the Service Broker contracts of one database in a grid and opens create, alter or drop
 * forms for them. The list TRL returned by GetTrl is also what SetData binds to the grid and what
 * GetContractTrlByRowHandle searches. That search turns a focused row back into its own contract
 * TRL before it is passed to a form. Each button handler picks its form through GetActionEntry.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts
{
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Trl.ServiceBroker;
    using Quest.Toad.Trl;

    public class ServiceBrokerContractsControl : ServiceBrokerBaseObjectControl
    {
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return ServiceBrokerContractListTrl.GetTrl(connection, databaseName);
        }
        
        protected override void SetData()
        {
            this.Grid.DataSource = ((ServiceBrokerContractListTrl)base.SqlTrl).GetContractList();
        }

        protected override bool IsAlterableObject(int objectRowHandle)
        {
            var contract = this.Grid.GridView.GetRow(objectRowHandle) as ServiceBrokerContract;

            // A row is alterable only when it is a contract with an Id above 6. Id 7 qualifies and
            // Id 6 does not; a row that is not a contract is never alterable.
            return contract != null && contract.Id > 6;
        }

        protected override void CreateObjectClicked()
        {
            BaseDoeForm.Create(GetActionEntry(EnumActionType.Create), SqlTrl);
        }

        internal override int ObjectIcon
        {
            get { return 832; }
        }
        
        protected override void AlterObjectClicked()
        {
            ServiceBrokerContractTrl contractTrl = GetContractTrlByRowHandle(this.Grid.GridView.FocusedRowHandle);
            if (contractTrl != null)
            {
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Alter), contractTrl);
            }
        }

        protected override void DropObjectClicked()
        {
            ServiceBrokerContractTrl contractTrl = GetContractTrlByRowHandle(this.Grid.GridView.FocusedRowHandle);
            if (contractTrl != null)
            {
                // Dropping also goes through BaseDoeForm.Alter. Only the Drop action entry
                // differs, so the drop form receives the matched contract TRL.
                BaseDoeForm.Alter(GetActionEntry(EnumActionType.Drop), contractTrl);
            }
        }

        private ServiceBrokerContractTrl GetContractTrlByRowHandle(int rowHandle)
        {
            var contract = this.Grid.GridView.GetRow(rowHandle) as ServiceBrokerContract;
            if (contract != null)
            {
                var trl = SqlTrl as ServiceBrokerContractListTrl;
                foreach (ServiceBrokerContractTrl contrTrl in trl.GetTrls())
                {
                    // A TRL matches when its parsed object name equals the contract name and its
                    // second Extra entry equals the contract owner. The first match wins. Null
                    // comes back when the row is not a contract or nothing matches, and the click
                    // handlers then do nothing.
                    if (contrTrl.Parser.DatabaseObject == contract.ContractName && contrTrl.Parser.Extra[1] == contract.Owner)
                    {
                        return contrTrl;
                    }
                }
            }
            return null;
        }
        
        private ActionEntry GetActionEntry(EnumActionType actionType)
        {
            string ce;
            if (actionType == EnumActionType.Alter)
            {
                ce = "Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts.ContractsEditForm.Alter";
            }
            else if (actionType == EnumActionType.Drop)
            {
                ce = "Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2.Alter";
            }
            else
            {
                // Any action type other than Alter or Drop, Create included, maps to the create
                // form.
                ce = "Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts.ContractsEditForm.Create";
            }

            return GetActionEntry("ServiceBrokerContracts", ce);
        }
    }
}
