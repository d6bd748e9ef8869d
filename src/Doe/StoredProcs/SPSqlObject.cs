namespace Quest.Toad.SqlServer.Doe.StoredProcs
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Text;
	using Quest.Toad.Db;
	using Quest.Toad.SqlServer.Common;
	using Quest.Toad.SqlServer.Common.Scripting;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Common;
	using Quest.Toad.SqlServer.Doe.Common.DataTypes;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
	using Quest.Toad.SqlServer.Doe.Common.Parameters;
	using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
	using Quest.Toad.SqlServer.Doe.Utils;
	using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
	using Quest.Toad.SqlServer.Trl.ExtendedProperties;
	using Quest.Toad.SqlServer.Trl.StoredProcs;
	using Quest.Toad.Trl;
	using DbCommonRes = Quest.Toad.SqlServer.Common.Strings;

	/// <summary>
	/// A class representing a stored procedures.
	/// </summary>
	[CLSCompliant( false )]
	public sealed class SPSqlObject : BaseSqlObjectScripts<SPProperties>,
		IToadObjectTyped
	{
		#region Class Constants

		/// <summary>
		/// The initial length of a Stored Procedure script which will get built.
		/// </summary>
		public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

		#endregion

		#region Fields

		private IConnection _iconnection;

		#endregion

		#region [Con / De]structors

		/// <summary>
		/// Creates a new instance of a <c>SPSqlObject</c> object.
		/// </summary>
		/// <param name="sLocation">The string representing a provider dependent location of a object.
		/// </param>
		/// <param name="actionType">Op type to perform on object.</param>
		public SPSqlObject( string sLocation, EnumActionType actionType ) :
			this( sLocation, actionType, null, false )
		{
		}

		/// <summary>
		/// Creates a new instance of a <c>SPSqlObject</c> object.
		/// </summary>
		/// <param name="sLocation">The string representing a provider dependent location of a object.
		/// </param>
		/// <param name="actionType">Op type to perform on object.</param>
		/// <param name="iconnection">An <c>IConnection</c> link to a server to get data from.</param>
		/// <param name="bBackground">Whether to perform the load asynchronously.</param>
		public SPSqlObject( string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground ) :
			base( typeof( StoredProcLoadActivity ), sLocation, actionType, iconnection, bBackground )
		{
		}

		/// <summary>
		/// Only the reference is dropped here. The connection is not disposed by this object.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				_iconnection = null;
			}
			base.Dispose( disposing );
		}

		#endregion

		#region [Interface: IToadObjectTyped]

		/// <summary>
		/// Gets the Toad Global object type (defined in Quest.Toad.Db)
		/// </summary>
		public ToadObjectType ObjectType
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return ToadObjectType.Procedure; }
		}

		#endregion

		#region [Enums]
		/// <summary>
		/// Stored procedures trl types
		/// * All the trl objects names must start with
		/// EnumTRLs.StoredProcProperties or EnumTRLs.StoredProcParameters
		/// </summary>
		[Flags]
		public enum EnumTrls
		{
			/// <summary>
			/// None to get loaded.
			/// </summary>
			None = 0,

			/// <summary>
			/// A Stored procedure properties trl.
			/// </summary>
			StoredProcProperties = 0x1 << 0,

			/// <summary>
			/// A Stored procedure parameters trl.
			/// </summary>
			StoredProcParameters = 0x1 << 1,

			/// <summary>
			/// Extended property list (Created by Snapshot)
			/// </summary>
			ExtendedPropertiesList_Parameters = 0x1 << 2,

			/// <summary>
			/// UserLine
			/// </summary>
			UserListTrl = 0x1 << 3
		}
		#endregion

		#region [BaseSqlObject implementation]

		/// <summary>
		/// Returns the trls to load.
		/// By default returns <c>Enum</c> - ( <c>enumStates</c> == EnumStates.Silent ) ?
		/// <c>EnumTrls.None</c> : <c>EnumTrls.StoredProcProperties| EnumTrls.StoredProcParameters.</c>
		/// </summary>
		/// <param name="enumStates">Any states will be loaded on this base.</param>
		/// <param name="iconnection">The provider dependent connection object</param>
		protected override Enum DefineTrlsToLoad( EnumStates enumStates, IConnection iconnection )
		{
			// Silent mode loads nothing. Otherwise properties, parameters and parameter extended
			// properties are all requested, and UserListTrl is never included.
			EnumTrls enumTrls = EnumTrls.None;

			// no reason to load any part by default in silent mode
			if ( EnumStates.Silent != enumStates )
			{
				enumTrls = EnumTrls.StoredProcProperties |            // load body
					EnumTrls.StoredProcParameters |           // load parameters
					EnumTrls.ExtendedPropertiesList_Parameters;         // load extended prop list for parameters
			}

			return enumTrls;
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Starts loading the provider meta data associated with this object.
		/// </summary>
		/// <param name="enumTrlsMaskToLoad"></param>
		/// <param name="iconnection"></param>
		/// <param name="bBackground"></param>
		public override void StartLoadTrls( Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground )
		{
			// Marshals the call onto the dispatcher thread synchronously, so property
			// initialization and the base load always run on the owner thread.
			if ( !CheckAccess() )
			{
				Dispatcher.Invoke( new Action<Enum, IConnection, bool>( StartLoadTrls ), enumTrlsMaskToLoad, iconnection, bBackground );
				return;
			}

			// Properties are created here only when no load has set them yet. Otherwise a second
			// call would discard the loaded state.
			if ( null == PropertiesTarget )
			{
				// no iconnection == incorrect location. We need at least object name and schema.
				InitializeProperties( iconnection );
			}

			base.StartLoadTrls( enumTrlsMaskToLoad, iconnection, bBackground );
		}

		/// <summary>
		/// Loads the trls associated with this object into memory.
		/// </summary>
		/// <param name="iconnection">The provider dependent connection object</param>
		/// <param name="enumStatesToLoad"></param>
		/// <param name="bBackground"></param>
		/// <returns></returns>
		protected override Enum Initialize( IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground )
		{
			Enum trlsMask = EnumTrls.None;

			// 1 - initialize data container;
			if ( null != iconnection &&
				ActionType == EnumActionType.Create )
			{
				OnInitializationEnd();
			}
			else
			{
				trlsMask = base.Initialize( iconnection, enumStatesToLoad, bBackground );
			}

			// Properties are reset whenever there is a connection, or for Create even without one.
			// Without a connection, for any other action, the existing properties are kept.
			if ( null != iconnection || EnumActionType.Create == ActionType )
			{
				InitializeProperties( iconnection );
			}

			return trlsMask;
		}

		protected override void OnInitializationEnd()
		{
		}

		protected override Enum FilterTrlsMaskForProvider( Enum enumTrlsMaskToLoad, IConnection iconnection )
		{
			// BitVector32 indexing with a flag value works as a mask test. This only holds because
			// every EnumTrls member is a single bit that fits in 32 bits.
			var bv32EnumTrlsMaskToLoad = new BitVector32( (int)(EnumTrls)enumTrlsMaskToLoad );

			// The EnumTrls.ExtendedPropertiesList_Parameters (accessing msdb.... views) is not supported under SQL Azure
			if ( iconnection.IsAzure() && bv32EnumTrlsMaskToLoad[(int)EnumTrls.ExtendedPropertiesList_Parameters] )
			{
				bv32EnumTrlsMaskToLoad[(int)EnumTrls.ExtendedPropertiesList_Parameters] = false;
				enumTrlsMaskToLoad = (EnumTrls)bv32EnumTrlsMaskToLoad.Data;
			}

			return enumTrlsMaskToLoad;
		}

		private void InitializeProperties( IConnection iconnection )
		{
			_iconnection = iconnection;
			PropertiesTarget = SPProperties.Default;
			PropertiesTarget.SSPlatforms = new SSSqlPlatforms( iconnection );

			// just get the main IDENTIFIER (usually the first object)
			var itrl =
				new TrlParser( BaseLocation );

			// The database name comes from Extra[1] only when Extra has at least two entries, and
			// is null otherwise. The parameters collection below reads it lazily through the
			// closure.
			var dbObjectIDStruct = new DBObjectIDStruct( itrl.DatabaseObject,
				(itrl.Extra != null && itrl.Extra.Length >= 2)
					? itrl.Extra[1]
					: null,
				itrl.Schema,
				ToadObjectType.Procedure );

			// Format object id.
			PropertiesTarget.ObjectId = dbObjectIDStruct;

			{
				var enumStandardTypeListType = EnumStandardTypeListType.Procedure |
					EnumStandardTypeListType.Parameter;
				PropertiesTarget.Parameters = new ParametersCollection( ToadObjectType.Procedure,
					iconnection, enumStandardTypeListType, () => dbObjectIDStruct.DatabaseName );
			}

			// FormateeNotified is cleared because the parameters were just replaced by an empty
			// collection, so any earlier notification no longer applies.
			var bfs = new BitVector32( (int)States );
			bfs[(int)EnumStates.FormateeNotified] = false; // because initial parameters were created just by substitution
			States = (EnumStates)bfs.Data;
		}
		#endregion

		#region ## VIRTUAL METHODS:: BaseSqlObject ##

		#region Trl LOAD-UNLOAD GENERIC METHODS

		/// <summary>
		/// Public Enumerator for this Sql Object - it converts the private EnumStoredProcTrls to Enum (required by the interface) and instantiates the right TRL (based on the enum type)
		/// </summary>
		/// <param name="enumTrls"></param>
		/// <param name="iconnection"></param>
		/// <returns></returns>
		protected override BaseSqlTrl GetTrl( Enum enumTrls, IConnection iconnection )
		{
			BaseSqlTrl baseSqlTrl = null;

			// A disposed object yields no trl, so the caller receives null.
			if ( this.IsDisposed )
				return baseSqlTrl;

			switch ( (EnumTrls)enumTrls )
			{
				case EnumTrls.StoredProcProperties:
					baseSqlTrl = new StoredProcPropertiesTrl( string.Concat( BaseLocation, "/", "PROPERTIES" ), iconnection );
					break;
				case EnumTrls.StoredProcParameters:
					baseSqlTrl = new StoredProcParametersTrl( string.Concat( BaseLocation, "/", "PARAMS" ), iconnection );
					break;
				case EnumTrls.ExtendedPropertiesList_Parameters:
					var tp = new TrlParser( BaseLocation );
					// We are in Params mode to get the values for the procedure
					var extPropsObjectInfo = ExtendedPropsObjectInfo.GetProcedureParameterInfo( iconnection.Version, tp.Schema, tp.Extra[1] /*db procedure*/, tp.DatabaseObject /*parameter*/, null );
					baseSqlTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl( iconnection, extPropsObjectInfo );
					break;
				default:
					break;
			}

			return baseSqlTrl;
		}

		/// <summary>
		/// Public Methods (VIRTUAL):
		///		BaseSQLObject ( ASYNCHRONOUS PART ) 
		///		ASYNCH LOAD: the behaviour is transparent BaseSQLObject manages the trl and returns the trl into the
		///		( STORE TRL EVENT ) -> that event is generated above because it is the only one who
		///		knows what is the right TYPE of EnumTRLs vs TRL
		///		when each specific trl call back, it informs the base class throw event that itself is ready
		///		( CALL BACK METHODS ) -> here there is one method for each singular TRL that informs the right
		///		state to the base class
		///		THIS IS THE FIRST CALL BACK METHOD <- first call back to bring a trl into the right BaseSqlObject
		///		and then send it related INITIALIZER and CALL BACK METHOD
		/// </summary>
		protected override void LoadTrl( Enum enumTrls, BaseSqlTrl baseSqlTrl )
		{
			if ( this.IsDisposed )
				return;

			switch ( (EnumTrls)enumTrls )
			{
				case EnumTrls.StoredProcProperties:
					OnPropertiesLoaded( (StoredProcPropertiesTrl)baseSqlTrl );
					break;
				case EnumTrls.StoredProcParameters:
					OnParametersLoaded( (StoredProcParametersTrl)baseSqlTrl );
					break;
				case EnumTrls.ExtendedPropertiesList_Parameters:
					OnExtPropLst_ParametersLoaded( (ExtendedPropertiesListTrl)baseSqlTrl );
					break;
				// The combined flag is not a single trl, so it is ignored. The base is expected to
				// deliver the trls one flag at a time.
				case EnumTrls.StoredProcProperties | EnumTrls.StoredProcParameters:
					// nothing to do
					break;
				default:
					break;
			}
		}
		#endregion

		/// <summary>
		/// Processes properties' trl.
		/// </summary>
		/// <param name="storedProcPropertiesTrl">Trl object instance.</param>
		private void OnPropertiesLoaded( StoredProcPropertiesTrl storedProcPropertiesTrl )
		{
			var specProperties = PropertiesTarget;

			specProperties.CLRObject = storedProcPropertiesTrl.IsCLR;
			string executePrincipalName = storedProcPropertiesTrl.ExecutionContextPrincipal;
			specProperties.ExecuteContext = DatabaseObjectsLoader.GetExecuteContext( storedProcPropertiesTrl.ExecutionContext, ref executePrincipalName );
			specProperties.ExecutePrincipalName = executePrincipalName;

			// A CLR procedure has no T-SQL definition, so the encryption, replication, recompile,
			// script and SET options are left at their defaults.
			if ( specProperties.CLRObject )
			{
				specProperties.AssemblyReferenceID =
					new DBObjectIDStruct( storedProcPropertiesTrl.MethodName,
						storedProcPropertiesTrl.ClassName,
						storedProcPropertiesTrl.AssemblyName );
			}
			else
			{
				// Only native procedures
				specProperties.IsEncrypted = storedProcPropertiesTrl.IsEncrypted;
				specProperties.ForReplication = storedProcPropertiesTrl.ForReplication;
				specProperties.RecompileEnabled = storedProcPropertiesTrl.Recompile;

				// Load QP5 Parser.
				specProperties.ScriptDocument = new QP5ParserDocument { Script = storedProcPropertiesTrl.Definition };

				// A null status from the server is read as OFF.
				specProperties.AnsiNulls =
					storedProcPropertiesTrl.AnsiNullsStatus.HasValue &&
					storedProcPropertiesTrl.AnsiNullsStatus.Value;
				specProperties.QuotedIdentifier =
					storedProcPropertiesTrl.QuotedIdentifierStatus.HasValue &&
					storedProcPropertiesTrl.QuotedIdentifierStatus.Value;
			}
		}

		/// <summary>
		/// Initializes parameters object.
		/// </summary>
		/// <param name="storedProcParametersTrl"></param>
		private void OnParametersLoaded( StoredProcParametersTrl storedProcParametersTrl )
		{
			PropertiesTarget.Parameters = LoadParameters( storedProcParametersTrl,
				PropertiesTarget.CLRObject,
				PropertiesTarget.ScriptDocument,
				() => PropertiesTarget.ObjectId.DatabaseName );
		}

		private void OnExtPropLst_ParametersLoaded( ExtendedPropertiesListTrl extendedPropertiesListTrl )
		{
			ParametersCollection.LoadExtendedProperties( ActionType, PropertiesTarget.Parameters,
				ExtendedPropsObjectInfo.GetProcedureParameterInfo, extendedPropertiesListTrl, true );
		}

		public static ParametersCollection LoadParameters(
			StoredProcParametersTrl trlStoredProcParametersTrl,
			bool bIsCLR,
			QP5ParserDocument qp5ParserDocument,
			GetDatabaseNameDelegate getDatabaseNameMethod )
		{
			// CLR procedures draw their allowed parameter types from the function list rather than
			// the procedure list.
			var enumStandardTypeListType = bIsCLR
				? EnumStandardTypeListType.Function | EnumStandardTypeListType.Parameter
				: EnumStandardTypeListType.Procedure | EnumStandardTypeListType.Parameter;

			var parametersCollection = new ParametersCollection( ToadObjectType.Procedure,
				trlStoredProcParametersTrl.Connection, enumStandardTypeListType, getDatabaseNameMethod );
			TrlCollection colTrl = trlStoredProcParametersTrl.GetTrls();
			foreach ( var paramProp in
				colTrl.Cast<ITrl>().Select( itrl => LoadParameter( (StoredProcParamChildTrl)itrl,
					enumStandardTypeListType, bIsCLR, qp5ParserDocument,
					getDatabaseNameMethod ) ) )
			{
				parametersCollection.Add( paramProp );
			}

			return parametersCollection;
		}

		private static ParameterProperties LoadParameter( StoredProcParamChildTrl storedProcParamChildTrl,
			EnumStandardTypeListType enumStandardTypeListType, bool bIsCLR,
			QP5ParserDocument qp5ParserDocument, GetDatabaseNameDelegate getDatabaseNameMethod )
		{
			var connection = storedProcParamChildTrl.Connection;
			string paramName = storedProcParamChildTrl.ParamName.TrimStart( '@' );

			// may be it will not work if "Something. There may be different databases and schemata for columns in join for example
			string schema = storedProcParamChildTrl.TypeSchema;
			// The generic type name is used when the specific type name is null or empty.
			string strType = String.IsNullOrEmpty( storedProcParamChildTrl.Type ) ?
				storedProcParamChildTrl.GenericType : storedProcParamChildTrl.Type;
			var standardType = new DataTypeClass2( connection,
				getDatabaseNameMethod, DataTypeClass2.GetAllowedStandardTypes( connection, enumStandardTypeListType ),
				true, strType, schema );
			standardType.SetSizes( storedProcParamChildTrl.Length, storedProcParamChildTrl.Precision, storedProcParamChildTrl.Scale );

			string defaultValueScript = null;
			// CLR defaults come from server metadata. Native defaults can only be parsed from the
			// definition text, so they stay null when the script is empty.
			if ( bIsCLR )
			{
				if ( storedProcParamChildTrl.CLRHasDefaultValue )
				{
					defaultValueScript = DoeUtils.EncloseInScriptStringSmart( storedProcParamChildTrl.CLRDefaultValue, connection,
						storedProcParamChildTrl.Parser.Schema, standardType.DataTypeStandard );
				}
			}
			else if ( !string.IsNullOrEmpty( qp5ParserDocument.Script ) )
			{
				defaultValueScript = QP5Parser.GetParameterDefaultValue( qp5ParserDocument, paramName );
			}

			var parameterProperties = new ParameterProperties( ToadObjectType.Procedure,
				paramName, standardType, defaultValueScript );
			// Bit 2 of the direction value, the value 2 itself rather than the third bit, marks an
			// output parameter. For example, a direction of 3 has it set and a direction of 1 does
			// not.
			var bfDirection = new BitVector32( (int)storedProcParamChildTrl.Direction );
			parameterProperties.IsOutput = bfDirection[2];

			parameterProperties.SSPlatforms = new SSSqlPlatforms( connection );
			parameterProperties.Connection = connection;
			parameterProperties.DatabaseName = storedProcParamChildTrl.Parser.Schema;

			return parameterProperties;
		}

		public static IEnumerable<ParameterProperties> ParseParameters( ITrl itrlListTrl,
			bool bIsCLR, QP5ParserDocument qp5ParserDocument )
		{
			IEnumerable<ParameterProperties> parameterCollection =
				QP5Parser.ConvertFromVariablesToParameters( qp5ParserDocument, itrlListTrl.Connection,
					itrlListTrl.Parser.Schema );

			IEnumerable<System.Drawing.Point> hashPositions;
			// This is an inner join on names compared in upper case. Parameters without an
			// assignment in the script get no default from here, and a duplicate key in either
			// sequence yields more than one pair.
			var parameterPropertiesWithValues =
				parameterCollection
					.Join( QP5Parser.ConvertFromVariableAssignsToParametersDefaultValues(
						qp5ParserDocument, itrlListTrl.Connection, itrlListTrl.Parser.Schema,
						out hashPositions ),
					paramProp => paramProp.Name.ToUpperInvariant(),
					kvpValue => kvpValue.Key.ToUpperInvariant(),
					( paramProp, kvpValue ) =>
						 new { ParamProp = paramProp, DefaultValue = kvpValue.Value } );

			// The default values are paired with hashPositions by index, so the join relies on
			// both sequences being in the same order. Any parameter past the end of hashPositions
			// is dropped and keeps no default value or offset.
			foreach ( var vParam in
					parameterPropertiesWithValues
						.Select( ( vParamPar, nIndexPar ) =>
							new { ParamWValue = vParamPar, Index = nIndexPar } )
					.Join(
						hashPositions
							.Select( ( pointPosPar, nIndexPar ) =>
								new { Position = pointPosPar, Index = nIndexPar } ),
						vParam => vParam.Index,
						vPos => vPos.Index,
						( vParam, vPos ) =>
							new
							{
								ParamProp = vParam.ParamWValue.ParamProp,
								DefaultValue = vParam.ParamWValue.DefaultValue,
								Position = vPos.Position,
							} ) )
			{
				// The same parsed value sets both DefaultValue and DefaultValueForScript, so a
				// parsed parameter starts out unchanged relative to its script.
				vParam.ParamProp.DefaultValueForScript =
					vParam.ParamProp.DefaultValue = vParam.DefaultValue;
				vParam.ParamProp.ParsePhrases.DefaultAssigning =
					new ParseScriptPhrase { Offset = vParam.Position };
			}

			return parameterCollection;
		}

		/// <summary>
		/// Checks whether Body script is defined.
		/// </summary>
		/// <returns></returns>
		public bool IsBodyDefined()
		{
			// bIsBodyDefined starts inverted: it is true when the body is null or empty, and the
			// method returns its negation. An encrypted body equal to the encrypted-text
			// placeholder counts as undefined, so the placeholder is never treated as real
			// procedure text.
			bool bIsBodyDefined = String.IsNullOrEmpty( PropertiesTarget.Body );
			if ( !bIsBodyDefined && PropertiesTarget.IsEncrypted )
			{
				bIsBodyDefined = 0 ==
					DoeUtils.CompareOrdinalStrings( PropertiesTarget.Body,
						DoeUtils.EncryptedTextString, false );
			}

			return !bIsBodyDefined;
		}

		/// <summary>
		/// Force refreshes some own trls (required for some special cases).
		/// </summary>
		/// <param name="iconnection">Connection object.</param>
		public void InvalidateOwnTrls( IConnection iconnection )
		{
			ParametersCollection parParameters = PropertiesTarget.Parameters;
			// Nothing is refreshed when there are no target parameters or the object was never
			// loaded.
			if ( parParameters.Count == 0 ||
				null == PropertiesOriginal )
				return;

			ParameterProperties.InvalidateOwnTrls( PropertiesOriginal.ObjectId,
				parParameters, PropertiesOriginal.Parameters, iconnection );
		}

		/// <summary>
		/// Checks whether an object changed since it was initially loaded.
		/// </summary>
		/// <returns>Boolean value that indicates whether anything changed.</returns>
		public bool IsChanged()
		{
			// An object with no loaded original, such as a new one, always counts as changed.
			if ( null == PropertiesOriginal )
				return true;

			if ( !PropertiesTarget.Equals( PropertiesOriginal ) )
			{
				return true;
			}

			return false;
		}

		public override void GetScript( StringBuilder sbScript, ScriptOptions scriptOptions )
		{
			GetScript( this, sbScript, scriptOptions );
		}

		/// <summary>
		/// Generate an object script.
		/// </summary>
		/// <param name="sbScript">String builder object to generate script into.</param>
		/// <param name="scriptOptions">Script generation options.</param>
		public static void GetScript( SPSqlObject spSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions )
		{
			if ( spSqlObject.IsDisposed )
				return;

			SPProperties spProperties = spSqlObject.PropertiesTarget;
			bool bIsNonStubScript = IsNonStubScript( spSqlObject, scriptOptions );

			// An unchanged ALTER without AlterBodyScript emits no DDL at all. Only the extended
			// property and stub sections below can still add output.
			if ( EnumActionType.Alter != spSqlObject.ActionType ||
				spSqlObject.IsChanged() || scriptOptions.AlterBodyScript )
			{
				SSSqlPlatforms ssSqlPlatforms = scriptOptions.SSPlatforms;

				if ( !ssSqlPlatforms.IsAzure && scriptOptions.UseStatementEnabled )
				{
					ScriptUtils.GetScriptChangeDB( spProperties.ObjectId.DatabaseName,
						sbScript, scriptOptions );
				}

				// The SET options are emitted only for native procedures, and only when both
				// options are enabled.
				if ( !spProperties.CLRObject &&
					scriptOptions.AnsiNullsEnabled &&
					scriptOptions.QuotedIdentifierEnabled )
				{
					GetAnsiNullsQuotedIdentifierScript( sbScript, spSqlObject, scriptOptions )
						.AppendLine();
				}

				// With the existence check, the DDL is executed as a quoted dynamic string, so the
				// selected script is built separately and enclosed later.
				if ( scriptOptions.CheckForExistenceEnabled )
				{
					ScriptUtils.GetScriptIfNotExistsObject( sbScript, scriptOptions );

					GetIfExistsClause( sbScript, spProperties.ObjectId, spProperties.SSPlatforms )
						.AppendLine();
					ScriptUtils.GetScriptExecSqlOpen( sbScript, scriptOptions,
						spSqlObject.DatabaseVersionVal ).Append( ConstStrings.SqlDelimiter_Blank );
				}

				StringBuilder sbSelectedScript = null;
				var bfScriptFormatType = new BitVector32( (int)scriptOptions.ScriptFormatType );
				// Original format copies the stored definition. It is not available for CLR or
				// stub scripts, which fall through to the generated form.
				if ( !spProperties.CLRObject &&
					bIsNonStubScript &&
					bfScriptFormatType[(int)ScriptFormatType.Original] )
				{
					sbSelectedScript = new StringBuilder( spProperties.ScriptDocument.Script.Length );
					ScriptUtils.GetScriptObjectOriginal(
						new DBObjectIDStruct( spProperties.ObjectId.ObjectName,
							spProperties.ObjectId.SchemaName,
							spProperties.ObjectId.DatabaseName,
							ToadObjectType.Procedure ),
						spProperties.ScriptDocument,
						sbSelectedScript, scriptOptions );
				}
				else
				{
					sbSelectedScript = new StringBuilder( sbScript.Capacity );

					// Text before the command start, such as leading comments, is copied ahead of
					// the generated header.
					int nOffset = 0;
					if ( bIsNonStubScript &&
						null != spProperties.ScriptDocument &&
						!string.IsNullOrEmpty( spProperties.ScriptDocument.Script ) )
					{
						nOffset = QP5Parser.GetSQLCommandStartOffset( spProperties.ScriptDocument );

						if ( nOffset > 0 )
						{
							sbSelectedScript.Append(
								spProperties.ScriptDocument.Script.Substring( 0, nOffset ) );
						}
					}

					// object's definition
					sbSelectedScript.Append( (EnumActionType.Alter == spSqlObject.ActionType) ? ConstStrings.SqlKeyWord_ALTER : ConstStrings.SqlKeyWord_CREATE );
					sbSelectedScript.Append( ConstStrings.SqlDelimiter_Blank ).Append(
						ConstStrings.SqlKeyWord_PROCEDURE );
					sbSelectedScript.Append( ConstStrings.SqlDelimiter_Blank );
					sbSelectedScript.Append( scriptOptions.SchemaQualifyEnabled
						? DoeUtils.EncloseInSquareBrackets( spProperties.ObjectId.SchemaName,
							spProperties.ObjectId.ObjectName )
						: DoeUtils.EncloseInSquareBrackets( spProperties.ObjectId.ObjectName ) );

					// The Parameters are included in the ReplicationScript - the other parameter cases are included by the TRL
					if ( !spProperties.ForReplication && spProperties.Parameters.Count > 0 )
					{
						// The extended properties from the the Parameters property should be always used
						sbSelectedScript.AppendLine().Append( ParametersCollection.ConvertToString( spProperties.Parameters ) );
					}

					var sbWithOptions = new StringBuilder( InitialScriptLength );

					if ( spProperties.IsEncrypted )
					{
						sbWithOptions.Append( ConstStrings.SqlKeyWord_ENCRYPTION );
					}

					// RECOMPILE is dropped when FOR REPLICATION is set. Every option after the
					// first is preceded by ", ".
					if ( !spProperties.ForReplication && spProperties.RecompileEnabled )
					{
						if ( sbWithOptions.Length > 0 )
						{
							sbWithOptions.Append( ConstStrings.SqlDelimiter_Comma ).Append( ConstStrings.SqlDelimiter_Blank );
						}
						sbWithOptions.Append( ConstStrings.SqlKeyWord_RECOMPILE );
					}

					// EXECUTE AS is scripted only for server major version 9 or later.
					if ( scriptOptions.Versions.ServerVersion.Major >= 9 )
					{
						if ( sbWithOptions.Length > 0 )
						{
							sbWithOptions.Append( ConstStrings.SqlDelimiter_Comma ).Append( ConstStrings.SqlDelimiter_Blank );
						}
						ScriptUtils.GetScriptExecAs( sbWithOptions, scriptOptions,
							spSqlObject.DatabaseVersionVal,
							spProperties.ExecuteContext,
							spProperties.ExecutePrincipalName );
					}

					// WITH is written only when at least one option was produced.
					if ( sbWithOptions.Length > 0 )
					{
						// Plus, add -with- part, but only if there is smth
						sbSelectedScript.AppendLine().Append( ConstStrings.SqlKeyWord_WITH ).Append( ConstStrings.SqlDelimiter_Blank ).Append( sbWithOptions );
					}

					if ( spProperties.ForReplication )
					{
						sbSelectedScript.AppendLine().Append( ConstStrings.SqlKeyWord_FOR_REPLICATION );
					}

					sbSelectedScript.AppendLine().Append( ConstStrings.SqlKeyWord_AS );

					if ( spProperties.CLRObject )
					{
						ScriptUtils.GetScriptExternalName( sbSelectedScript.Append( ConstStrings.SqlDelimiter_Blank ),
							scriptOptions,
							spSqlObject.DatabaseVersionVal,
							spProperties.AssemblyReferenceID );
					}
					else
					{
						// the starting offset cannot be used, the body may hold non-standard comments;
						// forcely break line here
						sbSelectedScript.AppendLine().Append( spProperties.Body );
					}
				}

				if ( scriptOptions.CheckForExistenceEnabled )
				{
					// execute ( @"kk" )
					sbScript.Append( DoeUtils.EncloseInScriptString( sbSelectedScript.ToString() ) );
					ScriptUtils.AppendSemicolumn( sbScript, scriptOptions );
				}
				else
				{
					sbScript.Append( sbSelectedScript.ToString() );

					// Without the existence check, a terminator is added only for CLR procedures,
					// whose script ends at EXTERNAL NAME.
					if ( spProperties.CLRObject )
					{
						ScriptUtils.AppendSemicolumn( sbScript, scriptOptions );
					}
				}

				ScriptUtils.AppendGo( sbScript, scriptOptions );
			}

			// Extended properties are not scripted on Azure.
			if ( false == scriptOptions.SSPlatforms.IsAzure )
			{
				//////////////////////////////////////////////////////////////////////////
				// Extended properties
				SPProperties spPropertiesOriginal = spSqlObject.PropertiesOriginal;
				// An ALTER without an original is skipped because there are no old parameters to
				// diff against.
				if ( EnumActionType.Alter != spSqlObject.ActionType ||
						null != spPropertiesOriginal )
				{
					ParameterProperties.GetScriptParametersExtendedProperties(
						sbScript, spProperties.Parameters.Cast<ParameterProperties>(),
						// In case of recreate we pass old parameters to be able to find and drop previously set EPs if any
						EnumActionType.Alter == spSqlObject.ActionType &&
							null != spPropertiesOriginal ?
								spPropertiesOriginal.Parameters.Cast<ParameterProperties>() : null,
						spSqlObject.ObjectType,
						spProperties.ObjectId.ObjectName,
						spProperties.ObjectId.SchemaName,
						spProperties.ObjectId.DatabaseName, spSqlObject.ActionType, spSqlObject._iconnection,
						scriptOptions );
				}
			}

			////////////////////////////////////////////////////////////////
			// determine if encrypted/decrypted and generate stub alter
			if ( !bIsNonStubScript && scriptOptions.AlterBodyScript )
			{
				string strTemp = sbScript.ToString();
				sbScript.Length = 0; // clear the script
				sbScript.AppendLine( DbCommonRes.GetLocalizedName( ConstStrings.EncryptedObject ) );
				ScriptUtils.GetScriptConvertToComments(
					sbScript, ScriptUtils.ConvertToScriptingOptions( scriptOptions ),
					new[] { System.Environment.NewLine, strTemp, System.Environment.NewLine } );
			}
		}

		/// <summary>
		/// Builds a parenthesised existence query against sys.objects with object_id on 2005 or
		/// later, or against dbo.sysobjects with id on older servers. It is filtered by the
		/// schema-qualified name and a type list.
		/// </summary>
		public static StringBuilder GetIfExistsClause( StringBuilder sb,
			DBObjectIDStruct dbObjectIDStruct, SSSqlPlatforms ssSqlPlatforms )
		{
			sb.Append( ConstStrings.SqlDelimiter_RoundOpen );
			sb.Append( ConstStrings.SELECT_ASTERISK_FROM ).Append( ConstStrings.SqlDelimiter_Blank );
			if ( ssSqlPlatforms.Is2005OrLater )
			{
				sb.Append( ConstStrings.SqlPrincipal_sys_objects );
			}
			else
			{
				sb.Append( ConstStrings.SqlPrincipal_dbo_sysobjects );
			}
			sb.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlKeyWord_WHERE ).
				Append( ConstStrings.SqlDelimiter_Blank );

			if ( ssSqlPlatforms.Is2005OrLater )
			{
				sb.Append( ConstStrings.SqlSysColumnName_object_id );
			}
			else
			{
				sb.Append( ConstStrings.SqlSysColumnName_id );
			}

			sb.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlDelimiter_Assignment );
			sb.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlKeyWord_OBJECT_ID ).
				Append( ConstStrings.SqlDelimiter_RoundOpen );
			sb.Append( DoeUtils.EncloseInScriptString(
				DoeUtils.EncloseInSquareBrackets( dbObjectIDStruct.SchemaName,
					dbObjectIDStruct.ObjectName ) ) );
			sb.Append( ConstStrings.SqlDelimiter_RoundClose ).Append( ConstStrings.SqlDelimiter_Blank ).
				Append( ConstStrings.SqlKeyWord_AND );

			sb.Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlSysColumnName_type ).
				Append( ConstStrings.SqlDelimiter_Blank );
			sb.Append( ConstStrings.SqlKeyWord_IN ).
				Append( ConstStrings.SqlDelimiter_Blank ).Append( ConstStrings.SqlDelimiter_RoundOpen );

			ScriptUtils.GetScriptTypeStringsList( sb, dbObjectIDStruct, ssSqlPlatforms ).
				Append( ConstStrings.SqlDelimiter_RoundClose );

			sb.Append( ConstStrings.SqlDelimiter_RoundClose );
			return sb;
		}

		public static StringBuilder GetAnsiNullsQuotedIdentifierScript( StringBuilder sb,
			SPSqlObject spSqlObject, ScriptOptions scriptOptions )
		{
			sb.Append( ScriptUtils.GetAnsiNullQuotedIdentifierScript(
				spSqlObject.PropertiesTarget.AnsiNulls,
				spSqlObject.PropertiesTarget.QuotedIdentifier,
				scriptOptions ) );

			return sb;
		}

		/// <summary>
		/// Returns false only for a native, encrypted procedure scripted as CREATE LIKE or as ALTER
		/// with AlterBodyScript, and only when there is no original or the original was also
		/// encrypted with the same body. In that case the real body is unreadable and a commented
		/// stub is produced instead of executable text.
		/// </summary>
		private static bool IsNonStubScript( SPSqlObject spSqlObject, ScriptOptions scriptOptions )
		{
			bool bIsNonStub = true;

			if ( EnumActionType.CreateLike == spSqlObject.ActionType ||
				(EnumActionType.Alter == spSqlObject.ActionType &&
					scriptOptions.AlterBodyScript) )
			{
				SPProperties spPropertiesTarget = spSqlObject.PropertiesTarget;
				if ( !spPropertiesTarget.CLRObject )
				{
					SPProperties spPropertiesOriginal = spSqlObject.PropertiesOriginal;

					// Encrypted contents, we have no access. But we generate all scripts just for CREATE LIKE syntax
					// add stub script in case of ALTER
					if ( spPropertiesTarget.IsEncrypted &&
						(null == spPropertiesOriginal ||
							(spPropertiesOriginal.IsEncrypted &&
							DoeUtils.CompareOrdinalStrings( spPropertiesTarget.Body, spPropertiesOriginal.Body, false ) == 0)) )
					{
						bIsNonStub = false;
					}
				}
			}

			return bIsNonStub;
		}
		#endregion
	}
}
