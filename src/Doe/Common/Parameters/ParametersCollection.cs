/*
 * Holds the parameters of a routine or type as a bindable list and provides static helpers around
 * them. InitializeParameterProperties wires one parameter to a connection, its database name and a
 * data-type picker. ConvertToString renders the parameters as a script parameter list through
 * ScriptMachine.GetScriptList. LoadExtendedProperties resets each parameter's extended properties
 * and fills them through ExtendedPropertiesPL.Initialize, optionally in a second pass that sets
 * each parameter's Description. The instance keeps its object type and connection, and caches the
 * names that property comparison skips.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Doe.Common.Enums;

using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Db;

using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
    /// <summary>
    /// A BindingList, so adding, removing or changing items raises list-change notifications for
    /// bound controls. String conversion for designers goes through ParametersCollectionConverter.
    /// </summary>
    [TypeConverter(typeof(ParametersCollectionConverter))]
    public sealed class ParametersCollection : BindingList<ParameterProperties>, IPropertiesComparable, IToadObjectTyped
    {
        #region - constructor -

        private ParametersCollection()
        {
        }

        /// <summary>
        /// Stores the object type, connection, standard-type list kind and database-name callback.
        /// The collection starts empty.
        /// </summary>
        public ParametersCollection(
            ToadObjectType toadObjectType,
            IConnection Connection,
            EnumStandardTypeListType enumStandardTypeListType,
            GetDatabaseNameDelegate getDatabaseNameMethod)
        {
            this._toadObjectType = toadObjectType;
            this.Connection = Connection;
            this._enumStandardTypeListType = enumStandardTypeListType;
            this._getDatabaseNameMethod = getDatabaseNameMethod;
        }

        #endregion

        #region - Static Members -

        /// <summary>
        /// Prepares one parameter for editing. It sets the connection, builds SSSqlPlatforms from
        /// that connection, reads the database name by calling the delegate once, and creates a
        /// DataTypeClass2 limited to the standard types allowed for the list kind, with int_ as its
        /// starting type.
        /// </summary>
        public static void InitializeParameterProperties(
            BaseSqlObjectProperties parameterProperties,
            IConnection iconnection,
            GetDatabaseNameDelegate getDatabaseNameDelegate,
            EnumStandardTypeListType enumStandardTypeListType)
        {
            // A ParameterPropertiesOld gets the same setup but no object type, and returns early.
            // Any other argument is treated as ParameterProperties below.
            ParameterPropertiesOld tempParameterProperties = parameterProperties as ParameterPropertiesOld;
            if (tempParameterProperties != null)
            {
                tempParameterProperties.Connection = iconnection;
                tempParameterProperties.SSPlatforms = new SSSqlPlatforms(tempParameterProperties.Connection);
                tempParameterProperties.DatabaseName = getDatabaseNameDelegate();
                tempParameterProperties.DataType = new DataTypeClass2(
                    iconnection,
                    getDatabaseNameDelegate,
                    DataTypeClass2.GetAllowedStandardTypes(iconnection, enumStandardTypeListType),
                    true,
                    EnumDataTypeStandard.int_);
                return;
            }

            // The list kind's numeric value is read as bits. Indexing a BitVector32 with 1 tests
            // the lowest bit, so a value of 3 gives TableUDT and a value of 2 gives UDF.
            BitVector32 bitVector = new BitVector32((int)enumStandardTypeListType);

            ParameterProperties subParameterProperties = parameterProperties as ParameterProperties;
            subParameterProperties.ObjectType = bitVector[1]
                ? ToadObjectType.TableUDT
                : ToadObjectType.UDF;
            subParameterProperties.Connection = iconnection;
            subParameterProperties.SSPlatforms = new SSSqlPlatforms(subParameterProperties.Connection);
            subParameterProperties.DatabaseName = getDatabaseNameDelegate();
            subParameterProperties.DataType = new DataTypeClass2(
                iconnection,
                getDatabaseNameDelegate,
                DataTypeClass2.GetAllowedStandardTypes(iconnection, enumStandardTypeListType),
                true,
                EnumDataTypeStandard.int_);
        }

        /// <summary>
        /// Renders every parameter in list order into one string. The scripting options come from
        /// ScriptOptionsForRecreateSource, and ScriptMachine.GetScriptList calls scriptParameter
        /// for each item and joins their output.
        /// </summary>
        public static string ConvertToString(ParametersCollection parameters)
        {
            Action<object, StringBuilder> scriptParameter = delegate(object oUDFParameterPar, StringBuilder sbPar)
            {
                ParameterProperties parameterProperties = oUDFParameterPar as ParameterProperties;
                // Parameters whose NotUseAsVariableInBody is false add nothing to the string.
                if (parameterProperties.NotUseAsVariableInBody)
                {
                    // Output takes the form @Name, the data type's script text, then the optional
                    // parts in a fixed order: default, VARYING, OUTPUT, READONLY. For example, a
                    // parameter id of type int with default 0 that is not varying gives @id int =
                    // 0, provided the delimiter constants are a space and an equals sign.
                    sbPar
                        .Append('@')
                        .Append(parameterProperties.Name)
                        .Append(ConstStrings.SqlDelimiter_Blank);
                        sbPar.Append(parameterProperties.DataType.DataTypeStrForScript);
                    // A default is written only for non-varying parameters with a non-empty
                    // default script, so a varying cursor parameter never carries one.
                    if (!parameterProperties.IsVarying && !string.IsNullOrEmpty(parameterProperties.DefaultValueForScript))
                    {
                        sbPar
                            .Append(ConstStrings.SqlDelimiter_Blank)
                            .Append(ConstStrings.SqlDelimiter_Assignment)
                            .Append(ConstStrings.SqlDelimiter_Blank);
                        sbPar.Append(parameterProperties.DefaultValueForScript);
                    }

                    if (parameterProperties.IsVarying)
                    {
                        sbPar
                            .Append(ConstStrings.SqlDelimiter_Blank)
                            .Append(ConstStrings.SqlKeyWord_VARYING);
                    }
                    if (parameterProperties.IsOutput)
                    {
                        sbPar
                            .Append(ConstStrings.SqlDelimiter_Blank)
                            .Append(ConstStrings.SqlKeyWord_OUTPUT);
                    }

                    // READONLY depends on the data type being a table UDT, not on any flag of the
                    // parameter itself.
                    if (parameterProperties.DataType.IsTableUdt)
                    {
                        sbPar
                            .Append(ConstStrings.SqlDelimiter_Blank)
                            .Append(ConstStrings.SqlKeyWord_READONLY);
                    }                    
                }
            };
            ScriptMachine.ScriptMachine.ScriptingOptions sbScriptingOptions = ScriptUtils.ConvertToScriptingOptions(ScriptOptions.ScriptOptionsForRecreateSource);
            StringBuilder sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);

            ScriptMachine.ScriptMachine.GetScriptList(parameters.Cast<object>(), scriptParameter, sb, sbScriptingOptions);

            return sb.ToString();
        }

        /// <summary>
        /// Loads extended properties for all parameters through the list-based Trl. Each
        /// parameter's name is converted by DoeUtils.ConvertToParameterNameString to the key used
        /// to match properties.
        /// </summary>
        public static void LoadExtendedProperties(
            EnumActionType actionType,
            ParametersCollection parametersCollection,
            ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoParametersHandler,
            ExtendedPropertiesListTrl extendedPropertiesListTrl,
            Boolean bProcessMSDescriptionSeparately)
        {
            // Every parameter first gets a fresh, empty ExtendedPropertiesPL. This discards
            // earlier values and gives Initialize a target for each parameter.
            foreach (ParameterProperties parameterProperties in parametersCollection)
            {
                parameterProperties.ExtendedProperties = new ExtendedPropertiesPL();
            }

            // The last argument is true when the description is processed separately, and null
            // otherwise.
            ExtendedPropertiesPL.Initialize<ParameterProperties>(
                actionType,
                extendedPropertiesListTrl,
                getObjectInfoParametersHandler,
                parametersCollection.Cast<ParameterProperties>(),
                parameterPropertiesPar => DoeUtils.ConvertToParameterNameString(parameterPropertiesPar.Name),
                parameterPropertiesPar => parameterPropertiesPar.ExtendedProperties,
                bProcessMSDescriptionSeparately ? true : (bool?)null);
            // The second pass collects properties into objects kept apart from the parameters'
            // ExtendedProperties. The results are then used only to set Description and
            // DescriptionDefined.
            if (bProcessMSDescriptionSeparately)
            {
                // -- separately process stuff --
                Dictionary<ParameterProperties, ExtendedPropertiesPL> dicColumnPropertiesExtPropertiesPL = new Dictionary<ParameterProperties, ExtendedPropertiesPL>(parametersCollection.Count);

                ExtendedPropertiesPL.Initialize<ParameterProperties>(
                    actionType,
                    extendedPropertiesListTrl,
                    getObjectInfoParametersHandler,
                    parametersCollection.Cast<ParameterProperties>(),
                    parameterPropertiesPar => DoeUtils.ConvertToParameterNameString(parameterPropertiesPar.Name),
                    delegate(ParameterProperties parameterPropertiesPar)
                    {
                        ExtendedPropertiesPL extendedPropertiesPL = null;
                        if (dicColumnPropertiesExtPropertiesPL.ContainsKey(parameterPropertiesPar))
                        {
                            extendedPropertiesPL = dicColumnPropertiesExtPropertiesPL[parameterPropertiesPar];
                        }
                        else
                        {
                            extendedPropertiesPL = new ExtendedPropertiesPL();
                            dicColumnPropertiesExtPropertiesPL.Add(
                                parameterPropertiesPar,
                                extendedPropertiesPL);
                        }
                        return extendedPropertiesPL;
                    },
                    false);

                // Each collected parameter takes the value of its first collected property as its
                // Description. DescriptionDefined is true exactly when that value is non-null.
                foreach (KeyValuePair<ParameterProperties, ExtendedPropertiesPL> extendedPropertiesKeyValuePair in dicColumnPropertiesExtPropertiesPL)
                {
                    extendedPropertiesKeyValuePair.Key.Description = extendedPropertiesKeyValuePair.Value.Properties[0].Value;
                    extendedPropertiesKeyValuePair.Key.DescriptionDefined = !(extendedPropertiesKeyValuePair.Key.Description == null);
                }
            }
        }

        /// <summary>
        /// Hidden from IntelliSense and marked DoNotUse. It follows the same two-pass steps as the
        /// overload above, but Initialize receives the connection, database, schema and level-1
        /// object name in place of a Trl list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DoNotUse("Use LoadExtendedProperties( EnumActionType, ParametersCollection, ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler, ExtendedPropertiesListTrl, bool? ) instead")]
        public static void LoadExtendedProperties(
            EnumActionType actionType,
            ParametersCollection parametersCollection,
            ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoParametersHandler,
            IConnection iconnection,
            String sDatabaseName,
            String sSchemaName,
            String sObjectLevel1Name,
            Boolean bProcessMSDescriptionSeparately)
        {
            foreach (ParameterProperties parameterProperties in parametersCollection)
            {
                parameterProperties.ExtendedProperties = new ExtendedPropertiesPL();
            }

            ExtendedPropertiesPL.Initialize<ParameterProperties>(
                actionType,
                iconnection,
                sDatabaseName,
                sSchemaName,
                sObjectLevel1Name,
                getObjectInfoParametersHandler,
                parametersCollection.Cast<ParameterProperties>(),
                parameterPropertiesPar => DoeUtils.ConvertToParameterNameString(parameterPropertiesPar.Name),
                parameterPropertiesPar => parameterPropertiesPar.ExtendedProperties,
                bProcessMSDescriptionSeparately ? true : (bool?)null);
            if (bProcessMSDescriptionSeparately)
            {
                // -- separately process stuff --
                Dictionary<ParameterProperties, ExtendedPropertiesPL> dicColumnPropertiesExtPropertiesPL = new Dictionary<ParameterProperties, ExtendedPropertiesPL>(parametersCollection.Count);

                ExtendedPropertiesPL.Initialize<ParameterProperties>(
                    actionType,
                    iconnection,
                    sDatabaseName,
                    sSchemaName,
                    sObjectLevel1Name,
                    getObjectInfoParametersHandler,
                    parametersCollection.Cast<ParameterProperties>(),
                    parameterPropertiesPar => DoeUtils.ConvertToParameterNameString(parameterPropertiesPar.Name),
                    delegate(ParameterProperties parameterPropertiesPar)
                    {
                        ExtendedPropertiesPL extendedPropertiesPL = null;
                        if (dicColumnPropertiesExtPropertiesPL.ContainsKey(parameterPropertiesPar))
                        {
                            extendedPropertiesPL = dicColumnPropertiesExtPropertiesPL[parameterPropertiesPar];
                        }
                        else
                        {
                            extendedPropertiesPL = new ExtendedPropertiesPL();
                            dicColumnPropertiesExtPropertiesPL.Add(
                                parameterPropertiesPar,
                                extendedPropertiesPL);
                        }
                        return extendedPropertiesPL;
                    },
                    false);

                foreach (KeyValuePair<ParameterProperties, ExtendedPropertiesPL> extendedPropertiesKeyValuePair in dicColumnPropertiesExtPropertiesPL)
                {
                    extendedPropertiesKeyValuePair.Key.Description = extendedPropertiesKeyValuePair.Value.Properties[0].Value;
                    extendedPropertiesKeyValuePair.Key.DescriptionDefined = !(extendedPropertiesKeyValuePair.Key.Description == null);
                }
            }
        }

        #endregion - Static Members -

        #region - IPropertiesComparable Members -

        /// <summary>
        /// Names of properties to skip when this collection is compared. It is excluded from
        /// comparison itself and hidden from designers.
        /// </summary>
        [CompareIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<String> CompareIgnorePropertiesNames
        {
            get
            {
                // On first access the instance stores a reference to the shared static list, so
                // every collection returns the same list object.
                if (this._ilstCompareIgnorePropertiesNames == null)
                {
                    this._ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_ParametersCollection;
                }

                return this._ilstCompareIgnorePropertiesNames;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private static IList<String> CompareIgnorePropertiesNames_ParametersCollection
        {
            get
            {
                if (s_ilstCompareIgnorePropertiesNames_ParametersCollection == null)
                {
                    s_ilstCompareIgnorePropertiesNames_ParametersCollection = AttributesUtils.GetIgnoredPropertyNames(typeof (ParametersCollection));
                }

                return s_ilstCompareIgnorePropertiesNames_ParametersCollection;
            }
        }

        #endregion - IPropertiesComparable Members -

        #region - IToadObjectTyped Members -

        public ToadObjectType ObjectType
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this._toadObjectType; }
            [System.Diagnostics.DebuggerStepThrough]
            set { this._toadObjectType = value; }
        }

        #endregion - IToadObjectTyped Members -

        #region - Connection Members -

        /// <summary>
        /// Marked CompareIgnore, so two collections on different connections can still compare as
        /// equal. It is set by the public constructor.
        /// </summary>
        [CompareIgnore]
        public IConnection Connection
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this._iconnection; }
            [System.Diagnostics.DebuggerStepThrough]
            set { this._iconnection = value; }
        }

        #endregion - Connection Members -

        #region - Private Members -

        /// <summary>
        /// Per-instance cache filled from the static list on first read of
        /// CompareIgnorePropertiesNames.
        /// </summary>
        IList<String> _ilstCompareIgnorePropertiesNames;
        static IList<String> s_ilstCompareIgnorePropertiesNames_ParametersCollection;

        private ToadObjectType _toadObjectType;

        private IConnection _iconnection;
        /// <summary>
        /// These two are stored by the public constructor. Within this class they are never read;
        /// the static helpers take the same values as arguments.
        /// </summary>
        private GetDatabaseNameDelegate _getDatabaseNameMethod;
        private EnumStandardTypeListType _enumStandardTypeListType;

        #endregion - Private Members -
    }
}
