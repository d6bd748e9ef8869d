/*
 * Builds the creation script for one operator. GetScriptFromDoeObject wraps the operator's base
 * trl in an OperatorProperties object in CreateLike mode, hands it the caller's script options and
 * returns its script as a ScriptClass. The base trl is looked up again on each BaseTrl read, from
 * the connection and the parsed Schema segment.
 */
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Operators;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Operators {
    class OperatorObjectScriptTrl : BaseObjectScriptTrl {

        public OperatorObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn) { }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions) {
            OperatorProperties ope = new OperatorProperties(
                (OperatorTrl) BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike);

            ope.ScriptOptions = scriptOptions; 
            return new ScriptClass(ope.GetScript());
        }

        public override string DatabaseName {
            get {
                return null;
            }
        }

        public override ITrl BaseTrl {
            get {
                return OperatorTrl.GetOperatorTrl(Connection, Parser.Schema);
            }
        }

        public override ToadObjectType ObjectType {
            get { return ToadObjectType.OPERATOR; }
        }

        public override Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo {
            get { return null; }
        }

        /// <summary>
        /// Derives the script trl's location from the base object's location through
        /// GetObjectScriptTrlLocation before constructing the instance.
        /// </summary>
        public static OperatorObjectScriptTrl GetOperatorObjectScriptTrl(string trlBaseObject, IConnection connection) {
            string trlPath = GetObjectScriptTrlLocation(trlBaseObject);
            OperatorObjectScriptTrl result = new OperatorObjectScriptTrl(trlPath, connection);
            return result;
        }
    }
}
