/*
 * Produces the creation script for a view, loading the view's definition through a workflow.
 * GetWorkflowParameters picks ViewObjectsLoadActivity and the ViewSqlObject task, and
 * OnBeforeWorkflowInitialize adds a sequence named after that task. GetInitialData queues a new
 * ViewSqlObject for that sequence, and GetSqlObject reads the loaded object back from it; the task
 * name string ties these steps together. GetScriptFromDoeObject then joins the view script with
 * optional index and trigger scripts and builds the ANSI_NULLS/QUOTED_IDENTIFIER script
 * separately.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Quest.Toad.Common.Activities;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Activities;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.Trl.Views
{
	public class ViewObjectScriptTrl : BaseSqlObjectScriptTrl<ViewSqlObject, ViewProperties>
	{
        /// <summary>
        /// Flag values name the workflow tasks; their ToString names double as activity names and
        /// initial-data keys.
        /// </summary>
        [Flags]
        public enum EnumTasks
        {
            None = 0,
            ViewSqlObject = 1
        }
        public ViewObjectScriptTrl(string trlPath, IConnection iconn) : base( trlPath, iconn)
		{
		}


        protected override void GetWorkflowParameters(ScriptOptions scriptOptions, out Type typeWorkflow, out Enum enumMaskToLoad)
        {
            typeWorkflow = typeof(ViewObjectsLoadActivity);
            enumMaskToLoad = EnumTasks.ViewSqlObject;
        }

        protected override void OnBeforeWorkflowInitialize(WorkflowRuntime workflowRuntime, Dictionary<string, object> dicsoPropertiesValues)
        {
            base.OnBeforeWorkflowInitialize(workflowRuntime, dicsoPropertiesValues);
            SequentialWorkflowActivity wfScript = (SequentialWorkflowActivity)dicsoPropertiesValues[LoadSqlObjectActivity.ScriptWorkflowProperty.Name];
            wfScript.Activities.Add(new SequenceActivity(EnumTasks.ViewSqlObject.ToString()));
        }

        protected override ViewSqlObject GetSqlObject(WorkflowCompletedEventArgs ePar)
        {
            ViewSqlObject viewSqlObject = null;
			SqlObjectScriptActivity sqlObjectActivity =
                 (SqlObjectScriptActivity)((CompositeActivity)ScriptData.GetActivityByName(EnumTasks.ViewSqlObject.ToString())).Activities[0];
			viewSqlObject = (ViewSqlObject)sqlObjectActivity.SqlObject;
            return viewSqlObject;
        }

        protected override System.Collections.IList GetInitialData(WorkflowInstance workflowInstance, string sEnumValueName, System.Collections.IDictionary idicUserData)
        {
            System.Collections.IList baseIlistInitialData = base.GetInitialData(workflowInstance, sEnumValueName, idicUserData);
            // Data supplied by the base class wins; only when it returns null is the task name
            // matched here.
            if (baseIlistInitialData != null)
                return baseIlistInitialData;

            // Names that match no task leave None, which the switch ignores.
            EnumTasks enumTask = EnumTasks.None;
            foreach (EnumTasks taskToLoad in Enum.GetValues(enumTask.GetType()))
            {
                if (sEnumValueName == taskToLoad.ToString())
                {
                    enumTask = taskToLoad;
                    break;
                }
            }
            switch (enumTask)
            {
                case EnumTasks.ViewSqlObject:
                    {
                        EnqueueLoadingId(workflowInstance, sEnumValueName, new ViewSqlObject(this.BaseTrl.Location, EnumActionType.CreateLike));
                        break;
                    }
            }

            // At this point the base result was null, so null is returned; the ViewSqlObject
            // reaches the workflow only through EnqueueLoadingId.
            return baseIlistInitialData;
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            ScriptClass scriptClass = new ScriptClass();

            StringBuilder scriptBuilder = new StringBuilder();

            // Bit 0 of the format flags is overwritten with ScriptForScriptPage: format 4 with the
            // flag true becomes 5, and format 5 with it false becomes 4. The change is written
            // back into scriptOptions, so the index and trigger scripts below see it too.
            System.Collections.Specialized.BitVector32 valueOptions = new System.Collections.Specialized.BitVector32((int)scriptOptions.ScriptFormatType);

            valueOptions[1] = scriptOptions.ScriptForScriptPage;
            scriptOptions.ScriptFormatType = (EnumScriptFormatTypes)valueOptions.Data;
            scriptBuilder.AppendLine(SqlObject.GetScript(null, scriptOptions, null));

            if (scriptOptions.ScriptIndexesEnabled)
            {
                // Index TRLs are found under the base view location plus /INDEXES, and each index
                // contributes its own script.
                ViewIndexesTrl viewIndexesListTrl = new ViewIndexesTrl(this.BaseTrl.Location + "/INDEXES", this.Connection);
				foreach(ITrl trl in viewIndexesListTrl.GetTrls())
				{ 
					Indexes.IndexObjectScriptTrl indexhTrl = Indexes.IndexObjectScriptTrl.GetTrl(trl.Location, this.Connection);
					scriptBuilder.Append(indexhTrl.GetScript(scriptOptions));
				}
            }
            if (scriptOptions.ScriptTriggersEnabled)
            {
                // Triggers are looked up by database, owner and view name taken from the base
                // TRL's parser.
                Triggers.DMLTriggersTrl viewTriggerListTrl = Triggers.DMLTriggersTrl.GetTrl(
					this.BaseTrl.Connection,
					this.BaseTrl.Parser.Schema,
					this.BaseTrl.Parser.Extra[1],
					this.BaseTrl.Parser.DatabaseObject);
				foreach(ITrl trl in viewTriggerListTrl.GetTrls())
				{
					ViewTriggerObjectScriptTrl viewTriggerObjectScriptTrl = ViewTriggerObjectScriptTrl.GetViewTriggerObjectScriptTrl(trl.Location, this.Connection);
					scriptBuilder.Append(viewTriggerObjectScriptTrl.GetScript(scriptOptions));
				}
            }
            scriptClass.Script = scriptBuilder.ToString();
            // The builder is emptied before being handed on, so the view script already stored in
            // Script is not part of it.
            scriptBuilder.Length = 0;
            scriptClass.AnsiNullsAndQIScript =  ViewSqlObject.GetAnsiNullsQuotedIdentifierScript(scriptBuilder, this.SqlObject, scriptOptions).ToString();
            return scriptClass;
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.View; }
        }

        public override Quest.Toad.Trl.ITrl BaseTrl
        {
            // Each read builds a new ViewTrl from this location with Extra cut to its first two
            // entries.
            get 
            { 
				TrlParser parser = new TrlParser( Location);
				parser.Extra = new string[] {parser.Extra[0], parser.Extra[1]};//Since for the table have 3, we need to remove the third value.
				return new ViewTrl(parser.Trl, Connection);
			}
        }

        public override bool? IsEncrypted
        {
            get 
            { 
				// Each read creates a properties TRL to ask whether the view is encrypted.
				ViewPropertiesTrl viewPropertiesTrl = ViewPropertiesTrl.GetViewPropertiesTrl(Connection, base.Parser.Schema, base.Parser.Extra[1], base.Parser.DatabaseObject);
                return viewPropertiesTrl.IsEncrypted;
            }
        }

		public override ExtendedPropsObjectInfo ExtendedPropInfo
		{
			get
			{
                return ExtendedPropsObjectInfo.GetViewInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
			}
		}

		protected override bool IsNeedDescriptionScript
		{
			get
			{
				return true;
			}
		}

		public static ViewObjectScriptTrl GetViewObjectScriptTrl(string trlBaseObject, IConnection connection)
		{
			// The script TRL's location is derived from the base object's location.
			string path = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
			ViewObjectScriptTrl viewObjectScriptTrl = new ViewObjectScriptTrl(path, connection);
			return viewObjectScriptTrl;
		}

	}
}
