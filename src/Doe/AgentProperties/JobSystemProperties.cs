/*
 * Holds the job-execution and job-step proxy settings of SQL Server Agent for a property grid and
 * turns edits into T-SQL. Values are read from the agent properties query while the service is
 * running and reset to empty values otherwise. The grid edits a clamped string view of the
 * shutdown timeout and shows the proxy fields only on servers below major version 9. GetScript
 * compares the timeout with the same page in the owner's snapshot, adds proxy statements from the
 * current fields, and returns nothing while the service is stopped.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.Util;
using Quest.Toad.Db;
using System.Text;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
	public sealed class JobSystemProperties : BaseGlobalizedObject
	{
		#region Fields
		
		private AgentPropertiesMain _agentPropertiesMain;
		
		/// <summary>
		/// Raw timeout in seconds. Only the browsable string setter clamps it, so RereadValues can
		/// store 0 when the service is stopped.
		/// </summary>
		private int _shutDownTimeOutSeconds;
	
		private string _masterSqlServerAgent_MSX;

		private bool _useNonAdminProxyAccount;
		private string _proxyAccountUserName;
		private string _proxyAccountPassword;
		private string _proxyAccountDomain;

		#endregion
		
		#region Constructors
		
		public JobSystemProperties(AgentPropertiesMain agentPropertiesMain)
		{
			// The owner must be assigned before RereadValues, which reads the service state and
			// the connection through it.
			_agentPropertiesMain = agentPropertiesMain;
			RereadValues();
		}
		
		#endregion
		
		#region Data Properties
		
		/// <summary>
		/// Returns null instead of throwing when there is no owner.
		/// </summary>
		[Browsable(false)]
		public IConnection IConnection
		{
			get
			{
				if (_agentPropertiesMain != null)
				{
					return _agentPropertiesMain.IConnection;
				}
				else
				{
					return null;
				}
			}
		}
		
        [Browsable(false)]
		public int ShutDownTimeOutSeconds
		{
			get
			{
				return _shutDownTimeOutSeconds;
			}
			set
			{
				_shutDownTimeOutSeconds = value;
			}
		}

        [GlobalizedName("Shutdown time-out interval (in seconds)")]
        [PropertyOrder(10)]
        [GlobalizedCategory("Job Execution")]
        [Editor(typeof(ContextDropDownEditor), typeof(UITypeEditor))]
		public string ShutDownTimeOutSecondsBrowsable
		{
			get
			{
				return _shutDownTimeOutSeconds.ToString();
			}
			// Parses the grid text, passing the current value as the second argument to
			// ConvertToInt, then clamps the result to 5..600. For example, 2 becomes 5, 900
			// becomes 600 and 120 stays 120.
			set
			{
				int Seconds = DoeUtils.ConvertToInt(value, _shutDownTimeOutSeconds);
				if (Seconds < 5)
				{
					Seconds = 5;
				}
				if (Seconds > 600)
				{
					Seconds = 600;
				}
				_shutDownTimeOutSeconds = Seconds;
			}
		}
		
		[GlobalizedName("Master SQL server agent (MSX)")]
		[PropertyOrder(20)]
        [GlobalizedCategory("Job Execution")]
		public string MasterSqlServerAgent_MSX
		{
			get
			{
				return _masterSqlServerAgent_MSX;
			}
			set
			{
				_masterSqlServerAgent_MSX = value;
			}
		}

        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(30)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Job Step Proxy Account")]
		[GlobalizedName("Use a non-administrator proxy account")]
		public bool UseNonAdminProxyAccount
		{
			get
			{
				return _useNonAdminProxyAccount;
			}
			// Raises the update notification so editability can be recalculated, because
			// CalculateEditable ties the user name, password and domain fields to this flag.
			// RereadValues also goes through this setter, so the notification fires during
			// construction too.
			set
			{
				_useNonAdminProxyAccount = value;
				notifyAboutChanges();
			}
		}

        [GlobalizedName("User name")]
        [PropertyOrder(40)]
        [GlobalizedCategory("Job Step Proxy Account")]
		public string ProxyAccountUserName
		{
			get
			{
				return _proxyAccountUserName;
			}
			set
			{
				_proxyAccountUserName = value;
			}
		}
		
        [PropertyOrder(50)]
		[GlobalizedName("Password")]
		[PasswordPropertyText(true)]
		[GlobalizedCategory("Job Step Proxy Account")]
		public string ProxyAccountPassword
		{
			get
			{
				return _proxyAccountPassword;
			}
			set
			{
				_proxyAccountPassword = value;
			}
		}

        [PropertyOrder(60)]
		[GlobalizedName("Domain")]
		[GlobalizedCategory("Job Step Proxy Account")]
		public string ProxyAccountDomain
		{
			get
			{
				return _proxyAccountDomain;
			}
			set
			{
				_proxyAccountDomain = value;
			}
		}

        /// <summary>
        /// True only for servers with a major version below 9. It controls both the visibility of
        /// the proxy fields and the proxy part of GetScript.
        /// </summary>
        public bool JobStepProxyAccountVisibility
        {
            get
            {
                return _agentPropertiesMain.IConnection.Version.Major < 9;
            }
        }

		#endregion

		#region Methods
		
		/// <summary>
		/// With the agent running, the MSX name is read-only, the timeout and proxy flag are
		/// editable, and the three proxy details are editable only while the flag is set. With the
		/// agent stopped, every field is read-only.
		/// </summary>
		protected override void CalculateEditable()
		{
			if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
			{
				SetEditable("ShutDownTimeOutSecondsBrowsable", true);
                SetEditable("MasterSqlServerAgent_MSX", false);
                SetEditable("UseNonAdminProxyAccount", true);
				SetEditable("ProxyAccountUserName", UseNonAdminProxyAccount);
				SetEditable("ProxyAccountPassword", UseNonAdminProxyAccount);
				SetEditable("ProxyAccountDomain", UseNonAdminProxyAccount);
			}
			else
			{
				SetEditableAll(false);	
			}
		}
		
		protected override void CalculateVisible()
		{
			SetVisible("ShutDownTimeOutSecondsBrowsable", true);
            SetVisible("MasterSqlServerAgent_MSX", true);
            SetVisible("UseNonAdminProxyAccount", JobStepProxyAccountVisibility);
			SetVisible("ProxyAccountUserName", JobStepProxyAccountVisibility);
			SetVisible("ProxyAccountPassword", JobStepProxyAccountVisibility);
			SetVisible("ProxyAccountDomain", JobStepProxyAccountVisibility);
		}

		private void notifyAboutChanges()
		{
			OnPropertiesUpdated(this, null);
		}

        /// <summary>
        /// Получить список возможных значений для свойств
        /// </summary>
        /// <param name="propertyName">имя свойства</param>
        public override EditorData GetEditValuesList(String propertyName)
        {
            EditorData editorData = new EditorData();
            editorData.ValuesList = new ArrayList();
            // Offers six preset timeouts, all within the 5..600 range the setter clamps to. Any
            // other property name gets null.
            if (propertyName == "ShutDownTimeOutSecondsBrowsable")
            {
                editorData.ValuesList.Add("5");
                editorData.ValuesList.Add("30");
                editorData.ValuesList.Add("60");
                editorData.ValuesList.Add("120");
                editorData.ValuesList.Add("300");
                editorData.ValuesList.Add("600");
                return editorData;
            }
            else
            {
                return null;
            }
        }

		#endregion
		
		#region Operations
		
		/// <summary>
		/// Returns sys for major version 9 and above, and dbo below that.
		/// </summary>
		private string getStoredProcedureOwner()
		{
            if (IConnection.Version.Major >= 9)
                return "sys";
            else
                return "dbo";
		}
        
		private static string N(string str)
		{
			return DoeUtils.EncloseInScriptString(str);
		}
		
		/// <summary>
		/// When publicPasswordIndicator is false, the password is replaced by
		/// ConstStrings.PWD_FOR_SCRIPT so the real value does not appear in the script text.
		/// </summary>
		private static string NPwdSmart(string str, bool publicPasswordIndicator)
		{
			if (publicPasswordIndicator)
			{
				return N(str);	
			}
			else
			{
				return ConstStrings.PWD_FOR_SCRIPT;	
			}
		}

		private static string br(string str)
		{
			return DoeUtils.EncloseInSquareBrackets(str);
		}

		#endregion

		#region Public methods
		public void RereadValues()
		{
			// Reads through SqlAgentPropertiesTrl, whose cache the owner clears at construction
			// unless the owner is the snapshot.
			if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
			{
				SqlAgentPropertiesTrl sqlagentpropertiestrl = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(_agentPropertiesMain.IConnection);
				ShutDownTimeOutSeconds = sqlagentpropertiestrl.ShutDownTimeOutSeconds;
				MasterSqlServerAgent_MSX = sqlagentpropertiestrl.MsxServerName;
				if (string.IsNullOrEmpty(MasterSqlServerAgent_MSX))
				{
					// An empty MSX name is shown as the localized text for (none).
					MasterSqlServerAgent_MSX = Global.GetString(typeof(JobSystemProperties), "(none)");
				}
				// The proxy fields are not read from the server. They always restart with the flag
				// set and an empty user name, password and domain.
				UseNonAdminProxyAccount = true;
				ProxyAccountUserName = String.Empty;
				ProxyAccountPassword = String.Empty;
				ProxyAccountDomain = String.Empty;
			}
			else
			{
				ShutDownTimeOutSeconds = 0;
				MasterSqlServerAgent_MSX = String.Empty;
				UseNonAdminProxyAccount = false;
				ProxyAccountUserName = String.Empty;
				ProxyAccountPassword = String.Empty;
				ProxyAccountDomain = String.Empty;
			}
		}

		/// <summary>
		/// Must be called on the live object, because it dereferences the owner's snapshot, which
		/// is null on a snapshot. AgentPropertiesMain.GetScript checks this before calling.
		/// </summary>
		public string GetScript(bool publicPasswordIndicator)
		{
			if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState != EnumServiceState.Running)
			{
				return string.Empty;
			}
			JobSystemProperties orig = _agentPropertiesMain.OriginalAgentPropertiesMain.JobSystemProperties;
			StringBuilder Sb = new StringBuilder();
			// Only a changed timeout is scripted. A snapshot value of 15 and a current value of
			// 120 produce EXEC msdb.dbo.sp_set_sqlagent_properties @job_shutdown_timeout=120.
			if (ShutDownTimeOutSeconds != orig.ShutDownTimeOutSeconds)
			{
				Sb.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties @job_shutdown_timeout={0}", ShutDownTimeOutSeconds.ToString());
				Sb.AppendLine();
			}
			// Proxy statements come from the current fields alone, without comparing them to the
			// snapshot. With the flag set and no user name nothing is emitted; with the flag
			// cleared, the sysadmin-only setting is emitted.
			if (JobStepProxyAccountVisibility)
			{
				if (UseNonAdminProxyAccount)
				{
					if (!String.IsNullOrEmpty(ProxyAccountUserName))
					{
						Sb.AppendFormat("EXEC master.dbo.xp_sqlagent_proxy_account N'SET', {0}, {1}, {2}", N(ProxyAccountDomain), N(ProxyAccountUserName), NPwdSmart(ProxyAccountPassword, publicPasswordIndicator));
						Sb.AppendLine();
					}
				}
				else
				{
					Sb.AppendLine("EXEC msdb.dbo.sp_set_sqlagent_properties @sysadmin_only='1'");	
				}
			}
			return Sb.ToString();
		}

		#endregion
	}
}
