/*
 * TRL node for one XML schema collection. The constructor takes the collection name from the
 * parser's DatabaseObject. The database is the parser's Schema and the owning schema sits in
 * Extra[1], the layout GetTrlLocator produces. Child TRLs for properties, namespaces, grants,
 * dependencies and script hang off this node's location by path suffix. Source, recreate source
 * and dependency lists are produced on demand through fresh script and dependency TRLs, and
 * GetDropSql builds the DROP statement.
 */
using System;

using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;


using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.XMLSchemaCollections
{
	public sealed class XMLSchemaCollectionTrl : LhsObjectInSchemaTrl, ITrlDrop, ITrlSource, ITrlDependencies
	{
		public XMLSchemaCollectionTrl(string trl, Quest.Toad.Db.IConnection conn) : base(trl, conn)
		{
			this.Name = this.Parser.DatabaseObject;
		}

		/// <summary>
		/// Each child location is this TRL's location plus a fixed suffix, all on the same
		/// connection.
		/// </summary>
		protected override TrlCollection GetListOfTrls()
		{
			TrlCollection trls = new TrlCollection();

			trls.Add(new XMLSchemaCollectionPropertiesTrl(this.Location + "/PROPERTIES", this.Connection));
			trls.Add(new XMLSchemaCollectionNamespacesTrl(this.Location + "/NAMESPACES", this.Connection));
			trls.Add(new XMLSchemaCollectionGrantsTrl(this.Location + "/GRANTS", this.Connection));
			trls.Add(new XmlSchemaCollectionDependencyTrl(this.Location + "/FULLDEPENDENCES", this.Connection));
			trls.Add(new XMLSchemaCollectionObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));

			return trls;
		}

		protected override int GetImageIndex()
		{
			return 543;
		}


		#region ITrlSource Members

		/// <summary>
		/// A new script TRL is created on each read; Source and RecreateSource differ only in their
		/// script options.
		/// </summary>
		public string Source
		{
			get
			{
				XMLSchemaCollectionObjectScriptTrl xscript = new XMLSchemaCollectionObjectScriptTrl(this.Location + "/SCRIPT", this.Connection);
				return xscript.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		public string RecreateSource
		{
			get
			{
				XMLSchemaCollectionObjectScriptTrl xscript = new XMLSchemaCollectionObjectScriptTrl(this.Location + "/SCRIPT", this.Connection);
				return xscript.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
			}
		}

		#endregion


		#region ITrlDrop Members

		string ITrlDrop.GetDropSql(object options)
		{
			// Doubling ] inside the brackets keeps names intact, e.g. a]b becomes [a]]b].
			return string.Format("DROP XML SCHEMA COLLECTION [{0}].[{1}];", this.Parser.Extra[1].Replace("]", "]]"), this.Name.Replace("]", "]]"));
		}
		public ITrl[]						GetDropExtraTrls(object options)
		{
			// Returning null means the drop needs no further TRLs.
			return null;
		}

		#endregion

		#region Static Helper Methods
		public static string GetTrlLocator(IConnection conn, string database, string schema, string xmlSchemaCollName)
		{
			// Extra[0] is empty and Extra[1] holds the schema, matching what GetDropSql reads
			// back.
			return new TrlParser(conn.TypeTrl)
			{
				Type = "XMLSCHEMACOLLECTION",
				Schema = database,
				DatabaseObject = xmlSchemaCollName,
				Extra = new string[] { string.Empty, schema }
			}.Trl;
		}

		public static XMLSchemaCollectionTrl GetTrl(IConnection conn, string database, string schema, string xmlSchemaCollName)
		{
			return new XMLSchemaCollectionTrl(GetTrlLocator(conn, database, schema, xmlSchemaCollName), conn);
		}
		#endregion

		#region Depedency Methods
		/// <summary>
		/// Each access builds a new dependency TRL at /DEPUSES, or /DEPUSEDBY below, with help-file
		/// references attached.
		/// </summary>
		public ObjDependencyTrl DependUsesTrl
		{
			get 
			{
				string relHelpFile = "TS20.chm";
				string relHTMLFile = "Tables\\Tables.htm";
				return new ObjDependencyTrl(this.Location + "/DEPUSES", this.Connection, Quest.Toad.SqlServer.Common.ObjDependency.XMLSchemaCollection, relHelpFile, relHTMLFile);
			}
		}
		public ObjDependencyTrl DependUsedByTrl
		{
			get 
			{
				string relHelpFile = "TS20.chm";
				string relHTMLFile = "Tables\\Tables.htm";
				return new ObjDependencyTrl(this.Location + "/DEPUSEDBY", this.Connection, Quest.Toad.SqlServer.Common.ObjDependency.XMLSchemaCollection, relHelpFile, relHTMLFile);
			}
		}
		
		public TrlCollection GetDependUses()
		{
			return DependUsesTrl.GetDependences();
		}
		public TrlCollection GetDependUsedBy()
		{
			return DependUsedByTrl.GetDependences();
		}
		#endregion
	}
}
