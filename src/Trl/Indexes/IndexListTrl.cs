/*
 * Lists the indexes of one database in the object tree and builds a child IndexTrl for each row.
 * The query is the shared CommonSql.ListIndexes set, which Init fills with one text per server
 * kind and version; it runs with the database name taken from the location. After the query
 * finishes, the handler adds a readable Type column derived from the numeric IndexType.
 * CreateAdapter hides system objects unless settings show them, and ExtraColumnsAvailable offers
 * columns that depend on the server version. IndexEnableOptions is a small property object holding
 * one flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Filter;
using System.Data;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Indexes 
{ 

	public sealed class IndexListTrl : LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic, 			ITrlHasColumnList, ITrlListSource
	{
		public IndexListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
			Sql = CommonSql.ListIndexes;
			Parameters = new object[] {new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema)}; 
			QueryDone += new EventHandler(IndexListTrl_QueryDone);
        }

		private void IndexListTrl_QueryDone(object sender, EventArgs e)
		{
			FastTable table = base.FastTable;
			int insertPosition = -1;
			if (table != null && table.Columns.Count > 0)
			{
				table.BeginLoadData();
				FastUtil.HideColumn(table, "IndexType");
				insertPosition = table.Columns.IndexOf("IndexType");
				// TypeDescr is inserted right after IndexType, for example at 3 when IndexType
				// sits at 2.
				table.Columns.Insert(insertPosition = insertPosition+1, new FastColumn("TypeDescr", typeof(string)));				
				FastUtil.RenameCaption(table, "TypeDescr", Global.GetString(typeof(IndexListTrl), "Type"));
				int indexTypeValue;
				foreach (FastRow row in table.Rows)
				{
					// -1 is passed as the fallback, and that value matches no case below.
					indexTypeValue = DoeUtils.ReadIntField(row, "IndexType", -1);	
					// Codes 0 to 4 map to Heap, Clustered, Nonclustered, XML and Spatial; any
					// other code leaves TypeDescr unset.
					switch(indexTypeValue)
					{
						case 0:
							row["TypeDescr"] = Global.GetString(typeof(IndexListTrl), "Heap");
							break;
						case 1:
							row["TypeDescr"] = Global.GetString(typeof(IndexListTrl), "Clustered");
							break;
						case 2:
							row["TypeDescr"] = Global.GetString(typeof(IndexListTrl), "Nonclustered");
							break;
						case 3:
							row["TypeDescr"] = Global.GetString(typeof(IndexListTrl), "XML");
							break;
						case 4:
							row["TypeDescr"] = Global.GetString(typeof(IndexListTrl), "Spatial");
							break;						
						default:
							break;
					}											

				}

				table.EndLoadData();
			}
		}

		/// <summary>
		/// Copies the row's type, spatial, data space, object type and enabled values into
		/// IndexTrlData, so the child node receives them along with its location.
		/// </summary>
		protected override ITrl CreateTrl(FastRow row)
		{
			string schemaName = (string)row["SchemaName"];
            string objectName = (string)row["ObjectName"];
            string indexName = (string)row["IndexName"];
			IndexTrlData indexTrlData = new IndexTrlData();
			indexTrlData.IndexType = DoeUtils.ReadIntField(row, "IndexType", -1);
			indexTrlData.SpatialType = DoeUtils.ReadIntField(row, "SpatialType", -1);
			indexTrlData.ObjectType = (string)row["ObjectType"];
			indexTrlData.DataspaceType = (string)row["DataspaceType"];
			// true is passed as the default for Enabled.
			indexTrlData.EnabledIndex = DoeUtils.ReadBoolField(row["Enabled"], true);
            string trl = IndexTrl.GetTrlLocation(this.Connection, Parser.Schema, schemaName, objectName, indexName);
			IndexTrl indexTrl = new IndexTrl(trl, this.Connection, indexTrlData);
            return indexTrl;
        }

		#region ITrl Members

		public override string Name 
		{ 
			get 
			{
				return Common.Strings.GetLocalizedName("Indexes");
			}
		}

		public override string Description 
		{ 
			get 
			{ 
				// Without a database name the base description is kept; otherwise it is Name
				// followed by the database.
				if (Parser.Schema == null)
				{
					return base.Description;
				}
				else
				{
					return Global.GetString(typeof(IndexListTrl), "{0} {1}", Name, Parser.Schema);
				}
			}
			set
			{
				base.Description =  value;
			}
		}

		#endregion

		#region ITrlListSource Members

		public bool Sources 
		{ 
			get 
			{
				return true;
			}
		}

		public string DeeperTrlLocation 
		{ 
			get
			{ 
				return null;
			}
		}
		#endregion

		#region ITrlHasColumnList Members

		public string Caption 
		{ 
			get 
			{
				return Name;
			}
		}

		public bool HasColumnList 
		{ 
			get
			{ 
				return true;
			}
		}

		#endregion ITrlHasColumnList Members

		#region ITrlHelpTopic Members

		public string HelpFile
		{
			get { return "TS20.chm"; }
		}

		public string HelpTopic
		{
			get { return @"Tables\Indexes\Define_index_properties.htm"; }
		}

		#endregion ITrlHelpTopic Members

		protected override object EncapsulateData( object data )
		{
			return new IndexListCache(this, data);
		}

		protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
		{
			// A real user filter passes through unchanged; only an absent or unfiltered one may be
			// replaced.
			if (filterInfo == null || filterInfo.Unfiltered)
			{
				if (!SqlServerSettings.Instance.ShowSystemObjects)
				{
					SimpleFilterInfo filter = null;
					// Version 9 and later use the 2005 system-object filter and earlier versions
					// the 2K one, the same split FilterInfoType applies.
					if (this.Connection.Version.Major >= 9)
					{
						filter = new SysObject2005FilterInfo();
					}
					else
					{
						filter = new SysObject2KFilterInfo();
					}
					filter.ShowSystemObjects = false;
					filter.CriteriaType = FilterCriteriaType.Contains;
					// The wrapper fixes the system-object exclusion in place of the empty filter.
					filterInfo = new FixedFilterInfo(filter);
				}
			}
			return base.CreateAdapter(connection, filterInfo, countOnly);
		}

        public override Type FilterInfoType
        {
            get
            {
                if (this.Connection.Version.Major >= 9)
                {
                    return typeof(SysObject2005FilterInfo);
                }
                else
                {
                    return typeof(SysObject2KFilterInfo);
                }
            }
        }

		public override List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get 
			{
				// The base list already holds the Schema or Owner column when ShowOwner is set.
				List<TrlExtraColumn> columns = base.ExtraColumnsAvailable;
				if (this.Connection.Version.Major >= 9)
				{
					columns.Add(new SimpleExtraColumn(Global.GetString(typeof(IndexListTrl), "Creation date"), "obj.create_date"));
					columns.Add(new SimpleExtraColumn(Global.GetString(typeof(IndexListTrl), "Modification date"), "obj.modify_date"));
				}
                // Parent Table is offered on every version.
                columns.Add(new SimpleExtraColumn (Global.GetString (typeof(IndexListTrl), "Parent Table"), "obj.ObjName as [PrntName]", true));
				// Index size needs a non-Azure server of version 9 or later; the date columns
				// above need only version 9.
				if (!Common.Utils.IsAzure(this.Connection) && this.Connection.Version.Major >= 9)
				{
					columns.Add(new SimpleExtraColumn(Global.GetString(typeof(IndexListTrl), "Index Size, [KB]"), "obj.IndexSize"));
				}
                return columns;
			}
		}

		#region ITrlImages Members
		public int ImageIndex
		{
			get
			{
				return 88;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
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
		#endregion ITrlImages Members

		public static void Init()
		{
			// Entries are added to the shared CommonSql.ListIndexes set rather than to a new Sql
			// object.
			CommonSql.ListIndexes.Add(Query.Indexes.IndexList2K, "SqlServer", "8.0");
			CommonSql.ListIndexes.Add(Query.Indexes.IndexList2005, "SqlServer", "9.0");
            CommonSql.ListIndexes.Add(Query.Indexes.IndexList2008, "SqlServer", "10.0");
			CommonSql.ListIndexes.Add(Query.Indexes.AzureIndexList1_0, "SqlAzure", "10.25");
        }

		public static string GetTrlLocation(IConnection iconnection, string databaseName)
		{
			// The location holds only the INDEX type and the database; the constructor reads the
			// database back through Parser.Schema.
			return new TrlParser(iconnection.TypeTrl)
			{
				Type = "INDEX",
				Schema = databaseName
			}.Trl;
		}

		public static IndexListTrl GetTrl(IConnection iconnection, string databaseName)
		{
			string location = GetTrlLocation(iconnection, databaseName);
			IndexListTrl indexTrl = new IndexListTrl(location, iconnection);
			return indexTrl;
		}

	}

	internal sealed class IndexEnableOptions : BaseGlobalizedObject
	{
		/// <summary>
		/// Starts as true.
		/// </summary>
		private bool enableOtherIndexes = true;

		public IndexEnableOptions()
		{
			// Makes the object's properties editable and visible by default.
			DefaultEditable = true;
			DefaultVisible = true;
		}

		[PropertyOrder(0)]
		[Browsable(true)]
		[GlobalizedCategory("General")]
		[GlobalizedName("Enable other indexes of that table")]
		public bool EnableOtherIndexes
		{
			[DebuggerStepThrough]
			get
			{
				return enableOtherIndexes;
			}
			[DebuggerStepThrough]
			set
			{
				enableOtherIndexes = value;
			}
		}

		protected override void CalculateVisible()
		{
			base.CalculateVisible();
		}
	}
}
