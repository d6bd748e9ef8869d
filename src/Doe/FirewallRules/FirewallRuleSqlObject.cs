/*
 * Loads one firewall rule and writes the script that sets it. The rule's name comes from the
 * Schema part of the parsed BaseLocation. StartLoadTrls and Initialize create the
 * FirewallRuleProperties target, and the loaded rules list then fills in the rule's start and end
 * IP addresses. GetScript emits an exec of the stored procedure named by
 * ConstStrings.SysName_sp_set_firewall_rule, with name, start and end address parameters. It does
 * so for any action other than Create, and for Create only when the properties differ from the
 * original or no original exists.
 */
using System;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.Firewall;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.FirewallRules
{
    // ====================================================
    // ================= Definition Class =================
    // ====================================================
    public sealed class FirewallRuleSqlObject : BaseSqlObjectScripts<FirewallRuleProperties>, IToadObjectTyped
    {
        /// <summary>
        /// Flags of the lists that can be loaded; Rules is the only list besides None.
        /// </summary>
        [Flags]
        public enum EnumTrls
        {
            None		= 0,
            Rules		= 0x01
        }
        // ====================================================
        // ===================== Constructors =================
        // ====================================================
        public FirewallRuleSqlObject(string sLocation, EnumActionType actionType)
            :
            this(sLocation, actionType, null, false)
        {
        }

        /// <summary>
        /// The base receives FirewallRuleLoadActivity as the activity type used for loading; the
        /// shorter overload passes a null connection and false for bBackground.
        /// </summary>
        public FirewallRuleSqlObject(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground)
            :
            base(typeof(FirewallRuleLoadActivity), sLocation, actionType, iconnection, bBackground)
        {
        }
        /// <summary>
        /// The type of the Toad object
        /// </summary>
        public ToadObjectType ObjectType
        {
            get
            {
                // Always FirewallRule, whatever the action or state.
                return ToadObjectType.FirewallRule;
            }
        }
        protected override System.Enum DefineTrlsToLoad(EnumStates enumStates, IConnection iconnection)
        {
            EnumTrls trls = EnumTrls.None;
            // Any requested state other than None loads the rules list, because the rule's
            // addresses come only from there.
            if (enumStates != EnumStates.None) 
            {
                trls |= EnumTrls.Rules;
            }
            return trls;
        }

        // ====================================================
        // ====================================================
        public override void StartLoadTrls(System.Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground)
        {
            if (!CheckAccess())
            {
                // Runs this same method again through the dispatcher and returns, so the property
                // setup and base load below only run on the dispatcher thread.
                Dispatcher.Invoke(new System.Action<System.Enum, IConnection, bool>(StartLoadTrls), new object[] { enumTrlsMaskToLoad, iconnection, bBackground });
                return;
            }
            if (this.PropertiesTarget == null)
            {
                // Ensures a properties target exists before loading, because LoadTrl writes the
                // addresses into it.
                this.InitializeProperties(iconnection);
            }

            base.StartLoadTrls(enumTrlsMaskToLoad, iconnection, bBackground);
        }
        protected override System.Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
        {
            System.Enum enumResult = base.Initialize(iconnection, enumStatesToLoad, bBackground);
            // With no connection the properties are created only for Create, and in that case
            // SSSqlPlatforms receives a null connection.
            if (iconnection != null || this.ActionType == EnumActionType.Create)
            {
                this.InitializeProperties(iconnection);
            }
            return enumResult;
        }
        protected override void OnInitializationEnd()
        {
        }
        private void InitializeProperties(IConnection iconnection)
        {
            this.PropertiesTarget = new FirewallRuleProperties();
            PropertiesTarget.SSPlatforms = new SSSqlPlatforms(iconnection);
            Quest.Toad.Trl.ITrlParser parser = new TrlParser(this.BaseLocation);
            // The Schema part of the parsed location becomes the rule's object name, which is
            // later used both to look up the rule and as the script's name parameter.
            DBObjectIDStruct objStruct = new DBObjectIDStruct(parser.Schema, ToadObjectType.FirewallRule);
            PropertiesTarget.ObjectId = objStruct;

            this.PropertiesTarget.ActionType = this.ActionType;

            System.Collections.Specialized.BitVector32 vector = new System.Collections.Specialized.BitVector32((int)this.States);
            // BitVector32 indexed by an int treats it as a bit mask, so this clears the
            // WasInitialized bits and keeps all the others in States.
            vector[(int)EnumStates.WasInitialized] = false;
            this.States = (EnumStates)vector.Data;
        }//InitializeProperties
        // ----------------------------------------------------
        // ------- Load Trl ---------------------------------
        // ----------------------------------------------------
        protected override BaseSqlTrl GetTrl(System.Enum enumTrls, IConnection iconnection)
        {
            BaseSqlTrl baseSqlTrl = null;
            if (this.IsDisposed)
            {
                return baseSqlTrl;
            }
            EnumTrls trl = (EnumTrls)enumTrls;
            // Only an exact Rules mask returns a list, and any other value, or a disposed object,
            // yields null.
            if (trl == EnumTrls.Rules)
            {
                baseSqlTrl = AzureFirewallListTrl.GetTrl(iconnection);
            }
            return baseSqlTrl;
        }

        protected override void LoadTrl(System.Enum enumTrls, BaseSqlTrl baseSqlTrl)
        {
            if (this.IsDisposed)
            {
                return;
            }
            EnumTrls trl = (EnumTrls)enumTrls;
            // Other masks are ignored, so the cast below only runs on a list obtained for Rules.
            if (trl != EnumTrls.Rules)
            {
                return;
            }
            this.OnPropertiesLoaded((AzureFirewallListTrl)baseSqlTrl);
        }
        // ======================================================================================
        private void OnPropertiesLoaded(AzureFirewallListTrl azureFirewallListTrl)
        {
            FirewallRuleProperties properties = this.PropertiesTarget;
            // The rule is found by name on the list's connection, and the result is cast directly,
            // so it must be a rule entry before its addresses can be read.
            AzureFirewallRuleTrl rule = (AzureFirewallRuleTrl)AzureFirewallListTrl.GetChildTrl(azureFirewallListTrl.Connection, properties.ObjectId.ObjectName);
            properties.StartIPAddress = rule.StartIPAddress;
            properties.EndIPAddress = rule.EndIPAddress;
        }//OnPropertiesLoaded

        public NotificationInfoCollection GetLastScriptingNotifications(ITrl itrlMain)
        {
            // Returns a single Scripted notification for the given main entry.
            NotificationInfo notificationInfo = new NotificationInfo(ObjectActivity.Scripted, itrlMain);

            NotificationInfoCollection notificationInfoCollection = new NotificationInfoCollection(new NotificationInfo[] { notificationInfo });

            return notificationInfoCollection;
        }

        public bool IsChanged()
        {
            bool changed = false;
            // Without an original snapshot the object always counts as changed; otherwise
            // FirewallRuleProperties.Equals decides.
            changed = (PropertiesOriginal == null);
            if (!changed)
            {
                changed = (!PropertiesTarget.Equals(PropertiesOriginal));
            }
            return changed;
        }
        // ====================================================
        // ====================================================
        public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // Delegates to the static overload, which holds the actual script logic.
            GetScript(this, sbScript, scriptOptions);
        }

        public static void GetScript(FirewallRuleSqlObject firewallRuleSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            if (firewallRuleSqlObject.IsDisposed)
            {
                return;
            }
            FirewallRuleProperties properties = firewallRuleSqlObject.PropertiesTarget;

            // Alter Rule
            if (firewallRuleSqlObject.ActionType != EnumActionType.Create || firewallRuleSqlObject.IsChanged())
            {
                ScriptUtils.GetScriptExecSP(sbScript, scriptOptions, ConstStrings.SysName_sp_set_firewall_rule);

                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SysNameParam_name).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
                // The rule name uses EncloseInScriptString, while the two addresses below use the
                // WithoutN variant.
                sbScript.Append(DoeUtils.EncloseInScriptString(properties.ObjectId.ObjectName)).Append(ConstStrings.SqlDelimiter_Comma);
                
                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SysNameParam_start_ip_address).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(DoeUtils.EncloseInScriptStringWithoutN(properties.StartIPAddress)).Append(ConstStrings.SqlDelimiter_Comma);
                
                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SysNameParam_end_ip_address).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
                // No comma follows the end address, because it is the last parameter.
                sbScript.Append(DoeUtils.EncloseInScriptStringWithoutN(properties.EndIPAddress));
                
                // Ends the statement with the terminator that the scripting options ask for.
                ScriptUtils.AppendSemicolumnAndGo(sbScript, scriptOptions);
            }
        }//GetScript
    }
}
