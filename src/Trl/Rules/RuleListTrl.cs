/*
 * Lists the rules of one database and turns each result row into a child item for that rule. The
 * query comes from a static Sql object that Init fills with version variants, and the constructor
 * binds the database name from Parser.Schema. Version checks on the connection choose which date
 * columns and which filter type the list offers. The interface members supply fixed image, folder
 * and help values. GetRuleListTrl builds the location string and the instance in one call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Rules
{
    //##########################################################################################
    // list of rules
    //##########################################################################################
    #region RuleListTrl

    public sealed class RuleListTrl : LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        /// <summary>
        /// Set only by Init; an instance built before Init runs gets a null Sql.
        /// </summary>
        internal static Sql ruleListSql;

        // constructor
        public RuleListTrl(string trl,
              IConnection conn)
            : base(trl, conn)
        {
            Sql = ruleListSql;
            // set up the parameters
            Parameters = new object[] {
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema)
            };
        }

        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Rules");
            }
        }

        public override string Description
        {
            get
            {
                // Without a database in the parser the base text is used. Otherwise the localized
                // name is followed by the database, so "Rules" and a database named Sales give
                // "Rules Sales" under the untranslated format.
                return Parser.Schema == null ?
                    base.Description :
                    Global.GetString(typeof(RuleListTrl), "{0} {1}", Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            // The child location reuses this parser but replaces the object with the row's Name.
            // It puts the row's Owner at Extra index 1 and leaves index 0 empty, so rows must
            // carry string Name and Owner columns.
            return new RuleTrl(new TrlParser(this)
                  {
                      DatabaseObject = (string)row["Name"],
                      Extra = new string[] { string.Empty, (string)row["Owner"] }
                  }.Trl,
                  Connection);
        }

        public override System.Collections.Generic.List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                System.Collections.Generic.List<TrlExtraColumn> ret = base.ExtraColumnsAvailable;
                // Version 9 and later expose create_date and modify_date; older servers expose
                // only crdate, so no modification date is offered there.
                if (this.Connection.Version.Major >= 9)
                {
                    ret.Add(new SimpleExtraColumn(Global.GetString(typeof(RuleListTrl), "Creation Date"), "create_date", false));
                    ret.Add(new SimpleExtraColumn(Global.GetString(typeof(RuleListTrl), "Modification Date"), "modify_date", false));
                }
                else
                {
                    ret.Add(new SimpleExtraColumn(Global.GetString(typeof(RuleListTrl), "Creation Date"), "crdate", false));
                }
                return ret;
            }
        }

        public override System.Type FilterInfoType
        {
            get
            {
                // Uses the same version split as the extra columns: major 9 and up gets the 2005
                // filter info type, and anything lower gets the 2K one.
                if (this.Connection.Version.Major >= 9)
                {
                    return typeof(Quest.Toad.SqlServer.Filter.SqlServer2005FilterInfo);
                }
                else
                {
                    return typeof(Quest.Toad.SqlServer.Filter.SqlServer2KFilterInfo);
                }
            }
        }

        #region ITrlImages Members

        public int ImageIndex
        {
            get { return 127; }
        }

        public int SelectedImageIndex
        {
            // The selected and normal states share one image.
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

		#endregion

        #region ITrlType implementation

        public bool Filtering
        {
            get
            {
                return true;
            }
        }

        public bool InSchema
        {
            get { return true; }
        }

        public string ParentDescription
        {
            get { return @"Programmability"; }
        }

        public string SubFolder
        {
            get { return null; }
        }

        #endregion

        #region ITrlHelpTopic implementation
        public string HelpTopic
        {
            get { return @"Rules\Define_Rule_Properties.htm"; }
        }

        public string HelpFile
        {
            get { return @"TS20.chm"; }
        }
        #endregion

        #region INITIALIZATION

        public static void Init()
        {
            // Only SqlServer variants, tagged 8.0 and 9.0, are registered here.
            ruleListSql = new Sql(typeof(RuleListTrl), "ListRules", "List Rules", Query.Rules.RuleList2K, "SqlServer", "8.0");
            ruleListSql.Add(Query.Rules.RuleList2005, "SqlServer", "9.0");
    }

        public static RuleListTrl GetRuleListTrl(IConnection connection, string databaseName)
        {
            // Builds the location from the connection's TypeTrl with Type "RULE" and the database
            // stored as Schema, the same slot the constructor reads for @DatabaseName.
            return new RuleListTrl(new TrlParser(connection.TypeTrl) { Type = "RULE", Schema = databaseName }.Trl, connection);
        }
        #endregion
    }
    #endregion
}
