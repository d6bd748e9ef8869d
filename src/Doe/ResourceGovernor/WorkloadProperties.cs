/*
 * Models a workload group for a property grid and turns it into CREATE or ALTER WORKLOAD GROUP
 * script. In Create mode the incoming Trl only supplies the pool name used in the USING clause. In
 * Alter mode the Trl is cast to WorkLoadChildTrl, every setting is loaded, and a cloned snapshot
 * is kept. Grid edits go through setters that quietly keep the old value on out-of-range input,
 * and Max_dop also gets a dropdown list from GetEditValuesList. GetScript picks the create or
 * alter builder by action, and each builder appends its own separator and resource governor
 * reconfigure.
 */
using System;
using System.ComponentModel;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using System.Collections;

namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    public class WorkloadProperties : BaseSqlObjectProperties, ICloneable
    {
        /// <summary>
        /// Snapshot of the loaded values, taken only in Alter mode; GetAlterScript compares against
        /// it.
        /// </summary>
        private WorkloadProperties _workLoadOriginal = null;
        private WorkLoadChildTrl _workLoadChildTrl = null;

        #region Fields

        private EnumActionType _actionType = EnumActionType.Create;
        private string _workloadName = string.Empty;
        /// <summary>
        /// Stored as text, as it comes from the Trl; the Importance property converts it to and
        /// from the enum.
        /// </summary>
        private string _importance = "Medium";
        private string _poolName = string.Empty;
        private int _request_max_memory_grant_percent;
        private int _request_max_cpu_time_sec;
        private int _request_memory_grant_timeout_sec;
        private int _max_dop;
        private int _group_max_requests;
        #endregion

        #region Properties

        [BrowsableAttribute(false)]
        public string WorkloadName
        {
            get { return this._workloadName; }
            set
            {
                this._workloadName = value;
            }
        }

        [PropertyOrderAttribute(10)]
        [GlobalizedCategoryAttribute("General")]
        [GlobalizedName("Importance")]
        public EnumImportance Importance
        {
            // The match is case-sensitive: "High" gives High, but "HIGH", null or any other text
            // falls back to Medium.
            get
            {
                EnumImportance importance = EnumImportance.Medium;
                string str;
                if ((str = _importance) != null)
                {
                    switch (str)
                    {
                        case "Low":
                            importance = EnumImportance.Low;
                            return importance;
                        case "Medium":
                            importance = EnumImportance.Medium;
                            return importance;
                        case "High":
                            importance = EnumImportance.High;
                            return importance;
                    }
                }

                return importance;



                
            }
            set
            {

                // Stores the enum member's name, which the getter maps back for Low, Medium and
                // High.
                _importance = value.ToString();
                
            }
        }

        [PropertyOrderAttribute(10)]
        [GlobalizedCategoryAttribute("General")]
        [GlobalizedName("CPU time (sec)")]
        public int Request_max_cpu_time_sec
        {
            get { return this._request_max_cpu_time_sec; }
            set
            {
                // Negative values are dropped without error and the old value stays; the server
                // takes any number of seconds.
                if(value >- 1)
                this._request_max_cpu_time_sec = value;
                
            }
        }

       
        [GlobalizedName("Memory grant %")]
        [GlobalizedCategoryAttribute("General")]
        [PropertyOrderAttribute(10)]
        [Editor(typeof(FillFactorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Request_max_memory_grant_percent
        {
            get { return this._request_max_memory_grant_percent.ToString(); }
            set 
            {
                int temp;
                // As with the pool percentages, non-numeric text and values outside 0..100 are
                // ignored: "75" is stored, "101" is not.
                if(!int.TryParse(value,out temp))
                    return;
                
                if(temp<101 && temp> -1)
                this._request_max_memory_grant_percent = temp;
                
            }
        }

        [GlobalizedName("Group max requests")]
        [GlobalizedCategoryAttribute("General")]
        [PropertyOrderAttribute(10)]
        public int Group_max_requests
        {
            get { return this._group_max_requests; }
            set
            {
                // Only negative values are dropped; the server takes any number of requests.
                if(value > -1)
                {
                    _group_max_requests = value;
                }
                
            }
        }

        [GlobalizedCategoryAttribute("General")]
        [PropertyOrderAttribute(10)]
        [Editor(typeof(ContextDropDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedName("Degree of parallelism")]
        public string Max_dop
        {
            get { return this._max_dop.ToString(); }
            set
            {
                int temp;
                // Accepts any integer from 0 through 100 typed into the field, not only the values
                // offered by the dropdown: "3" is stored, while "-1" or "200" is not.
                if (!int.TryParse(value, out temp))
                    return;

                if(temp<101 && temp> -1)
                this._max_dop = temp;
                
            }
        }

        /// <summary>
        /// Supplies the list for the ContextDropDownEditor on Max_dop: 0 and the powers of two up
        /// to 64, with ObjectValue holding the current value as text. Any other property name gets
        /// null.
        /// </summary>
        public override EditorData GetEditValuesList(string propertyName)
        {
            EditorData result = new EditorData();
            result.ValuesList = new ArrayList();

            if(propertyName == "Max_dop")
            {
                result.ValuesList.Add("0");
                result.ValuesList.Add("1");
                result.ValuesList.Add("2");
                result.ValuesList.Add("4");
                result.ValuesList.Add("8");
                result.ValuesList.Add("16");
                result.ValuesList.Add("32");
                result.ValuesList.Add("64");

                // Max_dop is already a string, so ToString returns the same text.
                result.ObjectValue = this.Max_dop.ToString();
                return result;
            }
            else
                return null;
        }


        [GlobalizedCategoryAttribute("General")]
        [GlobalizedName("Grant time-out (sec)")]
        [PropertyOrderAttribute(10)]
        public int Request_memory_grant_timeout_sec
        {
            get { return this._request_memory_grant_timeout_sec; }
            set
            {
                // Only negative values are dropped; the server takes any number of seconds.
                if(value > -1)
                this._request_memory_grant_timeout_sec = value;
                
            }
        }

        #endregion
        public WorkloadProperties(ITrl trl, EnumActionType actionType)
		{
            this._actionType = actionType;
            // Both defaults are switched off, so what the grid shows and allows to be edited comes
            // from the explicit lists in CalculateVisible and CalculateEditable.
            this.DefaultEditable = false;
            this.DefaultVisible = false;
            if (this._actionType == EnumActionType.Create)
            {
                // For Create, only the Trl's Name is read, and it becomes the pool in the USING
                // clause; WorkloadName stays empty until it is set.
                _poolName = trl.Name;
            }
			if (this._actionType == EnumActionType.Alter)
			{
                // For Alter, the Trl must be a WorkLoadChildTrl. Its pool, workload name and six
                // settings are copied in before the snapshot is cloned, so the snapshot matches
                // what was loaded.
                _workLoadChildTrl = (trl as WorkLoadChildTrl) as WorkLoadChildTrl;
                _poolName = _workLoadChildTrl.PoolName;
                this._group_max_requests = this._workLoadChildTrl.Group_max_requests;
                this._max_dop = this._workLoadChildTrl.Max_dop;
                this._request_memory_grant_timeout_sec = this._workLoadChildTrl.Request_memory_grant_timeout_sec;
                this._request_max_cpu_time_sec = this._workLoadChildTrl.Request_max_cpu_time_sec;
                this._request_max_memory_grant_percent = this._workLoadChildTrl.Request_max_memory_grant_percent;
                this._importance = this._workLoadChildTrl.Importance;
                this._workloadName = this._workLoadChildTrl.WorkloadName;
                _workLoadOriginal = this.Clone()as WorkloadProperties;
			}
		}

        protected override void CalculateVisible()
        {
            SetVisible("Request_memory_grant_timeout_sec", true);
            SetVisible("Group_max_requests", true);
            SetVisible("Max_dop", true);
            SetVisible("Request_max_memory_grant_percent", true);
            SetVisible("Request_max_cpu_time_sec", true);
            SetVisible("Importance", true);
            // WorkloadName stays hidden while the six settings are shown, and then the base class
            // applies its own rules.
            SetVisible("WorkloadName", false);

            base.CalculateVisible();
        }

        protected override void CalculateEditable()
        {

            SetEditable("Request_memory_grant_timeout_sec", true);
            SetEditable("Group_max_requests", true);
            SetEditable("Max_dop", true);
            SetEditable("Request_max_memory_grant_percent", true);
            SetEditable("Request_max_cpu_time_sec", true);
            SetEditable("Importance", true);

            base.CalculateEditable();
        }

        #region ICloneable Members

        /// <summary>
        /// Copies fields directly, skipping the setters' checks, so the snapshot holds the loaded
        /// values exactly. The action, the child Trl and the visibility and editability defaults
        /// are not copied.
        /// </summary>
        public WorkloadProperties(WorkloadProperties workLoadProp)
        {
            this._poolName = workLoadProp._poolName;
            this._workloadName = workLoadProp._workloadName;
            this._group_max_requests = workLoadProp._group_max_requests;
            this._max_dop = workLoadProp._max_dop;
            this._request_memory_grant_timeout_sec = workLoadProp._request_memory_grant_timeout_sec;
            this._request_max_cpu_time_sec = workLoadProp.Request_max_cpu_time_sec;
            this._request_max_memory_grant_percent = workLoadProp._request_max_memory_grant_percent;
            this._importance = workLoadProp._importance;
        }
        public object Clone()
        {
            return new WorkloadProperties(this);
        }

        #endregion

        public string GetScript()
        {
            StringBuilder sbScript = new StringBuilder();

            // Any other action, such as CreateLike, falls through and returns an empty script.
            if (this._actionType == EnumActionType.Create)
            {
                GetCreateScript(sbScript);

            }

            else if (this._actionType == EnumActionType.Alter)
            {
                //alter
                GetAlterScript(sbScript);


            }
            return sbScript.ToString();
        }

        private void GetAlterScript(StringBuilder sbScript)
        {
            StringBuilder sbAlter = new StringBuilder();
            // A difference in any one of the six settings rewrites all six. Names and pool are not
            // compared, so changing only those yields no script. Example: changing max_dop from 0
            // to 4 writes importance, max_dop, group_max_requests and the three request settings.
            if (_importance != _workLoadOriginal._importance || _max_dop != _workLoadOriginal._max_dop ||
                _request_max_cpu_time_sec != this._workLoadOriginal._request_max_cpu_time_sec ||
                _request_max_memory_grant_percent != this._workLoadOriginal._request_max_memory_grant_percent ||
                _request_memory_grant_timeout_sec != this._workLoadOriginal._request_memory_grant_timeout_sec ||
                _group_max_requests != this._workLoadOriginal._group_max_requests)
            {
                // Importance is written from the stored text here, whereas the Create builder
                // writes it through the enum property, so text the getter does not recognise
                // appears unchanged here.
                sbAlter.AppendLine().AppendFormat("importance = {0},", _importance);
                sbAlter.AppendLine().AppendFormat("max_dop = {0},", _max_dop);
                sbAlter.AppendLine().AppendFormat("group_max_requests = {0},", _group_max_requests);

                sbAlter.AppendLine().AppendFormat("request_max_cpu_time_sec = {0},", this._request_max_cpu_time_sec);
                sbAlter.AppendLine().AppendFormat("request_max_memory_grant_percent = {0},", this._request_max_memory_grant_percent);
                sbAlter.AppendLine().AppendFormat("request_memory_grant_timeout_sec = {0}", this._request_memory_grant_timeout_sec);


            }

            // Nothing changed, so the method returns before writing the header, separator or
            // reconfigure, and GetScript yields an empty string.
            if (sbAlter.Length == 0)
                return;

            sbScript.AppendFormat("ALTER WORKLOAD GROUP {0} WITH ", DoeUtils.EncloseInSquareBrackets(WorkloadName));
            sbScript.AppendLine();
            sbScript.Append("( ");
            sbScript.Append(sbAlter);
            sbScript.AppendLine();
            sbScript.AppendLine(") ");

            // The reconfigure line follows the separator that AppendGo adds for the current
            // options, and gets another separator after it.
            ScriptUtils.AppendGo(sbScript, ScriptOptions);

            sbScript.AppendLine();

            sbScript.AppendLine(this.AppendReconfigureClause());
            ScriptUtils.AppendGo(sbScript, ScriptOptions);


        }


        

        /// <summary>
        /// Create writes every setting unconditionally, with 0 and Medium for untouched values; the
        /// WITH list is followed by USING with the pool name taken in the constructor.
        /// </summary>
        private void GetCreateScript(StringBuilder sbScript)
        {
            sbScript.AppendFormat("CREATE WORKLOAD GROUP {0} WITH ", DoeUtils.EncloseInSquareBrackets(WorkloadName));
            sbScript.AppendLine();
            sbScript.Append("( ");
            sbScript.AppendLine().AppendFormat("group_max_requests = {0},", this.Group_max_requests);
            // The enum's ToString gives the member name, such as Medium, which is written
            // unquoted.
            sbScript.AppendLine().AppendFormat("importance = {0},", this.Importance);
            sbScript.AppendLine().AppendFormat("max_dop = {0},", this.Max_dop);
            sbScript.AppendLine().AppendFormat("request_max_cpu_time_sec = {0},", this.Request_max_cpu_time_sec);
            sbScript.AppendLine().AppendFormat("request_max_memory_grant_percent = {0},", this.Request_max_memory_grant_percent);
            sbScript.AppendLine().AppendFormat("request_memory_grant_timeout_sec = {0}", Request_memory_grant_timeout_sec);


            sbScript.AppendLine();
            sbScript.AppendLine(") ");
            //close create workload
            sbScript.AppendFormat("USING {0}", DoeUtils.EncloseInSquareBrackets(this._poolName));
            sbScript.AppendLine();

            ScriptUtils.AppendGo(sbScript, ScriptOptions);


            sbScript.AppendLine();
            sbScript.AppendLine(AppendReconfigureClause());
            ScriptUtils.AppendGo(sbScript, ScriptOptions);

        }
        /// <summary>
        /// Returns a fixed statement that already ends in a semicolon, so both builders append it
        /// with AppendLine and add no terminator of their own.
        /// </summary>
        private string AppendReconfigureClause()
        {
            return "ALTER RESOURCE GOVERNOR RECONFIGURE;";
        }
    }
}
