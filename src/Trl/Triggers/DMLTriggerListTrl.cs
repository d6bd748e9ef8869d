/*
 * Lists the DML triggers of one database and turns each result row into a child node. The
 * constructor binds the database name from the parsed location to a static query, which Init must
 * register first. GetTrls builds each child through DMLTriggersTrl from the row's trigger, object
 * and schema names. The static GetDMLTriggerChildTrl builds a fresh list for a database, walks its
 * children and picks one by owner and trigger name. The ITrlImages members return fixed image
 * indexes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using System.Data.SqlClient;
using Quest.Toad.Norlera;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Triggers
{
    /// <summary>
    /// Encapsulates a trigger list.
    /// </summary>
    public sealed class DMLTriggerListTrl : SSSqlTrl, ITrlImages
    {
        private static Sql triggersSql;

        public DMLTriggerListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Strings.GetLocalizedName("Triggers");
            Sql = triggersSql;
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
        }

        public int ImageIndex
        {
            get
            {
                return 113;
            }
        }
        public override TrlCollection GetTrls()
        {
            TrlCollection list = new TrlCollection();

            string triggerName, objectName, schemaName;
            // Data is cast to FastTable, so this must run only after the query has filled it. One
            // child is added per row, in row order.
            foreach (FastRow row in ((FastTable)Data).Rows)
            {
                triggerName = (string)row["TriggerName"];
                objectName = (string)row["ObjectName"];
                schemaName = (string)row["SchemaName"];

                list.Add(DMLTriggersTrl.GetDMLTriggerChildTrl(this.Connection, Parser.Schema,
                                                  schemaName, objectName, triggerName));
            }
            return list;
        }
        /// <summary>
        /// this property is inherited from ITrlImages interface
        /// </summary>
        public int SelectedImageIndex
        {
            // The selected state reuses the unselected image index.
            get { return this.ImageIndex; }
        }

        /// <summary>
        /// this property is inherited from ITrlImages interface
        /// </summary>
        public int StateImageIndex
        {
            get { return -1; }
        }


        public static void Init()
        {
            DMLTriggerListTrl.triggersSql = new Sql(typeof(DMLTriggerListTrl),
                        "TriggerList", "List all DML triggers in the database", Query.Triggers.TriggerList2K, "SqlServer", "8.0");
            DMLTriggerListTrl.triggersSql.Add(Query.Triggers.TriggerList2005, "SqlServer", "9.0");
            DMLTriggerListTrl.triggersSql.Add(Query.Triggers.AzureTriggerList1_0, "SqlAzure", "10.25");
        }

        public static ITrl GetDMLTriggerChildTrl(IConnection connection, string database, string owner, string triggerName)
        {
            // A new list node is built on every call instead of being reused.
            DMLTriggerListTrl trl = GetTrl(database, connection);
            foreach (ITrl triggerTrl in trl.GetTrls())
            {
                // String == is ordinal and case-sensitive, so owner and trigger name must match
                // exactly. The first match is returned, and null means no child matched.
                if (triggerTrl.Parser.Extra[1] == owner &&
                    triggerTrl.Parser.DatabaseObject == triggerName)
                {
                    return triggerTrl;
                }
            }

            return null;
        }

        private static string GetLocation(string databaseName, IConnection connection)
        {
            // The location starts from the connection's own type location. It is then set to the
            // TRIGGER type in the given database.
            TrlParser trl = new TrlParser(connection.TypeTrl);
            trl.Type = "TRIGGER";
            trl.Schema = databaseName;
            return trl.Trl;
        }

        public static DMLTriggerListTrl GetTrl(string databaseName, IConnection connection)
        {
            return new DMLTriggerListTrl(GetLocation(databaseName, connection), connection);
        }

    }

}
