/*
 * Lists the system data types and turns each row into a SysDatatypeTrl whose location always
 * points at the master database. It follows the same pattern as the other list classes here: Init
 * fills the shared query, the constructor attaches it, and fetched rows are wrapped in a
 * SqlServerListCache. Unlike the symmetric key and UDDT lists, it binds no query parameters, so
 * the database in the location only feeds the description.
 */
using System.Collections.Generic;
using System.Text;

using Quest.FastData;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Filter;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.SystemDataTypes
{
    public sealed class SysDatatypeListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        /// <summary>
        /// Private and shared; null until Init runs, so constructing an instance first assigns null
        /// to Sql.
        /// </summary>
        private static Sql systemDataTypesListSql;

        public SysDatatypeListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = systemDataTypesListSql;
        }

        #region Accessors
        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("System Data Types");
            }
        }

        public override string Description
        {
            get
            {
                // Falls back to the base text when the location carries no database; otherwise the
                // name and database are joined with the "{0} {1}" pattern.
                if (Parser.Schema == null)
                    return base.Description;

                return Global.GetString(typeof(SysDatatypeListTrl), "{0} {1}", this.Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }
        #endregion Accessors

        /// <summary>
        /// Wraps the fetched data in a list cache tied to this instance.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }
        #region CreateTrl
        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);

            // The schema is forced to master whatever database this list was opened under.
            parser.Schema = "master";
            parser.DatabaseObject = (string)row["Name"];
            // Slot 0 stays empty and slot 1 carries the row's Owner, the same Extra layout that
            // UddtListTrl builds.
            parser.Extra = new string[] { string.Empty, (string)row["Owner"] };

            return new SysDatatypeTrl(parser.Trl, this.Connection);
        }
        #endregion CreateTrl
        #region ITrlImages Members

        public int ImageIndex
        {
            get { return 93; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        #endregion

        #region LhsListSql Members
        public bool InSchema
        {
            get { return true; }
        }

        public string ParentDescription
        {
            get
            {
                return "Programmability";
            }
        }

        public string SubFolder
        {
            get { return null; }
        }
        #endregion

        #region ITrlHelpTopic Members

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
                return "Toad.chm";
            }
        }

        #endregion

        public static void Init()
        {
            // Four query texts are registered, each paired with a connection type and version
            // string; the 2008 text is reused for SqlAzure at 10.25.
            systemDataTypesListSql = new Sql(typeof(SysDatatypeListTrl), "ListSystemDataTypes", "List System Data Types", Query.SystemDataTypes.SystemDataTypesList2K, "SqlServer", "8.0");
            systemDataTypesListSql.Add(Query.SystemDataTypes.SystemDataTypesList2005, "SqlServer", "9.0");
            systemDataTypesListSql.Add(Query.SystemDataTypes.SystemDataTypesList2008, "SqlServer", "10.0");
            systemDataTypesListSql.Add(Query.SystemDataTypes.SystemDataTypesList2008, "SqlAzure", "10.25");
        }
    }
}
