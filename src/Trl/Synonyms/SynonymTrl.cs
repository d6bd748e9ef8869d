/*
 * Represents one synonym in the object browser. It loads the synonym's base database, owner and
 * object name, supplies child nodes, scripts, drop SQL and the description notes, and resolves the
 * synonym to the object it points at. In the location, Schema is the database, Extra[1] the owning
 * schema and DatabaseObject the synonym name, as GetSynonymTrlLocation builds it. GenerateData
 * fills SynonymTrlData through the query registered by Init. GetBaseObjectType then looks up and
 * caches the base object's type, GetRealTrl uses that type to create the target object, and
 * GetColumnTrls borrows the target's columns. SqlAzure connections switch database before querying
 * and get neither an extended-properties node nor notes.
 */
namespace Quest.Toad.SqlServer.Trl.Synonyms
{
	using System;
	using System.Data;
	using System.Text;

	using Quest.Toad.Db;
	using Quest.Toad.Processing;
	using Quest.Toad.SqlServer.Common;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Common;
	using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	
	using Quest.Toad.SqlServer.Doe.Utils;
	
	using Quest.Toad.SqlServer.LiveCache;
	using Quest.Toad.Trl;
	using Quest.Toad.Util;
	using Quest.Toad.SqlServer;
	using Quest.Toad.SqlServer.Trl.Indexes;

	/// <since>4.0</since>
	public sealed class SynonymTrl : LhsObjectInSchemaTrl, ITrlSource, ITrlDrop, ITrlSynonym, ITrlColumnList, ITrl, ITrlExtraNotes
	{
		private static Sql synonymSql;

		private string baseObjectType;

		public static void Init()
		{
			// Two variants are registered: SqlServer from 9.0 and SqlAzure from 10.25.
			synonymSql = new Quest.Toad.Db.Sql(typeof(SynonymTrl), "SynonymSql", "Get brief information about synonym", Query.Synonyms.Synonym2005, "SqlServer", "9.0");
			synonymSql.Add(Query.Synonyms.AzureSynonym1_0, "SqlAzure", "10.25");
		}

		/// <summary>
		/// Create <see cref="SynonymTrl"></see>
		/// </summary>
		/// <param name="trl"></param>
		/// <param name="conn"></param>
		/// <since>4.0</since>
		public SynonymTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			// Name is the synonym name taken from the location.
			this.Name = this.Parser.DatabaseObject;
		}

		/// <summary>
		/// Create <see cref="SynonymTrl"></see>
		/// </summary>
		/// <param name="trl"></param>
		/// <param name="conn"></param>
		/// <param name="data"></param>
		/// <since>4.0</since>
		public SynonymTrl(string trl, IConnection conn, SynonymTrlData data)
			: this(trl, conn)
		{
			// Data supplied by the caller is handed to CacheData straight after construction.
			CacheData(data);
		}

