/*
 * Holds the editable state of one stored procedure or function parameter for a property grid:
 * name, data type (through DataTypeProperties), default value, output and varying flags,
 * description and extended properties. Which grid rows are visible and editable is recomputed from
 * the object type, the data type and NotUseAsVariableInBody, and setting ObjectType re-derives
 * IsVarying and IsOutput. Static helpers produce script: one rewrites a parsed body, removing
 * parameter definitions and default assignments and, for parameters with NotUseAsVariableInBody
 * false, writing variable declarations or SETs in their place; one emits extended-property
 * statements for descriptions; one invalidates cached extended-property lists. Equality and
 * CompareTo go property by property, skipping the names in the ignore list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.StoredProcs;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
    public sealed class ParameterProperties : DataTypeProperties, IToadObjectTyped, ICloneable, IComparable
    {
        /// <summary>
        /// These constants are the property names passed to SetVisible, SetEditable, SetValue and
        /// the validator switch, so each must match its property's actual name.
        /// </summary>
        public const string Name_PropertyName = "Name";
        public const string NotUseAsVariableInBody_PropertyName = "NotUseAsVariableInBody";
        public const string DefaultValue_PropertyName = "DefaultValue";
        public const string DefaultValueForScript_PropertyName = "DefaultValueForScript";
        public const string IsVarying_PropertyName = "IsVarying";
        public const string IsOutput_PropertyName = "IsOutput";
        public const string Description_PropertyName = "Description";
        public const string ExtendedProperties_PropertyName = "ExtendedProperties";

        /// <summary>
        /// This list is shared by every instance and built lazily on the first read of
        /// CompareIgnorePropertiesNames_ParameterProperties.
        /// </summary>
        private static IList<string> s_ilstCompareIgnorePropertiesNames_ParameterProperties;
        /// <summary>
        /// Per-instance reference to the shared ignore list, filled on the first read of
        /// CompareIgnorePropertiesNames.
        /// </summary>
        private IList<string> _ilstCompareIgnorePropertiesNames;

        private IConnection connection;

        public ParameterProperties()
        {
        }

        /// <summary>
        /// ObjectType is assigned through its setter, so CoordinatePropertiesValues runs at once
        /// against the current DataType. Both default fields start from the same text.
        /// </summary>
        public ParameterProperties(ToadObjectType toadObjectType, string name, DataTypeClass2 type, string defaultValue)
            : base(type)
        {
            ObjectType = toadObjectType;
            this.name = name;
            DefaultValueForScript = DefaultValue = defaultValue;
        }

        private string _sDatabaseName;
        /// <summary>
        /// When true, NotUseAsVariableInBody always reads true and ignores assignments, and
        /// CalculateEditable locks that row.
        /// </summary>
        private bool _sIsForcedNotUseAsVariableInBody;
        /// <summary>
        /// Parsed offsets of this parameter in the body script. Parameters left with null here are
        /// skipped by RemoveParamsDeclsAndGenerateOthers.
        /// </summary>
        private ParseParameterPhrases _parsePhrases;

        private string name;

        private string defaultValue;
        /// <summary>
        /// Default text as written into generated script; DefaultValue and this can differ, for
        /// example after OnValidateValue encloses the value for the data type.
        /// </summary>
        private string _sDefaultValueForScript;

        private string description;
        /// <summary>
        /// Records whether a description already existed; GetScriptParametersExtendedProperties
        /// uses the original object's flag to choose drop or update over add.
        /// </summary>
        private bool desc_defined;

        private bool _isOutput;
        private bool _isVarying;

        private ExtendedPropertiesPL _extendedPropertiesPL;

        #region Public Properties

        [Browsable(false)]
        [CompareIgnore]
        public IConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                this.connection = value;
            }
        }
        [Browsable(false)]
        public string DatabaseName
        {
            [DebuggerStepThrough]get
            {
                return _sDatabaseName;
            }
            [DebuggerStepThrough]set
            {
                _sDatabaseName = value;
            }
        }

        [Browsable(false)]
        // Returns the parsed SQL offsets
        public ParseParameterPhrases ParsePhrases
        {
            [DebuggerStepThrough]get
            {
                return _parsePhrases;
            }
            [DebuggerStepThrough]set
            {
                _parsePhrases = value;
            }
        }

        [Browsable(false)]
        public bool IsForcedNotUseAsVariableInBody
        {
            [DebuggerStepThrough]get
            {
                return _sIsForcedNotUseAsVariableInBody;
            }
            set
            {
                // OnPropertiesUpdated is raised only on an actual change, so assigning the same
                // value fires no update.
                if (_sIsForcedNotUseAsVariableInBody != value)
                {
                    _sIsForcedNotUseAsVariableInBody = value;
                   
                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Defaults to true, but the getter still needs a DataType to report it.
        /// </summary>
        private bool _bNotUseAsVariableInBody = true;
        [GlobalizedCategory("Conversion")]
        [GlobalizedName("Use")]
        [Browsable(true)]
        [PropertyOrder(10)]
        public bool NotUseAsVariableInBody
        {
            get
            {
                // The forced flag wins; otherwise the value is true only when DataType is set and
                // the backing field is true. For example, with no forced flag and DataType null,
                // the result is false even though the field starts true.
                return IsForcedNotUseAsVariableInBody || (DataType != null && _bNotUseAsVariableInBody);
            }
            set
            {
                // An assignment is dropped while the flag is forced, while DataType is null, or
                // when nothing changes; only a real change raises OnPropertiesUpdated.
                if (!IsForcedNotUseAsVariableInBody && DataType != null && _bNotUseAsVariableInBody != value)
                {
                    _bNotUseAsVariableInBody = value;
                  
                    OnPropertiesUpdated();
                }
            }
        }

        [GlobalizedCategory("General")]
        [Browsable(true)]
        [PropertyOrder(10)]
        [GlobalizedName("Name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Forbidden characters are stripped through DoeUtils on every assignment, so the
                // name read back can differ from the one assigned.
                name = DoeUtils.RemoveForbiddenCharactersFromParameter(value);
            }
        }

        [Browsable(true)]
        [GlobalizedCategory("Optional")]
        [PropertyOrder(90)]
        [GlobalizedName("Default value")]
        [TypeConverter(typeof(EditCollectionStringConverter))]
        public string DefaultValue
        {
            [DebuggerStepThrough]get
            {
                return defaultValue;
            }
            [DebuggerStepThrough]set
            {
                defaultValue = value;
            }
        }

        [Browsable(false)]
        [TypeConverter(typeof(EditCollectionStringConverter))]
        public string DefaultValueForScript
        {
            [DebuggerStepThrough]get
            {
                return _sDefaultValueForScript;
            }
            [DebuggerStepThrough]set
            {
                _sDefaultValueForScript = value;
            }
        }

        [GlobalizedName("Description")]
        [GlobalizedCategory("Optional")]
        [Browsable(true)]
        [PropertyOrder(100)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        [Browsable(false)]
        public bool DescriptionDefined
        {
            get
            {
                return desc_defined;
            }
            set
            {
                desc_defined = value;
            }
        }

        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(110)]
        [Browsable(true)]
        [GlobalizedCategory("Optional")]
        [GlobalizedName("Output parameter")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsOutput
        {
            get
            {
                return _isOutput;
            }
            set
            {
                _isOutput = value;
            }
        }

        [PropertyOrder(120)]
        [ReadOnly(true)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Optional")]
        [GlobalizedName("Varying")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsVarying
        {
            get
            {
                return _isVarying;
            }
            set
            {
                _isVarying = value;
            }
        }

        [Browsable(false)]
        [CompareIgnore]
        public ExtendedPropertiesPL ExtendedProperties
        {
            get
            {
                if (_extendedPropertiesPL != null)
                {
                    // Each read resets the held list's ComparisonStyle to Default before returning
                    // it, so a style set elsewhere does not survive the next read.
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

        private ToadObjectType _toadObjectType;
        [Browsable(false)]
        public ToadObjectType ObjectType
        {
            get { return _toadObjectType; }
            set
            {
                // The type is stored before CoordinatePropertiesValues runs, because that method
                // branches on ObjectType.
                _toadObjectType = value;
                CoordinatePropertiesValues();
            }
        }

        #endregion

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [CompareIgnore]
        public override IList<string> CompareIgnorePropertiesNames
        {
            get
            {
                if (_ilstCompareIgnorePropertiesNames == null)
                {
                    // The per-instance field just points at the static list; no copy is made.
                    _ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_ParameterProperties;
                }
                return _ilstCompareIgnorePropertiesNames;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        private static IList<string> CompareIgnorePropertiesNames_ParameterProperties
        {
            get
            {
                if (s_ilstCompareIgnorePropertiesNames_ParameterProperties == null)
                {
                    // Built once from the ParameterProperties type through AttributesUtils and
                    // then reused by Equals and CompareIgnorePropertiesNames.
                    s_ilstCompareIgnorePropertiesNames_ParameterProperties = AttributesUtils.GetIgnoredPropertyNames(typeof(ParameterProperties));
                }
                return s_ilstCompareIgnorePropertiesNames_ParameterProperties;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        protected override void CalculateVisible()
        {
            // A cursor data type hides DefaultValue; IsVarying shows only for a procedure's cursor
            // parameter; IsOutput shows only for procedures; on Azure, Description and
            // ExtendedProperties are hidden. The base rules run afterwards.
            bool isDataTypeCursor = DataType != null && DataType.DataTypeStandard == EnumDataTypeStandard.cursor_;

            SetVisible(DefaultValue_PropertyName, !isDataTypeCursor);
            SetVisible(IsVarying_PropertyName, ObjectType == ToadObjectType.Procedure && isDataTypeCursor);
            SetVisible(IsOutput_PropertyName, ObjectType == ToadObjectType.Procedure);

            bool bIsAzure = SSPlatforms.IsAzure;
            SetVisible(Description_PropertyName, !bIsAzure);
            SetVisible(ExtendedProperties_PropertyName, !bIsAzure);

            base.CalculateVisible();
        }

        protected override void CalculateEditable()
        {
            // The flag itself can be edited unless it is forced.
            SetEditable(NotUseAsVariableInBody_PropertyName, !IsForcedNotUseAsVariableInBody);
            // Rows are editable only when the parameter is kept as a parameter; otherwise the
            // branch below locks every row, including the data-type rows.
            if (NotUseAsVariableInBody)
            {
                SetEditable(Name_PropertyName, true);
                SetEditable(Description_PropertyName, true);
                SetEditable(IsVarying_PropertyName, true);
                SetEditable(ExtendedProperties_PropertyName, true);

                // cursor, ntext, text and image are excluded, so these types can never be made
                // output parameters here.
                bool bDataTypeValidForDefaultValue = DataType != null &&
                    DataType.DataTypeStandard != EnumDataTypeStandard.cursor_ &&
                    DataType.DataTypeStandard != EnumDataTypeStandard.ntext_ &&
                    DataType.DataTypeStandard != EnumDataTypeStandard.text_ &&
                    DataType.DataTypeStandard != EnumDataTypeStandard.image_;

                SetEditable(IsOutput_PropertyName, ObjectType == ToadObjectType.Procedure && bDataTypeValidForDefaultValue);
                // A default can be edited for functions and for procedure parameters that are not
                // varying. For example, a procedure cursor parameter derived as varying gets a
                // read-only default.
                SetEditable(DefaultValue_PropertyName, ObjectType != ToadObjectType.Procedure || !IsVarying);
                // The base editability rules run only in this branch. The locked branch sets the
                // data-type rows itself and returns without calling base.
                base.CalculateEditable();
                return;
            }
            SetEditable(DataType_PropertyName, false);
            SetEditable(Length_PropertyName, false);
            SetEditable(Precision_PropertyName, false);
            SetEditable(Scale_PropertyName, false);
            SetEditable(Name_PropertyName, false);
            SetEditable(DefaultValue_PropertyName, false);
            SetEditable(Description_PropertyName, false);
            SetEditable(IsOutput_PropertyName, false);
            SetEditable(IsVarying_PropertyName, false);

            SetEditable(ExtendedProperties_PropertyName, false);
        }

        protected override void CoordinatePropertiesValues()
        {
            bool bIsVarying = false;
            bool bDataTypeValidForDefaultValue = false;
            // Only a procedure parameter with a data type can be varying or output-eligible;
            // functions and parameters with no data type leave both flags false.
            if (DataType != null && ObjectType == ToadObjectType.Procedure)
            {
                bIsVarying = DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.cursor_;
                bDataTypeValidForDefaultValue =
                   DataType.DataTypeStandard != EnumDataTypeStandard.ntext_ &&
                   DataType.DataTypeStandard != EnumDataTypeStandard.text_ &&
                   DataType.DataTypeStandard != EnumDataTypeStandard.image_;
            }
            IsVarying = bIsVarying;
            // Read as (IsOutput && valid) ? true : bIsVarying. Procedure int parameter already
            // output: stays true. Procedure text parameter marked output: becomes false. Procedure
            // cursor with DataTypeStandardIndicator: varying and output both true. Any function
            // parameter: false.
            IsOutput = IsOutput && bDataTypeValidForDefaultValue != false ? true : bIsVarying; // Output parameter = true for cursor datatype
        }
        #region Static methods for returning Script of PL fields

        public static StringBuilder RemoveParamsDeclsAndGenerateOthers(StringBuilder sb, SPProperties spProperties)
        {
            // Only parameters with parse offsets take part; ToArray fixes the set so both
            // projections below read the same items.
            IEnumerable<ParameterProperties> parameterPropertiesWithPhraseIList = spProperties.Parameters.Where(paramPropPar => paramPropPar.ParsePhrases != null).ToArray();
            // Each parameter yields a definition phrase (IsDefinition true) and, if it has a
            // default assignment, a second phrase (false). In each Offset, X is the start and Y
            // the length in the source script.
            IEnumerable<ParameterPhrase<ParameterProperties, bool, Point>> parameterPropertiesUnionIList = parameterPropertiesWithPhraseIList.Select(paramPropPar => new ParameterPhrase<ParameterProperties, bool, Point>(paramPropPar, true, paramPropPar.ParsePhrases.Definition.Offset)).Union(parameterPropertiesWithPhraseIList.Where(paramPropPar => paramPropPar.ParsePhrases.DefaultAssigning != null).Select(paramPropPar => new ParameterPhrase<ParameterProperties, bool, Point>(paramPropPar, false, paramPropPar.ParsePhrases.DefaultAssigning.Offset)));

            string sSourceScript = spProperties.ScriptDocumentToParse.Script;
            // Counts how many source characters, from the start, have already been copied to sb or
            // skipped.
            int nPrefixLength = 0; // ... there's no unmodified first part of PL yet
            int c;

            Action<ParameterProperties, bool, int, int> removeAndAppendAction = (parameterPropertiesPar, bIsDefinitionPar, nOffsetPar, nLengthToRemovePar) =>
            {
                // First copies the untouched text between the previous phrase's end and this
                // phrase's start; the phrase itself is never copied.
                sb.Append(sSourceScript, nPrefixLength, nOffsetPar - nPrefixLength);

                if (!parameterPropertiesPar.NotUseAsVariableInBody)
                {
                    string sVariableName = "@" + parameterPropertiesPar.Name;
                    if (bIsDefinitionPar)
                    {
                        // The declaration's type text is cut from the source by the TypeDefinition
                        // offsets. The script default goes into the declaration only when there is
                        // no separate default-assignment phrase, since that phrase writes its own
                        // SET.
                        ScriptUtils.GetScriptDeclareVariable(sb, spProperties.ScriptOptions, spProperties.SSPlatforms, sVariableName, sSourceScript.Substring(parameterPropertiesPar.ParsePhrases.TypeDefinition.Offset.X, parameterPropertiesPar.ParsePhrases.TypeDefinition.Offset.Y), parameterPropertiesPar.ParsePhrases.DefaultAssigning == null ? parameterPropertiesPar.DefaultValueForScript : null);
                    }
                    else
                    {
                        ScriptUtils.GetScriptSetVariable(sb, spProperties.ScriptOptions, spProperties.SSPlatforms, sVariableName, parameterPropertiesPar.DefaultValueForScript);
                    }

                    // The last argument is the end position of the removed span. If the next
                    // source character is neither whitespace nor the command delimiter, a line
                    // break keeps the generated statement apart from the text that follows.
                    if (nLengthToRemovePar < sSourceScript.Length)
                    {
                        char cPrefixLastChar = sSourceScript[nLengthToRemovePar];
                        if (!char.IsWhiteSpace(cPrefixLastChar) && cPrefixLastChar.ToString(CultureInfo.InvariantCulture) != ScriptUtils.Delimiter_CommandEnd)
                        {
                            sb.AppendLine();
                        }
                    }
                }

                // Moves the copy position past the removed phrase, so the next call starts copying
                // from there.
                nPrefixLength = nLengthToRemovePar;
            };

            // Sorting by start keeps copying forward-only. Example: a phrase with X=10 and Y=20
            // copies source [previous end, 10), skips 10 to 30, and sets the position to 30.
            foreach (ParameterPhrase<ParameterProperties, bool, Point> vPhrase in parameterPropertiesUnionIList.OrderBy(vPhrasePar => vPhrasePar.Offset.X))
            {
                Point p = vPhrase.Offset;
                c = p.X;
                removeAndAppendAction(vPhrase.Parameter, vPhrase.IsDefinition, c, c + vPhrase.Offset.Y);
            }

            // Appends the tail after the last phrase, then trims the whole builder, including
            // anything it held before the call.
            sb.Append(sSourceScript, nPrefixLength, sSourceScript.Length - nPrefixLength);
            {
                string sPL = sb.ToString();
                sb.Length = 0;
                sb.Append(sPL.Trim());
            }
            return sb;
        }

        public static void GetScriptParametersExtendedProperties(StringBuilder script, IEnumerable<ParameterProperties> ilstParametersModified, IEnumerable<ParameterProperties> ilstParametersOriginal, ToadObjectType toadObjectType, string sName, string sOwnerName, string sDatabaseName, EnumActionType enumActionType, IConnection iconnection, ScriptOptions scriptOptions)
        {
            // Nothing is emitted unless extended properties are enabled in the script options.
            if (scriptOptions.ExtendedPropertiesEnabled)
            {
                ExtendedPropsObjectInfo ExtendedPropsObjectInfo = null;

                foreach (ParameterProperties parameterProperties in ilstParametersModified)
                {
                    // ... save existing Description information
                    bool bDescriptionDefinedOriginal = false;
                    string sDescriptionOriginal = string.Empty;
                    if (ilstParametersOriginal != null)
                        foreach (ParameterProperties parameterPropertiesOriginal in ilstParametersOriginal)
                        {
                            // Originals are matched by name through CompareDBObjectsNames and the
                            // first match is used; a parameter with no match counts as having no
                            // original description.
                            if (DoeUtils.CompareDBObjectsNames(parameterPropertiesOriginal.Name, parameterProperties.Name) == 0)
                            {
                                bDescriptionDefinedOriginal = parameterPropertiesOriginal.DescriptionDefined;
                                sDescriptionOriginal = parameterPropertiesOriginal.Description;
                                break;
                            }
                        }

                    switch (toadObjectType)
                    {
                        case ToadObjectType.Procedure:
                            // The object info addresses this parameter, by its converted parameter
                            // name, on the named procedure or function.
                            ExtendedPropsObjectInfo = ExtendedPropsObjectInfo.GetProcedureParameterInfo(scriptOptions.Versions.ServerVersion, sDatabaseName, sOwnerName, sName, DoeUtils.ConvertToParameterNameString(parameterProperties.Name));
                            break;
                        case ToadObjectType.Function:
                            ExtendedPropsObjectInfo = ExtendedPropsObjectInfo.GetFunctionParameterInfo(scriptOptions.Versions.ServerVersion, sDatabaseName, sOwnerName, sName, DoeUtils.ConvertToParameterNameString(parameterProperties.Name));
                            break;
                    }
                    ExtendedPropsObjectInfo.ScriptOptions = scriptOptions;

                    // generate CHANGES TO THE DESCRIPTON
                    if (bDescriptionDefinedOriginal)
                    {
                        // If a description existed before, an empty new one drops it, a changed
                        // one updates it, and an equal one emits nothing. If none existed, a
                        // non-empty new description is added.
                        if (string.IsNullOrEmpty(parameterProperties.Description))
                        {
                            // ... drop description
                            script.AppendLine().Append(ExtendedPropsObjectInfo.DropScript(ExtendedPropertiesPL.DescriptionKeyName, iconnection));
                        }
                        else if (!string.IsNullOrEmpty(parameterProperties.Description) && parameterProperties.Description != sDescriptionOriginal)
                        {
                            // ... update description
                            script.AppendLine().Append(ExtendedPropsObjectInfo.UpdateScript(ExtendedPropertiesPL.DescriptionKeyName, parameterProperties.Description, iconnection));
                        }
                    }
                    else if (!string.IsNullOrEmpty(parameterProperties.Description))
                    {
                        // ... add new description
                        script.AppendLine().Append(ExtendedPropsObjectInfo.AddScript(ExtendedPropertiesPL.DescriptionKeyName, parameterProperties.Description, iconnection));
                    }

                    String sExtendedPropertySrc = String.Empty;
                    // GENERATE CHANGES OF NEW EXTENDED PROPERTIES
                    if (parameterProperties.ExtendedProperties != null)
                    {
                        // Other extended-property changes are scripted through the same object
                        // info; empty output adds nothing.
                        sExtendedPropertySrc = parameterProperties.ExtendedProperties.GenerateScript(false, ExtendedPropsObjectInfo);
                    }

                    // ... generate script for extended properties lines
                    if (sExtendedPropertySrc.Length > 0)
                    {
                        script.AppendLine().Append(sExtendedPropertySrc);
                    }
                }
            }
        }

        public static void InvalidateOwnTrls(DBObjectIDStruct dbObjectIDStruct, ParametersCollection parametersCollectionTarget, ParametersCollection parametersCollectionOriginal, IConnection iconnection)
        {
            // Skipped entirely on Azure. The first parameter whose description differs from its
            // original invalidates the cached extended-property list for the whole object, and the
            // loop stops there.
            if (!SqlServer.Common.Utils.IsAzure(iconnection))
                foreach (ParameterProperties parameterProperties in parametersCollectionTarget)
                {
                    int nIndexOriginal = parametersCollectionOriginal.IndexOf(parameterProperties);
                    // A null description on either side compares without throwing.
                    if (nIndexOriginal >= 0 && !string.Equals(parameterProperties.Description, parametersCollectionOriginal[nIndexOriginal].Description))
                    {
                        // The null parameter name targets the object's full parameter list rather
                        // than one parameter, which is why one invalidation covers them all.
                        ExtendedPropsObjectInfo extendedPropsObjectInfo = dbObjectIDStruct.ObjectType == ToadObjectType.Function
                            ? ExtendedPropsObjectInfo.GetFunctionParameterInfo(iconnection.Version, dbObjectIDStruct.DatabaseName, dbObjectIDStruct.SchemaName, dbObjectIDStruct.ObjectName, null)
                            : ExtendedPropsObjectInfo.GetProcedureParameterInfo(iconnection.Version, dbObjectIDStruct.DatabaseName, dbObjectIDStruct.SchemaName, dbObjectIDStruct.ObjectName, null);
                        ITrl exPropParametersListTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(iconnection, extendedPropsObjectInfo);
                        Cache.LiveCache.InvalidateCache(exPropParametersListTrl.Location, true);
                        break;
                    }
                }
        }

        public override bool AssignFrom(GlobalizedObject globalizedObject)
        {
            // Properties are copied only when the base assignment succeeds; the cast below throws
            // if the source is not a ParameterProperties.
            bool result = base.AssignFrom(globalizedObject);
            if (result)
            {
                // The local below is the source object. Its extended-property list is not assigned
                // directly: this object gets a new ExtendedPropertiesPL initialized from it.
                DoeUtils.CopyProperties(globalizedObject, this, typeof(ParameterProperties));
                ParameterProperties destination = (ParameterProperties)globalizedObject;
                if (destination.ExtendedProperties != null)
                {
                    ExtendedProperties = new ExtendedPropertiesPL();
                    ExtendedProperties.Initialize(destination.ExtendedProperties);
                }
            }
            return result;
        }
        #endregion

        public override void ActivatePropertiesValidator()
        {
            // Removing the handler before adding it keeps exactly one subscription however often
            // this is called.
            ValueValidating -= OnValidateValue;
            ValueValidating += OnValidateValue;
        }

        private static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs)
        {
            // Never assigned, so the validator returns null in every case.
            string sMessageBoxRequest = null;
            string sValue = oValueActual as string;
            ParameterProperties parameterProperties = (ParameterProperties)oSender;
            switch (propName)
            {
                case DefaultValue_PropertyName:
                    if (sValue != parameterProperties.DefaultValueForScript)
                    {
                        parameterProperties.CalculateVisible();
                        if (parameterProperties.GetVisible(DefaultValue_PropertyName) && parameterProperties.GetVisible(DefaultValueForScript_PropertyName))
                        {
                            // sValue2 is the typed value only when it compares equal to the
                            // DEFAULT keyword; any other text becomes null.
                            string sValue2 = DoeUtils.CompareOrdinalStrings(sValue, ConstStrings.SqlKeyWord_DEFAULT, true) != 0 ? null : sValue;
                            // The update is posted through Global.BeginInvoke rather than done
                            // inline: it sets DefaultValueForScript to sValue2, then copies the
                            // resulting DefaultValueForScript back into DefaultValue.
                            Global.BeginInvoke(
                                new Action<ParameterProperties, string>((parameterPropertiesPar, sValuePar) =>
                                                                        {
                                                                            parameterPropertiesPar.SetValue(DefaultValueForScript_PropertyName, sValuePar);
                                                                            parameterPropertiesPar.SetValue(DefaultValue_PropertyName, parameterPropertiesPar.DefaultValueForScript);
                                                                        }), parameterProperties, sValue2);
                        }
                    }
                    break;
                case DefaultValueForScript_PropertyName:
                    // An empty script default, with a non-empty DefaultValue and a known data
                    // type, is replaced by DefaultValue passed through EncloseInScriptStringSmart
                    // for that data type.
                    if (string.IsNullOrEmpty(sValue) && !string.IsNullOrEmpty(parameterProperties.DefaultValue) && parameterProperties.DataType != null)
                    {
                        oValueActual = DoeUtils.EncloseInScriptStringSmart(parameterProperties.DefaultValue, parameterProperties.Connection, parameterProperties.DatabaseName, parameterProperties.DataType.DataTypeStandard);
                    }
                    break;
            }
            return sMessageBoxRequest;
        }

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // The handler is removed only on an explicit dispose, before the base releases its
                // resources.
                ValueValidating -= OnValidateValue;
            }
            base.Dispose(bDisposing);
        }

        public static bool Equals(ParameterProperties parameterProperties1, ParameterProperties parameterProperties2)
        {
            // Compares property by property, skipping the static ignore list built from the type.
            bool bResult = DoeUtils.EqualsByProperties(parameterProperties1, parameterProperties2, CompareIgnorePropertiesNames_ParameterProperties);
            return bResult;
        }

        public object Clone()
        {
            // The constructor sets type, name and defaults, and AssignFrom then copies the
            // remaining properties and the extended properties.
            ParameterProperties parameterPropertiesResult = new ParameterProperties(this.ObjectType, this.Name, this.DataType, this.DefaultValue);
            parameterPropertiesResult.AssignFrom(this);
            return parameterPropertiesResult;
        }

        public override int CompareTo(object obj)
        {
            int nCompare = base.CompareTo(obj);
            if (nCompare != 0)
            {
                return nCompare;
            }

            ParameterProperties parameterPropertiesObj = (ParameterProperties)obj;
            // After the base comparison finds no difference, the result is 0 when equal and 1
            // otherwise, whatever the order of the arguments, so it only tells equal from unequal.
            nCompare = ParameterProperties.Equals(this, parameterPropertiesObj) ? 0 : 1;
            return nCompare;
        }
    }
}
