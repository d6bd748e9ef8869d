/*
 * Shows the details of a spatial index in a vertical property grid. The shared query starts with
 * no text, and Init adds texts for SqlServer 10.0 and SqlAzure 10.25. The constructor binds the
 * database, index and table names as SQL parameters. When the query finishes, the handler hides
 * the raw numeric columns and inserts string columns holding localized index-type and grid-density
 * text. It hides the bounding-box columns when SpatialType is 2, then starts a live-cache listener
 * on the parent table. CreateControl builds grid categories that match those columns. The typed
 * getters read the lazily loaded properties collection.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
	/// <summary>
	/// Index trl 
	/// </summary>
	public sealed class IndexSpatialTrl : BaseObjPropertiesTrl
	{
		/// <summary>
		/// Created when the class loads, with only a key and a description; Init adds the query
		/// texts.
		/// </summary>
		private static Sql sqlStatement = new Sql(typeof(IndexSpatialTrl), "DescribeObjectIndexSpatial",
			"Describe addinional information about spatial index"
			);

		/// <summary>
		/// Constructor for trl
		/// </summary>
		public IndexSpatialTrl(string trl, IConnection conn)
			: base(trl, conn, CreateControl)
		{
			Sql = sqlStatement;
			// Parameter names must match the query. A null index name becomes an empty string, and
			// only the table name from Extra[2] is passed, not the owner.
			Parameters = new object[]{
				new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
				new System.Data.SqlClient.SqlParameter("@ObjectName", (Parser.DatabaseObject ?? string.Empty)),
				new System.Data.SqlClient.SqlParameter("@TableName", Parser.Extra[2])
			};
		}

        /// <summary>
        /// Index name
        /// </summary>
        public override string Name
        {
            get { return Global.GetString(typeof(IndexSpatialTrl), "Spatial"); }
        }

		/// <summary>
		/// Set by callers, and the value must be in place before the query completes and before
		/// CreateControl runs. A value of 2 hides the bounding-box columns and category, and the
		/// default of 0 shows them.
		/// </summary>
		public int SpatialType
		{
			get;
			set;
		}

		/// <summary>
		/// Executes when trl ready
		/// </summary>
		protected override void QueryDone_EventHandler (object sender, EventArgs e)
		{
			FastTable fastTable = FastTable;
			// Requires at least one row, because only the first row's string columns are filled.
			if (fastTable != null && fastTable.Columns.Count > 0 && fastTable.Rows.Count > 0)
			{
				// Brackets all the column and cell changes that follow, up to EndLoadData.
				fastTable.BeginLoadData();
                int after = -1;
				FastUtil.HideColumn(fastTable, "IndexType");
                // Places the display column right after the hidden raw one. For example, IndexType
                // at position 3 puts IndexTypeStr at 4.
                after = fastTable.Columns.IndexOf("IndexType");
                fastTable.Columns.Insert(++after, new FastColumn("IndexTypeStr", typeof(string)));
                FastUtil.RenameCaption(fastTable, "IndexTypeStr", Global.GetString(typeof(IndexSpatialTrl), "Index type"));
                FastUtil.RenameCaption(fastTable, "CellsPerObject", Global.GetString(typeof(IndexSpatialTrl), "Cells per object"));
                FastUtil.RenameCaption(fastTable, "TessellationScheme", Global.GetString(typeof(IndexSpatialTrl), "Tessellation scheme"));
				FastUtil.HideColumn(fastTable, "Level1");
				FastUtil.HideColumn(fastTable, "Level2");
				FastUtil.HideColumn(fastTable, "Level3");
				FastUtil.HideColumn(fastTable, "Level4");
                // The four Level*Str columns go in one after another directly after Level1. For
                // example, Level1 at 5 puts them at 6 to 9 and pushes Level2 to Level4 further
                // right.
                after = fastTable.Columns.IndexOf("Level1");
                fastTable.Columns.Insert(++after, new FastColumn("Level1Str", typeof(string)));
                fastTable.Columns.Insert(++after, new FastColumn("Level2Str", typeof(string)));
                fastTable.Columns.Insert(++after, new FastColumn("Level3Str", typeof(string)));
                fastTable.Columns.Insert(++after, new FastColumn("Level4Str", typeof(string)));
				FastUtil.RenameCaption(fastTable, "Level1Str", Global.GetString(typeof(IndexSpatialTrl), "Level 1"));
				FastUtil.RenameCaption(fastTable, "Level2Str", Global.GetString(typeof(IndexSpatialTrl), "Level 2"));
				FastUtil.RenameCaption(fastTable, "Level3Str", Global.GetString(typeof(IndexSpatialTrl), "Level 3"));
				FastUtil.RenameCaption(fastTable, "Level4Str", Global.GetString(typeof(IndexSpatialTrl), "Level 4"));
				FastUtil.RenameCaption(fastTable, "XMIN", Global.GetString(typeof(IndexSpatialTrl), "X-min"));
				FastUtil.RenameCaption(fastTable, "YMIN", Global.GetString(typeof(IndexSpatialTrl), "Y-min"));
				FastUtil.RenameCaption(fastTable, "XMAX", Global.GetString(typeof(IndexSpatialTrl), "X-max"));
				FastUtil.RenameCaption(fastTable, "YMAX", Global.GetString(typeof(IndexSpatialTrl), "Y-max"));
				
				// Hides the same four columns that CreateControl leaves out for this SpatialType.
				if (SpatialType == 2)
				{
					FastUtil.HideColumn(fastTable, "XMIN");
					FastUtil.HideColumn(fastTable, "YMIN");
					FastUtil.HideColumn(fastTable, "XMAX");
					FastUtil.HideColumn(fastTable, "YMAX");
				}

				// Only the first row gets its display strings.
				FastRow fastRow = fastTable.Rows[0];
                fastRow["IndexTypeStr"] = Global.GetString(typeof(IndexSpatialTrl), "Spatial");
				fastRow["Level1Str"] = GetGridDensityString(fastRow["Level1"]);
				fastRow["Level2Str"] = GetGridDensityString(fastRow["Level2"]);
				fastRow["Level3Str"] = GetGridDensityString(fastRow["Level3"]);
				fastRow["Level4Str"] = GetGridDensityString(fastRow["Level4"]);
				fastTable.EndLoadData();
			}

			// The base handler runs only after the new columns are added and filled.
			base.QueryDone_EventHandler(sender, e);
			DBObjectLiveCacheWithListener liveCache = GetLiveCache() as DBObjectLiveCacheWithListener;
			// The parent locator is built from the database, owner and table, so the listener
			// follows the table that owns this index.
			string parentTrl = TableTrl.GetTableTrlLocation (Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2]);
			// Listening starts only when the cache is the listener type that EncapsulateData
			// creates.
			if (liveCache != null)
			{
				liveCache.StartListen (parentTrl, Location);
			}
		}
		/// <summary>
		/// Maps a density to a localized label: 16 gives Low, 64 gives Medium, 256 gives High, and
		/// any other converted value gives N/A.
		/// </summary>
		private static string GetGridDensityString (object density)
		{
			int intDencity = DoeUtils.ConvertToInt (density);
			if (intDencity == 16) { return Global.GetString(typeof(IndexSpatialTrl), "Low");}
			if (intDencity == 64) { return Global.GetString(typeof(IndexSpatialTrl), "Medium");}
			if (intDencity == 256) { return Global.GetString(typeof(IndexSpatialTrl), "High");}
			return Global.GetString(typeof(IndexSpatialTrl), "N/A");
		}

		/// <summary>
		/// Prepares control for item
		/// </summary>
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// Rebuilds the categories and fields on each call, so a reused control does not keep
			// entries from an earlier node.
			BasePropertyViewControl control = BasePropertyViewControl.CheckControl(trl, oldControl);

			control.Categories.Clear();
			control.Fields.Clear();

			VerticalGridCategory categoryGeneral = control.Categories.Add(Global.GetString(typeof(IndexSpatialTrl), "General"));
			// The cast means this factory only works for IndexSpatialTrl nodes, and the
			// bounding-box category is added only when SpatialType is not 2.
			if (((IndexSpatialTrl)trl).SpatialType != 2)
			{
				VerticalGridCategory categoryBoundingBox = control.Categories.Add(Global.GetString(typeof(IndexSpatialTrl), "Bounding Box"));
				control.Fields.Add("XMIN", categoryBoundingBox);
				control.Fields.Add("YMIN", categoryBoundingBox);
				control.Fields.Add("XMAX", categoryBoundingBox);
				control.Fields.Add("YMAX", categoryBoundingBox);
			}
			VerticalGridCategory categoryGrids = control.Categories.Add(Global.GetString(typeof(IndexSpatialTrl), "Grids"));
			// Only the bounding-box and grid fields are added explicitly, and General is set as
			// the default category.
			control.DefaultCategory = categoryGeneral;
			control.Fields.Add("Level1Str", categoryGrids);
			control.Fields.Add("Level2Str", categoryGrids);
			control.Fields.Add("Level3Str", categoryGrids);
			control.Fields.Add("Level4Str", categoryGrids);
			control.Trl = trl;
			return control;
		}
		public double Xmax
		{
			get
			{
				// The first read loads the shared properties collection, and every later getter
				// reuses it.
				if (properties == null)
					getProperties ();
				// Converted through ConvertToFloat and returned as a double, and the other three
				// bounding-box getters do the same.
				return DoeUtils.ConvertToFloat(properties ["XMAX"]);
			}
		}

		public double Ymax
		{
			get
			{
				if (properties == null)
					getProperties ();
				return DoeUtils.ConvertToFloat(properties ["YMAX"]);
			}
		}

		public double Xmin
		{
			get
			{
				if (properties == null)
					getProperties ();
				return DoeUtils.ConvertToFloat(properties ["XMIN"]);
			}
		}

		public double Ymin
		{
			get
			{
				if (properties == null)
					getProperties ();
				return DoeUtils.ConvertToFloat(properties ["YMIN"]);
			}
		}

		public int CellsPerObject
		{
			get
			{
				if (properties == null)
					getProperties ();
				return DoeUtils.ConvertToInt(properties ["CellsPerObject"]);
			}
		}

		public TessellationScheme TessellationScheme
		{
			get
			{
				if (properties == null)
					getProperties ();
				// Any value other than the geography grids and the geometry auto grid, including
				// null, is treated as GEOMETRY_GRID.
				string tessellation = (string) properties ["TessellationScheme"];
				switch (tessellation)
				{
					case "GEOGRAPHY_GRID":
						return TessellationScheme.GEOGRAPHY_GRID;
					case "GEOGRAPHY_AUTO_GRID":
						return TessellationScheme.GEOGRAPHY_AUTO_GRID;
					case "GEOMETRY_AUTO_GRID":
						return TessellationScheme.GEOMETRY_AUTO_GRID;
					default:
						return TessellationScheme.GEOMETRY_GRID;
				}
			}
		}

		public int Level1
		{
			get
			{
				if (properties == null)
					getProperties ();
				// Returns the raw numeric density, such as 64, not the Level1Str text.
				return DoeUtils.ConvertToInt(properties ["Level1"]);;
			}
		}

		public int Level2
		{
			get
			{
				if (properties == null)
					getProperties ();
				return DoeUtils.ConvertToInt(properties ["Level2"]);
			}
		}

		public int Level3
		{
			get
			{
				if (properties == null)
					getProperties ();
				return DoeUtils.ConvertToInt(properties ["Level3"]);
			}
		}

		public int Level4
		{
			get
			{
				if (properties == null)
					getProperties ();
				return DoeUtils.ConvertToInt(properties ["Level4"]);
			}
		}

		/// <summary>
		/// Unification of queries on version
		/// </summary>
		public static void Init()
		{
            // Adds version-specific query texts to the shared statement, so Init must run before
            // any query executes.
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.IndexSpatialInfo, "SqlServer", "10.0");
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.AzureIndexSpatialInfo1_0, "SqlAzure", "10.25");
		}

		#region encapsulate cache
		/// <summary>
		/// Wraps object with cache class
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		protected override object EncapsulateData(object data)
		{
			// Wraps the result in a listener-capable cache, which the query handler needs before
			// it can start listening.
			return new DBObjectLiveCacheWithListener(this, data);
		}
        #endregion

		#region Trl locator and initialization
		/// <summary>
		/// Get trl locator for spatial index
		/// </summary>
		/// <param name="iconnection">IConnection</param>
		/// <param name="databaseName">Database name</param>
		/// <param name="owner">Owner</param>
		/// <param name="table">Table name</param>
		/// <param name="indexName">Spatial index name</param>
		/// <returns>Trl locator</returns>
		public static string GetTrlLocator(IConnection iconnection, string databaseName, string owner, string table, string indexName)
		{
			// Puts the owner in Extra[1] and the table in Extra[2], leaving Extra[0] empty; the
			// constructor and the handler read them from those positions.
			TrlParser trlParser = new TrlParser(iconnection.TypeTrl) 
			{
				Type = "INDEX-SPATIAL",
				Schema = databaseName,
				DatabaseObject = indexName,
				Extra = new string[] { string.Empty, owner, table }
			};
			return trlParser.Trl;
		}
		/// <summary>
		/// Get object that is describe properties of spatial index
		/// </summary>
		/// <param name="iconnection">IConnection</param>
		/// <param name="databaseName">Database name</param>
		/// <param name="owner">Owner</param>
		/// <param name="table">Table name</param>
		/// <param name="indexName">Spatial index name</param>
		/// <returns>IndexSpatialTrl</returns>
		public static IndexSpatialTrl GetTrl(IConnection iconnection, string databaseName, string owner, string table, string indexName)
		{
			// The new node's SpatialType is still 0, so callers set it before the query runs if
			// they need the geography layout.
			string trlLocation = GetTrlLocator(iconnection, databaseName, owner, table, indexName);
			IndexSpatialTrl trlProps = new IndexSpatialTrl(trlLocation, iconnection);
			return trlProps;
		}

		#endregion
	}
}