		protected override object GenerateData
		{
			get
			{
				using (new Busy())
				{
					SynonymTrlData data = null;

					// On SqlAzure a dedicated connection is taken and switched to the synonym's
					// database, and the query receives only name and owner; on other servers the
					// database is passed as the first query parameter instead.
					if (Connection.Type == "SqlAzure")
					{
						// Azure does not support the fully-qualified 3-part names without database.
						// In order to get the base_object_name you will need to use 
						// EXEC('SELECT base_object_name FROM sys.synonyms Where Name =  + <synonym_name>') AT <database_name>.
						// This is documented in MSDN http://msdn.microsoft.com/en-us/library/ff658152.aspx
						IDbConnection conn = Connection.Db();
						try
						{
							// Holding the connection's sync object keeps the database switch and
							// the query together.
							lock (((Connection)Connection).SyncObject(conn))
							{
								Connection.ChangeSchema(conn, Parser.Schema);
								using (IDataReader reader = Connection.Query(conn, synonymSql.String(Connection), Name, owner))
								{
									if (reader.Read())
									{
										data = new SynonymTrlData();
										// The columns are base database, owner and object name, in
										// that order; DBNull becomes an empty string.
										data.BaseDatabaseName = reader[0] is DBNull ? string.Empty : (string)reader[0];
										data.BaseObjectOwner = reader[1] is DBNull ? string.Empty : (string)reader[1];
										data.BaseObjectName = reader[2] is DBNull ? string.Empty : (string)reader[2];
									}
								}
							}
						}
						finally
						{
							// The connection is released even when the query throws.
							Connection.Release(conn);
						}
					}
					else
					{
						using (IDataReader reader = Connection.Query(synonymSql.String(Connection), Parser.Schema, Name, owner))
						{
							if (reader.Read())
							{
								data = new SynonymTrlData();
								data.BaseDatabaseName = reader[0] is DBNull ? string.Empty : (string)reader[0];
								data.BaseObjectOwner = reader[1] is DBNull ? string.Empty : (string)reader[1];
								data.BaseObjectName = reader[2] is DBNull ? string.Empty : (string)reader[2];
							}
						}
					}

					// Null when no row matched the synonym.
					return data;
				}
			}
		}

		private SynonymTrlData InternalData
		{
			get
			{
				return (SynonymTrlData)Data;
			}
		}

