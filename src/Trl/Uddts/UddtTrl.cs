/*
 * Represents one user-defined type in a database tree. The locator's Schema is the database,
 * DatabaseObject is the type name and the second Extra entry is the owner. GenerateData runs the
 * per-version query to fill a UddtTrlData with the CLR flag, table flag and base type, and
 * IsCLRType, IsTableType and BaseType read that object back through Data. GetListOfTrls uses these
 * flags together with the connection type and version to choose child nodes, and the drop, source
 * and dependency members build statements or helper trails from the same locator parts. Init must
 * run before any data is generated.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;
using Quest.Toad.Processing;
using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
	public sealed class UddtTrl : LhsObjectInSchemaTrl, ITrlSource, ICloneable, ITrlDrop, ITrlDependencies
	{
		private bool isCLRType;									// Is this UDDT a CLR type?
		private bool isTableType;								// Is this UDDT a TABLE type?
		private string baseType = string.Empty;					// Holds the base type (e.g. varchar or int) for this UDDT type
		private static Sql uddtTrlSql;							// Holds the sql for the UDDT data

		public UddtTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Name = this.Parser.DatabaseObject;
		}

		/// <summary>
		/// Used by Clone. The given data is copied into the fields and passed to CacheData, so the
		/// new trail starts with that data already attached.
		/// </summary>
		public UddtTrl(string trl, IConnection conn, UddtTrlData data): this(trl, conn)
		{
			this.isCLRType = data.IsCLRType;
			this.isTableType = data.IsTableType;
			this.baseType = data.BaseType;
			base.CacheData(data);
		}

		public bool IsTableType
		{
			get
			{
				return this.InternalData.IsTableType;
			}
		}

		public string BaseType
		{
			get
			{
				return this.InternalData.BaseType;
			}
		}

		protected override object GenerateData
		{
			get
			{
				using (new Busy())
				{
					UddtTrlData data = new UddtTrlData();

					// For SqlAzure the query takes no database parameter. A connection is
					// therefore taken, switched to the locator's database under its sync lock,
					// queried, and released in finally even if the query throws.
					if (Connection.Type == "SqlAzure")
					{
						System.Data.IDbConnection connection = Connection.Db() as System.Data.IDbConnection;

						try
						{
							lock (((Quest.Toad.Db.Connection)this.Connection).SyncObject(connection))
							{
								this.Connection.ChangeSchema(connection, Parser.Schema);
								// The parameters are the type name and owner. On this path column
								// 0 is not read, and the CLR flag is always false.
								using (System.Data.IDataReader reader = Connection.Query(connection, uddtTrlSql.String(this.Connection), new object[] { Name, owner }))
								{
									if (reader.Read())
									{
										data.IsCLRType = false;
										data.IsTableType = (bool)reader[1];
										data.BaseType = (string)reader[2];
									}
								}
							}
						}
						finally
						{
							Connection.Release(connection);
						}
					}
					else
					{
						// Other connection types pass the database as the first parameter,
						// followed by name and owner. Columns 0 to 2 are read as CLR flag, table
						// flag and base type.
						using (System.Data.IDataReader reader = Connection.Query(uddtTrlSql.String(this.Connection), new object[] { Parser.Schema, Name, owner }))
						{
							if (reader.Read())
							{
								data.IsCLRType = (bool)reader[0];
								data.IsTableType = (bool)reader[1];
								data.BaseType = (string)reader[2];
							}
						}
					}

					this.isCLRType = data.IsCLRType;
					this.isTableType = data.IsTableType;
					this.baseType = data.BaseType;

					return data;
				}
			}
		}

		protected override TrlCollection GetListOfTrls()
		{
			// The child list depends on server and data. A SqlAzure table type gets PROPERTIES,
			// GRANTS, COLUMNS, CHECKCONSTRAINTS, UDTT-CONSTRAINTS and SCRIPT. A non-CLR type on
			// SqlServer major version 8 gets PROPERTIES, FULLDEPENDENCES, EXTENDEDPROPERTIES and
			// SCRIPT.
			TrlCollection list = new TrlCollection();
			list.Add(new UddtPropertiesTrl(this.Location + "/PROPERTIES", this.Connection));
			if (Connection.Type == "SqlServer")
			{
				list.Add(new UddtDependencyTrl(Location + "/FULLDEPENDENCES", Connection));
			}
			if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9 ))
			{
				list.Add(new UddtGrantsTrl(Location + "/GRANTS", Connection));
				if (this.IsTableType)
				{
					list.Add(new UDTTColumnTrl(Location + "/COLUMNS", Connection));
					list.Add(new UDTTCheckConstrTrl(Location + "/CHECKCONSTRAINTS", Connection));
					list.Add(new UDTTIndexesTrl(Location + "/UDTT-CONSTRAINTS", Connection));
				}
			}
			if (Connection.Type == "SqlServer" && !this.IsCLRType)
			{
				list.Add(new UddtExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
			}
			list.Add(new UddtObjectScriptTrl(Location + "/SCRIPT", Connection));

			return list;
		}
		

		/// <summary>
		/// Gets the Dependencies package of the current UDDT
		/// </summary>
		public ObjDependencyTrl DependUsesTrl
		{
			get
			{
				string localHelpFile = "TS20.chm";
				string localHelpTopic = "UDDTs\\UDDTs.htm";
				// CLR types use the CLR-specific dependency mode. The trail sits under /DEPUSES
				// and uses the UDDT help topic.
				ObjDependency depMode = this.IsCLRType ? ObjDependency.UDDT_Referenced_By_CLR : ObjDependency.UDDT_Referenced_By;

				ObjDependencyTrl depTrl = new ObjDependencyTrl(this.Location + "/DEPUSES", this.Connection, depMode, localHelpFile, localHelpTopic);
				return depTrl;
			}
		}

		/// <summary>
		/// Gets the Dependencies package that shows the objects that use the current UDDT
		/// </summary>
		public ObjDependencyTrl DependUsedByTrl
		{
			get
			{
				string localHelpFile = "TS20.chm";
				string localHelpTopic = "UDDTs\\UDDTs.htm";
				ObjDependency depMode = this.IsCLRType ? ObjDependency.UDDT_Referenced_By_CLR : ObjDependency.UDDT_Referenced_By;
				ObjDependencyTrl depTrl = new ObjDependencyTrl(this.Location + "/DEPUSEDBY", this.Connection, depMode, localHelpFile, localHelpTopic);
				return depTrl;
			}
		}

		
		protected override int GetImageIndex()
		{
			// Get Base Icon
			int index = 563;
			// Check Condition and add another icon if necessary
			if (this.IsCLRType)
			{
				// A CLR type gets a composite image built from the base index and a second image
				// index; all other types keep the base index.
				index = CompositeImageManager.CompositeImageIndex(new int[] { 482, index });
			}
			return index;
		}

		protected override object EncapsulateData(object data)
		{
			return new Quest.Toad.SqlServer.LiveCache.UddtCache(this, data);
		}
		
		#region Properties
	
		/// <summary>
		/// Internal convenient data accessor
		/// </summary>
		private UddtTrlData InternalData
		{
			get
			{
				// This is a hard cast: Data must be a UddtTrlData or the cast throws. IsTableType,
				// BaseType and IsCLRType all read through here.
				return (UddtTrlData)this.Data;
			}
		}

		/// <summary>
		/// Is this a CLR-based type?
		/// </summary>
		public override bool IsCLRType
		{
			get
			{
				return this.InternalData.IsCLRType;
			}
			set
			{
				this.InternalData.IsCLRType = value;
			}
		}
		#endregion

		public override string Description
		{
			get
			{
				// Formats as 'UDDT database.owner.name', taking the owner from the second Extra
				// entry. For example, database Sales, owner dbo and type Phone give 'UDDT
				// Sales.dbo.Phone' before localization.
				return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}.{2}.{3}", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("UDDT"), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
			}
		}

		/// <summary>
		/// Returns the definition (source) of the current UDDT
		/// </summary>
		public string Source
		{
			get
			{
				// Both source forms come from a script trail built on this locator. Source uses
				// options derived from this object, and RecreateSource uses options derived from
				// the connection.
				UddtObjectScriptTrl uddtScript = UddtObjectScriptTrl.GetUddtObjectScriptTrl(this.Location, this.Connection);
				return uddtScript.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		public string RecreateSource
		{
			get
			{
				UddtObjectScriptTrl uddtScript = UddtObjectScriptTrl.GetUddtObjectScriptTrl(this.Location, this.Connection);
				return uddtScript.GetScript(ScriptOptions.GetScriptOptionsForRecreateSource(this.Connection));
			}
		}

		#region ICloneable Members

		object ICloneable.Clone()
		{
			UddtTrl newTrl = null;
			// The cache stays locked while the data is copied and is released in finally even if
			// copying throws. The copy is taken from Data cast to UddtTrlData.
			Quest.Toad.Cache.ILiveCache cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
			if (cache != null)
			{
				try
				{
					if (cache.Data != null)
					{
						UddtTrlData clonedData = (this.Data as UddtTrlData).Clone() as UddtTrlData;
						newTrl = new UddtTrl(this.Parser.Trl, this.Connection, clonedData);
					}
				}
				finally
				{
					cache.Release();
				}
			}
			// When there is no cache or no cached data, the clone is built from the locator alone,
			// without data.
			if (newTrl == null) return new UddtTrl(this.Location, this.Connection);
			return newTrl;
		}

		#endregion


		#region ITrlDependencies Members

		public TrlCollection GetDependUses()
		{
			return DependUsesTrl.GetDependences();
		}

		public TrlCollection GetDependUsedBy()
		{
			return DependUsedByTrl.GetDependences();
		}

		#endregion
		
		#region ITrlDrop Members

		string ITrlDrop.GetDropSql(object options)
		{
			// A missing or non-ScriptOptions argument falls back to a default ScriptOptions, and
			// its SchemaQualifyEnabled then decides which form is produced.
			ScriptOptions options1 = options as ScriptOptions;
			if (options1 == null)
			{
				options1 = new ScriptOptions();
			}

			string result = string.Empty;
			// Version 9 and later use DROP TYPE with ] doubled inside the brackets: owner dbo and
			// name a]b give DROP TYPE [dbo].[a]]b];. Older versions call sp_droptype with '
			// doubled: name a'b gives N'a''b'.
			if (this.Connection.Version.Major >= 9)
			{
				if (options1.SchemaQualifyEnabled)
				{
					result = string.Format("DROP TYPE [{0}].[{1}];", Parser.Extra[1].Replace("]", "]]"), Parser.DatabaseObject.Replace("]", "]]"));
				}
				else
				{
					result = string.Format("DROP TYPE [{0}];", Parser.DatabaseObject.Replace("]", "]]"));
				}
			}
			else
			{
				result = string.Format("exec sp_droptype @typename = N'{0}';", Parser.DatabaseObject.Replace("'", "''"));
			}
			return result;
		}

		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}

		#endregion

		#region LiveSQLs

		public static void Init()
		{
			// Stores four texts keyed by server type and version string. GenerateData reads them
			// at call time and expects the column order CLR flag, table flag, base type.
			uddtTrlSql = new Quest.Toad.Db.Sql(typeof(UddtTrl), "UddtTrl", "Get basic information about a UDDT");
			uddtTrlSql.Add(Quest.Toad.SqlServer.Query.Uddts.Uddt2K, "SqlServer", "8.0");
			uddtTrlSql.Add(Quest.Toad.SqlServer.Query.Uddts.Uddt2005, "SqlServer", "9.0");
			uddtTrlSql.Add(Quest.Toad.SqlServer.Query.Uddts.Uddt2008, "SqlServer", "10.0");
			uddtTrlSql.Add(Quest.Toad.SqlServer.Query.Uddts.AzureUddt1_0, "SqlAzure", "10.25");
		}

		#endregion

		#region Constructor hooks

		public static string GetUddtTrlLocation(IConnection conn, string database, string owner, string udtName)
		{
			TrlParser p = new TrlParser(conn.TypeTrl);
			p.Type = "UDDT";
			p.Schema = database;
			p.DatabaseObject = udtName;
			// The first Extra slot is empty and the owner goes second, because Description and the
			// drop statement read Extra[1].
			p.Extra = new string[] { String.Empty, owner };
			return p.Trl;

		}

		public static UddtTrl GetUddtTrl(IConnection conn, string database, string owner, string udtName)
		{
			string trl = GetUddtTrlLocation(conn, database, owner, udtName);
			return new UddtTrl(trl, conn);
		}

		#endregion
	}
}
