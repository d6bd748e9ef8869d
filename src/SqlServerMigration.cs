/*
 * During settings migration, rewrites the stored new-connection script, replacing the source
 * settings directory path with the %APPDATADIR% token; a null script is left as it is.
 */
using System;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer
{
    public sealed class SqlServerMigration : MigrationFacility
    {
        public override void PerformMigration(MigrationCandidate source)
        {
            if (SqlServerSettings.Instance.NewConnectionScript != null)
            {
                SqlServerSettings.Instance.NewConnectionScript = SqlServerSettings.Instance.NewConnectionScript.Replace(source.SettingsDirectory, "%APPDATADIR%");
            }
        }
    }
}
