/*
 * Drives the dialog that creates, alters or copies a server login, and produces the script and
 * change notifications for it. Initialize checks the connection. An Azure connection gets a
 * LoginPropertiesAzure object and hides the server-role and user-mapping pages; any other
 * connection gets one LoginProperties object shared by all three page controls. GetScript
 * validates the page values into a ScriptInfo and builds notifications only when it found no
 * errors. Execute raises a flag for its duration, so that a GetScript call made meanwhile sets
 * ShowPasswordOpenly.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Logins
{
	public sealed class LoginEditForm : SqlServerDoeForm
	{
		/// <summary>
		/// True only from the start of Execute until its finally block; GetScript copies it into
		/// ShowPasswordOpenly.
		/// </summary>
		private bool _executeScript;
		/// <summary>
		/// Starts as Create and is recomputed from the base flags in Initialize.
		/// </summary>
		private EnumActionType _actionType = EnumActionType.Create;
		/// <summary>
		/// After Initialize exactly one of these two is non-null, chosen by _isAzure, which is why
		/// later code null-checks both.
		/// </summary>
		private LoginProperties _loginProperties;
		private LoginPropertiesAzure _azureLoginProperties;
		/// <summary>
		/// Set once in Initialize from the connection; selects the Azure or regular path in every
		/// method below.
		/// </summary>
		private bool _isAzure;

		/// <summary>
		/// The form starts hidden and fully transparent; Initialize reveals it only after the pages
		/// for the connection type are set up.
		/// </summary>
		public LoginEditForm()
		{
			Visible = false;
			Opacity = 0;
			AutoCommit = true;
			ScriptCashing = false;
			InitializeComponent();
			helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
			helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
			DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Login);
			ContextDatabaseForAzure = "master";
			Load += LoginEditForm_Load;
		}

		/// <summary>
		/// Puts keyboard focus in the general page once the form loads.
		/// </summary>
		private void LoginEditForm_Load(object sender, EventArgs e)
		{
			generalControl.SetFocus();
		}

		/// <summary>
		/// Tells the base form which Trl type this editor works with.
		/// </summary>
		protected override Type TrlType
		{
			get { return typeof (LoginTrl); }
		}

		/// <summary>
		/// When several of IsAlter, IsCreate and IsCreateLike are true, the last matching check
		/// wins: CreateLike beats Create, which beats Alter.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			_isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection);
			dpUserMapping.ShowPage = !_isAzure;
			_actionType = EnumActionType.Create;
			if (IsAlter)
				_actionType = EnumActionType.Alter;
			if (IsCreate)
				_actionType = EnumActionType.Create;
			if (IsCreateLike)
				_actionType = EnumActionType.CreateLike;
			// Starts as the parser schema; the name-change handler later replaces it with the
			// typed login name.
			DatabaseObject = Trl.Parser.Schema;

			// The Azure path shows only the general page, because server roles are hidden here and
			// user mapping at the top of this method.
			if (_isAzure)
			{
				dpServerRoles.ShowPage = false;
				_azureLoginProperties = new LoginPropertiesAzure(Trl, _actionType);
				generalControl.ActivateControl(_azureLoginProperties);
			}
			else
			{
				_loginProperties = new LoginProperties(Trl, _actionType);
				generalControl.ActivateControl(_loginProperties);
				loginUserMappingControl.ActivateControl(_loginProperties);
				serverRolesControl.Activate(_loginProperties, false);
			}
			// Subscribed only after the properties object exists, so the handler has a target to
			// forward the name to.
			generalControl.NameChanged += LoginNameControl_TextChanged;
			Visible = true;
			Refresh();
			Opacity = 100;
		}

		/// <summary>
		/// Always requests the group execution page.
		/// </summary>
		protected override bool LoadOrNotGroupExecutionPage()
		{
			return true;
		}

		/// <summary>
		/// Keeps DatabaseObject and whichever properties object is active in step with the name
		/// field.
		/// </summary>
		private void LoginNameControl_TextChanged(object sender, EventArgs e)
		{
			DatabaseObject = generalControl.LoginName;
			if (_loginProperties != null)
				_loginProperties.LoginName = generalControl.LoginName;
			if (_azureLoginProperties != null)
				_azureLoginProperties.LoginName = generalControl.LoginName;
		}

		/// <summary>
		/// Runs every check and collects all failures into scriptInfo.Errors instead of stopping at
		/// the first; notifications are built only when the error list is empty.
		/// </summary>
		public override ScriptInfo GetScript()
		{
			ScriptInfo scriptInfo = new ScriptInfo();

			string loginName;
			string loginNameOriginal;
			if (_isAzure)
			{
				loginName = _azureLoginProperties.LoginName;
				loginNameOriginal = _azureLoginProperties.LoginNameOriginal;
			}
			else
			{
				// With no original properties the original name equals the current one; that
				// matters only to the CreateLike check below.
				loginName = _loginProperties.LoginName;
				loginNameOriginal = loginName;
				if (_loginProperties.OriginalLoginProperties != null)
					loginNameOriginal = _loginProperties.OriginalLoginProperties.LoginName;
			}

			// Clears markers from an earlier validation so that only current problems stay
			// flagged.
			errorProvider.Clear();
			string errorTitle;
			string errorDescription;
			ScriptError error;

			if (string.IsNullOrEmpty(loginName))
			{
				errorTitle = Global.GetString(typeof (LoginEditForm), "Missing Name");
				errorDescription = Global.GetString(typeof (LoginEditForm), "You must specify a login name");
				error = new ScriptError(errorTitle, errorDescription, dpGeneral, generalControl.MissingNameExceptionPlace, null);
				errorProvider.SetError(generalControl.MissingNameExceptionPlace, error.Description);
				scriptInfo.Errors.Add(error);
			}

			if (_isAzure)
			{
				// If either field is empty the error points at Password when it is empty, else at
				// PasswordConfirm; a mismatch is tested only when both are filled.
				if ((string.IsNullOrEmpty(_azureLoginProperties.Password) || (string.IsNullOrEmpty(_azureLoginProperties.PasswordConfirm))))
				{
					errorTitle = Global.GetString(typeof (LoginEditForm), "Missing Password");
					errorDescription = Global.GetString(typeof (LoginEditForm), "You must specify non-blank password");
					if (string.IsNullOrEmpty(_azureLoginProperties.Password))
						error = new ScriptError(errorTitle, errorDescription, dpGeneral, generalControl.Lpg, "Password");
					else
						error = new ScriptError(errorTitle, errorDescription, dpGeneral, generalControl.Lpg, "PasswordConfirm");
					scriptInfo.Errors.Add(error);
				}
				else if (_azureLoginProperties.Password != _azureLoginProperties.PasswordConfirm)
				{
					errorTitle = Global.GetString(typeof (LoginEditForm), "Incorrect Password");
					errorDescription = Global.GetString(typeof (LoginEditForm), "The password and confirm password fields do not match");
					error = new ScriptError(errorTitle, errorDescription, dpGeneral, generalControl.Lpg, "PasswordConfirm");
					scriptInfo.Errors.Add(error);
				}
			}

			// Copying a login without changing its name would target the existing login, e.g.
			// source "app" copied as "app".
			if ((_actionType == EnumActionType.CreateLike) && (loginName == loginNameOriginal))
			{
				errorTitle = Global.GetString(typeof (LoginEditForm), "Invalid Name");
				errorDescription = Global.GetString(typeof (LoginEditForm), "This login already exists. Please specify a different login name.");
				error = new ScriptError(errorTitle, errorDescription, dpGeneral, generalControl, generalControl.MissingNameExceptionPlace);
				errorProvider.SetError(generalControl.MissingNameExceptionPlace, error.Description);
				scriptInfo.Errors.Add(error);
			}

			if (!_isAzure)
			{
				// The password match matters only for SQL Server authentication; other types
				// ignore the password fields.
				if (_loginProperties.AuthenticationType == EnumAuthenticationType.SqlServerAuthType &&
				    _loginProperties.Password != _loginProperties.PasswordConfirm)
				{
					errorTitle = Global.GetString(typeof (LoginEditForm), "Incorrect Password");
					errorDescription = Global.GetString(typeof (LoginEditForm), "The password and confirm password fields do not match");
					error = new ScriptError(errorTitle, errorDescription, dpGeneral, generalControl.Lpg, "PasswordConfirm");
					scriptInfo.Errors.Add(error);
				}

				// The key, certificate and unlock checks run only when the server's major version
				// is 9 or higher.
				if (Trl.Connection.Version.Major >= 9)
				{
					if (_loginProperties.AuthenticationType == EnumAuthenticationType.MappedAsymmetricKey)
						if (_loginProperties.AsymmetricKeysBrowsable == null)
						{
							error = new ScriptError(Global.GetString(typeof (LoginEditForm), "Missing Asymmetric Key"),
							                        Global.GetString(typeof (LoginEditForm), "You must specify asymmetric key"), dpGeneral,
							                        generalControl.Lpg, "AsymmetricKeysBrowsable");
							scriptInfo.Errors.Add(error);
						}
					if (_loginProperties.AuthenticationType == EnumAuthenticationType.MappedCertificate)
						if (string.IsNullOrEmpty(_loginProperties.Certificate))
						{
							error = new ScriptError(Global.GetString(typeof (LoginEditForm), "Missing Certificate"),
							                        Global.GetString(typeof (LoginEditForm), "You must specify certificate"), dpGeneral,
							                        generalControl.Lpg, "CertificateBrowsable");
							scriptInfo.Errors.Add(error);
						}
					// Unlocking a locked login in Alter mode needs the password field to have been
					// touched.
					if ((_loginProperties.ActionType == EnumActionType.Alter) && (_loginProperties.OriginalLoginProperties != null)
					    && (!_loginProperties.Locked) && (_loginProperties.OriginalLoginProperties.Locked))
					{
						if (!_loginProperties.PwdTouched)
						{
							error = new ScriptError(Global.GetString(typeof (LoginEditForm), "Missing Password"),
							                        Global.GetString(typeof (LoginEditForm), "You should specify the password to unlock the login"), dpGeneral,
							                        generalControl.Lpg, "Password");
							scriptInfo.Errors.Add(error);
						}
					}
				}

				// Holds the first database whose mapping uses the name dbo; empty means none was
				// found.
				string incorrectUserNameUserMapping = string.Empty;
				foreach (UserMapClass userMap in _loginProperties.DatabasesList)
				{
					// In Alter mode a row is flagged when it is named dbo and is either missing
					// from the original mapping or newly checked. This branch always continues or
					// breaks, so the check below runs only for other action types.
					if (ActionType == EnumActionType.Alter)
					{
						var origRow = _loginProperties.OriginalLoginProperties.GetUserMapByDatabaseName(userMap.DatabaseName);
						if ((origRow != null && (origRow.Checked || !userMap.Checked))
						    || (userMap.Name != ConstStrings.SqlPrincipal_dbo))
						{
							continue;
						}
						incorrectUserNameUserMapping = userMap.DatabaseName;
						break;
					}
					if (userMap.Checked && userMap.Name == ConstStrings.SqlPrincipal_dbo)
					{
						incorrectUserNameUserMapping = userMap.DatabaseName;
						break;
					}
				}
				// The error targets the mapping grid and scrolls it to the offending database.
				if (!string.IsNullOrEmpty(incorrectUserNameUserMapping))
				{
					error = new ScriptError(Global.GetString(typeof (LoginEditForm), "Incorrect User Name"),
					                        Global.GetString(typeof (LoginEditForm), "You cannot add user with name 'dbo'"), dpUserMapping,
					                        loginUserMappingControl, loginUserMappingControl.UserMappingGrigPosition);
					loginUserMappingControl.ScrollUserMappingGrid(incorrectUserNameUserMapping);
					errorProvider.SetError(loginUserMappingControl.UserMappingGrigPosition, error.Description);
					scriptInfo.Errors.Add(error);
				}
			}

			// ShowPasswordOpenly is true only when this runs during Execute, and false otherwise.
			if (scriptInfo.Errors.Count == 0)
			{
				if (_loginProperties != null)
					_loginProperties.ScriptOptions.ShowPasswordOpenly = _executeScript;
				if (_azureLoginProperties != null)
					_azureLoginProperties.ScriptOptions.ShowPasswordOpenly = _executeScript;
				// The login notification uses the current name; Create and CreateLike both report
				// Create, and only Alter reports Alter.
				LoginTrl loginTrl = LoginTrl.GetTrl(Connection, loginName);
				ObjectActivity notificationAction = ObjectActivity.Create;
				if (_actionType == EnumActionType.Alter)
					notificationAction = ObjectActivity.Alter;
				NotificationInfo notificationInfo = new NotificationInfo(notificationAction, loginTrl);
				if (_loginProperties != null)
					notificationInfo.Append(_loginProperties.GetScript());
				if (_azureLoginProperties != null)
					notificationInfo.Append(_azureLoginProperties.GetScript());
				scriptInfo.NotificationInfo.Add(notificationInfo);
				if (!_isAzure)
				{
					//UserMapping
					if (_loginProperties.UserHash != null && _loginProperties.UserHash.Count > 0)
					{
						// Each mapped user is reported as created, whatever the form's action
						// type.
						foreach (UserMapClass user in _loginProperties.UserHash.Values)
						{
							var userTrl = UserTrl.GetUserTrl(_loginProperties.Trl.Connection, user.DatabaseName, user.name);
							scriptInfo.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Create, userTrl));
						}
					}
					//ServerRoles
					if (_loginProperties.RoleHash != null && _loginProperties.RoleHash.Count > 0)
					{
						// Server roles are reported with the same action as the login.
						foreach (UserMapClass role in _loginProperties.RoleHash.Values)
						{
							var roleTrl = RoleTrl.GetRoleTrl(_loginProperties.Trl.Connection, role.DatabaseName, role.name);
							scriptInfo.NotificationInfo.Add(new NotificationInfo(notificationAction, roleTrl));
						}
					}
				}

				// The user-mapping node is notified on both the Azure and the regular path.
				var usersMapping = new LoginUsersMappingTrl(Trl.Location + "/USERMAPPING", Trl.Connection);
				scriptInfo.NotificationInfo.Add(new NotificationInfo(notificationAction, usersMapping));
			}
			return scriptInfo;
		}

		/// <summary>
		/// A blank SQL Server password on create or copy needs confirmation. Cancel returns to the
		/// general page and returns false without calling base.Execute.
		/// </summary>
		public override bool Execute()
		{
			_executeScript = true;
			bool retval = false;
			try
			{
				DialogResult confirmPasswordResult = DialogResult.OK;
				if (!_isAzure && (_loginProperties.ActionType == EnumActionType.Create || _loginProperties.ActionType == EnumActionType.CreateLike)
				    && _loginProperties.AuthenticationType == EnumAuthenticationType.SqlServerAuthType && string.IsNullOrEmpty(_loginProperties.Password))
				{
					confirmPasswordResult = ConfirmationForm.Show(ConfirmationButtons.OkCancel, Global.GetString(typeof (LoginEditForm), "Warning"),
					                                              Global.GetString(typeof (LoginEditForm), "Creating a login with a blank password is a security risk. Are you sure you want to continue?"));
					switch (confirmPasswordResult)
					{
						case DialogResult.OK:
						case DialogResult.Yes:
							break;
						default:
							ActivePage = dpGeneral;
							break;
					}
				}
				if (confirmPasswordResult == DialogResult.OK || confirmPasswordResult == DialogResult.Yes)
					retval = base.Execute();
				else
					retval = false;
			}
			finally
			{
				// Resets the flag even when base.Execute throws, so later GetScript calls do not
				// show passwords openly.
				_executeScript = false;
			}
			return retval;
		}

		/// <summary>
		/// The existence check reads login properties at the given location.
		/// </summary>
		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
		{
			return new LoginPropertiesTrl(propertiesTrlLocation, connection);
		}

		/// <summary>
		/// After the base refresh, clears the cached database, language and user-mapping lists; the
		/// regular path then reloads its mapping data.
		/// </summary>
		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();

			var trl = new DatabaseListTrl(Connection.SchemaTrl.Location, Connection);
			trl.InvalidateCache();
			var lpTrl = LanguagesListTrl.GetTrl(Trl.Connection);
			lpTrl.InvalidateCache();
			var umtrl = new LoginUsersMappingTrl(Trl.Location + "/USERMAPPING", Trl.Connection);
			umtrl.InvalidateCache();
			if (_loginProperties != null)
			{
				_loginProperties.RefreshUserMapping();
				loginUserMappingControl.RefreshData();
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-created container and page controls, built in InitializeComponent.
		/// </summary>
		private IContainer components;
		private DoePageControl dpGeneral;
		private DoePageControl dpServerRoles;
		private DoePageControl dpUserMapping;
		private ErrorProvider errorProvider;
		private LoginGeneralControl generalControl;
		private ServerRolesControl serverRolesControl;
		private LoginUserMappingControl loginUserMappingControl;

		/// <summary>
		/// Disposes the designer container before the base form.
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

		/// <summary>
		/// Adds the pages in the order general, server roles, user mapping. Each SetChildIndex call
		/// moves a page to index 0, so the pages end up in reverse order in Controls.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (LoginEditForm));
			this.dpUserMapping = new Quest.Toad.Doe.Base.DoePageControl();
			this.loginUserMappingControl = new Quest.Toad.SqlServer.Doe.Logins.LoginUserMappingControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.dpGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.serverRolesControl = new Quest.Toad.SqlServer.Doe.Logins.ServerRolesControl();
			this.dpServerRoles = new Quest.Toad.Doe.Base.DoePageControl();
			this.generalControl = new Quest.Toad.SqlServer.Doe.Logins.LoginGeneralControl();
			this.dpUserMapping.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) (this.errorProvider)).BeginInit();
			this.dpGeneral.SuspendLayout();
			this.dpServerRoles.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// dpUserMapping
			// 
			this.dpUserMapping.Controls.Add(this.loginUserMappingControl);
			this.dpUserMapping.Description = null;
			this.helpTopicProvider.SetHelpFile(this.dpUserMapping, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.dpUserMapping, "Logins\\Define_User_Mapping.htm");
			this.dpUserMapping.ImageIndex = 44;
			resources.ApplyResources(this.dpUserMapping, "dpUserMapping");
			this.dpUserMapping.Name = "dpUserMapping";
			this.dpUserMapping.ShowLabel = false;
			this.dpUserMapping.ShowPage = true;
			this.toolTip.SetSuperTip(this.dpUserMapping, null);
			// 
			// loginUserMappingControl
			// 
			resources.ApplyResources(this.loginUserMappingControl, "loginUserMappingControl");
			this.helpTopicProvider.SetHelpFile(this.loginUserMappingControl, "");
			this.helpTopicProvider.SetHelpTopic(this.loginUserMappingControl, "");
			this.loginUserMappingControl.Name = "loginUserMappingControl";
			this.toolTip.SetSuperTip(this.loginUserMappingControl, null);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// dpGeneral
			// 
			this.dpGeneral.Controls.Add(this.generalControl);
			this.dpGeneral.Description = null;
			resources.ApplyResources(this.dpGeneral, "dpGeneral");
			this.helpTopicProvider.SetHelpFile(this.dpGeneral, "");
			this.helpTopicProvider.SetHelpTopic(this.dpGeneral, "");
			this.dpGeneral.ImageIndex = 44;
			this.dpGeneral.Name = "dpGeneral";
			this.dpGeneral.ShowLabel = false;
			this.dpGeneral.ShowPage = true;
			this.toolTip.SetSuperTip(this.dpGeneral, null);
			// 
			// serverRolesControl
			// 
			resources.ApplyResources(this.serverRolesControl, "serverRolesControl");
			this.helpTopicProvider.SetHelpFile(this.serverRolesControl, "");
			this.helpTopicProvider.SetHelpTopic(this.serverRolesControl, "");
			this.serverRolesControl.Name = "serverRolesControl";
			this.toolTip.SetSuperTip(this.serverRolesControl, null);
			// 
			// dpServerRoles
			// 
			this.dpServerRoles.Controls.Add(this.serverRolesControl);
			this.dpServerRoles.Description = null;
			resources.ApplyResources(this.dpServerRoles, "dpServerRoles");
			this.helpTopicProvider.SetHelpFile(this.dpServerRoles, "");
			this.helpTopicProvider.SetHelpTopic(this.dpServerRoles, "");
			this.dpServerRoles.ImageIndex = 44;
			this.dpServerRoles.Name = "dpServerRoles";
			this.dpServerRoles.ShowLabel = false;
			this.dpServerRoles.ShowPage = true;
			this.toolTip.SetSuperTip(this.dpServerRoles, null);
			// 
			// generalControl
			// 
			resources.ApplyResources(this.generalControl, "generalControl");
			this.helpTopicProvider.SetHelpFile(this.generalControl, "");
			this.helpTopicProvider.SetHelpTopic(this.generalControl, "");
			this.generalControl.Name = "generalControl";
			this.toolTip.SetSuperTip(this.generalControl, null);
			// 
			// LoginEditForm
			// 
			this.AcceptButton = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dpUserMapping);
			this.Controls.Add(this.dpServerRoles);
			this.Controls.Add(this.dpGeneral);
			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Logins\\Define_Login_Properties.htm");
			this.Name = "LoginEditForm";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.dpGeneral,
            this.dpServerRoles,
            this.dpUserMapping});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.toolTip.SetSuperTip(this, null);
			this.Controls.SetChildIndex(this.dpGeneral, 0);
			this.Controls.SetChildIndex(this.dpServerRoles, 0);
			this.Controls.SetChildIndex(this.dpUserMapping, 0);
			this.dpUserMapping.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize) (this.errorProvider)).EndInit();
			this.dpServerRoles.ResumeLayout(false);
			this.dpGeneral.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
