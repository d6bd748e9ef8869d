using Quest.Toad.ProjectLucy;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// The SQL Server scheme's adapter for the host's workload analysis (Project Lucy). The scheme
    /// hands it out through <see cref="SqlServerScheme.ProjectLucyAdapter"/>; SQL Server adds
    /// nothing to the host's default behaviour.
    /// </summary>
    public sealed class SqlServerProjectLucyAdapter : ProjectLucyAdapter
    {
    }
}
