/*
 * Scripts a rule as a create-like statement. BaseTrl and ExtendedPropInfo both identify the rule
 * by the parser's Schema, Extra[1] and DatabaseObject, so the trl must carry at least two Extra
 * entries. GetScriptFromDoeObject hands the rule trl and the caller's options to RuleProperties
 * and wraps the returned script in a ScriptClass.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Rules;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;

namespace Quest.Toad.SqlServer.Trl.Rules
{

    public class RuleObjectScriptTrl : BaseObjectScriptTrl
    {
        public RuleObjectScriptTrl(string trlPath, IConnection iconn) : 
            base(trlPath, iconn)
        {
        }

        #region override abstract members
       
        protected override ScriptClass GetScriptFromDoeObject(Doe.Base.ScriptOptions scriptOptions)
        {
            // The direct cast throws InvalidCastException if BaseTrl is not a RuleTrl.
            RuleProperties ruleProperties = new RuleProperties((RuleTrl)this.BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike, scriptOptions);
            return new ScriptClass(ruleProperties.GetScript());
        }

        public override ITrl BaseTrl
        {
            get
            {
                return RuleTrl.GetRuleTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }

        public override Quest.Toad.Db.ToadObjectType ObjectType
        {
            get
            {
                return Quest.Toad.Db.ToadObjectType.Rule;
            }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                // Uses the same key parts as BaseTrl, so the extended properties belong to the
                // rule being scripted.
                return ExtendedPropsObjectInfo.GetRuleInfo(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
            }
        }
        
        #endregion override abstract members

        #region Helper functions 

        public static RuleObjectScriptTrl GetRuleObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // The given base-object trl is converted to its script trl location first; the
            // constructor expects that location, not the base trl.
            string trlPath = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);

            RuleObjectScriptTrl ruleObjectScriptTrl = new RuleObjectScriptTrl(trlPath, connection);

            return ruleObjectScriptTrl;
        }

        #endregion
    }
}
