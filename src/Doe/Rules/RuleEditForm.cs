/*
 * Drives a tabbed dialog that creates, alters or copies a rule. Initialize builds one
 * RuleProperties object that every page shares: it is empty for a new rule and read from the
 * server otherwise. Each page is filled the first time it is shown, and every page change copies
 * the general page's name and text back into that object. GetScript checks the name and text, then
 * joins the rule script and the extended-properties script into one notification. NotifySuccess
 * then invalidates the cached rule list of the database. Initialize must run before any page is
 * activated, since every page reads the shared properties.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Rules
{
	/// <summary>
	/// Represents the dialog to create or alter a rule: its name and text, the columns and the
	/// user-defined data types it is bound to, and its extended properties.
	/// </summary>
	public sealed class RuleEditForm : SqlServerDoeForm
	{
		#region Constants

		/// <summary>
		/// Owner given to a new rule, and to a read rule whose owner comes back null or empty.
		/// </summary>
		private const string c_sDefaultSchemaName = "dbo";

		/// <summary>
		/// The page order: the three designer pages, then the extended properties page added in
		/// the constructor, then the script page.
		/// </summary>
		private enum PageIndexID
		{
			General = 0,
			BoundColumns = 1,
			BoundUDDTs = 2,
			ExtendedProperties = 3,
			Script = 4,
		}

		#endregion

		#region Fields

		/// <summary>
		/// State shared by all pages. The general page copies into it, the bound-column and
		/// bound-UDDT controls receive it, and GetScript builds the script from it. It stays null
		/// when Initialize finds no Trl.
		/// </summary>
		private RuleProperties _ruleProperties;
		private ExtendedPropertiesPage pageExtended;

		/// <summary>
		/// Each flag is set the first time its page is activated, so its controls are filled only
		/// once. _bGeneralActivated also tells RefreshDataFromUI and OnShown whether the general
		/// controls hold data yet.
		/// </summary>
		private bool _bGeneralActivated;
		private bool _bColumnsActivated;
		private bool _bUddtsActivated;
		/// <summary>
		/// Set once the extended-properties page has been initialized, so later activations and
		/// GetScript do not load it again.
		/// </summary>
		private bool _bExtendedPropertiesLoaded;

		#endregion

		#region Construction, initialisation

		public RuleEditForm()
		{
			InitializeComponent();

			DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Rule);

			// Added after the designer pages, which gives it index 3 (ExtendedProperties).
			pageExtended = new ExtendedPropertiesPage();
			Controls.Add(pageExtended);
			Pages.Add(pageExtended);

			// The designer pages get their help topics in InitializeComponent; this page is
			// created here, so its help is set here too.
			helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
			helpTopicProvider.SetHelpTopic(pageExtended, @"Define_Extended_Properties.htm");
		}

		protected override Type TrlType
		{
			get { return typeof(RuleTrl); }
		}

		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
		{
			return new RulePropertiesTrl(propertiesTrlLocation, connection);
		}

		protected override bool HandleType(ITrl trl)
		{
			// True only for a rule or rule list object on this form's own connection; any other
			// object, or one on another connection, gives false.
			return (trl.Connection == Connection) && (trl is RuleTrl || trl is RuleListTrl);
		}

		/// <summary>
		/// Create starts from the rule list of a database; Alter and Create Like read the rule.
		/// The rule properties call an alter Modify.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// Without a Trl there is nothing to read, so the properties stay null and no page is
			// activated.
			if (Trl == null)
				return;

			RuleTrl ruleTrl = Trl as RuleTrl;
			// A Trl that is not a rule (a rule list) is handled like Create, whatever action was
			// asked for. The parser's Schema part is then taken as the database name.
			if (ActionType == EnumActionType.Create || ruleTrl == null)
			{
				_ruleProperties = new RuleProperties(Trl);
				_ruleProperties.DatabaseName = Trl.Parser.Schema;
				_ruleProperties.Owner = c_sDefaultSchemaName;
				_ruleProperties.Name = string.Empty;
				_ruleProperties.RuleText = string.Empty;
			}
			else
			{
				DatabaseObject = Trl.Parser.DatabaseObject;
				// Alter is read as Modify, while Create Like keeps its own action type, so the
				// rule that is read serves as a template for a new one.
				EnumActionType actionType = (ActionType == EnumActionType.Alter) ? EnumActionType.Modify : ActionType;
				_ruleProperties = new RuleProperties(ruleTrl, actionType, ScriptOptions.GetScriptOptionsForDOE(Connection));
				if (string.IsNullOrEmpty(_ruleProperties.Owner))
					_ruleProperties.Owner = c_sDefaultSchemaName;
			}

			// The handlers are attached only once the properties exist. Activating General here
			// fills the general page before the form is shown, which OnShown relies on.
			ActivePageChanged += OnActivePageChanged_NotInherited;
			FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
			ActivatePage(PageIndexID.General);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// For Create Like the copied name is selected, so typing replaces it. The flag is
			// false when Initialize returned early without a Trl.
			if (ActionType == EnumActionType.CreateLike && _bGeneralActivated)
			{
				_ruleGeneralControl.NameControl.SelectAndFocusObjectName();
			}
		}

		#endregion

		#region Pages

		private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
		{
			// PageIndex follows PageIndexID's order. The script page (4) matches no case in
			// ActivatePage and only copies the general page back.
			ActivatePage((PageIndexID)PageIndex);
		}

		/// <summary>
		/// Each page is filled the first time it is shown; the edits of the general page are
		/// read back on every page change.
		/// </summary>
		private void ActivatePage(PageIndexID pageIndexID)
		{
			switch (pageIndexID)
			{
				case PageIndexID.General:
					if (!_bGeneralActivated)
					{
						_bGeneralActivated = true;
						RefreshUIData();
						// Subscribed after RefreshUIData, so filling in the name control does not
						// reach OnRuleFullNameChanged.
						_ruleGeneralControl.NameControl.TextAnyDataChanged += OnRuleFullNameChanged;
					}
					break;
				case PageIndexID.BoundColumns:
					if (!_bColumnsActivated)
					{
						_bColumnsActivated = true;
						_ruleBoundColumnControl.ActivateControl(_ruleProperties);
					}
					break;
				case PageIndexID.BoundUDDTs:
					if (!_bUddtsActivated)
					{
						_bUddtsActivated = true;
						_ruleBoundUddtControl.ActivateControl(_ruleProperties);
					}
					break;
				case PageIndexID.ExtendedProperties:
					// Runs on every activation; LoadExtendedProperties itself loads only once.
					LoadExtendedProperties();
					break;
			}
			// Runs after every activation, including the first one from Initialize, so the
			// properties hold the general page's latest text whenever another page reads them.
			RefreshDataFromUI();
		}

		private void RefreshUIData()
		{
			ITrlParser parser = Trl.Parser;
			// Create gets a blank name control. The other actions pass the parser's schema, its
			// second Extra part and the object, so the control starts on the existing rule.
			if (ActionType == EnumActionType.Create)
			{
				_ruleGeneralControl.NameControl.ActivateControl(Trl);
			}
			else
			{
				_ruleGeneralControl.NameControl.ActivateControl(parser.Schema, parser.Extra[1], parser.DatabaseObject, Trl, ActionType, true);
			}
			// The properties then override what ActivateControl filled in, so Alter and Create
			// Like show the values that were read. A null rule text shows as empty.
			_ruleGeneralControl.NameControl.DatabaseName = _ruleProperties.DatabaseName;
			_ruleGeneralControl.NameControl.SchemaName = _ruleProperties.Owner;
			_ruleGeneralControl.NameControl.ObjectName = _ruleProperties.Name;
			_ruleGeneralControl.BodyEditor.Connection = Connection;
			_ruleGeneralControl.BodyEditor.Editor.Text = _ruleProperties.RuleText ?? string.Empty;
		}

		/// <summary>
		/// Copies the general page into the rule properties once the page has been shown.
		/// </summary>
		private void RefreshDataFromUI()
		{
			if (!_bGeneralActivated)
				return;

			_ruleProperties.DatabaseName = _ruleGeneralControl.NameControl.DatabaseName;
			_ruleProperties.Owner = _ruleGeneralControl.NameControl.SchemaName;
			_ruleProperties.Name = _ruleGeneralControl.NameControl.ObjectName;
			_ruleProperties.RuleText = _ruleGeneralControl.BodyEditor.Editor.Text;
		}

		private void LoadExtendedProperties()
		{
			// A new rule has no stored extended properties to load.
			if (!_bExtendedPropertiesLoaded && ActionType != EnumActionType.Create)
			{
				// The object info uses the name as it is at first load; GetScript sets it again
				// with SetObjectInfo before scripting.
				pageExtended.Initialize(
					ActionType,
					ExtendedPropsObjectInfo.GetRuleInfo(Connection, _ruleProperties.DatabaseName, _ruleProperties.Owner, _ruleProperties.Name),
					new RuleExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Connection));
				_bExtendedPropertiesLoaded = true;
			}
		}

		private void OnRuleFullNameChanged(object sender, EventArgs e)
		{
			// Keeps the name and the form's DatabaseObject in step with each edit of the name, not
			// only on a page change.
			_ruleProperties.Name = _ruleGeneralControl.NameControl.ObjectName;
			DatabaseObject = _ruleProperties.Name;
		}

		#endregion

		#region Script

		public override ScriptInfo GetScript()
		{
			// Picks up edits made on the general page since the last page change.
			RefreshDataFromUI();
			// Initializes the extended-properties page even if it was never shown, so
			// GenerateScript below has its data.
			LoadExtendedProperties();

			ScriptInfo scriptInfo = new ScriptInfo();
			// With any error, the returned ScriptInfo holds the errors and no notification.
			if (CheckForErrors(scriptInfo))
			{
				// Points the extended properties at the current name, which may differ from the
				// one loaded.
				pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetRuleInfo(Connection,
					_ruleProperties.DatabaseName, _ruleProperties.Owner, _ruleProperties.Name));

				StringBuilder sb = new StringBuilder(_ruleProperties.GetScript());
				string sScriptExtendedPropertiesPart = pageExtended.GenerateScript(_ruleProperties.IsRuleRecreated);
				if (!string.IsNullOrEmpty(sScriptExtendedPropertiesPart))
				{
					// Example: a rule script and an extended-property script come out as the
					// first, a line break, then the second. An empty second part adds nothing.
					sb.AppendLine().Append(sScriptExtendedPropertiesPart);
				}

				// The notification names the rule by its current database, owner and name. Alter
				// reports Modified, while Create and Create Like report Created.
				RuleTrl ruleTrl = RuleTrl.GetRuleTrl(Connection, _ruleProperties.DatabaseName, _ruleProperties.Owner, _ruleProperties.Name);
				NotificationInfo notificationInfo = new NotificationInfo(
					ActionType == EnumActionType.Alter ? ObjectActivity.Modified : ObjectActivity.Created, ruleTrl);
				notificationInfo.Append(sb.ToString());
				scriptInfo.NotificationInfo.Add(notificationInfo);
			}
			return scriptInfo;
		}

		protected override void NotifySuccess()
		{
			// The lists of the rule's database change with a new or renamed rule.
			RuleListTrl.GetRuleListTrl(Connection, _ruleProperties.DatabaseName).InvalidateCache();
			base.NotifySuccess();
		}

		/// <summary>
		/// The rule needs a name and a text. Returns true when no errors were added.
		/// </summary>
		private bool CheckForErrors(ScriptInfo scriptInfo)
		{
			// Clears marks left by an earlier check, so only the current errors show.
			errorProvider.Clear();

			if (DoeUtils.IsBlankOrEmptyString(_ruleProperties.Name))
			{
				ScriptError error = new ScriptError(
					Global.GetString(typeof(RuleEditForm), "Missing Name"),
					Global.GetString(typeof(RuleEditForm), "You must specify a rule name"),
					_doePageControlGeneral, _ruleGeneralControl.NameControl.MissingNameExceptionPlace, null);
				scriptInfo.Errors.Add(error);
				errorProvider.SetError(_ruleGeneralControl.NameControl.MissingNameExceptionPlace, error.Description);
			}

			// Both checks run even when the first one fails, so a blank name together with a blank
			// text gives two errors.
			if (DoeUtils.IsBlankOrEmptyString(_ruleProperties.RuleText))
			{
				ScriptError error = new ScriptError(
					Global.GetString(typeof(RuleEditForm), "Missing Text"),
					Global.GetString(typeof(RuleEditForm), "You must specify the rule text"),
					_doePageControlGeneral, _ruleGeneralControl.LabelBody, null);
				scriptInfo.Errors.Add(error);
				errorProvider.SetError(_ruleGeneralControl.LabelBody, error.Description);
			}

			// Errors already in scriptInfo count too; GetScript always passes a fresh one.
			return scriptInfo.Errors.Count <= 0;
		}

		#endregion

		#region Designer
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this._ruleGeneralControl = new Quest.Toad.SqlServer.Doe.Rules.RuleGeneralControl();
			this._doePageControlColumns = new Quest.Toad.Doe.Base.DoePageControl();
			this._ruleBoundColumnControl = new Quest.Toad.SqlServer.Doe.Rules.RuleBoundColumnControl();
			this._doePageControlUDDTs = new Quest.Toad.Doe.Base.DoePageControl();
			this._ruleBoundUddtControl = new Quest.Toad.SqlServer.Doe.Rules.RuleBoundUddtControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this._doePageControlGeneral.SuspendLayout();
			this._doePageControlColumns.SuspendLayout();
			this._doePageControlUDDTs.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// _doePageControlGeneral
			// 
			this._doePageControlGeneral.Controls.Add(this._ruleGeneralControl);
			this._doePageControlGeneral.Description = null;
			this._doePageControlGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "Rules\\Define_Rule_Properties.htm");
			this._doePageControlGeneral.ImageIndex = 44;
			this._doePageControlGeneral.Name = "_doePageControlGeneral";
			this._doePageControlGeneral.ShowLabel = false;
			this._doePageControlGeneral.ShowPage = true;
			this._doePageControlGeneral.Text = Global.GetString(typeof(RuleEditForm), "General");
			// 
			// _ruleGeneralControl
			// 
			this._ruleGeneralControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this._ruleGeneralControl, "");
			this.helpTopicProvider.SetHelpTopic(this._ruleGeneralControl, "");
			this._ruleGeneralControl.Name = "_ruleGeneralControl";
			// 
			// _doePageControlColumns
			// 
			this._doePageControlColumns.Controls.Add(this._ruleBoundColumnControl);
			this._doePageControlColumns.Description = null;
			this._doePageControlColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this._doePageControlColumns, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlColumns, "Rules\\Bind_Columns.htm");
			this._doePageControlColumns.ImageIndex = 44;
			this._doePageControlColumns.Name = "_doePageControlColumns";
			this._doePageControlColumns.ShowLabel = false;
			this._doePageControlColumns.ShowPage = true;
			this._doePageControlColumns.Text = Global.GetString(typeof(RuleEditForm), "Bound Columns");
			// 
			// _ruleBoundColumnControl
			// 
			this._ruleBoundColumnControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this._ruleBoundColumnControl, "");
			this.helpTopicProvider.SetHelpTopic(this._ruleBoundColumnControl, "");
			this._ruleBoundColumnControl.Name = "_ruleBoundColumnControl";
			this._ruleBoundColumnControl.TabStop = false;
			// 
			// _doePageControlUDDTs
			// 
			this._doePageControlUDDTs.Controls.Add(this._ruleBoundUddtControl);
			this._doePageControlUDDTs.Description = null;
			this._doePageControlUDDTs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this._doePageControlUDDTs, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlUDDTs, "Rules\\Bind_UDDTs.htm");
			this._doePageControlUDDTs.ImageIndex = 44;
			this._doePageControlUDDTs.Name = "_doePageControlUDDTs";
			this._doePageControlUDDTs.ShowLabel = false;
			this._doePageControlUDDTs.ShowPage = true;
			this._doePageControlUDDTs.Text = Global.GetString(typeof(RuleEditForm), "Bound UDDTs");
			// 
			// _ruleBoundUddtControl
			// 
			this._ruleBoundUddtControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this._ruleBoundUddtControl, "");
			this.helpTopicProvider.SetHelpTopic(this._ruleBoundUddtControl, "");
			this._ruleBoundUddtControl.Name = "_ruleBoundUddtControl";
			this._ruleBoundUddtControl.TabStop = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// RuleEditForm
			// 
			this.Controls.Add(this._doePageControlUDDTs);
			this.Controls.Add(this._doePageControlColumns);
			this.Controls.Add(this._doePageControlGeneral);
			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Rules\\Define_Rule_Properties.htm");
			this.Name = "RuleEditForm";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
			this._doePageControlGeneral,
			this._doePageControlColumns,
			this._doePageControlUDDTs});
			this.ShowRefresh = false;
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
			this.Controls.SetChildIndex(this._doePageControlColumns, 0);
			this.Controls.SetChildIndex(this._doePageControlUDDTs, 0);
			this._doePageControlGeneral.ResumeLayout(false);
			this._doePageControlColumns.ResumeLayout(false);
			this._doePageControlUDDTs.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Designer controls: three page controls that hold the general, bound-column and
		/// bound-UDDT controls, plus the error provider that CheckForErrors marks.
		/// </summary>
		private Quest.Toad.Doe.Base.DoePageControl _doePageControlGeneral;
		private RuleGeneralControl _ruleGeneralControl;
		private Quest.Toad.Doe.Base.DoePageControl _doePageControlColumns;
		private RuleBoundColumnControl _ruleBoundColumnControl;
		private Quest.Toad.Doe.Base.DoePageControl _doePageControlUDDTs;
		private RuleBoundUddtControl _ruleBoundUddtControl;
		private System.Windows.Forms.ErrorProvider errorProvider;
		#endregion
	}
}
