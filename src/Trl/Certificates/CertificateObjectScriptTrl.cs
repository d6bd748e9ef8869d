/*
 * Produces the create script for a certificate. GetScriptFromDoeObject builds
 * CertificateProperties from BaseTrl in CreateLike mode and applies the given script options. It
 * then wraps the text from GetScript(false) in a ScriptClass. BaseTrl builds a certificate TRL
 * from this object's parsed type, schema and object name, so each read creates a new
 * CertificateTrl.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Certificates;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Certificates
{
    internal class CertificateObjectScriptTrl : BaseObjectScriptTrl
    {
        public CertificateObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn)
        {
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            // The object initializer sets ScriptOptions before GetScript runs, so the script
            // follows the caller's options.
            CertificateProperties properties = new CertificateProperties(BaseTrl, Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
            {
                ScriptOptions = scriptOptions
            };
            return new ScriptClass(properties.GetScript(false));
        }

        public override ITrl BaseTrl
        {
            get
            {
                // The parser starts from the connection's TRL type and copies only type, schema
                // and object name from this object's parser.
                TrlParser parser = new TrlParser(Connection.TypeTrl)
                {
                    Type = Parser.Type,
                    Schema = Parser.Schema,
                    DatabaseObject = Parser.DatabaseObject
                };
                return new CertificateTrl(parser.Trl, Connection);
            }
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.Certificate; }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            // No extended-property info is given for certificates, so callers get null here.
            get { return null; }
        }

        public static CertificateObjectScriptTrl GetCertificateObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            return new CertificateObjectScriptTrl(trlBaseObject, connection);
        }
    }
}
