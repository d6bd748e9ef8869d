/*
 * Builds the create or alter script for a symmetric key from an editor made of a name control, a
 * property grid and a grid of encrypting mechanisms. Initialize creates one SymmetricKeyProperties
 * object that all three controls are bound to, and every handler afterwards reads or changes that
 * shared object. The Add and Remove buttons run the mechanism dialog and then change the list of
 * mechanisms. On alter, removing a stored mechanism also records it, with how the key is opened,
 * in a table of mechanisms to drop. GetScript copies the name fields across, validates them and
 * wraps the properties' script in a Create or Modify notification. Execute raises a flag for the
 * length of the base call, so the script built during execution is generated with that flag set.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.SymmetricKeys;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SymmetricKeys
{
	/// <summary>
	/// Create or alter editor for a symmetric key: its name and options, and the mechanisms that
	/// encrypt it. Mechanisms are added and removed through the encrypting mechanism dialog; on
	/// alter, removing a stored mechanism asks how the key is opened for the change.
	/// </summary>
	public class SymmetricKeyEditForm : SqlServerDoeForm
	{
		/// <summary>
		/// Designer container that owns the error provider; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private DoePageControl doePageGeneral;

		private ObjectNameControl objectNameKey;

		private BasePropertyGrid gridPropertySymmetricKey;

		private DevExpress.XtraEditors.LabelControl lblEncryption;

		private DevExpress.XtraGrid.GridControl gridEncryption;

		private DevExpress.XtraGrid.Views.Grid.GridView gridViewEncryption;

		private DevExpress.XtraGrid.Columns.GridColumn colType;

		private DevExpress.XtraGrid.Columns.GridColumn colValue;

		private DevExpress.XtraEditors.PanelControl pnlButtons;

		private DevExpress.XtraEditors.SimpleButton btnAdd;

		private DevExpress.XtraEditors.SimpleButton btnRemove;

		private ErrorProvider errorProvider;

		/// <summary>
		/// The shared state of the form, created in Initialize and null before it runs; the grids,
		/// the handlers and GetScript all work on this one object.
		/// </summary>
		private SymmetricKeyProperties _symmetricKeyProperties;

		/// <summary>
		/// True only while Execute runs, and passed to the properties' GetScript, so a script built
		/// for preview is generated with false.
		/// </summary>
		private bool _executeScript;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.objectNameKey = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this.gridPropertySymmetricKey = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.lblEncryption = new DevExpress.XtraEditors.LabelControl();
			this.gridEncryption = new DevExpress.XtraGrid.GridControl();
			this.gridViewEncryption = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colValue = new DevExpress.XtraGrid.Columns.GridColumn();
			this.pnlButtons = new DevExpress.XtraEditors.PanelControl();
			this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
			this.btnRemove = new DevExpress.XtraEditors.SimpleButton();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.doePageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.gridEncryption).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.gridViewEncryption).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.errorProvider).BeginInit();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			base.SuspendLayout();
			base.globalImageListManager.SetGlobalImages(base.toolTip, null);
			// 
			// doePageGeneral
			// 
			this.doePageGeneral.Controls.Add(this.gridEncryption);
			this.doePageGeneral.Controls.Add(this.pnlButtons);
			this.doePageGeneral.Controls.Add(this.lblEncryption);
			this.doePageGeneral.Controls.Add(this.gridPropertySymmetricKey);
			this.doePageGeneral.Controls.Add(this.objectNameKey);
			this.doePageGeneral.Description = null;
			this.doePageGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
			base.helpTopicProvider.SetHelpFile(this.doePageGeneral, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.doePageGeneral, string.Empty);
			this.doePageGeneral.ImageIndex = 44;
			this.doePageGeneral.Name = "doePageGeneral";
			this.doePageGeneral.ShowLabel = false;
			this.doePageGeneral.ShowPage = true;
			this.doePageGeneral.Text = Global.GetString(typeof(SymmetricKeyEditForm), "General");
			// 
			// objectNameKey
			// 
			this.objectNameKey.Appearance.Options.UseFont = true;
			this.objectNameKey.CanGiveFocus = false;
			this.objectNameKey.DatabaseName = "";
			this.objectNameKey.Dock = System.Windows.Forms.DockStyle.Top;
			base.helpTopicProvider.SetHelpFile(this.objectNameKey, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.objectNameKey, string.Empty);
			this.objectNameKey.Name = "objectNameKey";
			this.objectNameKey.ObjectName = "";
			this.objectNameKey.SchemaName = "";
			// 
			// gridPropertySymmetricKey
			// 
			this.gridPropertySymmetricKey.BackColor = System.Drawing.Color.Transparent;
			this.gridPropertySymmetricKey.Dock = System.Windows.Forms.DockStyle.Top;
			base.helpTopicProvider.SetHelpFile(this.gridPropertySymmetricKey, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.gridPropertySymmetricKey, string.Empty);
			this.gridPropertySymmetricKey.Name = "gridPropertySymmetricKey";
			this.gridPropertySymmetricKey.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.gridPropertySymmetricKey.Size = new System.Drawing.Size(400, 150);
			this.gridPropertySymmetricKey.ToolbarVisible = false;
			// 
			// lblEncryption
			// 
			this.lblEncryption.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblEncryption.Name = "lblEncryption";
			this.lblEncryption.Text = Global.GetString(typeof(SymmetricKeyEditForm), "Encrypted by:");
			// 
			// pnlButtons
			// 
			this.pnlButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlButtons.Controls.Add(this.btnRemove);
			this.pnlButtons.Controls.Add(this.btnAdd);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(90, 120);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(8, 4);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.Text = Global.GetString(typeof(SymmetricKeyEditForm), "&Add...");
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(8, 33);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(75, 23);
			this.btnRemove.Text = Global.GetString(typeof(SymmetricKeyEditForm), "&Remove");
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// gridEncryption
			// 
			this.gridEncryption.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridEncryption.MainView = this.gridViewEncryption;
			this.gridEncryption.Name = "gridEncryption";
			this.gridEncryption.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.gridViewEncryption});
			// 
			// gridViewEncryption
			// 
			this.gridViewEncryption.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this.colType,
			this.colValue});
			this.gridViewEncryption.GridControl = this.gridEncryption;
			this.gridViewEncryption.Name = "gridViewEncryption";
			this.gridViewEncryption.OptionsBehavior.Editable = false;
			this.gridViewEncryption.OptionsView.ShowGroupPanel = false;
			this.gridViewEncryption.OptionsView.ShowIndicator = false;
			// 
			// colType
			// 
			this.colType.Caption = Global.GetString(typeof(SymmetricKeyEditForm), "Encryption");
			this.colType.FieldName = "TypeMechEncryptionString";
			this.colType.Name = "colType";
			this.colType.VisibleIndex = 0;
			// 
			// colValue
			// 
			this.colValue.Caption = Global.GetString(typeof(SymmetricKeyEditForm), "Value");
			this.colValue.FieldName = "ValueObjectMechEncryption";
			this.colValue.Name = "colValue";
			this.colValue.VisibleIndex = 1;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// SymmetricKeyEditForm
			// 
			base.Controls.Add(this.doePageGeneral);
			base.HelpButton = true;
			base.Name = "SymmetricKeyEditForm";
			base.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[1]
			{
				this.doePageGeneral
			});
			base.ShowRefresh = true;
			base.ShowSqlPage = true;
			base.Controls.SetChildIndex(this.doePageGeneral, 0);
			this.doePageGeneral.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.gridEncryption).EndInit();
			((System.ComponentModel.ISupportInitialize)this.gridViewEncryption).EndInit();
			((System.ComponentModel.ISupportInitialize)this.errorProvider).EndInit();
			((System.ComponentModel.ISupportInitialize)this).EndInit();
			base.ResumeLayout(false);
		}

		public SymmetricKeyEditForm()
		{
			this.InitializeComponent();
		}

		protected override bool HandleType(ITrl trl)
		{
			// Only notifications on this form's own connection are taken, and only for a single
			// key or a key list.
			if (trl.Connection == base.Connection)
			{
				return trl is SymmetricKeyTrl || trl is SymmetricKeyListTrl;
			}
			return false;
		}

		/// <summary>
		/// The key properties call an alter Modify; the encrypting mechanism dialog keeps Alter.
		/// </summary>
		private EnumActionType PropertiesActionType
		{
			// Example: Alter gives Modify and Create stays Create, so the properties object gets a
			// different action type from the dialog on alter.
			get { return (base.ActionType == EnumActionType.Alter) ? EnumActionType.Modify : base.ActionType; }
		}

		protected override void Initialize()
		{
			base.Initialize();
			base.ScriptCashing = false;
			base.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.SymmetricKey);
			// The properties are built with the derived action type, so on alter they see Modify
			// while the form itself keeps Alter.
			this._symmetricKeyProperties = new SymmetricKeyProperties(base.Trl, this.PropertiesActionType);
			// For an existing key the name control is filled from the loaded properties, and a
			// change of database is copied back into them.
			if (base.ActionType != EnumActionType.Create)
			{
				this.objectNameKey.DataBaseNameChanged += objectNameKey_DataBaseNameChanged;
				this.objectNameKey.ActivateControl(this._symmetricKeyProperties.DataBaseName, this._symmetricKeyProperties.Schema, this._symmetricKeyProperties.NameSymmetricKey, base.Trl, base.ActionType, true);
			}
			else
			{
				this.objectNameKey.ActivateControl(base.Trl);
			}
			// Every rename is mirrored into the form's DatabaseObject.
			this.objectNameKey.ObjectNameChanged += objectNameKey_ObjectNameChanged;
			this.gridPropertySymmetricKey.SelectedObject = this._symmetricKeyProperties;
			// The grid shows the same list that Add and Remove change; they call RefreshDataSource
			// after each change to redraw it.
			this.gridEncryption.DataSource = this._symmetricKeyProperties.ListSourcesEncription;
		}

		private void objectNameKey_DataBaseNameChanged(object sender, System.EventArgs e)
		{
			this.UpdateSymmetricKeyProperties();
		}

		private void objectNameKey_ObjectNameChanged(object sender, System.EventArgs e)
		{
			base.DatabaseObject = this.objectNameKey.ObjectName;
		}

		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			this.objectNameKey.RefreshData();
		}

		#region Encrypting mechanisms

		private static string GetName(ITrl trl)
		{
			// A browsable that is null gives an empty name rather than an exception.
			return (trl != null) ? trl.Parser.DatabaseObject : string.Empty;
		}

		private static EnumSymKeyTypeEncryption GetTypeEncryption(EnumSymKeyEncrMechanismType type)
		{
			// Maps the dialog's mechanism kind to the encryption type kept on the row;
			// SymmetricKey and any other value fall to ESKS.
			switch (type)
			{
				case EnumSymKeyEncrMechanismType.Certificate:
					return EnumSymKeyTypeEncryption.EPUC;
				case EnumSymKeyEncrMechanismType.AsymmetricKey:
					return EnumSymKeyTypeEncryption.EPUA;
				case EnumSymKeyEncrMechanismType.Password:
					return EnumSymKeyTypeEncryption.ESKP;
				default:
					return EnumSymKeyTypeEncryption.ESKS;
			}
		}

		/// <summary>
		/// The object or password the dialog chose to encrypt (or to stop encrypting) the key.
		/// </summary>
		private static void FillMechanism(SymmetricKeyEncryptingMechanismStruct mech, SymmetricKeySelectEncrMechProperties props)
		{
			// Only the field for the chosen kind is written; all the others keep the values the
			// struct was built with.
			switch (props.TypeEncrMechanism)
			{
				case EnumSymKeyEncrMechanismType.Certificate:
					mech.NameSecurityObject = GetName(props.CertificatesBrowsable);
					break;
				case EnumSymKeyEncrMechanismType.AsymmetricKey:
					mech.NameSecurityObject = GetName(props.AsymmetricKeysBrowsable);
					break;
				case EnumSymKeyEncrMechanismType.SymmetricKey:
					mech.NameSecurityObject = GetName(props.SymmetricKeysBrowsable);
					break;
				case EnumSymKeyEncrMechanismType.Password:
					mech.Password = props.Password;
					mech.ConfirmPassword = props.ConfirmPassword;
					break;
			}
		}

		/// <summary>
		/// How the key is opened to change its encryption (alter only).
		/// </summary>
		private static void FillOpening(SymmetricKeyEncryptingMechanismStruct mech, SymmetricKeySelectEncrMechProperties props)
		{
			// The type and password are always copied, while the opening object depends on the
			// type; for Password, or any unlisted type, the object is set to an empty string.
			mech.TypeMechanismDecryption = props.TypeForDecryptionEncrMechanism;
			mech.PasswordForOpeningSymmetricKey = props.PasswordForDecryptionEncrMechanism;
			switch (props.TypeForDecryptionEncrMechanism)
			{
				case EnumSymKeyEncrMechanismType.Certificate:
					mech.ObjectForOpeningSymmetricKey = GetName(props.CertificatesBrowsableDec);
					break;
				case EnumSymKeyEncrMechanismType.AsymmetricKey:
					mech.ObjectForOpeningSymmetricKey = GetName(props.AsymmetricKeysBrowsableDec);
					break;
				case EnumSymKeyEncrMechanismType.SymmetricKey:
					mech.ObjectForOpeningSymmetricKey = GetName(props.SymmetricKeysBrowsableDec);
					break;
				default:
					mech.ObjectForOpeningSymmetricKey = string.Empty;
					break;
			}
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			SymmetricKeySelectEncrMechEditForm frm = null;
			try
			{
				// The dialog is given the key's current database and the form's action type, so
				// its lists and its opening section match create or alter.
				frm = new SymmetricKeySelectEncrMechEditForm(base.Trl, this._symmetricKeyProperties.DataBaseName, base.ActionType);
				if (frm.ShowDialog() == DialogResult.OK)
				{
					SymmetricKeySelectEncrMechProperties props = frm.EncrMechProperties;
					SymmetricKeyEncryptingMechanismStruct mech = new SymmetricKeyEncryptingMechanismStruct();
					mech.EncrMechanismType = props.TypeEncrMechanism;
					mech.TypeMechEncryption = GetTypeEncryption(props.TypeEncrMechanism);
					FillMechanism(mech, props);
					// Opening details are only needed when an existing key's encryption is
					// changed.
					if (base.ActionType == EnumActionType.Alter)
					{
						FillOpening(mech, props);
					}
					// ExistInEncryptingMechanism is left at its default here, which keeps the row
					// on the plain-removal path of btnRemove_Click.
					this._symmetricKeyProperties.ListSourcesEncription.Add(mech);
					this.gridEncryption.RefreshDataSource();
				}
			}
			finally
			{
				if (frm != null)
				{
					frm.Dispose();
				}
			}
		}

		/// <summary>
		/// A mechanism stored on the server is dropped on alter, which needs to know which object
		/// it is and how the key is opened; the dialog asks for both. Others are just removed.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			// When no data row is focused the cast gives null and the click does nothing.
			SymmetricKeyEncryptingMechanismStruct mech = this.gridViewEncryption.GetRow(this.gridViewEncryption.FocusedRowHandle) as SymmetricKeyEncryptingMechanismStruct;
			if (mech == null)
			{
				return;
			}
			// On create, or for a row added in this session, the mechanism is only taken out of
			// the list and no dialog is shown.
			if (mech.ExistInEncryptingMechanism && base.ActionType == EnumActionType.Alter)
			{
				SymmetricKeySelectEncrMechEditForm frm = null;
				try
				{
					// This overload opens the dialog on the stored mechanism's kind.
					frm = new SymmetricKeySelectEncrMechEditForm(base.Trl, this._symmetricKeyProperties.DataBaseName, mech.EncrMechanismType, base.ActionType);
					if (frm.ShowDialog() != DialogResult.OK)
					{
						// Cancelling leaves the mechanism in the list and records nothing.
						return;
					}
					// A separate struct is built, so the row object itself is left as it was when
					// it leaves the list.
					SymmetricKeyEncryptingMechanismStruct dropped = new SymmetricKeyEncryptingMechanismStruct();
					dropped.EncryptingMechanismID = mech.EncryptingMechanismID;
					dropped.ExistInEncryptingMechanism = true;
					dropped.EncrMechanismType = mech.EncrMechanismType;
					dropped.TypeMechEncryption = mech.TypeMechEncryption;
					FillMechanism(dropped, frm.EncrMechProperties);
					FillOpening(dropped, frm.EncrMechProperties);
					// Keyed by mechanism ID, so removing the same stored mechanism again replaces
					// the earlier entry instead of adding a second one.
					this._symmetricKeyProperties.HashTableListDelEncrMech[dropped.EncryptingMechanismID] = dropped;
				}
				finally
				{
					if (frm != null)
					{
						frm.Dispose();
					}
				}
			}
			// Both paths end here, so after a confirmed drop the row also disappears from the
			// grid.
			this._symmetricKeyProperties.ListSourcesEncription.Remove(mech);
			this.gridEncryption.RefreshDataSource();
		}

		#endregion

		public override ScriptInfo GetScript()
		{
			ScriptInfo scriptInfo = new ScriptInfo();
			// The name fields are copied before validation, so a name typed but not yet pushed by
			// an event is the one that gets checked.
			this.UpdateSymmetricKeyProperties();
			if (!this.CheckForErrors(scriptInfo))
			{
				return scriptInfo;
			}
			ObjectActivity objectActivity;
			SymmetricKeyTrl symmetricKeyTrl;
			if (base.IsCreate)
			{
				// For a new key a Trl is built from a parser whose Schema is taken from
				// DataBaseName and whose object is the new key's name.
				TrlParser trlParser = new TrlParser(base.Trl);
				trlParser.Type = "SYMMETRICKEY";
				trlParser.Schema = this._symmetricKeyProperties.DataBaseName;
				trlParser.DatabaseObject = this._symmetricKeyProperties.NameSymmetricKey;
				symmetricKeyTrl = new SymmetricKeyTrl(trlParser.Trl, base.Connection);
				objectActivity = ObjectActivity.Create;
			}
			else
			{
				objectActivity = ObjectActivity.Modify;
				symmetricKeyTrl = base.Trl as SymmetricKeyTrl;
			}
			NotificationInfo notificationInfo = new NotificationInfo(objectActivity, symmetricKeyTrl);
			// The flag is true only when this call comes from Execute.
			notificationInfo.Append(this._symmetricKeyProperties.GetScript(this._executeScript));
			scriptInfo.NotificationInfo.Add(notificationInfo);
			return scriptInfo;
		}

		public override bool Execute()
		{
			// Only an executed script carries the real passwords.
			this._executeScript = true;
			// The finally block resets the flag even when base.Execute throws, so later preview
			// scripts are built with false.
			try
			{
				return base.Execute();
			}
			finally
			{
				this._executeScript = false;
			}
		}

		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
		{
			return new SymmetricKeyPropsTrl(propertiesTrlLocation, connection);
		}

		/// <summary>
		/// A key needs a name and, when created, at least one encrypting mechanism.
		/// </summary>
		private bool CheckForErrors(ScriptInfo script)
		{
			// Old marks are cleared first, so a field that has been corrected loses its error
			// icon.
			this.errorProvider.Clear();
			if (string.IsNullOrEmpty(this._symmetricKeyProperties.NameSymmetricKey))
			{
				ScriptError scriptError = new ScriptError(Global.GetString(typeof(SymmetricKeyEditForm), "Missing Name"), Global.GetString(typeof(SymmetricKeyEditForm), "You must specify symmetric key"), this.doePageGeneral, this.objectNameKey.MissingNameExceptionPlace, null);
				this.errorProvider.SetError(this.objectNameKey.MissingNameExceptionPlace, scriptError.Description);
				script.Errors.Add(scriptError);
			}
			// On alter an empty mechanism list is accepted; only create and other actions require
			// at least one.
			if (base.ActionType != EnumActionType.Alter && this._symmetricKeyProperties.ListSourcesEncription.Count == 0)
			{
				ScriptError scriptError = new ScriptError(Global.GetString(typeof(SymmetricKeyEditForm), "Missing Encryption"), Global.GetString(typeof(SymmetricKeyEditForm), "You must specify at least one encrypting mechanism"), this.doePageGeneral, this.lblEncryption, null);
				this.errorProvider.SetError(this.lblEncryption, scriptError.Description);
				script.Errors.Add(scriptError);
			}
			// Both errors can be reported in the same pass.
			return script.Errors.Count <= 0;
		}

		private void UpdateSymmetricKeyProperties()
		{
			// Called before GetScript validates and whenever the database changes.
			this._symmetricKeyProperties.DataBaseName = this.objectNameKey.DatabaseName;
			this._symmetricKeyProperties.NameSymmetricKey = this.objectNameKey.ObjectName;
			this._symmetricKeyProperties.Schema = this.objectNameKey.SchemaName;
		}
	}
}
