/*
 * Produces a script for a partition scheme. GetScriptFromDoeObject builds
 * PartitionSchemeProperties from the base scheme object in CreateLike mode, applies the caller's
 * script options and wraps the generated text in a ScriptClass. BaseTrl resolves that scheme
 * object from the locator's schema and object segments. The factory derives this object's locator
 * from the base object's locator.
 */
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.PartitionSchemes;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.PartitionSchemes
{
    public class PartitionSchemeObjectScriptTrl:BaseObjectScriptTrl
    {
        public PartitionSchemeObjectScriptTrl(string trlPath, IConnection iconn)
            :
                base(trlPath, iconn)
        {
        }

        protected override Common.ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            StringBuilder builder = new StringBuilder();
            PartitionSchemeProperties partitionSchemeProperties = new PartitionSchemeProperties(BaseTrl, EnumActionType.CreateLike);
            // Options are assigned before GetScript so the generated text follows them.
            partitionSchemeProperties.ScriptOptions = scriptOptions;
            builder.Append(partitionSchemeProperties.GetScript());
            return new Common.ScriptClass(builder);
        }

        public override ITrl BaseTrl
        {
            get
            {
                return PartitionSchemeTrl.GetTrl(Connection, Parser.Schema, Parser.DatabaseObject);
            }
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.SqlServerPartitionScheme; }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get { return null; }
        }

        public static PartitionSchemeObjectScriptTrl GetPartitionSchemeObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // GetObjectScriptTrlLocation turns the base object's locator into the locator of its
            // script object.
            string trl = GetObjectScriptTrlLocation(trlBaseObject);
            PartitionSchemeObjectScriptTrl result = new PartitionSchemeObjectScriptTrl(trl, connection);
            return result;
        }
    }
}
