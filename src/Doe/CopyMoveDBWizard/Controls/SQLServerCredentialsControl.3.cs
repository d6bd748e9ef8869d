namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    sealed internal partial class SQLServerCredentialsControl : Base.BaseControl
    {
    }
}
