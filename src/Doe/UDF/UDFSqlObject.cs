/*
 * Loads the metadata of a SQL Server user-defined function or CLR aggregate into a
 * UDFCLRPropertiesData target and generates its CREATE, ALTER and DROP scripts. Initialize or
 * StartLoadTrls first builds an empty target with defaults. DefineTrlsToLoad and
 * FilterTrlsMaskForProvider then choose EnumTrls flags, GetTrl creates one loader per flag, and
 * LoadTrl routes each loaded result to an On…Loaded handler. Properties must load before
 * parameters and extended-property lists, because those handlers read the CLR flag, script
 * document and aggregate Tag that OnPropertiesLoaded sets; GetInitialData queues them in that
 * order. GetScript compares PropertiesTarget with PropertiesOriginal to choose between ALTER and
 * DROP plus CREATE, and to decide which extended properties to emit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Workflow.Activities;
using System.Workflow.Runtime;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Key;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.TrlLoading.Interfaces;
using Quest.Toad.TrlLoading.Services;

namespace Quest.Toad.SqlServer.Doe.UDF
{
	/// <summary>
	/// UDFSqlObject
	/// </summary>
	public sealed class UDFSqlObject:BaseSqlObjectScripts<UDFCLRPropertiesData>, IToadObjectTyped, ITrlLoadingDataProvier
	{
		/// <summary>
		/// Enum for object Trls
		/// </summary>
		[Flags]
		public enum EnumTrls
		{
			/// <summary>
			/// None
			/// </summary>
			None = 0,
			/// <summary>
			/// Properties
			/// </summary>
			UdfProperties = 0x01, 
			/// <summary>
			/// Parameters
			/// </summary>
			UdfParameters = 0x02,
			/// <summary>
			/// Columns of table valued parameter
			/// </summary>
			UdfTableParamColumns = 0x04,
			/// <summary>
			/// List of extended properties for parameters
			/// </summary>
			ExtendedPropertiesList_Parameters = 0x08,
			/// <summary>
			/// List of extended properties for columns of table valued parameter
			/// </summary>
			ExtendedPropertiesList_Columns = 0x10,
		}
		/// <summary>
		/// Starting capacity for the StringBuilders that GetScript creates for the create statement
		/// and its WITH clause.
		/// </summary>
		public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

		/// <summary>
		/// Set by InitializeProperties and passed to the extended-property scripting in GetScript;
		/// Dispose clears it.
		/// </summary>
		private IConnection _iconnection;

		#region Contructors

		/// <summary>
		/// Constructor for create existing object
		/// </summary>
		/// <param name="sLocation">location of the object</param>
		/// <param name="actionType">object action type</param>
		public UDFSqlObject(string sLocation, EnumActionType actionType)
			: this(sLocation, actionType, null, false)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sLocation">location of the object</param>
		/// <param name="actionType">object action type</param>
		/// <param name="iconnection"></param>
		/// <param name="bBackground">Loads TRLs in the current thread</param>
		public UDFSqlObject(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground)
			: base(typeof(UDFLoadActivity), sLocation, actionType, iconnection, bBackground)
		{ }

		#endregion Contructors

		#region Public Properties

		/// <summary>
		/// ObjectType
		/// </summary>
		public ToadObjectType ObjectType
		{
			get { return ToadObjectType.SqlServerUDF; }
		}

		#endregion Public Properties

		#region Protected Methods

		///<summary>
		///</summary>
		///<param name="enumStates"></param>
		///<param name="iconnection"></param>
		///<returns></returns>
		protected override Enum DefineTrlsToLoad(EnumStates enumStates, IConnection iconnection)
		{
			// Stays None when enumStates is None, so nothing is loaded.
			var enumTRL = EnumTrls.None;

			if (EnumStates.None != enumStates)
			{
				// BitVector32's bool indexer takes a bit mask, so index 2 tests the mask value 2
				// of the states, not the third bit.
				var enumStateValues = new BitVector32((int) enumStates);

				// With that bit set, only the properties loader is requested; otherwise all five
				// loaders are requested, for example giving 0x1F.
				if (enumStateValues[2])
				{
					enumTRL |= EnumTrls.UdfProperties;
				}
				else
				{
					// ORs in every loader flag: 0x01 | 0x02 | 0x04 | 0x08 | 0x10 = 0x1F.
					enumTRL
						|= EnumTrls.UdfProperties | EnumTrls.UdfParameters
						| EnumTrls.UdfTableParamColumns | EnumTrls.ExtendedPropertiesList_Parameters
						| EnumTrls.ExtendedPropertiesList_Columns;
				}
			}

			return enumTRL;
		}

		///<summary>
		///</summary>
		///<param name="enumTrlsMaskToLoad"></param>
		///<param name="iconnection"></param>
		///<param name="bBackground"></param>
		public override void StartLoadTrls(Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground)
		{
			// Filters before the thread check, so the mask handed to the dispatcher is already
			// reduced; filtering it a second time on re-entry changes nothing, because the cleared
			// bits stay cleared.
			enumTrlsMaskToLoad = FilterTrlsMaskForProvider((EnumTrls)enumTrlsMaskToLoad, iconnection);

			// When called off the dispatcher thread, the same method is re-invoked synchronously
			// on that thread and this call returns, so the rest always runs on the dispatcher
			// thread.
			if (!CheckAccess())
			{
				Dispatcher.Invoke(((Action<Enum, IConnection, bool>)StartLoadTrls), enumTrlsMaskToLoad, iconnection, bBackground);
				return;
			}

			// Initialize leaves PropertiesTarget null when it had no connection and the action is
			// not Create, so the target is built here before any loader result is assigned into
			// it.
			if (null == PropertiesTarget)
			{
				InitializeProperties(iconnection);
			}

			// The base class performs the actual loading, using GetTrl and LoadTrl below for each
			// requested flag.
			base.StartLoadTrls(enumTrlsMaskToLoad, iconnection, bBackground);
		}

		///<summary>
		///</summary>
		///<param name="iconnection"></param>
		///<param name="enumStatesToLoad"></param>
		///<param name="bBackground"></param>
		///<returns></returns>
		protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
		{
			// The mask of loaders comes from the base class, which is where DefineTrlsToLoad is
			// presumably consulted; this override only adds the target setup.
			Enum enumTRLsToLoad = base.Initialize(iconnection, enumStatesToLoad, bBackground);

			// A Create action needs a target even without a connection, because there is nothing
			// to load and the defaults are the starting point.
			if (null != iconnection || EnumActionType.Create == ActionType)
			{
				InitializeProperties(iconnection);
			}

			return enumTRLsToLoad;
		}

		///<summary>
		///</summary>
		protected override void OnInitializationEnd()
		{ }

		///<summary>
		///</summary>
		///<param name="enumTrlsMaskToLoad"></param>
		///<param name="iconnection"></param>
		///<returns></returns>
		protected override Enum FilterTrlsMaskForProvider(Enum enumTrlsMaskToLoad, IConnection iconnection)
		{
			// When IsAzure is true, both extended-property list flags are removed; every other
			// flag passes through. Example: 0x1F becomes 0x07.
			var bIsAdoSqlProvider = SqlServer.Common.Utils.IsAzure(iconnection);
			if (bIsAdoSqlProvider)
			{
				// BitVector32 is used as a mutable mask; indexing it with a flag value tests or
				// clears exactly that flag's bit.
				var flags = new BitVector32((int)(EnumTrls)enumTrlsMaskToLoad);
				// Each flag is cleared only if it is set, and the mask is rebuilt from flags.Data
				// after each change, so the second check sees the first clearing.
				if (flags[(Int32)EnumTrls.ExtendedPropertiesList_Parameters])
				{
					flags[(Int32)EnumTrls.ExtendedPropertiesList_Parameters] = false;
					enumTrlsMaskToLoad = (EnumTrls)flags.Data;
				}
				if (flags[(Int32)EnumTrls.ExtendedPropertiesList_Columns])
				{
					flags[(Int32)EnumTrls.ExtendedPropertiesList_Columns] = false;
					enumTrlsMaskToLoad = (EnumTrls)flags.Data;
				}
			}
			return enumTrlsMaskToLoad;
		}

		/// <summary>
		/// Replaces PropertiesTarget with fresh defaults (an empty parameter collection and an int
		/// return value), sets the object id from BaseLocation, and clears the properties state
		/// bits.
		/// </summary>
		private void InitializeProperties(IConnection iconnection)
		{
			_iconnection = iconnection;

			// Later handlers mutate this object in place, so it has to exist before any loader
			// result arrives.
			PropertiesTarget = UDFCLRPropertiesData.Default;

			ITrlParser trlParser = new TrlParser(BaseLocation);

			// Extra[1] fills the argument slot that GetScript fills with SchemaName, and
			// trlParser.Schema fills the DatabaseName slot. Extra[1] becomes null when Extra is
			// null or has fewer than two entries.
			DBObjectIDStruct dbObjectIDStruct = new DBObjectIDStruct(trlParser.DatabaseObject,
				(trlParser.Extra != null && trlParser.Extra.Length >= 2) ? trlParser.Extra[1] : null,
				trlParser.Schema, ObjectType);

			PropertiesTarget.ObjectId = dbObjectIDStruct;

			EnumStandardTypeListType enumStandardTypeListType = EnumStandardTypeListType.Function | EnumStandardTypeListType.Parameter;
			// The database name is supplied through a lambda over the local struct captured here,
			// so it reflects the id built above, not later edits to ObjectId.
			PropertiesTarget.Parameters = new ParametersCollectionOld(ToadObjectType.SqlServerUDF, iconnection, enumStandardTypeListType, () => dbObjectIDStruct.DatabaseName);

			enumStandardTypeListType = EnumStandardTypeListType.Function | EnumStandardTypeListType.ReturnedValue;
			// This lambda reads PropertiesTarget.ObjectId at call time, so a later change to the
			// id, such as the aggregate Tag, is seen by the data type.
			DataTypeClass2 dataTypeClass = new DataTypeClass2(iconnection, ()=>this.PropertiesTarget.ObjectId.DatabaseName, DataTypeClass2.GetAllowedStandardTypes(iconnection, enumStandardTypeListType), true, EnumDataTypeStandard.int_);
			PropertiesTarget.ReturnValue = new UDFReturnValue(dataTypeClass, true);

			// BitVector32's setter with a mask clears every bit in PropertiesMask at once, leaving
			// the other state bits as they were.
			var bitVector32 = new BitVector32((int)States);
			bitVector32[(int)EnumStates.PropertiesMask] = false;
			States = (EnumStates)bitVector32.Data;
		}

		/// <summary>
		/// Returns the TRL for the given TRL type
		/// </summary>
		/// <param name="enumTrls"></param>
		/// <param name="iconnection"></param>
		/// <returns>TRL</returns>
		protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
		{
			BaseSqlTrl sqlTrl = null;

			// A disposed object returns null so that no new loader is created.
			if (IsDisposed)
			{
				return sqlTrl;
			}

			// Only single flags match a case; None or a combined mask such as 0x03 falls through
			// and returns null.
			switch ((EnumTrls)enumTrls)
			{
				case EnumTrls.UdfProperties:
					// Each loader's location is BaseLocation with a fixed suffix, for example
					// "<BaseLocation>/PARAMS" for parameters.
					sqlTrl = new UdfPropertiesTrl(BaseLocation + "/" + "PROPERTIES", iconnection);
					break;
				case EnumTrls.UdfParameters:
					sqlTrl = new UdfParametersTrl(BaseLocation + "/" + "PARAMS", iconnection);
					break;
				case EnumTrls.UdfTableParamColumns:
					sqlTrl = new UdfTableParameterColumnsTrl(BaseLocation + "/" + "UDF-PARAMETER-COLUMNS", iconnection);
					break;
				case EnumTrls.ExtendedPropertiesList_Parameters:
					// Tag is true only after OnPropertiesLoaded has marked the object as an
					// aggregate; before that, or for functions, the function parameter info is
					// used.
					bool bIsAggr = (PropertiesTarget.ObjectId.Tag != null && (bool)PropertiesTarget.ObjectId.Tag);
					TrlParser trlParser = new TrlParser(BaseLocation);
					// Unlike InitializeProperties, this indexes Extra[1] directly, so BaseLocation
					// must carry at least two Extra entries when this flag is requested.
					ExtendedPropsObjectInfo extendedPropsObjectInfo = bIsAggr
						? ExtendedPropsObjectInfo.GetAggregateParameterInfo(iconnection.Version, trlParser.Schema, trlParser.Extra[1], trlParser.DatabaseObject, null)
						: ExtendedPropsObjectInfo.GetFunctionParameterInfo(iconnection.Version, trlParser.Schema, trlParser.Extra[1], trlParser.DatabaseObject, null);
					sqlTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(iconnection, extendedPropsObjectInfo);

					break;
				case EnumTrls.ExtendedPropertiesList_Columns:
					trlParser = new TrlParser(BaseLocation);
					// Column extended properties always use the function column info, with no
					// aggregate variant.
					extendedPropsObjectInfo = ExtendedPropsObjectInfo.GetFunctionColumnInfo(iconnection.Version, trlParser.Schema, trlParser.Extra[1], trlParser.DatabaseObject, null);
					sqlTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(iconnection, extendedPropsObjectInfo);
					break;
			}
			return sqlTrl;
		}

		/// <summary>
		/// Assign data from the TRL
		/// </summary>
		/// <param name="enumTrls"></param>
		/// <param name="baseSqlTrl"></param>
		protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
		{
			// The cast in each case requires that baseSqlTrl is the type that GetTrl created for
			// the same flag, otherwise an InvalidCastException is thrown; unmatched values are
			// ignored.
			switch ((EnumTrls)enumTrls)
			{
				case EnumTrls.UdfProperties:
					OnPropertiesLoaded((UdfPropertiesTrl)baseSqlTrl);
					break;
				case EnumTrls.UdfParameters:
					OnParametersLoaded((UdfParametersTrl)baseSqlTrl);
					break;
				case EnumTrls.UdfTableParamColumns:
					OnReturnedTableColumnsLoaded((UdfTableParameterColumnsTrl)baseSqlTrl);
					break;
				case EnumTrls.ExtendedPropertiesList_Parameters:
					OnExtPropLst_ParametersLoaded((ExtendedPropertiesListTrl)baseSqlTrl);
					break;
				case EnumTrls.ExtendedPropertiesList_Columns:
					OnExtPropLst_ColumnsLoaded((ExtendedPropertiesListTrl)baseSqlTrl);
					break;
			}
		}

		/// <summary>
		/// Called when workflow starting.
		/// Adds provider into DataExchangeService
		/// </summary>
		/// <param name="workflowInstance"></param>
		/// <param name="workflowRuntime"></param>
		/// <param name="dicsoPropertiesValues"></param>
		protected override void OnWorkflowStarting(WorkflowInstance workflowInstance, WorkflowRuntime workflowRuntime, Dictionary<string, object> dicsoPropertiesValues)
		{
			// One provider manager is shared by every workflow on the runtime's exchange service;
			// it is created and registered only if it is not already there.
			ExternalDataExchangeService exchangeService = workflowRuntime.GetService<ExternalDataExchangeService>();
			BaseTrlLoadingDataProviderManager providerManager = (BaseTrlLoadingDataProviderManager)exchangeService.GetService(typeof(BaseTrlLoadingDataProviderManager));
			if (providerManager == null)
			{
				providerManager = new TrlLoadingDataProviderManager();
				exchangeService.AddService(providerManager);
			}
			// Registers this object under the workflow's instance id, so that activities in that
			// workflow can reach its ITrlLoadingDataProvier methods such as GetInitialData.
			providerManager.Add(workflowInstance.InstanceId, this);
		}

		/// <summary>
		/// Called just after workflow was completed. Removes provider from DataExchangeService
		/// </summary>
		/// <param name="ePar"></param>
		protected override void OnWorkflowCompleted(WorkflowCompletedEventArgs ePar)
		{
			WorkflowRuntime runtime = ePar.WorkflowInstance.WorkflowRuntime;
			ExternalDataExchangeService exchangeService = runtime.GetService<ExternalDataExchangeService>();
			// Relies on OnWorkflowStarting having registered the manager; it is fetched again here
			// rather than kept in a field.
			BaseTrlLoadingDataProviderManager providerManager = (BaseTrlLoadingDataProviderManager)exchangeService.GetService(typeof(BaseTrlLoadingDataProviderManager));
			providerManager.Remove(ePar.WorkflowInstance.InstanceId);
			// Once the last registered workflow is removed, the shared manager is unregistered,
			// and the next starting workflow will create a new one.
			if (providerManager.Count <= 0)
			{
				exchangeService.RemoveService(providerManager);
			}
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// Copies the loaded properties into the target; which properties apply depends on the
		/// aggregate and CLR flags read first.
		/// </summary>
		private void OnPropertiesLoaded(UdfPropertiesTrl udfPropertiesTrl)
		{
			var udfCLRPropertiesData = PropertiesTarget;

			udfCLRPropertiesData.CLRObject = udfPropertiesTrl.IsCLR;
			udfCLRPropertiesData.IsAggregate = udfPropertiesTrl.IsAggregate;
			
			// Aggregates record the flag in ObjectId.Tag, which GetTrl later reads to choose
			// aggregate parameter info; the id is read into a local, changed and assigned back so
			// the property holds the new Tag.
			if(udfCLRPropertiesData.IsAggregate)
			{
				DBObjectIDStruct idstrct = udfCLRPropertiesData.ObjectId;
				idstrct.Tag = udfCLRPropertiesData.IsAggregate;
				udfCLRPropertiesData.ObjectId = idstrct;
			}
			else
			{
				// GetExecuteContext receives the principal by ref and may rewrite it, so the
				// principal name is stored only after the call.
				string sExecuteContextPrincipal = udfPropertiesTrl.ExecutionContextPrincipal;
				udfCLRPropertiesData.ExecuteContext = DatabaseObjectsLoader.GetExecuteContext(udfPropertiesTrl.ExecutionContext, ref sExecuteContextPrincipal);
				udfCLRPropertiesData.ExecutePrincipalName = sExecuteContextPrincipal;
				udfCLRPropertiesData.NullOnNullInput = udfPropertiesTrl.NullOnNullInput;
			}

			// CLR objects keep a reference built from method, class and assembly names; other
			// objects keep their T-SQL definition and SET options instead.
			if (udfCLRPropertiesData.CLRObject)
			{
				udfCLRPropertiesData.AssemblyReferenceID = new DBObjectIDStruct(udfPropertiesTrl.MethodName, udfPropertiesTrl.ClassName, udfPropertiesTrl.AssemblyName);
			}
			else
			{
				udfCLRPropertiesData.IsEncrypted = udfPropertiesTrl.IsEncrypted;
				udfCLRPropertiesData.ScriptDocument = new QP5ParserDocument { Script = udfPropertiesTrl.Definition };
				// Nullable flags count as false when the loader returned no value.
				udfCLRPropertiesData.SchemaBinding = udfPropertiesTrl.IsSchemaBound.HasValue && udfPropertiesTrl.IsSchemaBound.Value;
				udfCLRPropertiesData.AnsiNulls = udfPropertiesTrl.AnsiNullsStatus.HasValue && udfPropertiesTrl.AnsiNullsStatus.Value;
				udfCLRPropertiesData.QuotedIdentifier = udfPropertiesTrl.QuotedIdentifierStatus.HasValue && udfPropertiesTrl.QuotedIdentifierStatus.Value;
			}
		}

		/// <summary>
		/// Builds the parameter collection and the return value type; the return parameter is the
		/// one without a name, read separately through ReturnParam.
		/// </summary>
		private void OnParametersLoaded(UdfParametersTrl udfParametersTrl)
		{
			// CLRObject and ScriptDocument come from OnPropertiesLoaded. For non-CLR functions,
			// LoadParameter reads the default values from that script, so the properties must
			// already be loaded.
			PropertiesTarget.Parameters = LoadParameters(
                udfParametersTrl,
                PropertiesTarget.CLRObject,
                PropertiesTarget.ScriptDocument,
                () => PropertiesTarget.ObjectId.DatabaseName);
			
			// return value
			var returnValue = PropertiesTarget.ReturnValue;
			var paramData = udfParametersTrl.ReturnParam;

			var enumStandardTypeListType = EnumStandardTypeListType.Function | EnumStandardTypeListType.ReturnedValue;
			DataTypeClass2 dataTypeClass = null;
			// A table-valued function gets the standard table type with no sizes; its columns
			// arrive separately through OnReturnedTableColumnsLoaded.
			if (paramData.IsTableValuedUDF)
			{
				dataTypeClass = new DataTypeClass2(
                    udfParametersTrl.Connection,
                    () => PropertiesTarget.ObjectId.DatabaseName,
                    DataTypeClass2.GetAllowedStandardTypes(udfParametersTrl.Connection, enumStandardTypeListType),
                    true,
                    EnumDataTypeStandard.table_);
			}
			else
			{
				// Scalar return types take the user data type and schema reported by the loader,
				// then length, precision and scale.
				dataTypeClass = new DataTypeClass2(udfParametersTrl.Connection, () => PropertiesTarget.ObjectId.DatabaseName, DataTypeClass2.GetAllowedStandardTypes(udfParametersTrl.Connection, enumStandardTypeListType), true, paramData.UserDataType, paramData.UserDataTypeSchema);
				dataTypeClass.SetSizes(paramData.Length, paramData.Precision, paramData.Scale);
			}

			returnValue.DataType = dataTypeClass;
		}

		/// <summary>
		/// Appends one column per loaded column to the existing ReturnValue.ColumnProperties,
		/// without clearing earlier entries, and builds the column ordering from columns that have
		/// an order id.
		/// </summary>
		private void OnReturnedTableColumnsLoaded(UdfTableParameterColumnsTrl udfTableColumnsTrl)
		{
			var returnValue = PropertiesTarget.ReturnValue;

			EnumStandardTypeListType enumStandardTypeListTypeForTable = EnumStandardTypeListType.Function | EnumStandardTypeListType.ReturnedValue | EnumStandardTypeListType.Column;
			var connection = udfTableColumnsTrl.Connection;
			var paramColumns = udfTableColumnsTrl.ParamColumns;
			// Created only when at least one column has an order id, so functions without ordering
			// keep their existing ColumnOrdering.
			SortedDictionary<Int32, KeyColumn> SDKeyColumn = null;

			foreach (var paramColumn in paramColumns)
			{
				var columnProps = new ColumnProperties2(udfTableColumnsTrl.Connection, ()=>this.PropertiesTarget.ObjectId.DatabaseName, DataTypeClass2.GetAllowedStandardTypes(connection, enumStandardTypeListTypeForTable), true, EnumActionType.Alter);
				columnProps.AssignFrom(paramColumn, PropertiesTarget.CLRObject);
				returnValue.ColumnProperties.Add(columnProps);
				// An OrderID of 0 or less means the column takes no part in the ordering.
				if(paramColumn.OrderID > 0)
				{
					if(null == SDKeyColumn)
					{
						SDKeyColumn = new SortedDictionary<int, KeyColumn>();
					}
					// SortedDictionary.Add throws ArgumentException if two columns report the same
					// OrderID.
					SDKeyColumn.Add(paramColumn.OrderID, new KeyColumn(columnProps, paramColumn.Order.ConvertToEnumColumnsSortingDirection()));
				}
			}

			// Entries are enumerated in ascending OrderID. Example: columns A with 2, B with 0 and
			// C with 1 give the ordering C, A.
			if(null != SDKeyColumn && (SDKeyColumn.Count > 0))
			{
				returnValue.ColumnOrdering = new KeyColumnPropertiesCollection(returnValue.ColumnProperties);
				foreach(KeyValuePair<Int32, KeyColumn> keyColumn in SDKeyColumn)
				{
					returnValue.ColumnOrdering.Add(keyColumn.Value);
				}
			}

			returnValue.TableName = udfTableColumnsTrl.TableName;
		}

		private void OnExtPropLst_ParametersLoaded(ExtendedPropertiesListTrl extendedPropertiesListTrl)
		{
			// Picks aggregate or function parameter info from IsAggregate; the cast on the second
			// branch gives the conditional expression a common delegate type.
			ParametersCollectionOld.LoadExtendedProperties(
				ActionType,
				PropertiesTarget.Parameters,
				PropertiesTarget.IsAggregate ? ExtendedPropsObjectInfo.GetAggregateParameterInfo : (ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler)ExtendedPropsObjectInfo.GetFunctionParameterInfo,
				extendedPropertiesListTrl,
				true);
		}

		private void OnExtPropLst_ColumnsLoaded(ExtendedPropertiesListTrl extendedPropertiesListTrl)
		{
			// Column extended properties are loaded as CreateLike regardless of the object's own
			// ActionType.
			ColumnPropertiesCollection.LoadExtendedProperties
				(
				EnumActionType.CreateLike,
				PropertiesTarget.ReturnValue.ColumnProperties,
				ExtendedPropsObjectInfo.GetFunctionColumnInfo,
				extendedPropertiesListTrl
				);
		}

		/// <summary>
		/// Creates a UDF parameters collection, which will be returned back
		/// </summary>
		/// <param name="udfParametersTrl">Function parameters trl to be parsed</param>
		/// <param name="bIsCLR">Indication whether the function is a CLR function</param>
		/// <param name="qp5ParserDocument">QP5 document structure having the default values for each param</param>
		/// <param name="getDatabaseNameMethod">Database where function resides</param>
		/// <returns>UDF parameters collection</returns>
		public static ParametersCollectionOld LoadParameters(UdfParametersTrl udfParametersTrl, bool bIsCLR, QP5ParserDocument qp5ParserDocument, GetDatabaseNameDelegate getDatabaseNameMethod)
		{
			// CLR functions also allow user data types for their parameters; T-SQL functions allow
			// only function parameter types.
			var enumStandardTypeListType = (bIsCLR) ? (EnumStandardTypeListType.Function | EnumStandardTypeListType.Parameter | EnumStandardTypeListType.UserData) : (EnumStandardTypeListType.Function | EnumStandardTypeListType.Parameter);

			ParametersCollectionOld parametersCollection =
				new ParametersCollectionOld(ToadObjectType.SqlServerUDF, udfParametersTrl.Connection, enumStandardTypeListType, getDatabaseNameMethod);
			// The return value appears among the child loaders with an empty name, so filtering on
			// ParamName leaves only real parameters, in the order the loader returns them.
			var trls = udfParametersTrl.GetTrls().Where(itrl => !string.IsNullOrEmpty(((UdfParamChildTrl)itrl).ParamName)); // exclude return param

			foreach (var itrl in trls)
			{
				parametersCollection.Add(
					LoadParameter((UdfParamChildTrl)itrl, enumStandardTypeListType, bIsCLR, qp5ParserDocument, getDatabaseNameMethod));
			}
			return parametersCollection;
		}

		private static ParameterPropertiesOld LoadParameter(
            UdfParamChildTrl udfParamChildTrl,
            EnumStandardTypeListType enumStandardTypeListType,
            bool bIsCLR,
            QP5ParserDocument qp5ParserDocument,
            GetDatabaseNameDelegate getDatabaseNameMethod)
		{
            var connection = udfParamChildTrl.Connection;

			// Strips leading '@' characters, for example "@id" becomes "id", so the name matches
			// what the parser lookup and the collection expect.
			string strParameterName = udfParamChildTrl.ParamName.TrimStart('@');

			// When Type is null or empty, the generic type name is used instead.
			var dataTypeClass = new DataTypeClass2(
                connection,
                getDatabaseNameMethod,
                DataTypeClass2.GetAllowedStandardTypes(connection, enumStandardTypeListType),
                true,
                string.IsNullOrEmpty(udfParamChildTrl.Type) ? udfParamChildTrl.GenericType : udfParamChildTrl.Type,
                udfParamChildTrl.TypeSchema);
			dataTypeClass.SetSizes(udfParamChildTrl.Length, udfParamChildTrl.Precision, udfParamChildTrl.Scale);

			string sDefaultValue = null;
			// CLR parameters take their default from the loader and quote it according to the data
			// type; T-SQL parameters parse it from the function's script text, and get no default
			// when that script is empty.
			if (bIsCLR)
			{
				if (udfParamChildTrl.CLRHasDefaultValue)
				{
					sDefaultValue = DoeUtils.EncloseInScriptStringSmart(
                        udfParamChildTrl.CLRDefaultValue,
                        udfParamChildTrl.Connection,
                        udfParamChildTrl.Parser.Schema,
                        dataTypeClass.DataTypeStandard);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(qp5ParserDocument.Script))
				{
					sDefaultValue = QP5Parser.GetParameterDefaultValue(qp5ParserDocument, strParameterName);
				}
			}

			// DatabaseName is filled from Parser.Schema, matching the slot InitializeProperties
			// fills from the same parser property.
			return new ParameterPropertiesOld(ToadObjectType.SqlServerUDF, strParameterName, dataTypeClass, sDefaultValue)
			{
				SSPlatforms = new SSSqlPlatforms(connection),
				Connection = udfParamChildTrl.Connection,
				DatabaseName = udfParamChildTrl.Parser.Schema
			};
		}

		#endregion Private Methods

		#region Scripts
		/// <summary>
		/// object body definition exists
		/// </summary>
		/// <returns></returns>
		public bool IsBodyDefined()
		{
			// An empty or null body counts as undefined. For an encrypted object, a body equal to
			// DoeUtils.EncryptedTextString also counts as undefined.
			var bIsDefined = !string.IsNullOrEmpty(PropertiesTarget.Body);

			if (bIsDefined && PropertiesTarget.IsEncrypted)
			{
				bIsDefined = (0 != DoeUtils.CompareOrdinalStrings(PropertiesTarget.Body, DoeUtils.EncryptedTextString, false));
			}

			return bIsDefined;
		}

		/// <summary>
		/// Invalidate TRLs in this object only
		/// </summary>
		/// <param name="iconnection"></param>
		public void InvalidateOwnTrls(IConnection iconnection)
		{
			ParametersCollectionOld parametersCollection = PropertiesTarget.Parameters;
			// Nothing to invalidate for a new object, which has no original properties, or for one
			// with no parameters.
			if (0 == parametersCollection.Count || null == PropertiesOriginal)
			{
				return;
			}

			#region Invalidate parameters
			ParameterPropertiesOld.InvalidateOwnTrls(PropertiesOriginal.ObjectId, parametersCollection, PropertiesOriginal.Parameters, iconnection);
			#endregion Invalidate parameters
		}

		/// <summary>
		/// Gets the initial data for the given TRL name and queues the dependent TRLs for loading.
		/// </summary>
		/// <param name="sEnumValueName"></param>
		/// <param name="idicUserData"></param>
		/// <returns></returns>
		public IList GetInitialData(string sEnumValueName, IDictionary idicUserData)
		{
			IList initialData = null;
			if (IsDisposed || string.IsNullOrEmpty(sEnumValueName))
			{
				return initialData;
			}
			// The workflow instance is looked up on the calling thread and passed along when the
			// call is marshalled to the dispatcher.
			var instance = GetCurrentWorkflowInstance(GetRuntimeCurrent());
			// Off the dispatcher thread, the private overload is invoked synchronously there and
			// its list is returned.
			if (!CheckAccess())
			{
				return (IList)Dispatcher.Invoke(((Func<WorkflowInstance, string, IList>)GetInitialData), instance, sEnumValueName);
			}

			return GetInitialData(instance, sEnumValueName);
		}


		private IList GetInitialData(WorkflowInstance workflowInstance, string sEnumValueName)
		{
			IList initialData = null;
			if (IsDisposed)
			{
				return initialData;
			}

			EnumTrls enumTrlsTypes = EnumTrls.None;

			// Matches sEnumValueName against the enum member names exactly and case-sensitively.
			// An unknown name, or "None", leaves enumTrlsTypes as None and returns null.
			foreach (var enumTrlsType in Enum.GetValues(enumTrlsTypes.GetType()))
			{
				if (sEnumValueName == enumTrlsType.ToString())
				{
					enumTrlsTypes = (EnumTrls)enumTrlsType;
					break;
				}
			}

			if (EnumTrls.None != enumTrlsTypes)
			{
				var sqlRuntime = GetRuntimeCurrent();
				var iconnection = sqlRuntime.GetService<IConnection>();

				switch (enumTrlsTypes)
				{
					case EnumTrls.UdfProperties:
						// Once properties are in, the loaders that depend on them are queued:
						// parameters and their extended properties. The result stays null.
						EnqueueLoadingId(workflowInstance, EnumTrls.UdfParameters | EnumTrls.ExtendedPropertiesList_Parameters, iconnection);
						break;

					case EnumTrls.UdfTableParamColumns:
						// Table columns are queued only for table-valued functions. The returned
						// one-element list tells the caller whether this is a table-valued
						// function, for example {false} for a scalar function.
						bool bIsTable = PropertiesTarget.IsTabled;

						if (bIsTable)
						{
							EnqueueLoadingId(workflowInstance, EnumTrls.UdfTableParamColumns | EnumTrls.ExtendedPropertiesList_Columns, iconnection);
						}
						initialData = new List<bool> { bIsTable };
						break;
				}
			}
			return initialData;
		}

		/// <summary>
		/// Checks if an object needs to be altered or re-created.
		/// </summary>
		/// <returns><value>true</value>, if an object has been altered or created.<value>false</value> otherwise</returns>
		public bool IsChanged()
		{
			// A missing original means the object is new, so it always counts as changed;
			// otherwise the result is the negation of Equals on the two property sets.
			if (null == PropertiesOriginal)
			{
				return true;
			}

			if (!PropertiesTarget.Equals(PropertiesOriginal))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reports whether the return kind differs between original and target in a way ALTER
		/// cannot express. Scalar to scalar, inline to inline and multistatement to multistatement
		/// give false; any other pair of table-valued kinds, or scalar against table-valued, gives
		/// true.
		/// </summary>
		private bool IsTypeChanged()
		{
			var bIsTypeChanged = false;

			if (null == PropertiesOriginal)
			{
				return bIsTypeChanged;
			}

			var returnValueD = PropertiesOriginal.ReturnValue;
			if (null == returnValueD)
			{
				return bIsTypeChanged;
			}

			var returnValueT = PropertiesTarget.ReturnValue;

			// Both table-valued but of different kinds, for example inline to multistatement,
			// falls through to true.
			if (returnValueD.IsTableValued && returnValueT.IsTableValued)
			{
				if (
					(returnValueD.IsInlineTableValued && returnValueT.IsInlineTableValued)
					||
					(returnValueD.IsMultistatementTableValued && returnValueT.IsMultistatementTableValued)
					)
				{
					return false;
				}
			}
			else if ((!returnValueD.IsTableValued && !returnValueT.IsTableValued))
			{
				return bIsTypeChanged;
			}

			// Reached for a mixed pair, for example an original scalar and a target inline
			// table-valued function.
			bIsTypeChanged = true;
			return bIsTypeChanged;
		}


		///<summary>
		///</summary>
		///<param name="sbScript"></param>
		///<param name="scriptOptions"></param>
		public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			// The instance method delegates to the static one, so the same script logic can be run
			// for any UDFSqlObject.
			GetScript(this, sbScript, scriptOptions);
		}

		///<summary>
		///</summary>
		///<param name="udfSqlObject"></param>
		///<param name="sbScript"></param>
		///<param name="scriptOptions"></param>
		public static void GetScript(UDFSqlObject udfSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			// A disposed object appends nothing.
			if (udfSqlObject.IsDisposed)
			{
				return;
			}
			UDFCLRPropertiesData pt = udfSqlObject.PropertiesTarget;

			// False only for an encrypted body that must not be shown. The check at the end then
			// replaces the whole script with a commented notice.
			bool bIsNonStubScript = IsNonStubScript(udfSqlObject, scriptOptions);
			bool bIsTypeChanged = false;

			// The create or alter block is skipped only for an unchanged Alter without
			// AlterBodyScript; the extended-property section below still runs.
			if ((EnumActionType.Alter != udfSqlObject.ActionType) ||
				(udfSqlObject.IsChanged() || scriptOptions.AlterBodyScript))
			{

				SSSqlPlatforms ssPlatforms = scriptOptions.SSPlatforms;

				#region USE
				// No USE statement on Azure, or when disabled in the options.
				if (!ssPlatforms.IsAzure && scriptOptions.UseStatementEnabled)
				{
					ScriptUtils.GetScriptChangeDB(pt.ObjectId.DatabaseName, sbScript, scriptOptions);
				}
				#endregion USE

				#region SET ANSI_NULLS & SET QUOTED_IDENTIFIER
				// The SET lines are emitted only for T-SQL functions, and only when both
				// ANSI_NULLS and QUOTED_IDENTIFIER scripting are enabled.
				if (!pt.CLRObject)
				{
					if (scriptOptions.AnsiNullsEnabled && scriptOptions.QuotedIdentifierEnabled)
					{
						GetAnsiNullsQuotedIdentifierScript(sbScript, udfSqlObject, scriptOptions).AppendLine();
					}
				}
				#endregion SET ANSI_NULLS & SET QUOTED_IDENTIFIER

				#region Drop existing object
				if (EnumActionType.Alter == udfSqlObject.ActionType)
				{
					// A type change forces DROP followed by CREATE. On servers with a major
					// version below 9, existing check constraints on the original return table
					// force it too, and this reads PropertiesOriginal, which must not be null for
					// Alter here.
					bIsTypeChanged = udfSqlObject.IsTypeChanged() || (scriptOptions.Versions.ServerVersion.Major < 9 && udfSqlObject.PropertiesOriginal.ReturnValue.CheckConstraints.Count > 0); // CheckConstraints exist only for table valued UDF
					if(bIsTypeChanged)
					{
						GetScriptDrop(udfSqlObject, sbScript, scriptOptions).AppendLine();
					}
				}
				#endregion Drop existing object

				#region IF EXISTS
				// The existence wrapper opens the check and a dynamic-SQL call; the create text is
				// later appended as a quoted string literal to close it.
				if (scriptOptions.CheckForExistenceEnabled)
				{
					ScriptUtils.GetScriptIfNotExistsObject(sbScript, scriptOptions);
					GetIfExistsClause(sbScript, pt.ObjectId, pt.SSPlatforms).AppendLine();
					ScriptUtils.GetScriptExecSqlOpen(sbScript, scriptOptions, udfSqlObject.DatabaseVersionVal).Append(ConstStrings.SqlDelimiter_Blank);
				}
				#endregion IF EXISTS

				#region Create object code

				StringBuilder sbCreateScript = null;

				// Bit mask 1 of ScriptFormatType selects reuse of the stored script text instead
				// of rebuilding the statement from properties.
				var scriptFormatOptions = new BitVector32((int)scriptOptions.ScriptFormatType);

				// Only T-SQL functions whose real body may be shown can reuse the stored text.
				if (!pt.CLRObject && bIsNonStubScript && scriptFormatOptions[1])
				{
					sbCreateScript = new StringBuilder(pt.ScriptDocument.Script.Length);
					ScriptUtils.GetScriptObjectOriginal(
						new DBObjectIDStruct(pt.ObjectId.ObjectName, pt.ObjectId.SchemaName, pt.ObjectId.DatabaseName, ToadObjectType.SqlServerUDF),
						pt.ScriptDocument,
						sbCreateScript,
						scriptOptions);
				}
				else
				{
					sbCreateScript = new StringBuilder(InitialScriptLength);

					#region Initial getscriptheaer part
					// The text before the first SQL command in the stored script is kept in front
					// of the rebuilt statement; with an offset of 0, nothing is copied.
					int nScriptBodyOffset = 0;
					if (bIsNonStubScript)
					{
						if (null != pt.ScriptDocument && !string.IsNullOrEmpty(pt.ScriptDocument.Script))
						{
							nScriptBodyOffset = QP5Parser.GetSQLCommandStartOffset(pt.ScriptDocument);
							if (nScriptBodyOffset > 0)
							{
								sbCreateScript.Append(pt.ScriptDocument.Script.Substring(0, nScriptBodyOffset));
							}
						}
					}
					#endregion

					// ALTER is used only for an Alter without a type change. After the DROP above,
					// the object is recreated with CREATE.
					sbCreateScript.Append(EnumActionType.Alter == udfSqlObject.ActionType && !bIsTypeChanged ? ConstStrings.SqlKeyWord_ALTER : ConstStrings.SqlKeyWord_CREATE);
					sbCreateScript.Append(ConstStrings.SqlDelimiter_Blank);
					sbCreateScript.Append(pt.IsAggregate?ConstStrings.SqlKeyWord_AGGREGATE:ConstStrings.SqlKeyWord_FUNCTION);
					sbCreateScript.Append(ConstStrings.SqlDelimiter_Blank);
					sbCreateScript.Append(scriptOptions.SchemaQualifyEnabled ? DoeUtils.EncloseInSquareBrackets(pt.ObjectId.SchemaName, pt.ObjectId.ObjectName) : DoeUtils.EncloseInSquareBrackets(pt.ObjectId.ObjectName));

					// With parameters, the list starts on a new line; without them, a blank
					// separates the name from the empty parentheses.
					if (0 < pt.Parameters.Count)
					{
						sbCreateScript.AppendLine();
					}
					else
					{
						sbCreateScript.Append(ConstStrings.SqlDelimiter_Blank);
					}
					sbCreateScript.Append(ConstStrings.SqlDelimiter_RoundOpen);
					sbCreateScript.Append(ParametersCollectionOld.ConvertToString(pt.Parameters));
					sbCreateScript.AppendLine(ConstStrings.SqlDelimiter_RoundClose);

					pt.ReturnValue.GetScript(sbCreateScript, scriptOptions).AppendLine();

					// Aggregates get no WITH clause and no AS; their statement continues directly
					// with the external name.
					if (!pt.IsAggregate)
					{
						// Options are collected separately so that ", " goes only between options
						// and WITH is written only if at least one option was added.
						StringBuilder sbWith = new StringBuilder(InitialScriptLength);
						if (pt.SchemaBinding)
						{
							sbWith.Append(ConstStrings.SqlKeyWord_SCHEMABINDING);
						}

						if (pt.IsEncrypted)
						{
							if (0 < sbWith.Length)
							{
								sbWith.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
							}
							sbWith.Append(ConstStrings.SqlKeyWord_ENCRYPTION);
						}

						// The null-input option applies only to non-table functions. Example:
						// SchemaBinding set, not encrypted, scalar with NullOnNullInput gives
						// SqlKeyWord_SCHEMABINDING, then ", ", then
						// SqlKeyWord_RETURNS_NULL_ON_NULL_INPUT.
						if (!pt.IsTabled)
						{
							if (0 < sbWith.Length)
							{
								sbWith.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
							}
							sbWith.Append(pt.NullOnNullInput ? ConstStrings.SqlKeyWord_RETURNS_NULL_ON_NULL_INPUT : ConstStrings.SqlKeyWord_CALLED_ON_NULL_INPUT);
						}

						// The EXECUTE AS part is added from server major version 9 on, and never
						// for inline table-valued functions.
						if (scriptOptions.Versions.ServerVersion.Major >= 9 && !pt.ReturnValue.IsInlineTableValued)
						{
							if (0 < sbWith.Length)
							{
								sbWith.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
							}
							ScriptUtils.GetScriptExecAs(sbWith, scriptOptions, udfSqlObject.DatabaseVersionVal, pt.ExecuteContext, pt.ExecutePrincipalName);
						}

						if (0 < sbWith.Length)
						{
							sbCreateScript.Append(ConstStrings.SqlKeyWord_WITH).Append(ConstStrings.SqlDelimiter_Blank).Append(sbWith).AppendLine();
						}

						// CLR table-valued functions script their column ordering between the WITH
						// clause and AS.
						if(pt.CLRObject && pt.IsTabled)
						{
							pt.ReturnValue.GetScriptColumnOrdering(sbCreateScript, scriptOptions);
						}

						sbCreateScript.Append(ConstStrings.SqlKeyWord_AS).Append(ConstStrings.SqlDelimiter_Blank);
					}

					if (pt.CLRObject)
					{
						ScriptUtils.GetScriptExternalName(sbCreateScript, scriptOptions, udfSqlObject.DatabaseVersionVal, pt.AssemblyReferenceID);
					}
					else
					{
						sbCreateScript.AppendLine();

						// Inline table-valued bodies are written as they are; other T-SQL bodies
						// are wrapped in BEGIN and END.
						if (!pt.ReturnValue.IsInlineTableValued)
						{
							sbCreateScript.AppendLine(ConstStrings.SqlKeyWord_BEGIN);
						}

						sbCreateScript.Append(pt.Body);

						if (!pt.ReturnValue.IsInlineTableValued)
						{
							sbCreateScript.AppendLine().Append(ConstStrings.SqlKeyWord_END);
						}
					}
				}
				#endregion Create object code

				#region IF EXISTS
				// Inside the existence wrapper, the create text is quoted as a string and always
				// followed by a semicolon; otherwise a semicolon is appended only after CLR
				// statements.
				if (scriptOptions.CheckForExistenceEnabled)
				{
					sbScript.Append(DoeUtils.EncloseInScriptString(sbCreateScript.ToString()));
					ScriptUtils.AppendSemicolumn(sbScript, scriptOptions);
				}
				else
				{
					sbScript.Append(sbCreateScript.ToString());
					if (pt.CLRObject)
					{
						ScriptUtils.AppendSemicolumn(sbScript, scriptOptions);
					}
				}

				// The GO separator follows every create or alter statement.
				ScriptUtils.AppendGo(sbScript, scriptOptions);
				#endregion IF EXISTS
			}

			#region Parameters/Columns Description
			// Extended-property scripts are skipped on Azure, matching the loader flags
			// FilterTrlsMaskForProvider removes there.
			if (!scriptOptions.SSPlatforms.IsAzure)
			{
				var udfCLRPropertiesDataOriginal = udfSqlObject.PropertiesOriginal;

				// An Alter without original properties has nothing to compare against, so no
				// extended-property script is written for it.
				if (EnumActionType.Alter != udfSqlObject.ActionType
					|| null != udfCLRPropertiesDataOriginal)
				{
					// The original parameters are passed only for an Alter without a type change.
					// After DROP and CREATE, passing null makes every current property be scripted
					// again, because dropping the object removes its extended properties.
					ParameterPropertiesOld.GetScriptParametersExtendedProperties(
						sbScript,
						pt.Parameters.Cast<ParameterPropertiesOld>(),
						(EnumActionType.Alter == udfSqlObject.ActionType && null != udfCLRPropertiesDataOriginal && !bIsTypeChanged) ? udfCLRPropertiesDataOriginal.Parameters.Cast<ParameterPropertiesOld>() : null,
						udfSqlObject.ObjectType,
						pt.ObjectId.ObjectName,
						pt.ObjectId.SchemaName,
						pt.ObjectId.DatabaseName,
						udfSqlObject.ActionType,
						udfSqlObject._iconnection,
						scriptOptions);

					UDFReturnValue.GetScriptColumnsExtendedProperties(
						sbScript,
						pt.ReturnValue.ColumnProperties.Cast<ColumnProperties2>(),
						(EnumActionType.Alter == udfSqlObject.ActionType && null != udfCLRPropertiesDataOriginal && !bIsTypeChanged) ? udfCLRPropertiesDataOriginal.ReturnValue.ColumnProperties.Cast<ColumnProperties2>() : null,
						pt.ObjectId.ObjectName,
						pt.ObjectId.SchemaName,
						pt.ObjectId.DatabaseName,
						udfSqlObject.ActionType,
						udfSqlObject._iconnection,
						scriptOptions);
				}
			}
			#endregion Parameters/Columns Description

			// For the encrypted stub case under AlterBodyScript, everything scripted so far is
			// moved into a comment below a localized encrypted-object line.
			if (!bIsNonStubScript && scriptOptions.AlterBodyScript)
			{
				#region Clear alter script for the encrypted object
				// The text is captured before the builder is emptied, because Length = 0 discards
				// the contents.
				string szEncryptedCode = sbScript.ToString();
				sbScript.Length = 0;
				sbScript.AppendLine(Strings.GetLocalizedName(ConstStrings.EncryptedObject));
				ScriptUtils.GetScriptConvertToComments(sbScript, ScriptUtils.ConvertToScriptingOptions(scriptOptions), new string[] { Environment.NewLine, szEncryptedCode, Environment.NewLine });
				#endregion 
			}
		}

		/// <summary>
		/// Gets the script that drop UDF.
		/// </summary>
		/// <param name="udfSqlObject"></param>
		/// <param name="sbScript">Script</param> 
		/// <param name="scriptOptions">Options</param>
		public static StringBuilder GetScriptDrop(UDFSqlObject udfSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			// Names the object through PropertiesTarget, so the current schema and name are
			// dropped, followed by a semicolon and GO as the options allow.
			var udfCLRPropertiesData = udfSqlObject.PropertiesTarget;
			sbScript.Append(ConstStrings.SqlKeyWord_DROP).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_FUNCTION);
			sbScript.Append(ConstStrings.SqlDelimiter_Blank);
			sbScript.Append(DoeUtils.EncloseInSquareBrackets(udfCLRPropertiesData.ObjectId.SchemaName, udfCLRPropertiesData.ObjectId.ObjectName));
			ScriptUtils.AppendSemicolumnAndGo(sbScript, scriptOptions);
			return sbScript;
		}

		/// <summary>
		/// Appends the existence check clause of the object.
		/// </summary>
		/// <param name="sb">String builder to append If Exists clause into</param>
		/// <param name="dbObjectIDStruct">Database object id structure</param>
		/// <param name="ssSqlPlatforms">MSSQL platform attributes</param>
		public static StringBuilder GetIfExistsClause(StringBuilder sb, DBObjectIDStruct dbObjectIDStruct, SSSqlPlatforms ssSqlPlatforms)
		{
			// IF exists (SELECT * from sysobjects where id = object_id('[dbo].[proc_name]')
			// and type in ('P', 'FN', 'TF', 'IF', 'AF', 'FS', 'FT'))

			sb.Append(ConstStrings.SqlDelimiter_RoundOpen);
			// The existing comment above shows the intended shape; from 2005 on, the catalog view
			// and its object_id column are used, and older servers get dbo.sysobjects and id.
			sb.Append(ConstStrings.SELECT_ASTERISK_FROM).Append(ConstStrings.SqlDelimiter_Blank);

			if (ssSqlPlatforms.Is2005OrLater)
				sb.Append(ConstStrings.SqlPrincipal_sys_objects);
			else
				sb.Append(ConstStrings.SqlPrincipal_dbo_sysobjects);

			sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_WHERE).Append(ConstStrings.SqlDelimiter_Blank);
			if (ssSqlPlatforms.Is2005OrLater)
				sb.Append(ConstStrings.SqlSysColumnName_object_id);
			else
				sb.Append(ConstStrings.SqlSysColumnName_id);

			sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
			sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_OBJECT_ID).Append(ConstStrings.SqlDelimiter_RoundOpen);
			// The schema-qualified, bracketed name is passed to OBJECT_ID as a quoted string.
			sb.Append(DoeUtils.EncloseInScriptString(DoeUtils.EncloseInSquareBrackets(dbObjectIDStruct.SchemaName, dbObjectIDStruct.ObjectName)));
			sb.Append(ConstStrings.SqlDelimiter_RoundClose).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_AND);

			sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlSysColumnName_type).Append(ConstStrings.SqlDelimiter_Blank);
			sb.Append(ConstStrings.SqlKeyWord_IN).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_RoundOpen);
			// The list of accepted type codes comes from ScriptUtils for this object id and
			// platform, inside the parentheses opened after IN.
			ScriptUtils.GetScriptTypeStringsList(sb, dbObjectIDStruct, ssSqlPlatforms).Append(ConstStrings.SqlDelimiter_RoundClose);

			sb.Append(ConstStrings.SqlDelimiter_RoundClose);
			return sb;
		}

		/// <summary>
		/// Appends ANSI Nulls and Quoted Identifier script to the string builder
		/// </summary>
		/// <param name="sb">String Builder</param>
		/// <param name="udfSqlObject">UDF SQL Object</param>
		/// <param name="scriptOptions">Script Options</param>
		public static StringBuilder GetAnsiNullsQuotedIdentifierScript(StringBuilder sb, UDFSqlObject udfSqlObject, ScriptOptions scriptOptions)
		{
			// Both settings come from the target properties, which are false when the loader
			// returned no value.
			sb.Append(ScriptUtils.GetAnsiNullQuotedIdentifierScript(udfSqlObject.PropertiesTarget.AnsiNulls, udfSqlObject.PropertiesTarget.QuotedIdentifier, scriptOptions));
			return sb;
		}

		/// <summary>
		/// Returns false only for a T-SQL function with an encrypted target in CreateLike, or in
		/// Alter with AlterBodyScript, when there is no original or the original is also encrypted
		/// with an ordinally equal body. A new body typed over an encrypted object stays true.
		/// </summary>
		private static bool IsNonStubScript(UDFSqlObject udfSqlObject, ScriptOptions scriptOptions)
		{
			bool isNonStubScript = true;

			// && binds tighter than ||, so AlterBodyScript is required only for Alter, not for
			// CreateLike.
			if (EnumActionType.CreateLike == udfSqlObject.ActionType ||//Create Like, encrypted body will not be copied
				EnumActionType.Alter == udfSqlObject.ActionType && scriptOptions.AlterBodyScript) // Getting alter body script, forced to show real body
			{
				UDFCLRPropertiesData udfCLRPropertiesData1 = udfSqlObject.PropertiesTarget;
				if (!udfCLRPropertiesData1.CLRObject)
				{
					UDFCLRPropertiesData udfCLRPropertiesData2 = udfSqlObject.PropertiesOriginal;
					// getting script for object with the encrypted or subsequent new body 
					if (udfCLRPropertiesData1.IsEncrypted)
					{
						if (null == udfCLRPropertiesData2 || (udfCLRPropertiesData2.IsEncrypted && 0 == DoeUtils.CompareOrdinalStrings(udfCLRPropertiesData1.Body, udfCLRPropertiesData2.Body, false)))
						{
							// getting script for object with the same encrypted body or subsequent new encrypted object, DO NOT need to show real body
							isNonStubScript = false;
						}
					}
				}
			}

			return isNonStubScript;
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The connection reference is dropped only on explicit disposal; base disposal runs in
			// both cases.
			if (disposing)
			{
				_iconnection = null;
			}
			base.Dispose(disposing);
		}
		#endregion Scripts
	}
}
