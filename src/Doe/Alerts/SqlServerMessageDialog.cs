/*
 * Dialog for creating or editing a SQL Server message: the SqlServerMessageProperties object
 * passed in is shown in a property grid, and its text is shown in a separate memo box. The
 * constructor keeps the window hidden and stores the properties. Initialize fills the controls and
 * only then makes the window visible. GetScript copies the memo text back into the properties and
 * wraps their script in one notification. Execute can ask for confirmation before handing over to
 * the base execute, and NotifySuccess shows the success text the caller supplied.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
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
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    public sealed class SqlServerMessageDialog : SqlServerDoeForm
	{
		private SqlServerMessageProperties _messageProperties = null;
        private string _successMessage;
    	private IContainer components;
		private MemoEdit txtMsgText;
		private DoePageControl doePageGeneral;
        private BasePropertyGrid propGridMsgProperties;
		private GroupControl groupMsgText;

		public SqlServerMessageDialog(SqlServerMessageProperties msgProps, string successMessage)
		{
		    // Hidden and fully transparent until Initialize has filled the controls; Initialize
		    // undoes both at its end.
		    Visible = false;
            Opacity = 0;
			InitializeComponent();

            _successMessage = successMessage;
			_messageProperties = msgProps;

			helpTopicProvider.SetHelpFile(base.SqlPageControl, "Toad.chm");
			helpTopicProvider.SetHelpTopic(base.SqlPageControl, "Database_Browser/SQL_Script.htm");

			base.AllowBackgroundExecute = false;
		}

		protected override void Initialize()
		{
			base.Initialize();

			base.DatabaseType = string.Empty;

			Text = GetCaptionText(_messageProperties.ActionType);

			propGridMsgProperties.SelectedObject = _messageProperties;

			txtMsgText.Text = _messageProperties.MessageText;
			// When editing, the text box is enabled only for message numbers at or above
			// DoeUtils.MinUserMsgNum; for any other action type it keeps the state the designer
			// gave it.
			if(_messageProperties.ActionType == EnumActionType.Alter)
			{
				txtMsgText.Enabled = (_messageProperties.MessageNumber >= DoeUtils.MinUserMsgNum);
			}

		    Visible = true;
            Refresh();
            Opacity = 100;
		}


        protected override void NotifySuccess()
        {
            ConfirmationForm.Show(Confirmations.ObjectCompiled, ConfirmationButtons.OK, Global.ApplicationTitle, _successMessage);
        }

		public override bool Execute()
		{
			bool bResult = false;

		    // The confirmation is asked only for a CreateLike whose Language equals
		    // ConstStrings.LANGUAGE_REPLACE; choosing Cancel makes Execute return false without
		    // calling base.Execute.
		    bool showWarningMessage = _messageProperties.ActionType == EnumActionType.CreateLike &&
		                              _messageProperties.Language.Equals(ConstStrings.LANGUAGE_REPLACE);
		    bool showWarningMessageResult = true;
			if(showWarningMessage)
			{
			    string message = Global.GetString(typeof (SqlServerMessageDialog), "Warning");
			    DialogResult dialogResult = ConfirmationForm.Show(ConfirmationButtons.OKCancel, message, Strings.GetLocalizedName("The existing English message will be replaced by British English message.\\r\\nReason: English and British English are mutually exclusive languages.\\r\\nAre you sure you want to continue?"));
                showWarningMessageResult = dialogResult == DialogResult.OK;
			}
		    
		    if(showWarningMessageResult)
			    bResult = base.Execute();
			
			return bResult;
		}

		public override ScriptInfo GetScript()
		{
			// The memo is filled by assignment in Initialize rather than bound, so its current
			// text must be copied back here or the script would carry the text loaded at start.
			_messageProperties.MessageText = txtMsgText.Text;

			var doeScript = new ScriptInfo();
			// Alter maps to ObjectActivity.Alter; every other action type, CreateLike included, is
			// reported as Create.
			NotificationInfo ni = new NotificationInfo(_messageProperties.ActionType == EnumActionType.Alter
                                                        ? ObjectActivity.Alter
                                                        : ObjectActivity.Create, Connection.TypeTrl);
			ni.Append(_messageProperties.GetScript());
			doeScript.NotificationInfo.Add(ni);

			return doeScript;
		}

		public SqlServerMessageProperties MessageProperties
		{
			get	{ return _messageProperties; }
		}


		private string GetCaptionText(EnumActionType actionType)
		{
			if(actionType == EnumActionType.Alter)
				return Global.GetString(typeof(SqlServerMessageDialog), "Edit SQL Server Message");
			return Global.GetString(typeof(SqlServerMessageDialog), "Create SQL Server Message");
		}

		#region Vendor methods

		///<summary>
		///		Clean up any resources being used.
		///</summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}

			// The connection reference is cleared on every Dispose call, whether disposing is true
			// or false.
			base.Connection = null;

			base.Dispose( disposing );
		}


		#endregion

		#region Designer generated code

		///<summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlServerMessageDialog));
            this.txtMsgText = new DevExpress.XtraEditors.MemoEdit();
            this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.groupMsgText = new DevExpress.XtraEditors.GroupControl();
            this.propGridMsgProperties = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.txtMsgText.Properties)).BeginInit();
            this.doePageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupMsgText)).BeginInit();
            this.groupMsgText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // txtMsgText
            // 
            resources.ApplyResources(this.txtMsgText, "txtMsgText");
            this.helpTopicProvider.SetHelpFile(this.txtMsgText, "");
            this.helpTopicProvider.SetHelpTopic(this.txtMsgText, "");
            this.txtMsgText.Name = "txtMsgText";
            this.txtMsgText.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.Controls.Add(this.groupMsgText);
            this.doePageGeneral.Controls.Add(this.propGridMsgProperties);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "Alerts\\Define_Error_Messages.htm");
            this.doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            this.toolTip.SetSuperTip(this.doePageGeneral, null);
            // 
            // groupMsgText
            // 
            this.groupMsgText.Controls.Add(this.txtMsgText);
            resources.ApplyResources(this.groupMsgText, "groupMsgText");
            this.helpTopicProvider.SetHelpFile(this.groupMsgText, "");
            this.helpTopicProvider.SetHelpTopic(this.groupMsgText, "");
            this.groupMsgText.Name = "groupMsgText";
            this.toolTip.SetSuperTip(this.groupMsgText, null);
            this.groupMsgText.TabStop = true;
            // 
            // propGridMsgProperties
            // 
            resources.ApplyResources(this.propGridMsgProperties, "propGridMsgProperties");
            this.helpTopicProvider.SetHelpFile(this.propGridMsgProperties, "");
            this.helpTopicProvider.SetHelpTopic(this.propGridMsgProperties, "");
            this.propGridMsgProperties.Name = "propGridMsgProperties";
            this.propGridMsgProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.propGridMsgProperties, null);
            this.propGridMsgProperties.ToolbarVisible = false;
            // 
            // SqlServerMessageDialog
            // 
            this.AcceptButton = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = null;
            this.Controls.Add(this.doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SqlServerMessageDialog";
            this.Pages.AddRange(new DoePageControl[] {
            this.doePageGeneral});
            this.ShowInTaskbar = false;
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            this.toolTip.SetSuperTip(this, null);
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtMsgText.Properties)).EndInit();
            this.doePageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupMsgText)).EndInit();
            this.groupMsgText.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

    }
}
