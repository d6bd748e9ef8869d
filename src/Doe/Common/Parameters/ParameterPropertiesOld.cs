/*
 * Holds the editable properties of one procedure or function parameter for a property grid, and
 * turns parameter descriptions and extended properties into script. Changing ObjectType runs
 * CoordinatePropertiesValues, which derives IsVarying and IsOutput from the data type.
 * CalculateVisible and CalculateEditable then decide which of the named properties the grid shows
 * or lets the user change. A validator that keeps DefaultValue and DefaultValueForScript in step
 * is attached by ActivatePropertiesValidator and detached in Dispose. Copies go through Clone and
 * AssignFrom, and equality compares all properties except a compare-ignore list built once for the
 * type.
 */
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Text;

namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
    public sealed class ParameterPropertiesOld : DataTypePropertiesOld, IToadObjectTyped, ICloneable
    {
        /// <summary>
        /// These names are passed to SetVisible, SetEditable and SetValue and matched by the
        /// validator's switch, so each must stay equal to the name of the property it refers to.
        /// </summary>
        public const string DefaultValue_PropertyName = "DefaultValue";
        public const string DefaultValueForScript_PropertyName = "DefaultValueForScript";
        public const string IsVarying_PropertyName = "IsVarying";
        public const string IsOutput_PropertyName = "IsOutput";
        public const string Description_PropertyName = "Description";
        public const string ExtendedProperties_PropertyName = "ExtendedProperties";

        #region Variables Declarations
        /// <summary>
        /// Compare-ignore property names for the whole type; filled lazily on first use by
        /// CompareIgnorePropertiesNames_ParameterProperties and then shared by every instance.
        /// </summary>
        private static IList<string> s_ilstCompareIgnorePropertiesNames_ParameterProperties = null;
        /// <summary>
        /// Per-instance reference to that same shared list; it stays null until
        /// CompareIgnorePropertiesNames is first read.
        /// </summary>
        private IList<string> _ilstCompareIgnorePropertiesNames = null;

        private IConnection connection = null;
        private string _sDatabaseName = null;
        private string name = null;
        private string defaultValue = null;
        private string _sDefaultValueForScript = null;
        private string description = null;
        /// <summary>
        /// Records whether the parameter already had a description;
        /// GetScriptParametersExtendedProperties reads it from the original parameter to choose
        /// between a drop or update script and an add script.
        /// </summary>
        private bool desc_defined = false;
        private bool _isOutput = false;
        private bool _isVarying = false;
        private ExtendedPropertiesPL _extendedPropertiesPL = null;
        private ToadObjectType _toadObjectType = ToadObjectType.UserDefined;
        #endregion
    
        #region Constructors
        public ParameterPropertiesOld()
        {
        }
        /// <summary>
        /// Assigning ObjectType here runs CoordinatePropertiesValues, so IsVarying and IsOutput are
        /// derived at once. The name is stored directly, so unlike the Name setter it is not
        /// stripped of forbidden characters, and both default-value fields start with the same
        /// text.
        /// </summary>
        public ParameterPropertiesOld(ToadObjectType toadObjectType, string name, DataTypeClass2 type, string defaultValue) : base(type)
        {
            ObjectType = toadObjectType;
            this.name = name;
            DefaultValueForScript = DefaultValue = defaultValue;
        }
        #endregion

        #region Properties
        [CompareIgnore]
        [Browsable(false)]
        public IConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        [Browsable(false)]
        public string DatabaseName
        {
            [DebuggerStepThrough]
            get { return _sDatabaseName; }
            [DebuggerStepThrough]
            set { _sDatabaseName = value; }
        }

        [PropertyOrder(10)]
        [GlobalizedName("Name")]
        [Browsable(true)]
        [GlobalizedCategory("General")]
        public string Name
        {
            get { return name; }
            // Every name assigned through this property is passed through
            // DoeUtils.RemoveForbiddenCharactersFromParameter before it is stored.
            set { this.name = DoeUtils.RemoveForbiddenCharactersFromParameter(value); }
        }

        [PropertyOrder(90)]
        [TypeConverter(typeof(EditCollectionStringConverter))]
        [GlobalizedName("Default value")]
        [GlobalizedCategory("Optional")]
        [Browsable(true)]
        public string DefaultValue
        {
            [DebuggerStepThrough]
            get { return defaultValue; }
            [DebuggerStepThrough]
            set { defaultValue = value; }
        }

        [Browsable(false)]
        [TypeConverter(typeof(EditCollectionStringConverter))]
        public string DefaultValueForScript
        {
            [DebuggerStepThrough]
            get { return _sDefaultValueForScript; }
            [DebuggerStepThrough]
            set { _sDefaultValueForScript = value; }
        }

        [PropertyOrder(100)]
        [GlobalizedName("Description")]
        [Browsable(true)]
        [GlobalizedCategory("Optional")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        [Browsable(false)]
        public bool DescriptionDefined
        {
            get { return desc_defined; }
            set { desc_defined = value; }
        }

        [TypeConverter(typeof(Converters.BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        [PropertyOrder(110)]
        [GlobalizedName("Output parameter")]
        [GlobalizedCategory("Optional")]
        public bool IsOutput
        {
            get { return _isOutput; }
            set { _isOutput = value; }
        }

        [TypeConverter(typeof(Converters.BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [ReadOnly(true)]
        [PropertyOrder(120)]
        [GlobalizedName("Varying")]
        [GlobalizedCategory("Optional")]
        public bool IsVarying
        {
            get { return _isVarying; }
            set { _isVarying = value; }
        }

        [CompareIgnore]
        [PropertyOrder(130)]
        [GlobalizedName("Extended properties")]
        [GlobalizedCategory("Optional")]
        [TypeConverter(typeof(ExtendedPropertiesTypeConverter))]
        [Editor(typeof(ExtendedPropertiesEditor), typeof(UITypeEditor))]
        public ExtendedPropertiesPL ExtendedProperties
        {
            // Each read resets the collection's ComparisonStyle to Default before handing it out;
            // a null collection is returned as is.
            get
            {
                if (_extendedPropertiesPL != null)
                {
                    _extendedPropertiesPL.ComparisonStyle = EnumCollationComparisonStyle.Default;
                }
                return _extendedPropertiesPL;
            }
            set
            {
                if (_extendedPropertiesPL != value)
                {
                    _extendedPropertiesPL = value;
                }
            }
        }
        #endregion

        #region Overrides

        public override String ToString()
        {
            return this.Name;
        }

        protected override void CalculateVisible()
        {
            // Cursor parameters hide the default value; IsVarying is shown only for procedure
            // parameters of cursor type, and IsOutput only for procedure parameters.
            SetVisible(DefaultValue_PropertyName, (DataType.DataTypeStandard != EnumDataTypeStandard.cursor_));
            SetVisible(IsVarying_PropertyName, ObjectType == ToadObjectType.Procedure && DataType.DataTypeStandard == EnumDataTypeStandard.cursor_);
            SetVisible(IsOutput_PropertyName, ObjectType == ToadObjectType.Procedure);
            // On Azure both the description and the extended properties are hidden.
            bool bIsAzure = SSPlatforms.IsAzure;
            SetVisible(Description_PropertyName, !bIsAzure);
            SetVisible(ExtendedProperties_PropertyName, !bIsAzure);
            base.CalculateVisible();
        }
        protected override void CalculateEditable()
        {
            // Output is offered only for procedures, and only for types other than cursor, ntext,
            // text and image. For example, a procedure int parameter may be made output, while a
            // procedure text parameter or any function parameter may not.
            bool bIsOutputAllowed = this.DataType.DataTypeStandard != EnumDataTypeStandard.cursor_ && //unable to convert cursor data type to nulls 
                                    this.DataType.DataTypeStandard != EnumDataTypeStandard.ntext_ &&  //due to SQL-35 bugfix
                                    this.DataType.DataTypeStandard != EnumDataTypeStandard.text_ &&   //due to SQL-35 bugfix
                                    !(this.DataType.DataTypeStandard == EnumDataTypeStandard.image_);
            SetEditable(IsOutput_PropertyName, ObjectType == ToadObjectType.Procedure && bIsOutputAllowed);
            // The default value stays editable except on a varying procedure parameter.
            SetEditable(DefaultValue_PropertyName, ((ObjectType != ToadObjectType.Procedure) || (!IsVarying)));
            base.CalculateEditable();
        }
        /// <summary>
        /// Derives IsVarying and IsOutput from the object type and data type; with no data type, or
        /// for anything but a procedure, both end up false.
        /// </summary>
        protected override void CoordinatePropertiesValues()
        {
            bool bIsVayring = false;
            bool bIsOutputAllowed = false;
            if (DataType != null && ObjectType == ToadObjectType.Procedure)
            {
                // A parameter is varying only when the standard data type indicator is set and the
                // type is cursor.
                bIsVayring = DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.cursor_;

                //due to SQL-35 bugfix
                bIsOutputAllowed = DataType.DataTypeStandard != EnumDataTypeStandard.ntext_ &&
                                   DataType.DataTypeStandard != EnumDataTypeStandard.text_ &&
                                   !(DataType.DataTypeStandard == EnumDataTypeStandard.image_);
            }
            IsVarying = bIsVayring;
            // An existing output flag survives only when the type allows output; otherwise
            // IsOutput takes the varying value. Example: a procedure cursor parameter that was not
            // output becomes output because it is varying, an int parameter marked output stays
            // output, and a text parameter marked output is reset to false.
            IsOutput = (IsOutput && bIsOutputAllowed) ? true : bIsVayring;
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Appends description and extended-property script for each modified parameter of a
        /// procedure or function, comparing each one with the original parameter of the same name.
        /// Nothing is written when scriptOptions.ExtendedPropertiesEnabled is false.
        /// </summary>
        public static void GetScriptParametersExtendedProperties(StringBuilder script,
                                                                 IEnumerable<ParameterPropertiesOld> ilstParametersModified, IEnumerable<ParameterPropertiesOld> ilstParametersOriginal,
                                                                 ToadObjectType toadObjectType,
                                                                 string sName, string sOwnerName, string sDatabaseName,
                                                                 EnumActionType enumActionType,
                                                                 IConnection iconnection, ScriptOptions scriptOptions)
        {
            if (scriptOptions.ExtendedPropertiesEnabled)
            {
                ExtendedPropsObjectInfo pObj = null;
                string column_Description, column_DescriptionOld;
                bool column_DescriptionOld_Defined;
                foreach (ParameterPropertiesOld parameterPropertiesModified in ilstParametersModified)
                {
                    // Reset for each parameter, so a parameter with no original match counts as
                    // having had no description; when ilstParametersOriginal is null, every
                    // parameter is treated this way.
                    column_DescriptionOld_Defined = false;
                    column_DescriptionOld = string.Empty;
                    if (ilstParametersOriginal != null)
                    {
                        foreach (ParameterPropertiesOld parametersPropertiesOriginal in ilstParametersOriginal)
                        {
                            // Names are matched with DoeUtils.CompareDBObjectsNames, and only the
                            // first match is used.
                            if (DoeUtils.CompareDBObjectsNames(parametersPropertiesOriginal.Name, parameterPropertiesModified.Name) == 0)
                            {
                                column_DescriptionOld_Defined = parametersPropertiesOriginal.DescriptionDefined;
                                column_DescriptionOld = parametersPropertiesOriginal.Description;
                                break;
                            }
                        }
                    }
                    switch (toadObjectType)
                    {
                        case ToadObjectType.Procedure:
                            pObj = ExtendedPropsObjectInfo.GetProcedureParameterInfo(scriptOptions.Versions.ServerVersion, sDatabaseName, sOwnerName, sName, DoeUtils.ConvertToParameterNameString(parameterPropertiesModified.Name));
                            break;
                        case ToadObjectType.Function:
                            pObj = ExtendedPropsObjectInfo.GetFunctionParameterInfo(scriptOptions.Versions.ServerVersion, sDatabaseName, sOwnerName, sName, DoeUtils.ConvertToParameterNameString(parameterPropertiesModified.Name));
                            break;
                    }
                    pObj.ScriptOptions = scriptOptions;
                    // Worked cases: an original description 'a' with a new empty one gives a drop,
                    // a new 'b' gives an update, and a new 'a' writes nothing. With no earlier
                    // description, a non-empty new value gives an add and an empty one writes
                    // nothing.
                    if (column_DescriptionOld_Defined)
                    {
                        if (string.IsNullOrEmpty(parameterPropertiesModified.Description))
                        {
                            script.AppendLine().Append(pObj.DropScript(ExtendedPropertiesPL.DescriptionKeyName, iconnection));
                        }
                        else if (!string.IsNullOrEmpty(parameterPropertiesModified.Description) &&
                                 parameterPropertiesModified.Description != column_DescriptionOld)
                        {
                            script.AppendLine().Append(pObj.UpdateScript(ExtendedPropertiesPL.DescriptionKeyName, parameterPropertiesModified.Description, iconnection));
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(parameterPropertiesModified.Description))
                        {
                            script.AppendLine().Append(pObj.AddScript(ExtendedPropertiesPL.DescriptionKeyName, parameterPropertiesModified.Description, iconnection));
                        }
                    }
                    // Other extended properties come from the parameter's own collection, scripted
                    // against the same object info; an empty result adds no line.
                    column_Description = string.Empty;
                    if (parameterPropertiesModified.ExtendedProperties != null)
                    {
                        column_Description = parameterPropertiesModified.ExtendedProperties.GenerateScript(false, pObj);
                    }
                    if (column_Description.Length > 0)
                    {
                        script.AppendLine().Append(column_Description);
                    }
                }
            }
        }
        #endregion

        #region CodeInsightStuff

        /// <summary>
        /// Invalidates the live cache for the object's extended properties list when a parameter's
        /// description differs from its counterpart in the original collection. Nothing happens on
        /// Azure connections.
        /// </summary>
        public static void InvalidateOwnTrls(DBObjectIDStruct dbObjectIDStruct,
                                             ParametersCollectionOld parametersCollectionTarget, ParametersCollectionOld parametersCollectionOriginal,
                                             IConnection iconnection)
        {
            if (!SqlServer.Common.Utils.IsAzure(iconnection))
            {
                int nIndex;
                ExtendedPropsObjectInfo extendedPropsObjectInfo;
                ITrl pTrl;
                foreach (ParameterPropertiesOld parameterProperties in parametersCollectionTarget)
                {
                    // The counterpart is found with the original collection's IndexOf; a negative
                    // index means there is none, and that parameter is skipped.
                    nIndex = parametersCollectionOriginal.IndexOf(parameterProperties);
                    if (nIndex >= 0 && !string.Equals(parameterProperties.Description, parametersCollectionOriginal[nIndex].Description))
                    {
                        extendedPropsObjectInfo = null;
                        // Functions get function parameter info, and every other object type is
                        // treated as a procedure; the parameter name passed is null.
                        switch (dbObjectIDStruct.ObjectType)
                        {
                            case ToadObjectType.Function:
                                extendedPropsObjectInfo = ExtendedPropsObjectInfo.GetFunctionParameterInfo(iconnection.Version, dbObjectIDStruct.DatabaseName, dbObjectIDStruct.SchemaName, dbObjectIDStruct.ObjectName, null);
                                break;
                            default:
                                extendedPropsObjectInfo = ExtendedPropsObjectInfo.GetProcedureParameterInfo(iconnection.Version, dbObjectIDStruct.DatabaseName, dbObjectIDStruct.SchemaName, dbObjectIDStruct.ObjectName, null);
                                break;
                        }
                        pTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(iconnection, extendedPropsObjectInfo);
                        Cache.LiveCache.InvalidateCache(pTrl.Location, true);
                        // The loop stops after the first changed description, so at most one cache
                        // location is invalidated per call.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Copies from another instance only when the base assignment reports changes. The
        /// globalizedObject must be a ParameterPropertiesOld, because it is cast without a check.
        /// </summary>
        public override bool AssignFrom(GlobalizedObject globalizedObject)
        {
            bool bChanges = base.AssignFrom(globalizedObject);
            if (bChanges)
            {
                DoeUtils.CopyProperties(globalizedObject, this, typeof(ParameterPropertiesOld));
                ParameterPropertiesOld castedObject = (ParameterPropertiesOld)globalizedObject;
                if (castedObject.ExtendedProperties != null)
                {
                    // A new ExtendedPropertiesPL is created and initialized from the source, so
                    // the target ends up with its own collection instead of the source's instance.
                    ExtendedProperties = new ExtendedPropertiesPL();
                    ExtendedProperties.Initialize(castedObject.ExtendedProperties);
                }
            }
            return bChanges;
        }

        [Browsable(false)]
        public ToadObjectType ObjectType
        {
            get { return _toadObjectType; }
            set
            {
                // Every assignment, even of the same value, re-runs CoordinatePropertiesValues, so
                // IsVarying and IsOutput follow the new object type.
                _toadObjectType = value;
                CoordinatePropertiesValues();
            }
        }

        public override void ActivatePropertiesValidator()
        {
            // Removing the handler before adding it keeps repeated calls from attaching it more
            // than once.
            ValueValidating -= OnValidateValue;
            ValueValidating += OnValidateValue;
        }

        /// <summary>
        /// Validates DefaultValue and DefaultValueForScript by property name. The sender must be a
        /// ParameterPropertiesOld and the new value a string, since both are cast without a check.
        /// </summary>
        static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs)
        {
            string strError = null;
            string strValueActual = (string)oValueActual;
            ParameterPropertiesOld parameterProperties = (ParameterPropertiesOld)oSender;
            switch (propName)
            {
                case ParameterPropertiesOld.DefaultValue_PropertyName:
                    if (strValueActual != parameterProperties.DefaultValueForScript)
                    {
                        // sNoUseValue1 keeps the new value only when
                        // DoeUtils.CompareOrdinalStrings finds it equal to the SQL DEFAULT
                        // keyword; any other value yields null.
                        string sNoUseValue1 = (DoeUtils.CompareOrdinalStrings(strValueActual, ConstStrings.SqlKeyWord_DEFAULT, true) == 0 ? strValueActual : null);
                        // The two SetValue calls are deferred through Global.BeginInvoke rather
                        // than made inside the validator. DefaultValueForScript is set to
                        // sNoUseValue1, then DefaultValue is set to whatever DefaultValueForScript
                        // holds by then. If that second call passes through this validator, the
                        // value equals DefaultValueForScript, so this case does nothing and the
                        // exchange ends.
                        Global.BeginInvoke((Action<ParameterPropertiesOld, string>)delegate(ParameterPropertiesOld parameterPropertiesPar, string sValue)
                        {
                            parameterPropertiesPar.SetValue(ParameterPropertiesOld.DefaultValueForScript_PropertyName, sValue);
                            parameterPropertiesPar.SetValue(ParameterPropertiesOld.DefaultValue_PropertyName, parameterPropertiesPar.DefaultValueForScript);
                        }, parameterProperties, sNoUseValue1);
                    }
                    break;
                case ParameterPropertiesOld.DefaultValueForScript_PropertyName:
                    // An empty script value is rebuilt from a non-empty DefaultValue by
                    // DoeUtils.EncloseInScriptStringSmart, using the connection, database name and
                    // data type. The result replaces the incoming value through the ref parameter.
                    if (String.IsNullOrEmpty(strValueActual) && !String.IsNullOrEmpty(parameterProperties.DefaultValue))
                    {
                        oValueActual = DoeUtils.EncloseInScriptStringSmart(parameterProperties.DefaultValue, parameterProperties.Connection, parameterProperties.DatabaseName, parameterProperties.DataType.DataTypeStandard);
                    }
                    break;
            }
            return strError;
        }

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // The validator is detached only on explicit disposal, undoing
                // ActivatePropertiesValidator.
                ValueValidating -= OnValidateValue;
            }
            base.Dispose(bDisposing);
        }

        #endregion

        #region ICloneable Members

        [CompareIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override IList<string> CompareIgnorePropertiesNames
        {
            get
            {
                if (_ilstCompareIgnorePropertiesNames == null)
                {
                    // The instance keeps a reference to the shared type-level list, not a copy of
                    // it.
                    _ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_ParameterProperties;
                }
                return _ilstCompareIgnorePropertiesNames;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private static IList<string> CompareIgnorePropertiesNames_ParameterProperties
        {
            get
            {
                if (s_ilstCompareIgnorePropertiesNames_ParameterProperties == null)
                {
                    // Built once from ParameterPropertiesOld through
                    // AttributesUtils.GetIgnoredPropertyNames and reused afterwards.
                    s_ilstCompareIgnorePropertiesNames_ParameterProperties = AttributesUtils.GetIgnoredPropertyNames(typeof(ParameterPropertiesOld));
                }
                return s_ilstCompareIgnorePropertiesNames_ParameterProperties;
            }
        }

        /// <summary>
        /// Compares two parameters property by property, skipping the names in the shared
        /// compare-ignore list.
        /// </summary>
        public static new bool Equals(ParameterPropertiesOld parameterProperties1, ParameterPropertiesOld parameterProperties2)
        {
            bool result = DoeUtils.EqualsByProperties<ParameterPropertiesOld>(parameterProperties1, parameterProperties2, CompareIgnorePropertiesNames_ParameterProperties);
            return result;
        }

        public Object Clone()
        {
            // The constructor sets the object type, name, data type and both default values;
            // AssignFrom then copies the rest when the base reports changes.
            ParameterPropertiesOld modelObject = new ParameterPropertiesOld(this.ObjectType, this.Name, this.DataType, this.DefaultValue);
            modelObject.AssignFrom(this);
            return modelObject;
        }

        public override int CompareTo(Object obj)
        {
            int result = base.CompareTo(obj);
            if (result != 0)
            {
                return result;
            }
            ParameterPropertiesOld parameterProperties2 = (ParameterPropertiesOld)obj;
            // Once the base comparison finds no difference, the result is only 0 for equal
            // properties or 1 otherwise, so it tells equality apart but gives no ordering.
            result = Equals(this, parameterProperties2) ? 0 : 1;
            return result;
        }
        #endregion
    }
}
