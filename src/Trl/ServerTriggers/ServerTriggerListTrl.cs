/*
 * Lists server-level triggers and creates a child ServerTriggerTrl for each row. Init builds the
 * shared Sql with the 2005-level query for the SQL Server provider, and each constructor copies
 * it. Results are wrapped in a SqlServerListCache. CreateTrl takes Name and TriggerType from a row
 * to build the child's path and its CLR flag. The other members return fixed image, help, folder
 * and extra-column settings.
 */
using System.Collections.Generic;

using Quest.FastData; 
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query.ServerTriggers;

namespace Quest.Toad.SqlServer.Trl.ServerTriggers
{
    /// <summary>
    /// Summary description for ServerTriggerListTrl.
    /// </summary>
    public sealed class ServerTriggerListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
    {
        public ServerTriggerListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The field is copied at construction, so an instance made before Init runs keeps null
            // even after Init.
            this.Sql = serverTriggerListSql;
        }

        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Server Triggers");
            }
        }

        #region Static methods

        /// <summary>
        /// Stays null until Init assigns it; Init replaces it with a new Sql on each call.
        /// </summary>
        private static Sql serverTriggerListSql;
        public static void Init()
        {
            serverTriggerListSql = new Sql(typeof(ServerTriggerListTrl), "ListServerTriggers", "List Server Triggers"
                                , Query.ServerTriggers.ServerTriggers.ServerTriggersList2005
                                , SqlServerDatabase.PROVIDER_IDENTIFIER
                                , SqlServerDatabase.PROVIDER_VERSION_90);
        }

        #endregion

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);
            // The trigger name goes into Schema, not DatabaseObject, so the child's path carries
            // it there. The cast throws if Name holds a non-string value such as DBNull.
            parser.Schema = (string)row["Name"];

            ServerTriggerTrlData trlData = new ServerTriggerTrlData();
            // The CLR flag comes from the TriggerType text and reaches the child through
            // ServerTriggerTrlData.
            trlData.IsCLRType = Utils.CheckIfCLRType((string)row["TriggerType"]);

            return new ServerTriggerTrl(parser.Trl, this.Connection, trlData);
        }

        #region ITrlExtraColumnsAvailable Members
        /// <summary>
        /// Extra columns in hierarchy level
        /// </summary>
        public List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                // A new list is built on every read. The two columns put localized captions on the
                // create_date and modify_date fields.
                return new List<TrlExtraColumn>
                    {
                        new SimpleExtraColumn(Global.GetString(typeof(ServerTriggerListTrl), "Creation Date"), "create_date", false),
                        new SimpleExtraColumn(Global.GetString(typeof(ServerTriggerListTrl), "Modification Date"), "modify_date", false),
                    };
            }
        }
        #endregion

        #region ITrlImages Members

        public int ImageIndex
        {
            // The index is fixed at 113. SelectedImageIndex returns the same value, so the image
            // doesn't change on selection.
            get { return 113; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            // -1 is the usual index for no state image.
            get { return -1; }
        }

        #endregion

        #region ITrlType Members

        public bool InSchema
        {
            get { return false; }
        }

        public string ParentDescription
        {
            get { return Strings.GetLocalizedName("Server Objects"); }
        }

        public string SubFolder
        {
            get { return null; }
        }
        #endregion

        public string HelpTopic
        {
            get
            {
                return @"Database_Browser\Object_Explorer.htm";
            }
        }

        public string HelpFile
        {
            get
            {
                return @"Toad.chm";
            }
        }
    }
}
