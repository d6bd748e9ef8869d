/*
 * Holds the database, schema, name and XML text of an XML schema collection and turns them into
 * T-SQL scripts. The Trl constructor copies the four values from an
 * XMLSchemaCollectionPropertiesTrl and also stores an untouched copy as OriginalProperties, so
 * later edits can be compared against what was loaded. GetCreateScript emits an optional USE line
 * and batch separator, an optional existence guard, and the CREATE statement. GetAlterScript
 * compares the current XML with the original and emits USE, DROP and CREATE only when they differ.
 * Both scripts read their flags from ScriptOptions and the batch separator from SqlServerSettings.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
namespace Quest.Toad.SqlServer.Doe.XMLSchemaCollections
{
   internal class XMLSchemaCollectionProperties : BaseGlobalizedObject
   {

      #region Constructors and Destructor

      public XMLSchemaCollectionProperties()
      {
      }

      /// <summary>
      /// The database name comes from the Trl parser's Schema field, while the schema comes from
      /// the Trl's own Schema. All four values are then copied into a second instance, whose own
      /// old_properties stays null.
      /// </summary>
      public XMLSchemaCollectionProperties( XMLSchemaCollectionPropertiesTrl trl )
      {
         database = trl.Parser.Schema;
         schema = trl.Schema;
         name = trl.XMLSchemaCollName;
         xml = trl.XML;

         old_properties = new XMLSchemaCollectionProperties();
         old_properties.Database = Database;
         old_properties.Schema = Schema;
         old_properties.Name = Name;
         old_properties.XML = XML;
      }

      #endregion // Constructors and Destructor
      #region Properties

      /// <summary>
      /// Set only by the Trl constructor; an instance made with the parameterless constructor
      /// leaves it null.
      /// </summary>
      public XMLSchemaCollectionProperties OriginalProperties
      {
         get
         {
            return old_properties;
         }
      }

      public string Database
      {
         get { return database; }
         set { database = value; }
      }

      public string Schema
      {
         get { return schema; }
         set { schema = value; }
      }


      public string Name
      {
         get { return name; }
         set { name = value; }
      }

      public string XML
      {
         get { return xml; }
         set { xml = value; }
      }

      #endregion // Properties

      #region Public Members
      public string GetCreateScript()
      {
         // This is the schema-qualified bracketed name. The existence check uses it even when the
         // CREATE line leaves the schema out.
         string nameInBrackets = DoeUtils.EncloseInSquareBrackets( Schema, Name );
         string nameInBracketsUse = nameInBrackets;

         nameInBracketsUse = nameInBrackets;
         // if use schema is true, don't add schema name
         if( ScriptOptions.SchemaQualifyEnabled == false )
         {
            nameInBracketsUse = DoeUtils.EncloseInSquareBrackets( Name );
         }

         StringBuilder sb = new StringBuilder();
         // When scripting for a script page, the USE line and its separator are left out, so the
         // script runs against whatever database is current.
         if( ScriptOptions.ScriptForScriptPage == false )
         {
            sb.AppendFormat( String.Format( "USE {0};\n", DoeUtils.EncloseInSquareBrackets( Database ) ) );
            if( ScriptOptions.BatchSeparatorEnabled == true )
            {
               sb.AppendLine( SqlServerSettings.Instance.BatchSeparator );
            }
         }

         if( ScriptOptions.CheckForExistenceEnabled == true )
         {
            // The name is compared in its quotename form, so it is the schema-qualified bracketed
            // name; single quotes are doubled to stay inside the N'' literal.
            sb.AppendLine( String.Format(
             "IF NOT EXISTS (SELECT * FROM sys.xml_schema_collections c, sys.schemas s WHERE c.schema_id = s.schema_id AND (quotename(s.name) + '.' + quotename(c.name)) = N'{0}')",
             ( nameInBrackets ?? string.Empty ).Replace( "'", "''" ) ) );
         }

         sb.AppendLine( String.Format( "CREATE XML SCHEMA COLLECTION {0} AS", nameInBracketsUse ) );
         // Doubling single quotes keeps the XML inside the N'' literal. For example, XML
         // containing it's is written as it''s. A null XML is written as an empty literal.
         sb.AppendLine( String.Format( "N'{0}'", ( XML ?? string.Empty ).Replace( "'", "''" ) ) );

         return sb.ToString();
      }

      public string GetAlterScript()
      {
         StringBuilder sb = new StringBuilder();
         // String inequality compares the full text, so any change at all, even whitespace,
         // produces a full drop and re-create. When the XML is unchanged, the result is an empty
         // string.
         if( XML != old_properties.XML )
         {
            sb.AppendFormat( String.Format( "USE {0};\n", DoeUtils.EncloseInSquareBrackets( Database ) ) );
            if( ScriptOptions.BatchSeparatorEnabled == true )
            {
               sb.AppendLine( SqlServerSettings.Instance.BatchSeparator );
            }

            // The collection is dropped and re-created rather than altered in place, and the
            // separator between DROP and CREATE appears only when batch separators are enabled.
            // Unlike GetCreateScript, the name here is always schema-qualified and the USE line is
            // always written.
            sb.AppendLine( String.Format( "DROP XML SCHEMA COLLECTION {0}", DoeUtils.EncloseInSquareBrackets( Schema, Name ) ) );
            if( ScriptOptions.BatchSeparatorEnabled == true )
            {
               sb.AppendLine( SqlServerSettings.Instance.BatchSeparator );
            }

            sb.AppendLine( String.Format( "CREATE XML SCHEMA COLLECTION {0} AS", DoeUtils.EncloseInSquareBrackets( Schema, Name ) ) );
            sb.AppendLine( String.Format( "N'{0}'", ( XML ?? string.Empty ).Replace( "'", "''" ) ) );
         }

         return sb.ToString();
      }
      #endregion

      #region Data members
      private string database;
      private string schema;
      private string name;

      private string xml;

      private XMLSchemaCollectionProperties old_properties = null;
      #endregion //Data members
   }
}
