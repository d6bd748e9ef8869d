/*
 * Reads the host's Windows version through the xp_msver extended procedure and exposes its major
 * and minor parts. The locator comes from the connection's parser with Type set to HOST, and
 * InSchema returns false. Init registers the same command twice: owned by dbo for version 8.0 and
 * by sys for 9.0. Both version properties parse only the first result row and return -1 when there
 * is none.
 */
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.SQLParser;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using System;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    /// <summary>
    /// Load version of Windows
    /// </summary>
    public sealed class WindowsVersionTrl : SqlTrl
    {
        /// <summary>
        /// Construct a WindowsVersionTrl and attach it to a server.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="conn"></param>
        public WindowsVersionTrl(string uri, IConnection conn) : base(uri, conn)
        {
            Sql = sqlStatement;
        }

        #region init
        private static Sql sqlStatement = new Sql(typeof(WindowsVersionTrl), "LoadsVersionOfWindows",
                "Loads version of Microsoft Windows");

        /// <summary>
        /// {0} is the schema that owns the procedure, filled in by Init with dbo or sys;
        /// [WindowsVersion] asks for that single entry.
        /// </summary>
        private static string query = "EXEC master.{0}.xp_msver [WindowsVersion]";

        /// <summary>
        /// Init
        /// </summary>
        public static void Init()
        {
            sqlStatement.Add(string.Format(query, "dbo"), "SqlServer", "8.0");
            sqlStatement.Add(string.Format(query, "sys"), "SqlServer", "9.0");
        }
        #endregion

        /// <summary>
        /// Encapsulated data in the kernel.
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Encapsulated data</returns>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Returning false marks this object as outside any database schema, which matches its
        /// HOST-level locator.
        /// </summary>
        public override bool InSchema { get { return false; } }

        /// <summary>
        /// Return windows major version
        /// </summary>
        public int WinMajorVersion
        {
            get
            {
                int results = -1;
                // With an empty result, -1 is returned without parsing.
                if (FastTable.Rows.Count > 0)
                {
                    // Character_Value of the first row holds the version text that SQLParser turns
                    // into a number.
                    results = SQLParser.GetWindowsMajorVersion(DoeUtils.ReadSqlStringField(FastTable.Rows[0], "Character_Value"));
                }
                return results;
            }
        }
        /// <summary>
        /// Return windows minor version
        /// </summary>
        public int WinMinorVersion
        {
            get
            {
                int results = -1;
                if (FastTable.Rows.Count > 0)
                {
                    results = SQLParser.GetWindowsMinorVersion(DoeUtils.ReadSqlStringField(FastTable.Rows[0], "Character_Value"));
                }
                return results;
            }
        }


        /// <summary>
        /// Return WindowsVersionTrl
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static WindowsVersionTrl GetWindowsVersionTrl(IConnection connection)
        {
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "HOST";
            // String concatenation calls the parser's ToString, taken after Type was set to HOST;
            // unlike the catalog factories, this one does not invalidate the cache.
            WindowsVersionTrl result = new WindowsVersionTrl(parser + "/WINDOWSVERSION", connection);
            return result;
        }
    }
}
