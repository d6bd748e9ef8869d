/*
 * Lists the resource pools of a connection under its Management node and builds the script that
 * detaches the governor's classifier function. The constructor attaches the static query that Init
 * creates, so Init has to run first. Rows are wrapped in a SqlServerListCache, and CreateTrl turns
 * each row into a PoolTrl addressed by the pool name. GetDropSql and GetDropExtraTrls both read
 * governor state through ResourcePoolStatusTrl, and both drop option properties hand out a fresh
 * ClassifierFunctionDropOptions.
 */
using System;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.ResourceGovernor;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.Trl.ResourceGovernor {
    public sealed class PoolListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlDrop, ITrlDropOption, ITrlExtraColumnsAvailable {

        /// <summary>
        /// Shared by every instance and null until Init runs, so a PoolListTrl built before Init
        /// gets a null Sql.
        /// </summary>
        private static Sql resourceGovernorListSql;

        public PoolListTrl(string trl, IConnection conn)
            : base(trl, conn) {
            Sql = resourceGovernorListSql;
            BackgroundProcessing = true;
        }

        public override string Name {
            get { return Strings.GetLocalizedName("Resource Governor"); }
        }

        protected override object EncapsulateData(object data) {
            return new SqlServerListCache(this, data);
        }

        public static void Init() {
            // Registers the pool list query for SQL Server with 9.0 as the version argument.
            resourceGovernorListSql = new Sql(typeof(PoolListTrl), "ResourcePoolListTRL",
                                              "List Resource Pools", Query.ResourceGovernor.ResourceGovernorPoolList, "SqlServer", "9.0");
        }

        /// <summary>
        /// Takes the connection's type trl and sets its Type segment to RESOURCEPOOL; the resulting
        /// trl string is the list's location.
        /// </summary>
        public static string GetResourcePoolListTrlLocation(IConnection connection) {
            TrlParser parser = new TrlParser(connection.TypeTrl);
            parser.Type = "RESOURCEPOOL";
            return parser.Trl;
        }

        public static PoolListTrl GetResourcePoolListTrl(IConnection connection) {
            PoolListTrl trl = new PoolListTrl(GetResourcePoolListTrlLocation(connection), connection);
            return trl;
        }

        #region ITrlImages Members

        public int ImageIndex {
            get { return 673; }
        }

        public int SelectedImageIndex {
            get { return ImageIndex; }
        }

        public int StateImageIndex {
            get { return -1; }
        }

        #endregion


        /// <summary>
        /// The pool name goes into the Schema segment of a trl derived from this list's own trl,
        /// and PoolObjectScriptTrl later reads it back as Parser.Schema. IsSystem and IsEnabled are
        /// read as SQL booleans and passed to the child.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row) {
            TrlParser parser = new TrlParser(this);
            parser.Schema = row["name"].ToString();

            PoolTrl trl = new PoolTrl(parser.Trl, this.Connection, DoeUtils.ReadSqlBooleanField(row, "IsSystem"), DoeUtils.ReadSqlBooleanField(row, "IsEnabled"));
            return trl;
        }

        protected override string FilterString {
            get {
                return " WHERE ";
            }
        }

        #region ITrlHelpTopic
        public string HelpTopic {
            get {
                return "Database_Browser\\Object_Explorer.htm";
            }
        }

        public string HelpFile {
            get {
                return "Toad.chm";
            }
        }
        #endregion

        #region ITrlType
        public bool InSchema {
            get { return false; }
        }

        public string ParentDescription {
            get { return Strings.GetLocalizedName("Management"); }
        }

        public string SubFolder {
            get {
                return null;
            }
        }

        #endregion

        #region ITrlExtraColumnsAvailable

        /// <summary>
        /// Builds a new empty list on each read and returns it, so no extra columns are offered.
        /// </summary>
        public System.Collections.Generic.List<TrlExtraColumn> ExtraColumnsAvailable {
            get {
                System.Collections.Generic.List<TrlExtraColumn> result = new System.Collections.Generic.List<TrlExtraColumn>();
                int manjorVersion = this.Connection.Version.Major;
                return result;
            }
        }
        #endregion


        #region ITrlDrop Members

        /// <summary>
        /// Returns null when options is null or of any other type. Otherwise the script first sets
        /// the classifier function to null and then issues RECONFIGURE so that change takes effect,
        /// and AppendGo runs after each statement with the drop script options. The script switches
        /// to master and drops the function only when DropFunction is set.
        /// </summary>
        public string GetDropSql(object options) {
            if (options == null || !(options is ClassifierFunctionDropOptions))
                return null;
            ClassifierFunctionDropOptions opt = (ClassifierFunctionDropOptions)options;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            Doe.Base.ScriptOptions scriptOptions = Doe.Base.ScriptOptions.GetScriptOptionsForDrop(this.Connection);

            sb.Append("ALTER RESOURCE GOVERNOR WITH (CLASSIFIER_FUNCTION = null)");
            ScriptUtils.AppendGo(sb, scriptOptions);

            sb.AppendLine();
            sb.Append("ALTER RESOURCE GOVERNOR RECONFIGURE");
            ScriptUtils.AppendGo(sb, scriptOptions);

            if (opt.DropFunction) {
                // The function's owner and name are read from the current governor status; the
                // function lives in master.
                ResourcePoolStatusTrl resourcePoolStatus = ResourcePoolStatusTrl.GetResourcePoolStatusTrl(this.Connection);
                sb.AppendLine();
                sb.Append("USE [master]");
                ScriptUtils.AppendGo(sb, scriptOptions);
                sb.AppendLine();

                sb.AppendFormat("DROP FUNCTION [{0}].[{1}]", resourcePoolStatus.FunctionOwner, resourcePoolStatus.FunctionName);
                ScriptUtils.AppendGo(sb, scriptOptions);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Ignores options and always returns a one-element array holding the governor status trl
        /// for this connection.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options) {
            ResourcePoolStatusTrl trl = ResourcePoolStatusTrl.GetResourcePoolStatusTrl(this.Connection);
            ITrl[] trls = new ITrl[1] { trl };
            return trls;
        }

        #endregion

        #region ITrlDropOption Members

        /// <summary>
        /// Each read creates a new options object, so changes made to an earlier instance are not
        /// seen by later reads.
        /// </summary>
        object ITrlDropOption.DropOptions {
            get {
                return new ClassifierFunctionDropOptions();
            }
        }

        object ITrlDropOption.GenerateSqlDropOptions {
            get {
                return ((ITrlDropOption)this).DropOptions;
            }
        }

        #endregion
    }
}
