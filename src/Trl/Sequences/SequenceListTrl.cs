/*
 * Lists the sequences of one database as child nodes of a tree. The node supplies a localized name
 * and description, extra selectable columns, a filter info type, image indices, help data and
 * placement under Programmability. Instances run the shared CommonSql.ListSequences query, which
 * Init fills with a SQL Server 11.0 text, and bind the database name from the parser's Schema.
 * Each result row becomes a SequenceTrl through the static CreateTrl, which reads the row's Name
 * and Schema columns. The static helpers build the "SEQUENCE" location and collect child names.
 * They refuse connections below major version 11.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Sequences
{    
    public sealed class SequenceListTrl : LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        public SequenceListTrl(string trl, IConnection conn) : base(trl, conn)
        {
            // The Sql object is shared with other users of CommonSql; this node only points at it.
            Sql = CommonSql.ListSequences;
            Parameters = new object[] {new SqlParameter("@DatabaseName", Parser.Schema)};
        }

        public override string Name
        {
            get
            {
                return Common.Strings.GetLocalizedName("Sequences");
            }
        }

        public override string Description
        {
            get
            {
                // With a database set, Name and the database name fill the "{0} {1}" template. For
                // database "Sales" that gives the localized "Sequences" followed by "Sales".
                if (Parser.Schema == null) return base.Description;
                else return Global.GetString(GetType(), "{0} {1}", Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }

        public override List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                // Three sequence-specific columns are added to the base list; each pairs a
                // localized caption with a select expression on obj aliased with an "_lhs" suffix.
                List<TrlExtraColumn> list = base.ExtraColumnsAvailable;
				list.Add(new SimpleExtraColumn(Global.GetString(GetType(), "Creation Date"), "obj.create_date as [DateCreated_lhs]"));
				list.Add(new SimpleExtraColumn(Global.GetString(GetType(), "Modification Date"), "obj.modify_date as [DateModified_lhs]"));
				list.Add(new SimpleExtraColumn(Global.GetString(GetType(), "Current Value"), "obj.current_value as [current_value_lhs]"));
                return list;
            }
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            // Delegates to the static overload so row-to-node mapping is the same inside and
            // outside this class.
            return CreateTrl(row, Connection, Parser.Schema);
        }

        protected override string FilterString
        {
            get
            {
                return "WHERE";
            }
        }

        public override Type FilterInfoType
        {
            get
            {
                // Version 9 or later selects the 2005-style filter info and anything lower the 2K
                // one; a version 11 server therefore gets SysObject2005FilterInfo.
                if (Connection.Version.Major >= 9)
                    return typeof(SysObject2005FilterInfo);
                return typeof(SysObject2KFilterInfo);
            }
        }

        #region ITrlImages Members
        public int ImageIndex
        {
            get
            {
                return 106;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                // The selected state reuses the normal image.
                return ImageIndex;
            }
        }

        public int StateImageIndex
        {
            get
            {
                return -1;
            }
        }
        #endregion

		#region ITrlType Members
        /// <summary>
        /// These values place the node inside a database schema tree, under a "Programmability"
        /// parent with no subfolder.
        /// </summary>
        public bool InSchema
        {
            get { return true; }
        }

        public string ParentDescription
        {
            get { return "Programmability"; }
        }

        public string SubFolder
        {
            get { return null; }
        }
        #endregion

        #region ITrlHelpTopic Members

        public string HelpTopic
        {
            get { return "2042"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        #endregion

        public static void Init()
        {
            // Sequences are registered only for SQL Server 11.0 and later, and the factory
            // methods admit the same versions.
            CommonSql.ListSequences.Add(Query.Sequence.SequenceList2012, "SqlServer", "11.0");
        }

        public static string GetSequenceListTrlLocation(IConnection conn, string database)
        {
            // The location starts from the connection's TypeTrl. Its type is "SEQUENCE" and the
            // database goes in the Schema slot, the same slot the constructor reads back.
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "SEQUENCE";
            parser.Schema = database;
            return parser.Trl;
        }

        public static SequenceListTrl GetSequenceListTrl(IConnection conn, string database)
        {
            // Returns null rather than a node for a missing connection or a server below version
            // 11.
            if (conn == null || conn.Version.Major < 11) return null;
            return new SequenceListTrl(GetSequenceListTrlLocation(conn, database), conn);
        }

        /// <summary>
        /// The row must hold string values in "Name" and "Schema"; the casts throw on DBNull.
        /// </summary>
        public static SequenceTrl CreateTrl(FastRow row, IConnection iconnection, string database)
        {
            string sequenceName = (string) row["Name"];
            string sequenceSchema = (string) row["Schema"];

            return SequenceTrl.GetSequenceTrl(iconnection, database, sequenceSchema, sequenceName);

        }

        public static List<string> GetSequenceNameList(IConnection conn, string database)
        {
            // Returns null, not an empty list, for a missing connection or a server below version
            // 11.
            if (conn == null || conn.Version.Major < 11) return null;
            // Each child's DatabaseObject is taken as the sequence name, in the order GetTrls
            // returns the children.
            SequenceListTrl listTrl = new SequenceListTrl(GetSequenceListTrlLocation(conn, database), conn);

            List<string> sequenceNames = new List<string>();

            foreach (ITrl trl in listTrl.GetTrls())
            {
                sequenceNames.Add(trl.Parser.DatabaseObject);
            }

            return sequenceNames;
        }
    }
}
