namespace Quest.Toad.SqlServer.Trl.PartitionSchemes
{
	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.LiveCache;

	/// <summary>
	/// Partition Scheme trl.
	/// </summary>
	public sealed class PartitionSchemeTrl : LhsObjectTrl, ITrlDrop, ITrlDependencies
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="trl">Trl.</param>
		/// <param name="conn">Connection.</param>
		public PartitionSchemeTrl(string trl, IConnection conn) : base(trl, conn)
		{
			// The node shows the bare scheme name; the schema part appears only in Description.
			this.Name = this.Parser.DatabaseObject;
		}

		/// <summary>
		/// Get the list of trls.
		/// </summary>
		/// <returns>trl collection.</returns>
		protected override TrlCollection GetListOfTrls()
		{
			TrlCollection sublist = new TrlCollection();
			// Child nodes are addressed by appending a fixed suffix to this trl's own location.
			sublist.Add(new PartitionSchemePropsTrl(this.Location + "/PROPERTIES", this.Connection));
			sublist.Add(new PartitionSchemeDependencyTrl(this.Location + "/FULLDEPENDENCES", this.Connection));
			sublist.Add(new PartitionSchemeObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));

			return sublist;
		}

		/// <summary>
		/// Data decapsulation method.
		/// </summary>
		/// <param name="data">Data retrieved from cache server.</param>
		/// <returns>Data that can be used inside test.</returns>
		protected override object EncapsulateData(object data)
		{
			return new PartitionSchemeCache(this, data);
		}

		/// <summary>
		/// Get the image index of a partition scheme.
		/// </summary>
		/// <returns>Image index.</returns>
		protected override int GetImageIndex()
		{
			// Fixed index into the shared image list; it must match the partition scheme icon
			// there.
			return 655;
		}

		/// <summary>
		/// Get description.
		/// </summary>
		public override string Description
		{
			get
			{
				return Common.Strings.GetLocalizedName("{0} {1}.{2}", Common.Strings.GetLocalizedName("Partition Scheme"), this.Parser.Schema, this.Parser.DatabaseObject);
			}
		}

		#region Routines to drop trl
		
		/// <summary>
		/// Generate the SQL for dropping this partition scheme
		/// </summary>
		/// <param name="options">Options may contain parameters such as "cascade", 'drop tablespace contents" ..etc</param>
		/// <returns>Drop sql</returns>
		string ITrlDrop.GetDropSql(object options)
		{
			// Closing brackets are doubled to keep the name inside the quoted identifier; a null
			// DatabaseObject would throw here.
			return "DROP PARTITION SCHEME [" + this.Parser.DatabaseObject.Replace("]", "]]") + "];\n";
		}

		/// <summary>
		/// An opportunity to generate additional TRLs which in conjunction with DROP SQL serve to constitute
		/// a complete DROP script.  For example for a TABLE there may be synonyms, indexes, triggers, constraints
		/// which will be lost with the DROP unless they are also explicitly dropped.
		/// </summary>
		/// <param name="options">Options may contain parameters such as "cascade", 'drop tablespace contents" ..etc</param>
		/// <returns>null in this case</returns>
		public ITrl[] GetDropExtraTrls(object options)
		{
			// A partition scheme needs no companion objects dropped alongside it.
			return null;
		}
		#endregion

		/// <summary>
		/// Get the Trl locator for a given Partition Scheme.
		/// </summary>
		/// <param name="iconnection">Connection.</param>
		/// <param name="databaseName">Database name.</param>
		/// <param name="schemeName">Partition scheme name.</param>
		/// <returns>Trl locator.</returns>
		public static string GetTrlLocator(IConnection iconnection, string databaseName, string schemeName)
		{
			TrlParser parser = TrlHelper.GetParser(iconnection, databaseName, schemeName);
			// The type must be set before reading Trl so the locator resolves to a partition
			// scheme node.
			parser.Type = "PARTITIONSCHEME";

			return parser.Trl;
		}

		/// <summary>
		/// Get the partition scheme trl.
		/// </summary>
		/// <param name="iconnection">Connection.</param>
		/// <param name="databaseName">Database name.</param>
		/// <param name="schemeName">Partition scheme name.</param>
		/// <returns>Trl.</returns>
		public static PartitionSchemeTrl GetTrl(IConnection iconnection, string databaseName, string schemeName)
		{
			string trl = GetTrlLocator(iconnection, databaseName, schemeName);
			PartitionSchemeTrl partitionSchemeTrl = new PartitionSchemeTrl(trl, iconnection);
			return partitionSchemeTrl;
		}

		/// <summary>
		/// Trl to find the objects which depend on this PS.
		/// </summary>
		public ObjDependencyTrl DependUsesTrl
		{
			get 
			{
				// Help related variables
				string dpndUsesFile = "TS20.chm";
				string dpndUsesTopic = "Tables\\Tables.htm";

				// Both dependency trls use the same object kind and differ only in the location
				// suffix, DEPUSES versus DEPUSEDBY.
				return new ObjDependencyTrl(this.Location + "/DEPUSES", this.Connection, Common.ObjDependency.PartitionScheme, dpndUsesFile, dpndUsesTopic);
			}
		}

		/// <summary>
		/// Trl to find the objects that use this PS.
		/// </summary>
		public ObjDependencyTrl DependUsedByTrl
		{
			get 
			{
				// Help related variables
				string dpndUsesFile = "TS20.chm";
				string dpndUsesTopic = "Tables\\Tables.htm";

				return new ObjDependencyTrl(this.Location + "/DEPUSEDBY", this.Connection, Common.ObjDependency.PartitionScheme, dpndUsesFile, dpndUsesTopic);
			}
		}

		/// <summary>
		/// All the objects that this Partition Scheme references. The objects are tables..etc.
		/// </summary>
		/// <returns>Collection of objects this Partition Scheme references.</returns>
		public TrlCollection GetDependUses()
		{
			// Builds a fresh dependency trl on every call, so each call queries again.
			return DependUsesTrl.GetDependences();
		}

		/// <summary>
		/// All the objects that reference this Partition Scheme. The objects are tables, indices, views..etc.
		/// </summary>
		/// <returns>Collection of objects that reference this Partition Scheme.</returns>
		public TrlCollection GetDependUsedBy()
		{
			return DependUsedByTrl.GetDependences();
		}
	}
}
