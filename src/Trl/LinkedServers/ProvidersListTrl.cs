/*
 * Lists the OLE DB providers known to a SQL Server connection as a browsable trl. The list query
 * is registered per server version in Init and assigned to every instance by the constructor. Each
 * result row becomes a ProviderTrl through CreateTrl, addressed by the provider name and carrying
 * its description. The static helpers build a PROVIDER-typed trl location from a connection and
 * wrap it in a new list trl.
 */
using System;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    /// <summary>
    /// Declares the extra Description column and reports itself as not shown in the schema tree.
    /// </summary>
    public sealed class ProvidersListTrl : SqlTrl, ITrlType, ITrlExtraColumnsAvailable
    {
        #region static members

        /// <summary>
        /// Populated by Init; instances created before Init runs get a null query.
        /// </summary>
        private static Sql providerListSql;

        #endregion

        #region constructors

        public ProvidersListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // All instances share the same version-keyed query object rather than a copy.
            base.Sql = providerListSql;
        }
        #endregion

        #region ITrl Members

        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Providers");
            }
        }
        #endregion

        #region SqlTrl overrides

        /// <summary>
        /// Wraps query results in a SqlServerListCache tied to this trl.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            SqlServerListCache listData = new SqlServerListCache(this, data);
            return listData;
        }

        /// <summary>
        /// The provider name is stored as the trl's Schema part, so the child location is this
        /// list's trl with Schema replaced by the row's name.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);
            parser.Schema = (string)row[ConstStrings.SqlTrlColumnName_Name];
            ProviderTrl provider = new ProviderTrl(parser.Trl, Connection);
            provider.Description = (string)row[ConstStrings.SqlTrlColumnName_Description];

            return provider;
        }
        #endregion

        #region ITrlExtraColumnsAvailable Members

        /// <summary>
        /// A new list is built on every access, offering one optional Description column mapped to
        /// the description field.
        /// </summary>
        public System.Collections.Generic.List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                return new System.Collections.Generic.List<TrlExtraColumn>(
                    new TrlExtraColumn[] 
                    {
                        new SimpleExtraColumn(Global.GetString(typeof(ProvidersListTrl), "Description"), ConstStrings.SqlTrlColumnName_Description, false)
                    });
            }
        }

        #endregion

        #region ITrlType Members

        /// <summary>
        /// Whether to show this trl in the schema.
        /// </summary>
        public bool InSchema
        {
            // Always false, so this list is kept out of schema displays.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The parent description
        /// </summary>
        public string ParentDescription
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Typically used if there is a group of trl with the same type.
        /// </summary>
        public string SubFolder
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region static methods

        /// <summary>
        ///Initialize the static query
        /// </summary>
        public static void Init()
        {
            // Providers2K serves 8.0 servers and Providers2005 is added for 9.0.
            providerListSql = new Sql(typeof(ProvidersListTrl), "ListProviders", "List Providers", Query.LinkedServers.Providers2K, "SqlServer", "8.0");
            providerListSql.Add(Query.LinkedServers.Providers2005, "SqlServer", "9.0");
        }

        /// <summary>
        /// Get the ProvidersListTrl object of a connection.
        /// </summary>
        /// <param name="itrl">An ITrl interface.</param>
        /// <returns>A ProvidersListTrl object.</returns>
        public static ProvidersListTrl GetProvidersListTrl(ITrl itrl) 
        {
            // Only the connection of the given trl is used; its location and other state are
            // ignored.
            return GetProvidersListTrl(itrl.Connection);
        }

        /// <summary>
        /// Get the ProvidersListTrl object of a IConnection object.
        /// </summary>
        /// <param name="connection">The IConnection.</param>
        /// <returns>A ProvidersListTrl object.</returns>
        public static ProvidersListTrl GetProvidersListTrl(IConnection connection)
        {
            // Each call builds a fresh trl; no cached instance is reused.
            string trlLocation = GetProvidersListTrlLocation(connection);
            ProvidersListTrl trl = new ProvidersListTrl(trlLocation, connection);

            return trl;
        }
        /// <summary>
        /// Get the ProvidersListTrl's trl string
        /// </summary>
        /// <param name="connection">The IConnection.</param>
        /// <returns>A string value</returns>
        public static string GetProvidersListTrlLocation(IConnection connection)
        {
            // Starts from the connection's base parser and only sets the type to PROVIDER, leaving
            // schema and object empty.
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "PROVIDER";
            return parser.Trl;
        }
        #endregion
    }
}
