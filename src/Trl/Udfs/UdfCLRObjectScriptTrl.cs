/*
 * Produces the CREATE script for a CLR user-defined function or aggregate. When UDDT scripting is
 * on, the script is preceded by scripts for the user-defined data types used by the return value
 * and parameters, together with the rules and defaults bound to them. The function's properties
 * live in a UDFSqlObject built from the base function node. InitDoeObject creates or replaces that
 * object, and its LoadDone event refreshes this node. GetScriptFromDoeObject gathers the types,
 * resolves their rules and defaults, and appends rules, then defaults, then types, then the
 * function. The ANSI_NULLS and QUOTED_IDENTIFIER prelude is returned separately on the result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Doe.UDF;
using Quest.Toad.SqlServer.Doe.UDT;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Defaults;
using System.Windows;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Parameters;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
    public class UdfCLRObjectScriptTrl : BaseObjectScriptTrl
    {
        public UdfCLRObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        public static UdfCLRObjectScriptTrl GetUdfCLRObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // The script locator is derived from the base object's locator by the inherited
            // helper.
            string strObjectScriptTrlLocation = GetObjectScriptTrlLocation(trlBaseObject);

            return new UdfCLRObjectScriptTrl(strObjectScriptTrlLocation, connection);
        }

        public override ToadObjectType ObjectType
        {
            get
            {
                return ToadObjectType.UdfCLR;
            }
        }

        public override ITrl BaseTrl
        {
            get
            {
                // This is looked up anew on every read: the locator schema is the database,
                // Extra[1] the owner and DatabaseObject the function name.
                return UdfTrl.GetTrl(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
            }
        }

        public override bool? IsCLR
        {
            get
            {
                // Both casts require the base node to be a UdfTrl whose Data is a UdfTrlData;
                // anything else throws InvalidCastException.
                return ((UdfTrlData)((UdfTrl)BaseTrl).Data).IsCLRType;
            }
        }

        public override bool? IsEncrypted
        {
            get
            {
                return ((UdfTrlData)((UdfTrl)BaseTrl).Data).IsEncrypted;
            }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                // The properties are loaded on demand with background loading off, so IsAggregate
                // can be read. Aggregates get aggregate property info and everything else gets
                // function info.
                if (SqlObject == null)
                {
                    ReloadObjectProperties(false);
                }
                if (!SqlObject.PropertiesTarget.IsAggregate)
                    return ExtendedPropsObjectInfo.GetFunctionInfo(Connection.Version, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
                else
                    return ExtendedPropsObjectInfo.GetAggregateInfo(Connection.Version, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);

            }
        }

        protected override bool IsNeedDescriptionScript
        {
            get
            {
                return true;
            }
        }

        #region SQL_DOE_OBJECT
        private UDFSqlObject _udfSqlObject;
        private UDFSqlObject SqlObject
        {
            get { return _udfSqlObject; }
            set { _udfSqlObject = value; }
        }

        protected override bool InitDoeObject(Quest.Toad.SqlServer.Doe.Base.ScriptOptions scriptOptions, bool bBackgroundIfCan)
        {
            base.InitDoeObject(scriptOptions, bBackgroundIfCan);

            // A new object is made when none exists or when the caller asks for foreground
            // loading, while a background request reuses the existing one. The returned IsReady
            // can therefore be false while a background load is still running.
            if (SqlObject == null || !bBackgroundIfCan)
                ReloadObjectProperties(bBackgroundIfCan);

            return SqlObject.IsReady;
        }

        private void ReloadObjectProperties(bool bBackgroundIfCan)
        {
            // The old object is unsubscribed before it is replaced, so a late LoadDone from it no
            // longer calls Update on this node.
            if (SqlObject != null)
                SqlObject.LoadDone -= OnProperties_LoadDone;

            // The object is built from the base node's location and connection with the CreateLike
            // action.
            SqlObject = new UDFSqlObject(((UdfTrl)BaseTrl).Location, EnumActionType.CreateLike, BaseTrl.Connection, bBackgroundIfCan);

            SqlObject.LoadDone += OnProperties_LoadDone;
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            StringBuilder sb = new StringBuilder();  // New string builder for output

            // Rule and default scripting is forced to follow the UDDT flag, overriding whatever
            // was set on these options before.
            scriptOptions.ScriptRulesEnabled = scriptOptions.ScriptUddtsEnabled;
            scriptOptions.ScriptDefaultsEnabled = scriptOptions.ScriptUddtsEnabled;

            UDFCLRPropertiesData propertiesTarget = SqlObject.PropertiesTarget;

            if (scriptOptions.ScriptUddtsEnabled)
            {
                List<DbObject> listUddtObject = new List<DbObject>();
                List<DbObject> listRuleObject = new List<DbObject>();
                List<DbObject> listDefaultObject = new List<DbObject>();

                // return value param
                if (!propertiesTarget.ReturnValue.DataType.DataTypeStandardIndicator)
                {
                    // Only a non-standard return type is collected, by its owner and name.
                    DbObject.AddObjectToList(listUddtObject, propertiesTarget.ReturnValue.DataType.UdtOwner, propertiesTarget.ReturnValue.DataType.UdtName);
                }

                // params
                foreach (object param in propertiesTarget.Parameters)
                {
                    // Each entry is expected to be one of the two parameter property types. Any
                    // other type leaves paramPropOld null, and reading its DataType then throws
                    // NullReferenceException.
                    ParameterProperties paramProp = param as ParameterProperties;
                    ParameterPropertiesOld paramPropOld = param as ParameterPropertiesOld;
                    if (paramProp != null)
                    {
                        if (!paramProp.DataType.DataTypeStandardIndicator)
                        {
                            DbObject.AddObjectToList(listUddtObject, paramProp.DataType.UdtOwner, paramProp.DataType.UdtName);
                        }
                    }
                    else
                    {
                        if (!paramPropOld.DataType.DataTypeStandardIndicator)
                        {
                            DbObject.AddObjectToList(listUddtObject, paramPropOld.DataType.UdtOwner, paramPropOld.DataType.UdtName);
                        }

                    }
                }

                // construct uddts - rules and defaults info
                foreach (DbObject uddt in listUddtObject)
                {
                    // Each collected type's properties are loaded to find its bound rule and
                    // default, and an entry is taken only when both its name and its owner are
                    // non-empty.
                    UddtTrl uddtTrl = UddtTrl.GetUddtTrl(this.Connection, this.Parser.Schema, uddt.ObjectOwner, uddt.ObjectName);
                    UdtProperties uddtProperty = new UdtProperties(uddtTrl, this.Connection, EnumActionType.CreateLike);
                    if (!string.IsNullOrEmpty(uddtProperty.RuleName) && !string.IsNullOrEmpty(uddtProperty.RuleOwner))
                    {
                        DbObject.AddObjectToList(listRuleObject, uddtProperty.RuleOwner, uddtProperty.RuleName);
                    }
                    if (!string.IsNullOrEmpty(uddtProperty.DefaultName) && !string.IsNullOrEmpty(uddtProperty.DefaultOwner))
                    {
                        DbObject.AddObjectToList(listDefaultObject, uddtProperty.DefaultOwner, uddtProperty.DefaultName);
                    }
                }

                // script rules
                if (scriptOptions.ScriptRulesEnabled)
                {
                    foreach (DbObject rule in listRuleObject)
                    {
                        string strRuleTrl = RuleTrl.GetRuleTrlLocation(this.Connection, this.Parser.Schema, rule.ObjectOwner, rule.ObjectName);
                        RuleObjectScriptTrl rosTrl = RuleObjectScriptTrl.GetRuleObjectScriptTrl(strRuleTrl, this.Connection);
                        // Each rule script is appended on its own line, and all rules come before
                        // defaults, types and the function script.
                        sb.AppendLine(rosTrl.GetScript(scriptOptions));
                    }
                }

                // script defaults
                if (scriptOptions.ScriptDefaultsEnabled)
                {
                    // Bindings are switched off for the default scripts and stay off for the type
                    // and function scripts that follow.
                    scriptOptions.BindingsEnabled = false;
                    foreach (DbObject @default in listDefaultObject)
                    {
                        string strDefaultTrl = DefaultTrl.GetDefaultTrlLocation(this.Connection, this.Parser.Schema, @default.ObjectOwner, @default.ObjectName);
                        DefaultObjectScriptTrl dosTrl = DefaultObjectScriptTrl.GetDefaultObjectScriptTrl(strDefaultTrl, this.Connection);
                        sb.AppendLine(dosTrl.GetScript(scriptOptions));
                    }
                }
                // Defaults are cleared once their scripts are written, so the type scripts and the
                // function script below run with ScriptDefaultsEnabled off.
                scriptOptions.ScriptDefaultsEnabled = false;

                // script uddts
                if (scriptOptions.ScriptUddtsEnabled)
                {
                    foreach (DbObject uddt in listUddtObject)
                    {
                        string strUddtTrl = UddtTrl.GetUddtTrlLocation(this.Connection, this.Parser.Schema, uddt.ObjectOwner, uddt.ObjectName);
                        UddtObjectScriptTrl uosTrl = UddtObjectScriptTrl.GetUddtObjectScriptTrl(strUddtTrl, this.Connection);
                        sb.AppendLine(uosTrl.GetScript(scriptOptions));
                    }
                }

            }

            // Only the bit under mask 1 is changed, set from ScriptForScriptPage, and the other
            // bits are kept. For example, a format of 6 with ScriptForScriptPage true becomes 7,
            // and 7 with it false becomes 6.
            System.Collections.Specialized.BitVector32 scriptFormatTypes = new System.Collections.Specialized.BitVector32((int)scriptOptions.ScriptFormatType);
            scriptFormatTypes[1] = scriptOptions.ScriptForScriptPage;
            scriptOptions.ScriptFormatType = (EnumScriptFormatTypes)scriptFormatTypes.Data;

            sb.AppendLine(SqlObject.GetScript(null, scriptOptions, null));

            ScriptClass result = new ScriptClass(sb);
            // The builder is emptied and reused to build the prelude, which is stored separately
            // in AnsiNullsAndQIScript.
            sb.Length = 0;
            result.AnsiNullsAndQIScript = UDFSqlObject.GetAnsiNullsQuotedIdentifierScript(sb, SqlObject, scriptOptions).ToString();

            return result;
        }

        protected override StringBuilder GetIfExistsClause(StringBuilder sb)
        {
            // The existence check uses the object id and platforms from the loaded properties, so
            // SqlObject must already exist.
            return UDFSqlObject.GetIfExistsClause(sb, SqlObject.PropertiesTarget.ObjectId, SqlObject.PropertiesTarget.SSPlatforms);
        }

        private void OnProperties_LoadDone(object sender, RoutedEventArgs e)
        {
            // Update runs each time the current SqlObject reports that its load is done.
            this.Update();
        }
        #endregion
    }
}
