/*
 * Editor form for creating or altering a SQL Server asymmetric key through a property grid and a
 * name control. Initialize builds an AsymmetricKeyProperties object from the form's Trl and action
 * type, wires the name control for either create or alter, then binds the properties to the grid.
 * GetScript copies the name control's database, schema and name into those properties, validates
 * them, and on success wraps the properties' script in a notification marked Create or Modify.
 * Execute raises the _executeScript flag only while base.Execute runs, so any GetScript call made
 * during it passes true to the properties' script builder.
 */
using System.Data;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.AsymmetricKeys
{
	public class AsymmetricKeyEditForm : SqlServerDoeForm
	{
		private System.ComponentModel.IContainer components = null;

		private DoePageControl doePageGeneral;

		private BasePropertyGrid gridPropertyAsymmetricKey;

		private ObjectNameControl objectNameKey;

		private ErrorProvider errorProvider;

		private AsymmetricKeyProperties _asymmetricKeyProperties;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AsymmetricKeyEditForm));
			this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.gridPropertyAsymmetricKey = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.objectNameKey = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.doePageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.errorProvider).BeginInit();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			base.SuspendLayout();
			base.globalImageListManager.SetGlobalImages(base.toolTip, null);
			this.doePageGeneral.Controls.Add(this.gridPropertyAsymmetricKey);
			this.doePageGeneral.Controls.Add(this.objectNameKey);
			this.doePageGeneral.Description = null;
			base.helpTopicProvider.SetHelpFile(this.doePageGeneral, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.doePageGeneral, string.Empty);
			this.doePageGeneral.ImageIndex = 44;
			resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
			this.doePageGeneral.Name = "doePageGeneral";
			this.doePageGeneral.ShowLabel = false;
			this.doePageGeneral.ShowPage = true;
			this.gridPropertyAsymmetricKey.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.gridPropertyAsymmetricKey, "gridPropertyAsymmetricKey");
			base.helpTopicProvider.SetHelpFile(this.gridPropertyAsymmetricKey, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.gridPropertyAsymmetricKey, string.Empty);
			this.gridPropertyAsymmetricKey.Name = "gridPropertyAsymmetricKey";
			this.gridPropertyAsymmetricKey.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.gridPropertyAsymmetricKey.ToolbarVisible = false;
			this.objectNameKey.Appearance.Options.UseFont = true;
			this.objectNameKey.CanGiveFocus = false;
			this.objectNameKey.DatabaseName = "";
			resources.ApplyResources(this.objectNameKey, "objectNameKey");
			base.helpTopicProvider.SetHelpFile(this.objectNameKey, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.objectNameKey, string.Empty);
			this.objectNameKey.Name = "objectNameKey";
			this.objectNameKey.ObjectName = "";
			this.objectNameKey.SchemaName = "";
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.doePageGeneral);
			base.HelpButton = true;
			base.helpTopicProvider.SetHelpFile(this, "toad.chm");
			base.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
			base.Name = "AsymmetricKeyEditForm";
			base.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[1]
			{
				this.doePageGeneral
			});
			base.ShowRefresh = true;
			base.ShowSqlPage = true;
			base.Controls.SetChildIndex(this.doePageGeneral, 0);
			this.doePageGeneral.ResumeLayout(performLayout: false);
			((System.ComponentModel.ISupportInitialize)this.errorProvider).EndInit();
			((System.ComponentModel.ISupportInitialize)this).EndInit();
			base.ResumeLayout(performLayout: false);
		}

		/// <summary>
		/// Reacts only to Trl objects on this form's own connection, and among those only to
		/// asymmetric keys.
		/// </summary>
		protected override bool HandleType(ITrl trl)
		{
			if (trl.Connection == base.Connection)
			{
				return trl is AsymmetricKeyTrl;
			}
			return false;
		}

		public AsymmetricKeyEditForm()
		{
			this.InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
			base.ScriptCashing = false;
			base.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.AsymmetricKeys);
			// The properties object must exist before either dialog initializer runs, because the
			// alter path reads database, schema and name back out of it.
			this._asymmetricKeyProperties = new AsymmetricKeyProperties(base.Trl, base.ActionType);
			if (base.ActionType != EnumActionType.Create)
			{
				this.InitializeAlterDialogAsymmetricKey();
			}
			else
			{
				this.InitializeNewDialogAsymmetricKey();
			}
			// The grid is bound last so it shows the properties after the name control has been
			// set up.
			this.gridPropertyAsymmetricKey.SelectedObject = this._asymmetricKeyProperties;
		}

		private void objectNameKey_DataBaseNameChanged(object sender, System.EventArgs e)
		{
			this.UpdateAsymmetricKeyProperties();
		}

		private void objectNameKey_ObjectNameChanged(object sender, System.EventArgs e)
		{
			// Used only in create mode, where the typed name becomes the form's DatabaseObject.
			base.DatabaseObject = this.objectNameKey.ObjectName;
		}

		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			this.objectNameKey.RefreshData();
		}

		public override ScriptInfo GetScript()
		{
			ScriptInfo scriptInfo = new ScriptInfo();
			// Copies the current name control entries first so validation and the generated script
			// both see what the user typed.
			this.UpdateAsymmetricKeyProperties();
			// On any error the returned ScriptInfo carries only the errors and no notification.
			if (!this.CheckForErrors(scriptInfo))
			{
				return scriptInfo;
			}
			ObjectActivity objectActivity;
			AsymmetricKeyTrl asymmetricKeyTrl;
			// Create builds a new Trl whose DatabaseObject is the entered name, so the
			// notification refers to the new key; alter reuses the form's existing Trl.
			if (base.IsCreate)
			{
				TrlParser trlParser = new TrlParser(base.Trl);
				trlParser.DatabaseObject = this._asymmetricKeyProperties.NameAsymmetricKey;
				asymmetricKeyTrl = new AsymmetricKeyTrl(trlParser.Trl, base.Connection);
				objectActivity = ObjectActivity.Create;
			}
			else
			{
				objectActivity = ObjectActivity.Modify;
				asymmetricKeyTrl = base.Trl as AsymmetricKeyTrl;
			}
			NotificationInfo notificationInfo = new NotificationInfo(objectActivity, asymmetricKeyTrl);
			notificationInfo.Append(this._asymmetricKeyProperties.GetScript(this._executeScript));
			scriptInfo.NotificationInfo.Add(notificationInfo);
			return scriptInfo;
		}

		public override bool Execute()
		{
			// The finally block resets the flag even if base.Execute throws, so GetScript calls
			// outside Execute pass false.
			this._executeScript = true;
			bool result = false;
			try
			{
				result = base.Execute();
				return result;
			}
			finally
			{
				this._executeScript = false;
			}
		}

		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
		{
			return new AsymmetricKeyPropsTrl(propertiesTrlLocation, connection);
		}

		private bool CheckForErrors(ScriptInfo script)
		{
			// Clears earlier markers; only the missing-name error sets an error-provider marker,
			// the others point at a grid property by name.
			this.errorProvider.Clear();
			if (string.IsNullOrEmpty(this._asymmetricKeyProperties.NameAsymmetricKey))
			{
				ScriptError scriptError = new ScriptError(Global.GetString(typeof(AsymmetricKeyEditForm), "Missing Name"), Global.GetString(typeof(AsymmetricKeyEditForm), "You must specify asymmetric key"), this.doePageGeneral, this.objectNameKey.MissingNameExceptionPlace, null);
				this.errorProvider.SetError(this.objectNameKey.MissingNameExceptionPlace, scriptError.Description);
				script.Errors.Add(scriptError);
			}
			// Checked only when a source is requested and the action is not Alter; the grid
			// property to focus depends on whether the source is an assembly or a file.
			if (this._asymmetricKeyProperties.CreateSource && string.IsNullOrEmpty(this._asymmetricKeyProperties.AsymKeySource) && !(base.ActionType == EnumActionType.Alter))
			{
				ScriptError scriptError2 = new ScriptError(Global.GetString(typeof(AsymmetricKeyEditForm), "Invalid Path"), Global.GetString(typeof(AsymmetricKeyEditForm), "Source for asymmetric key is empty"), this.doePageGeneral, this.gridPropertyAsymmetricKey, (this._asymmetricKeyProperties.SourceForAsymKey == EnumSecuritySource.Assembly) ? "AsymKeySourceListAssembly" : "AsymKeySourceFileEditor");
				script.Errors.Add(scriptError2);
			}
			// Reduces to: always for Create, and for other actions only when RemovePrivateKey is
			// false, so password checks are skipped when removing the private key.
			if ((!(base.ActionType == EnumActionType.Create) && !this._asymmetricKeyProperties.RemovePrivateKey) || base.ActionType == EnumActionType.Create)
			{
				if (this._asymmetricKeyProperties.ConfirmEncryptionPassword != this._asymmetricKeyProperties.EncryptionPassword)
				{
					ScriptError scriptError3 = new ScriptError(Global.GetString(typeof(AsymmetricKeyEditForm), "Invalid Password"), Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Encryption password and confirm encryption password do not match"), this.doePageGeneral, this.gridPropertyAsymmetricKey, "ConfirmEncryptionPassword");
					script.Errors.Add(scriptError3);
				}
				// A decryption password is demanded only outside create mode, when the private key
				// is password-encrypted and the password was changed.
				if (!(base.ActionType == EnumActionType.Create) && string.IsNullOrEmpty(this._asymmetricKeyProperties.DecryptionPassword) && this._asymmetricKeyProperties.PvtKeyEncryptionType == EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD && this._asymmetricKeyProperties.ChangedPassword)
				{
					ScriptError scriptError4 = new ScriptError(Global.GetString(typeof(AsymmetricKeyEditForm), "Invalid Password"), Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Decryption password do not match"), this.doePageGeneral, this.gridPropertyAsymmetricKey, "DecryptionPassword");
					script.Errors.Add(scriptError4);
				}
			}
			// GetScript passes a fresh ScriptInfo, so this is true exactly when none of the checks
			// above added an error.
			return script.Errors.Count <= 0;
		}

		private void InitializeNewDialogAsymmetricKey()
		{
			// Create wires only the name-changed event; alter wires the database-changed event and
			// preloads the existing database, schema and name.
			this.objectNameKey.ObjectNameChanged += objectNameKey_ObjectNameChanged;
			this.objectNameKey.ActivateControl(base.Trl);
		}

		private void InitializeAlterDialogAsymmetricKey()
		{
			this.objectNameKey.DataBaseNameChanged += objectNameKey_DataBaseNameChanged;
			this.objectNameKey.ActivateControl(this._asymmetricKeyProperties.DataBase, this._asymmetricKeyProperties.Schema, this._asymmetricKeyProperties.NameAsymmetricKey, base.Trl, base.ActionType, true);
		}

		private void UpdateAsymmetricKeyProperties()
		{
			// Keeps the properties in step with the three parts shown in the name control.
			this._asymmetricKeyProperties.DataBase = this.objectNameKey.DatabaseName;
			this._asymmetricKeyProperties.NameAsymmetricKey = this.objectNameKey.ObjectName;
			this._asymmetricKeyProperties.Schema = this.objectNameKey.SchemaName;
		}
	}
}
