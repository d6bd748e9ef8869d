/*
 * Exposes the SQL Server Agent job history settings as globalized property-grid entries, loaded
 * from the server through the Trl classes of the given AgentPropertiesMain. The constructor reads
 * the values at once. RereadValues fills them again, or sets them to zero and false when the Agent
 * service is not running. Edits go through the string-typed Browsable properties, which clamp the
 * numbers, keep the two limits consistent and raise OnPropertiesUpdated. GetScript compares the
 * current values with the HistoryProperties of the original AgentPropertiesMain and turns the
 * differences into one sp_set_sqlagent_properties call, while Refresh reloads only the current log
 * size.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.AgentProperties;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class HistoryProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Used without a null check everywhere except the IConnection getter, so the constructor
        /// needs a non-null value whose ServiceStartupAccountProperties is already available.
        /// </summary>
        private readonly AgentPropertiesMain _agentPropertiesMain;

        /// <summary>
        /// Row count of the job history log on the server, filled by RereadValues and Refresh and
        /// shown read-only in the grid.
        /// </summary>
        private int _currentJobHistoryLogSizeRows;
        private bool _limitSizeLog;
        /// <summary>
        /// After any edit through the Browsable string properties, the per-job limit is never
        /// larger than the total log limit.
        /// </summary>
        private int _maximumLogSizeRows;
        private int _maximumRowsPerJob;

        public HistoryProperties(AgentPropertiesMain agentPropertiesMain)
        {
            _agentPropertiesMain = agentPropertiesMain;
            // Loads the values right away, so the service state of agentPropertiesMain must be
            // readable during construction.
            RereadValues();
        }

        [Browsable(false)]
        public IConnection IConnection
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (_agentPropertiesMain != null)
                    return _agentPropertiesMain.IConnection;
                return null;
            }
        }

        #region Browsable properties

        [GlobalizedCategory("History")]
        [GlobalizedName("Current job history log size (in rows)")]
        [PropertyOrder(10)]
        [ReadOnly(true)]
        public int CurrentJobHistoryLogSizeRows
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _currentJobHistoryLogSizeRows; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _currentJobHistoryLogSizeRows = value; }
        }

        [GlobalizedCategory("History")]
        [GlobalizedName("Limit size of job history log")]
        [PropertyOrder(20)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool LimitSizeLogIndicator
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _limitSizeLog; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _limitSizeLog = value;
                // Each change raises OnPropertiesUpdated, including the assignment made while
                // RereadValues loads values.
                notifyAboutChanges();
            }
        }

        /// <summary>
        /// Integer form used by RereadValues and GetScript; unlike the string property it applies
        /// no range check and does not adjust the per-job limit.
        /// </summary>
        [Browsable(false)]
        public int MaximumLogSizeRows
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _maximumLogSizeRows; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _maximumLogSizeRows = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("History")]
        [GlobalizedName("Maximum job history log size (in rows)")]
        [PropertyOrder(30)]
        public string MaximumLogSizeRowsBrowsable
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _maximumLogSizeRows.ToString(); }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // The current value is passed as the second argument of the conversion, and the
                // result is then clamped to 2..999999, so 1 becomes 2 and 1500000 becomes 999999.
                int retVal = DoeUtils.ConvertToInt(value, _maximumLogSizeRows);

                if (retVal < 2)
                    retVal = 2;

                if (retVal > 999999)
                    retVal = 999999;

                _maximumLogSizeRows = retVal;
                // Lowering the log limit pulls the per-job limit down with it: a log limit of 500
                // with a per-job limit of 1000 leaves both at 500.
                if (_maximumRowsPerJob > _maximumLogSizeRows)
                    _maximumRowsPerJob = _maximumLogSizeRows;

                notifyAboutChanges();
            }
        }

        [Browsable(false)]
        public int MaximumRowsPerJob
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _maximumRowsPerJob; }
            // Setting here neither clamps the value nor raises OnPropertiesUpdated.
            [System.Diagnostics.DebuggerStepThrough]
            set { _maximumRowsPerJob = value; }
        }

        [GlobalizedCategory("History")]
        [GlobalizedName("Maximum job history rows per job")]
        [PropertyOrder(40)]
        public string MaximumRowsPerJobBrowsable
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _maximumRowsPerJob.ToString(); }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                int retVal = DoeUtils.ConvertToInt(value, _maximumRowsPerJob);

                if (retVal < 2)
                    retVal = 2;

                if (retVal > 999999)
                    retVal = 999999;

                _maximumRowsPerJob = retVal;
                // Raising the per-job limit lifts the log limit instead: a per-job limit of 1500
                // with a log limit of 1000 leaves both at 1500.
                if (_maximumLogSizeRows < _maximumRowsPerJob)
                    _maximumLogSizeRows = _maximumRowsPerJob;

                notifyAboutChanges();
            }
        }

        #endregion

        protected override void CalculateEditable()
        {
            // While the Agent service is not running nothing is editable; while it runs, the two
            // size limits are editable only when LimitSizeLogIndicator is true.
            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                SetEditable("CurrentJobHistoryLogSizeRows", true);

                SetEditable("LimitSizeLogIndicator", true);
                SetEditable("MaximumLogSizeRowsBrowsable", LimitSizeLogIndicator);
                SetEditable("MaximumRowsPerJobBrowsable", LimitSizeLogIndicator);
            }
            else
                SetEditableAll(false);
        }

        protected override void CalculateVisible()
        {
            SetVisible("CurrentJobHistoryLogSizeRows", true);

            SetVisible("LimitSizeLogIndicator", true);
            SetVisible("MaximumLogSizeRowsBrowsable", true);
            SetVisible("MaximumRowsPerJobBrowsable", true);
        }

        public override EditorData GetEditValuesList(string propertyName)
        {
            EditorData editList = new EditorData();
            editList.ValuesList = new ArrayList();

            // Only the name CpuIdleDurationSecBrowsable gets a list, with the single entry 20;
            // every other name yields null.
            if (propertyName == "CpuIdleDurationSecBrowsable")
            {
                editList.ValuesList.Add("20");
                return editList;
            }

            return null;
        }

        private void notifyAboutChanges()
        {
            OnPropertiesUpdated(this, null);
        }

        public void RereadValues()
        {
            // When the service is stopped no Trl object is requested, and all four values become
            // zero or false.
            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                SqlAgentPropertiesTrl agentPropertiesTrl = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(_agentPropertiesMain.IConnection);
                SysJobHistoryLogSizeTrl histSizeTrl = SysJobHistoryLogSizeTrl.GetSysJobHistoryLogSizeTrl(_agentPropertiesMain.IConnection);

                // Assigning through the properties raises OnPropertiesUpdated for the flag and the
                // log limit, but not for the current size or the per-job limit.
                CurrentJobHistoryLogSizeRows = histSizeTrl.SysJobHistoryLogSize;
                LimitSizeLogIndicator = agentPropertiesTrl.LimitSizeLogIndicator;
                MaximumLogSizeRows = agentPropertiesTrl.MaximumLogSizeRows;
                MaximumRowsPerJob = agentPropertiesTrl.MaximumRowsPerJob;
            }
            else
            {
                CurrentJobHistoryLogSizeRows = 0;
                LimitSizeLogIndicator = false;
                MaximumLogSizeRows = 0;
                MaximumRowsPerJob = 0;
            }
        }

        public string GetScript()
        {
            // The baseline is the HistoryProperties of the original AgentPropertiesMain; only
            // differences from it are scripted.
            HistoryProperties originalHistoryProperties = _agentPropertiesMain.OriginalAgentPropertiesMain.HistoryProperties;

            StringBuilder retVal = new StringBuilder();
            StringBuilder scriptParams = new StringBuilder();

            // Switching the limit off is sent as @jobhistory_max_rows = '-1'; when the limit was
            // already off and stays off, nothing is added.
            if (LimitSizeLogIndicator != originalHistoryProperties.LimitSizeLogIndicator && !LimitSizeLogIndicator)
                DoeUtils.AppendToSBuilder(scriptParams, "@jobhistory_max_rows = '-1'");
            else if (LimitSizeLogIndicator)
            {
                // With the limit on, each size is sent if the flag was just switched on or that
                // value differs. For example, with the flag already on, changing the per-job limit
                // from 100 to 200 adds only @jobhistory_max_rows_per_job = '200'.
                if (LimitSizeLogIndicator != originalHistoryProperties.LimitSizeLogIndicator || MaximumLogSizeRows != originalHistoryProperties.MaximumLogSizeRows)
                    DoeUtils.AppendToSBuilder(scriptParams, String.Format("@jobhistory_max_rows = '{0}'", MaximumLogSizeRows));

                if (LimitSizeLogIndicator != originalHistoryProperties.LimitSizeLogIndicator || MaximumRowsPerJob != originalHistoryProperties.MaximumRowsPerJob)
                    DoeUtils.AppendToSBuilder(scriptParams, String.Format("@jobhistory_max_rows_per_job = '{0}'", MaximumRowsPerJob));
            }

            // When there are no differences the result is an empty string; otherwise it is a
            // single EXEC line ending in a newline.
            if (scriptParams.Length > 0)
            {
                retVal.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties {0}", scriptParams.ToString());
                retVal.AppendLine();

                scriptParams.Length = 0;
            }

            return retVal.ToString();
        }

        public void Refresh()
        {
            // The cache of the returned object is invalidated before SysJobHistoryLogSize is read;
            // only the current log size is updated, and edited settings stay as they are.
            SysJobHistoryLogSizeTrl histSizeTrl = SysJobHistoryLogSizeTrl.GetSysJobHistoryLogSizeTrl(_agentPropertiesMain.IConnection);
            histSizeTrl.InvalidateCache();

            CurrentJobHistoryLogSizeRows = histSizeTrl.SysJobHistoryLogSize;
        }
    }
}
