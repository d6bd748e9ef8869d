/*
 * Shows the SQL Server Agent service's state in a modal dialog, lets the user change its startup
 * type and logon account, start or stop it, and applies changes through WMI.
 * ActivateForm(GeneralProperties) binds the form to the agent's shared
 * ServiceStartupAccountProperties. Each refresh rereads those properties and repaints the controls
 * with _loadingIndicator raised, so the edit handlers can tell program writes from user typing. OK
 * and Apply validate the input, copy the screen into the properties and pass them to
 * ChangeAccountMethod, either directly or through the elevation helper when
 * DoeUtils.ElevationIsNeed asks for it. Start and stop take the same elevated-or-direct path, and
 * after each service change the agent properties cache is invalidated and the form rereads. The
 * static AgentStart and AgentStop entry points reuse the start/stop path without opening the form.
 */
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Action;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.ADPicker;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.Gui.Confirmations;
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Torritix.Common.Attributes;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.Notification;
using Quest.Toad.Util;
using System.Management;
using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.AgentProperties {
    /// <summary>
    /// The public ActivateForm must run before the form is shown or closed, because the refresh
    /// methods and OnClosing dereference _agentPropertiesMain and _startupProperties.
    /// </summary>
    public sealed class ServiceStartupAccountForm: BaseFormModal {
        /// <summary>
        /// Starts true so that the EditValueChanged events raised while controls are filled do not
        /// blank the paired password box. setBtnStartStopApply_enabled lowers it as the last step
        /// of every refresh.
        /// </summary>
        private Boolean _loadingIndicator = true;
        /// <summary>
        /// Set by the first user edit to either password box after loading. From then on, edits no
        /// longer blank the other box. Nothing in this class resets it, so that blanking happens
        /// once per form instance.
        /// </summary>
        private Boolean _password_touched;
        private AgentPropertiesMain _agentPropertiesMain;
        /// <summary>
        /// The same object as _agentPropertiesMain.ServiceStartupAccountProperties. The screen is
        /// written into it by saveToPL and overwritten by RereadValues, so its contents depend on
        /// which of the two ran last.
        /// </summary>
        private ServiceStartupAccountProperties _startupProperties;
        private ADPicker _adPicker;
        /// <summary>
        /// Released in Dispose when the form is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private SimpleButton buttonOk;
        private SimpleButton buttonCancel;
        private LabelControl labelServiceState;
        private LabelControl labelStartupType;
        private LabelControl labelServiceStateValue;
        private SimpleButton buttonStart;
        private SimpleButton buttonStop;
        private RadioGroup radioGroupAccountType;
        private TextEdit textEditLogin;
        private PanelControl panelLoginAndPwd;
        private TextEdit textEditPassword;
        private TextEdit textEditConfirmPassword;
        private LabelControl labelControl2;
        private LabelControl labelPassword;
        private ComboBoxEdit comboBoxEdit_StartupType;
        private PanelControl panelControl1;
        private SimpleButton buttonApply;
        private LabelControl labelControl1;
        private LabelControl labelLine2;
        private LabelControl labelLogonAs;
        private SimpleButton buttonBrowse;

        /// <summary>
        /// CancelButton maps Esc to buttonCancel, so closing by keyboard also goes through
        /// closeForm.
        /// </summary>
        public ServiceStartupAccountForm()
        {
            InitializeComponent();
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Pulls the agent model from the general properties page, keeps a reference to its
        /// startup-account properties, and then fills the controls from them.
        /// </summary>
        public void ActivateForm(GeneralProperties generalProperties) {
            _agentPropertiesMain = generalProperties.AgentPropertiesMain;
            _startupProperties = _agentPropertiesMain.ServiceStartupAccountProperties;
            ActivateForm();
        }

        /// <summary>
        /// Full refresh: rereads the service, rebuilds the startup type list and copies every
        /// stored value onto the controls. Because login and passwords are repainted too, any
        /// unapplied edits are discarded. It runs after a successful Apply, after Start or Stop,
        /// and after a failed OK.
        /// </summary>
        private void ActivateForm() {
            // Raised before any control is set, so the password change handlers skip their
            // blanking while the boxes are filled.
            _loadingIndicator = true;

            // The agent state cache is invalidated before the reread, so the reread is not served
            // from state cached before the last start, stop or change.
            SqlServerAgentStateTrl.GetSqlServerAgentStateTrl(_agentPropertiesMain.IConnection).InvalidateCache();
            _startupProperties.RereadValues();
            // The list is cleared first because this method runs again after Apply, Start and
            // Stop. Without the Clear, each refresh would append three more entries.
            comboBoxEdit_StartupType.Properties.Items.Clear();
            comboBoxEdit_StartupType.Properties.Items.Add(prepareStartupObjectItem(EnumStartupType.Automatic));
            comboBoxEdit_StartupType.Properties.Items.Add(prepareStartupObjectItem(EnumStartupType.Manual));
            comboBoxEdit_StartupType.Properties.Items.Add(prepareStartupObjectItem(EnumStartupType.Disabled));

            // Selects the entry whose stored enum equals the current startup type. For example, a
            // Manual service selects index 1. If no entry matches, no index is set here.
            for (int i = 0; i < comboBoxEdit_StartupType.Properties.Items.Count; i++) {
                EditorData ed = comboBoxEdit_StartupType.Properties.Items[i] as EditorData;
                if (ed != null) {
                    EnumStartupType type = (EnumStartupType)ed.ObjectValue;
                    if (type == _startupProperties.StartupType) {
                        comboBoxEdit_StartupType.SelectedIndex = i;
                        comboBoxEdit_StartupType.Text = ed.ToString();
                        break;
                    }
                }
            }
            // Radio index 0 means the system account and 1 means a named account.
            // setVisibleControls, errorCheck and saveToPL rely on the same mapping. When the index
            // changes, the radio handler enables Apply, but Apply is switched off again at the end
            // of this refresh.
            if (_startupProperties.AccountType == EnumAccountType.System) {
                radioGroupAccountType.SelectedIndex = 0;
            }
            else {
                radioGroupAccountType.SelectedIndex = 1;
            }

            textEditLogin.Text = _startupProperties.Login;
            // The stored password goes into both boxes, so errorCheck's mismatch test passes when
            // the user leaves the password as it is.
            textEditPassword.Text = _startupProperties.Password;
            textEditConfirmPassword.Text = _startupProperties.Password;
            labelServiceStateValue.Text = DoeUtils.GetGlobalizedName(_startupProperties.ServiceState);
            setBtnStartStopApply_enabled();
        }

        /// <summary>
        /// Lighter refresh: rereads the service and updates only the state label and buttons. The
        /// startup type, account and password boxes stay as the user left them.
        /// </summary>
        private void ActivateForm_onlyStartStopIndicator() {
            _loadingIndicator = true;

            SqlServerAgentStateTrl.GetSqlServerAgentStateTrl(_agentPropertiesMain.IConnection).InvalidateCache();
            _startupProperties.RereadValues();

            labelServiceStateValue.Text = DoeUtils.GetGlobalizedName(_startupProperties.ServiceState);
            setBtnStartStopApply_enabled();
        }

        /// <summary>
        /// Running disables Start, Stopped disables Stop, and any other state leaves both enabled.
        /// Apply is disabled because the controls now match the reread values. _loadingIndicator is
        /// cleared last, so this call has to be the final step of a refresh.
        /// </summary>
        private void setBtnStartStopApply_enabled() {
            if (_startupProperties.ServiceState == EnumServiceState.Running) {
                buttonStart.Enabled = false;
                buttonStop.Enabled = true;
            }
            else {
                if (_startupProperties.ServiceState == EnumServiceState.Stopped) {
                    buttonStart.Enabled = true;
                    buttonStop.Enabled = false;
                }
                else {
                    buttonStart.Enabled = true;
                    buttonStop.Enabled = true;
                }
            }
            this.buttonApply.Enabled = false;
            _loadingIndicator = false;
        }

        /// <summary>
        /// Rereads the service before closing, so the shared properties object holds the service's
        /// current settings rather than unapplied screen edits. If the reread throws, the error is
        /// shown and an OK close is abandoned, leaving the form open, while a Cancel close still
        /// goes ahead.
        /// </summary>
        private void closeForm(DialogResult result) {
            Boolean needSkip = false;
            try {
                _startupProperties.RereadValues();
            }
            catch(Exception ex) {
                needSkip = true;
                NotificationManager.Exception(this, ex, true);
            }
            if(!needSkip || result == DialogResult.Cancel) {
                DialogResult = result;
                Close();
            }
        }

        /// <summary>
        /// Maps the combo's selected caption back to an enum value by a case-insensitive comparison
        /// with each value's localized name. If no name matches, it falls back to Automatic.
        /// SelectedItem must not be null, or the ToString call throws.
        /// </summary>
        private EnumStartupType readStartupType() {
            EnumStartupType retval = EnumStartupType.Automatic;
            string selectedText = this.comboBoxEdit_StartupType.SelectedItem.ToString();
            foreach(EnumStartupType startup in System.Enum.GetValues(typeof(EnumStartupType))) {
                string s = DoeUtils.GetGlobalizedName(startup);
                if(String.Compare(s, selectedText, true) == 0) {
                    retval = startup;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Sets the start mode and logon account through the WMI Change method of the named
        /// service, with up to tryCount passes. It returns OK when one Change call succeeds, and
        /// Abort in every other case. Abort comes back when elevation is cancelled, when the
        /// service is missing, when a change fails while elevate is false, or when all passes end
        /// without success. A restart is offered on success if the service was running.
        /// </summary>
        private static DialogResult ChangeAccountMethod(Boolean isSql2000
                                                        , Boolean serviceNowRunning, String machineName, String serviceName
                                                        , Boolean accountSpecifiedManually, String login, String pwd
                                                        , Boolean serviceStartAuto, Boolean serviceStartManual, Boolean serviceDisabled) {
            DialogResult resultStep1 = DialogResult.Cancel; // step 1. - change Logon Account Name and password 
            DialogResult resultStep2 = DialogResult.Cancel; // step 2. - change Startup ( Automatic/Manual/Dissabled )
    
            // Each pass sends its attempt number i to WmiHelper.GetOms.
            int tryCount = 3;
            const string localSystem = "LocalSystem";
            bool elevate;
            bool elevateCanceled;
    
            ManagementScope ms = null;
            for(int i = 1; i <= tryCount; i++) {
                try {
                    resultStep1 = DialogResult.Cancel;
                    resultStep2 = DialogResult.Cancel;
                    // change "Account Name" and "Password"
                    string _login = string.Empty;
                    string _pwd = string.Empty;
                    // Credentials reach GetOms only for a named account. For the system account,
                    // empty strings are passed.
                    if(accountSpecifiedManually) {
                        _login = login;
                        _pwd = pwd;
                    }     
                    ms = WmiHelper.GetOms(machineName, _login, _pwd, out elevateCanceled, out elevate, i);
                    if(elevateCanceled) {
                        return DialogResult.Abort;
                    }
                    // A null scope skips to the next pass. If all three passes get no scope, the
                    // method returns Abort.
                    if(ms == null) continue;
                    ManagementObject mo = WmiHelper.GetManagementObject(ms, serviceName);
                    // A missing service shows a message and stops the loop, so the method returns
                    // Abort without further passes.
                    if(mo == null) {
                        ConfirmationForm.Show(ConfirmationButtons.OK, Global.ApplicationTitle, Strings.GetLocalizedName("Sql agent service is not found."));
                        resultStep1 = DialogResult.Cancel;
                        break;
                    }

                    // Disabled is the default, and Manual is tested after Automatic, so Manual
                    // would win if both flags were set. ExecSetServiceProperties derives the flags
                    // from one enum, so at most one of them is true.
                    EnumStartupType startupType = EnumStartupType.Disabled;
                    if(serviceStartAuto) startupType = EnumStartupType.Automatic;
                    if(serviceStartManual) startupType = EnumStartupType.Manual;

                    ManagementBaseObject managementBaseObject = mo.GetMethodParameters("Change");
                    managementBaseObject["StartMode"] = AttributeUtils.GetScriptString(startupType);
                    if(accountSpecifiedManually) {
                        managementBaseObject["StartName"] = login;
                        managementBaseObject["StartPassword"] = pwd;
                    }
                    else {
                        // The system account is sent as LocalSystem with an empty password.
                        managementBaseObject["StartName"] = localSystem;
                        managementBaseObject["StartPassword"] = string.Empty;
                    }
                    ManagementBaseObject retObj = mo.InvokeMethod("Change", managementBaseObject, null);
                    // ReturnValue is converted to int with -1 as the fallback, and only the
                    // Success code counts. A missing or unconvertible value therefore yields -1
                    // and fails.
                    Boolean resultRetVal = DoeUtils.ConvertToInt(retObj["ReturnValue"], -1) == (Int32)EnumServiceMethodResult.Success;
                    if(!resultRetVal) {
                        // For a named account, a failed call is retried once with a qualified
                        // name. A login with no backslash or @ is prefixed with the machine name,
                        // so "svc" on machine SRV1 is resent as SRV1\svc. "CORP\svc" or "svc@corp"
                        // is resent unchanged.
                        if(accountSpecifiedManually) {
                            string name;
                            if(login.IndexOfAny(new Char[] { '\\', '@' }) != -1) {
                                name = login;
                            }
                            else {
                                name = string.Format(@"{0}\{1}", machineName, login);
                            }
                            managementBaseObject["StartName"] = name;
    
                            retObj = mo.InvokeMethod("Change", managementBaseObject, null);
                            resultRetVal = DoeUtils.ConvertToInt(retObj["ReturnValue"], -1) == (Int32)EnumServiceMethodResult.Success;
                        }
                    }
                    // After a successful change on a running service, the user is asked whether to
                    // restart it. The result of the restart does not affect the value returned
                    // here.
                    if(resultRetVal) {
                        resultStep1 = DialogResult.OK;
                        if(serviceNowRunning) {
                            DialogResult joblessResult = ConfirmationForm.Show(ConfirmationButtons.YesNo, Global.ApplicationTitle, Global.GetString(typeof(ServiceStartupAccountForm), "The SQL Server Agent needs to be restarted for this action to take effect. Do you want to restart the agent now?"));
                            if(joblessResult == DialogResult.Yes || joblessResult == DialogResult.OK) {
                                StartStopIndicatorForm.ExecuteStartStopRestart(ms, mo, serviceName, EnumStartStopRestart.Restart);
                            }
                        }
                        // Step 2 is marked done at the same point as step 1, because one Change
                        // call sets both the account and the start mode.
                        resultStep2 = DialogResult.OK;
                    }
                    else {
                        // The failure box shows the raw ReturnValue. When elevate is false the
                        // method returns Abort at once. Otherwise the loop continues with the next
                        // pass.
                        ConfirmationForm.Show(ConfirmationButtons.OK, Global.ApplicationTitle, Strings.GetLocalizedName("Changing Agent Service parameters has failed. Error code {0}.", retObj["ReturnValue"]));
                        if(i > tryCount || !elevate) {
                            return DialogResult.Abort;
                        }
                    }
                    if(resultStep1 == DialogResult.OK && resultStep2 == DialogResult.OK) {
                        break;
                    }
                    ms = null;
                }
                catch(Exception ex) {
                    NotificationManager.Exception(null, ex, true);
                    ms = null;
                }
            }
            if(resultStep1 == DialogResult.OK && resultStep2 == DialogResult.OK) {
                return DialogResult.OK;
            }
            return DialogResult.Abort;
        }

        /// <summary>
        /// Runs the start or stop through the elevation helper when DoeUtils.ElevationIsNeed says
        /// so, and in process otherwise. The DialogResult is dropped in both branches, so callers
        /// learn the outcome only by rereading the service state. A MessagePumpException from the
        /// elevation channel is shown as an error box and does not propagate.
        /// </summary>
        private static void startOrStopService(string machineName, string serviceName, EnumStartStopRestart startOrStop) {
            if(DoeUtils.ElevationIsNeed()) {
                try {
                    Elevation.Elevation.Elevate(
                        new StartOrStopServiceHandler(startOrStopServiceElevate), machineName, serviceName, startOrStop);
                }
                catch(Torritix.NamedPipeRPC.MessagePumpException ex) {
                    ConfirmationForm.Show(ConfirmationButtons.OK, System.Drawing.SystemIcons.Error, Global.GetString(typeof(ServiceStartupAccountForm), "Quest Elevation"), ex.Message, null, null);
                }
            }
            else {
                startOrStopServiceElevate(machineName, serviceName, startOrStop);
            }
        }

        /// <summary>
        /// Delegate target for the elevated call. It starts with no scope, so
        /// startOrStopServiceWOElevate opens its own.
        /// </summary>
        private static DialogResult startOrStopServiceElevate(string machineName, string serviceName, EnumStartStopRestart startOrStop) {
            ManagementScope _ms = null;
            return startOrStopServiceWOElevate(ref _ms, machineName, serviceName, startOrStop);
        }

        /// <summary>
        /// Opens a WMI scope with empty credentials when none is passed in, looks up the service
        /// and hands it to the start/stop indicator form. It returns OK when that form reports OK
        /// or Yes, and Abort otherwise. A null scope, a missing service or an exception moves on to
        /// the next of three passes. The scope is kept between passes unless an exception clears
        /// it, and the caller sees the final scope through the ref parameter.
        /// </summary>
        private static DialogResult startOrStopServiceWOElevate(ref ManagementScope _ms, string machineName, string serviceName, EnumStartStopRestart startOrStop) {
            int tryCount = 3;
            int i;
            DialogResult result = DialogResult.Abort;
            string login = string.Empty;
            string pwd = string.Empty;
            for(i = 1; i <= tryCount; i++) {
                if(i > 4) break;
                try {
                    if(_ms == null) {
                        Boolean elevate;
                        Boolean elevateCanceled;
                        _ms = WmiHelper.GetOms(machineName, login, pwd, out elevateCanceled, out elevate, i, string.Empty);
                        if(elevateCanceled) {
                            return DialogResult.Abort;
                        }
                    }
    
                    if(_ms == null) continue;
                    ManagementObject mo = WmiHelper.GetManagementObject(_ms, serviceName);
                    if(mo != null) {
                        DialogResult dr = StartStopIndicatorForm.ExecuteStartStopRestart(_ms, mo, serviceName, startOrStop);
                        if(dr == DialogResult.OK || dr == DialogResult.Yes) {
                            result = DialogResult.OK;
                        }
                        break;
                    }
                }
                catch(Exception ex) {
                    NotificationManager.Exception(null, ex, true);
                    _ms = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps an enum value with its localized caption. readStartupType later matches on that
        /// caption, so both sides must use DoeUtils.GetGlobalizedName.
        /// </summary>
        private static EditorData prepareStartupObjectItem(EnumStartupType startupType) {
            EditorData ed = new EditorData();
            ed.ObjectValue = startupType;
            ed.ToStringValue = DoeUtils.GetGlobalizedName(startupType);
            ed.ObjectValue = startupType;
            return ed;
        }

        /// <summary>
        /// Only enables or disables the login panel. Text already in its boxes is kept, and
        /// saveToPL still copies it.
        /// </summary>
        private void setVisibleControls() {
            if(radioGroupAccountType.SelectedIndex == 0) {
                this.panelLoginAndPwd.Enabled = false;
            }
            else {
                this.panelLoginAndPwd.Enabled = true;
            }
        }

        /// <summary>
        /// Returns the number of problems found, which is 0 or 1. The else-if chain stops at the
        /// first failure and shows a single message. Only the named-account choice is checked, and
        /// the system account returns 0. Example: login "svc", password "a", confirm "b" shows
        /// "Passwords mismatch." and returns 1.
        /// </summary>
        private int errorCheck() {
            int retval = 0;
            if(radioGroupAccountType.SelectedIndex == 1) {
                if(String.IsNullOrEmpty(textEditLogin.Text)) {
                    retval++;
                    ConfirmationForm.Show(ConfirmationButtons.OK, Global.ApplicationTitle, Global.GetString(typeof(ServiceStartupAccountForm), "You must specify non-blank login"));
                }
                else if(String.IsNullOrEmpty(textEditPassword.Text)) {
                    retval++;
                    ConfirmationForm.Show(ConfirmationButtons.OK, Global.ApplicationTitle, Global.GetString(typeof(ServiceStartupAccountForm), "You must specify non-blank password"));
                }
                else if(String.IsNullOrEmpty(textEditConfirmPassword.Text)) {
                    retval++;
                    ConfirmationForm.Show(ConfirmationButtons.OK, Global.ApplicationTitle, Global.GetString(typeof(ServiceStartupAccountForm), "You must specify non-blank password"));
                }
                else if(textEditPassword.Text != textEditConfirmPassword.Text) {
                    retval++;
                    ConfirmationForm.Show(ConfirmationButtons.OK, Global.ApplicationTitle, Global.GetString(typeof(ServiceStartupAccountForm), "Passwords mismatch."));
                }
            }
            return retval;
        }

        /// <summary>
        /// Copies the screen into the shared properties. Login and password are copied even for the
        /// system account, and ChangeAccountMethod then sends LocalSystem with an empty password
        /// instead.
        /// </summary>
        private void saveToPL() {
            _startupProperties.StartupType = readStartupType();
            if(radioGroupAccountType.SelectedIndex == 0) {
                _startupProperties.AccountType = EnumAccountType.System;
            }
            else {
                _startupProperties.AccountType = EnumAccountType.SpecifiedManually;
            }
            _startupProperties.Login = this.textEditLogin.Text;
            _startupProperties.Password = this.textEditPassword.Text;
        }

        /// <summary>
        /// This method compares the values on screen with freshly reread service values. It first
        /// copies the screen into the properties and records them, then rereads, then copies the
        /// screen back. That final step matters because the rereading overwrites the properties,
        /// and the caller later sends them to the service. The login is compared only when both
        /// sides use a manual account. The password is compared the same way, so a password-only
        /// change counts as a difference.
        /// </summary>
        private Boolean diff_found() {
            Boolean retval = false;
            saveToPL();
            EnumStartupType old_startupType = _startupProperties.StartupType;
            EnumAccountType old_accountType = _startupProperties.AccountType;
            String old_login = _startupProperties.Login;
            String old_password = _startupProperties.Password;

            _startupProperties.RereadValues();

            if(_startupProperties.StartupType != old_startupType) retval = true;
            if(_startupProperties.AccountType != old_accountType) {
                retval = true;
            }
            else {
                if(old_accountType == EnumAccountType.SpecifiedManually) {
                    if(_startupProperties.Login != old_login) retval = true;
                    if(_startupProperties.Password != old_password) retval = true;
                }
            }

            saveToPL();
            return retval;
        }

        /// <summary>
        /// Any change of account type marks the form as having unapplied changes and switches the
        /// login panel on or off.
        /// </summary>
        private void radioGroupAccountType_SelectedIndexChanged(object sender, EventArgs e) {
            buttonApply.Enabled = true;
            setVisibleControls();
        }

        /// <summary>
        /// Signature handed to the elevation helper for ChangeAccountMethod. Its parameter list has
        /// to stay identical to that method's for the delegate to bind.
        /// </summary>
        private delegate DialogResult SetServicePropertiesHandler(Boolean isSql2000
                                              , Boolean serviceNowRunning, String machineName, String serviceName
                                              , Boolean accountSpecifiedManually, String login, String pwd
                                              , Boolean serviceStartAuto, Boolean serviceStartManual, Boolean serviceDisabled);

        /// <summary>
        /// Signature handed to the elevation helper for startOrStopServiceElevate.
        /// </summary>
        private delegate DialogResult StartOrStopServiceHandler(string machineName, string serviceName, EnumStartStopRestart startOrStop);

        /// <summary>
        /// Returns true on success. In the elevated branch only OK counts, and a result that is
        /// missing or not a DialogResult counts as false. In the direct branch, OK or Yes counts.
        /// </summary>
        private static Boolean SetServicePropertiesElevate(Boolean isSql2000
                                                        , Boolean serviceNowRunning, String machineName, String serviceName
                                                        , Boolean accountSpecifiedManually, String login, String pwd
                                                        , Boolean serviceStartAuto, Boolean serviceStartManual, Boolean serviceDisabled) {
            if(DoeUtils.ElevationIsNeed()) {
                Object result = null;
                try {
                    result = Elevation.Elevation.Elevate(new SetServicePropertiesHandler(ChangeAccountMethod),
                                                                    isSql2000
                                                                    , serviceNowRunning, machineName, serviceName
                                                                    , accountSpecifiedManually, login, pwd
                                                                    , serviceStartAuto, serviceStartManual, serviceDisabled);

                }
                catch(Torritix.NamedPipeRPC.MessagePumpException ex) {
                    ConfirmationForm.Show(ConfirmationButtons.OK, System.Drawing.SystemIcons.Error, Global.GetString(typeof(ServiceStartupAccountForm), "Quest Elevation"), ex.Message, null, null);
                }

                DialogResult dialogResult = DialogResult.Cancel;
                // result stays null when the elevation call threw MessagePumpException, and the
                // method then returns false.
                if(result != null && result is DialogResult) {
                    dialogResult = (DialogResult)result;

                }
                return dialogResult == DialogResult.OK;
            }
            else {
                DialogResult dialogResult = ChangeAccountMethod(isSql2000
                                        , serviceNowRunning, machineName, serviceName
                                        , accountSpecifiedManually, login, pwd
                                        , serviceStartAuto, serviceStartManual, serviceDisabled);
                return (dialogResult == DialogResult.OK || dialogResult == DialogResult.Yes);
            }
        }

        /// <summary>
        /// Sends the values already stored in _startupProperties, so saveToPL (directly or through
        /// diff_found) must run first. The stored service state decides whether ChangeAccountMethod
        /// offers a restart. The agent properties cache is invalidated whether or not the change
        /// succeeded.
        /// </summary>
        private bool ExecSetServiceProperties() {
            // A major version of 8 or lower means SQL Server 2000 or earlier.
            Boolean isSql2000 = _agentPropertiesMain.IConnection.Version.Major <= 8;


            AgentServicePropertyTrl _agentServicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(_agentPropertiesMain.IConnection);
            string machineName = _agentServicePropertyTrl.MachineName;
            string serviceName = AgentPropertiesMain.GetAgentServiceName(_agentPropertiesMain.IConnection);
            Boolean serviceStartAuto = _startupProperties.StartupType == EnumStartupType.Automatic;
            Boolean serviceStartManual = _startupProperties.StartupType == EnumStartupType.Manual;
            Boolean serviceDisabled = _startupProperties.StartupType == EnumStartupType.Disabled;
            Boolean accountSpecifiedManually = _startupProperties.AccountType == EnumAccountType.SpecifiedManually;
            string login = _startupProperties.Login;
            string pwd = _startupProperties.Password;
            bool resultReturnVal = SetServicePropertiesElevate(isSql2000
                                                        , _agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running, machineName, serviceName
                                                        , accountSpecifiedManually, login, pwd
                                                        , serviceStartAuto, serviceStartManual, serviceDisabled);
            Cache.LiveCache.InvalidateCache(SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrlLocation(_agentPropertiesMain.IConnection), true);
            return resultReturnVal;
        }

        /// <summary>
        /// With valid input, the form closes at once when nothing differs from the service, or
        /// after a successful apply. If the apply fails, the form refreshes. When the service is
        /// then not running, the user is offered to start it, and the form closes only if the
        /// service is running afterwards. In every other case the form stays open showing the
        /// reread values.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e) {
            if(errorCheck() == 0) {
                if(diff_found()) {
                    if(ExecSetServiceProperties()) {
                        closeForm(DialogResult.OK);
                        return;
                    }
                }
                else {
                    closeForm(DialogResult.OK);
                    return;
                }
                bool needClose = false;
                // This refresh discards the unapplied edits and rereads the service state that is
                // tested below.
                ActivateForm();
                if(this._startupProperties.ServiceState != EnumServiceState.Running) {
                    DialogResult dr = ConfirmationForm.Show(
                                                    new ConfButtons(new[]  {
                                                        new ConfirmationButton(Global.GetString(typeof(ServiceStartupAccountForm), "&Start Service"), DialogResult.OK, true),
                                                        new ConfirmationButton(Global.GetString(typeof(ServiceStartupAccountForm), "&Cancel"), DialogResult.Cancel, false)
                                                    })
                                                , System.Drawing.SystemIcons.Exclamation
                                                , Global.ApplicationTitle
                                                , Strings.GetLocalizedName("You must start the SQL Server Agent service to edit the agent properties. Do you want to start the agent service now?")
                                                , String.Empty);
                    // The custom Start button returns OK, and Yes is accepted as well.
                    if(dr == DialogResult.Yes || dr == DialogResult.OK) {
                        AgentServicePropertyTrl _agentServicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(_agentPropertiesMain.IConnection);
                        startOrStopService(_agentServicePropertyTrl.MachineName, AgentPropertiesMain.GetAgentServiceName(_agentPropertiesMain.IConnection), EnumStartStopRestart.Start);
                        Cache.LiveCache.InvalidateCache(SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrlLocation(_agentPropertiesMain.IConnection), true);
                        ActivateForm();
                        if(this._startupProperties.ServiceState == EnumServiceState.Running) {
                            needClose = true; // close change agent properties dialog. 
                        }
                    }
                }
                if(needClose) {
                    closeForm(DialogResult.OK);
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e) {
            closeForm(DialogResult.Cancel);
        }

        /// <summary>
        /// Unlike OK, Apply sends the values without checking for differences and keeps the form
        /// open. The refresh after a success also disables Apply. On failure the edits stay on
        /// screen.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e) {
            if(errorCheck() == 0) {
                saveToPL();
                if(ExecSetServiceProperties()) {
                    ActivateForm();
                }
            }
        }

        /// <summary>
        /// Starts the service, drops the cached agent properties and refreshes. The refresh also
        /// discards any unapplied edits on the form.
        /// </summary>
        private void simpleButtonStart_Click(object sender, EventArgs e) {
            AgentServicePropertyTrl _agentServicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(_agentPropertiesMain.IConnection);
            startOrStopService(_agentServicePropertyTrl.MachineName, AgentPropertiesMain.GetAgentServiceName(_agentPropertiesMain.IConnection), EnumStartStopRestart.Start);
            Cache.LiveCache.InvalidateCache(SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrlLocation(_agentPropertiesMain.IConnection), true);
            ActivateForm();
        }

        /// <summary>
        /// Stops the service with the same cache invalidation and refresh as Start.
        /// </summary>
        private void simpleButtonStop_Click(object sender, EventArgs e) {
            AgentServicePropertyTrl _agentServicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(_agentPropertiesMain.IConnection);
            startOrStopService(_agentServicePropertyTrl.MachineName, AgentPropertiesMain.GetAgentServiceName(_agentPropertiesMain.IConnection), EnumStartStopRestart.Stop);
            Cache.LiveCache.InvalidateCache(SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrlLocation(_agentPropertiesMain.IConnection), true);
            ActivateForm();
        }

        /// <summary>
        /// Replaces the login text with the picker's result, seeding the picker with the current
        /// text.
        /// </summary>
        private void ButtonBrowse_Click(object sender, EventArgs e) {
            if(_adPicker == null) _adPicker = new ADPicker();
            this.textEditLogin.Text = ADPicker.RunDialog(_agentPropertiesMain.IConnection,Handle, this.textEditLogin.Text);
        }

        private void textEditLogin_EditValueChanged(object sender, EventArgs e) {
            buttonApply.Enabled = true;
        }

        /// <summary>
        /// After loading, the first user edit to either password box blanks the other, so both must
        /// be typed again. The flag is set before the other box is cleared, so the change event
        /// that the clearing raises does not blank this box in turn. Example: the user types in
        /// Password, Confirm empties, and errorCheck rejects until Confirm is filled.
        /// </summary>
        private void textEditPassword_EditValueChanged(object sender, EventArgs e) {
            if(!_loadingIndicator) {
                if(!_password_touched) {
                    _password_touched = true;
                    textEditConfirmPassword.Text = string.Empty;
                }
            }
            buttonApply.Enabled = true;
        }

        /// <summary>
        /// Mirror of the password handler: the first user edit here blanks the Password box
        /// instead.
        /// </summary>
        private void textEditConfirmPassword_EditValueChanged(object sender, EventArgs e) {
            if(!_loadingIndicator) {
                if(!_password_touched) {
                    _password_touched = true;
                    textEditPassword.Text = string.Empty;
                }

            }
            buttonApply.Enabled = true;
        }

        private void comboBoxEdit_StartupType_SelectedIndexChanged(object sender, EventArgs e) {
            buttonApply.Enabled = true;
        }

        /// <summary>
        /// After the base handling, if the agent property data was not loaded and the service is
        /// now running, the service state is refreshed and both the working and the original
        /// property sets reload. Listeners are then told the properties were updated, whether or
        /// not that reload ran.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            base.OnClosing(e);
            if(!_agentPropertiesMain.DataSuccessfullySelected) {
                if(_startupProperties.ServiceState == EnumServiceState.Running) { // потому что в этом случае нужно обновить открытые формы со свойствами агента, в которых нет ServiceStartupAccount-а.
                    _agentPropertiesMain.ServiceStartupAccountProperties.RefreshServiceState();
                    _agentPropertiesMain.OriginalAgentPropertiesMain.ServiceStartupAccountProperties.RefreshServiceState();
                    _agentPropertiesMain.ReloadAll();
                    _agentPropertiesMain.OriginalAgentPropertiesMain.ReloadAll();
                }
            }
            _agentPropertiesMain.OnPropertiesUpdatedAll();
        }

        /// <summary>
        /// Menu entry: resolves the connection from the clicked item and returns quietly when
        /// either the collection or the connection is null.
        /// </summary>
        public static void AgentStart(object sender, ItemClickEventArgs e) {
            TrlCollection selectedTrlCollection = ActionEditForm.GetTrlCollection(e);
            IConnection iConnection = ActionEditForm.GetCurrentConnection(selectedTrlCollection);
            if(iConnection == null || selectedTrlCollection == null) return;

            AgentStart(iConnection);
        }

        /// <summary>
        /// Builds an agent properties model with the flags as passed and returns if its startup
        /// properties report that elevation was cancelled. Otherwise it starts the service and
        /// invalidates the cached agent properties, without showing any form.
        /// </summary>
        public static void AgentStart(IConnection connection) {
            AgentPropertiesMain ap = new AgentPropertiesMain(connection, false, true, false);
            if(ap.ServiceStartupAccountProperties.ElevationCancelled) return;
            AgentServicePropertyTrl agentServicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(connection);
            startOrStopService(agentServicePropertyTrl.MachineName, AgentPropertiesMain.GetAgentServiceName(connection), EnumStartStopRestart.Start);
            Cache.LiveCache.InvalidateCache(SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrlLocation(connection), true);
        }

        /// <summary>
        /// Same flow as AgentStart, except that it uses the default AgentPropertiesMain constructor
        /// and asks for Stop.
        /// </summary>
        public static void AgentStop(object sender, ItemClickEventArgs e) {
            TrlCollection selectedTrlCollection = ActionEditForm.GetTrlCollection(e);
            IConnection iConnection = ActionEditForm.GetCurrentConnection(selectedTrlCollection);
            if(iConnection == null || selectedTrlCollection == null) return;
            AgentPropertiesMain ap = new AgentPropertiesMain(iConnection);
            if(ap.ServiceStartupAccountProperties.ElevationCancelled) return;

            AgentServicePropertyTrl agentServicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(iConnection);
            startOrStopService(agentServicePropertyTrl.MachineName, AgentPropertiesMain.GetAgentServiceName(iConnection), EnumStartStopRestart.Stop);
            Cache.LiveCache.InvalidateCache(SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrlLocation(iConnection), true);
        }

        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls. Captions, sizes and positions come from the form's
        /// resources, and the event wiring here connects the handlers above. Radio values 0 and 1
        /// match the indexes used elsewhere. The startup combo blocks typing, so readStartupType
        /// sees only list captions.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceStartupAccountForm));
            buttonOk = new SimpleButton();
            buttonCancel = new SimpleButton();
            labelServiceState = new LabelControl();
            labelStartupType = new LabelControl();
            labelServiceStateValue = new LabelControl();
            buttonStart = new SimpleButton();
            buttonStop = new SimpleButton();
            radioGroupAccountType = new RadioGroup();
            panelLoginAndPwd = new PanelControl();
            buttonBrowse = new SimpleButton();
            textEditLogin = new TextEdit();
            labelControl2 = new LabelControl();
            textEditPassword = new TextEdit();
            labelPassword = new LabelControl();
            textEditConfirmPassword = new TextEdit();
            comboBoxEdit_StartupType = new ComboBoxEdit();
            panelControl1 = new PanelControl();
            buttonApply = new SimpleButton();
            labelControl1 = new LabelControl();
            labelLine2 = new LabelControl();
            labelLogonAs = new LabelControl();
            ((System.ComponentModel.ISupportInitialize)radioGroupAccountType.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelLoginAndPwd).BeginInit();
            panelLoginAndPwd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)textEditLogin.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)textEditPassword.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)textEditConfirmPassword.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)comboBoxEdit_StartupType.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            SuspendLayout();

            resources.ApplyResources(buttonOk, "buttonOk");
            helpTopicProvider.SetHelpFile(buttonOk, "");
            helpTopicProvider.SetHelpTopic(buttonOk, "");
            buttonOk.Name = "buttonOk";
            buttonOk.Click += new EventHandler(buttonOk_Click);

            resources.ApplyResources(buttonCancel, "buttonCancel");
            helpTopicProvider.SetHelpFile(buttonCancel, "");
            helpTopicProvider.SetHelpTopic(buttonCancel, "");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Click += new EventHandler(buttonCancel_Click);

            helpTopicProvider.SetHelpFile(labelServiceState, "");
            helpTopicProvider.SetHelpTopic(labelServiceState, "");
            resources.ApplyResources(labelServiceState, "labelServiceState");
            labelServiceState.Name = "labelServiceState";

            helpTopicProvider.SetHelpFile(labelStartupType, "");
            helpTopicProvider.SetHelpTopic(labelStartupType, "");
            resources.ApplyResources(labelStartupType, "labelStartupType");
            labelStartupType.Name = "labelStartupType";

            resources.ApplyResources(labelServiceStateValue, "labelServiceStateValue");
            helpTopicProvider.SetHelpFile(labelServiceStateValue, "");
            helpTopicProvider.SetHelpTopic(labelServiceStateValue, "");
            labelServiceStateValue.Name = "labelServiceStateValue";

            resources.ApplyResources(buttonStart, "buttonStart");
            helpTopicProvider.SetHelpFile(buttonStart, "");
            helpTopicProvider.SetHelpTopic(buttonStart, "");
            buttonStart.Name = "buttonStart";
            buttonStart.Click += new EventHandler(simpleButtonStart_Click);

            resources.ApplyResources(buttonStop, "buttonStop");
            helpTopicProvider.SetHelpFile(buttonStop, "");
            helpTopicProvider.SetHelpTopic(buttonStop, "");
            buttonStop.Name = "buttonStop";
            buttonStop.Click += new EventHandler(simpleButtonStop_Click);

            helpTopicProvider.SetHelpFile(radioGroupAccountType, "");
            helpTopicProvider.SetHelpTopic(radioGroupAccountType, "");
            resources.ApplyResources(radioGroupAccountType, "radioGroupAccountType");
            radioGroupAccountType.Name = "radioGroupAccountType";
            radioGroupAccountType.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            radioGroupAccountType.Properties.Appearance.Options.UseBackColor = true;
            radioGroupAccountType.Properties.BorderStyle = BorderStyles.NoBorder;
            radioGroupAccountType.Properties.Items.AddRange(new RadioGroupItem[] {
                new RadioGroupItem(0, "S&ystem account"),
                new RadioGroupItem(1, "T&his account:")
            });
            radioGroupAccountType.SelectedIndexChanged += new EventHandler(radioGroupAccountType_SelectedIndexChanged);

            panelLoginAndPwd.Appearance.BackColor = System.Drawing.Color.Transparent;
            panelLoginAndPwd.Appearance.Options.UseBackColor = true;
            panelLoginAndPwd.BorderStyle = BorderStyles.NoBorder;
            panelLoginAndPwd.Controls.Add(buttonBrowse);
            panelLoginAndPwd.Controls.Add(textEditLogin);
            panelLoginAndPwd.Controls.Add(labelControl2);
            panelLoginAndPwd.Controls.Add(textEditPassword);
            panelLoginAndPwd.Controls.Add(labelPassword);
            panelLoginAndPwd.Controls.Add(textEditConfirmPassword);
            helpTopicProvider.SetHelpFile(panelLoginAndPwd, "");
            helpTopicProvider.SetHelpTopic(panelLoginAndPwd, "");
            resources.ApplyResources(panelLoginAndPwd, "panelLoginAndPwd");
            panelLoginAndPwd.Name = "panelLoginAndPwd";
            toolTip.SetSuperTip(panelLoginAndPwd, null);

            resources.ApplyResources(buttonBrowse, "buttonBrowse");
            helpTopicProvider.SetHelpFile(buttonBrowse, "");
            helpTopicProvider.SetHelpTopic(buttonBrowse, "");
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Click += new EventHandler(ButtonBrowse_Click);

            helpTopicProvider.SetHelpFile(textEditLogin, "");
            helpTopicProvider.SetHelpTopic(textEditLogin, "");
            resources.ApplyResources(textEditLogin, "textEditLogin");
            textEditLogin.Name = "textEditLogin";
            textEditLogin.EditValueChanged += new EventHandler(textEditLogin_EditValueChanged);

            helpTopicProvider.SetHelpFile(labelControl2, "");
            helpTopicProvider.SetHelpTopic(labelControl2, "");
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.Name = "labelControl2";

            helpTopicProvider.SetHelpFile(textEditPassword, "");
            helpTopicProvider.SetHelpTopic(textEditPassword, "");
            resources.ApplyResources(textEditPassword, "textEditPassword");
            textEditPassword.Name = "textEditPassword";
            textEditPassword.Properties.PasswordChar = '*';
            textEditPassword.EditValueChanged += new EventHandler(textEditPassword_EditValueChanged);

            helpTopicProvider.SetHelpFile(labelPassword, "");
            helpTopicProvider.SetHelpTopic(labelPassword, "");
            resources.ApplyResources(labelPassword, "labelPassword");
            labelPassword.Name = "labelPassword";

            helpTopicProvider.SetHelpFile(textEditConfirmPassword, "");
            helpTopicProvider.SetHelpTopic(textEditConfirmPassword, "");
            resources.ApplyResources(textEditConfirmPassword, "textEditConfirmPassword");
            textEditConfirmPassword.Name = "textEditConfirmPassword";
            textEditConfirmPassword.Properties.PasswordChar = '*';
            textEditConfirmPassword.EditValueChanged += new EventHandler(textEditConfirmPassword_EditValueChanged);

            helpTopicProvider.SetHelpFile(comboBoxEdit_StartupType, "");
            helpTopicProvider.SetHelpTopic(comboBoxEdit_StartupType, "");
            resources.ApplyResources(comboBoxEdit_StartupType, "comboBoxEdit_StartupType");
            comboBoxEdit_StartupType.Name = "comboBoxEdit_StartupType";
            comboBoxEdit_StartupType.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)
            });
            comboBoxEdit_StartupType.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            comboBoxEdit_StartupType.SelectedIndexChanged += new EventHandler(comboBoxEdit_StartupType_SelectedIndexChanged);

            panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = BorderStyles.NoBorder;
            panelControl1.Controls.Add(radioGroupAccountType);
            panelControl1.Controls.Add(panelLoginAndPwd);
            helpTopicProvider.SetHelpFile(panelControl1, "");
            helpTopicProvider.SetHelpTopic(panelControl1, "");
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            toolTip.SetSuperTip(panelControl1, null);

            resources.ApplyResources(buttonApply, "buttonApply");
            helpTopicProvider.SetHelpFile(buttonApply, "");
            helpTopicProvider.SetHelpTopic(buttonApply, "");
            buttonApply.Name = "buttonApply";
            buttonApply.Click += new EventHandler(buttonApply_Click);

            labelControl1.AutoEllipsis = true;
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.BorderStyle = BorderStyles.Simple;
            helpTopicProvider.SetHelpFile(labelControl1, "");
            helpTopicProvider.SetHelpTopic(labelControl1, "");
            labelControl1.Name = "labelControl1";

            labelLine2.AutoEllipsis = true;
            resources.ApplyResources(labelLine2, "labelLine2");
            labelLine2.BorderStyle = BorderStyles.Simple;
            helpTopicProvider.SetHelpFile(labelLine2, "");
            helpTopicProvider.SetHelpTopic(labelLine2, "");
            labelLine2.Name = "labelLine2";

            helpTopicProvider.SetHelpFile(labelLogonAs, "");
            helpTopicProvider.SetHelpTopic(labelLogonAs, "");
            resources.ApplyResources(labelLogonAs, "labelLogonAs");
            labelLogonAs.Name = "labelLogonAs";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelLogonAs);
            Controls.Add(labelLine2);
            Controls.Add(labelControl1);
            Controls.Add(buttonApply);
            Controls.Add(comboBoxEdit_StartupType);
            Controls.Add(labelStartupType);
            Controls.Add(buttonStart);
            Controls.Add(buttonStop);
            Controls.Add(labelServiceState);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(labelServiceStateValue);
            Controls.Add(panelControl1);
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            Name = "ServiceStartupAccountForm";
            SizeGripStyle = SizeGripStyle.Hide;
            toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)radioGroupAccountType.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelLoginAndPwd).EndInit();
            panelLoginAndPwd.ResumeLayout(false);
            panelLoginAndPwd.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)textEditLogin.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)textEditPassword.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)textEditConfirmPassword.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)comboBoxEdit_StartupType.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
