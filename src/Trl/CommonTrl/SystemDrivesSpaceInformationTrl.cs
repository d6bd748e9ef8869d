/*
 * Reads free-space figures for the server's drives through a TRL that takes no query parameters.
 * Instances come only from GetSystemDrivesSpaceInformationTrl. It builds the location from the
 * connection's TypeTrl with the DRIVESSPACEINFO type and passes it to the private constructor.
 * Init registers the single 8.0 query.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.CommonTrl
{
    /// <summary>
    /// TRL for getting information about system drives space
    /// </summary>
    public class SystemDrivesSpaceInformationTrl : SSSqlTrl
    {
        static Sql sqlStatement = new Sql( typeof( SystemDrivesSpaceInformationTrl ), "SystemDrivesSpaceInformation", "Information about system drives space" );

        /// <summary>
        /// Private so that each instance goes through the factory, which supplies a properly built
        /// location.
        /// </summary>
        private SystemDrivesSpaceInformationTrl( string location, IConnection connection )
            : base( location, connection ) {
            Sql = sqlStatement;
        }

        private static string GetSystemDrivesSpaceInformationTrlLocation( IConnection connection)
        {
            // The location depends only on the connection, so no schema or object part is set and
            // no parameters are needed.
            TrlParser trlParser = new TrlParser( connection.TypeTrl );
            trlParser.Type = "DRIVESSPACEINFO";
            return trlParser.Trl;
        }

        public static SystemDrivesSpaceInformationTrl GetSystemDrivesSpaceInformationTrl( IConnection connection )
        {
            string location = GetSystemDrivesSpaceInformationTrlLocation( connection);
            return new SystemDrivesSpaceInformationTrl( location, connection );
        }

        public static void Init() {
            sqlStatement.Add( CommonQueries.SystemDrivesSpaceInformation, "SqlServer", "8.0" );
        }

    }
}
