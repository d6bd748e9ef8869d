using System;
using System.Data;
using Quest.FastData;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Alerts;

namespace Quest.Toad.SqlServer.Trl.Alerts
{
    /// <summary>
    /// Summary description for AlertTrl
    /// </summary>
    public sealed class AlertTrl : LhsObjectTrl, ITrlSource, ITrlDrop
    {
        #region Constructors
        /// <summary>
        /// Constructs an instance of AlertTrl.
        /// </summary>
        /// <param name="trl">The TRL location.</param>
        /// <param name="conn"></param>
        public AlertTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // For alerts the alert name lives in the schema slot of the locator, not the object
            // slot.
            Name = Parser.Schema;
        }

        /// <summary>
        /// Constructs an instance of AlertTrl which will have already had the
        /// sql statement run to fetch to the Enabled status.
        /// </summary>
        /// <param name="trl">The TRL location.</param>
        /// <param name="conn"></param>
        /// <param name="isEnabled">Defines whether this Alert is enabled or disabled</param>
        public AlertTrl(string trl, IConnection conn, bool isEnabled)
            : this(trl, conn)
        {
            AlertTrlData data = new AlertTrlData();
            data.Enabled = isEnabled;
            // Caching the enabled flag up front saves a query per alert when the list already
            // fetched it.
            CacheData(data);
        }
        #endregion

        #region LhsObjectTrl stuff

        private static Sql alertSql;

        /// <summary>
        /// Hide values from ObjectViewer and only access them with direct cast to AlertTrl
        /// </summary>
        [Serializable]
        internal sealed class AlertTrlData
        {
            public bool Enabled;
        }

        /// <summary>
        /// Alerts should not be displayed in the schema tree portion of the LHS
        /// </summary>
        public override bool InSchema
        {
            get { return false; }
        }

        /// <summary>
        /// Represents the extra information about this trl which was fetched during 
        /// the display of the RHS.
        /// </summary>
        protected override object GenerateData
        {
            get
            {
                AlertTrlData data;
                // Busy wraps only the query, and the result is returned after it is disposed.
                using (Busy busy = new Busy())
                {
                    data = new AlertTrlData();
                    // The alert name is bound as the single query parameter; alertSql must have
                    // been set by Init first.
                    using (IDataReader reader = Connection.Query(alertSql.String(Connection), Parser.Schema))
                        if (reader.Read())
                        {
                            // Column 0 must be a non-null bit; a DBNull value makes the cast
                            // throw.
                            data.Enabled = (bool)reader[0];//IsEnabled
                        }
                }
                return data;
            }
        }

        internal AlertTrlData InternalData
        {
            get { return (AlertTrlData)Data; }
        }

        protected override int GetImageIndex()
        {
            // Disabled alerts show the alert image dimmed instead of a separate image.
            int retValue = Enabled ? (int)AppImages.Alert : CompositeImageManager.CompositeImageIndex(
                EnumBWConversionMode.BWM_Dimmed, (int)AppImages.Alert);
            return retValue;
        }

        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trlCollection = new TrlCollection();
            trlCollection.Add(new AlertPropertiesTrl(Location + "/PROPERTIES", Connection));
            trlCollection.Add(new AlertObjectScriptTrl(Location + "/SCRIPT", Connection));
            return trlCollection;
        }

        protected override object EncapsulateData(object data)
        {
            return new AlertCache(this, data);
        }
        #endregion

        #region ILocatable Members

        public override string Description
        {
            get { return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Alert"), this.Name); }
            // The setter ignores the value; the description always comes from the name.
            set { }
        }

        #endregion

        /// <summary>
        /// Fetch whether this alert is enabled or disabled
        /// </summary>
        public bool Enabled { get { return InternalData.Enabled; } }

        #region ITrlSource Members
        public string Source
        {
            get
            {
                return RecreateSource; // fake
            }
        }

        public string RecreateSource
        {
            get
            {
                AlertPropertiesTrl trl = new AlertPropertiesTrl(Location + "/PROPERTIES", Connection);
                // The script is generated as a create-like properties object, with the alert name
                // set explicitly afterwards.
                AlertProperties tableProp = new AlertProperties(trl, Doe.Common.Enums.EnumActionType.CreateLike);
                tableProp.AlertName = this.Name;

                return tableProp.GetScript();
            }
        }

        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            // Single quotes are doubled for the N'' literal, e.g. O'Neil becomes N'O''Neil'.
            return string.Format("EXEC msdb.dbo.sp_delete_alert @name = N'{0}';\n", Name.Replace("'", "''"));
        }
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }
        #endregion

        #region static methods

        /// <summary>
        /// This method creates and initializes the SQL statements used to support
        ///    live data.
        /// </summary>
        public static void Init()
        {
            // Only an 8.0 statement is registered, so it is the one used on every server version.
            alertSql = new Sql(
                typeof(AlertTrl),
                "AlertData",
                "Get additional alert data",
                Quest.Toad.SqlServer.Query.Alerts.AlertData, "SqlServer",
                "8.0"
            );
        }

        public static string GetAlertTrlLocation(IConnection connection, string alertName)
        {
            TrlParser p = new TrlParser(connection.TypeTrl);
            p.Type = ObjectTypesEnum.ALERT.ToString();
            p.Schema = alertName;
            return p.Trl;
        }

        public static AlertTrl GetAlertTrl(IConnection connection, string alertName)
        {
            return new AlertTrl(GetAlertTrlLocation(connection, alertName), connection);
        }

        #endregion
    }
}
