/*
 * Shows the federations of one database in a grid view. The constructor sets help, name and the
 * static Sql that Init builds for SqlAzure with version string 10.25. It binds @DatabaseName to
 * the schema segment of the TRL and subscribes to QueryDone. When the query finishes, the handler
 * renames captions, hides the raw type columns and adds a computed TypeStr column. CreateControl
 * reuses or creates a FederationViewControl. CreateChildTrl turns each row into a
 * DatabaseFederationsTrl. GetTrlLocator stores the database name in the Schema segment, which the
 * constructor reads back as the parameter value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Quest.FastData;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    /// <summary>
    /// Represents a list of Databases trl.
    /// </summary>
    internal sealed class DatabaseFederationListTrl : SSShowListTrl
    {
        #region Static Sql Definitions

        static Quest.Toad.Db.Sql databaseFederationListSql;
        #endregion

        public DatabaseFederationListTrl(string trl, IConnection conn) : base(trl, conn, new ShowTrlCallback(CreateControl),
            new CreateTrlCallback(CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Databases\\Databases.htm";

            Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Federations");

            // Copies the static query, so Init has to run before construction.
            Sql = databaseFederationListSql;

            // The schema segment carries the database name. For example, GetTrl(conn, "Sales")
            // builds a locator with Schema "Sales", and the query then runs with @DatabaseName =
            // "Sales".
            Parameters = new object[] {
                                          new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema)
                                      };

            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = this.FastTable;
            // Nothing is changed when no table was produced or it has no columns.
            if (table != null && table.Columns.Count > 0)
            {
                // Column edits and row writes are bracketed by BeginLoadData and EndLoadData.
                table.BeginLoadData();

                FastUtil.RenameCaption(table, "federation_id", Global.GetString(typeof(DatabaseFederationsTrl), "Federation ID"));
                FastUtil.RenameCaption(table, "federation_name", Global.GetString(typeof(DatabaseFederationsTrl), "Federation Name"));
                FastUtil.RenameCaption(table, "distribution_name", Global.GetString(typeof(DatabaseFederationsTrl), "Distribution Name"));
                FastUtil.HideColumn(table, "distribution_type");
                FastUtil.HideColumn(table, "type_name");
                FastUtil.HideColumn(table, "type_length");
                FastUtil.HideColumn(table, "type_precision");
                FastUtil.HideColumn(table, "type_scale");

                // Hidden columns stay in the collection, so type_name is still found here.
                int column = table.Columns.IndexOf("type_name");

                // Adding one places TypeStr directly after type_name; for example, type_name at
                // index 4 puts TypeStr at 5.
                table.Columns.Insert(column += 1, new FastColumn("TypeStr", typeof(string)));
                FastUtil.RenameCaption(table, "TypeStr", Global.GetString(typeof(DatabaseGrantsTrl), "Datatype"));

                foreach (FastRow row in table.Rows)
                {
                    // Combines the hidden type name, length, precision and scale into one display
                    // string, using 0 for any unreadable numeric field.
                    row["TypeStr"] = Utils.DatatypeToExtendedName((string)row["type_name"],
                        DoeUtils.ReadIntField(row, "type_length", 0), DoeUtils.ReadIntField(row, "type_precision", 0),
                        DoeUtils.ReadIntField(row, "type_scale", 0));
                }

                table.EndLoadData();
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // CheckControl hands back either the old control or a new one.
            FederationViewControl control = FederationViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));

            // Only a newly created control gets its layout adjusted.
            if (control != oldControl)
                InitializeControl(control);

            // The TRL is assigned every time, including when the old control is reused.
            control.Trl = trl;

            return control;
        }

        /// <summary>
        /// This method encapsulates the data in a live cache
        /// subclass and returns it back.
        /// </summary>
        /// <param name="data">
        /// The data to be encapsulated
        /// </param>
        /// <returns>
        /// The encapsulated data
        /// </returns>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        #region Static

        public static void Init()
        {
            databaseFederationListSql = new Sql(typeof(DatabaseFederationListTrl),
                "DatabaseFederationList", "List Federations", Quest.Toad.SqlServer.Query.Databases.AzureFederationList, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Creates a child Trl of the trl this object represents
        /// </summary>
        /// <param name="parent">The parent TRL</param>
        /// <param name="row">The data</param>
        /// <returns>the newly constructed TRL</returns>
        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            // The child copies the parent path and replaces Extra with an empty first element and
            // the second result column, read by position as a string.
            string trlString = new TrlParser(parent)
            {
                Extra = new string[] { string.Empty, (string)row[1] }
            }.Trl;

            DatabaseFederationsTrl ret = new DatabaseFederationsTrl(trlString, parent.Connection);
            // The description is derived from the child's own parsed path.
            ret.Description = Utils.GetDbObjectDescription(ret.Parser);
            return ret;
        }

        private static void InitializeControl(FederationViewControl gridViewControl)
        {
            gridViewControl.AdjustLayout();
        }

        public static DatabaseFederationListTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trl = GetTrlLocator(iconnection, databaseName);
            DatabaseFederationListTrl objectsTrl = new DatabaseFederationListTrl(trl, iconnection);
            return objectsTrl;
        }

        public static string GetTrlLocator(IConnection conn, string database)
        {
            // The Type is FEDERATION and the Schema is the database name, which the constructor
            // later binds to @DatabaseName.
            return new TrlParser(conn.TypeTrl)
            {
                Type = "FEDERATION",
                Schema = database
            }.Trl;
        }
        #endregion
    }
}
