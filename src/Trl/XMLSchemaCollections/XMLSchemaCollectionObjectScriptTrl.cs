/*
 * Builds the creation script for an XML schema collection. It loads the collection's properties
 * through a properties TRL on the same TRL and connection. It also derives the collection's own
 * TRL from this one's parsed schema, object and second extra part.
 */
using System;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.XMLSchemaCollections;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.XMLSchemaCollections
{
    class XMLSchemaCollectionObjectScriptTrl : BaseObjectScriptTrl
    {
        public XMLSchemaCollectionObjectScriptTrl(String trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            XMLSchemaCollectionPropertiesTrl xmlSchemaCollectionPropertiesTrl = new XMLSchemaCollectionPropertiesTrl(Parser.Trl, Connection);

            // Script options are set before GetCreateScript runs, so the generated text follows
            // them.
            XMLSchemaCollectionProperties xmlSchemaCollectionProperties = new XMLSchemaCollectionProperties(xmlSchemaCollectionPropertiesTrl)
            {
                ScriptOptions = scriptOptions
            };
            ScriptClass script = new ScriptClass(xmlSchemaCollectionProperties.GetCreateScript());

            return script;
        }

        public override ITrl BaseTrl
        {
            get
            {
                // Parses from the connection's TRL type so the new TRL matches the same server
                // connection.
                TrlParser parser = new TrlParser(this.Connection.TypeTrl);
                parser.Type = "XMLSCHEMACOLLECTION";
                parser.Schema = this.Parser.Schema;
                parser.DatabaseObject = this.Parser.DatabaseObject;
                // The first extra part is left empty and only the second is copied, giving an
                // XMLSCHEMACOLLECTION TRL with the same schema and object.
                parser.Extra = new String[2];
                parser.Extra[0] = String.Empty;
                parser.Extra[1] = this.Parser.Extra[1];
                return new XMLSchemaCollectionTrl(parser.Trl, this.Connection);
            }
        }

        public override ToadObjectType ObjectType
        {
            get
            {
                return ToadObjectType.XMLSchemaCollection;
            }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                // No extended-properties info is supplied for this object type.
                return null;
            }
        }

    }
}
