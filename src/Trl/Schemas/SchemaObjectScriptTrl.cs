/*
 * Produces the CREATE script for a schema object. It builds a SchemaProperties object from the
 * schema TRL, which it finds through the parser's Schema and DatabaseObject values, passes in the
 * caller's script options, and wraps the resulting create script in a ScriptClass.
 */
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Schemas;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;


namespace Quest.Toad.SqlServer.Trl.Schemas
{
    internal class SchemaObjectScriptTrl : BaseObjectScriptTrl
    {

        public SchemaObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            // ScriptOptions is set in the initializer, before GetCreateScript runs, so the
            // generated script follows the options the caller passed in.
            var schemaProps = new SchemaProperties(BaseTrl) { ScriptOptions = scriptOptions };
            return new ScriptClass(schemaProps.GetCreateScript());
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.Schema; }
        }
        public override ITrl BaseTrl
        {
            // The schema TRL is fetched through SchemaTrl.GetSchemaTrl each time this property is
            // read.
            get { return SchemaTrl.GetSchemaTrl(Connection, Parser.Schema, Parser.DatabaseObject); }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get { return ExtendedPropsObjectInfo.GetSchemaObjectInfo(Parser.Schema, Parser.DatabaseObject); }
        }


        public static SchemaObjectScriptTrl GetSchemaObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // The script TRL's location comes from the base object's locator, so the new instance
            // points at the script view of that object.
            var trlLocation = GetObjectScriptTrlLocation(trlBaseObject);
            return new SchemaObjectScriptTrl(trlLocation, connection);
        }
    }
}
