namespace Quest.Toad.SqlServer.Common.SchemaModel
{
    /// <summary>
    /// Provides interface for classes that require background actions
    /// for dropping tables with keeping data.
    /// </summary>
    public interface IExtendedAlterTable
    {
        /// <summary>
        /// keepData asks for a script that keeps table data while the table is rebuilt.
        /// </summary>
        ExtendedAlterResults GetScript(bool keepData, object originalSnapshot);
    }
}
