/*
 * Scripts a user-defined data type, optionally preceded by the scripts of the default and rule
 * bound to it. BaseTrl, IsCLR and ExtendedPropInfo all resolve objects from the same Schema,
 * Extra[1] and DatabaseObject parts of this TRL. GetScriptFromDoeObject builds a UddtCommon in
 * CreateLike mode and prepends default and rule scripts when the options allow it and the type is
 * not a table type. It then writes the combined text back into the ScriptClass that UddtCommon
 * returns.
 */
using System;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Common;

using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.UDT;
using Quest.Toad.SqlServer.Doe.Base;

using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Rules;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    public class UddtObjectScriptTrl : BaseObjectScriptTrl
    {
        #region Override Properties

        public override ITrl BaseTrl
        {
            get
            {
                return UddtTrl.GetUddtTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }

        /// <summary>
        /// Looks up the properties TRL on every read and takes the CLR flag from it.
        /// </summary>
        public override bool? IsCLR
        {
            get
            {
                return UddtPropertiesTrl.GetUddtPropertiesTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject).IsCLRType;
            }
        }

        public override bool? IsEncrypted
        {
            get
            {
                return false;
            }
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.Uddt; }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                return ExtendedPropsObjectInfo.GetUDDTInfo(Connection, Parser.Schema,
                                                           Parser.Extra[1], Parser.DatabaseObject);
            }
        }

        protected override bool IsNeedDescriptionScript
        {
            get { return true; }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// For example, with defaults and rules enabled and both bound to the type, the result is
        /// the default's script, then the rule's script, then the type's own script.
        /// </summary>
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            #region Here we define specific options for UDDT script

            StringBuilder sb = new StringBuilder();

            UddtCommon oUDDT = new UddtCommon(BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike, scriptOptions);

            // Table types skip this whole block, so no default or rule script comes before them.
            if ((scriptOptions.ScriptRulesEnabled || scriptOptions.ScriptDefaultsEnabled) && (!oUDDT.IsTableType))
            {
                // Both the name and the owner must be non-empty; if either is missing, the default
                // is not scripted.
                if ((scriptOptions.ScriptDefaultsEnabled) && (!String.IsNullOrEmpty(oUDDT.UddtProperties.DefaultName)) && (!String.IsNullOrEmpty(oUDDT.UddtProperties.DefaultOwner)))
                {
                    // Saves the caller's value before scripting the default with bindings off, and
                    // restores it afterwards because the same scriptOptions object is used again
                    // for the rule and the type script.
                    bool curentScriptBindingsEnabled = scriptOptions.BindingsEnabled;
                    scriptOptions.BindingsEnabled = false;

                    string defaultTRL = DefaultTrl.GetDefaultTrlLocation(Connection, oUDDT.UddtProperties.UdtDb, oUDDT.UddtProperties.DefaultOwner, oUDDT.UddtProperties.DefaultName);
                    DefaultObjectScriptTrl objectScript = DefaultObjectScriptTrl.GetDefaultObjectScriptTrl(defaultTRL, this.Connection);
                    sb.AppendLine(objectScript.GetScript(scriptOptions));

                    scriptOptions.BindingsEnabled = curentScriptBindingsEnabled; ;
                }

                if ((scriptOptions.ScriptRulesEnabled) && (!String.IsNullOrEmpty(oUDDT.UddtProperties.RuleName)) && (!String.IsNullOrEmpty(oUDDT.UddtProperties.RuleOwner)))
                {
                    // Rules are scripted with bindings turned off, for the same reason as defaults.
                    bool curentRuleBindingsEnabled = scriptOptions.BindingsEnabled;
                    scriptOptions.BindingsEnabled = false;
                    string ruleTRL = RuleTrl.GetRuleTrlLocation(Connection, oUDDT.UddtProperties.UdtDb, oUDDT.UddtProperties.RuleOwner, oUDDT.UddtProperties.RuleName);
                    RuleObjectScriptTrl objectScript = RuleObjectScriptTrl.GetRuleObjectScriptTrl(ruleTRL, this.Connection);
                    sb.AppendLine(objectScript.GetScript(scriptOptions));
                    scriptOptions.BindingsEnabled = curentRuleBindingsEnabled;
                }
            }
            #endregion

            // Fetched after the prepends, so the type's own script comes last.
            ScriptClass oScr = oUDDT.GetScript();

            sb.Append(oScr.ToString());
            // Replaces the script text with the default and rule scripts followed by the type's
            // own text.
            oScr.Script = sb.ToString();
            oScr.AnsiNullsAndQIScript = ScriptUtils.GetAnsiNullQuotedIdentifierScript(true, true, scriptOptions);

            return oScr;
        }

        #endregion

        #region Constructor And Static Methods

        public UddtObjectScriptTrl(string trlPath, Quest.Toad.Db.IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        /// <summary>
        /// Derives the script TRL's location from the base object's TRL.
        /// </summary>
        public static UddtObjectScriptTrl GetUddtObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            string sTRLPath = GetObjectScriptTrlLocation(trlBaseObject);

            UddtObjectScriptTrl uddtObject = new UddtObjectScriptTrl(sTRLPath, connection);

            return uddtObject;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds nothing to the base behaviour and returns its result unchanged.
        /// </summary>
        protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
        {
            bool res = base.InitDoeObject(scriptOptions, bBackgroundIfCan);

            return res;
        }

        #endregion

    }
}
