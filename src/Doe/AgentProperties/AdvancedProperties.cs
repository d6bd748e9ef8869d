/*
 * Holds the editable SQL Server Agent settings for event forwarding and the idle CPU condition as
 * a property-grid object, and turns edits into T-SQL. RereadValues loads the fields from the
 * server when the Agent service is running, or fixed defaults otherwise. The constructor calls it,
 * so the AgentPropertiesMain passed in must already have its service properties and connection.
 * CalculateEditable and GetEditValuesList drive the grid's editing and drop-down lists. GetScript
 * compares each value with the AdvancedProperties of OriginalAgentPropertiesMain and emits EXEC
 * calls only for settings that differ.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.GlobalizedProperties;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class AdvancedProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Parent object that supplies the connection, the service state and the unedited original
        /// used by GetScript.
        /// </summary>
        private AgentPropertiesMain _agentPropertiesMain;

        /// <summary>
        /// Backing list for ObjectServerNameItems, created in the constructor before RereadValues
        /// runs.
        /// </summary>
        private IList _ilstObjectServerNameItems;
        private bool _forwardEvents;
        private string _forwardServerName;
        private EnumEventType _enumEventType;
        private EnumSeverityLevel _severityLevel;

        private bool _defineIdleCpu;
        /// <summary>
        /// Percent threshold. The browsable string setter keeps it between 10 and 100, but
        /// RereadValues and the raw setter store any value.
        /// </summary>
        private int _cpuPercent;
        private int _cpuIdleDurationSec;

        public AdvancedProperties(AgentPropertiesMain agentPropertiesMain)
        {
            _ilstObjectServerNameItems = new ArrayList();
            _agentPropertiesMain = agentPropertiesMain;
            RereadValues();
        }

        [Browsable(false)]
        public Db.IConnection IConnection
        {
            get
            {
                // Returns null when no parent was given.
                if (_agentPropertiesMain != null)
                {
                    return _agentPropertiesMain.IConnection;
                }
                return null;
            }
        }

        [GlobalizedName("Forward events to a different server")]
        [GlobalizedCategory(" SQL Server Event Forwarding")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(10)]
        public bool ForwardEvents
        {
            set
            {
                // Raises the update notification on every assignment, even when the value is
                // unchanged, so RereadValues triggers it too.
                _forwardEvents = value;
                notifyAboutChanges();
            }
            get
            {
                return _forwardEvents;
            }
        }

        [GlobalizedName("Server name")]
        [GlobalizedCategory(" SQL Server Event Forwarding")]
        [Editor(typeof(ContextDropDownEditor), typeof(UITypeEditor))]
        [PropertyOrder(20)]
        public string ObjectServerName
        {
            set
            {
                // Notifies only when the name actually changes.
                if (_forwardServerName != value)
                {
                    _forwardServerName = value;
                    notifyAboutChanges();
                }
            }
            get
            {
                return _forwardServerName;
            }
        }

        [GlobalizedName("Events")]
        [GlobalizedCategory(" SQL Server Event Forwarding")]
        [PropertyOrder(30)]
        public EnumEventType EventType
        {
            // Setting the event type or the severity raises no update notification.
            set
            {
                _enumEventType = value;
            }
            get
            {
                return _enumEventType;
            }
        }

        [GlobalizedName("If the event severity is greater than or equal to")]
        [GlobalizedCategory(" SQL Server Event Forwarding")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        [PropertyOrder(40)]
        public EnumSeverityLevel SeverityLevel
        {
            set
            {
                _severityLevel = value;
            }
            get
            {
                return _severityLevel;
            }
        }

        [GlobalizedName("Define idle CPU condition")]
        [GlobalizedCategory("Idle CPU Condition")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(50)]
        public bool DefineIdleCPUCondition
        {
            set
            {
                _defineIdleCpu = value;
                notifyAboutChanges();
            }
            get
            {
                return _defineIdleCpu;
            }
        }

        /// <summary>
        /// Hidden from the grid; users edit the string wrapper CpuPercentBrowsable instead.
        /// </summary>
        [Browsable(false)]
        public int CpuPercent
        {
            set
            {
                _cpuPercent = value;
            }
            get
            {
                return _cpuPercent;
            }
        }

        [GlobalizedName("Average CPU usage falls below (%)")]
        [GlobalizedCategory("Idle CPU Condition")]
        [Editor(typeof(ContextDropDownEditor), typeof(UITypeEditor))]
        [PropertyOrder(60)]
        public string CpuPercentBrowsable
        {
            set
            {
                // The previous value is passed to DoeUtils.ConvertToInt as the fallback, and the
                // result is then clamped to 10..100. For example, a parsed 5 becomes 10 and 150
                // becomes 100.
                int prevValue = CpuPercent;
                CpuPercent = DoeUtils.ConvertToInt(value, prevValue);
                if (CpuPercent < 10)
                {
                    CpuPercent = 10;
                }
                if (CpuPercent > 100)
                {
                    CpuPercent = 100;
                }
            }
            get
            {
                return CpuPercent.ToString();
            }
        }

        public int CpuIdleDurationSec
        {
            set
            {
                _cpuIdleDurationSec = value;
            }
            get
            {
                return _cpuIdleDurationSec;
            }
        }

        [GlobalizedName("And remains below this level for (seconds)")]
        [GlobalizedCategory("Idle CPU Condition")]
        [Editor(typeof(ContextDropDownEditor), typeof(UITypeEditor))]
        [PropertyOrder(70)]
        public string CpuIdleDurationSecBrowsable
        {
            set
            {
                // Same pattern as CpuPercentBrowsable, but it writes the field directly and clamps
                // to 20..86400 seconds. A parsed 10 becomes 20 and 100000 becomes 86400.
                int prevValue = CpuIdleDurationSec;
                _cpuIdleDurationSec = DoeUtils.ConvertToInt(value, prevValue);
                if (_cpuIdleDurationSec > 86400)
                {
                    _cpuIdleDurationSec = 86400;
                }
                if (_cpuIdleDurationSec < 20)
                {
                    _cpuIdleDurationSec = 20;
                }
            }
            get
            {
                return _cpuIdleDurationSec.ToString();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList ObjectServerNameItems
        {
            set
            {
                if (_ilstObjectServerNameItems != value)
                {
                    _ilstObjectServerNameItems = value;
                }
            }
            get
            {
                return _ilstObjectServerNameItems;
            }
        }

        protected override void CalculateEditable()
        {
            // While the Agent service is running, the two toggles are always editable and each
            // dependent setting is editable only while its toggle is on. Otherwise the whole
            // object is read-only. The string names must match the property names exactly.
            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                SetEditable("ForwardEvents", true);
                SetEditable("ObjectServerName", ForwardEvents);
                SetEditable("EventType", ForwardEvents);
                SetEditable("SeverityLevel", ForwardEvents);

                SetEditable("DefineIdleCPUCondition", true);
                SetEditable("CpuPercentBrowsable", DefineIdleCPUCondition);
                SetEditable("CpuIdleDurationSecBrowsable", DefineIdleCPUCondition);
            }
            else
            {
                SetEditableAll(false);
            }
        }

        protected override void CalculateVisible()
        {
            // All seven grid properties are always visible; only their editability varies.
            SetVisible("ForwardEvents", true);
            SetVisible("ObjectServerName", true);
            SetVisible("EventType", true);
            SetVisible("SeverityLevel", true);

            SetVisible("DefineIdleCPUCondition", true);
            SetVisible("CpuPercentBrowsable", true);
            SetVisible("CpuIdleDurationSecBrowsable", true);
        }

        public override EditorData GetEditValuesList(string propertyName)
        {
            EditorData ed = new EditorData();
            ed.ValuesList = new ArrayList();

            if (propertyName == "CpuPercentBrowsable")
            {
                ed.ValuesList.Add("10");
                ed.ValuesList.Add("20");
                ed.ValuesList.Add("30");
                ed.ValuesList.Add("40");
                ed.ValuesList.Add("50");
                ed.ValuesList.Add("60");
                ed.ValuesList.Add("70");
                ed.ValuesList.Add("80");
                ed.ValuesList.Add("90");
                ed.ValuesList.Add("100");
                // Rounds the stored percent to the nearest ten using integer division so it
                // matches a list entry. For example, 34 gives 39/10*10 = 30, 35 gives 40, and 100
                // stays 100.
                ed.ObjectValue = ((CpuPercent + 5)/10*10).ToString();
                return ed;
            }

            if (propertyName == "CpuIdleDurationSecBrowsable")
            {
                ed.ValuesList.Add("20");
                ed.ValuesList.Add("60");
                ed.ValuesList.Add("120");
                ed.ValuesList.Add("300");
                ed.ValuesList.Add("600");
                ed.ValuesList.Add("900");
                ed.ValuesList.Add("1200");
                // The duration is shown unrounded, so a stored value such as 45 matches none of
                // the listed choices.
                ed.ObjectValue = CpuIdleDurationSec.ToString();
                return ed;
            }

            if (propertyName == "ObjectServerName")
            {
                // Lists the servers known to the connection, leaving out the one whose name equals
                // the connection's host name by exact string comparison.
                var list = DatabaseObjectsLoader.GetServers(_agentPropertiesMain.IConnection);

                foreach (var str in list)
                {
                    if (str.ServerName != IConnection.ConnectOptions.HostName)
                        ed.ValuesList.Add(str.ServerName);
                }
                return ed;
            }

            // Any other property has no drop-down list.
            return null;
        }

        private void notifyAboutChanges()
        {
            OnPropertiesUpdated(this, null);
        }

        private string getStoredProcedureOwner()
        {
            // Picks the schema that owns sp_MSsetalertinfo from the connection's major server
            // version: 9 or higher gives sys, lower gives dbo.
            return IConnection.Version.Major >= 9 ? "sys" : "dbo";
        }

        public void RereadValues()
        {
            // Reads the forwarding settings and Agent properties from the server only when the
            // Agent service is running. Otherwise every value is reset to fixed defaults.
            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                MSAlertInfoTrl msAlertInfo = MSAlertInfoTrl.GetMSAlertInfoTrl(_agentPropertiesMain.IConnection);
                SqlAgentPropertiesTrl sqlAgentProperty = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(_agentPropertiesMain.IConnection);
                ForwardEvents = msAlertInfo.ForwardEvents;
                // The forwarding server name is written to the field, so its setter's change
                // notification is skipped here. ForwardEvents and DefineIdleCPUCondition still
                // notify.
                _forwardServerName = msAlertInfo.ForwardServerName;
                EventType = msAlertInfo.EventType;
                SeverityLevel = msAlertInfo.SeverityLevel;
                DefineIdleCPUCondition = sqlAgentProperty.DefineIdleCPUCondition;
                // Assigned through the raw properties, so server values skip the 10..100 and
                // 20..86400 clamps of the browsable setters.
                CpuPercent = sqlAgentProperty.CpuPercent;
                CpuIdleDurationSec = sqlAgentProperty.CpuIdleDurationSec;
            }
            else
            {
                ForwardEvents = false;
                _forwardServerName = string.Empty;
                EventType = EnumEventType.UnhandledEvents;
                SeverityLevel = EnumSeverityLevel.FatalError;
                DefineIdleCPUCondition = false;
                CpuPercent = 0;
                CpuIdleDurationSec = 0;
            }
        }

        public string GetScript()
        {
            // Baseline for the comparison; values equal to it produce no script.
            AdvancedProperties original = _agentPropertiesMain.OriginalAgentPropertiesMain.AdvancedProperties;

            StringBuilder gscript = new StringBuilder();

            StringBuilder script = new StringBuilder();

            // There are three cases. If forwarding was just turned off, only an empty server name
            // is sent. If forwarding is on, each changed argument is sent. If forwarding stays
            // off, nothing is sent.
            if (ForwardEvents != original.ForwardEvents && !ForwardEvents)
            {
                // we turn off
                DoeUtils.AppendToSBuilder(script, string.Format("@forwardingserver = ''"));
            }
            else if (ForwardEvents)
            {
                // The server name is sent again when forwarding was just enabled, even if the name
                // itself is unchanged.
                if (_forwardServerName != original._forwardServerName ||
                    ForwardEvents != original.ForwardEvents)
                {
                    DoeUtils.AppendToSBuilder(script, string.Format("@forwardingserver = {0}",
                                                                  DoeUtils.EncloseInScriptString(
                                                                      _forwardServerName)));
                }
                if (EventType != original.EventType)
                {
                    string value = "";
                    // For @forwardalways, AllEvents maps to 1 and UnhandledEvents maps to 0.
                    if (EventType == EnumEventType.AllEvents)
                    {
                        value = "1";
                    }
                    else if (EventType == EnumEventType.UnhandledEvents)
                    {
                        value = "0";
                    }
                    DoeUtils.AppendToSBuilder(script, string.Format("@forwardalways = {0}", value));
                }
                if (SeverityLevel != original.SeverityLevel)
                {
                    // AttributeUtils supplies the script text for the severity from an attribute
                    // on the enum value.
                    string value = AttributeUtils.GetScriptString(SeverityLevel);
                    DoeUtils.AppendToSBuilder(script, string.Format("@forwardingseverity = {0}", value));
                }

            }
            if (script.Length > 0)
            {
                // A single EXEC carries all collected forwarding arguments, with the owner schema
                // chosen by getStoredProcedureOwner.
                gscript.AppendFormat("EXEC master.{0}.sp_MSsetalertinfo {1}",
                    getStoredProcedureOwner(), script);
                gscript.AppendLine();

            }

            // Turning the idle CPU condition off emits only the disable flag; the thresholds on
            // the server are left as they are.
            if (DefineIdleCPUCondition != original.DefineIdleCPUCondition &&
                !DefineIdleCPUCondition)
            {
                gscript.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties @cpu_poller_enabled = '0'");
                gscript.AppendLine();
            }
            else if (DefineIdleCPUCondition)
            {
                // Clears the forwarding arguments so the same builder can collect the Agent
                // property arguments.
                script.Length = 0;
                if (DefineIdleCPUCondition != original.DefineIdleCPUCondition)
                {
                    DoeUtils.AppendToSBuilder(script, "@cpu_poller_enabled = '1'");
                }
                // When the condition was just enabled, all three arguments are sent; otherwise
                // only the changed ones. For example, going from 50 percent to 40 with the
                // duration unchanged yields only @idle_cpu_percent = '40'.
                if (DefineIdleCPUCondition != original.DefineIdleCPUCondition ||
                    CpuPercent != original.CpuPercent)
                {
                    DoeUtils.AppendToSBuilder(script, string.Format("@idle_cpu_percent = '{0}'", CpuPercent.ToString()));
                }
                if (DefineIdleCPUCondition != original.DefineIdleCPUCondition ||
                    CpuIdleDurationSec != original.CpuIdleDurationSec)
                {
                    DoeUtils.AppendToSBuilder(script, string.Format("@idle_cpu_duration = '{0}'", CpuIdleDurationSec.ToString()));
                }
                if (script.Length > 0)
                {
                    gscript.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties {0}",
                        script);
                    gscript.AppendLine();
                }
            }

            // Empty when nothing differs; otherwise one or two EXEC statements, each followed by a
            // line break.
            return gscript.ToString();
        }

    }
}
