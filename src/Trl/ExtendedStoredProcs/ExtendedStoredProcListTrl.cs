using System;
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Filter;
using Quest.FastData;
using System.Text;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Norlera;

namespace Quest.Toad.SqlServer.Trl.ExtendedStoredProcs
{
	/// <summary>
	/// Lists the extended stored procedures of a database. AvailableInSchema limits it to master.
	/// </summary>
	public sealed class ExtendedStoredProcListTrl : LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic, ITrlTypeExtended
	{
		internal static Sql extendedStoredProcListSql;
		
		#region Constructors
		
		public ExtendedStoredProcListTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = extendedStoredProcListSql;
		}
		
		#endregion
		
		public override string Name
		{
			get { return Strings.GetLocalizedName("Extended Stored Procedures"); }
		}
		
		public override string Description
		{
			get 
			{ 
				// When no schema is set, the base description is used in place of "{Name}
				// {schema}".
				if (Parser.Schema == null) return base.Description;
				return Global.GetString(typeof(ExtendedStoredProcListTrl), "{0} {1}", Name, Parser.Schema);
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
			TrlParser tp = new TrlParser(this);
			tp.DatabaseObject = (string) row["Name"];
			// The second Extra slot holds the owner and the first is empty, following the layout
			// this program's TRL parser uses.
			tp.Extra = new string[] {string.Empty, (string) row["Owner"]};
			ExtendedStoredProcTrl esTrl = new ExtendedStoredProcTrl(tp.Trl, Connection);
			esTrl.SystemObject = DoeUtils.ReadSqlBooleanField(row, "IsSystemObject");
			return esTrl;
		}
		
		public override List<TrlExtraColumn> ExtraColumnsAvailable 	
		{
			get 
			{
				List<TrlExtraColumn> list = base.ExtraColumnsAvailable;

				// From version 9 the catalog exposes create_date and modify_date. Older servers
				// expose only crdate, so they get one date column.
				if (Connection.Version.Major >= 9)
				{
					list.Add(new SimpleExtraColumn(Global.GetString(typeof(ExtendedStoredProcListTrl), "Creation Date"), "create_date"));
					list.Add(new SimpleExtraColumn(Global.GetString(typeof(ExtendedStoredProcListTrl), "Modification Date"), "modify_date"));
				}
				else
				{
					list.Add(new SimpleExtraColumn(Global.GetString(typeof(ExtendedStoredProcListTrl), "Creation Date"), "crdate"));
				}

				return list;
			}
		}
		
		public override System.Type FilterInfoType
		{
			get 
			{
				// The filter info type must match the catalog the version-specific list query
				// reads from.
				if (Connection.Version.Major >= 9)
				{
					return typeof(SysObject2005FilterInfo);
				}
				else
				{
					return typeof(SysObject2KFilterInfo);
				}
			}
		}
		
        #region ITrlImages interface
		
		public int ImageIndex
		{
			get { return 96; }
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
				// -1 means no state image is shown.
				return -1;
			}
		}
		#endregion
		
		#region ITrlTypeExtended

		public bool AvailableInSchema(string schema)
		{
			if (string.IsNullOrEmpty(schema))
				return false;
			
			// The comparison ignores case, so "MASTER" also matches. Null, empty or any other
			// database gives false.
			if (schema.Equals("master", StringComparison.OrdinalIgnoreCase))
				return true;
			
			return false;
		}
		
		public bool SupportsAllSchemas
		{
			get { return false; }
		}
		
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
		
		public bool SupportsColumnCategories
		{
			get { return false; }
		}
		#endregion
		
		#region ITrlHelpTopic	
		public string HelpTopic
		{
			get
			{
				return @"Extended_Stored_Procedures\Extended_Stored_Procs.htm";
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
		
		#region Static Methods
		/// <summary>
		/// Must run before construction. Queries are keyed by connection type and minimum version:
		/// SqlServer from 8.0 and 9.0, SqlAzure from 10.25.
		/// </summary>
		public static void Init()
		{
			extendedStoredProcListSql = new Sql(typeof(ExtendedStoredProcListTrl), "ListExtendedStoredProcs","List Extended Stored Procedures", Query.ExtendedStoredProcs.ExtendedStoredProcList2K, "SqlServer","8.0");
			extendedStoredProcListSql.Add(Query.ExtendedStoredProcs.ExtendedStoredProcList2005,"SqlServer","9.0");
			
			extendedStoredProcListSql.Add(Query.ExtendedStoredProcs.AzureExtendedStoredProcList1_0,"SqlAzure","10.25");
		}
		#endregion
	}
}
