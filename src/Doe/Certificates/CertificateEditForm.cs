/*
 * A form that creates or alters a database certificate. Initialize builds a CertificateProperties
 * object, shows it in the property grid and wires the name control for create or alter mode.
 * GetScript copies the name control's values into that object, validates them with CheckForErrors
 * and, if nothing fails, wraps the object's script text in a notification tagged Create or Alter.
 * Execute sets the _executeScript flag around the base run so GetScript hands it to the
 * properties' GetScript. The radio group switches CreateSource and refreshes the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Certificates;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.ComponentModel;
using Quest.Toad.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Certificates
{
	public class CertificateEditForm : SqlServerDoeForm
	{
		private Container components = null;
		private DoePageControl doePageGeneral;
        private BasePropertyGrid gridPropertyCertificate;
		private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl objectNameKey;
		private ErrorProvider errorProvider;
		private DevExpress.XtraEditors.RadioGroup radioGroupCertificateType;
		/// <summary>
		/// Created in Initialize and bound to the grid. UpdateCertificateProperties fills its
		/// database, schema and name from objectNameKey, and GetScript takes the script text from
		/// it.
		/// </summary>
		private CertificateProperties _certificateProperties;
		/// <summary>
		/// True only while Execute runs. Scripts built at any other time pass false to the
		/// properties' GetScript.
		/// </summary>
		private bool _executeScript;

		protected override void Dispose(bool disposing)
		{
			// Releases the container that owns errorProvider before base disposal.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateEditForm));
			this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.gridPropertyCertificate = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.objectNameKey = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.radioGroupCertificateType = new DevExpress.XtraEditors.RadioGroup();
			this.doePageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.radioGroupCertificateType.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// ToolTipControl
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// doePageGeneral
			// 
			this.doePageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this.doePageGeneral.Controls.Add(this.gridPropertyCertificate);
			this.doePageGeneral.Controls.Add(this.radioGroupCertificateType);
			this.doePageGeneral.Controls.Add(this.objectNameKey);
			this.doePageGeneral.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
			this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
			this.doePageGeneral.ImageIndex = 44;
			resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
			this.doePageGeneral.Name = "doePageGeneral";
			this.doePageGeneral.ShowLabel = false;
			this.doePageGeneral.ShowPage = true;
			// 
			// gridPropertyCertificate
			// 
			this.gridPropertyCertificate.BackColor = System.Drawing.Color.Transparent;
            
			resources.ApplyResources(this.gridPropertyCertificate, "gridPropertyCertificate");
			this.helpTopicProvider.SetHelpFile(this.gridPropertyCertificate, "");
			this.helpTopicProvider.SetHelpTopic(this.gridPropertyCertificate, "");
			this.gridPropertyCertificate.Name = "gridPropertyCertificate";
			this.gridPropertyCertificate.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.gridPropertyCertificate.ToolbarVisible = false;
            this.gridPropertyCertificate.ToolbarVisibleWithoutFail = false;
			// 
			// objectNameKey
			// 
			this.objectNameKey.Appearance.Options.UseFont = true;
			this.objectNameKey.CanGiveFocus = false;
			this.objectNameKey.DatabaseName = "";
			resources.ApplyResources(this.objectNameKey, "objectNameKey");
			this.helpTopicProvider.SetHelpFile(this.objectNameKey, "");
			this.helpTopicProvider.SetHelpTopic(this.objectNameKey, "");
			this.objectNameKey.Name = "objectNameKey";
			this.objectNameKey.ObjectName = "";
			this.objectNameKey.SchemaName = "";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// radioGroupCertificateType
			// 
			resources.ApplyResources(this.radioGroupCertificateType, "radioGroupCertificateType");
			this.helpTopicProvider.SetHelpFile(this.radioGroupCertificateType, "");
			this.helpTopicProvider.SetHelpTopic(this.radioGroupCertificateType, "");
			this.radioGroupCertificateType.Name = "radioGroupCertificateType";
			this.radioGroupCertificateType.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
																												new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("radioGroup1.Properties.Items"), resources.GetString("radioGroup1.Properties.Items1")),
																												new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("radioGroup1.Properties.Items2"), resources.GetString("radioGroup1.Properties.Items3"))});
			this.radioGroupCertificateType.SelectedIndexChanged += new System.EventHandler(this.radioGroupCertificateType_SelectedIndexChanged);
			// 
			// This
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.doePageGeneral);
			this.HelpButton = true;
			this.helpTopicProvider.SetHelpFile(this, "toad.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
			this.Name = "CertificateEditForm";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
																			 this.doePageGeneral});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this.doePageGeneral, 0);
			this.doePageGeneral.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.radioGroupCertificateType.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			}
		
		#endregion

		/// <summary>
		/// Accepts a TRL only if it is a CertificateTrl on this form's own connection. The same
		/// kind of object on another connection is rejected.
		/// </summary>
		protected override bool HandleType(ITrl trl)
		{
			return trl.Connection == Connection && trl is CertificateTrl;
		}

		public CertificateEditForm()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
			this.ScriptCashing = false;
			DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Certificate);
					
			// Must be built before either dialog set-up, because the alter path reads DataBase,
			// Schema and NameCertificate from it.
			_certificateProperties = new CertificateProperties(this.Trl, ActionType);	
			
			// Every action other than Create gets the alter wiring.
			if (ActionType != EnumActionType.Create)
				InitializeAlterDialogCertificate();
			else
				InitializeNewDialogCertificate();

			gridPropertyCertificate.SelectedObject = _certificateProperties;
			// Index 0 means not from source. The handler changes CreateSource only when it
			// differs, so no grid update fires if CreateSource is already false.
			radioGroupCertificateType.SelectedIndex = 0;
		}

		private void objectNameKey_DataBaseNameChanged(object sender, EventArgs e)
		{
			UpdateCertificateProperties();
		}		

		private void objectNameKey_ObjectNameChanged(object sender, EventArgs e)
		{
			// Wired only in create mode, so DatabaseObject follows the name typed into the
			// control.
			DatabaseObject = objectNameKey.ObjectName;
		}

		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			// The name control reloads its own data after the base refresh.
			objectNameKey.RefreshData();
		}

		public override ScriptInfo GetScript()
		{
			ObjectActivity actType;
			CertificateTrl certTrl;

			var script = new ScriptInfo();

			// Runs first so that validation and the script see the values now on screen.
			UpdateCertificateProperties();
			// On any error the script goes back with its Errors filled and no notification.
			if (!CheckForErrors(script))
				return script;
			
			if (IsCreate)
			{
				// For create, a new TRL is parsed from the form's Trl with DatabaseObject replaced
				// by the entered name. For example, a name of Cert1 yields a TRL that points at
				// Cert1.
				certTrl = new CertificateTrl(new TrlParser(Trl)
                                { DatabaseObject = _certificateProperties.NameCertificate }.Trl, Connection);
				actType = ObjectActivity.Create;
			}
			else
			{
				actType = ObjectActivity.Alter;
				// For alter, the form's existing TRL is reused as it stands.
				certTrl = Trl as CertificateTrl;
			}

			var notInfo = new NotificationInfo(actType, certTrl);
			// The flag tells the properties whether this script is for a real run or only for
			// display.
			notInfo.Append(_certificateProperties.GetScript(_executeScript));
			script.NotificationInfo.Add(notInfo);		

			return script;
		}

		public override bool Execute()
		{
			_executeScript = true;
			var toRet = false;
			try
			{
				toRet = base.Execute();
			}
			finally
			{
				// Reset in finally, so an exception from base.Execute cannot leave later previews
				// in execute mode.
				_executeScript = false;
			}
			return toRet;
		}

		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(String propertiesTrlLocation, IConnection connection)
		{
			return new CertificatePropsTrl(propertiesTrlLocation, connection);
		}

		private bool CheckForErrors(ScriptInfo script)
		{
			// Clears marks from the last run. Every check below adds to the list, so all problems
			// are reported together instead of stopping at the first.
			errorProvider.Clear();
			ScriptError error;
			if (ActionType == EnumActionType.Create)
			{
				// Only this check sets an errorProvider mark. The others point the ScriptError at
				// a named grid property.
				if (String.IsNullOrEmpty(_certificateProperties.NameCertificate))
				{
                    error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Missing Name"), Global.GetString(typeof(CertificateEditForm), "You must specify certificate"), doePageGeneral,
										objectNameKey.MissingNameExceptionPlace, null);
					errorProvider.SetError(objectNameKey.MissingNameExceptionPlace, error.Description);
					script.Errors.Add(error);
				}

				// Compared only when both dates are set. Because the test is >=, equal start and
				// expiry dates also fail.
				if (_certificateProperties.StartDateCertificate != null && _certificateProperties.ExpiryDateCertificate != null)
				{
					if (_certificateProperties.StartDateCertificate >= _certificateProperties.ExpiryDateCertificate)
					{
						error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Dates are invalid"), Global.GetString(typeof(CertificateEditForm), "There is no valid period for certificate"), doePageGeneral,
										gridPropertyCertificate, "ExpiryDateCertificate");
						script.Errors.Add(error);
					}
				}

                // Source mode, radio index 1. An empty source is an error, and the title and
                // target property depend on whether the source is an assembly.
                if (_certificateProperties.CreateSource)
                {
                    if (String.IsNullOrEmpty(_certificateProperties.CertificateSource))
                    {
                        error = null;
                        if (_certificateProperties.SourceForCertificate == EnumSecuritySource.Assembly)
                            error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Invalid Assembly"), Global.GetString(typeof(CertificateEditForm), "Source assembly is not selected"), doePageGeneral,
                                            gridPropertyCertificate, "AssembliesBrowsable");
                        else
                            error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Invalid Path"), Global.GetString(typeof(CertificateEditForm), "Source certificate is empty"), doePageGeneral,
                                            gridPropertyCertificate, "CertSourceFileEditor");
                        script.Errors.Add(error);
                    }
                    // Private key checks apply only to sources other than an assembly: the key
                    // path must be given and the two passwords must match.
                    if (_certificateProperties.WithPrivateKey && _certificateProperties.SourceForCertificate != EnumSecuritySource.Assembly)
                    {
                        if (String.IsNullOrEmpty(_certificateProperties.PathToPrivateKey))
                        {
                            error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Invalid Path"), Global.GetString(typeof(CertificateEditForm), "Path to private key is empty"), doePageGeneral,
                                            gridPropertyCertificate, "PathToPrivateKeyFileEditor");
                            script.Errors.Add(error);
                        }
                        if (_certificateProperties.ConfirmEncryptionPassword != _certificateProperties.EncryptionPassword)
                        {
                            error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Invalid Password"), Global.GetString(typeof(CertificateEditForm), "Encryption password and confirm encryption password do not match"), doePageGeneral,
                                            gridPropertyCertificate, "ConfirmEncryptionPassword");
                            script.Errors.Add(error);
                        }
                    }
                }
                else
                {
                    // Generated certificate: the passwords must match and a subject is required.
                    if (_certificateProperties.ConfirmEncryptionPassword != _certificateProperties.EncryptionPassword)
                    {
                        error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Invalid Password"), Global.GetString(typeof(CertificateEditForm), "Encryption password and confirm encryption password do not match"), doePageGeneral,
                                        gridPropertyCertificate, "ConfirmEncryptionPassword");
                        script.Errors.Add(error);
                    }
                    if (String.IsNullOrEmpty(_certificateProperties.SubjectCertificate))
                    {
                        error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Missing Subject"), Global.GetString(typeof(CertificateEditForm), "You must specify subject"), doePageGeneral,
                                        gridPropertyCertificate, "SubjectCertificate");
                        script.Errors.Add(error);
                    }
                }
			
			}
			else

            if (!_certificateProperties.RemovePrivateKey && _certificateProperties.ConfirmEncryptionPassword != _certificateProperties.EncryptionPassword)
            {
                // In alter mode the password pair is compared only when RemovePrivateKey is false.
                error = new ScriptError(Global.GetString(typeof(CertificateEditForm), "Invalid Password"), Global.GetString(typeof(CertificateEditForm), "Encryption password and confirm encryption password do not match"), doePageGeneral,
                                gridPropertyCertificate, "ConfirmEncryptionPassword");
                script.Errors.Add(error);
            }
			

			// Also true when no check fails, for example an alter with RemovePrivateKey set.
			return script.Errors.Count <= 0;
		}

		private void InitializeNewDialogCertificate()
		{
			// Create mode subscribes only to ObjectNameChanged and activates the control with the
			// Trl alone.
			objectNameKey.ObjectNameChanged += new EventHandler(objectNameKey_ObjectNameChanged);
			objectNameKey.ActivateControl(this.Trl);
		}

		private void InitializeAlterDialogCertificate()
		{
			// Alter mode subscribes to DataBaseNameChanged and activates the control with the
			// database, schema and name already held in the properties.
			objectNameKey.DataBaseNameChanged += new EventHandler(objectNameKey_DataBaseNameChanged);
			objectNameKey.ActivateControl(_certificateProperties.DataBase,
			                              _certificateProperties.Schema,
			                              _certificateProperties.NameCertificate,
			                              Trl,
			                              ActionType, true);
		}

		private void UpdateCertificateProperties()
		{
			// Called on a database name change and at the start of GetScript.
			_certificateProperties.DataBase = objectNameKey.DatabaseName;
			_certificateProperties.NameCertificate = objectNameKey.ObjectName;
			_certificateProperties.Schema = objectNameKey.SchemaName;
		}

		#region Managing dynamic properties of CertificateProperties

		private void radioGroupCertificateType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Starts from the current value, so an index other than 0 or 1, such as -1, leaves it
			// unchanged.
			var createFromSource = _certificateProperties.CreateSource;

			switch (radioGroupCertificateType.SelectedIndex)
			{
				case 0:
				    createFromSource = false;
					break;
				case 1:
				   createFromSource = true;
					break;
			}
			// The grid is refreshed through OnPropertiesUpdated only on a real change, so picking
			// the same option again does nothing.
			if (_certificateProperties.CreateSource != createFromSource)
			{
				_certificateProperties.CreateSource = createFromSource;
				_certificateProperties.OnPropertiesUpdated(null, EventArgs.Empty);
			}
		}
		#endregion
	}
}
