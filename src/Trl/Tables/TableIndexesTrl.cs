/*
 * Shows the indexes of one table in a master-detail grid and makes an IndexTrl child for each row.
 * The constructor binds the shared DescribeTableIndexes query, which Init fills per provider and
 * version, to the database, owner and table taken from the parser's Schema, Extra[1] and
 * DatabaseObject. When the query returns, OnQueryDone hides raw columns, adds a PK icon column and
 * a readable type column, and fills both row by row. CreateControl hooks the grid's cell drawing
 * and the focused-row properties and description callbacks. GetTableIndexTrl finds a child by
 * name, rebuilding its lookup only when the child collection changes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Controls;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    /// <summary>
    /// Summary description for TableIndexesTrl.
    /// </summary>
    public sealed class TableIndexesTrl : SSShowListTrl, ITrlDetail
    {
        public TableIndexesTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl, CreateChildTrl)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = @"Tables\Tables.htm";

            Name = Strings.GetLocalizedName("Indexes");
            Sql = CommonSql.DescribeTableIndexes;
            // Extra[1] is the table owner here, the same slot CreateChildTrl and DetailTrl read.
            // The parameters are set once, so an instance stays tied to one table.
            Parameters = new object[] {
                                      new SqlParameter("@DatabaseName", Parser.Schema),
                                      new SqlParameter("@TableOwner", Parser.Extra[1]),
                                      new SqlParameter("@TableName", Parser.DatabaseObject) 
                                    };
        }

        protected override void OnQueryDone(object sender, FastTable table)
        {
            // Every column and row edit below runs between this call and the EndLoadData at the
            // end of the method.
            table.BeginLoadData();
            base.OnQueryDone(sender, this.FastTable);

            // hide all unwanted columns here
            FastUtil.HideColumn(table, "IndexID");
            FastUtil.HideColumn(table, "PK");

            //insert the icon column after the PK column
            int columnIndx = table.Columns.IndexOf("PK");
            table.Columns.Insert(++columnIndx, new FastColumn("PKIcon", typeof(object))); //image
            FastUtil.RenameCaption(table, "PKIcon", Global.GetString(typeof(TableIndexesTrl), "PK"));

            FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(TableIndexesTrl), "Name"));
            FastUtil.RenameCaption(table, "CreateDate", Global.GetString(typeof(TableIndexesTrl), "Creation date"));
            FastUtil.RenameCaption(table, "ModifyDate", Global.GetString(typeof(TableIndexesTrl), "Modification date"));

            FastUtil.HideColumn(table, "Unique");
            FastUtil.HideColumn(table, "IsUniqueConstraint");
            FastUtil.HideColumn(table, "Type");
            //insert the type description column after the Type column
            columnIndx = table.Columns.IndexOf("Type");
            table.Columns.Insert(++columnIndx, new FastColumn("TypeDescr", typeof(string)));
            FastUtil.RenameCaption(table, "TypeDescr", Global.GetString(typeof(TableIndexesTrl), "Type"));

            FastUtil.RenameCaption(table, "ColumnList", Global.GetString(typeof(TableIndexesTrl), "Index Keys"));

            FastUtil.HideColumn(table, "PadIndex");
            FastUtil.HideColumn(table, "FillFactor");
            FastUtil.HideColumn(table, "IgnoreDuplKeys");
            FastUtil.HideColumn(table, "StatsNorecompute");
            FastUtil.HideColumn(table, "AllowPageLocks");
            FastUtil.HideColumn(table, "AllowRowLocks");
            FastUtil.HideColumn(table, "IndexType");
            FastUtil.HideColumn(table, "SpatialType");
            FastUtil.HideColumn(table, "ObjectType");
            FastUtil.HideColumn(table, "DataspaceType");

            // Only SQL Server connections hide the storage columns here; the row loop below
            // likewise reads StorageName and StorageType only for that provider.
            if (Connection.Type == SqlServerDatabase.PROVIDER_IDENTIFIER)
            {
                FastUtil.HideColumn(table, "StorageType");
                FastUtil.HideColumn(table, "StorageName");
                FastUtil.HideColumn(table, "Description");

                if (Connection.Version.Major >= 9)
                {
                    FastUtil.HideColumn(table, "PartitionColumn");
                    FastUtil.HideColumn(table, "PartitionFunction");
                    FastUtil.HideColumn(table, "PartitionBoundary");
                    FastUtil.HideColumn(table, "Disabled");

                    if (Connection.Version.Major >= 10)
                    {
                        FastUtil.HideColumn(table, "FStreamFilegroup");
                        FastUtil.HideColumn(table, "FStreamPartitionScheme");
                        FastUtil.HideColumn(table, "FilterDefinition");
                    }
                }
            }
            else if (Connection.Type == SqlAzureDatabase.PROVIDER_IDENTIFIER)
            {
                FastUtil.HideColumn(table, "Disabled");
                FastUtil.HideColumn(table, "FilterDefinition");
            }

            int type;
            foreach (FastRow row in table.Rows)
            {
                // The bool cast throws if PK is DBNull. Only primary key rows get image index 57;
                // the others keep no value, which gridView_CustomDrawCell checks with its int
                // test.
                if ((bool)row["PK"])
                {
                    row["PKIcon"] = 57;
                }
                // A Type with no case below (5, or anything outside 0 to 6) leaves TypeDescr
                // untouched before the suffixes are appended.
                type = DoeUtils.ReadIntField(row, "Type");
                switch (type)
                {
                    case 0:
                        row["TypeDescr"] = Global.GetString(typeof(TableIndexesTrl), "Heap");
                        break;
                    case 1:
                        row["TypeDescr"] = Global.GetString(typeof(TableIndexesTrl), "Clustered");
                        break;
                    case 2:
                        row["TypeDescr"] = Global.GetString(typeof(TableIndexesTrl), "Nonclustered");
                        break;
                    case 3:
                        row["TypeDescr"] = Global.GetString(typeof(TableIndexesTrl), "XML");
                        break;
                    case 4:
                        row["TypeDescr"] = Global.GetString(typeof(TableIndexesTrl), "Spatial");
                        break;
                    case 6:
                        row["TypeDescr"] = Global.GetString(typeof(TableIndexesTrl), "Columnstore");
                        break;
                }

                // For example, Type 2 with Unique true on SQL Server and StorageType "PS" builds
                // "Nonclustered, unique, on <StorageName> partition scheme" before localization;
                // any other StorageType ends in " filegroup".
                row["TypeDescr"] = (string)row["TypeDescr"] + ((bool)row["Unique"] ? Global.GetString(typeof(TableIndexesTrl), ", unique") : string.Empty);

                if (Connection.Type == SqlServerDatabase.PROVIDER_IDENTIFIER)
                {
                    row["TypeDescr"] = (string)row["TypeDescr"] + Global.GetString(typeof(TableIndexesTrl), ", on ") + (string)row["StorageName"];
                    row["TypeDescr"] = (string)row["TypeDescr"] + ((((string)row["StorageType"]).Equals("PS")) ? Global.GetString(typeof(TableIndexesTrl), " partition scheme") : Global.GetString(typeof(TableIndexesTrl), " filegroup"));
                }
            }

            table.EndLoadData();
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            MasterDetailGridViewControl res = MasterDetailGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
            ((GridView)res.Grid.GridView).CustomDrawCell += gridView_CustomDrawCell;
            res.DetailsCaption = Global.GetString(typeof(TableIndexesTrl), "Index Columns:");
            res.PropertiesCaption = Global.GetString(typeof(TableIndexesTrl), "Index Properties:");
            // Both delegates cast trl to TableIndexesTrl, so this factory needs an instance of
            // this class; for any other trl the cast yields null and creating the delegate throws.
            res.FocusedRowPropertiesDelegate = new MasterDetailGridViewControl.FocusedRowGetPropertiesDelegate(((trl as TableIndexesTrl)).FocusedRowProperties);
            res.FocusedRowDescriptionDelegate = new MasterDetailGridViewControl.FocusedRowGetDescriptionDelegate(((trl as TableIndexesTrl)).FocusedRowDescription);
            res.Trl = trl;

            return res;
        }

        private static void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Only the PKIcon cell is drawn by hand, as a 16 by 16 image centered both ways. A 40
            // by 20 cell at (100, 50) draws at (112, 52).
            if (e.Column.FieldName == "PKIcon")
            {
                // Center the icon vertically by shifting the image down. 
                Rectangle imgRect = new Rectangle(e.Bounds.X + (e.Bounds.Width - 16) / 2, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16);

                // Suppress the default text rendering of the cell. 
                e.DisplayText = string.Empty;

                // Bind the icon. Only primary key rows have one; the others hold no value (null or DBNull).
                if(e.CellValue is int)
                    e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[((int)e.CellValue)], imgRect);

                // Indicate that the cell is fully customized. 
                e.Handled = true;
            }
        }

        /// <summary>
        /// The child's location joins the parent's Schema, owner in Extra[1] and table in
        /// DatabaseObject with the row's Name; ReadIndexData takes the index data from the same
        /// row.
        /// </summary>
        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            string parentOwner = parent.Parser.Extra[1];
            string parentTableName = parent.Parser.DatabaseObject;
            string name = (string)row["Name"];

            IndexTrlData data = IndexTrl.ReadIndexData(row);

            string trl = IndexTrl.GetTrlLocation(parent.Connection
                                , parent.Parser.Schema
                                , parentOwner
                                , parentTableName
                                , name);

            IndexTrl res = new IndexTrl(trl, parent.Connection, data);
            return res;
        }

        #region Static methods

        /// <summary>
        /// Adds one query per provider and version to the shared DescribeTableIndexes. Constructors
        /// store a reference to this same object, so entries added here reach instances made before
        /// or after.
        /// </summary>
        static public void Init()
        {
            CommonSql.DescribeTableIndexes.Add(Query.Tables.TableIndexes2K, SqlServerDatabase.PROVIDER_IDENTIFIER, SqlServerDatabase.PROVIDER_VERSION_80);
            CommonSql.DescribeTableIndexes.Add(Query.Tables.TableIndexes2005, SqlServerDatabase.PROVIDER_IDENTIFIER, SqlServerDatabase.PROVIDER_VERSION_90);
            CommonSql.DescribeTableIndexes.Add(Query.Tables.TableIndexes2008, SqlServerDatabase.PROVIDER_IDENTIFIER, SqlServerDatabase.PROVIDER_VERSION_100);
            CommonSql.DescribeTableIndexes.Add(Query.Tables.AzureTableIndexes1_0, SqlAzureDatabase.PROVIDER_IDENTIFIER, "10.25");
        }

        #endregion Static methods

        #region ITrlDetail Members

        public ITrl DetailTrl(FastRow row)
        {
            // The TrlLocation is the index name
            string trlLocator = TableIndexColumnsTrl.GetTrlLocator(this.Connection
                                , this.Parser.Schema
                                , this.Parser.Extra[1]
                                , this.Parser.DatabaseObject
                                , (string)row["Name"]);
            // A new columns trl is built on each call; nothing is cached.
            return new TableIndexColumnsTrl(trlLocator, this.Connection);
        }

        #endregion

        /// <summary>
        /// Keys are row field names and values are their captions. Type 1 on SQL Server 9 or later
        /// lists Unique, Disabled, IgnoreDuplKeys, StatsNorecompute, FillFactor, PadIndex and both
        /// lock options. Types 3 and 4 drop StatsNorecompute, and type 6 keeps at most Disabled.
        /// </summary>
        public FastTable FocusedRowProperties(FastRow row)
        {
            FastTable res = null;

            int indexType = DoeUtils.ReadIntField(row, "Type");
            Dictionary<string, string> properties = new Dictionary<string, string>();

            if (indexType != 6)
            {
                properties.Add("Unique", Global.GetString(typeof(TableIndexesTrl), "Unique"));
            }

            if ((Connection.Type == SqlServerDatabase.PROVIDER_IDENTIFIER && Connection.Version.Major >= 9) ||
               Connection.Type == SqlAzureDatabase.PROVIDER_IDENTIFIER)
            {
                properties.Add("Disabled", Global.GetString(typeof(TableIndexesTrl), "Enabled"));
            }

            if (indexType != 6)
            {
                properties.Add("IgnoreDuplKeys", Global.GetString(typeof(TableIndexesTrl), "Ignore duplicate values"));
                // The -1 default makes an unreadable Type count as below 3, so the statistics
                // option is still shown.
                if (DoeUtils.ReadIntField(row, "Type", -1) < 3)
                {
                    properties.Add("StatsNorecompute", Global.GetString(typeof(TableIndexesTrl), "Do not recompute statistics automatically"));
                }

                properties.Add("FillFactor", Global.GetString(typeof(TableIndexesTrl), "Fill factor"));
                properties.Add("PadIndex", Global.GetString(typeof(TableIndexesTrl), "Pad index"));
                properties.Add("AllowRowLocks", Global.GetString(typeof(TableIndexesTrl), "Allow row locks"));
                properties.Add("AllowPageLocks", Global.GetString(typeof(TableIndexesTrl), "Allow page locks"));
            }

            res = FastTable.CreateTable(row, properties);

            // Disabled is captioned "Enabled", so the first row's value is inverted to match. This
            // needs CreateTable to give at least one row with a bool in that field.
            if (res.Columns.Contains("Disabled"))
            {
                FastRow firstRow = res.Rows[0];
                bool disabled = (bool)firstRow["Disabled"];
                firstRow["Disabled"] = !disabled;
            }

            return res;
        }

        public string FocusedRowDescription(FastRow row)
        {
            string res = null;

            // Only SQL Server connections read Description, the same provider for which
            // OnQueryDone hid that column; other providers get null.
            if (Connection.Type == SqlServerDatabase.PROVIDER_IDENTIFIER)
            {
                res = (string)row["Description"];
            }

            return res;
        }

        public ITrl GetTableIndexTrl(string name)
        {
            // Background processing is switched off so GetTrls runs in the foreground. The finally
            // block restores the caller's setting even if GetTrls throws.
            bool restoreBackgroundProcessing = BackgroundProcessing;
            BackgroundProcessing = false;
            TrlCollection currTrlCollection;
            try
            {
                currTrlCollection = GetTrls();
                // The name map is rebuilt only when GetTrls returns a different collection object.
                // An unknown name yields null.
                if (!Object.ReferenceEquals(currTrlCollection, lastTrlCollection))
                {
                    lastTrlCollection = currTrlCollection;
                    childTrls = new Dictionary<string, ITrl>();
                    // Each child is cast to IndexTrl, which is what CreateTrl makes. A later child
                    // with the same DatabaseObject overwrites an earlier one.
                    foreach (IndexTrl child in lastTrlCollection)
                    {
                        childTrls[child.Parser.DatabaseObject] = child;
                    }
                }
                ITrl res;
                childTrls.TryGetValue(name, out res);

                return res;
            }
            finally
            {
                BackgroundProcessing = restoreBackgroundProcessing;
            }
        }

        /// <summary>
        /// Reuses the static factory, so list children and those the grid control makes are built
        /// the same way.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row)
        {
            ITrl result = CreateChildTrl(this, row);
            return result;
        }

        public static string GetTrlLocator(IConnection conn, string databaseName, string tableSchema, string tableName)
        {
            string parent = TableTrl.GetTableTrlLocation(conn, databaseName, tableSchema, tableName);
            // A table location T gives T/INDEXES.
            return parent + "/INDEXES";
        }

        public static TableIndexesTrl GetTrl(IConnection conn, string databaseName, string tableSchema, string tableName)
        {
            return new TableIndexesTrl(GetTrlLocator(conn, databaseName, tableSchema, tableName), conn);
        }

        /// <summary>
        /// Cache for GetTableIndexTrl: the children keyed by DatabaseObject, and the collection
        /// they came from. Both are null until its first call.
        /// </summary>
        Dictionary<string, ITrl> childTrls;
        TrlCollection lastTrlCollection;
    }
}
