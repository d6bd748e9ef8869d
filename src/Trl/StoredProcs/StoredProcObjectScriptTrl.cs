/*
 * Produces the creation script for a stored procedure through a workflow-driven load, optionally
 * preceded by scripts for the user-defined data types its parameters use and the rules and
 * defaults bound to those types. The load workflow gets one sequence named after the SPSqlObject
 * task. GetInitialData queues an SPSqlObject for the base stored-procedure trl's location, and
 * GetSqlObject reads the loaded object back from that sequence's first child activity.
 * GetScriptFromDoeObject then writes rules, then defaults, then the data types, then the
 * procedure, and attaches a separate ANSI_NULLS/QUOTED_IDENTIFIER script. The procedure's identity
 * comes from the parsed trl path: database in Schema, owner in Extra[1], name in DatabaseObject.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Quest.Toad.Common.Activities;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Defaults;
using Quest.Toad.SqlServer.Doe.Rules;
using Quest.Toad.SqlServer.Doe.StoredProcs;
using Quest.Toad.SqlServer.Doe.UDT;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Activities;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
	/// <summary>
	/// This is the same as other DOE trl object, except it also scripts the Uddt for parameter.
	/// <para/>as well as the referencing Uddt.
	/// </summary>
	public sealed class StoredProcObjectScriptTrl : BaseSqlObjectScriptTrl<SPSqlObject, SPProperties>
	{
		#region data members
		/// <summary>
		/// Tasks the has to be performed to get data from database
		/// </summary>
		[Flags]
		public enum EnumTasks
		{
			/// <summary>
			/// None serves as the no-match value in GetInitialData; SPSqlObject is the only load
			/// task.
			/// </summary>
			None = 0x00,
			/// <summary>
			/// Retrieves data for current stored procedure. <para/>As well as referencing UDDT if applicable 
			/// </summary>
			SPSqlObject = 0x01,
		}
		#endregion
		#region Instantiation
		/// <summary>
		/// Create instance
		/// </summary>
		/// <param name="trlPath">Model object for current instance</param>
		/// <param name="iconn">IConnection object which will be used by trl object</param>
		public StoredProcObjectScriptTrl(string trlPath, IConnection iconn)
			: base(trlPath,iconn)
		{
		}
		#endregion
		#region BaseSqlObjectScriptTrl overrides

		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.GetWorkflowParameters"/>
		/// </summary>
		/// <param name="scriptOptions"></param>
		/// <param name="typeWorkflow"></param>
		/// <param name="enumMaskToLoad"></param>
		protected override void GetWorkflowParameters(ScriptOptions scriptOptions,
			out Type typeWorkflow, out Enum enumMaskToLoad)
		{
			// Both outputs are fixed; scriptOptions plays no part in the choice.
			typeWorkflow = typeof(SPObjectsLoadActivity);
				enumMaskToLoad = EnumTasks.SPSqlObject;
		}
		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.OnBeforeWorkflowInitialize"/>
		/// </summary>
		/// <param name="workflowRuntime"></param>
		/// <param name="dicsoPropertiesValues"></param>
		protected override void OnBeforeWorkflowInitialize(WorkflowRuntime workflowRuntime,
			Dictionary<string, object> dicsoPropertiesValues)
		{
			base.OnBeforeWorkflowInitialize(workflowRuntime, dicsoPropertiesValues);
			// The sequence is named with EnumTasks.SPSqlObject.ToString(), the same name
			// GetSqlObject looks up and GetInitialData matches, so the three must stay in step.
			SequentialWorkflowActivity scriptActivity =
				(SequentialWorkflowActivity)dicsoPropertiesValues[LoadSqlObjectActivity.ScriptWorkflowProperty.Name];
			scriptActivity.Activities.Add(new SequenceActivity(EnumTasks.SPSqlObject.ToString()));
		}

		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.GetSqlObject"/>
		/// </summary>
		/// <param name="ePar"></param>
		/// <returns></returns>
		protected override SPSqlObject  GetSqlObject(WorkflowCompletedEventArgs ePar)
		{
			SPSqlObject scriptEnteredSPSqlObject = null;
			// Takes the first child of the named sequence and expects it to be a
			// SqlObjectScriptActivity; any other type makes the cast throw.
			SqlObjectScriptActivity sqlObjectScriptActivity
				= (SqlObjectScriptActivity)((CompositeActivity)ScriptData.GetActivityByName(EnumTasks.SPSqlObject.ToString())).Activities[0];
			scriptEnteredSPSqlObject = (SPSqlObject)sqlObjectScriptActivity.SqlObject;
			return scriptEnteredSPSqlObject;
		}

		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.GetInitialData"/>
		/// </summary>
		/// <param name="workflowInstance"></param>
		/// <param name="sEnumValueName"></param>
		/// <param name="idicUserData"></param>
		/// <returns></returns>
		protected override System.Collections.IList GetInitialData(WorkflowInstance workflowInstance, string sEnumValueName, System.Collections.IDictionary idicUserData)
		{
			// The base gets the first chance; a non-null list from it is returned unchanged.
			System.Collections.IList list = base.GetInitialData(workflowInstance, sEnumValueName, idicUserData);
			if (list != null)
			{
				return list;
			}
			EnumTasks enumTasks = EnumTasks.None;
			// Maps the name to a task by comparing each enum value's ToString. Example:
			// "SPSqlObject" selects EnumTasks.SPSqlObject; an unknown name leaves None and nothing
			// is queued.
			foreach (EnumTasks enumOneTask in Enum.GetValues(enumTasks.GetType()))
			{
				if (sEnumValueName == enumOneTask.ToString())
				{
					enumTasks = enumOneTask;
					break;
				}

			}
			if (enumTasks != EnumTasks.None)
			{
				switch (enumTasks)
				{
					case EnumTasks.SPSqlObject:
						// Queues a new SPSqlObject at the base stored-procedure trl's location
						// with the CreateLike action for the workflow to load.
						EnqueueLoadingId(
							workflowInstance, 
							sEnumValueName, 
							(ITrlSourceAsynchronous)new SPSqlObject(((StoredProcTrl)(BaseTrl)).Location, EnumActionType.CreateLike)
							);
						break;
				}
			}
			// On this path list is always null, since a non-null base result returned earlier.
			return list;
		}
		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.GetScriptFromDoeObject"/>
		/// </summary>
		/// <param name="scriptOptions"></param>
		/// <returns></returns>
		protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
		{
			StringBuilder sbScript = new StringBuilder();
			// When data-type scripting is on, bindings, rules and defaults are forced on too.
			if (scriptOptions.ScriptUddtsEnabled)
			{
				scriptOptions.BindingsEnabled = true;
				scriptOptions.ScriptRulesEnabled = true;
				scriptOptions.ScriptDefaultsEnabled = true;
				List<DbObject> listUdtsParameter = new List<DbObject>();
				List<DbObject> listRules = new List<DbObject>();
				List<DbObject> listDefaults = new List<DbObject>();
				// Collects each parameter type that is not a standard type, by owner and name,
				// through DbObject.AddObjectToList.
				foreach (ParameterProperties oneParameter in SqlObject.PropertiesTarget.Parameters)
				{
					if (!oneParameter.DataType.DataTypeStandardIndicator)
					{
						DbObject.AddObjectToList(listUdtsParameter, oneParameter.DataType.UdtOwner, oneParameter.DataType.UdtName);
					}
				}
				foreach (DbObject oneOneParameterUdtObject in listUdtsParameter)
				{
					// Loads each data type's properties to find its bound rule and default; either
					// is recorded only when both its name and owner are non-empty.
					UddtTrl uddtTrl = UddtTrl.GetUddtTrl(Connection, Parser.Schema, oneOneParameterUdtObject.ObjectOwner, oneOneParameterUdtObject.ObjectName);
					UdtProperties udtProperties = new UdtProperties(uddtTrl, Connection, EnumActionType.CreateLike);
					if (!string.IsNullOrEmpty(udtProperties.RuleName) && !string.IsNullOrEmpty(udtProperties.RuleOwner))
					{
						DbObject.AddObjectToList(listRules, udtProperties.RuleOwner, udtProperties.RuleName);
					}
					if (!string.IsNullOrEmpty(udtProperties.DefaultName) && !string.IsNullOrEmpty(udtProperties.DefaultOwner))
					{
						DbObject.AddObjectToList(listDefaults, udtProperties.DefaultOwner, udtProperties.DefaultName);
					}
				}
				// Always true at this point because of the assignment above; each rule's script is
				// appended on its own line.
				if (scriptOptions.ScriptRulesEnabled)
				{
					string ruleTrlLocation;
					RuleObjectScriptTrl rt ;
					foreach (DbObject oneForRuleReferencedObject in listRules)
					{
						ruleTrlLocation = RuleTrl.GetRuleTrlLocation(Connection, Parser.Schema, oneForRuleReferencedObject.ObjectOwner, oneForRuleReferencedObject.ObjectName);
						rt = RuleObjectScriptTrl.GetRuleObjectScriptTrl(ruleTrlLocation, Connection);
						sbScript.AppendLine(rt.GetScript(scriptOptions));
					}
				}
				// Rules are switched off once written, so the default, data-type and procedure
				// scripts that follow receive options with rules disabled.
				scriptOptions.ScriptRulesEnabled = false;
				if (scriptOptions.ScriptDefaultsEnabled)
				{
					// Bindings are saved and turned off while defaults are scripted, then
					// restored, so the data-type scripts run with bindings on.
					bool bBindingsEnabled = scriptOptions.BindingsEnabled;
					scriptOptions.BindingsEnabled = false;
					string defaultTrlLocation;
					DefaultObjectScriptTrl dt ;
					foreach (DbObject oneRulesReferencedObject in listDefaults)
					{
						defaultTrlLocation = DefaultTrl.GetDefaultTrlLocation(Connection, Parser.Schema, oneRulesReferencedObject.ObjectOwner, oneRulesReferencedObject.ObjectName);
						dt = DefaultObjectScriptTrl.GetDefaultObjectScriptTrl(defaultTrlLocation, Connection);
						sbScript.AppendLine(dt.GetScript(scriptOptions));
					}
					scriptOptions.BindingsEnabled = bBindingsEnabled;
				}
				// Defaults are switched off before the data-type and procedure scripts are
				// produced.
				scriptOptions.ScriptDefaultsEnabled = false;
				if (scriptOptions.ScriptUddtsEnabled)
				{
					string uddtTrlLocation ;
					UddtObjectScriptTrl ut;
					foreach (DbObject oneStoredProcParameterRefenceObject in listUdtsParameter)
					{
						uddtTrlLocation = UddtTrl.GetUddtTrlLocation(Connection, Parser.Schema, oneStoredProcParameterRefenceObject.ObjectOwner, oneStoredProcParameterRefenceObject.ObjectName);
						ut = UddtObjectScriptTrl.GetUddtObjectScriptTrl(uddtTrlLocation, Connection);
						sbScript.AppendLine(ut.GetScript(scriptOptions));
					}
				}
				// Data-type scripting is switched off before the procedure itself is scripted with
				// the same options object.
				scriptOptions.ScriptUddtsEnabled = false;
			}
			{
				// BitVector32 with mask 1 sets or clears the lowest bit of the format type to
				// ScriptForScriptPage. Example: format value 4 with ScriptForScriptPage true
				// becomes 5; value 5 with false becomes 4.
				System.Collections.Specialized.BitVector32 data = new System.Collections.Specialized.BitVector32((int)scriptOptions.ScriptFormatType);
				data[1] = scriptOptions.ScriptForScriptPage;
				scriptOptions.ScriptFormatType = (EnumScriptFormatTypes)data.Data;
				sbScript.AppendLine(SqlObject.GetScript(null, scriptOptions, null));
				
				// The builder is cleared after the ScriptClass is made and then reused to build
				// the ANSI_NULLS/QUOTED_IDENTIFIER script.
				ScriptClass scriptClass = new ScriptClass(sbScript);
				sbScript.Length = 0;
				scriptClass.AnsiNullsAndQIScript = SPSqlObject.GetAnsiNullsQuotedIdentifierScript(sbScript, SqlObject, scriptOptions).ToString();
				return scriptClass;
			}
		}

		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.GetIfExistsClause"/>
		/// </summary>
		/// <param name="sb"></param>
		/// <returns></returns>
		protected override StringBuilder GetIfExistsClause(StringBuilder sb)
		{
			// The existence check is built from the target object's id and platform.
			return SPSqlObject.GetIfExistsClause(sb, SqlObject.PropertiesTarget.ObjectId, SqlObject.PropertiesTarget.SSPlatforms);
		}
		
		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.BaseTrl"/>
		/// </summary>
		public override ITrl BaseTrl
		{
			// Resolved on every get through StoredProcTrl.GetTrl using the database, owner and
			// procedure name taken from the parsed path.
			get { return StoredProcTrl.GetTrl(Connection,Parser.Schema, Parser.Extra[1], Parser.DatabaseObject); }
		}

		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.ObjectType"/>
		/// </summary>
		public override ToadObjectType ObjectType
		{
			get { return ToadObjectType.StoredProcedures; }
		}
		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.IsCLR"/>
		/// </summary>
		public override bool? IsCLR
		{
			// Read from the base trl's cached data; null means the value is not known.
			get { return ((StoredProcTrlData)((CachedTrl)BaseTrl).Data).IsCLRType; }
		}

		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.IsEncrypted"/>
		/// </summary>
		public override bool? IsEncrypted
		{
			get { return ((StoredProcTrlData)((CachedTrl)BaseTrl).Data).IsEncrypted; }
		}

		/// <summary>
		/// <see cref="BaseSqlObjectScriptTrl.ExtendedPropInfo"/>
		/// </summary>
		public override ExtendedPropsObjectInfo ExtendedPropInfo
		{
			get
			{
				ExtendedPropsObjectInfo extendedPropInfo = null;
				// Azure connections get null; others get procedure info for the connection
				// version, database, owner and name.
				if (!Utils.IsAzure(Connection))
				{
					extendedPropInfo = ExtendedPropsObjectInfo.GetProcedureInfo(Connection.Version, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
				}
				return extendedPropInfo;
			}
		}


		/// <summary>
		/// Returns True if script should return descrition information.<br />
		/// </summary>
		protected override bool IsNeedDescriptionScript { get { return true; } }

		#endregion
		#region instance methods
		/// <summary>
		/// Use this method instead of constructor to create tables script trl object.
		/// </summary>
		/// <param name="trlBaseObject">TrlPath without script command. For example "Databases/TEST/Owners/dbo/Tables/T1"</param>
		/// <param name="connection"></param> 
		/// <returns></returns>
		public static StoredProcObjectScriptTrl GetStoredProcObjectScriptTrl(string trlBaseObject, IConnection connection)
		{
			// The given base path is turned into the script trl's location before construction.
			string trlLocation = GetObjectScriptTrlLocation(trlBaseObject);
			return new StoredProcObjectScriptTrl(trlLocation, connection);
		}
		#endregion
	}
}
