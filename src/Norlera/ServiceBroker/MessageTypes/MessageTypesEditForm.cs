/*
 * Edits a Service Broker message type. Initialize builds a MessageTypeProperies object from the
 * form's Trl and binds the owner, validation and schema collection combo boxes to lists for that
 * database. It then wires change handlers that copy each edit into that object. GetScript runs
 * CheckForErrors and, only when no error is found, appends the object's script to a notification
 * marked Add or Alter. The schema collection box is enabled only while validation is VALID_XML,
 * and a collection is required only in that case.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes
{
	using System;
	using System.Windows.Forms;
	using Quest.Toad.Doe;
	using Quest.Toad.Doe.Base;
	using Quest.Toad.Notification;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Trl.ServiceBroker;
	using Quest.Toad.SqlServer.Trl.Users;
	using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
	using Quest.Toad.Trl;
	using Quest.Toad.Util;

	/// <summary>
	/// Editor of a message type: its name, owner, validation and, for VALID_XML, the XML schema
	/// collection the messages are validated against.
	/// </summary>
	public class MessageTypesEditForm : SqlServerDoeForm
	{
		/// <summary>
		/// Holds every edited value: the handlers write into it and GetScript reads its script, so
		/// it must exist before any handler is attached.
		/// </summary>
		private MessageTypeProperies _properties;
		private ErrorProvider _errorProvider = new ErrorProvider();
		/// <summary>
		/// These places are filled by headerControl.Add in the constructor; CheckForErrors sets the
		/// ErrorProvider icon on them and passes them to each ScriptError.
		/// </summary>
		private Control _teNameErrorPlace;
		private Control _cbOwnerErrorPlace;
		private Control _cbSchemaCollectionErrorPlace;

		public MessageTypesEditForm()
			: base()
		{
			InitializeComponent();
			helpTopicProvider.SetHelpFile(this, "toad.chm");
			helpTopicProvider.SetHelpTopic(this, "1081");

			headerControl.SetLabelWidth(110);
			headerControl.Add(Global.GetString(GetType(), "Name:"), teName, out _teNameErrorPlace);
			headerControl.Add(Global.GetString(GetType(), "Owner:"), cbOwner, out _cbOwnerErrorPlace);
			// cbValidation gets no error place because CheckForErrors never reports a validation
			// error.
			headerControl.Add(Global.GetString(GetType(), "Validation:"), cbValidation);
			headerControl.Add(Global.GetString(GetType(), "Schema collection:"), cbSchemaCollection, out _cbSchemaCollectionErrorPlace);
		}

		#region Initialize

		protected override void Initialize()
		{
			base.Initialize();
			DatabaseType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(Trl).GlobalizedName();

			// The database name taken from this object scopes the owner and schema collection
			// lists below, so it must be built first.
			_properties = new MessageTypeProperies(Trl, IsAlter);

			cbOwner.Trl = UserWPropertiesListTrl.GetUserWLoginListTrl(Trl.Connection, _properties.DatabaseName);
			// The validation list is built from the ValidationMessageTypes enum, whose names
			// ValidationEditValueChanged parses back.
			cbValidation.Trl = new Quest.Toad.SqlServer.Trl.VirtualListTrl(Trl.Connection, typeof(ValidationMessageTypes), null);
			cbSchemaCollection.Trl = XMLSchemaCollectionListTrl.GetXMLSchemaCollectionListTrl(Trl.Connection, _properties.DatabaseName);

			// The handlers are attached after the properties exist; setting the texts below in
			// alter mode copies the loaded values back and names the form's object.
			teName.TextChanged += NameTextChanged;
			cbOwner.EditValueChanged += OwnerEditValueChanged;
			cbValidation.EditValueChanged += ValidationEditValueChanged;
			cbSchemaCollection.EditValueChanged += SchemaCollectionEditValueChanged;

			if (IsAlter)
			{
				// A message type can't be renamed.
				teName.Properties.ReadOnly = true;
				teName.Text = _properties.TypeName;
				cbOwner.Text = _properties.SchemaName;
				if (!string.IsNullOrEmpty(_properties.SchemaCollectionName))
				{
					cbSchemaCollection.Text = _properties.SchemaCollectionName;
				}
			}
			// This is set outside the IsAlter branch so a new type also shows the default
			// validation held by the properties object; because the handlers are already attached,
			// it also runs ValidationEditValueChanged.
			cbValidation.Text = _properties.ValidationMessageTypes.ToString();
			cbSchemaCollection.Enabled = _properties.ValidationMessageTypes == ValidationMessageTypes.VALID_XML;
		}

		protected override bool HandleType(ITrl trl)
		{
			return trl is ServiceBrokerMessageTypesListTrl || trl is ServiceBrokerMessageTypeTrl;
		}

		#endregion

		#region Editors

		private void NameTextChanged(object sender, EventArgs e)
		{
			_properties.TypeName = teName.Text;
			// DatabaseObject follows the name on every change, so the form's object name always
			// equals the typed name.
			DatabaseObject = teName.Text;
		}

		private void OwnerEditValueChanged(object sender, EventArgs e)
		{
			// A text that matches no listed principal keeps the owner as typed.
			_properties.SchemaName = cbOwner.SelectedTrl != null ? cbOwner.SelectedTrl.Name : cbOwner.Text;
		}

		private void ValidationEditValueChanged(object sender, EventArgs e)
		{
			ValidationMessageTypes validation;
			// Text that names no validation leaves the property unchanged.
			if (Enum.TryParse<ValidationMessageTypes>(cbValidation.Text, true, out validation))
			{
				_properties.ValidationMessageTypes = validation;
			}
			// This is recomputed even when parsing fails, so the box follows the stored validation
			// rather than the text.
			cbSchemaCollection.Enabled = _properties.ValidationMessageTypes == ValidationMessageTypes.VALID_XML;
		}

		private void SchemaCollectionEditValueChanged(object sender, EventArgs e)
		{
			// With no selection, both name and owner are emptied, so CheckForErrors reports a
			// missing collection if validation is VALID_XML.
			if (cbSchemaCollection.SelectedTrl != null)
			{
				_properties.SchemaCollectionName = cbSchemaCollection.SelectedTrl.Parser.DatabaseObject;
				// Extra[1] of the selected item's parser is stored as the collection owner,
				// alongside its object name.
				_properties.SchemaCollectionOwner = cbSchemaCollection.SelectedTrl.Parser.Extra[1];
			}
			else
			{
				_properties.SchemaCollectionName = _properties.SchemaCollectionOwner = string.Empty;
			}
		}

		/// <summary>
		/// The result is false whenever scriptInfo holds any error.
		/// </summary>
		private bool CheckForErrors(ScriptInfo scriptInfo)
		{
			// Clearing first removes the icons from an earlier check, so only the current problems
			// are shown.
			_errorProvider.Clear();

			if (string.IsNullOrEmpty(teName.Text))
			{
				ScriptError error = new ScriptError(Global.GetString(GetType(), "Missing Name"),
					Global.GetString(GetType(), "You must specify a name"), pageGeneral, _teNameErrorPlace);
				_errorProvider.SetError(_teNameErrorPlace, error.Description);
				scriptInfo.Errors.Add(error);
			}

			// This checks the stored owner rather than cbOwner.Text; a selected item stores its
			// Name, and otherwise the typed text is stored.
			if (string.IsNullOrEmpty(_properties.SchemaName))
			{
				ScriptError error = new ScriptError(Global.GetString(GetType(), "Missing Owner"),
					Global.GetString(GetType(), "You must specify an owner"), pageGeneral, _cbOwnerErrorPlace);
				_errorProvider.SetError(_cbOwnerErrorPlace, error.Description);
				scriptInfo.Errors.Add(error);
			}

			if (_properties.ValidationMessageTypes == ValidationMessageTypes.VALID_XML &&
				string.IsNullOrEmpty(_properties.SchemaCollectionName))
			{
				ScriptError error = new ScriptError(Global.GetString(GetType(), "Missing Schema Collection"),
					Global.GetString(GetType(), "You must specify an XML schema collection"), pageGeneral, _cbSchemaCollectionErrorPlace);
				_errorProvider.SetError(_cbSchemaCollectionErrorPlace, error.Description);
				scriptInfo.Errors.Add(error);
			}

			// For example, an empty name and an empty owner add two errors, so Errors.Count is 2
			// and the result is false.
			return scriptInfo.Errors.Count == 0;
		}

		#endregion

		#region Script parser

		public override ScriptInfo GetScript()
		{
			ScriptInfo scriptInfo = new ScriptInfo();

			// The activity comes from ActionType, while the edit-mode choices in Initialize come
			// from IsAlter.
			ObjectActivity activity = ObjectActivity.Add;
			if (ActionType == EnumActionType.Alter)
			{
				activity = ObjectActivity.Alter;
			}

			NotificationInfo notificationInfo = new NotificationInfo(activity, Trl);

			// On errors the returned ScriptInfo carries only those errors and no notification, so
			// nothing is scripted.
			if (!CheckForErrors(scriptInfo))
				return scriptInfo;

			notificationInfo.Append(_properties.GetScript());
			scriptInfo.NotificationInfo.Add(notificationInfo);

			return scriptInfo;
		}

		#endregion

		#region Components

		private System.ComponentModel.IContainer components;
		private DoePageControl pageGeneral;
		private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl headerControl;
		private DevExpress.XtraEditors.TextEdit teName;
		private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbOwner;
		private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbValidation;
		private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbSchemaCollection;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the General page; the validation and schema collection editors accept no typed
		/// text, so their values come only from their lists.
		/// </summary>
		private void InitializeComponent()
		{
			this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.headerControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
			this.teName = new DevExpress.XtraEditors.TextEdit();
			this.cbOwner = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
			this.cbValidation = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
			this.cbSchemaCollection = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
			this.pageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbOwner.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbValidation.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSchemaCollection.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, (string[])null);
			// 
			// pageGeneral
			// 
			this.pageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this.pageGeneral.Controls.Add(this.cbSchemaCollection);
			this.pageGeneral.Controls.Add(this.cbValidation);
			this.pageGeneral.Controls.Add(this.cbOwner);
			this.pageGeneral.Controls.Add(this.teName);
			this.pageGeneral.Controls.Add(this.headerControl);
			this.pageGeneral.Description = null;
			this.helpTopicProvider.SetHelpFile(this.pageGeneral, "");
			this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "");
			this.pageGeneral.ImageIndex = 44;
			this.pageGeneral.Location = new System.Drawing.Point(144, 31);
			this.pageGeneral.Name = "pageGeneral";
			this.pageGeneral.ShowLabel = false;
			this.pageGeneral.ShowPage = true;
			this.pageGeneral.Size = new System.Drawing.Size(478, 363);
			this.pageGeneral.TabIndex = 0;
			this.pageGeneral.Text = "General";
			// 
			// headerControl
			// 
			this.headerControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerControl.Location = new System.Drawing.Point(0, 0);
			this.headerControl.MinimumSize = new System.Drawing.Size(200, 26);
			this.headerControl.Name = "headerControl";
			this.headerControl.Size = new System.Drawing.Size(478, 26);
			this.headerControl.TabIndex = 0;
			// 
			// teName
			// 
			this.teName.Location = new System.Drawing.Point(12, 41);
			this.teName.Name = "teName";
			this.teName.Size = new System.Drawing.Size(100, 20);
			this.teName.TabIndex = 1;
			// 
			// cbOwner
			// 
			this.cbOwner.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
			this.cbOwner.IsPreExistedSelect = false;
			this.cbOwner.LocalFilterinfo = null;
			this.cbOwner.Location = new System.Drawing.Point(12, 67);
			this.cbOwner.Name = "cbOwner";
			this.cbOwner.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbOwner.ShowClearButton = false;
			this.cbOwner.ShowRestrict = true;
			this.cbOwner.Size = new System.Drawing.Size(100, 20);
			this.cbOwner.TabIndex = 2;
			// 
			// cbValidation
			// 
			this.cbValidation.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
			this.cbValidation.IsPreExistedSelect = false;
			this.cbValidation.LocalFilterinfo = null;
			this.cbValidation.Location = new System.Drawing.Point(12, 93);
			this.cbValidation.Name = "cbValidation";
			this.cbValidation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbValidation.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbValidation.ShowClearButton = false;
			this.cbValidation.ShowRestrict = true;
			this.cbValidation.Size = new System.Drawing.Size(100, 20);
			this.cbValidation.TabIndex = 3;
			// 
			// cbSchemaCollection
			// 
			this.cbSchemaCollection.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
			this.cbSchemaCollection.IsPreExistedSelect = false;
			this.cbSchemaCollection.LocalFilterinfo = null;
			this.cbSchemaCollection.Location = new System.Drawing.Point(12, 119);
			this.cbSchemaCollection.Name = "cbSchemaCollection";
			this.cbSchemaCollection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbSchemaCollection.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbSchemaCollection.ShowClearButton = false;
			this.cbSchemaCollection.ShowRestrict = true;
			this.cbSchemaCollection.Size = new System.Drawing.Size(100, 20);
			this.cbSchemaCollection.TabIndex = 4;
			// 
			// MessageTypesEditForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(622, 427);
			this.Controls.Add(this.pageGeneral);
			this.helpTopicProvider.SetHelpFile(this, "toad.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
			this.MinimumSize = new System.Drawing.Size(420, 320);
			this.Name = "MessageTypesEditForm";
			this.Opacity = 1D;
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
			this.pageGeneral});
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this.pageGeneral, 0);
			((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbOwner.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbValidation.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSchemaCollection.Properties)).EndInit();
			this.pageGeneral.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
