/*
 * Edits which SQL Mail profile is used, picked by name from a combo box on one page of a
 * SqlServerDoeForm. Initialize builds SQLMailProperties from the form's Trl, fills the combo with
 * its profile names and selects the first one. Both GetScript and the Test button first copy the
 * combo text into ProfileName, so the properties object matches what is on screen. GetScript
 * either returns a validation error or wraps the generated script in notifications for this Trl
 * and for the connection's mail profiles node. Test runs a separate test script and confirms
 * success on OK or Yes, and a successful edit invalidates the live cache of the profiles list. The
 * static IdleDelegate switches an action item between enable and disable wording based on the
 * current SQL Mail status.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Cache;
using Quest.Toad.Doe.Base;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.AgentProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.SqlServer.Doe.Action;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.SQLMail
{
	/// <summary>
	/// Editor for the SQL Mail profile.
	/// </summary>
	public class SQLMailEditForm : SqlServerDoeForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Filled in Initialize and passed to the base in NotifySuccess.
		/// </summary>
		private string _successText = String.Empty;
		private DoePageControl doePageGeneral;
		/// <summary>
		/// Created in Initialize; the script, test and validation paths all read it, so Initialize
		/// must run before any of them.
		/// </summary>
		private SQLMailProperties _mailProperties;
		
		#region View Components
		private SimpleButton btnTest;
		private ComboBoxEdit cmbProfile;
		private LabelControl lblProfileName;
		private System.Windows.Forms.ErrorProvider errorProvider;
		#endregion

		#region Contructors and Destructors
		public SQLMailEditForm()
		{
			InitializeComponent();

			helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
			helpTopicProvider.SetHelpTopic(SqlPageControl, @"Database_Browser/SQL_Script.htm");

			this.btnTest.Text = Global.GetString(typeof(SQLMailEditForm), "&Test");
			this.lblProfileName.Text = Global.GetString(typeof(SQLMailEditForm), "&Profile Name");

			// Sets the header text; with an empty operation and an empty object name, no object
			// name is shown.
			this.DatabaseType = Global.GetString(typeof(SQLMailEditForm), "SQL Mail Properties");
			this.Operation = String.Empty;
			this.IsDatabaseObjectNameEmpty = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SQLMailEditForm));
            this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.btnTest = new DevExpress.XtraEditors.SimpleButton();
            this.cmbProfile = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblProfileName = new DevExpress.XtraEditors.LabelControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbProfile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.BackColor = System.Drawing.Color.FromArgb(247, 245, 241);
            this.doePageGeneral.Controls.Add(this.btnTest);
            this.doePageGeneral.Controls.Add(this.cmbProfile);
            this.doePageGeneral.Controls.Add(this.lblProfileName);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
            this.doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // btnTest
            // 
            resources.ApplyResources(this.btnTest, "btnTest");
            this.globalImageListManager.SetGlobalImages(this.btnTest, null);
            this.helpTopicProvider.SetHelpFile(this.btnTest, "");
            this.helpTopicProvider.SetHelpTopic(this.btnTest, "");
            this.btnTest.Name = "btnTest";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // cmbProfile
            // 
            resources.ApplyResources(this.cmbProfile, "cmbProfile");
            this.helpTopicProvider.SetHelpFile(this.cmbProfile, "");
            this.helpTopicProvider.SetHelpTopic(this.cmbProfile, "");
            this.cmbProfile.Name = "cmbProfile";
            this.cmbProfile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cmbProfile.Properties.Buttons"))))});
            this.cmbProfile.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.cmbProfile_EditValueChanging);
            // 
            // lblProfileName
            // 
            this.helpTopicProvider.SetHelpFile(this.lblProfileName, "");
            this.helpTopicProvider.SetHelpTopic(this.lblProfileName, "");
            resources.ApplyResources(this.lblProfileName, "lblProfileName");
            this.lblProfileName.Name = "lblProfileName";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SQLMailEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "SQLMailEditForm";
            this.Pages.AddRange(new DoePageControl[] {
            this.doePageGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.doePageGeneral.ResumeLayout(false);
            this.doePageGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbProfile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		protected override bool HandleType(ITrl trl)
		{
			// Compares references through object, so only a Trl on the very same connection
			// instance is handled, not one on an equal connection.
			return (object)trl.Connection == (object)Connection;
		}

		#region Initialize control
		protected override void Initialize()
		{
			base.Initialize();

			// Trl must already be set; base.Initialize runs first.
			_mailProperties = new SQLMailProperties(Trl);

			//Fill combo's items
			var profiles = _mailProperties.ListProfilesName;
			foreach (string p in profiles)
				this.cmbProfile.Properties.Items.Add(p);

			// With no profiles the combo stays empty and Test stays disabled until a name is
			// typed.
			if (this.cmbProfile.Properties.Items.Count != 0)
				cmbProfile.SelectedIndex = 0;

			EnableDisableBtnTest();

			_successText = Global.GetString(typeof (SQLMailEditForm), "Mail profile was initialized");

			SetIcon(207);
		}

		/// <summary>
		/// Only forwards to the base.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// Notify the environment that the current Edit has been successfully compeleted.
		/// </summary>
		protected override void NotifySuccess()
		{
			base.NotifySuccess(_successText);
			// Runs after the base success notification; the true argument is passed under the name
			// liveOnly.
			Cache.LiveCache.InvalidateCache(Trl.Location + "/SQLMAILPROFILES", /*liveOnly*/true);
		}

		#endregion

		#region GetScript

		public override ScriptInfo GetScript()
		{
			// Copies the on-screen name into the properties so the validation and the script both
			// use it.
			UpdateSQLMailProperties();

			ScriptInfo scriptInfo = new ScriptInfo();

			// With a missing name, the returned ScriptInfo holds only the error and no
			// notifications.
			if (!CheckForErrors(scriptInfo))
				return scriptInfo;

			// Add new notification
			NotificationInfo notification = new NotificationInfo(ObjectActivity.None, Trl);
			// The generated script is carried by a notification for this editor's Trl.
			notification.Append(_mailProperties.GetScript());
			scriptInfo.NotificationInfo.Add(notification);

			//Need to invalidate notification
			scriptInfo.NotificationInfo.Add(new NotificationInfo(ObjectActivity.None, SqlMailProfilesTrl.GetSqlMailProfilesTrl(Connection)));

			return scriptInfo;
		}
		#endregion

		#region View Event handler
		private void cmbProfile_EditValueChanging(object sender, ChangingEventArgs e)
		{
			EnableDisableBtnTest();
		}

		private void btnTest_Click(object sender, EventArgs e)
		{
			UpdateSQLMailProperties();
			
			// Uses GetScriptForTest and skips CheckForErrors; the button itself is disabled while
			// the combo text is empty.
			DialogResult result = ExecuteSqlDoeForm.ExecuteScript(this.Connection, _mailProperties.GetScriptForTest());

			// Any other result, such as Cancel, shows no message.
			if (result == DialogResult.OK || result == DialogResult.Yes)
				ConfirmationForm.Show(Quest.Toad.Gui.Confirmations.ConfirmationButtons.OK, Global.ApplicationTitle,	String.Format(Global.GetString(typeof(SQLMailEditForm), "SQL Mail profiler '{0}' test is successfully passed.", _mailProperties.ProfileName)));
		}
		#endregion

		#region Private methods
		private void EnableDisableBtnTest()
		{
			btnTest.Enabled = !String.IsNullOrEmpty(cmbProfile.Text);
		}

		private bool CheckForErrors(ScriptInfo script)
		{
			errorProvider.Clear();
			// Only a null or empty name counts as missing; a name of spaces passes.
			if (String.IsNullOrEmpty(_mailProperties.ProfileName))
			{
				ScriptError error = new ScriptError(Global.GetString(typeof(SQLMailEditForm), "Missing Name"), Global.GetString(typeof(SQLMailEditForm), "You must specify a profile name"), this.doePageGeneral, this.cmbProfile, null);
				// The error marker is shown on the general page, while the ScriptError also names
				// the combo as the control to focus.
				errorProvider.SetError(this.doePageGeneral, error.Description);
				script.Errors.Add(error);
			}

			// True only when the list is empty.
			return script.Errors.Count <= 0;
		}

		private void UpdateSQLMailProperties()
		{
			_mailProperties.ProfileName = cmbProfile.Text;
		}

		#endregion

		/// <summary>
		/// Updates caption, hint and image of the SQL Mail enable/disable action.
		/// </summary>
		/// <param name="item"></param>
		public static void IdleDelegate(DevExpress.XtraBars.BarItem item)
		{
			ITrl contextTrl = DoeUtils.GetDataOrContextTrl(item);
			// For anything other than a SqlServerConnection the item is left unchanged.
			SqlServerConnection connection = contextTrl.Connection as SqlServerConnection;
				
			if (connection != null)
			{
				// The action entry and its context Trl must both resolve, or the item keeps its
				// current caption, hint and image.
				UIActionEntry actionItem = UIActionEntry.GetUIActionEntry(item);
				if (actionItem != null)
				{
					ITrl trl = UIActionEntry.GetContextTrl(actionItem);
					if (trl != null)
					{
						// A true status selects the Disable wording and image; false selects the
						// Enable wording and image.
						if (ActionProperties.GetActionStatusForSQLMail(trl))
						{
							item.Caption = Global.GetString(typeof(SQLMailEditForm), "&Disable SQL Mail...");
							item.Hint = Global.GetString(typeof(SQLMailEditForm), "Disable SQL Mail");
							item.ImageIndex = 598;
						}
						else
						{
							item.Caption = Global.GetString(typeof(SQLMailEditForm), "&Enable SQL Mail...");
							item.Hint = Global.GetString(typeof(SQLMailEditForm), "Enable SQL Mail");
							item.ImageIndex = 597;
						}
					}
				}
			}
		}
	}
}
