namespace Quest.Toad.SqlServer.Trl.PartitionFunctions
{
	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.LiveCache;

	/// <summary>
	/// Partition Function trl. Parser.Schema is the database and Parser.DatabaseObject the
	/// function name.
	/// </summary>
	public sealed class PartitionFunctionTrl : LhsObjectTrl, ITrlDrop, ITrlDependencies
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="trl">Trl.</param>
		/// <param name="conn">Connection.</param>
		public PartitionFunctionTrl(string trl, IConnection conn) : base(trl, conn)
		{
			// The node shows the bare function name; the database appears only in Description.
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
			sublist.Add(new PartitionFunctionPropsTrl(this.Location + "/PROPERTIES", this.Connection));
			sublist.Add(new PartitionFunctionParametersTrl(this.Location + "/PARAMS", this.Connection));
			sublist.Add(new PartitionFunctionObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));

			return sublist;
		}

		/// <summary>
		/// Data decapsulation method.
		/// </summary>
		/// <param name="data">Data retrieved from cache server.</param>
		/// <returns>Data that can be used inside test.</returns>
		protected override object EncapsulateData(object data)
		{
			return new PartitionFunctionCache(this, data);
		}

		/// <summary>
		/// Get the image index of a partition function.
		/// </summary>
		/// <returns>Image index.</returns>
		protected override int GetImageIndex()
		{
			// Fixed index into the shared image list; the same icon as the partition function
			// list.
			return 671;
		}

		/// <summary>
		/// Get description.
		/// </summary>
		public override string Description
		{
			get
			{
				return Common.Strings.GetLocalizedName("{0} {1}.{2}", Common.Strings.GetLocalizedName("Partition Function"), this.Parser.Schema, this.Parser.DatabaseObject);
			}
		}

		#region Routines to drop trl
		
		/// <summary>
		/// Generate the SQL for dropping this partition function
		/// </summary>
		/// <param name="options">Options may contain parameters such as "cascade", 'drop tablespace contents" ..etc</param>
		/// <returns>Drop sql</returns>
		string ITrlDrop.GetDropSql(object options)
		{
			// Closing brackets are doubled to keep the name inside the quoted identifier; a null
			// DatabaseObject would throw here.
			return "DROP PARTITION FUNCTION [" + this.Parser.DatabaseObject.Replace("]", "]]") + "];\n";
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
			// A partition function needs no companion objects dropped alongside it.
			return null;
		}
		#endregion

		/// <summary>
		/// Get the Trl locator for a given Partition Function.
		/// </summary>
		/// <param name="iconnection">Connection.</param>
		/// <param name="databaseName">Database name.</param>
		/// <param name="functionName">Partition function name.</param>
		/// <returns>Trl locator.</returns>
		public static string GetTrlLocator(IConnection iconnection, string databaseName, string functionName)
		{
			TrlParser parser = TrlHelper.GetParser(iconnection, databaseName, functionName);
			// The type must be set before reading Trl so the locator resolves to a partition
			// function node.
			parser.Type = "PARTITIONFUNCTION";

			return parser.Trl;
		}

		/// <summary>
		/// Get the partition function trl.
		/// </summary>
		/// <param name="iconnection">Connection.</param>
		/// <param name="databaseName">Database name.</param>
		/// <param name="functionName">Partition function name.</param>
		/// <returns>Trl.</returns>
		public static PartitionFunctionTrl GetTrl(IConnection iconnection, string databaseName, string functionName)
		{
			return new PartitionFunctionTrl(GetTrlLocator(iconnection, databaseName, functionName), iconnection);
		}

		/// <summary>
		/// Trl to find the objects which depend on this PF.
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
				return new ObjDependencyTrl(this.Location + "/DEPUSES", this.Connection, Common.ObjDependency.PartitionFunction, dpndUsesFile, dpndUsesTopic);
			}
		}

		/// <summary>
		/// Trl to find the objects that use this PF.
		/// </summary>
		public ObjDependencyTrl DependUsedByTrl
		{
			get 
			{
				// Help related variables
				string dpndUsedByFile = "TS20.chm";
				string dpndUsedByTopic = "Tables\\Tables.htm";

				return new ObjDependencyTrl(this.Location + "/DEPUSEDBY", this.Connection, Common.ObjDependency.PartitionFunction, dpndUsedByFile, dpndUsedByTopic);
			}
		}

		/// <summary>
		/// All the objects that this Partition Function references. The objects are types..etc.
		/// </summary>
		/// <returns>Collection of objects this Partition Function references.</returns>
		public TrlCollection GetDependUses()
		{
			// Builds a fresh dependency trl on every call, so each call queries again.
			return DependUsesTrl.GetDependences();
		}

		/// <summary>
		/// All the objects that reference this Partition Function. The objects are partition schemes..etc.
		/// </summary>
		/// <returns>Collection of objects that reference this Partition Function.</returns>
		public TrlCollection GetDependUsedBy()
		{
			return DependUsedByTrl.GetDependences();
		}
	}
}