		protected override Quest.Toad.Trl.TrlCollection GetListOfTrls()
		{
			TrlCollection trlCol = new TrlCollection();

			// Child nodes are properties, grants, extended properties (SqlServer only) and script,
			// in that order.
			trlCol.Add(new SynonymPropertiesTrl(Location + "/PROPERTIES", Connection));
			trlCol.Add(new SynonymGrantsTrl(Location + "/GRANTS", Connection));

			// 265122 - Remember to filter out synonyms in all 
			// locations that use the Extended Property Trl.
			if (Connection.Type == "SqlServer")
			{
				trlCol.Add(new SynonymExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
			}

			trlCol.Add(new SynonymObjectScriptTrl(Location + "/SCRIPT", Connection));

			return trlCol;
		}

		protected override int GetImageIndex()
		{
			return 109;
		}

		protected override object EncapsulateData(object data)
		{
			return new SynonymCache(this, data);
		}

		#region ITrl Members

		/// <summary>
		/// Description of Synonym
		/// </summary>
		/// <since>4.0</since>
		public override string Description
		{
			get
			{
				// Reads as Synonym database.schema.name, localized.
				return Common.Strings.GetLocalizedName("{0} {1}.{2}.{3}", Common.Strings.GetLocalizedName("Synonym"), this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
			}
			// The setter ignores its value, so the description always follows the location.
			set
			{
			}
		}

		/// <summary>
		/// Gets source for Synonym
		/// </summary>
		/// <since>4.0</since>
		public string Source
		{
			get
			{
				// Both sources come from the synonym's script node and differ only in the script
				// options passed.
				return SynonymObjectScriptTrl.GetSynonymObjectScriptTrl(this.Location, this.Connection).GetScript(ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		/// <summary>
		/// Gets the Recreating Source
		/// </summary>
		/// <since>4.0</since>
		public string RecreateSource
		{
			get
			{
				return SynonymObjectScriptTrl.GetSynonymObjectScriptTrl(this.Location, this.Connection).GetScript(ScriptOptions.GetScriptOptionsForRecreateSource(this.Connection));
			}
		}
		#endregion

		#region ITrlDrop Members

		/// <since>4.0</since>
		string ITrlDrop.GetDropSql(object options)
		{
			StringBuilder sb = new StringBuilder();
			ScriptOptions scriptOptions = options as ScriptOptions;
			// Null options, or options of another type, fall back to the drop defaults for the
			// connection.
			if (scriptOptions == null)
			{
				scriptOptions = ScriptOptions.GetScriptOptionsForDrop(this.Connection);
			}
			// 703518 - Synonyms can't specify a database. Here should be simple "DROP SYNONYM [SchemaName].[SynonymName]".
			sb.AppendFormat("DROP SYNONYM {0}.{1}",
				ScriptUtils.EncloseInSquareBrackets(Parser.Extra[1]),
				ScriptUtils.EncloseInSquareBrackets(Parser.DatabaseObject));
			// The script options decide whether a terminating semicolon is appended.
			ScriptUtils.AppendSemicolumn(sb, scriptOptions);

			return sb.ToString();
		}

		/// <since>4.0</since>
		public Quest.Toad.Trl.ITrl[] GetDropExtraTrls(object options)
		{
			// Dropping a synonym needs no extra objects.
			return null;
		}
		#endregion

		#region Static functions
		/// <summary>
		/// Gets trl location for sysnonym
		/// </summary>
		/// <param name="conn">Conntection</param>
		/// <param name="database">Database</param>
		/// <param name="owner">Synonym owner schema</param>
		/// <param name="name">Name of synonym</param>
		/// <returns>Trl location</returns>
		/// <since>4.0</since>
		public static string GetSynonymTrlLocation(IConnection conn, string database, string owner, string name)
		{
			// Extra[0] stays empty and Extra[1] holds the owner, which is where Description, the
			// drop SQL and the notes read it.
			return new TrlParser(conn.TypeTrl) { Type = "SYNONYM", Schema = database, DatabaseObject = name, Extra = new string[] { string.Empty, owner } }.Trl;
		}

		/// <summary>
		/// Gets Synonym trl
		/// </summary>
		/// <param name="conn">Connection</param>
		/// <param name="database">Database</param>
		/// <param name="owner">Synonym owner schema</param>
		/// <param name="name">Name of synonym</param>
		/// <returns>Trl</returns>
		/// <since>4.0</since>
		public static SynonymTrl GetSynonymTrl(IConnection conn, string database, string owner, string name)
		{
			return new SynonymTrl(GetSynonymTrlLocation(conn, database, owner, name), conn);
		}

		#endregion

		#region ITrlSynonym Members
		/// <summary>
		/// Returns the cached type name once set. With no loaded data it returns null and caches
		/// nothing. Otherwise it reads the type from an ObjectTypeTrl built on the base database,
		/// owner and name, with that TRL's cache invalidated first. The localized type name must
		/// parse case-insensitively as a ToadObjectType, or the call returns null. On success the
		/// field ends up holding the scheme's TRL name for that type.
		/// </summary>
		private string GetBaseObjectType()
		{
			if (this.baseObjectType == null)
			{
				TrlParser indexesTrlParser = TrlHelper.GetParser(Connection, this.Parser.Schema);
				indexesTrlParser.Type = "ObjectTypeTrl";
				ObjectTypeTrl objectTypeTrl = null;
				ToadObjectType objectType;
				SynonymTrlData data = this.InternalData;
				if (data != null)
				{
					objectTypeTrl = new ObjectTypeTrl(indexesTrlParser.Trl, this.Connection, data.BaseDatabaseName, data.BaseObjectOwner, data.BaseObjectName);
					objectTypeTrl.InvalidateCache();

					try
					{
						this.baseObjectType = Common.Utils.GetObjectTypeLocalizedName(objectTypeTrl.Type);
						objectType = (ToadObjectType)System.Enum.Parse(typeof(ToadObjectType), this.baseObjectType, true);
					}
					catch
					{
						return null;
					}

					this.baseObjectType = ((TrlScheme)this.Connection.Scheme).ResolveTrlName(this.Connection, objectType);
				}
			}
			return this.baseObjectType;
		}

		/// <summary>
		/// Gets real trl of object from synonym
		/// </summary>
		/// <since>4.0</since>
		public ITrl GetRealTrl()
		{
			string baseObjectType = GetBaseObjectType();

			if (!string.IsNullOrEmpty(baseObjectType))
			{
				SynonymTrlData data = this.InternalData;

				// A base object that is a synonym with this same name yields null, so the synonym
				// never resolves to itself.
				if (0 == string.Compare(baseObjectType, ToadObjectType.Synonym.ToString(), true) && 0 == string.Compare(this.Name, data.BaseObjectName))
					return null;

				// On SqlServer the base object's own database is used; on other connection types
				// the synonym's database is kept.
				return TrlScheme.CreateTrl(baseObjectType, 
					this.Connection.Type == "SqlServer" ? data.BaseDatabaseName : this.Parser.Schema, 
					data.BaseObjectName, 
					string.Empty, 
					data.BaseObjectOwner, 
					this.Connection);
			}

			return null;
		}
		#endregion

		#region ITrlColumnList Members

		/// <summary>
		/// Gets column trls of real object
		/// </summary>
		/// <since>4.0</since>
		public TrlCollection GetColumnTrls()
		{
			// Columns come from the resolved object when it lists columns; otherwise an empty
			// collection is returned, never null.
			ITrlColumnList realTrl = this.GetRealTrl() as ITrlColumnList;
			if (realTrl != null)
			{
				return realTrl.GetColumnTrls();
			}

			return new TrlCollection();
		}
		#endregion

		#region	ITrlExtraNotes	Members
		/// <summary>
		/// Read the current entended properties
		/// </summary>
		/// <returns></returns>
		public string Read()
		{
			ExtendedPropertiesPL epsPL = new ExtendedPropertiesPL();
			ExtendedProperty ep = new ExtendedProperty();
			ExtendedPropsObjectInfo obi = ExtendedPropsObjectInfo.GetSynonymInfo(this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);

			epsPL.Initialize(EnumActionType.Alter, obi, this.Connection, false);

			// The first property named with the description constant is used; if there is none,
			// the Value of a freshly created ExtendedProperty is returned.
			if (epsPL.Properties.Count > 0)
			{
				foreach (ExtendedProperty tmp in epsPL.Properties)
				{
					if (tmp.Name == ConstStrings.SqlPrincipal_MS_Description)
					{
						ep = tmp;
						break;
					}
				}
			}

			return ep.Value;
		}

		/// <summary>
		/// Update Notes
		/// </summary>
		/// <param name="notes"></param>
		public void Write(string notes)
		{
			StringBuilder notesSql = new StringBuilder();
			ExtendedPropsObjectInfo info = ExtendedPropsObjectInfo.GetSynonymInfo(this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);

			ScriptOptions options = new ScriptOptions();
			// The script switches to the synonym's database, then drops and recreates the
			// description property with the new notes, and runs as one statement text.
			options.BatchSeparatorEnabled = false;

			ScriptUtils.GetScriptChangeDB(Parser.Schema, notesSql, options);
			notesSql.Append(info.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, this.Connection));

			string tmpSql = notesSql.ToString();
			CommandResult result = ScriptEngineHelper.ExecuteStatement(ref tmpSql, (Connection)this.Connection);

			// Any execution error is rethrown to the caller.
			if (result.Exception != null)
			{
				throw result.Exception;
			}
		}

		public string NotesDescription(ITrl trl)
		{
			// Joins the description constant, the localized word of, and the given object's
			// description, separated by spaces.
			return ConstStrings.SqlPrincipal_MS_Description + " " + Global.GetString(typeof(SynonymTrl), "of") + " " + trl.Description;
		}

		/// <summary>
		/// Check if sysnonym supports notes
		/// </summary>
		/// <returns>true if connection doesn't SqlAzure</returns>
		/// <since>4.0</since>
		public bool NotesSupported
		{
			// Notes are unavailable on SqlAzure, matching the missing extended-properties node
			// there.
			get { return Connection.Type != "SqlAzure"; }
		}

		public string NotesMenuCaption
		{
			get { return ConstStrings.SqlPrincipal_MS_Description; }
		}
		#endregion
	}
}
