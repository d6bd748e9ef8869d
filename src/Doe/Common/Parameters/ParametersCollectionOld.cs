/*
 * Keeps an ordered list of ParameterPropertiesOld objects and prepares each item as it is added.
 * The collection's object type is copied into every item. An unnamed item gets a generated unique
 * name and full initialization, while a named item gets the collection's connection, platform info
 * and current database name. Items on non-Azure platforms also get an empty extended-properties
 * holder. Static helpers turn the list into a parameter script fragment and fill each parameter's
 * extended properties and description from metadata. The connection and the database-name delegate
 * come from the public constructor and must be in place before items are inserted, because
 * OnInsert reads both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
	/// <summary>
	/// ParametersCollectionConverter is the converter that TypeDescriptor-based tools such as
	/// property grids use for this type.
	/// </summary>
	[TypeConverter(typeof(ParametersCollectionConverter))]
    public sealed class ParametersCollectionOld : CollectionBase, IPropertiesComparable, IToadObjectTyped
    {
        #region Ctors

		/// <summary>
		/// Leaves the object type, connection and delegate unset; only code inside this class can
		/// call it.
		/// </summary>
		private ParametersCollectionOld() {}

        /// <summary>
        /// The delegate is stored and called on each insert of a named parameter, so an item gets
        /// the database name current when it is added, not the one current at construction.
        /// </summary>
        public ParametersCollectionOld( ToadObjectType toadObjectType, IConnection Connection, EnumStandardTypeListType enumStandardTypeListType, GetDatabaseNameDelegate getDatabaseNameMethod )
        {
            ObjectType = toadObjectType;
            this.Connection = Connection;
            _enumStandardTypeListType = enumStandardTypeListType;
            _getDatabaseNameMethod = getDatabaseNameMethod;
        }

        #endregion

        #region CollectionBase Implementation

        /// <summary>
        /// The setter goes through CollectionBase's OnValidate and OnSet, not OnInsert. An item
        /// placed by index therefore keeps its own object type, connection and database name.
        /// </summary>
        public ParameterPropertiesOld this[ int index ]
        {
            get { return (ParameterPropertiesOld) List[ index ]; }
            set { List[ index ] = value;}
        }

        public int Add( ParameterPropertiesOld value )
        {
            return List.Add( value );
        }

        public int IndexOf( ParameterPropertiesOld value )
        {
            return List.IndexOf( value );
        }

        public void Insert( int index, ParameterPropertiesOld value )
        {
            List.Insert( index, value );
        }

        public void Remove( ParameterPropertiesOld value )
        {
            List.Remove( value );
        }

        public bool Contains( ParameterPropertiesOld value )
        {
            return List.Contains( value );
        }

        /// <summary>
        /// CollectionBase calls this after OnValidate and before the item is stored. That is why
        /// the cast result is used without a null check, and why the name search below does not see
        /// the new item itself.
        /// </summary>
        protected override void OnInsert( int index, object value )
        {
            ParameterPropertiesOld oParameterProperties = value as ParameterPropertiesOld;

            oParameterProperties.ObjectType = ObjectType;

            // An unnamed item takes the first name produced by the localized pattern, counting
            // from 1, that no existing item uses when compared ignoring case. For example, if the
            // names for 1 and 2 are already taken in any letter case, the name for 3 is used.
            if( oParameterProperties.Name == null )
            {
                int i = 1;
                string sName;
                bool bOk;
                do
                {
                    sName = string.Format( Global.GetString( typeof( ParametersCollectionOld ), "parameter{0}" ), i++ );
                    bOk = true;
                    foreach( ParameterPropertiesOld oParameterPropertiesTest in List )
                    {
                        if( string.Compare( oParameterPropertiesTest.Name, sName, true ) == 0 )
                        {
                            bOk = false;
                            break;
                        }
                    }
                } while( !bOk );
                oParameterProperties.Name = sName;

                // Only generated-name items go through the shared initializer. It also receives
                // the standard type list kind stored by the constructor.
                ParametersCollection.InitializeParameterProperties( oParameterProperties, _iconnection, _getDatabaseNameMethod, _enumStandardTypeListType );
            }
            else
            {
                // Items that arrive already named keep their other settings. They only get the
                // connection, platform info built from that connection, and the name returned by
                // the delegate.
                oParameterProperties.Connection = Connection;
                oParameterProperties.SSPlatforms = new SSSqlPlatforms(oParameterProperties.Connection);
                oParameterProperties.DatabaseName = _getDatabaseNameMethod();
            }

            // Runs after both branches. On Azure the item's ExtendedProperties is left as it was;
            // otherwise it is replaced with an empty holder.
            if (!oParameterProperties.SSPlatforms.IsAzure)
            {
                oParameterProperties.ExtendedProperties = new ExtendedPropertiesPL();
            }
        }

        /// <summary>
        /// Removing or replacing items does no extra work, unlike insertion.
        /// </summary>
        protected override void OnRemove( int index, object value )
        {
        }

        protected override void OnSet( int index, object oldValue, object newValue )
        {
        }

        /// <summary>
        /// Compares the exact runtime type, so instances of derived types are rejected as well as
        /// unrelated objects.
        /// </summary>
        protected override void OnValidate( object value )
        {
            if( value.GetType() != typeof( ParameterPropertiesOld ) )
            {
                throw new ArgumentException( string.Format( "value must be of type {0}.", typeof( ParameterPropertiesOld ).FullName ), "value" );
            }
        }

        #endregion

        #region Properties

        #region ScriptUtils

        /// <summary>
        /// Builds one fragment per parameter in collection order and lets
        /// ScriptMachine.GetScriptList join them using the recreate-source scripting options. Each
        /// fragment is '@' plus the name, then the type text, then in this order an optional
        /// default assignment, VARYING, OUTPUT and READONLY, each preceded by the blank delimiter.
        /// </summary>
        public static string ConvertToString( ParametersCollectionOld parameters )
        {
            Action<object, StringBuilder> oGetScriptHandler = (oUDFParameterPar, sbPar) =>
            {
                ParameterPropertiesOld oUDFParameter = (ParameterPropertiesOld)oUDFParameterPar;

                sbPar.Append( '@' ).Append( oUDFParameter.Name ).Append( ConstStrings.SqlDelimiter_Blank );
                sbPar.Append( oUDFParameter.DataType.DataTypeStrForScript );

                // A default is written only for a non-varying parameter with non-empty default
                // text. A varying parameter gets VARYING instead, so the two never appear
                // together.
                if( !oUDFParameter.IsVarying && !string.IsNullOrEmpty( oUDFParameter.DefaultValueForScript ) )
                {
                    sbPar.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlDelimiter_Assignment ).Append( ConstStrings.SqlDelimiter_Blank );
                    sbPar.Append( oUDFParameter.DefaultValueForScript );
                }
                if( oUDFParameter.IsVarying )
                {
                    sbPar.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlKeyWord_VARYING );
                }
                if( oUDFParameter.IsOutput )
                {
                    sbPar.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlKeyWord_OUTPUT );
                }
                // READONLY depends only on the data type being a table type, independently of the
                // other flags.
                if( oUDFParameter.DataType.IsTableUdt )
                {
                    sbPar.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlKeyWord_READONLY );
                }
            };

            ScriptMachine.ScriptMachine.ScriptingOptions oScriptingOptions = ScriptUtils.ConvertToScriptingOptions( ScriptOptions.ScriptOptionsForRecreateSource );

            StringBuilder sbScript = new StringBuilder( ScriptUtils.DefaultObjectScriptLength );

            ScriptMachine.ScriptMachine.GetScriptList( parameters.Cast<object>(), oGetScriptHandler, sbScript, oScriptingOptions );

            return sbScript.ToString();
        }

        #endregion

        #region ExtendedProperties

        /// <summary>
        /// Fills extended properties for every parameter from the TRL list. First each parameter
        /// gets a fresh holder, so nothing from an earlier load survives. Initialize then matches
        /// metadata to parameters by the name from ConvertToParameterNameString and writes into
        /// each parameter's holder. When descriptions are processed separately, a second Initialize
        /// pass with the final flag false collects into separate holders, and the first property
        /// value in each becomes that parameter's Description.
        /// </summary>
        public static void LoadExtendedProperties( EnumActionType actionType, ParametersCollectionOld parametersCollection, ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoParametersHandler, ExtendedPropertiesListTrl extendedPropertiesListTrl, bool bProcessMSDescriptionSeparately )
        {
            foreach( ParameterPropertiesOld oParameter in parametersCollection )
            {
                oParameter.ExtendedProperties = new ExtendedPropertiesPL();
            }

            // The last argument is true when descriptions are handled separately and null
            // otherwise; the second pass below passes false.
            ExtendedPropertiesPL.Initialize<ParameterPropertiesOld>( actionType, extendedPropertiesListTrl, getObjectInfoParametersHandler, parametersCollection.Cast<ParameterPropertiesOld>(), parameterPropertiesPar => parameterPropertiesPar.Name.ConvertToParameterNameString(), parameterPropertiesPar => parameterPropertiesPar.ExtendedProperties, bProcessMSDescriptionSeparately ? true : (bool?)null );

            if( bProcessMSDescriptionSeparately )
            {
                // A holder is created the first time Initialize asks for a parameter and reused on
                // any later request, so only parameters that Initialize actually visits end up in
                // the dictionary.
                var dicColumnPropertiesExtPropertiesPL = new Dictionary<ParameterPropertiesOld, ExtendedPropertiesPL>( parametersCollection.Count );

                ExtendedPropertiesPL.Initialize<ParameterPropertiesOld>(actionType, extendedPropertiesListTrl, getObjectInfoParametersHandler, parametersCollection.Cast<ParameterPropertiesOld>(), parameterPropertiesPar => parameterPropertiesPar.Name.ConvertToParameterNameString(), parameterPropertiesPar =>
                                                                                   {
                                                                                       ExtendedPropertiesPL oExtendedPropertiesPL = null;
                                                                                       if( dicColumnPropertiesExtPropertiesPL.ContainsKey( parameterPropertiesPar ) )
                                                                                       {
                                                                                           oExtendedPropertiesPL = dicColumnPropertiesExtPropertiesPL[parameterPropertiesPar];
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           oExtendedPropertiesPL = new ExtendedPropertiesPL();
                                                                                           dicColumnPropertiesExtPropertiesPL.Add( parameterPropertiesPar, oExtendedPropertiesPL );
                                                                                       }
                                                                                       return oExtendedPropertiesPL;
                                                                                   }, false );

                foreach( KeyValuePair<ParameterPropertiesOld, ExtendedPropertiesPL> oParameterExtendedProperties in dicColumnPropertiesExtPropertiesPL )
                {
                    // Description takes the first collected property value, and DescriptionDefined
                    // records whether that value was non-null. Parameters absent from the
                    // dictionary keep their earlier Description.
                    oParameterExtendedProperties.Key.Description = oParameterExtendedProperties.Value.Properties[ 0 ].Value;
                    oParameterExtendedProperties.Key.DescriptionDefined = oParameterExtendedProperties.Key.Description != null;
                }
            }
        }

        /// <summary>
        /// Same two-pass logic as the overload above, but Initialize reads metadata through the
        /// connection using the database, schema and first-level object names instead of a TRL
        /// list. The attributes hide this overload from IntelliSense and mark it as not for use.
        /// </summary>
        [DoNotUse( "Use LoadExtendedProperties( EnumActionType, ParametersCollectionOld, ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler, ExtendedPropertiesListTrl, bool? ) instead" )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public static void LoadExtendedProperties( EnumActionType actionType, ParametersCollectionOld parametersCollection, ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoParametersHandler, IConnection iconnection, string sDatabaseName, string sSchemaName, string sObjectLevel1Name, bool bProcessMSDescriptionSeparately )
        {
            foreach( ParameterPropertiesOld oParameter in parametersCollection )
            {
                oParameter.ExtendedProperties = new ExtendedPropertiesPL();
            }

            ExtendedPropertiesPL.Initialize<ParameterPropertiesOld>( actionType, iconnection, sDatabaseName, sSchemaName, sObjectLevel1Name, getObjectInfoParametersHandler, parametersCollection.Cast<ParameterPropertiesOld>(), parameterPropertiesPar => parameterPropertiesPar.Name.ConvertToParameterNameString(), parameterPropertiesPar => parameterPropertiesPar.ExtendedProperties, bProcessMSDescriptionSeparately ? true : (bool?)null );

            if( bProcessMSDescriptionSeparately )
            {
                var dicColumnPropertiesExtPropertiesPL = new Dictionary<ParameterPropertiesOld, ExtendedPropertiesPL>( parametersCollection.Count );

                ExtendedPropertiesPL.Initialize<ParameterPropertiesOld>(actionType, iconnection, sDatabaseName, sSchemaName, sObjectLevel1Name, getObjectInfoParametersHandler, parametersCollection.Cast<ParameterPropertiesOld>(), parameterPropertiesPar => parameterPropertiesPar.Name.ConvertToParameterNameString(), parameterPropertiesPar =>
                {
                    ExtendedPropertiesPL oExtendedPropertiesPL = null;
                    if( dicColumnPropertiesExtPropertiesPL.ContainsKey( parameterPropertiesPar ) )
                    {
                        oExtendedPropertiesPL = dicColumnPropertiesExtPropertiesPL[parameterPropertiesPar];
                    }
                    else
                    {
                        oExtendedPropertiesPL = new ExtendedPropertiesPL();
                        dicColumnPropertiesExtPropertiesPL.Add( parameterPropertiesPar, oExtendedPropertiesPL );
                    }
                    return oExtendedPropertiesPL;
                }, false );

                foreach( KeyValuePair<ParameterPropertiesOld, ExtendedPropertiesPL> oParameterExtendedProperties in dicColumnPropertiesExtPropertiesPL )
                {
                    oParameterExtendedProperties.Key.Description = oParameterExtendedProperties.Value.Properties[ 0 ].Value;
                    oParameterExtendedProperties.Key.DescriptionDefined = oParameterExtendedProperties.Key.Description != null;
                }
            }
        }

        #endregion

        #region IConnectable

        /// <summary>
        /// Marked CompareIgnore so property comparisons skip it. OnInsert reads the same backing
        /// field when preparing items.
        /// </summary>
        [CompareIgnore]
        public IConnection Connection
        {
            [DebuggerStepThrough]
            get { return _iconnection; }
            [DebuggerStepThrough]
            set { _iconnection = value; }
        }

        #endregion

        #region IPropertiesComparable

        /// <summary>
        /// Cached per instance on first read. Every instance ends up holding the same static list,
        /// which is computed by reflection over this type.
        /// </summary>
        [CompareIgnore]
        [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public IList<string> CompareIgnorePropertiesNames
        {
            get
            {
                if( _ilstCompareIgnorePropertiesNames == null )
                {
                    _ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_ParametersCollection;
                }
                return _ilstCompareIgnorePropertiesNames;
            }
        }


        /// <summary>
        /// Computed on first use from the attributes on ParametersCollectionOld via
        /// GetIgnoredPropertyNames, then reused.
        /// </summary>
        [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        private static IList<string> CompareIgnorePropertiesNames_ParametersCollection
        {
            get
            {
                if( s_ilstCompareIgnorePropertiesNames_ParametersCollection == null )
                {
                    s_ilstCompareIgnorePropertiesNames_ParametersCollection = typeof(ParametersCollectionOld).GetIgnoredPropertyNames();
                }
                return s_ilstCompareIgnorePropertiesNames_ParametersCollection;
            }
            
        }

        #endregion

        #region IToadObjectTyped

        /// <summary>
        /// Copied into an item only at insertion, so changing it later does not update items
        /// already in the list.
        /// </summary>
        public ToadObjectType ObjectType
        {
            [DebuggerStepThrough]
            get { return _toadObjectType; }
            [DebuggerStepThrough]
            set { _toadObjectType = value; }
        }

        #endregion

        #endregion

        #region Fields

        private static IList<string> s_ilstCompareIgnorePropertiesNames_ParametersCollection;

        private IList<string> _ilstCompareIgnorePropertiesNames;
        private ToadObjectType _toadObjectType;

        private IConnection _iconnection;

        /// <summary>
        /// Supplies the database name written into named items at insertion.
        /// </summary>
        private readonly GetDatabaseNameDelegate _getDatabaseNameMethod;
        /// <summary>
        /// Passed only to the initializer for generated-name items.
        /// </summary>
        private readonly EnumStandardTypeListType _enumStandardTypeListType;

        #endregion
    }
}
