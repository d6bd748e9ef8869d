using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Trl.Indexes {
	/// <summary>
	/// Index Properties trl.
	/// </summary>
	public sealed class IndexPropertiesTrl : BaseObjPropertiesTrl {
		/// <summary>
		/// Stays null until Init runs; an instance built before that gets no query.
		/// </summary>
		private static Sql indexPropertiesSql;

		/// <summary>
		/// Create an new IndexTrl using a location
		/// </summary>
		/// <param name="trl">The location string</param>
		/// <param name="conn">The schema</param>
		public IndexPropertiesTrl(string trl, IConnection conn)
			: base(trl, conn, CreateControl) {
			HelpFile = "TS20.chm";
			HelpTopic = "Tables\\Indexes\\Define_index_properties.htm";
			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");
			Sql = indexPropertiesSql;
			// Parser.Extra must have at least three entries: index 1 is the table owner and index
			// 2 the table name.
			Parameters = new object[] 
			{
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@TableOwner", Parser.Extra[1]),
                new SqlParameter("@TableName", Parser.Extra[2]),
                new SqlParameter("@IndexName", Parser.DatabaseObject)
            };
		}

		protected override void QueryDone_EventHandler(object sender, EventArgs e) {
			base.QueryDone_EventHandler(sender, e);

			// A value of 6 marks a columnstore index, which later hides options that don't apply
			// to it.
			int indexMode = 0;

			FastTable table = FastTable;
			int insertPos = -1;
			// A missing, column-less or empty result is left untouched, so no captions, hiding or
			// added columns happen.
			if (table != null && table.Columns.Count > 0 && table.Rows.Count > 0) {
				// remember columnsore idx type:
				indexMode = DoeUtils.ReadIntField(table.Rows[0], "Type", 0);				

				// set captions
				FastUtil.RenameCaption(table, "IndexID", Global.GetString(typeof(IndexPropertiesTrl), "Index ID"));
				FastUtil.RenameCaption(table, "PK", Global.GetString(typeof(IndexPropertiesTrl), "PK"));
				FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(IndexPropertiesTrl), "Name"));
				FastUtil.RenameCaption(table, "create_date", Global.GetString(typeof(IndexPropertiesTrl), "Creation date"));
				FastUtil.RenameCaption(table, "modify_date", Global.GetString(typeof(IndexPropertiesTrl), "Modification date"));
				FastUtil.RenameCaption(table, "Unique", Global.GetString(typeof(IndexPropertiesTrl), "Unique"));
				FastUtil.RenameCaption(table, "IsUniqueConstraint", Global.GetString(typeof(IndexPropertiesTrl), "Is unique constraint"));
				FastUtil.RenameCaption(table, "Type", Global.GetString(typeof(IndexPropertiesTrl), "Type"));
				FastUtil.RenameCaption(table, "ColumnList", Global.GetString(typeof(IndexPropertiesTrl), "Column list"));
				FastUtil.RenameCaption(table, "PadIndex", Global.GetString(typeof(IndexPropertiesTrl), "Pad index"));
				FastUtil.RenameCaption(table, "FillFactor", Global.GetString(typeof(IndexPropertiesTrl), "Fill factor"));
				FastUtil.RenameCaption(table, "IgnoreDuplKeys", Global.GetString(typeof(IndexPropertiesTrl), "Ignore duplicate values"));
				FastUtil.RenameCaption(table, "StatsNorecompute", Global.GetString(typeof(IndexPropertiesTrl), "Do not recompute statistics automatically"));
				FastUtil.RenameCaption(table, "StorageType", Global.GetString(typeof(IndexPropertiesTrl), "Storage type"));
				FastUtil.RenameCaption(table, "StorageName", Global.GetString(typeof(IndexPropertiesTrl), "Storage name"));
				FastUtil.RenameCaption(table, "PartitionColumn", Global.GetString(typeof(IndexPropertiesTrl), "Partition column"));
				FastUtil.RenameCaption(table, "PartitionFunction", Global.GetString(typeof(IndexPropertiesTrl), "Partition function"));
				// Hidden in every case; the value is still readable through RightBoundary.
				FastUtil.HideColumn(table, "PartitionBoundary");
				FastUtil.RenameCaption(table, "FStreamFilegroup", Global.GetString(typeof(IndexPropertiesTrl), "Filestream filegroup"));
				FastUtil.RenameCaption(table, "FStreamPartitionScheme", Global.GetString(typeof(IndexPropertiesTrl), "Filestream partition scheme"));
				FastUtil.RenameCaption(table, "AllowPageLocks", Global.GetString(typeof(IndexPropertiesTrl), "Allow page locks"));
				FastUtil.RenameCaption(table, "AllowRowLocks", Global.GetString(typeof(IndexPropertiesTrl), "Allow row locks"));
				FastUtil.RenameCaption(table, "Enabled", Global.GetString(typeof(IndexPropertiesTrl), "Enabled"));
				FastUtil.RenameCaption(table, "Description", Global.GetString(typeof(IndexPropertiesTrl), "Description"));
				FastUtil.RenameCaption(table, "FilterDefinition", Global.GetString(typeof(IndexPropertiesTrl), "Filter definition"));


				// Index size is not shown on Azure or on server major version 8 or lower.
				if (IsAzure || this.Connection.Version.Major <= 8) {
					FastUtil.HideColumn(table, "IndexSize");
				} else {
					FastUtil.RenameCaption(table, "IndexSize",
						Global.GetString(typeof(IndexPropertiesTrl), "Index size, [KB]"));
				}

				// Partition columns are not shown on major version 8 or lower, and filestream
				// columns on 9 or lower.
				if (this.Connection.Version.Major <= 8) {
					FastUtil.HideColumn(table, "PartitionColumn");
					FastUtil.HideColumn(table, "PartitionFunction");
					FastUtil.HideColumn(table, "PartitionBoundary");
				}

				if (this.Connection.Version.Major <= 9) {
					FastUtil.HideColumn(table, "FStreamFilegroup");
					FastUtil.HideColumn(table, "FStreamPartitionScheme");
				}


				
				// Columns are added and rows filled between BeginLoadData and EndLoadData, so keep
				// all table edits inside this pair.
				table.BeginLoadData();


				// replace type by text:
				FastUtil.HideColumn(table, "Type");
				// The raw Type column stays for code that reads it, and the text column is put
				// right after it and shown with the same caption.
				insertPos = table.Columns.IndexOf("Type");
				// The pre-increment places the new column after the found one. If the column is
				// missing, IndexOf gives -1 and the insert goes at position 0.
				table.Columns.Insert(++insertPos, new FastColumn("TypeDescr", typeof(string)));
				FastUtil.RenameCaption(table, "TypeDescr", Global.GetString(typeof(IndexPropertiesTrl), "Type"));


				// add schema information
				insertPos = table.Columns.IndexOf("Name");
				table.Columns.Insert(++insertPos, new FastColumn("Schema",typeof(string)));
				FastUtil.RenameCaption(table, "Schema", Global.GetString(typeof(IndexPropertiesTrl), "Schema"));

				// Major version 8 and lower show this column as Owner rather than Schema.
				if (this.Connection.Version.Major <= 8) {
					FastUtil.RenameCaption(table, "Schema", Global.GetString(typeof(IndexPropertiesTrl), "Owner"));
				}

				// translate descriptions to human redable text:
				foreach (FastRow row in table.Rows) {
					// This reads the Type field with a default of -1, as indexMode above does.
					// Codes not listed here, 5 among them, leave the text empty.
					int intType = DoeUtils.ReadIntField(row, "Type", -1);
					switch (intType) {
						case 0:
							row["TypeDescr"] = Global.GetString(typeof(IndexPropertiesTrl), "Heap");
							break;
						case 1:
							row["TypeDescr"] = Global.GetString(typeof(IndexPropertiesTrl), "Clustered");
							break;
						case 2:
							row["TypeDescr"] = Global.GetString(typeof(IndexPropertiesTrl), "Nonclustered");
							break;
						case 3:
							row["TypeDescr"] = Global.GetString(typeof(IndexPropertiesTrl), "XML");
							break;
						case 4:
							row["TypeDescr"] = Global.GetString(typeof(IndexPropertiesTrl), "Spatial");
							break;
						case 6:
							row["TypeDescr"] = Global.GetString(typeof(IndexPropertiesTrl), "Columnstore");
							break;
					}
					// Every row gets the table owner from the location.
					row["Schema"] = Parser.Extra[1];
				}

				// hide unused columns if columstore index mode:
				if (indexMode == 6) {
					FastUtil.HideColumn(table, "PK");
					FastUtil.HideColumn(table, "Unique");
					FastUtil.HideColumn(table, "IsUniqueConstraint");
					FastUtil.HideColumn(table, "PadIndex");
					FastUtil.HideColumn(table, "FillFactor");
					FastUtil.HideColumn(table, "IgnoreDuplKeys");
					FastUtil.HideColumn(table, "StatsNorecompute");
					FastUtil.HideColumn(table, "AllowPageLocks");
					FastUtil.HideColumn(table, "AllowRowLocks");
					FastUtil.HideColumn(table, "FilterDefinition");
				}


				table.EndLoadData();
			}
		}

		/// <summary>
		/// Provides no view control for index properties.
		/// </summary>
		/// <param name="trl">The trl.</param>
		/// <param name="oldControl">The old control.</param>
		/// <returns>always null</returns>
		public static Control CreateControl(ShowTrl trl, Control oldControl) {
			// Index properties bring no view control of their own.
			return null;
		}

		/// <summary>
		/// This must run before any instance is made. The query chosen depends on the server type
		/// and version.
		/// </summary>
		public static void Init() {
			indexPropertiesSql = new Sql(typeof(IndexPropertiesTrl), "ListIndexProperties",
				"List Index Properties", Quest.Toad.SqlServer.Query.Indexes.IndexProperties2005, "SqlServer", "9.0");
			indexPropertiesSql.Add(Quest.Toad.SqlServer.Query.Indexes.IndexProperties2K, "SqlServer", "8.0");
			indexPropertiesSql.Add(Quest.Toad.SqlServer.Query.Indexes.IndexProperties2008, "SqlServer", "10.0");
			indexPropertiesSql.Add(Quest.Toad.SqlServer.Query.Indexes.AzureIndexProperties1_0, "SqlAzure", "10.25");
		}

		/// <summary>
		/// Get the index's ID.
		/// </summary>
		public int IndexID {
			// Each getter fills the property cache on first use. It throws if the result is empty,
			// and the cast throws if the column type differs.
			get { if (properties == null) getProperties(); return (int)properties["IndexID"]; }
		}

		/// <summary>
		/// Get whether the index is a primary key.
		/// </summary>
		public bool IsPrimaryKey {
			get { if (properties == null) getProperties(); return (bool)properties["PK"]; }
		}

		/// <summary>
		/// Get the index's name.
		/// </summary>
		public string IndexName {
			get { if (properties == null) getProperties(); return (string)properties["Name"]; }
		}

		/// <summary>
		/// Get whether the index itself is unique.
		/// </summary>
		public bool Unique {
			get { if (properties == null) getProperties(); return (bool)properties["Unique"]; }
		}

		/// <summary>
		/// Get whether the index is created as a unique constraint.
		/// </summary>
		public bool IsUniqueConstraint {
			get { if (properties == null) getProperties(); return (bool)properties["IsUniqueConstraint"]; }
		}

		/// <summary>
		/// Get whether the index is padded.
		/// </summary>
		public bool IsPadded {
			get { if (properties == null) getProperties(); return (bool)properties["PadIndex"]; }
		}

		/// <summary>
		/// The fillfactor for the index.
		/// </summary>
		public int FillFactor {
			get { if (properties == null) getProperties(); return (int)properties["FillFactor"]; }
		}

		/// <summary>
		/// Get whether duplicate keys are ignored.
		/// </summary>
		public bool IgnoreDuplKeys {
			get { if (properties == null) getProperties(); return (bool)properties["IgnoreDuplKeys"]; }
		}

		/// <summary>
		/// Get whether statistics are to be automatically recomputed.
		/// </summary>
		public bool StatsNorecompute {
			get { if (properties == null) getProperties(); return (bool)properties["StatsNorecompute"]; }
		}


		/// <summary>
		/// Get whether type of the index.
		/// </summary>
		public int IndexType {
			get { if (properties == null) getProperties(); return (int)properties["Type"]; }
		}


		/// <summary>
		/// Get whether the index uses page locks.
		/// </summary>
		public bool AllowPageLocks {
			get { if (properties == null) getProperties(); return (bool)properties["AllowPageLocks"]; }
		}

		/// <summary>
		/// Get whether the index uses row locks.
		/// </summary>
		public bool AllowRowLocks {
			get { if (properties == null) getProperties(); return (bool)properties["AllowRowLocks"]; }
		}

		/// <summary>
		/// Whether the index is partitioned.
		/// </summary>
		public bool IsPartitioned {
			// Returns false without running a query on Azure or on major version 8 or lower. Only
			// storage type "PS" counts as partitioned, and case is ignored.
			get { if (IsAzure || Connection.Version.Major <= 8) return false; if (properties == null) getProperties(); return String.Compare((string)properties["StorageType"], "PS", true) == 0; }
		}

		/// <summary>
		/// The name of the storage location.
		/// </summary>
		public string StorageName {
			get { if (IsAzure) return String.Empty; if (properties == null) getProperties(); return (string)properties["StorageName"]; }
		}

		/// <summary>
		/// The name of the partitioning column.
		/// </summary>
		public string PartitionColumn {
			get { if (IsAzure || Connection.Version.Major <= 8) return String.Empty; if (properties == null) getProperties(); return (string)properties["PartitionColumn"]; }
		}

		/// <summary>
		/// The name of the partitioning function.
		/// </summary>
		public string PartitionFunction {
			get { if (IsAzure || Connection.Version.Major <= 8) return String.Empty; if (properties == null) getProperties(); return (string)properties["PartitionFunction"]; }
		}

		/// <summary>
		/// Boundary.
		/// </summary>
		public bool RightBoundary {
			get { if (IsAzure || Connection.Version.Major <= 8) return false; if (properties == null) getProperties(); return (bool)properties["PartitionBoundary"]; }
		}


		/// <summary>
		/// Whether the index is enabled or disabled.
		/// </summary>
		public bool Enabled {
			// Major version 8 and lower always report enabled without a query.
			get { if (Connection.Version.Major <= 8) return true; if (properties == null) getProperties(); return (bool)properties["Enabled"]; }
		}

		/// <summary>
		/// FStream filegroup.
		/// </summary>
		public string FStreamFilegroup {
			// Filestream values exist only from major version 10 and never on Azure. In both other
			// cases an empty string comes back.
			get { if (IsAzure || Connection.Version.Major < 10) return String.Empty; if (properties == null) getProperties(); return (string)properties["FStreamFilegroup"]; }
		}

		/// <summary>
		/// FStream partition scheme.
		/// </summary>
		public string FStreamPartitionScheme {
			get { if (IsAzure || Connection.Version.Major < 10) return String.Empty; if (properties == null) getProperties(); return (string)properties["FStreamPartitionScheme"]; }
		}

		/// <summary>
		/// Get the condition filter definition of the filtered index.
		/// </summary>
		public string FilterDefinition {
			get {
				// Filter definitions are read on major version 10 and up, and always on Azure.
				if (Connection.Version.Major >= 10 || IsAzure) {
					if (properties == null) getProperties();
					return (string)properties["FilterDefinition"];
				}
				return String.Empty;
			}
		}

		#region static utils

		public static string GetTrlLocator(IConnection iconnection, string databaseName, string owner, string tableName, string indexName) {
			// The PROPERTIES suffix is added directly here rather than through
			// BaseObjPropertiesTrl.GetLocation.
			return IndexTrl.GetTrlLocation(iconnection, databaseName, owner,tableName, indexName) + "/PROPERTIES";
		}

		public static IndexPropertiesTrl GetTrl(IConnection iconnection, string databaseName,string owner, string tableName, string indexName) {
			string location = GetTrlLocator(iconnection, databaseName, owner, tableName, indexName);
			IndexPropertiesTrl trl = new IndexPropertiesTrl(location, iconnection);
			return trl;
		}
		#endregion
	}
}
