using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.ExtendedProperties
{
	/// <summary>
	/// Lists the extended properties defined on an object, or on all the level-2 objects
	/// (parameters, columns, indexes...) of one object, as fn_listextendedproperty returns them.
	/// The location keeps the database in Schema, the schema or owner in Extra[1], the level-1
	/// object in DatabaseObject and "EXTENDED_" plus the kind of list in Extra[2], so that one
	/// list (and one cache entry) serves every level-2 name of the object.
	/// </summary>
	public sealed class ExtendedPropertiesListTrl : SqlTrl
	{
		#region Constants
		/// <summary>
		/// Prefix of the option part of the location, as SqlServerScheme recognises it.
		/// </summary>
		public const string OptionPrefix = "EXTENDED_";
		#endregion

		#region Private
		/// <summary>
		/// Stays null until Init has run; the constructor depends on it.
		/// </summary>
		private static Sql extendedPropertiesListSql;

		private readonly ExtendedPropsObjectInfo objectInfo;
		#endregion

		#region Constructor
		private ExtendedPropertiesListTrl(string trl, IConnection conn, ExtendedPropsObjectInfo objectInfo)
			: base(trl, conn)
		{
			this.objectInfo = objectInfo;
			this.Name = Common.Strings.GetLocalizedName("Extended Properties");
			this.Sql = extendedPropertiesListSql;
			// The level-2 name is always passed as NULL so the list covers every level-2 object;
			// ExtendedProperties filters by name afterwards.
			this.Parameters = new object[]
				{
					new SqlParameter("@DatabaseName", objectInfo.DatabaseName),
					new SqlParameter("@Level0Type", (object)objectInfo.Level0type ?? DBNull.Value),
					new SqlParameter("@Level0Name", (object)objectInfo.Level0name ?? DBNull.Value),
					new SqlParameter("@Level1Type", (object)objectInfo.Level1type ?? DBNull.Value),
					new SqlParameter("@Level1Name", (object)objectInfo.Level1name ?? DBNull.Value),
					new SqlParameter("@Level2Type", (object)objectInfo.Level2type ?? DBNull.Value)
				};
		}
		#endregion

		#region Overrides
		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}
		#endregion

		#region Public
		/// <summary>
		/// The object hierarchy this list reads.
		/// </summary>
		public ExtendedPropsObjectInfo ObjectInfo
		{
			get { return objectInfo; }
		}

		/// <summary>
		/// Returns the extended properties read by the query. ObjInfo of each property holds the
		/// name of the object it belongs to (the level-2 object when the list is of level-2
		/// objects).
		/// </summary>
		/// <param name="nbExcludeMSDescription">Null keeps every property, true drops the
		/// MS_Description property and false keeps only MS_Description.</param>
		/// <param name="level2Name">When not null, only the properties of that level-2 object are
		/// returned.</param>
		public List<ExtendedProperty> ExtendedProperties(bool? nbExcludeMSDescription, string level2Name)
		{
			List<ExtendedProperty> list = new List<ExtendedProperty>();
			FastTable table = FastTable;
			if (table == null || table.Columns.Count == 0)
			{
				return list;
			}

			foreach (FastRow row in table.Rows)
			{
				string objectName = DoeUtils.ReadSqlStringField(row, "ObjectName");
				if (level2Name != null && objectInfo.Level2type != null
					&& DoeUtils.CompareDBObjectsNames(objectName, level2Name) != 0)
				{
					continue;
				}

				string name = DoeUtils.ReadSqlStringField(row, "Name");
				if (nbExcludeMSDescription.HasValue)
				{
					bool isDescription = DoeUtils.CompareDBObjectsNames(name, ExtendedPropertiesPL.DescriptionKeyName) == 0;
					if (nbExcludeMSDescription.Value == isDescription)
					{
						continue;
					}
				}

				ExtendedProperty property = new ExtendedProperty();
				property.Name = name;
				property.Value = DoeUtils.ReadSqlStringField(row, "Value") ?? String.Empty;
				property.ObjInfo = objectName;
				property.SetInitialState();
				property.State = Doe.Common.Enums.EnumObjectState.Unchanged;
				list.Add(property);
			}
			return list;
		}
		#endregion

		#region Static
		/// <summary>
		/// Both texts run fn_listextendedproperty in the database given by @DatabaseName and return
		/// ObjectName, Name and Value (as text) for the level-0/1/2 types and names passed in.
		/// </summary>
		public static void Init()
		{
			extendedPropertiesListSql = new Sql(typeof(ExtendedPropertiesListTrl), "ExtendedPropertiesList", "List Extended Properties",
				Query.CommonQueries.ExtendedPropertiesList2K, "SqlServer", "8.0");
			extendedPropertiesListSql.Add(Query.CommonQueries.ExtendedPropertiesList2005, "SqlServer", "9.0");
		}

		/// <summary>
		/// Builds the location of the list for an object hierarchy. The level-2 name is not part of
		/// it, so lists asked for one parameter or column share the location of the whole list.
		/// </summary>
		public static string GetExtendedPropertiesListTrlLocation(IConnection connection, ExtendedPropsObjectInfo objectInfo)
		{
			TrlParser parser = new TrlParser(connection.TypeTrl);
			parser.Type = GetTrlType(objectInfo);
			parser.Schema = objectInfo.DatabaseName;
			if (objectInfo.Level1type != null)
			{
				parser.DatabaseObject = objectInfo.Level1name;
				parser.Extra = new string[] { string.Empty, objectInfo.Level0name, OptionPrefix + GetOption(objectInfo) };
			}
			else
			{
				// An object directly under the database (schema, user, filegroup...) or the database
				// itself.
				parser.DatabaseObject = objectInfo.Level0name;
				parser.Extra = new string[] { string.Empty, string.Empty, OptionPrefix + GetOption(objectInfo) };
			}
			return parser.Trl;
		}

		public static ExtendedPropertiesListTrl GetExtendedPropertiesListTrl(IConnection connection, ExtendedPropsObjectInfo objectInfo)
		{
			return new ExtendedPropertiesListTrl(GetExtendedPropertiesListTrlLocation(connection, objectInfo), connection, objectInfo);
		}

		/// <summary>
		/// The browser type of the object that owns the properties. Procedures and functions use
		/// the types the scheme maps back to this list.
		/// </summary>
		private static string GetTrlType(ExtendedPropsObjectInfo objectInfo)
		{
			string type = objectInfo.Level1type ?? objectInfo.Level0type;
			if (type == null)
			{
				return "DATABASE";
			}
			if (type == ConstStrings.SqlKeyWord_PROCEDURE)
			{
				return objectInfo.IsExProc ? "EXSTOREDPROC" : "STOREDPROC";
			}
			if (type == ConstStrings.SqlKeyWord_FUNCTION || type == ConstStrings.SqlKeyWord_AGGREGATE)
			{
				return "UDF";
			}
			return type.Replace(" ", string.Empty);
		}

		/// <summary>
		/// The kind of list: PARAMS, AGGREGATE-PARAMS and UDF-PARAMETER-COLUMNS for the lists the
		/// scheme opens, the level-2 type for other level-2 lists and OBJECT for the properties of
		/// the object itself.
		/// </summary>
		private static string GetOption(ExtendedPropsObjectInfo objectInfo)
		{
			string level2type = objectInfo.Level2type;
			if (level2type == null)
			{
				return "OBJECT";
			}
			if (level2type == ConstStrings.SqlKeyWord_PARAMETER)
			{
				return objectInfo.Level1type == ConstStrings.SqlKeyWord_AGGREGATE ? "AGGREGATE-PARAMS" : "PARAMS";
			}
			if (level2type == ConstStrings.SqlKeyWord_COLUMN && objectInfo.Level1type == ConstStrings.SqlKeyWord_FUNCTION)
			{
				return "UDF-PARAMETER-COLUMNS";
			}
			return level2type.Replace(" ", string.Empty);
		}
		#endregion
	}
}
