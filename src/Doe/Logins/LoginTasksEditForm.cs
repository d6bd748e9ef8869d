/*
 * Drives a dialog that enables, disables, grants or denies connect for, or unlocks one or more SQL
 * Server logins. Static click handlers wrap the chosen action and the selected items into
 * LoginTasksParameters and pass them through DoeCustomTagArgs to the inherited Alter method.
 * Initialize later reads that tag back, picks a title and caption, and lists the login names.
 * GetScript then builds one T-SQL notification per login through GetAtomicScript, choosing the
 * statement by ActionTypeLoginTask and the server version, and NotifySuccess reports the outcome.
 * Separate Idle methods look at the same selection to decide whether each menu item is shown and
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Notification;
using Quest.Toad.ActionManagement;

namespace Quest.Toad.SqlServer.Doe.Logins
{
	/// <summary>
	/// Edit form whose single page shows a caption and the list of affected logins, while the SQL
	/// page shows the script GetScript builds.
	/// </summary>
	public class LoginTasksEditForm : SqlServerDoeForm
	{
		#region fields

		/// <summary>
		/// Set once in Initialize from the custom tag. While it is null, Trls yields an empty
		/// collection and ActionTypeLoginTask falls back to Unlock.
		/// </summary>
		private LoginTasksParameters _parameters = null;

		private IContainer components = null;
		private DoePageControl doePageGeneral;
		private Panel panel0;
		private ListBoxControl listBoxControl;
		private LabelControl labelControl;
        
		#endregion

		#region constructors and context methods

		public LoginTasksEditForm()
		{
			InitializeComponent();
		}

        #endregion

        #region overriden methods

        /// <summary>
        /// Localized caption chosen in Initialize, kept so the TextChanged handler can restore it
        /// whenever something else overwrites Text.
        /// </summary>
        private string _title = string.Empty;

        /// <summary>
        /// Gets called once the control has entered the document. 
        /// Initialization but not as expensive as Open (the very first time open)
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The tag is the one LoginTaskStart attached. A form opened without it, or with a tag
            // of another type, is cancelled and disposed before any control is filled.
            DoeCustomTagArgs customTagArgs = CustomModeTag as DoeCustomTagArgs;

            if (customTagArgs == null)
            {
                DialogResult = DialogResult.Cancel;
                Dispose();
                return;
            }

            _parameters = customTagArgs.Tag as LoginTasksParameters;
            if (_parameters == null)
            {
                DialogResult = DialogResult.Cancel;
                Dispose();
                return;
            }

            // Each action picks a singular or plural title and caption from the number of selected
            // logins; for example, two logins under Disable give "Disable Logins". An action
            // outside these five leaves _title empty and the label as the designer set it.
            if (ActionTypeLoginTask == EnumLoginTasksAction.Enable)
            {
                if (Trls.Count > 1)
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Enable Logins");
                    
                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "All of these logins will be enabled.");
                }
                else
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Enable Login");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "This login will be enabled.");
                }
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.Disable)
            {
                if (Trls.Count > 1)
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Disable Logins");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "All of these logins will be disabled.");
                }
                else
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Disable Login");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "This login will be disabled.");
                }
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.GrantToConnect)
            {
                if (Trls.Count > 1)
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Grant to Connect for Logins");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "Grant to Connect for logins:");
                }
                else
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Grant to Connect for Login");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "Grant to Connect for login:");
                }
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.DenyConnect)
            {
                if (Trls.Count > 1)
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Deny Connect for Logins");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "Deny Connect for logins:");
                }
                else
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Deny Connect for Login");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "Deny Connect for login:");
                }
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.Unlock)
            {
                if (Trls.Count > 1)
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Unlock Logins");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "All of these logins will be unlocked.");
                }
                else
                {
                    _title = Global.GetString(typeof(LoginTasksEditForm), "Unlock Login");

                    labelControl.Text = Global.GetString(typeof(LoginTasksEditForm), "This login will be unlocked.");
                }
            }

            // Items show trl.Parser.Schema, the same value that GetAtomicScript quotes as the
            // login name.
            listBoxControl.Items.Clear();
            foreach (ITrl trl in Trls)
            {
                listBoxControl.Items.Add(trl.Parser.Schema);
            }

            // The handler is attached before Text is set, so the assignment already passes through
            // it, and the title holds even if the base form rewrites Text later.
            TextChanged += LoginTasksEditForm_TextChanged;
            Text = _title;
        }

        protected override bool LoadOrNotGroupExecutionPage()
        {
            return true;
        }

        private void LoginTasksEditForm_TextChanged(object sender, EventArgs e)
        {
            // Detaching during the assignment stops it from raising this handler again, which
            // would otherwise recurse without end.
            TextChanged -= LoginTasksEditForm_TextChanged;
            Text = _title;
            TextChanged += LoginTasksEditForm_TextChanged;
        }

        protected override void NotifySuccess()
        {
            String notifySuccessMsg;

            // Enable and Disable share the generic "altered" wording. The grant and deny messages
            // do not change with the login count.
            if (ActionTypeLoginTask == EnumLoginTasksAction.DenyConnect)
            {
                notifySuccessMsg = Global.GetString(typeof(LoginTasksEditForm), "Grant connect successfully denied");
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.GrantToConnect)
            {
                notifySuccessMsg = Global.GetString(typeof(LoginTasksEditForm), "Grant connect successfully permitted");
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.Unlock)
            {
                if (Trls.Count > 1)
                {
                    notifySuccessMsg = Global.GetString(typeof(LoginTasksEditForm), "Logins successfully unlocked");
                }
                else 
                {
                    notifySuccessMsg = Global.GetString(typeof(LoginTasksEditForm), "Login successfully unlocked");
                }
            }
            else 
            {
                if (Trls.Count > 1)
                {
                    notifySuccessMsg = Global.GetString(typeof(LoginTasksEditForm), "Logins successfully altered");
                }
                else 
                {
                    notifySuccessMsg = Global.GetString(typeof(LoginTasksEditForm), "Login successfully altered");
                }
            }

            NotifySuccess(notifySuccessMsg);
        }

        protected override Type TrlType
		{
			get
			{
                return typeof(LoginTrl);
			}
		}

		protected override TrlCollection Trls
		{
			get
			{
				// Returning an empty collection instead of null lets the Count checks and foreach
				// loops run before Initialize has set _parameters.
				if (_parameters == null)
					return new TrlCollection();

				return _parameters.Trls;
			}
		}

        /// <summary>
        /// Indicates whether this docked editor can support Editing multiple TRLS simultaneously.
        /// </summary>
        protected override bool HandleMultipleTrls
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Assembles the script as a list of notification entries, all with ObjectActivity.Execute.
		/// An optional USE [master] batch comes first, then one entry for each login whose script
		/// is not empty.
		/// </summary>
		public override ScriptInfo GetScript()
		{
			// Azure connections are pointed at master through this property, because the USE
			// statement below is emitted only for other servers.
			ContextDatabaseForAzure = "master";
			ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForDOE(null);
			ScriptInfo si = new ScriptInfo();

            var isAzure = SqlServer.Common.Utils.IsAzure(Connection);
			if (!isAzure)
			{
			StringBuilder sb = new StringBuilder();
			sb.Append("USE [master];");
			sb.AppendGo(scriptOptions);
			sb.AppendLine();

			// The USE batch is attached to the first login, so this path needs at least one entry
			// in Trls. LoginTaskStart builds parameters only from a non-empty selection.
			NotificationInfo usemaster = new NotificationInfo(ObjectActivity.Execute, Trls[0]);
			usemaster.Append(sb.ToString());
			si.NotificationInfo.Add(usemaster);
			}

			foreach (ITrl itrl in Trls)
			{
				// Logins that yield no statement add no entry. Examples are SQL logins on old
				// servers under Enable or Disable, and logins that are not locked under Unlock.
				string s = GetAtomicScript(itrl, scriptOptions);
				if (!string.IsNullOrEmpty(s))
				{
					NotificationInfo item = new NotificationInfo(ObjectActivity.Execute, itrl);
					item.Append(s);
					si.NotificationInfo.Add(item);
				}
			}
			return si;
		}

		private string GetAtomicScript(ITrl trl, ScriptOptions scriptOptions)
		{
			StringBuilder sb = new StringBuilder();
            // Closing brackets are doubled inside the brackets, so the name a]b becomes [a]]b] and
            // stays a single identifier.
            string loginName = String.Format("[{0}]", trl.Parser.Schema.Replace("]", "]]"));


            if (ActionTypeLoginTask == EnumLoginTasksAction.Enable)
            {
                // Major version 8 and below lack ALTER LOGIN, so Windows logins there fall back to
                // the sp_grantlogin and sp_denylogin procedures.
                if (trl.Connection.Version.Major <= 8)
                {
                    // Don't generate a script for any SQL login. They can't be enabled or disabled, so it
                    // doesn't make sense to
                    LoginTrl loginTrl = trl as LoginTrl;
                    if ((loginTrl != null) && loginTrl.IsSqlAuthentication)
                    {
                        return string.Empty;
                    }

                    // Inside the N'...' literal, single quotes are doubled instead; for example,
                    // O'Hara becomes N'O''Hara'.
                    sb.AppendFormat("EXEC dbo.sp_grantlogin @loginame = N'{0}'", trl.Parser.Schema.Replace("'", "''"));
                }
                else
                {
                    sb.AppendFormat("ALTER LOGIN {0} ENABLE;", loginName);
                }

                sb.AppendGo(scriptOptions);
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.Disable)
            {
                if (trl.Connection.Version.Major <= 8)
                {
                    // Same as above
                    LoginTrl loginTrl = trl as LoginTrl;
                    if ((loginTrl != null) && loginTrl.IsSqlAuthentication)
                    {
                        return string.Empty;
                    }

                    sb.AppendFormat("EXEC dbo.sp_denylogin @loginame = N'{0}'", trl.Parser.Schema.Replace("'", "''"));
                }
                else
                {
                    sb.AppendFormat("ALTER LOGIN {0} DISABLE;", loginName);
                }

                sb.AppendGo(scriptOptions);
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.GrantToConnect)
            {
                sb.AppendFormat("GRANT CONNECT SQL TO {0};", loginName);
                sb.AppendGo(scriptOptions);
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.DenyConnect)
            {
                sb.AppendFormat("DENY CONNECT SQL TO {0};", loginName);
                sb.AppendGo(scriptOptions);
            }
            else if (ActionTypeLoginTask == EnumLoginTasksAction.Unlock)
            {
                LoginTrl loginTrl = trl as LoginTrl;
                // Only locked logins produce script. The login's CHECK_POLICY is turned off and
                // then back on, which clears the lockout and leaves the password policy enforced
                // afterwards.
                if ((loginTrl != null) && loginTrl.IsLocked)
                {
                    sb.AppendFormat("ALTER LOGIN {0} WITH CHECK_POLICY = OFF;", loginName);
                    sb.AppendGo(scriptOptions);

                    // Adding a newline between the two scripts is not necessary, since we're going to add
                    // another GO statement after them. But, having the extra newline makes the script a 
                    // little easier to read
                    sb.AppendLine();

                    sb.AppendFormat("ALTER LOGIN {0} WITH CHECK_POLICY = ON;", loginName);
                    sb.AppendGo(scriptOptions);
                }
            }


            // A trailing line break separates this login's batch from the next one in the combined
            // script.
            if (sb.Length > 1)
            {
				sb.AppendLine();
            }

            return sb.ToString();
		}

        /// <summary>
        /// Falls back to Unlock when no parameters are present, so the captions and script branches
        /// always have an action to test.
        /// </summary>
        public EnumLoginTasksAction ActionTypeLoginTask
        {
            get
            {
                if (_parameters == null)
                {
                    return EnumLoginTasksAction.Unlock;
                }

                return _parameters.ActionType;
            }
        }

        /// <summary>
        /// Click handlers for the five menu commands. Each one differs only in the action it passes
        /// to LoginTaskStart.
        /// </summary>
        public static void EnableLogin(Object sender, ItemClickEventArgs e)
        {
            LoginTaskStart(sender, e, EnumLoginTasksAction.Enable);
        }

        public static void DisableLogin(Object sender, ItemClickEventArgs e)
        {
            LoginTaskStart(sender, e, EnumLoginTasksAction.Disable);
        }

        public static void GrantToConnect(Object sender, ItemClickEventArgs e)
        {
            LoginTaskStart(sender, e, EnumLoginTasksAction.GrantToConnect);
        }

        public static void DenyConnect(Object sender, ItemClickEventArgs e)
        {
            LoginTaskStart(sender, e, EnumLoginTasksAction.DenyConnect);
        }

        public static void UnlockLogin(Object sender, ItemClickEventArgs e)
        {
            LoginTaskStart(sender, e, EnumLoginTasksAction.Unlock);
        }

        private static void LoginTaskStart(Object sender, ItemClickEventArgs e, EnumLoginTasksAction actionType)
        {
            // The selection comes from the invocation point of the clicked item. A null or empty
            // selection opens nothing.
            ITrl[] trls = GetDataTrls(e.Item);

            if ((trls != null) && (trls.Length > 0))
            {
                var customTagArgs = new DoeCustomTagArgs();
                // This tag is what Initialize later reads back through CustomModeTag, carrying
                // both the action and the logins to act on.
                customTagArgs.Tag = new LoginTasksParameters(actionType, trls);

                Alter(sender, e, trls, customTagArgs);
            }
        }

        private static ITrl[] GetDataTrls(BarItem item)
        {
            // Looks up the action entry registered for the bar item and returns the objects
            // selected where that item was invoked.
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(item);
            return actionEntry.UIInvocationPoint.GetDataTrls();
        }

        /// <summary>
        /// Idle handlers keep a menu item in step with the current selection. They disable the item
        /// first, so an empty selection, or any exception swallowed by the empty catch, leaves it
        /// disabled.
        /// </summary>
        public static void LoginEnableIdle(BarItem item)
        {
            try
            {
                item.Enabled = false;

                int countEnabledLoginsAndRolesForWindows = 0;
                ITrl[] trls = GetDataTrls(item);

                if ((trls == null) || (trls.Length < 1))
                {
                    return;
                }

                foreach (ITrl trl in trls)
                {
                    LoginTrl loginTrl = trl as LoginTrl;
                    if (loginTrl != null)
                    {
                        // Enable for SQL Login not supported in SQL Server 2000
                        if ((loginTrl.Connection.Version.Major < 9) && loginTrl.IsSqlAuthentication)
                        {
                            continue;
                        }

                        // Enable is offered when at least one eligible login is currently
                        // disabled. One disabled Windows login among three enabled ones is enough.
                        if (!loginTrl.Enabled)
                        {
                            countEnabledLoginsAndRolesForWindows += 1;
                        }
                    }
                }

                item.Enabled = (countEnabledLoginsAndRolesForWindows > 0);
            }
            catch
            {
            }
        }

        public static void LoginDisableIdle(BarItem item)
        {
            try
            {
                item.Enabled = false;

                int countDisabledLoginsAndRolesForWindows = 0;
                ITrl[] trls = GetDataTrls(item);

                if ((trls == null) || (trls.Length < 1))
                {
                    return;
                }

                foreach (ITrl trl in trls)
                {
                    LoginTrl loginTrl = trl as LoginTrl;
                    if (loginTrl != null )
                    {
                        // Disable for SQL Login not supported in SQL Server 2000
                        if ((loginTrl.Connection.Version.Major < 9) && loginTrl.IsSqlAuthentication)
                        {
                            continue;
                        }

                        // Mirror of LoginEnableIdle: this counts eligible logins that are
                        // currently enabled, so Disable is offered if any exist.
                        if (loginTrl.Enabled)
                        {
                            countDisabledLoginsAndRolesForWindows += 1;                            
                        }
                    }
                }

                item.Enabled = (countDisabledLoginsAndRolesForWindows > 0);
            }
            catch
            {
            }
        }

        public static void LoginGrantToConnectIdle(BarItem item)
        {
            try
            {
                item.Enabled = false;

                int countDeniedLogins = 0;
                ITrl[] trls = GetDataTrls(item);

                if ((trls == null) || (trls.Length < 1))
                {
                    return;
                }

                // The version and Azure checks look only at the first login's connection, so the
                // whole selection is judged by one server. In those cases the item is hidden, not
                // just disabled.
                if ((trls[0].Connection.Version.Major <= 8) || SqlServer.Common.Utils.IsAzure(trls[0].Connection))
                {
                    item.Enabled = false;
                    item.Visibility = BarItemVisibility.Never;
                }
                else
                {
                    foreach (ITrl trl in trls)
                    {
                        LoginTrl loginTrl = trl as LoginTrl;
                        if (loginTrl != null)
                        {
                            // A login counts as needing a grant when connect is denied to it or it
                            // has no access.
                            if (loginTrl.DenyWindowsLogin || !loginTrl.HasAccess)
                            {
                                countDeniedLogins += 1;
                            }
                        }
                    }

                    item.Visibility = BarItemVisibility.Always;
                    item.Enabled = (countDeniedLogins > 0);
                }
            }
            catch
            {
            }
        }

        public static void LoginDenyConnectIdle(BarItem item)
        {
            try
            {
                item.Enabled = false;

                int countPermittedLogins = 0;
                ITrl[] trls = GetDataTrls(item);

                if ((trls == null) || (trls.Length < 1))
                {
                    return;
                }

                if ((trls[0].Connection.Version.Major <= 8) || SqlServer.Common.Utils.IsAzure(trls[0].Connection))
                {
                    item.Enabled = false;
                    item.Visibility = BarItemVisibility.Never;
                }
                else
                {
                    foreach (ITrl trl in trls)
                    {
                        LoginTrl loginTrl = trl as LoginTrl;
                        // Deny Connect is offered while any selected login is not yet denied.
                        if ((loginTrl != null) && !loginTrl.DenyWindowsLogin)
                        {
                            countPermittedLogins += 1;
                        }
                    }

                    item.Visibility = BarItemVisibility.Always;
                    item.Enabled = (countPermittedLogins > 0);
                }
            }
            catch
            {
            }
        }

        public static void LoginUnlockIdle(BarItem item)
        {
            try
            {
                item.Enabled = false;

                int countLockedLoginsAndRolesForWindows = 0;
                ITrl[] trls = GetDataTrls(item);

                if ((trls == null) || (trls.Length < 1))
                {
                    return;
                }

                if ((trls[0].Connection.Version.Major <= 8) || SqlServer.Common.Utils.IsAzure(trls[0].Connection))
                {
                    item.Enabled = false;
                    item.Visibility = BarItemVisibility.Never;
                }
                else
                {
                    foreach (ITrl trl in trls)
                    {
                        LoginTrl loginTrl = trl as LoginTrl;
                        // Unlock is offered only if some selected login reports IsLocked. This
                        // matches GetAtomicScript, which writes nothing for logins that are not
                        // locked.
                        if ((loginTrl != null) && loginTrl.IsLocked)
                        {
                            countLockedLoginsAndRolesForWindows += 1;
                        }
                    }

                    item.Visibility = BarItemVisibility.Always;
                    item.Enabled = (countLockedLoginsAndRolesForWindows > 0);
                }
            }
            catch
            {
            }
        }


        #endregion

        #region designer

        /// <summary>
        /// Releases the designer components, then lets the base form dispose of its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: one page holds a panel with the bold, centred caption label and the
        /// list of login names. The form also shows the SQL page and a refresh button, but no job
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoginTasksEditForm));
            this.doePageGeneral = new DoePageControl();
            this.panel0 = new Panel();
            this.listBoxControl = new ListBoxControl();
            this.labelControl = new LabelControl();
            this.doePageGeneral.SuspendLayout();
            this.panel0.SuspendLayout();
            ((ISupportInitialize)(this.listBoxControl)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.BackColor = Color.FromArgb(247, 245, 241);
            this.doePageGeneral.Controls.Add(this.panel0);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
            this.doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // panel0
            // 
            this.panel0.BackColor = Color.Transparent;
            this.panel0.Controls.Add(this.listBoxControl);
            this.panel0.Controls.Add(this.labelControl);
            resources.ApplyResources(this.panel0, "panel0");
            this.helpTopicProvider.SetHelpFile(this.panel0, "");
            this.helpTopicProvider.SetHelpTopic(this.panel0, "");
            this.panel0.Name = "panel0";
            // 
            // listBoxControl
            // 
            resources.ApplyResources(this.listBoxControl, "listBoxControl");
            this.helpTopicProvider.SetHelpFile(this.listBoxControl, "");
            this.helpTopicProvider.SetHelpTopic(this.listBoxControl, "");
            this.listBoxControl.Name = "listBoxControl";
            // 
            // labelControl
            // 
            this.labelControl.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            this.labelControl.Appearance.Options.UseFont = true;
            this.labelControl.Appearance.Options.UseTextOptions = true;
            this.labelControl.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            this.labelControl.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            this.labelControl.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            resources.ApplyResources(this.labelControl, "labelControl");
            this.helpTopicProvider.SetHelpFile(this.labelControl, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl, "");
            this.labelControl.Name = "labelControl";
            // 
            // LoginTasksEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "LoginTasksEditForm";
            this.Pages.AddRange(new DoePageControl[] {
            this.doePageGeneral});
            this.ShowJobPage = false;
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.doePageGeneral.ResumeLayout(false);
            this.panel0.ResumeLayout(false);
            ((ISupportInitialize)(this.listBoxControl)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
