/*
 * Tree node for one SQL Server default. It builds its TRL location from database, schema and name,
 * and exposes child nodes for properties, bound columns, data types, extended properties and
 * script. Source and RecreateSource come from the default's script node with different script
 * options. DROP DEFAULT statements are built for ITrlDrop, with each name bracket-quoted.
 */
using System;
using System.Windows.Forms;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Base;


namespace Quest.Toad.SqlServer.Trl.Defaults
{
	/// <summary>
	/// Defined the trl for a SqlServer Default
	/// </summary>
	public sealed class DefaultTrl : LhsObjectInSchemaTrl, ITrlSource, ITrlDrop
	{
		// parser: DEFAULT/<database>.<schema>.<default>
		// name: <default>

        public static DefaultTrl GetDefaultTrl(IConnection connection, String databaseName, String schemaName, string defaultName)
        {
            // Returns null instead of a node when there is no connection.
            if(connection == null) return null;
            return new DefaultTrl(GetDefaultTrlLocation(connection, databaseName, schemaName, defaultName), connection);
        }

        public static string GetDefaultTrlLocation(IConnection connection, String databaseName, String schemaName, string defaultName)
        {
            TrlParser trlPath = TrlHelper.GetParser(connection, databaseName, schemaName, defaultName);
            trlPath.Type = "DEFAULT";
            return trlPath.Trl;
        }
		
		public DefaultTrl (string trl, IConnection conn) : base (trl, conn)
		{
			Name = Parser.DatabaseObject;
		}

		/// <summary>
		/// Each child's location is this node's location plus a fixed suffix, such as
		/// "/PROPERTIES".
		/// </summary>
		protected override TrlCollection GetListOfTrls ()
		{
			return new TrlCollection (
				new DefaultPropertiesTrl (Location + "/PROPERTIES", Connection),
				new DefaultColumnsTrl (Location + "/BOUNDCOLUMNS", Connection),
				new DefaultTypesTrl (Location + "/DATATYPES", Connection),
				new DefaultExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection),
				new DefaultObjectScriptTrl(Location + "/SCRIPT", Connection)
				);
		}
		
		protected override int GetImageIndex()
		{
			return 126;
		}

		/// <summary>
		/// Cached data is wrapped in a DefaultCache tied to this node.
		/// </summary>
		protected override object EncapsulateData (object data)
		{
			return new DefaultCache(this, data);
		}

		/// <summary>
		/// Example: database Sales, owner dbo, default Zero gives the localized form of "Default
		/// Sales.dbo.Zero". The setter ignores any value.
		/// </summary>
		public override string Description
		{
			get	
			{
				return Strings.GetLocalizedName("{0} {1}.{2}.{3}", 
				Strings.GetLocalizedName("Default"), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
			}
			set {}
		}

		#region Implementation of ITrlSource
		public string Source 
		{
			get 
			{
                DefaultObjectScriptTrl tmpDefaultObjectScriptTrl = DefaultObjectScriptTrl.GetDefaultObjectScriptTrl(this.Location, this.Connection);
				ScriptOptions scriptOption = ScriptOptions.GetScriptOptionsForSource(this);
                return tmpDefaultObjectScriptTrl.GetScript(scriptOption);
			}
		}
		#endregion

		#region Implementation of ITrlSource
		public string RecreateSource
		{
			get
			{
                DefaultObjectScriptTrl tmpObjectScriptTrl = DefaultObjectScriptTrl.GetDefaultObjectScriptTrl(this.Location, this.Connection);
				return tmpObjectScriptTrl.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
			}
		}
		#endregion

		#region Implementation of ITrlDrop

		private const string DropDefaultUserFormat = "DROP DEFAULT [{0}].[{1}];";
		private const string DropDefaultTableFormat = "DROP DEFAULT [{0}];";
		

		/// <summary>
		/// Null or non-ScriptOptions options fall back to a new ScriptOptions. Each ']' is doubled
		/// so a name stays inside its brackets. Example: owner dbo and name a]b with schema
		/// qualification give DROP DEFAULT [dbo].[a]]b]; and without it DROP DEFAULT [a]]b];
		/// </summary>
		string ITrlDrop.GetDropSql(object options)
		{
			ScriptOptions scriptOptions = options as ScriptOptions;
			if (scriptOptions == null)
				scriptOptions = new ScriptOptions();
			string tmpDropCommandLine = string.Empty;
			if (scriptOptions.SchemaQualifyEnabled)
				tmpDropCommandLine = string.Format(DropDefaultUserFormat, Parser.Extra[1].Replace("]","]]"), Parser.DatabaseObject.Replace("]","]]"));
			else
				tmpDropCommandLine = string.Format(DropDefaultTableFormat, Parser.DatabaseObject.Replace("]","]]"));

			return tmpDropCommandLine;
		}
		/// <summary>
		/// Dropping a default needs no other objects dropped, so there are no extra TRLs.
		/// </summary>
		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}
		#endregion
	}
}
