/*
 * Represents the scheduled job that populates one full-text catalog and produces its create, alter
 * or drop script. The constructor builds the job name from the population type and, for Optimize
 * only, a step script that reorganizes the catalog. It then looks for an existing job with that
 * exact name, switching to Alter when it finds one. GetScript drives a JobEditForm that is never
 * displayed to build the script. Schedules are added to and removed from the shared JobProperties,
 * and the Schedules property wraps them for callers.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Exceptions;

using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Jobs;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
    public sealed class FullTextCatalogJobProperties
    {
        /// <summary>
        /// Overwritten in the constructor, so this initial value is never observed.
        /// </summary>
        private EnumPopulationType _populationType = EnumPopulationType.Optimize;


        /// <summary>
        /// Each format takes the database and then the catalog name, so Full on database Sales and
        /// catalog Docs gives "Start Full Catalog Population on Sales.Docs". The job lookup uses
        /// this name.
        /// </summary>
        public static string FORMAT_FullTextCatalogJobFull = "Start Full Catalog Population on {0}.{1}";
        public static string FORMAT_FullTextCatalogJobOptimize = "Start Optimize Catalog Population on {0}.{1}";
        public static string FORMAT_FullTextCatalogJobIncremental = "Start Incremental Catalog Population on {0}.{1}";

        /// <summary>
        /// Starts as the server's job list Trl. If a job with the same name exists, it is replaced
        /// by that job's JobTrl, and ActionType and JobTrl depend on which of the two it holds.
        /// </summary>
        private ITrl _internalJobTrl;
        private JobProperties _jobProp;

        private string _jobName = string.Empty;
        private string _jobID = string.Empty;
        private string _description = string.Empty;
        private string _jobStep = string.Empty;
        private List<FullTextCatalogScheduleProperties> _scheduleListExternal;
        /// <summary>
        /// Starts true, so the first read of Schedules fills the wrapper list.
        /// </summary>
        private Boolean _scheduleListIsChanged = true;

        public FullTextCatalogJobProperties(ITrl trl, EnumPopulationType populationType, string objectDatabase, string objectName)
        {
            _scheduleListExternal = new List<FullTextCatalogScheduleProperties>();
            // setting populationType and jobName
            _populationType = populationType;
            // Full and Incremental leave the step empty, so GetScript adds no step for them.
            switch (_populationType)
            {
                case EnumPopulationType.Full:
                    _jobName = string.Format(FORMAT_FullTextCatalogJobFull, objectDatabase, objectName);
                    _jobStep = "";
                    break;
                case EnumPopulationType.Incremental:
                    _jobName = string.Format(FORMAT_FullTextCatalogJobIncremental, objectDatabase, objectName);
                    _jobStep = "";
                    break;
                // The step switches to the catalog's database with the options' change-database
                // script. It then issues ALTER FULLTEXT CATALOG with the name in square brackets,
                // followed by a semicolon only if the options call for one.
                case EnumPopulationType.Optimize:
                    _jobName = string.Format(FORMAT_FullTextCatalogJobOptimize, objectDatabase, objectName);

                    StringBuilder sb = new StringBuilder();
                    ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForDOE(trl.Connection);

                    ScriptUtils.GetScriptChangeDB(objectDatabase, sb, scriptOptions);

                    sb.AppendLine();
                    sb.AppendFormat("ALTER FULLTEXT CATALOG {0} REORGANIZE",
                        DoeUtils.EncloseInSquareBrackets(objectName));
                    ScriptUtils.AppendSemicolumn(sb, scriptOptions);
                    sb.AppendLine();

                    _jobStep = sb.ToString();

                    break;
            }

            // Uses the same wording for every population type. The application title is read from
            // Global.ApplicationTitle at construction.
            _description = string.Format("Scheduled optimization for full-text catalog {0} in database {1}." + Environment.NewLine + "Created by " + Quest.Toad.Util.Global.ApplicationTitle, objectName, objectDatabase);

            // setting _internalJobTrl
            _internalJobTrl = JobListTrl.GetJobListTrl(trl.Connection) as ITrl;
            // Until a matching job is found, the properties describe a new job bound to the job
            // list Trl.
            _jobProp = new JobProperties(_internalJobTrl, EnumActionType.Create, null);

            TrlCollection jobTrls = _internalJobTrl.GetTrls();
            foreach (JobTrl jobTrl in jobTrls)
            {
                // Matching is an exact, case-sensitive string comparison against the job name, and
                // the first match wins. The matched job's Parser.Schema becomes the ID, and its
                // properties are reloaded for Alter.
                if (jobTrl.Parser.DatabaseObject == _jobName)
                {
                    _jobID = jobTrl.Parser.Schema;
                    _internalJobTrl = jobTrl;
                    _jobProp = new JobProperties(_internalJobTrl as JobTrl, EnumActionType.Alter);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the script through an edit form that is never shown; an exception while building it
        /// reaches the caller, so a failure is not taken for an empty script.
        /// </summary>
        private string GetScript(EnumActionType actiontype)
        {
            string scr = string.Empty;

            // The form is used only to assemble the script. It is configured in code, never shown,
            // and disposed in the finally block even when building the script throws.
            JobEditForm frm = new JobEditForm();

            try
            {
                frm.CustomModeTag = JobEditForm.ViewSchedulesString;
                frm.SetTrl(_internalJobTrl);
                frm.Connection = _internalJobTrl.Connection;
                frm.ActionType = actiontype;
                frm.SetIcon(actiontype, 90);

                frm.ExternalInitialize();
                frm.SetJobProperties(_jobProp);

                frm.SetJobName(_jobName);
                frm.SetJobDescription(_description);
                frm.SetCategory("Full-Text");

                // A drop ignores the step and the schedules and asks the form only for its drop
                // script.
                if (actiontype == EnumActionType.Drop)
                {
                    scr = frm.GetDropScript();
                }
                else
                {
                    // The step is added only on Create, so an existing job keeps its own steps on
                    // Alter, and only once, as the job's properties keep it for the next script.
                    if ((actiontype == EnumActionType.Create) && (_jobStep.Length > 0) && (_jobProp.Steps.Count == 0))
                    {
                        frm.AddStep("Full-Text Indexing Step", _jobStep, true);
                    }
                    scr = frm.GetScript().ToString();
                }
            }
            finally
            {
                frm.Dispose();
            }

            return scr;
        }

        /// <summary>
        /// Wraps each schedule of the job properties with the population type, in their order, for
        /// callers inside the assembly. The list is cleared and rebuilt on every read while the
        /// change flag is set.
        /// </summary>
        internal List<FullTextCatalogScheduleProperties> Schedules
        {
            get
            {
                if (_scheduleListIsChanged)
                {
                    _scheduleListExternal.Clear();
                    foreach (ScheduleProperties scheduleProperty in _jobProp.Schedules)
                    {
                        _scheduleListExternal.Add(new FullTextCatalogScheduleProperties(_populationType, scheduleProperty));                    
                    }
                }

                return _scheduleListExternal;
            }
        }

        #region "Public Methods"

        public ITrl JobTrl
        {
            get
            {
                // With no existing job, the list Trl is returned only once at least one schedule
                // exists. Otherwise the result is null, which signals that there is nothing to
                // create.
                if (_internalJobTrl as JobTrl == null)
                {
                    if (_jobProp.Schedules.Count > 0)
                    {
                        return _internalJobTrl;
                    }
                    else
                    {
                        return null;
                    }
                }

                return _internalJobTrl;
            }
        }

        public EnumActionType ActionType
        {
            get
            {
                // A JobTrl is held only when the constructor found an existing job with the same
                // name.
                if (_internalJobTrl as JobTrl == null)
                {
                    return EnumActionType.Create;
                }
                else
                {
                    return EnumActionType.Alter;
                }
            }
        }
        public string ID
        {
            get
            {
                return _jobID;
            }
        }
        public string Name
        {
            get
            {
                return _jobName;
            }
        }
        public EnumPopulationType PopulationType
        {
            get { return _populationType; }
        }


        public string GenerateDropScript()
        {
            return GetScript(EnumActionType.Drop);
        }

        public string GenerateScript()
        {
            // Uses Create for a new job and Alter for an existing one, never Drop.
            return GetScript(this.ActionType == EnumActionType.Create ? EnumActionType.Create : EnumActionType.Alter);
        }
        #endregion

        #region Schedule Editing Functions

        /// <summary>
        /// Both edits go straight to the job properties used by GetScript, and they raise the flag
        /// that makes Schedules rebuild its wrappers.
        /// </summary>
        internal void AddSchedule(ScheduleProperties newSchedule)
        {
            _jobProp.Schedules.Add(newSchedule);
            _scheduleListIsChanged = true;
        }

        internal void RemoveSchedule(ScheduleProperties removedSchedule)
        {
            _jobProp.RemoveSchedule(removedSchedule);
            _scheduleListIsChanged = true;
        }

        #endregion
    }
}
