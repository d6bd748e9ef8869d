/*
 * Holds the SQL Server Agent connection settings shown in a property grid: alias host name,
 * authentication mode, login, password and login time-out. RereadValues loads them from the agent
 * properties read through the connection when the service is running or the server major version
 * is 8 or lower, and from the registry-backed properties otherwise. CalculateEditable and
 * CalculateVisible decide which rows the user may change from the service state, the version and
 * the chosen mode. GetScript compares each value with the matching object of the original
 * AgentPropertiesMain and emits T-SQL only for what differs, using the same running-or-old-version
 * split as loading.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.SqlServer.Trl.Logins;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.AgentProperties {
  ////////////////////////////////////////////////////////////
  // Class ConnectionProperties
  ////////////////////////////////////////////////////////////
  public sealed class ConnectionProperties : BaseGlobalizedObject {

    /// <summary>
    /// Must be non-null for every member except the IConnection getter, because the constructor's
    /// call to RereadValues already reads its service state and connection.
    /// </summary>
    private AgentPropertiesMain _agentPropertiesMain;

    // SQL Server Alias
    private string _localHostName;

    // SQL Server Connection
    private EnumAuthenticationType _enumAuthenticationMode;
    private string _login;
    private string _password;
    private int _loginTimeOutSec;

    /// <summary>
    /// Becomes true when the user changes Login or Password after loading finishes. No member here
    /// resets it, so from then on GetScript emits the HostPassword call in SQL Server
    /// authentication mode.
    /// </summary>
    private bool _password_touched = false;
    /// <summary>
    /// Starts true and stays true until the first RereadValues finishes, so values assigned during
    /// loading never count as user edits.
    /// </summary>
    private bool _loadingIndicator = true;

    public ConnectionProperties(AgentPropertiesMain agentPropertiesMain) {
      _agentPropertiesMain = agentPropertiesMain;
      // Loading here, while _loadingIndicator is still true, keeps the initial Login and Password
      // assignments from setting _password_touched.
      RereadValues();
    }

    [Browsable(false)]
    public IConnection IConnection {
      get {
        return _agentPropertiesMain == null ? null : _agentPropertiesMain.IConnection;

      }
    }

#region SQL Server Alias - Series 10 - Local host name

    [PropertyOrder(10), GlobalizedCategory("SQL Server Alias"), GlobalizedName("Local host name")]
    public string LocalHostName {
      get { return _localHostName; }
      set { _localHostName = value; }
    }

#endregion

#region SQL Server Connection - Series 20-50

    [PropertyOrder(20), GlobalizedName("Authentication mode"), GlobalizedCategory("SQL Server Connection")]
    public EnumAuthenticationType EnumAuthenticationMode {
      get { return _enumAuthenticationMode; }
      // This is the only setter here that raises OnPropertiesUpdated, with this object as sender
      // and null arguments.
      set { _enumAuthenticationMode = value; notifyAboutChanges(); }
    }
    [GlobalizedCategory("SQL Server Connection"), GlobalizedName("Login"), PropertyOrder(30),
     Editor(typeof(ContextDropDownEditor), typeof(UITypeEditor))]
    public string Login {
      get { return _login; }
      set {
        // If the login changes after loading and the password is not yet touched, the password is
        // cleared and marked touched. For example, loaded login "sa" changed to "agent" leaves an
        // empty password, and GetScript then emits both the HostLoginID and HostPassword calls.
        if (value != _login) {
          _login = value;
          if (_loadingIndicator || _password_touched) {
          }
          else {
            _password = string.Empty;
            _password_touched = true;
          }
        }
      }
    }

    [PropertyOrder(40), GlobalizedName("Password"), GlobalizedCategory("SQL Server Connection"),
     PasswordPropertyText(true)]
    public string Password {
      get { return _password; }
      set {
        if (_password != value) {
          _password = value;
          // After the first edit the flag stays set, so later changes skip this branch.
          if (_loadingIndicator || _password_touched) {
          }
          else {
            _password_touched = true;
          }
        }
      }
    }

    /// <summary>
    /// Hidden raw value that RereadValues assigns without clamping and GetScript compares with the
    /// original. The grid edits it through LoginTimeOutSecBrowsable.
    /// </summary>
    [Browsable(false)]
    public int LoginTimeOutSec {
      get { return _loginTimeOutSec; }
      set { _loginTimeOutSec = value; }
    }
    [GlobalizedName("Login time-out"), GlobalizedCategory("SQL Server Connection"), PropertyOrder(50),
    Editor(typeof(ContextDropDownEditor), typeof(UITypeEditor))]
    public string LoginTimeOutSecBrowsable {
      get { return _loginTimeOutSec.ToString(); }
      set {
        // Convert the textual representation to seconds and trim it to the allowed range.
        int loginTimeOutSec = value.ConvertToInt(_loginTimeOutSec);
        // Example: "60" is stored as 45 and "3" as 5. This range matches the drop-down list built
        // in GetEditValuesList.
        if (loginTimeOutSec < 5) {
          loginTimeOutSec = 5;
        }
        if (loginTimeOutSec > 45) {
          loginTimeOutSec = 45;
        }

        _loginTimeOutSec = loginTimeOutSec;
      }
    }

#endregion

    protected override void CalculateEditable() {
      // With the service running, the authentication mode is editable only below major version 9.
      // Login, Password and PasswordConfirm are editable only in SQL Server authentication mode.
      if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running) {
        SetEditable("LocalHostName", true);
        SetEditable("EnumAuthenticationMode", IConnection.Version.Major < 9);
        SetEditable("Login", EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType);
        SetEditable("Password", EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType);
        SetEditable("PasswordConfirm", EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType);
        SetEditable("LoginTimeOutSecBrowsable", true);
      }
      else {
        // With the service stopped, `Major <= 8` is the same integer test as `< 9` used above.
        // Login and password rows also require SQL Server authentication mode.
        bool editable = _agentPropertiesMain.IConnection.Version.Major <= 8;
        SetEditable("LocalHostName", true);
        SetEditable("EnumAuthenticationMode", editable);
        SetEditable("Login", EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType ? editable : false);
        SetEditable("Password", EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType ? editable : false);
        SetEditable("PasswordConfirm", EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType ? editable : false);
        SetEditable("LoginTimeOutSecBrowsable", true);
      }
    }

    protected override void CalculateVisible() {
      SetVisible("LocalHostName", true);
      SetVisible("EnumAuthenticationMode", true);
      // The authentication mode row is always shown, but Login and Password appear only on servers
      // below major version 9.
      SetVisible("Login", IConnection.Version.Major < 9);
      SetVisible("Password", IConnection.Version.Major < 9);
      SetVisible("LoginTimeOutSecBrowsable", true);
    }

    /// <summary>
    /// Returns a fixed list for the time-out and the first column of each login row for Login,
    /// skipping empty names. It returns an empty list when no logins are found, and null for any
    /// other property.
    /// </summary>
    public override EditorData GetEditValuesList(string propertyName) {
      EditorData ed = new EditorData();
      ed.ValuesList = new System.Collections.ArrayList();

      if (propertyName == "LoginTimeOutSecBrowsable") {
        ed.ValuesList.Add("5");
        ed.ValuesList.Add("10");
        ed.ValuesList.Add("15");
        ed.ValuesList.Add("20");
        ed.ValuesList.Add("25");
        ed.ValuesList.Add("30");
        ed.ValuesList.Add("35");
        ed.ValuesList.Add("40");
        ed.ValuesList.Add("45");
        return ed;
      }
      else if(propertyName == "Login") {
        // Read the logins from the database.
        LoginListTrl loginListTrl = LoginListTrl.GetLoginListTrl(_agentPropertiesMain.IConnection);
        if (loginListTrl != null && loginListTrl.FastTable.Rows.Count > 0) {
          string login;
          foreach (FastData.FastRow oRow in loginListTrl.FastTable.Rows) {
            login = oRow.ReadField(0, string.Empty).ToString();
            if (!string.IsNullOrEmpty(login)) {
              ed.ValuesList.Add(login);
            }
          }
        }
        return ed;
      }
      else {
        return null;
      }
    }

    private void notifyAboutChanges() {
      OnPropertiesUpdated(this, null);
    }

    private string getStoredProcedureOwner() {
      // Owner schema used to qualify xp_sqlagent_param in GetScript.
      return IConnection.Version.Major >= 9 ? "sys" : "dbo";
    }

    // str         - The string to enclose in quotes.
    // pwdToScript - If true - turn str into script. Otherwise - use constant for script.
    private static string NPwdSmart(string str, bool pwdToScript) {
      // When pwdToScript is false, the password itself never appears in the script and the
      // ConstStrings.PWD_FOR_SCRIPT constant stands in its place.
      return pwdToScript ? N(str) : ConstStrings.PWD_FOR_SCRIPT;
    }

    // Append N in MsSQL style language
    private static string N(string str) {
      return str.EncloseInScriptString();
    }

    public void Refresh() {
      // Drops the cached login list so the next Login drop-down reads it from the server again.
      LoginListTrl.GetLoginListTrl(_agentPropertiesMain.IConnection).InvalidateCache();
    }

    public void RereadValues() {
      _loadingIndicator = true;

      // Service is running.
      if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running || _agentPropertiesMain.IConnection.Version.Major <= 8) {
        // Service is started, we are able to read and refresh data from database.
        SqlAgentPropertiesTrl trl = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(_agentPropertiesMain.IConnection);

        // Values from the agent properties object are assigned through the property setters while
        // _loadingIndicator is true.
        LocalHostName = trl.LocalHostName;
        Login = trl.HostLoginName;
        Password = trl.HostLoginPassword;
        // The mode is inferred from the stored login: an empty login means Windows authentication,
        // and the password is then blanked.
        if (string.IsNullOrEmpty(Login)) {
          EnumAuthenticationMode = EnumAuthenticationType.WinAuthType;
        }
        else {
          EnumAuthenticationMode = EnumAuthenticationType.SqlServerAuthType;
        }
        if (EnumAuthenticationMode == EnumAuthenticationType.WinAuthType) {
          Password = string.Empty;
        }
        LoginTimeOutSec = trl.LoginTimeOutSec;
      }
      else {
        // Service is stopped - have to read from registry.
        LocalHostName = _agentPropertiesMain.RegistryProperties.ConnectionServerHost;
        // Registry values carry no login here, so this path always yields Windows authentication
        // with an empty login and password.
        EnumAuthenticationMode = EnumAuthenticationType.WinAuthType;
        Login = string.Empty;
        Password = string.Empty;
        LoginTimeOutSec = _agentPropertiesMain.RegistryProperties.ConnectionLoginTimeout;
      }

      // From here on, the Login and Password setters treat changes as user edits.
      _loadingIndicator = false;
    }
    public string GetScript(bool publicPassword) {
      // Snapshot taken before editing. Only values that differ from it, plus a touched password,
      // produce script lines.
      ConnectionProperties cp = _agentPropertiesMain.OriginalAgentPropertiesMain.ConnectionProperties;

      StringBuilder buff = new StringBuilder();
      StringBuilder buff2 = new StringBuilder();
      string databaseOwner;

      // Service is running.
      if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running || _agentPropertiesMain.IConnection.Version.Major <= 8) {
        // A mode change maps SQL Server authentication to '1' and Windows authentication to '0'
        // for @regular_connections. A changed time-out is added to the same buffer, so both go
        // into one sp_set_sqlagent_properties call.
        if (EnumAuthenticationMode != cp.EnumAuthenticationMode) {
          if (EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType) {
            buff2.AppendToSBuilder("@regular_connections = '1'");
          }
          else {
            buff2.AppendToSBuilder("@regular_connections = '0'");
          }
        }
        if (LoginTimeOutSec != cp.LoginTimeOutSec) {
          buff2.AppendToSBuilder(string.Format("@login_timeout = '{0}'", LoginTimeOutSec.ToString()));
        }

        if (buff2.Length > 0) {
          buff.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties {0}", buff2.ToString());
          buff.AppendLine();
          // Clearing buff2 leaves it empty for any later reuse.
          buff2.Length = 0;
        }

        if (EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType) {
          if (Login != cp.Login) {
            buff.AppendFormat("EXEC master.{0}.xp_sqlagent_param 1, N'HostLoginID', {1}", getStoredProcedureOwner(), N(Login));
            buff.AppendLine();
          }
          // The password is not compared with the original. It is scripted whenever the user
          // touched it, masked unless publicPassword is true.
          if(_password_touched) {
            buff.AppendFormat("EXEC master.{0}.xp_sqlagent_param 3, N'HostPassword', {1}", getStoredProcedureOwner(), NPwdSmart(Password, publicPassword));
            buff.AppendLine();
          }
        }
        if (LocalHostName != cp.LocalHostName) {
          buff.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties @local_host_server={0}", N(LocalHostName));
          buff.AppendLine();
        }
      }
      // Service is not running.
      else {
        // Deal with registry.
        databaseOwner = ScriptUtils.SysOrDbo(_agentPropertiesMain.IConnection);
        // In the stopped-service branch, only the host name and the time-out are scripted, as
        // xp_instance_regwrite calls under the SQLServerAgent key. Single quotes in the host name
        // are doubled, for example O'Brien becomes O''Brien.
        if (LocalHostName != cp.LocalHostName) {
          buff.AppendFormat("EXEC master.{0}.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\SQLServerAgent', N'ServerHost', N'REG_SZ', N'{1}'", databaseOwner, LocalHostName.Replace("'", "''"));
          buff.AppendLine();
        }
        if (LoginTimeOutSec != cp.LoginTimeOutSec) {
          buff.AppendFormat("EXEC master.{0}.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\SQLServerAgent', N'LoginTimeout', N'REG_DWORD', {1}", databaseOwner, LoginTimeOutSec.ToString());
          buff.AppendLine();
        }
      }
      // Returns an empty string when nothing differs from the original.
      return buff.ToString();
    }
    
  } // end of class

} // end of ns Quest.Toad.SqlServer.Doe.AgentProperties
