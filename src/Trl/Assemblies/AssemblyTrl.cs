/*
 * Models one assembly in a database as a browser node, built from a locator string whose object
 * segment becomes its Name. Child nodes for properties, dependencies, grants, extended properties
 * and script are made by appending fixed suffixes to this node's Location. Source text comes from
 * the script child node, and drop SQL is built from Name. The static helpers build the locator
 * from the connection's schema locator, so a node made by GetTrl reads back the same names through
 * its parser.
 */
using System;

using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{
	public sealed class AssemblyTrl : LhsObjectTrl, ITrlSource, ITrlDrop, ITrlDropOption, ITrlDependencies
	{
		public AssemblyTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			// Name comes from the object segment of the parsed locator, and GetDropSql later
			// quotes this value.
			Name = base.Parser.DatabaseObject;
		}

		/// <summary>
		/// Get a list of child trls.
		/// </summary>
		/// <returns></returns>
		protected override TrlCollection GetListOfTrls()
		{
			// Each child locator is this node's Location plus a fixed suffix, so a Location of L
			// gives L/PROPERTIES, L/FULLDEPENDENCES and so on, all on the same connection.
			TrlCollection lstTrls = new TrlCollection();

			lstTrls.Add(new AssemblyPropertiesTrl(
				Location + "/PROPERTIES",
				Connection
				));

			lstTrls.Add(new AssemblyDependencyTrl(
				Location + "/FULLDEPENDENCES",
				Connection
				));

			lstTrls.Add(new AssemblyGrantsTrl(
				Location + "/GRANTS",
				Connection
				));

			lstTrls.Add(new AssemblyExtendedPropertiesTrl(
				Location + "/EXTENDEDPROPERTIES",
				Connection
				));

			lstTrls.Add(new AssemblyObjectScriptTrl(
				Location + "/SCRIPT",
				Connection
				));

			return lstTrls;
		}


		public ObjDependencyTrl DependUsesTrl
		{
			get
			{
				string sHelpFileName = "TS20.chm";
				string sHelpTopicName = @"Assemblies\Assemblies.htm";

				// A new dependency node is built on every read of this property, so each
				// GetDependUses call works on a fresh instance.
				return new ObjDependencyTrl(
					Location + "/DEPUSES",
					Connection,
					ObjDependency.Assembly
					, sHelpFileName
					, sHelpTopicName
					);
			}
		}


		public ObjDependencyTrl DependUsedByTrl
		{
			get
			{
				string sHelpFileName = "TS20.chm";
				string sHelpTopicName = @"Assemblies\Assemblies.htm";

				return new ObjDependencyTrl(
					Location + "/DEPUSEDBY",
					Connection,
					ObjDependency.Assembly
					, sHelpFileName
					, sHelpTopicName
					);
			}
		}


		/// <summary>
		/// Get the image index in list for this trl.
		/// </summary>
		/// <returns></returns>
		protected override int GetImageIndex()
		{
			return 442;
		}

		protected override object EncapsulateData(object data)
		{
			return new AssemblyCache(this, data);
		}

		#region Overrides

		public override string Description
		{
			get
			{
				// With Schema "Sales" and object "Lib", this yields the localized word for
				// Assembly followed by "Sales.Lib"; the setter below discards any assigned value.
				return Strings.GetLocalizedName("{0} {1}.{2}"
					, Strings.GetLocalizedName("Assembly")
					, Parser.Schema
					, Parser.DatabaseObject
					);

			}
			set { }
		}

		public string Source
		{
			get
			{
				// Source uses options derived from this node, while RecreateSource uses one fixed
				// option set for the same script node.
				ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForSource(this);
				return AssemblyObjectScriptTrl.GetAssemblyObjectScriptTrl(Location, Connection).GetScript(scriptOptions);

			}
		}

		public string RecreateSource
		{
			get
			{
				return AssemblyObjectScriptTrl.GetAssemblyObjectScriptTrl(Location, Connection).GetScript(ScriptOptions.ScriptOptionsForRecreateSource);

			}
		}

		object ITrlDropOption.DropOptions
		{
			get
			{
				return new AssemblyDropOptions();
			}
		}
		object ITrlDropOption.GenerateSqlDropOptions
		{
			// Each read returns a new AssemblyDropOptions, through the DropOptions getter.
			get { return ((ITrlDropOption)this).DropOptions; }
		}
		string ITrlDrop.GetDropSql(object options)
		{
			// Any options object that is not an AssemblyDropOptions, null included, yields the
			// plain form without WITH NO DEPENDENTS.
			AssemblyDropOptions dropOptions = options as AssemblyDropOptions;

			// Closing brackets in the name are doubled so it stays inside one bracketed
			// identifier: a name a]b gives DROP ASSEMBLY [a]]b];
			return "DROP ASSEMBLY [" + Name.Replace("]", "]]") + (dropOptions != null && dropOptions.WithNoDependents ? "] WITH NO DEPENDENTS;" : "];");
		}
		public ITrl[] GetDropExtraTrls(object options)
		{
			// No extra nodes are dropped along with the assembly; callers get null rather than an
			// empty array.
			return null; 
		}
		#endregion

		public TrlCollection GetDependUses()
		{
			return DependUsesTrl.GetDependences();

		}
		public TrlCollection GetDependUsedBy()
		{
			return DependUsedByTrl.GetDependences();

		}

		public static string GetTrlLocator(IConnection connection, string databaseName, string assemblyName)
		{
			// The database name goes into the Schema slot and the assembly name into the object
			// slot, which the constructor reads back as Name.
			TrlParser parser = new TrlParser(connection.SchemaTrl);
			parser.Type = "ASSEMBLY";
			parser.Schema = databaseName;
			parser.DatabaseObject = assemblyName;
			return parser.Trl;
		}

		public static AssemblyTrl GetTrl(IConnection connection, string databaseName, string assemblyName)
		{
			string sAssemblyTrl = AssemblyTrl.GetTrlLocator(connection, databaseName, assemblyName);
			AssemblyTrl assemblyTrl = new AssemblyTrl(sAssemblyTrl, connection);
			return assemblyTrl;
		}
	}
}
