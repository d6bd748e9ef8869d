/*
 * Represents one database schema as a TRL node. The node is built from a TRL location whose parser
 * supplies the schema name. It exposes child nodes for properties, grants, extended properties and
 * script, and it produces the DROP statement and the CREATE source text. Whether the schema is a
 * system object comes either from the three-argument constructor or from a properties TRL read
 * when the getter is called. Static helpers build the location string from a connection, a
 * database and a schema name, so callers can get a node without knowing the TRL format.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.Tables;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Schemas
{
    public sealed class SchemaTrl : LhsObjectTrl, ITrlDrop, ITrlSource, ICloneable
    {
        /// <summary>
        /// True only when the system flag was given at construction or copied by Clone; while it is
        /// false, the SystemObject getter asks a properties TRL instead.
        /// </summary>
        private bool SystemObjectInitialized;
        public SchemaTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }


        public SchemaTrl(string trl, IConnection conn, bool isSystem)
            : this(trl, conn)
        {
            SystemObjectInitialized = true;
            SystemObject = isSystem;
        }
        #region Cached objects
        /// <summary>
        /// Returns all the child TRL-objects for this schema, i.e. the properties and the objects of 
        /// the schema.
        /// </summary>
        /// <returns>All child TRL-objects for this schema</returns>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trls = new TrlCollection();
            trls.Add(new SchemaPropertiesTrl(this.Location + "/" + "PROPERTIES", this.Connection));
            trls.Add(new SchemaGrantsTrl(this.Location + "/" + "GRANTS", this.Connection));
            // Extended properties are offered only when the connection type is exactly
            // "SqlServer"; other types such as "SqlAzure" get the other three children only.
            if ( this.Connection.Type == "SqlServer" )
                trls.Add(new SchemaExtendedPropertiesTrl(this.Location + "/" + "EXTENDEDPROPERTIES", this.Connection));
            trls.Add(new SchemaObjectScriptTrl(this.Location + "/" + "SCRIPT", this.Connection));
            return trls;
        }
        #endregion

		/// <summary>
		/// Get the image index.
		/// </summary>
        protected override int GetImageIndex()
        {
            return 92;
        }


        public override bool SystemObject
        {
            get
            {
                // Without a flag from the constructor, each read builds a new SchemaPropertiesTrl
                // under this location and stores its SystemObject in the base property.
                if (!SystemObjectInitialized)
                {
                    SchemaPropertiesTrl trl = new SchemaPropertiesTrl(this.Location + "/" + "PROPERTIES", this.Connection);
                    base.SystemObject = trl.SystemObject;
                }
                return base.SystemObject;
            }
            set { base.SystemObject = value; }
        }

		/// <summary>
		/// Caches the data.
		/// </summary>
        protected override object EncapsulateData(object data)
        {

            return new SchemaCache(this, data);
        }

        /// <summary>
        /// Encapsulates the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            set { ; }
            get
            {
                return Common.Strings.GetLocalizedName("{0} {1}.{2}",
                    Common.Strings.GetLocalizedName("Schema"), Parser.Schema, Parser.DatabaseObject);
            }
        }


        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            // The name is put in brackets and any closing bracket is doubled, so a schema named
            // a]b yields DROP SCHEMA [a]]b];.
            return "DROP SCHEMA [" + Parser.DatabaseObject.Replace("]", "]]") + "];";
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
			return null;
        }

        #endregion



		/// <returns>Location of the "virtual" SCHEMA TRL file based on the location "virtual" file of the connection</returns>
		public static string GetSchemaTrlLocation(IConnection connection, string database, string schemaName)
		{
			// The parser's Schema slot holds the database name and DatabaseObject holds the schema
			// name, which the constructor later reads back into Name.
			TrlParser tp = new TrlParser(connection.TypeTrl);
			tp.Type = "SCHEMA";
			tp.Schema = database;
			tp.DatabaseObject = schemaName;

			return tp.Trl;
		}

		/// <returns>The SCHEMA TRL with the location "virtual" file of the connection</returns>
		public static SchemaTrl GetSchemaTrl(IConnection connection, string database, string schemaName)
		{
			string schemaTrlLocation = GetSchemaTrlLocation(connection, database, schemaName);
			return new SchemaTrl(schemaTrlLocation, connection);
		}

		#region ITrlSource Members

		public string Source
		{
			get
			{
				// Source and RecreateSource both go through the schema's script TRL and differ
				// only in their script options: Source takes them from this node, RecreateSource
				// from the connection.
				SchemaObjectScriptTrl ssot = SchemaObjectScriptTrl.GetSchemaObjectScriptTrl(this.Location, this.Connection);
				return ssot.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		public string RecreateSource
		{
			get
			{
				SchemaObjectScriptTrl ssot = SchemaObjectScriptTrl.GetSchemaObjectScriptTrl(this.Location, this.Connection);
				return ssot.GetScript(ScriptOptions.GetScriptOptionsForRecreateSource(this.Connection));
			}
		}
		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
        {
            // The clone carries both the flag and its initialized state, so it answers
            // SystemObject without building a properties TRL when the original already knew the
            // value; reading this.SystemObject here may itself trigger that lookup.
            return new SchemaTrl(this.Location, this.Connection)
                {
                    SystemObject = this.SystemObject,
                    SystemObjectInitialized = this.SystemObjectInitialized
                };
        }

        #endregion
    }

}
