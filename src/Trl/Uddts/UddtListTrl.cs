/*
 * Lists the UDDTs of one database and builds a UddtTrl for each row. Each UddtTrl receives a
 * UddtTrlData filled from the row's CLRType, TableType and BaseType columns. The constructor binds
 * the shared query from Init, with the database name from Parser.Schema as @DatabaseName.
 * Connection.Version.Major drives two choices. From major version 9 the owner is read from a
 * column named Schema and SqlServer2005FilterInfo is reported. Below that, the owner comes from
 * Owner and SqlServer2KFilterInfo is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

using Quest.FastData;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Filter;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    public sealed class UddtListTrl : LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        /// <summary>
        /// Shared by all instances and null until Init runs; internal, so other classes in the
        /// assembly can reach it.
        /// </summary>
        internal static Sql uddtListSql;

        public UddtListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = uddtListSql;

            // The database part of the location becomes the only query parameter.
            this.Parameters = new object[]{new SqlParameter("@DatabaseName", Parser.Schema)};
        }

        #region Accessors
        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("UDDTs");
            }
        }

        public override string Description
        {
            get
            {
                if (Parser.Schema == null)
                    return base.Description;

                return Global.GetString(typeof(UddtListTrl), "{0} {1}", this.Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }
        #endregion Accessors

        #region EncapsulateData
        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }
        #endregion EncapsulateData

        #region CreateTrl
        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);

            // For example, a connection with major version 10 reads row["Schema"], one with major
            // version 8 reads row["Owner"]; the value lands in Extra[1] after an empty slot 0.
            string ownerColumn = Connection.Version.Major >= 9 ? "Schema" : "Owner";

            parser.DatabaseObject = (string)row["Name"];
            parser.Extra = new string[] { string.Empty, (string)row[ownerColumn] };

            // These unboxing casts require CLRType and TableType to come back as non-null booleans
            // and BaseType as a string, from every query variant.
            UddtTrlData data = new UddtTrlData();
            data.IsCLRType = (bool)row["CLRType"];
            data.IsTableType = (bool)row["TableType"];
            data.BaseType = (string)row["BaseType"];

            return new UddtTrl(parser.Trl, Connection, data);
        }
        #endregion CreateTrl

        #region FilterInfo Type
        public override Type FilterInfoType
        {
            get
            {
                // The filter info type follows the same version split as the owner column in
                // CreateTrl.
                if (Connection.Version.Major >= 9)
                    return typeof(SqlServer2005FilterInfo);
                return typeof(SqlServer2KFilterInfo);
            }
        }
        #endregion FilterInfo Type

        #region ITrlImages Members

        public int ImageIndex
        {
            get { return 563; }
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
                return @"UDDTs\UDDTs.htm";
            }
        }

        public string HelpFile
        {
            get
            {
                return "TS20.chm";
            }
        }

        #endregion

        #region Core Methods
        public static void Init()
        {
            // Four variants are registered, each with a connection type and version string; Azure
            // connections get their own text at 10.25.
            uddtListSql = new Sql(typeof(UddtListTrl), "ListUDDTs", "List UDDTs", Query.Uddts.UddtList2K, "SqlServer", "8.0");
            uddtListSql.Add(Query.Uddts.UddtList2005, "SqlServer", "9.0");
            uddtListSql.Add(Query.Uddts.UddtList2008, "SqlServer", "10.0");
            uddtListSql.Add(Query.Uddts.AzureUddtList1_0, "SqlAzure", "10.25");
        }

        public static UddtListTrl GetUddtListTrl(IConnection connection, string database)
        {
            // Builds a location with type UDDT and the database as Schema from the connection's
            // TypeTrl.
            return new UddtListTrl(new TrlParser(connection.TypeTrl) { Type = "UDDT", Schema = database }.Trl, connection);
        }
        #endregion CoreMethods
    }
}
