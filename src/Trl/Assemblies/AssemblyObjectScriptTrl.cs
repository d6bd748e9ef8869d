/*
 * Produces a create-like script for an assembly. BaseTrl builds a fresh locator of the
 * connection's locator type, copying the type, schema and object name from this locator, and wraps
 * it in an AssemblyTrl. GetScriptFromDoeObject hands that AssemblyTrl to AssembliesProperties
 * together with the caller's script options.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Assemblies;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{
    internal class AssemblyObjectScriptTrl : BaseObjectScriptTrl
    {
        public AssemblyObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn) 
        { 
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            // The cast matches the AssemblyTrl that BaseTrl returns here, and each read of BaseTrl
            // builds a new one.
            AssembliesProperties assemblyProperties = new AssembliesProperties((AssemblyTrl)BaseTrl, EnumActionType.CreateLike);
            assemblyProperties.ScriptOptions = scriptOptions;

            return new ScriptClass(assemblyProperties.GetScript());
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.Assembly; }
        }

        public override ITrl BaseTrl
        {
            get
            {
                // Only type, schema and object name are carried over; any extra entries in this
                // locator are not copied to the new one.
                TrlParser p = new TrlParser(Connection.TypeTrl);
                p.Type = Parser.Type;
                p.Schema = Parser.Schema;
                p.DatabaseObject = Parser.DatabaseObject;
                return new AssemblyTrl(p.Trl, Connection);
            }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                // The extended property lookup is keyed by the schema and object name taken from
                // this locator.
                return ExtendedPropsObjectInfo.GetAssemblyInfo(this.Parser.Schema, this.Parser.DatabaseObject);
            }
        }

        public static AssemblyObjectScriptTrl GetAssemblyObjectScriptTrl(string trl, IConnection connection)
        {
            return new AssemblyObjectScriptTrl(trl, connection);
        }
    }
}
