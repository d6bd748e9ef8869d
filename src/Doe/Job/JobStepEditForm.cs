/*
 * Edits one job step held in a JobStepProperties object. The constructors bind that object (a new
 * one for Create, a passed one for Alter), then init fills the combo lists from it, and LoadData
 * copies its values into the controls and subscribes to its ScriptLanguageChanged event. UpdatePL
 * copies the editor and Advanced-page values back before GetScript validates and before a syntax
 * check runs. Execute and OnClosing share checkedSuccess, criticalError and warningText to decide
 * whether an OK close goes ahead, is cancelled, or needs the user to confirm. The Parse button
 * sends T-SQL to the server wrapped in "set noexec on/off", or checks ActiveScripting code locally
 * through the Windows Script Control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Editor;
using Quest.Toad.Exceptions;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using System.Text;

namespace Quest.Toad.SqlServer.Doe.Job
{
    internal sealed class JobStepEditForm : SqlServerDoeForm
    {
        #region Fields (22) 

        /// <summary>
        /// Container that owns designer components such as errorProvider; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ErrorProvider errorProvider;
        private DoePageControl pageGeneral;
        private DevExpress.XtraEditors.TextEdit textName;
        private BasePropertyGrid propertyGrid;
        private DevExpress.XtraEditors.ComboBoxEdit comboSubSystems;
        private DevExpress.XtraEditors.PanelControl panelMain;
        private EditorControl editor;
        private BaseSplitterControl splitter;
        private Panel panelEditor;
        private Panel panelEditorButtons;
        private DevExpress.XtraEditors.SimpleButton btnPaste;
        private DevExpress.XtraEditors.SimpleButton btnCopy;
        private DevExpress.XtraEditors.SimpleButton btnSelectAll;
        private DevExpress.XtraEditors.SimpleButton btnParse;
        private DevExpress.XtraEditors.SimpleButton btnOpen;
        private OpenFileDialog openFile;
        private DoePageControl pageAdvanced;
        private Label lblRetryInterval;
        private Label lblRetryAttempts;
        private Label lblOnFailAction;
        private Label lblOnSuccessAction;
        private DevExpress.XtraEditors.ComboBoxEdit comboFailAction;
        private DevExpress.XtraEditors.ComboBoxEdit comboSuccessAction;
        private BaseSpinEdit spinRetryInterval;
        private BaseSpinEdit spinRetryAttempts;
        /// <summary>
        /// Filled by doeHeaderControl.Add in init; used as the anchor for the missing-name error
        /// icon and as the ScriptError location.
        /// </summary>
        private Control _MissingNameExceptionPlace;
        private HeaderControl doeHeaderControl;
        /// <summary>
        /// Localized button captions, fetched once and reapplied after InitializeComponent and in
        /// LoadData so they replace the resource-applied texts.
        /// </summary>
        private string _btnOpenText;
        private string _btnParseText;
        /// <summary>
        /// The step being edited, shared by every handler and exposed through Properties; in Alter
        /// mode it is the caller's instance, so edits change it directly.
        /// </summary>
        private JobStepProperties pl;
        private List<JobStepProperties> jobStepCollection;
        /// <summary>
        /// Set by Execute after validation passes; OnClosing skips its checks when it is true.
        /// </summary>
        private bool checkedSuccess;
        /// <summary>
        /// Set by GetScript when the name is empty; OnClosing cancels an OK close while it is true.
        /// </summary>
        private bool criticalError;
        /// <summary>
        /// Title of the last missing-command error from GetScript, shown in OnClosing's
        /// confirmation text.
        /// </summary>
        private string warningText;
        #endregion Fields 

        #region Constructors (3) 

        /// <summary>
        /// Constructor For a Create</summary>
        public JobStepEditForm(Db.IConnection connection, List<JobStepProperties> jobStepCollection)
            : base()
        {
            // Captions are read before InitializeComponent and assigned after it, because
            // InitializeComponent applies the resource texts to the buttons.
            _btnOpenText = Global.GetString(typeof(JobStepEditForm), "O&pen");
            _btnParseText = Global.GetString(typeof(JobStepEditForm), "Pa&rse");
            InitializeComponent();
            btnOpen.Text = _btnOpenText;
            btnParse.Text = _btnParseText;
            base.Connection = connection;
            Connection = connection;
            this.jobStepCollection = jobStepCollection;
            // A new step is built from the existing collection and the connection.
            pl = new JobStepProperties(jobStepCollection, this.Connection);
            ActionType = EnumActionType.Create;
            // init must run before LoadData: LoadData selects combo items that init adds.
            init();
            LoadData();
        }//method

        /// <summary>
        /// Constructor For an Edit, Like</summary>
        public JobStepEditForm(Db.IConnection connection, JobStepProperties stepProperties, List<JobStepProperties> jobStepCollection)
            : base()
        {
            _btnOpenText = Global.GetString(typeof(JobStepEditForm), "O&pen");
            _btnParseText = Global.GetString(typeof(JobStepEditForm), "Pa&rse");
            InitializeComponent();
            btnOpen.Text = _btnOpenText;
            btnParse.Text = _btnParseText;
            base.Connection = connection;
            this.jobStepCollection = jobStepCollection;
            pl = stepProperties;
            ActionType = EnumActionType.Alter;
            init();
            LoadData();
        }//method

        #endregion Constructors 

        #region Properties (6) 

        /// <summary>
        /// Gets the Job Step Properties</summary>
        internal JobStepProperties Properties
        {
            get { return pl; }
        }//prop

        #endregion Properties 

        #region Methods (29) 

        // Private Methods (26) 

        private void ComboSubsystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against the event arriving while pl is not yet assigned.
            if (pl != null)
            {
                // Stores the chosen item back into pl, then enables Parse only when that subsystem
                // allows it, and re-evaluates the editor language for the new subsystem.
                pl.SubSystem = comboSubSystems.SelectedItem as SubsystemProperties;
                btnParse.Enabled = pl.SubSystem.IsParsePossible;
                pl_ScriptLanguageChanged(sender, e);
            }
        }//method

        /// <summary>
        /// Runs three stages: create the script control, set the language, add the code. Each
        /// failing stage returns early with its own result and a localized message, and
        /// ErrorMessage is empty only on success.
        /// </summary>
        private EnumActiveXParseResult CheckActiveXScriptSyntax(out string ErrorMessage) 
        {
            // Check if MSScript.ocx exists on system
            MSScriptControl.ScriptControlClass msScriptControl;
            try
            {
                // Creating the COM class throws when the Script Control is not registered; the
                // catch reports that as a missing library.
                msScriptControl = new MSScriptControl.ScriptControlClass();
            }
            catch
            {
                ErrorMessage = Global.GetString(typeof(JobStepEditForm), "Windows Script Control (Msscript.ocx) was not found on the " 
				+ "system.");

                return EnumActiveXParseResult.ScriptControlLibraryIsNotInstalled;
            }

            // Restricts the control to its safe subset and stops it from showing any UI while the
            // code is checked.
            msScriptControl.UseSafeSubset = true;
            msScriptControl.AllowUI = false;

            // Set script language            
            try
            {
                // An empty language name is turned into an exception so it is reported the same
                // way as an unsupported language.
                msScriptControl.Language = pl.ScriptLanguage.ObjectValue.ToString();

                if (msScriptControl.Language.Trim() == string.Empty)
                    throw new Exception();
            }
            catch
            {
                ErrorMessage = Global.GetString(typeof(JobStepEditForm), "The selected script language is not installed.");
                return EnumActiveXParseResult.ScriptLanguageIsNotInstalled;
            }

            // Add code, checks syntax
            try
            {
                // AddCode throws on a syntax error, and the control's Error object then holds the
                // details used below.
                msScriptControl.AddCode(pl.JobStepCommand);
            }
            catch
            {
                if (msScriptControl.Error.Text != null)
                {
                    // Builds a block with one line per field, for example "Error Code: …", "Error
                    // Source: …", "Error Description: …", "Error on Line: …", "Error Text: …",
                    // under a heading line.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(Global.GetString(typeof(JobStepEditForm), 
						"The following syntax errors " + 
						"were detected in the command:"));
                    sb.Append(Global.GetString(typeof(JobStepEditForm), 
						"Error Code: {0}",
						msScriptControl.Error.Number.ToString()));
                    sb.AppendLine("");
                    sb.Append(Global.GetString(typeof(JobStepEditForm), 
						"Error Source: {0}",
						msScriptControl.Error.Source));
                    sb.AppendLine("");
                    sb.Append(Global.GetString(typeof(JobStepEditForm), 
						"Error Description: {0}",
						msScriptControl.Error.Description));
                    sb.AppendLine("");
                    sb.Append(Global.GetString(typeof(JobStepEditForm), "Error on Line: {0}",
                        msScriptControl.Error.Line.ToString()));
                    sb.AppendLine("");
                    sb.Append(Global.GetString(typeof(JobStepEditForm), "Error Text: {0}",
                        msScriptControl.Error.Text));
                    ErrorMessage = sb.ToString();
                    return EnumActiveXParseResult.SyntaxError;
                }
            }

            ErrorMessage = string.Empty;
            return EnumActiveXParseResult.Successful;
        }//method

        private void init()
        {
            // The name field's out parameter receives the control later used as the error anchor.
            doeHeaderControl.Add("&Name:", textName, out _MissingNameExceptionPlace);
            doeHeaderControl.Add("&Type:", comboSubSystems);

            DatabaseType = Global.GetString(typeof(JobStepEditForm), "Job Step");

            // Both action combos get the same PossibleActions list, so LoadData can select pl's
            // success and fail actions from it.
            comboSubSystems.Properties.Items.AddRange(pl.Subsystems);
            Shown += new EventHandler(JobStepEditForm_Shown);
            comboFailAction.Properties.Items.AddRange(pl.PossibleActions);
            comboSuccessAction.Properties.Items.AddRange(pl.PossibleActions);
            // Lets the spin editors accept any non-negative int, keeping the (int) casts in
            // UpdatePL in range.
            spinRetryAttempts.Properties.MaxValue = int.MaxValue;
            spinRetryInterval.Properties.MaxValue = int.MaxValue;
        }//method

        void JobStepEditForm_Shown(object sender, EventArgs e)
        {
            // Only for new steps (Create, CreateLike, Clone) is the whole name selected, so typing
            // replaces it.
            if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike || ActionType == EnumActionType.Clone)
            {
                textName.Focus();
                textName.SelectionStart = 0;
                textName.SelectionLength = textName.Text.Length;
            }
        }//method

        /// <summary>
        /// Order matters. Selecting the subsystem fires ComboSubsystem_SelectedIndexChanged, which
        /// writes the list item back into pl.SubSystem and sets the Parse button and editor
        /// language. Setting textName.Text fires textName_TextChanged, which writes pl.Name and
        /// DatabaseObject.
        /// </summary>
        private void LoadData()
        {            
            comboSuccessAction.SelectedItem = pl.SuccessActionData;            
            comboFailAction.SelectedItem = pl.FailActionData;
            // Matches by Name rather than by reference, since pl.SubSystem may be a different
            // instance from the entries in pl.Subsystems. If two entries share a name, the last
            // one wins.
            foreach (SubsystemProperties p in pl.Subsystems)
            {
                if (p.Name == pl.SubSystem.Name)
                {
                    comboSubSystems.SelectedItem = p;
                }
            }
            textName.Text = pl.Name;
            spinRetryAttempts.Value = pl.RetryAttempts;
            spinRetryInterval.Value = pl.RetryInterval;
            editor.Editor.Text = pl.JobStepCommand;
            // Subscribed only after the editor text is loaded; JobStepEditForm_FormClosed removes
            // it.
            pl.ScriptLanguageChanged += new EventHandler(pl_ScriptLanguageChanged);
            propertyGrid.SelectedObject = pl;
            SetIcon(pl.ActionType, 90);
            btnOpen.Text = _btnOpenText;
            btnParse.Text = _btnParseText;
        }//method

        /// <summary>
        /// Called to execute the page action</summary>
        public override bool Execute()
        {
            // GetScript runs UpdatePL and the validation, and the base CheckErrors decides whether
            // the errors block execution. The method returns false on both paths; on success the
            // form closes itself with OK instead.
            if (!CheckErrors(GetScript()))
            {
                checkedSuccess = false;
                return false;
            }
            // Set before Close so OnClosing sees the validated state and does not prompt.
            checkedSuccess = true;

            DialogResult = DialogResult.OK;
            Close();
            return false;
        }//method

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            // Reloads pl after the base refresh; controls are not reloaded here.
            pl.RefreshData();
        }//method

        // Private Methods (26) 

        private void UpdatePL()
        {
            // Name and subsystem are already pushed by their change handlers, so only the editor
            // and Advanced-page values are copied.
            pl.JobStepCommand = editor.Editor.Text;
            pl.RetryAttempts = (int)spinRetryAttempts.Value;
            pl.RetryInterval = (int)spinRetryInterval.Value;
            pl.FailActionData = comboFailAction.SelectedItem as StepFinishAction;
            pl.SuccessActionData = comboSuccessAction.SelectedItem as StepFinishAction;
        }//method

        /// <summary>
        /// Called to generate the script</summary>
        public override ScriptInfo GetScript()
        {
            // UpdatePL runs first so validation sees the current editor text. criticalError and
            // errorProvider are reset each call so errors from an earlier call do not linger.
            UpdatePL();
            criticalError = false;
            errorProvider.Clear();
            ScriptInfo script = new ScriptInfo();

            //Validate Name
            if (String.IsNullOrEmpty(pl.Name))
            {
                // An empty name is marked on the header field and sets criticalError, which makes
                // OnClosing cancel an OK close.
                ScriptError error = new ScriptError(
                    Global.GetString(typeof(JobStepEditForm), "Missing Name"),
                    Global.GetString(typeof(JobStepEditForm), "You must specify a job step name"),
                    pageGeneral, _MissingNameExceptionPlace);
                    errorProvider.SetError(_MissingNameExceptionPlace, error.Description);
                    script.Errors.Add(error);
                    criticalError = true;//Cannot Execute this Script with Empty Name, but script still can be used to get whole Job Generator
            }

            //Validate Command
            if (String.IsNullOrEmpty(pl.JobStepCommand))
            {
                // An empty command adds an error without setting criticalError. Example: name
                // "Step1" with an empty command gives one error, criticalError false, and
                // warningText set to the "Missing Command" title.
                ScriptError error = new ScriptError(
                    Global.GetString(typeof(JobStepEditForm), "Missing Command"),
                    Global.GetString(typeof(JobStepEditForm), "The command is empty"),
                    pageGeneral, editor);
                script.Errors.Add(error);
                warningText = error.Title;
                //this error is just a recomandation, so user still can execute the script even when it is empty.
            }

            return script;
        }//method

        private void pl_ScriptLanguageChanged(object sender, EventArgs e)
        {
            // For ActiveScripting the language is compared case-insensitively, so "JSCRIPT"
            // lowercases to "jscript" and picks JScript. A non-empty unknown language gets plain
            // text. ActiveScripting with an empty language falls to the default language, CmdExec
            // maps to batch-file highlighting, and every other subsystem also gets the default.
            if ((pl.SubSystem.Name == "ActiveScripting") //JS && VBS case separately
                && (!(string.IsNullOrEmpty(pl.ScriptLanguage.ObjectValue.ToString()))))
            {
                if(pl.ScriptLanguage.ObjectValue.ToString().ToLower() == "VBScript".ToLower())
                {
                    editor.Editor.Document.Language = EditorLanguages.LanguageForKey("VBScript");
                }
                else  if(pl.ScriptLanguage.ObjectValue.ToString().ToLower() == "JScript".ToLower())
                {
                    editor.Editor.Document.Language = EditorLanguages.LanguageForKey("JScript");
                }
                else
                {
                    editor.Editor.Document.Language = ActiproSoftware.SyntaxEditor.SyntaxLanguage.PlainText;
                }
            }
            else if (pl.SubSystem.Name == "CmdExec")
            {
                editor.Editor.Document.Language = EditorLanguages.LanguageForKey("BatchFile");
            }
            else
            {
                editor.Editor.Document.Language = EditorLanguages.GetDefaultLanguage();
            }
        }//method      

        private void textName_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, keeping pl.Name and the form's object name in step with the
            // text box.
            DatabaseObject = textName.Text;
            pl.Name = textName.Text;
        }//method

        protected override void OnClosing(CancelEventArgs e)
        {
            // Applies only to an OK close that did not come through a successful Execute. An empty
            // name blocks it; otherwise the user confirms with the stored warning text, and
            // answering No keeps the form open.
            if (!checkedSuccess && DialogResult == DialogResult.OK)
            {
                if (criticalError) 
                {
                    e.Cancel = true;
                }
                else
                {
                    StringBuilder str = new StringBuilder();
                    str.AppendLine(Global.GetString(typeof(JobStepEditForm), "The following syntax error was detected in the command:"));
                    str.AppendLine(warningText);
                    str.AppendLine(Global.GetString(typeof(JobStepEditForm), 
                        "Do you want to continue?"));
                    if (ConfirmationForm.Show(Confirmations.YesNo, ConfirmationButtons.YesNo, Text, str.ToString()) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
            base.OnClosing(e);
        }//method

        /// <summary>
        /// Called when the user clicks the open button</summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            // Each subsystem filter ends with "|", so "All Files" always closes the list. Example
            // for TSQL: "SQL Server File (*.SQL)|*.SQL|All Files (*.*)|*.*".
            string filters = string.Empty;
            if (pl.SubSystem.Name == "TSQL")
            {
                filters += Global.GetString(typeof(JobStepEditForm), "SQL Server File (*.SQL)|*.SQL|");
            }
            else if (pl.SubSystem.Name == "ActiveScripting")
            {
                filters += Global.GetString(typeof(JobStepEditForm), "Visual Basic Script File (*.VBS)|*.VBS|");
                filters += Global.GetString(typeof(JobStepEditForm), "JScript File (*.JS)|*.JS|");
            }
            filters += Global.GetString(typeof(JobStepEditForm), "All Files (*.*)|*.*");
            openFile.Filter = filters;

            if (openFile.ShowDialog(this) == DialogResult.OK)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(openFile.FileName);
                // The file dialog does not require the file to exist, so a missing path is
                // skipped rather than opened.
                if (fileInfo.Exists)
                {
                    System.IO.StreamReader reader = fileInfo.OpenText();
                    if (reader != null)
                    {
                        // The file's whole content replaces the editor text.
                        editor.Editor.Document.Text = reader.ReadToEnd();
                        reader.Close();
                    }
                }
            }
        }//method

        /// <summary>
        /// Called when the user clicks on the Syntax Check button</summary>
        private void btnParse_Click(object sender, EventArgs e)
        {
            // UpdatePL makes the check use the current editor text.
            UpdatePL();
            if (Connection != null && pl.SubSystem.Name == "TSQL")//local db parsing only 
            {
                try
                { 
                    ScriptInfo scriptInfo = new ScriptInfo();
                    NotificationInfo parseSQLStartInfo = new NotificationInfo(ObjectActivity.Executing, Connection.TypeTrl);
                    StringBuilder parseSQLStart = new StringBuilder();
                    // The batch switches to the step's database, turns noexec on, sends a GO, then
                    // the command, so the server compiles the command without running it.
                    ScriptUtils.GetScriptChangeDB(pl.Database.ToStringValue, parseSQLStart, pl.ScriptOptions);
                    parseSQLStart.AppendLine("set noexec on");//do not execute the query
                    ScriptUtils.AppendGoCommand(parseSQLStart, pl.ScriptOptions);
                    parseSQLStart.AppendLine(pl.JobStepCommand);
                    parseSQLStartInfo.Append(parseSQLStart.ToString());
                    scriptInfo.NotificationInfo.Add(parseSQLStartInfo);
                    DoeFormExecuteScript.ExecuteScript(scriptInfo, Connection);

                    ConfirmationForm.Show(ConfirmationButtons.Ok, SystemIcons.Information, Global.GetString(typeof(JobStepEditForm), "Syntax Check"), Global.GetString(typeof(JobStepEditForm), "Syntax check completed successfully"));
                }
                catch (Exception ex)
                {
                    // Any failure, a syntax error included, is reported through the notification
                    // manager instead of the success box.
                    NotificationManager.Exception(this, ex);
                }
                finally 
                {
                    // The finally block always sends "set noexec off", so the connection's session
                    // returns to normal execution even when the check failed.
                    ScriptInfo scriptInfo = new ScriptInfo();
                    NotificationInfo parseSQLEndInfo = new NotificationInfo(ObjectActivity.Executing, Connection.TypeTrl);
                    StringBuilder parseSQLEnd = new StringBuilder();
                    parseSQLEnd.AppendLine("set noexec off");// reset parameter
                    ScriptUtils.AppendGoCommand(parseSQLEnd, pl.ScriptOptions);
                    parseSQLEndInfo.Append(parseSQLEnd.ToString());
                    scriptInfo.NotificationInfo.Add(parseSQLEndInfo);
                    DoeFormExecuteScript.ExecuteScript(scriptInfo, Connection);
                }
            }
            else if (pl.SubSystem.Name == "ActiveScripting")
            {
                // ActiveScripting code is checked locally, without the connection. Other
                // subsystems fall through with no action.
                EnumActiveXParseResult parseResult;
                string Message;
                parseResult = CheckActiveXScriptSyntax(out Message);
                if(parseResult == EnumActiveXParseResult.Successful)
                {
                    ConfirmationForm.Show(ConfirmationButtons.Ok, SystemIcons.Information,
                                            Global.GetString(typeof(JobStepEditForm), "Syntax Check"),
                                            Global.GetString(typeof(JobStepEditForm), "Syntax check completed successfully"));
                }
                else 
                {
                    NotificationManager.Exception(this, new DatabaseException(
                                                              Global.GetString(typeof(JobStepEditForm), "Syntax Check Error"),
                                                              Connection, 
                                                              new Exception(Message)));
                }
            }
        }//method

        /// <summary>
        /// Called when the user clicks on the select all button</summary>
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            // Focus moves back to the editor after selecting, so the selection stays visible.
            editor.Editor.SelectedView.Selection.SelectAll();
            editor.Editor.Focus();
        }//method

        /// <summary>
        /// Called when the user clicks on the copy button</summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            editor.Editor.SelectedView.CopyToClipboard();
        }//method

        /// <summary>
        /// Called when the user clicks on the paste button</summary>
        private void btnPaste_Click(object sender, EventArgs e)
        {
            editor.Editor.SelectedView.PasteFromClipboard();
        }//method

        private void JobStepEditForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removing a new delegate works because delegates compare equal when target and method
            // match. This pairs with the subscription in LoadData.
            pl.ScriptLanguageChanged -= new EventHandler(pl_ScriptLanguageChanged);
        }
        #endregion Methods 


        protected override void Dispose(bool disposing)
        {
            // components owns designer-created parts such as errorProvider, and is disposed only
            // on an explicit Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobStepEditForm));
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.editor = new Quest.Toad.Editor.EditorControl();
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.panelMain = new DevExpress.XtraEditors.PanelControl();
            this.panelEditor = new System.Windows.Forms.Panel();
            this.panelEditorButtons = new System.Windows.Forms.Panel();
            this.btnPaste = new DevExpress.XtraEditors.SimpleButton();
            this.btnCopy = new DevExpress.XtraEditors.SimpleButton();
            this.btnSelectAll = new DevExpress.XtraEditors.SimpleButton();
            this.btnParse = new DevExpress.XtraEditors.SimpleButton();
            this.btnOpen = new DevExpress.XtraEditors.SimpleButton();
            this.splitter = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.propertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.comboSubSystems = new DevExpress.XtraEditors.ComboBoxEdit();
            this.textName = new DevExpress.XtraEditors.TextEdit();
            this.doeHeaderControl = new HeaderControl();
            this.openFile = new System.Windows.Forms.OpenFileDialog();
            this.pageAdvanced = new Quest.Toad.Doe.Base.DoePageControl();
            this.spinRetryInterval = new Quest.Toad.SqlServer.Doe.Base.BaseSpinEdit();
            this.spinRetryAttempts = new Quest.Toad.SqlServer.Doe.Base.BaseSpinEdit();
            this.comboFailAction = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboSuccessAction = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblRetryInterval = new System.Windows.Forms.Label();
            this.lblRetryAttempts = new System.Windows.Forms.Label();
            this.lblOnFailAction = new System.Windows.Forms.Label();
            this.lblOnSuccessAction = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelMain)).BeginInit();
            this.panelMain.SuspendLayout();
            this.panelEditor.SuspendLayout();
            this.panelEditorButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboSubSystems.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).BeginInit();
            this.pageAdvanced.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinRetryInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRetryAttempts.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboFailAction.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboSuccessAction.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            // 
            // 
            // 
            this.toolTip.DefaultToolTipController.DefaultController.AllowHtmlText = false;
            // 
            // 
            // 
            this.toolTip.DefaultToolTipController.SetupTip.AllowHtmlText = false;
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // editor
            // 
            this.editor.AllowDrop = true;
            resources.ApplyResources(this.editor, "editor");
            this.editor.EditorForm = null;
            this.editor.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.editor, "");
            this.helpTopicProvider.SetHelpTopic(this.editor, "");
            this.editor.HighPerformanceMode = false;
            this.editor.Name = "editor";
            this.editor.ReadOnly = false;
            // 
            // pageGeneral
            // 
            this.pageGeneral.Controls.Add(this.panelMain);
            this.pageGeneral.Controls.Add(this.comboSubSystems);
            this.pageGeneral.Controls.Add(this.textName);
            this.pageGeneral.Controls.Add(this.doeHeaderControl);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "10");
            this.pageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            // 
            // panelMain
            // 
            this.panelMain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelMain.Controls.Add(this.panelEditor);
            this.panelMain.Controls.Add(this.splitter);
            this.panelMain.Controls.Add(this.propertyGrid);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.helpTopicProvider.SetHelpFile(this.panelMain, "");
            this.helpTopicProvider.SetHelpTopic(this.panelMain, "");
            this.panelMain.Name = "panelMain";
            this.panelMain.TabStop = true;
            // 
            // panelEditor
            // 
            this.panelEditor.Controls.Add(this.editor);
            this.panelEditor.Controls.Add(this.panelEditorButtons);
            resources.ApplyResources(this.panelEditor, "panelEditor");
            this.helpTopicProvider.SetHelpFile(this.panelEditor, "");
            this.helpTopicProvider.SetHelpTopic(this.panelEditor, "");
            this.panelEditor.Name = "panelEditor";
            this.panelEditor.TabStop = true;
            // 
            // panelEditorButtons
            // 
            this.panelEditorButtons.Controls.Add(this.btnPaste);
            this.panelEditorButtons.Controls.Add(this.btnCopy);
            this.panelEditorButtons.Controls.Add(this.btnSelectAll);
            this.panelEditorButtons.Controls.Add(this.btnParse);
            this.panelEditorButtons.Controls.Add(this.btnOpen);
            resources.ApplyResources(this.panelEditorButtons, "panelEditorButtons");
            this.helpTopicProvider.SetHelpFile(this.panelEditorButtons, "");
            this.helpTopicProvider.SetHelpTopic(this.panelEditorButtons, "");
            this.panelEditorButtons.Name = "panelEditorButtons";
            this.panelEditorButtons.TabStop = true;
            // 
            // btnPaste
            // 
            this.globalImageListManager.SetGlobalImages(this.btnPaste, null);
            this.helpTopicProvider.SetHelpFile(this.btnPaste, "");
            this.helpTopicProvider.SetHelpTopic(this.btnPaste, "");
            resources.ApplyResources(this.btnPaste, "btnPaste");
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // btnCopy
            // 
            this.globalImageListManager.SetGlobalImages(this.btnCopy, null);
            this.helpTopicProvider.SetHelpFile(this.btnCopy, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCopy, "");
            resources.ApplyResources(this.btnCopy, "btnCopy");
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnSelectAll
            // 
            this.globalImageListManager.SetGlobalImages(this.btnSelectAll, null);
            this.helpTopicProvider.SetHelpFile(this.btnSelectAll, "");
            this.helpTopicProvider.SetHelpTopic(this.btnSelectAll, "");
            resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnParse
            // 
            this.globalImageListManager.SetGlobalImages(this.btnParse, null);
            this.helpTopicProvider.SetHelpFile(this.btnParse, "");
            this.helpTopicProvider.SetHelpTopic(this.btnParse, "");
            resources.ApplyResources(this.btnParse, "btnParse");
            this.btnParse.Name = "btnParse";
            this.btnParse.Click += new System.EventHandler(this.btnParse_Click);
            // 
            // btnOpen
            // 
            this.globalImageListManager.SetGlobalImages(this.btnOpen, null);
            this.helpTopicProvider.SetHelpFile(this.btnOpen, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOpen, "");
            resources.ApplyResources(this.btnOpen, "btnOpen");
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // splitter
            // 
            this.splitter.AnimationDelay = 20;
            this.splitter.AnimationStep = 20;
            this.splitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.splitter.CollapseEnabled = true;
            this.splitter.Control1 = this.propertyGrid;
            this.splitter.Control2 = this.editor;
            this.splitter.ControlHost = this.panelMain;
            this.splitter.ControlToHide = this.propertyGrid;
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.splitter, "");
            this.helpTopicProvider.SetHelpTopic(this.splitter, "");
            this.splitter.HotColor = System.Drawing.Color.Lavender;
            this.splitter.Name = "splitter";
            this.splitter.TabStop = false;
            this.splitter.UseAnimations = false;
            this.splitter.VisualStyle = NJFLib.Controls.VisualStyles.Default;
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.helpTopicProvider.SetHelpFile(this.propertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.propertyGrid, "");
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // comboSubSystems
            // 
            resources.ApplyResources(this.comboSubSystems, "comboSubSystems");
            this.helpTopicProvider.SetHelpFile(this.comboSubSystems, "");
            this.helpTopicProvider.SetHelpTopic(this.comboSubSystems, "");
            this.comboSubSystems.Name = "comboSubSystems";
            this.comboSubSystems.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboSubSystems.Properties.Buttons"))))});
            this.comboSubSystems.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboSubSystems.SelectedIndexChanged += new System.EventHandler(this.ComboSubsystem_SelectedIndexChanged);
            // 
            // textName
            // 
            resources.ApplyResources(this.textName, "textName");
            this.helpTopicProvider.SetHelpFile(this.textName, "");
            this.helpTopicProvider.SetHelpTopic(this.textName, "");
            this.textName.Name = "textName";
            this.textName.TextChanged += new System.EventHandler(this.textName_TextChanged);
            // 
            // doeHeaderControl
            // 
            resources.ApplyResources(this.doeHeaderControl, "doeHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.doeHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.doeHeaderControl, "");
            this.doeHeaderControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.doeHeaderControl.Name = "doeHeaderControl";
            // 
            // openFile
            // 
            this.openFile.CheckFileExists = false;
            // 
            // pageAdvanced
            // 
            this.pageAdvanced.Controls.Add(this.spinRetryInterval);
            this.pageAdvanced.Controls.Add(this.spinRetryAttempts);
            this.pageAdvanced.Controls.Add(this.comboFailAction);
            this.pageAdvanced.Controls.Add(this.comboSuccessAction);
            this.pageAdvanced.Controls.Add(this.lblRetryInterval);
            this.pageAdvanced.Controls.Add(this.lblRetryAttempts);
            this.pageAdvanced.Controls.Add(this.lblOnFailAction);
            this.pageAdvanced.Controls.Add(this.lblOnSuccessAction);
            this.pageAdvanced.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageAdvanced, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageAdvanced, "11");
            this.pageAdvanced.ImageIndex = 44;
            resources.ApplyResources(this.pageAdvanced, "pageAdvanced");
            this.pageAdvanced.Name = "pageAdvanced";
            this.pageAdvanced.ShowLabel = false;
            this.pageAdvanced.ShowPage = true;
            // 
            // spinRetryInterval
            // 
            this.spinRetryInterval.EditMask = "\\d+";
            resources.ApplyResources(this.spinRetryInterval, "spinRetryInterval");
            this.helpTopicProvider.SetHelpFile(this.spinRetryInterval, "");
            this.helpTopicProvider.SetHelpTopic(this.spinRetryInterval, "");
            this.spinRetryInterval.Name = "spinRetryInterval";
            this.spinRetryInterval.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinRetryInterval.Properties.IsFloatValue = false;
            this.spinRetryInterval.Properties.Mask.EditMask = resources.GetString("spinRetryInterval.Properties.Mask.EditMask");
            this.spinRetryInterval.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("spinRetryInterval.Properties.Mask.MaskType")));
            // 
            // spinRetryAttempts
            // 
            this.spinRetryAttempts.EditMask = "\\d+";
            resources.ApplyResources(this.spinRetryAttempts, "spinRetryAttempts");
            this.helpTopicProvider.SetHelpFile(this.spinRetryAttempts, "");
            this.helpTopicProvider.SetHelpTopic(this.spinRetryAttempts, "");
            this.spinRetryAttempts.Name = "spinRetryAttempts";
            this.spinRetryAttempts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinRetryAttempts.Properties.IsFloatValue = false;
            this.spinRetryAttempts.Properties.Mask.EditMask = resources.GetString("spinRetryAttempts.Properties.Mask.EditMask");
            this.spinRetryAttempts.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("spinRetryAttempts.Properties.Mask.MaskType")));
            // 
            // comboFailAction
            // 
            resources.ApplyResources(this.comboFailAction, "comboFailAction");
            this.helpTopicProvider.SetHelpFile(this.comboFailAction, "");
            this.helpTopicProvider.SetHelpTopic(this.comboFailAction, "");
            this.comboFailAction.Name = "comboFailAction";
            this.comboFailAction.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboFailAction.Properties.Buttons"))))});
            this.comboFailAction.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // comboSuccessAction
            // 
            resources.ApplyResources(this.comboSuccessAction, "comboSuccessAction");
            this.helpTopicProvider.SetHelpFile(this.comboSuccessAction, "");
            this.helpTopicProvider.SetHelpTopic(this.comboSuccessAction, "");
            this.comboSuccessAction.Name = "comboSuccessAction";
            this.comboSuccessAction.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboSuccessAction.Properties.Buttons"))))});
            this.comboSuccessAction.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // lblRetryInterval
            // 
            this.globalImageListManager.SetGlobalImages(this.lblRetryInterval, null);
            this.helpTopicProvider.SetHelpFile(this.lblRetryInterval, "");
            this.helpTopicProvider.SetHelpTopic(this.lblRetryInterval, "");
            resources.ApplyResources(this.lblRetryInterval, "lblRetryInterval");
            this.lblRetryInterval.Name = "lblRetryInterval";
            // 
            // lblRetryAttempts
            // 
            this.globalImageListManager.SetGlobalImages(this.lblRetryAttempts, null);
            this.helpTopicProvider.SetHelpFile(this.lblRetryAttempts, "");
            this.helpTopicProvider.SetHelpTopic(this.lblRetryAttempts, "");
            resources.ApplyResources(this.lblRetryAttempts, "lblRetryAttempts");
            this.lblRetryAttempts.Name = "lblRetryAttempts";
            // 
            // lblOnFailAction
            // 
            this.globalImageListManager.SetGlobalImages(this.lblOnFailAction, null);
            this.helpTopicProvider.SetHelpFile(this.lblOnFailAction, "");
            this.helpTopicProvider.SetHelpTopic(this.lblOnFailAction, "");
            resources.ApplyResources(this.lblOnFailAction, "lblOnFailAction");
            this.lblOnFailAction.Name = "lblOnFailAction";
            // 
            // lblOnSuccessAction
            // 
            this.globalImageListManager.SetGlobalImages(this.lblOnSuccessAction, null);
            this.helpTopicProvider.SetHelpFile(this.lblOnSuccessAction, "");
            this.helpTopicProvider.SetHelpTopic(this.lblOnSuccessAction, "");
            resources.ApplyResources(this.lblOnSuccessAction, "lblOnSuccessAction");
            this.lblOnSuccessAction.Name = "lblOnSuccessAction";
            // 
            // JobStepEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pageAdvanced);
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this, "5");
            this.Name = "JobStepEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral,
            this.pageAdvanced});
            this.ShowRefresh = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.JobStepEditForm_FormClosed);
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.Controls.SetChildIndex(this.pageAdvanced, 0);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelMain)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelEditor.ResumeLayout(false);
            this.panelEditorButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboSubSystems.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).EndInit();
            this.pageAdvanced.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spinRetryInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRetryAttempts.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboFailAction.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboSuccessAction.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion 
    }//class
}//namespace
