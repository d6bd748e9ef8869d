/*
 * Loads instance-level settings for a SQL Server instance, using query texts for "8.0" and "9.0"
 * that Init registers. Because the constructor is private, GetTrl obtains the instance through
 * TrlHelperWTrlType as a property-type object, with the private CreateTrl as its factory. Results
 * are wrapped in a DBObjectLiveCache.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
    /// <summary>
    /// Trl for Server Instance Settings
    /// </summary>
    public sealed class ServerInstanceSettingsTrl : SqlTrl, IBaseTrlCreator<ServerInstanceSettingsTrl>
    {
        /// <summary>
        /// Shared query, null until Init runs and copied into each instance by the constructor.
        /// </summary>
        private static Sql _serverRootPathPropsSql;

        #region Overrides
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion

        #region GetTrl
        /// <summary>
        /// Gets trl directly using underlying parser
        /// </summary>
        /// <param name="baseTrl">Trl.</param>
        /// <returns>Server Instance Settings Trl.</returns>
        public static ServerInstanceSettingsTrl GetTrl(ITrl baseTrl)
        {
            // The helper receives CreateTrl, which is the only path to the private constructor.
            var trl = TrlHelperWTrlType<ServerInstanceSettingsTrl>.GetIndependentObjectTrl(baseTrl, ToadObjectType.Prop, CreateTrl);
            return trl;
        }
        #endregion

        private static ServerInstanceSettingsTrl CreateTrl(String sURI, IConnection iconnection)
        {
            var trl = new ServerInstanceSettingsTrl(sURI, iconnection);

            return trl;
        }

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">trl string</param>
        /// <param name="conn">Connection object</param>
        private ServerInstanceSettingsTrl(String trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = _serverRootPathPropsSql;
        }
        #endregion

        #region Init
        public static void Init()
        {
            _serverRootPathPropsSql = new Sql(typeof(ServerInstanceSettingsTrl), "ServerInstanceSettings", "MS SQL Server Instance Properties", Query.ServerProperties.ServerInstanceSettings2K, "SqlServer", "8.0");
            // The 2005 text is added for "9.0" next to the 2K text for "8.0".
            _serverRootPathPropsSql.Add(Query.ServerProperties.ServerInstanceSettings2005, "SqlServer", "9.0");
        }
        #endregion
    }
}
