/*
 * Declares the transfer event handler shape and the six transfer steps, numbered 0 to 5 in
 * declared order.
 */
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL
{
    delegate void TransferEventHandler(object sender, TransferEventArgs e);
    enum TransferSteps
    {
        AddConnectionParamsToPackage,
        AddDatabaseObjectsToPackage,
        SavePackageToServer,
        CreateAgentJob,
        ScheduleAgentJob,
        ExecuteAgentJob
    }
    
}
