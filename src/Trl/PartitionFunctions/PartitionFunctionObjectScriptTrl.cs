/*
 * Produces the create-like script for a partition function. The static factory maps a base
 * object's trl to its script trl location and builds the script trl on it. When a script is
 * requested, BaseTrl looks up the partition function trl from the parser's Schema and
 * DatabaseObject. PartitionFunctionProperties then builds the CREATE text with the caller's
 * options, and the text is wrapped in a ScriptClass. No extended-property info is supplied for
 * this object type.
 */
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.PartitionFunctions;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
namespace Quest.Toad.SqlServer.Trl.PartitionFunctions
{

    public class PartitionFunctionObjectScriptTrl : BaseObjectScriptTrl
    {
        #region CTOR
        public PartitionFunctionObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }
        #endregion
        #region override abstract members

        protected override ScriptClass GetScriptFromDoeObject(Doe.Base.ScriptOptions scriptOptions)
        {
            StringBuilder script = new StringBuilder();
            
            // CreateLike selects the create-style script; the options are set on the properties
            // object before GetScript so they take effect.
            PartitionFunctionProperties pfnProperties = new PartitionFunctionProperties(this.BaseTrl as PartitionFunctionTrl, Doe.Common.Enums.EnumActionType.CreateLike);
            pfnProperties.ScriptOptions = scriptOptions;
            script.Append(pfnProperties.GetScript());
            return new ScriptClass(script);
        }

        public override ITrl BaseTrl
        {
            get
            {
                // Looked up through GetTrl on every access, keyed by the connection and this
                // parser's Schema and DatabaseObject.
                return PartitionFunctionTrl.GetTrl(this.Connection, this.Parser.Schema, this.Parser.DatabaseObject);
            }
        }

        public override Quest.Toad.Db.ToadObjectType ObjectType
        {
            get
            {
                return Quest.Toad.Db.ToadObjectType.PartitionFunction;
            }
        }

        public override Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                // Returns null: partition functions carry no extended-property info here.
                return null;
            }
        }
       
        #endregion override abstract members

        #region Helper functions 

        public static PartitionFunctionObjectScriptTrl GetPartitionFunctionObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // The constructor expects the script trl location, so the base object's trl is
            // converted before construction.
            string trlPath = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);

            PartitionFunctionObjectScriptTrl objectScriptTrl = new PartitionFunctionObjectScriptTrl(trlPath, connection);

            return objectScriptTrl;
        }

        #endregion
    }
}
