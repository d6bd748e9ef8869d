/*
 * Loads the server-wide mapping of principals to credentials and filters it per login. The shared
 * statement is created when the type initializes, and Init adds the query for SqlServer 10.0 and
 * later. GetCredentails scans the loaded table and returns one entry for each row whose principal
 * matches the login. Locators use the CREDENTIALSMAPPING type under the connection's type locator.
 */
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Logins;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    public sealed class LoginCredentialsMappingTrl : SqlTrl
    {
        public LoginCredentialsMappingTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            // The static sqlStatement field is initialized before it is first read, even though it
            // is declared further down.
            Sql = sqlStatement;
        }

        public static void Init()
        {
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Logins.LoginCredentialsMapping2008, "SqlServer", "10.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        public List<MappedCredentialsProperties> GetCredentails(string loginName)
        {
            List<MappedCredentialsProperties> credentialList = new List<MappedCredentialsProperties>();

            foreach (FastData.FastRow row in FastTable.Rows)
            {
                string principalName = row["PrincipalName"].ToString();
                string credentialName = row["CredentialName"].ToString();
                string providerName = row["ProviderName"].ToString();
                // The comparison is case-sensitive because ignoreCase is false, so "Sales" and
                // "sales" do not match; when no row matches, the list comes back empty.
                if (string.Compare(loginName, principalName, false) == 0)
                {
                    // Every entry built here passes true as its first argument.
                    MappedCredentialsProperties mappedCredentails = new MappedCredentialsProperties(true, credentialName, providerName);
                    credentialList.Add(mappedCredentails);
                }
            }
            return credentialList;
        }

        private static Sql sqlStatement = new Sql(typeof(LoginCredentialsMappingTrl), "LoginCredentialsMapping", "Load credentials uses mapped");

        public static LoginCredentialsMappingTrl GetLoginCredentialsMappingTrl(IConnection conn)
        {
            string trl = GetLoginCredentialsMappingTrlLocator(conn);
            LoginCredentialsMappingTrl uefTrl = new LoginCredentialsMappingTrl(trl, conn);
            return uefTrl;
        }

        /// <summary>
        /// Builds the single server-level locator shared by all logins; filtering by login happens
        /// in GetCredentails.
        /// </summary>
        public static string GetLoginCredentialsMappingTrlLocator(IConnection conn)
        {
            TrlParser builder = new TrlParser(conn.TypeTrl);
            builder.Type = "CREDENTIALSMAPPING";
            return builder.Trl;
        }
    }
}
