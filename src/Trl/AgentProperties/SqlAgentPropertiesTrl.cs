/*
 * Fetches one row of SQL Server Agent settings through a shared Sql object that Init fills with
 * one query text for version 8.0 and one for 9.0, then reshapes that row in the QueryDone handler.
 * The handler hides raw code columns, inserts string columns with a Descr suffix filled with
 * localized text, and gives other columns localized captions. Show lays the prepared columns out
 * in a three-category vertical property grid. The typed properties read row 0 directly and return
 * defaults unless AgentStatus is Running; the boolean ones compare against the localized True text
 * the handler wrote, so they rely on QueryDone having run.
 */
using System;
using System.Data.SqlTypes;
using System.Drawing;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.AgentProperties
{
  /// <summary>
  /// Displays the properties of the SQL Server Agent service.
  /// </summary>
  public sealed class SqlAgentPropertiesTrl : BaseSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlShowExtended, ITrlShow
  {
    // Q4615
    private string localizedTrue = Global.GetString(typeof(SqlAgentPropertiesTrl), "True");
    /// <summary>
    /// QueryDone writes these two texts into the yes/no columns, and GetBoolField later compares
    /// against localizedTrue, so both must come from this same instance.
    /// </summary>
    private string localizedFalse = Global.GetString(typeof(SqlAgentPropertiesTrl), "False");

    /// <summary>
    /// Adds both version-specific query texts to the static sqlStatement, which every instance
    /// uses; call this before any instance runs its query.
    /// </summary>
    public static void Init()
    {
      sqlStatement.Add(Query.AgentProperties.SqlAgentProperties2K, "SqlServer", "8.0");
      sqlStatement.Add(Query.AgentProperties.SqlAgentProperties2005, "SqlServer", "9.0");
    }

    public SqlAgentPropertiesTrl(string uri, IConnection conn)
      : base(uri, conn)
    {
      Sql = sqlStatement;

      // Every completed query re-runs the column reshaping below, so the displayed table is always
      // the post-processed form.
      QueryDone += SqlAgentPropertiesTrl_QueryDone;
    }

    protected override object EncapsulateData(object data)
    {
      // Fetched data is wrapped in a SqlServerAgentCache.
      return new SqlServerAgentCache(this, data);
    }

    #region Trl

    public override String Name
    {
      get
      {
        return Strings.GetLocalizedName("SQL Server Agent");
      }
    }

    #endregion

    /// <summary>
    /// Does nothing unless the table exists and has at least one column and one row; only row 0 is
    /// read or written.
    /// </summary>
    void SqlAgentPropertiesTrl_QueryDone(object sender, EventArgs e)
    {
      FastTable ft = FastTable;
      if (ft != null && ft.Columns.Count > 0 && ft.Rows.Count > 0)
      {
        // Column inserts and value writes are bracketed by BeginLoadData here and EndLoadData at
        // the end of this block.
        ft.BeginLoadData();

        // Read the status before the column is hidden; a missing or unreadable value becomes
        // Unknown.
        int agentSt = DoeUtils.ReadIntField(ft.Rows[0], "AgentStatus", (int)EnumServiceState.Unknown);
        FastUtil.HideColumn(ft, "AgentStatus");
        int index = ft.Columns.IndexOf("AgentStatus");
        // Pattern used for each coded column: hide the raw column, then insert a string Descr
        // column right after it; e.g. raw at index 3 gives the new column index 4. The raw value
        // stays in the row for the typed getters.
        ft.Columns.Insert(index += 1, new FastColumn("AgentStatusDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "AgentStatusDescr", Global.GetString(typeof(SqlAgentPropertiesTrl), "Service state"));

        FastUtil.HideColumn(ft, "AutoStart");
        index = ft.Columns.IndexOf("AutoStart");
        ft.Columns.Insert(index += 1, new FastColumn("AutoStartDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "AutoStartDescr", Global.GetString(typeof(SqlAgentPropertiesTrl), "Startup type"));

        // Columns shown as they are only get a localized caption.
        FastUtil.RenameCaption(ft, "MSXServerName", Global.GetString(typeof(SqlAgentPropertiesTrl), "MSX server name"));

        FastUtil.HideColumn(ft, "AgentType");
        index = ft.Columns.IndexOf("AgentType");
        ft.Columns.Insert(index += 1, new FastColumn("AgentTypeDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "AgentTypeDescr", Global.GetString(typeof(SqlAgentPropertiesTrl), "Agent type"));

        FastUtil.RenameCaption(ft, "StartupAccount", Global.GetString(typeof(SqlAgentPropertiesTrl), "Startup account"));
        FastUtil.RenameCaption(ft, "AutoRestart", Global.GetString(typeof(SqlAgentPropertiesTrl), "Auto restart"));

        FastUtil.HideColumn(ft, "MaxJobHistLogSize");
        index = ft.Columns.IndexOf("MaxJobHistLogSize");
        ft.Columns.Insert(index += 1, new FastColumn("MaxJobHistLogSizeDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "MaxJobHistLogSizeDescr", Global.GetString(typeof(SqlAgentPropertiesTrl), "Maximum job history log size (in rows)"));

        FastUtil.RenameCaption(ft, "MaxJobHistRows", Global.GetString(typeof(SqlAgentPropertiesTrl), "Maximum job history rows per job"));

        FastUtil.RenameCaption(ft, "ErrorlogFile", Global.GetString(typeof(SqlAgentPropertiesTrl), "Error log file"));
        FastUtil.RenameCaption(ft, "ErrorloggingLevel", Global.GetString(typeof(SqlAgentPropertiesTrl), "Error log level"));
        FastUtil.RenameCaption(ft, "ErrorRecipient", Global.GetString(typeof(SqlAgentPropertiesTrl), "Net send recipient"));

        FastUtil.RenameCaption(ft, "AgentAutoRestart", Global.GetString(typeof(SqlAgentPropertiesTrl), "Agent auto restart"));
        FastUtil.RenameCaption(ft, "LocalHostServer", Global.GetString(typeof(SqlAgentPropertiesTrl), "Local host server"));

        FastUtil.HideColumn(ft, "JobShutdownTimeout");
        index = ft.Columns.IndexOf("JobShutdownTimeout");
        ft.Columns.Insert(index += 1, new FastColumn("JobShutdownTimeoutDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "JobShutdownTimeoutDescr", Global.GetString(typeof(SqlAgentPropertiesTrl), "Shutdown time-out interval"));

        FastUtil.RenameCaption(ft, "CmdExecAccount", Global.GetString(typeof(SqlAgentPropertiesTrl), "CmdExec account"));
        FastUtil.RenameCaption(ft, "RegularConnections", Global.GetString(typeof(SqlAgentPropertiesTrl), "Reqular connections"));
        FastUtil.RenameCaption(ft, "HostLoginName", Global.GetString(typeof(SqlAgentPropertiesTrl), "Host login name"));

        // These two are hidden with no display replacement; LoginTimeout is still read by
        // LoginTimeOutSec.
        FastUtil.HideColumn(ft, "HostLoginPwd");
        FastUtil.HideColumn(ft, "LoginTimeout");

        FastUtil.HideColumn(ft, "IdleCPUPercent");
        index = ft.Columns.IndexOf("IdleCPUPercent");
        ft.Columns.Insert(index += 1, new FastColumn("IdleCPUPercentDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "IdleCPUPercentDescr", Global.GetString(typeof(SqlAgentPropertiesTrl), "Idle CPU condition: average CPU usage falls below"));

        FastUtil.HideColumn(ft, "IdleCPUDuration");
        index = ft.Columns.IndexOf("IdleCPUDuration");
        ft.Columns.Insert(index += 1, new FastColumn("IdleCPUDurationDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "IdleCPUDurationDescr", Global.GetString(typeof(SqlAgentPropertiesTrl), "Idle CPU condition: and remains below this level for"));

        FastUtil.RenameCaption(ft, "OEMErrorlog", Global.GetString(typeof(SqlAgentPropertiesTrl), "Write OEM file"));
        FastUtil.RenameCaption(ft, "EmailProfile", Global.GetString(typeof(SqlAgentPropertiesTrl), "Email profile"));
        FastUtil.RenameCaption(ft, "SaveInSentFolder", Global.GetString(typeof(SqlAgentPropertiesTrl), "Save emails in sent folder"));

        FastUtil.RenameCaption(ft, "CPUPollerEnabled", Global.GetString(typeof(SqlAgentPropertiesTrl), "CPU poller enabled"));

        // AlertReplaceTokens is hidden here, and later converted or cleared, only when the server
        // major version is 9 or higher.
        if (Connection.Version.Major >= 9)
          FastUtil.HideColumn(ft, "AlertReplaceTokens");

        FastRow row = ft.Rows[0];
        // Status values outside these five cases leave AgentStatusDescr unassigned.
        switch ((EnumServiceState)agentSt)
        {
          case EnumServiceState.Unknown:
            row["AgentStatusDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Unknown");
            break;
          case EnumServiceState.Stopped:
            row["AgentStatusDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Stopped");
            break;
          case EnumServiceState.Starting:
            row["AgentStatusDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Starting");
            break;
          case EnumServiceState.Stopping:
            row["AgentStatusDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Stopping");
            break;
          case EnumServiceState.Running:
            row["AgentStatusDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Running");
            break;
        }

        // Values are translated for display only when the agent is Running or the server major
        // version is 8 or lower; e.g. a Stopped agent on version 9 goes to the else branch and its
        // fields are blanked.
        if (((EnumServiceState)agentSt == EnumServiceState.Running)
          || Connection.Version.Major <= 8)
        {
          // AutoStart 1 shows Automatic; any other value, including the missing-value default -1,
          // shows Manual.
          if (DoeUtils.ReadIntField(row, "AutoStart", -1) == 1)
            row["AutoStartDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Automatic");
          else
            row["AutoStartDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Manual");

          int agentType = DoeUtils.ReadIntField(row, "AgentType", -1);
          // Only codes 0 to 3 get a label; any other code leaves AgentTypeDescr empty.
          if (agentType == 0)
            row["AgentTypeDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Invalid");
          else if (agentType == 1)
            row["AgentTypeDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "Standalone");
          else if (agentType == 2)
            row["AgentTypeDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "TSX");
          else if (agentType == 3)
            row["AgentTypeDescr"] = Global.GetString(typeof(SqlAgentPropertiesTrl), "MSX");

          int rows = DoeUtils.ReadIntField(row, "MaxJobHistLogSize", -1);
          // -1 covers both a missing value and the server's no-limit setting and shows No limit;
          // e.g. 1000 shows as 1000.
          row["MaxJobHistLogSizeDescr"] = rows.Equals(-1) ? Global.GetString(typeof(SqlAgentPropertiesTrl), "No limit") : rows.ToString();

          // Q4615
          row["AutoRestart"] = ((string)row["AutoRestart"]).Equals("1") ? localizedTrue : localizedFalse;
          // Yes/no columns are overwritten in place: the string "1" becomes the localized True,
          // anything else the localized False. The casts expect string values in these columns.
          row["AgentAutoRestart"] = ((string)row["AgentAutoRestart"]).Equals("1") ? localizedTrue : localizedFalse;

          // The localized format gets -1 if the value is missing.
          row["JobShutdownTimeoutDescr"] =
            Global.GetString(typeof(SqlAgentPropertiesTrl), "{0} seconds", DoeUtils.ReadIntField(row, "JobShutdownTimeout", -1));

          // Q4615
          row["RegularConnections"] = ((string)row["RegularConnections"]).Equals("1") ? localizedTrue : localizedFalse;

          // Percent and duration texts use -1 when the value is missing.
          row["IdleCPUPercentDescr"] =
            Global.GetString(typeof(SqlAgentPropertiesTrl), "{0}%", DoeUtils.ReadIntField(row, "IdleCPUPercent", -1));
          row["IdleCPUDurationDescr"] =
            Global.GetString(typeof(SqlAgentPropertiesTrl), "{0} seconds", DoeUtils.ReadIntField(row, "IdleCPUDuration", -1));

          // Q4615
          row["OEMErrorlog"] = ((string)row["OEMErrorlog"]).Equals("1") ? localizedTrue : localizedFalse;
          row["SaveInSentFolder"] = ((string)row["SaveInSentFolder"]).Equals("1") ? localizedTrue : localizedFalse;
          row["CPUPollerEnabled"] = ((string)row["CPUPollerEnabled"]).Equals("1") ? localizedTrue : localizedFalse;

          if (Connection.Version.Major >= 9)
          {
            row["AlertReplaceTokens"] = ((string)row["AlertReplaceTokens"]).Equals("1") ? localizedTrue : localizedFalse;
          }
        }
        else
        {
          // Blanks every visible field except the status text, so the grid shows only the agent
          // state.
          row["AutoStartDescr"] = null;
          row["MSXServerName"] = null;
          row["AgentTypeDescr"] = null;
          row["StartupAccount"] = null;
          row["AutoRestart"] = null;

          // The raw MaxJobHistLogSize is cleared here, while MaxJobHistLogSizeDescr is left
          // unassigned in this branch.
          row["MaxJobHistLogSize"] = null;
          row["MaxJobHistRows"] = null;
          
          row["ErrorlogFile"] = null;
          row["ErrorloggingLevel"] = null;
          row["ErrorRecipient"] = null;

          row["AgentAutoRestart"] = null;
          row["LocalHostServer"] = null;

          row["JobShutdownTimeoutDescr"] = null;

          // CmdExecAccount is cleared with SqlBinary.Null rather than null.
          row["CmdExecAccount"] = SqlBinary.Null;
          row["RegularConnections"] = null;
          row["HostLoginName"] = null;

          row["IdleCPUPercentDescr"] = null;
          row["IdleCPUDurationDescr"] = null;

          row["OEMErrorlog"] = null;
          row["EmailProfile"] = null;
          row["SaveInSentFolder"] = null;

          row["CPUPollerEnabled"] = null;

          if (Connection.Version.Major >= 9)
          {
            row["AlertReplaceTokens"] = null;
          }
        }

        // Ends the load begun above; both calls sit inside the same guard.
        ft.EndLoadData();
      }
    }

    #region ITrlImages Members

    public int ImageIndex
    {
      // Fixed image index; SelectedImageIndex returns the same value.
      get { return 639; }
    }

    #endregion
    
    #region ITrlTable Members

    public Int32 SelectedImageIndex
    {
      get { return ImageIndex; }
    }

    public Int32 StateImageIndex
    {
      get { return -1; }
    }

    public Boolean InSchema
    {
      get { return false; }
    }

    public String ParentDescription
    {
      // Localized name of the parent node.
      get { return Strings.GetLocalizedName("Agent"); }
    }

    public String SubFolder
    {
      get { return null; }
    }

    #endregion

    #region IHasHelpTopic Members

    public String HelpTopic
    {
      // Topic path inside the help file named by HelpFile.
      get { return @"Agent/Define_Agent_Properties.htm"; }
    }

    public String HelpFile
    {
      get { return @"TS20.chm"; }
    }

    #endregion
    
    #region ITrlShowExtended Members

    /// <summary>
    /// Reuses or replaces the previous control through CheckControl, then clears and rebuilds its
    /// categories and fields each call. Field names must match the columns QueryDone prepared;
    /// Descr columns stand in for the hidden raw ones, and AlertReplaceTokens is not shown.
    /// </summary>
    public System.Windows.Forms.Control Show(System.Windows.Forms.Control previous)
    {
      BasePropertyViewControl control = BasePropertyViewControl.CheckControl(this, previous);

      control.Categories.Clear();
      control.Fields.Clear();

      // Categories are added in the order General, Logging, Advanced.
      VerticalGridCategory generalCategory = control.Categories.Add(Global.GetString(typeof(SqlAgentPropertiesTrl), "General"));
      VerticalGridCategory logCategory = control.Categories.Add(Global.GetString(typeof(SqlAgentPropertiesTrl), "Logging"));
      VerticalGridCategory advancedCategory = control.Categories.Add(Global.GetString(typeof(SqlAgentPropertiesTrl), "Advanced"));

      control.Fields.Add("AgentStatusDescr", generalCategory);
      control.Fields.Add("AutoStartDescr", generalCategory);
      control.Fields.Add("AgentTypeDescr", generalCategory);
      control.Fields.Add("AutoRestart", generalCategory);
      control.Fields.Add("AgentAutoRestart", generalCategory);
      control.Fields.Add("StartupAccount", generalCategory);
      control.Fields.Add("MSXServerName", generalCategory);

      control.Fields.Add("ErrorlogFile", logCategory);
      control.Fields.Add("ErrorloggingLevel", logCategory);
      control.Fields.Add("ErrorRecipient", logCategory);
      control.Fields.Add("OEMErrorlog", logCategory);
      control.Fields.Add("EmailProfile", logCategory);
      control.Fields.Add("SaveInSentFolder", logCategory);

      control.Fields.Add("MaxJobHistLogSizeDescr", advancedCategory);
      control.Fields.Add("MaxJobHistRows", advancedCategory);
      control.Fields.Add("JobShutdownTimeoutDescr", advancedCategory);
      control.Fields.Add("LocalHostServer", advancedCategory);
      control.Fields.Add("CmdExecAccount", advancedCategory);
      control.Fields.Add("RegularConnections", advancedCategory);
      control.Fields.Add("CPUPollerEnabled", advancedCategory);
      control.Fields.Add("IdleCPUPercentDescr", advancedCategory);
      control.Fields.Add("IdleCPUDurationDescr", advancedCategory);
      control.Fields.Add("HostLoginName", advancedCategory);

      // The control is bound to this TRL only after its layout is defined.
      control.Trl = this;

      return control;
    }

    public System.Windows.Forms.Control Show()
    {
      // Passes null as the previous control.
      return Show(null);
    }

    #endregion

    #region SQL Agent Properties

    // Q4615

    private string GetStringField(string fieldName)
    {
      // Yields an empty string when the value is null or the agent is not Running; AgentStatus is
      // re-read from row 0 on each call.
      object value = FastTable.Rows[0][fieldName];
      if (DoeUtils.ValueIsNull(value) || AgentStatus != EnumServiceState.Running)
        return String.Empty;
      return (string)(value);
    }

    private bool GetBoolField(string fieldName)
    {
      // True only when the cell holds the localized True text written by QueryDone; a raw "1" that
      // was never converted yields false, as does any value while the agent is not Running.
      object value = FastTable.Rows[0][fieldName];
      if (DoeUtils.ValueIsNull(value) || AgentStatus != EnumServiceState.Running)
        return false;
      return ((string)value).Equals(localizedTrue);
    }

    private int GetIntField(string fieldName)
    {
      // Yields 0 when the agent is not Running or the value cannot be read.
      if (AgentStatus != EnumServiceState.Running)
        return 0;
      return DoeUtils.ReadIntField(FastTable.Rows[0], fieldName, 0);
    }

    #endregion

    #region SQL Agent Properties

    /// <summary>
    /// Gets the State of the SQL Agent service (read-only).
    /// </summary>
    public EnumServiceState AgentStatus
    {
      get
      {
        // Read as QueryDone reads it: a null or unreadable value is Unknown.
        return (EnumServiceState)DoeUtils.ReadIntField(FastTable.Rows[0], "AgentStatus", (int)EnumServiceState.Unknown);
      }
    }

    /// <summary>
    /// Gets the Startup Type of the SQL Agent service.
    /// </summary>
    public EnumStartupType StartupType
    {
      get
      {
        // While the agent is not Running GetIntField gives 0, so this reports Manual.
        if (GetIntField("AutoStart") == 1)
          return EnumStartupType.Automatic;
        return EnumStartupType.Manual;
      }
    }

    /// <summary>
    /// Gets the name of the SQL Server server that the master Agent in a multiserver environment is running on.
    /// </summary>
    public string MsxServerName
    {
      get { return GetStringField("MSXServerName"); }
    }

    /// <summary>
    /// Gets the Startup Account of the SQL Agent service.
    /// </summary>
    public string StartupLogin
    {
      get { return GetStringField("StartupAccount"); }
    }

    /// <summary>
    /// Gets the Account Type of the SQL Agent service.
    /// </summary>
    /// <value>The type of the account.</value>
    public EnumAccountType AccountType
    {
      get
      {
        // Case-sensitive comparison; the empty string returned while the agent is not Running
        // yields SpecifiedManually.
        if (string.Compare(StartupLogin, "LocalSystem") == 0)
          return EnumAccountType.System;
        return EnumAccountType.SpecifiedManually;
      }
    }

    /// <summary>
    /// Gets the Auto Restart attribute for the computer on which SQL Server is running.
    /// </summary>
    public bool AutoRestart
    {
      get { return GetBoolField("AutoRestart"); }
    }

    /// <summary>
    /// Gets the Limit Size attribute for the Job history log.
    /// </summary>
    public bool LimitSizeLogIndicator
    {
      // -1 (no limit) yields false; since GetIntField gives 0 while the agent is not Running, this
      // reports true in that state.
      get { return GetIntField("MaxJobHistLogSize") >= 0; }
    }

    /// <summary>
    /// Gets the Maximum job history log size attribute for the Job history log.
    /// </summary>
    public int MaximumLogSizeRows
    {
      get
      {
        // Values below 2 fall back to 1000; e.g. -1 or the 0 returned while not Running gives
        // 1000.
        int maxLogSize = GetIntField("MaxJobHistLogSize");
        if (maxLogSize >= 2)
          return maxLogSize;
        return 1000;
      }
    }

    /// <summary>
    /// Gets the Automatically restart SQL Agent if it stops unexpectedly attribute.
    /// </summary>
    public bool AutoRestartAgent
    {
      get { return GetBoolField("AgentAutoRestart"); }
    }

    /// <summary>
    /// Gets the name of the multiserver administration account.
    /// </summary>
    public string HostLoginName
    {
      get { return GetStringField("HostLoginName"); }
    }

    /// <summary>
    /// Gets a masked placeholder for the password of the multiserver administration account.
    /// </summary>
    public string HostLoginPassword
    {
      // Constant mask; HostLoginPwd is never read.
      get { return "**********"; }
    }

    /// <summary>
    /// Gets the name of the file used to record SQL Agent errors.
    /// </summary>
    public string LogFileName
    {
      get { return GetStringField("ErrorlogFile"); }
    }

    /// <summary>
    /// Gets whether the error logging level includes Errors
    /// (levels 1, 3, 5 and 7, and levels below 1).
    /// </summary>
    public bool LogError
    {
      get
      {
        // Levels 1 to 7 act as sums of 1 (errors), 2 (warnings) and 4 (information); e.g. level 5
        // means errors and information. Any value up to 1, including the 0 returned while not
        // Running, counts as errors. Each comparison re-reads the field and AgentStatus.
        return GetIntField("ErrorloggingLevel") <= 1
          || (GetIntField("ErrorloggingLevel") == 3)
          || (GetIntField("ErrorloggingLevel") == 5)
          || (GetIntField("ErrorloggingLevel") == 7);
      }
    }

    public bool LogWarning
    {
      get
      {
        // True for levels 2, 3, 6 and 7, i.e. those including the 2 component.
        return GetIntField("ErrorloggingLevel") == 2
          || (GetIntField("ErrorloggingLevel") == 3)
          || (GetIntField("ErrorloggingLevel") == 6)
          || (GetIntField("ErrorloggingLevel") == 7);
      }
    }

    public bool LogInformation
    {
      get
      {
        // True for levels 4 to 7, i.e. those including the 4 component.
        return GetIntField("ErrorloggingLevel") == 4
          || (GetIntField("ErrorloggingLevel") == 5)
          || (GetIntField("ErrorloggingLevel") == 6)
          || (GetIntField("ErrorloggingLevel") == 7);
      }
    }

    /// <summary>
    /// Gets the Write SQL Agent error log in table format to Write OEM file attribute.
    /// </summary>
    public bool OemErrorLog
    {
      get { return GetBoolField("OEMErrorlog"); }
    }

    /// <summary>
    /// Gets the name of the network computer or Windows NT domain group to which,
    /// or to whom, SQL Agent sends network alerts, such as net send alerts.
    /// </summary>
    public string NetSendRecipient
    {
      get { return GetStringField("ErrorRecipient"); }
    }

    /// <summary>
    /// Gets the Define Idle CPU condition attribute.
    /// </summary>
    public bool DefineIdleCPUCondition
    {
      get { return GetBoolField("CPUPollerEnabled"); }
    }

    /// <summary>
    /// Gets the CPU usage percentage for the CPU Idle Condition.
    /// </summary>
    public int CpuPercent
    {
      get
      {
        int idleCpuPercent = GetIntField("IdleCPUPercent");
        // Values outside 1 to 100 fall back to 100; e.g. 0 while not Running gives 100.
        if ((idleCpuPercent >= 1 && idleCpuPercent <= 100))
          return idleCpuPercent;
        return 100;
      }
    }

    /// <summary>
    /// Gets the CPU Idle Duration in seconds.
    /// </summary>
    public int CpuIdleDurationSec
    {
      get
      {
        int idleCpuDuration = GetIntField("IdleCPUDuration");
        // Clamped to 20 to 86400 seconds; e.g. 0 gives 20 and 100000 gives 86400.
        if ((idleCpuDuration >= 20))
        {
          if (idleCpuDuration <= 86400)
            return idleCpuDuration;
          return 86400;
        }
        return 20;
      }
    }

    /// <summary>
    /// Gets the Enable mail profile attribute for e-mail error notification purposes.
    /// </summary>
    public bool EnableMailProfile
    {
      // Derived from MailProfile, so it is false whenever the agent is not Running.
      get { return !string.IsNullOrEmpty(MailProfile); }
    }

    /// <summary>
    /// Gets the name of the mail profile for e-mail error notification purposes.
    /// </summary>
    public string MailProfile
    {
      get { return GetStringField("EmailProfile"); }
    }

    /// <summary>
    /// Gets the Save e-mail copies in 'Sent Items' folder attribute.
    /// </summary>
    public bool SaveCopiesInSentFolder
    {
      get { return GetBoolField("SaveInSentFolder"); }
    }

    /// <summary>
    /// Gets the amount of time (in seconds) that SQL Agent waits for a job to finish before shutting itself down.
    /// </summary>
    public int ShutDownTimeOutSeconds
    {
      get
      {
        int shutdownTimeout = GetIntField("JobShutdownTimeout");
        // Clamped to 5 to 600 seconds; e.g. 0 gives 5 and 900 gives 600.
        if ((shutdownTimeout < 5))
          shutdownTimeout = 5;
        if ((shutdownTimeout > 600))
          shutdownTimeout = 600;
        return shutdownTimeout;
      }
    }

    public string LocalHostName
    {
      get { return GetStringField("LocalHostServer"); }
    }

    public int LoginTimeOutSec
    {
      get
      {
        int loginTimeout = GetIntField("LoginTimeout");
        // Clamped to 5 to 45 seconds; e.g. 60 gives 45.
        if ((loginTimeout >= 5))
        {
          if (loginTimeout <= 45)
            return loginTimeout;
          return 45;
        }
        return 5;
      }
    }

    public int MaximumRowsPerJob
    {
      // Returned unclamped; 0 while the agent is not Running.
      get { return (GetIntField("MaxJobHistRows")); }
    }

    #endregion

    #region TRL Support

    /// <summary>
    /// One Sql object shared by all instances; Init adds the query texts to it.
    /// </summary>
    private static Sql sqlStatement = new Sql(typeof(SqlAgentPropertiesTrl),
      "SQLServerAgentProperties",                         // The unique Sql object name
      "Display SQL Server agent properties");             // A description with max 256 characters

    /// <summary>
    /// Factory Method - Provides the possibility to get the trl
    /// for the SQL Server Agent Service
    /// </summary>
    /// <param name="connection">The actual connection</param>
    /// <returns>The trl, or null if it could not be created</returns>
    public static SqlAgentPropertiesTrl GetSqlAgentPropertiesTrl(IConnection connection)
    {
      // get location
      string location = GetSqlAgentPropertiesTrlLocation(connection);

      SqlAgentPropertiesTrl sqlAgentPropertyTrl = null;

      // Returns null when there is no connection or no location could be built.
      if (!string.IsNullOrEmpty(location) && connection != null)
      {
        sqlAgentPropertyTrl = new SqlAgentPropertiesTrl(location, connection);
      }

      return sqlAgentPropertyTrl;
    }

    /// <summary>
    /// Factory Method - Provides the possibility to get the location of the
    /// SQL Server Agent trl
    /// </summary>
    /// <param name="connection">The actual connection</param>
    /// <returns>An empty string if there is no connection, otherwise the trl path</returns>
    public static string GetSqlAgentPropertiesTrlLocation(IConnection connection)
    {
      // Without a connection there is no location, and the factory then returns null.
      if (connection == null)
        return string.Empty;

      TrlParser trlParser = TrlHelper.GetParser(connection);

      // The connection's parser retyped to AGENT yields this TRL's path.
      trlParser.Type = "AGENT";

      return trlParser.Trl;
    }

    #endregion TRL Support
  }
}
