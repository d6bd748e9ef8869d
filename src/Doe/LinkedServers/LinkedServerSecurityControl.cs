/*
 * Edits the security settings of a linked server: a grid bound directly to a caller-supplied list
 * of login mappings, and a radio group that decides how logins absent from that list connect.
 * ActivateControl binds the list and loads the radio group through the UnmappedLoginProperties
 * setter; until it runs, Add and Remove stay disabled. The getter rebuilds a mapping from the
 * radios and text boxes on every read. Each change to the radios or to the remote login and
 * password boxes passes through OnUnmappedChanged, which refreshes enabled states and raises
 * TextAnyDataChanged unless the setter is loading values. UpdateState is the one place that
 * derives every enabled state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.LinkedServers
{
    /// <summary>
    /// Security page of the linked server editor: the mappings of local logins to remote logins,
    /// and how connections are made for logins not in that list.
    /// </summary>
    public sealed class LinkedServerSecurityControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        /// <summary>
        /// Raised when the choice for logins not in the list changes.
        /// </summary>
        public EventHandler TextAnyDataChanged;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl _labelMappings;
        private DevExpress.XtraGrid.GridControl _grid;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
        private DevExpress.XtraGrid.Columns.GridColumn _colLocalLogin;
        private DevExpress.XtraGrid.Columns.GridColumn _colImpersonate;
        private DevExpress.XtraGrid.Columns.GridColumn _colRemoteLogin;
        private DevExpress.XtraGrid.Columns.GridColumn _colRemotePassword;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _checkEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit _passwordEdit;
        private DevExpress.XtraEditors.PanelControl _panelButtons;
        private DevExpress.XtraEditors.SimpleButton _btnAdd;
        private DevExpress.XtraEditors.SimpleButton _btnRemove;
        private DevExpress.XtraEditors.GroupControl _groupUnmapped;
        private RadioButton _rbNotMade;
        private RadioButton _rbWithoutContext;
        private RadioButton _rbCurrentContext;
        private RadioButton _rbThisContext;
        private DevExpress.XtraEditors.LabelControl _labelRemoteLogin;
        private DevExpress.XtraEditors.TextEdit _textEditRemoteLogin;
        private DevExpress.XtraEditors.LabelControl _labelRemotePassword;
        private DevExpress.XtraEditors.TextEdit _textEditRemotePassword;

        private EnumActionType _actionType = EnumActionType.Create;
        /// <summary>
        /// The caller's list, used as the grid's data source, so grid edits and Add or Remove
        /// change it in place. It is null until ActivateControl runs, which keeps both buttons
        /// disabled.
        /// </summary>
        private IList<LoginMappedProperties> _logins;
        /// <summary>
        /// Set while the page shows given values, so the change events are not taken as edits.
        /// </summary>
        private bool _bUpdating;

        public LinkedServerSecurityControl()
        {
            // Must run first, because the lines below set texts on controls that it creates.
            InitializeComponent();

            _labelMappings.Text = Global.GetString(typeof(LinkedServerSecurityControl), "Local server login to remote server login mappings:");
            _colLocalLogin.Caption = Global.GetString(typeof(LinkedServerSecurityControl), "Local Login");
            _colImpersonate.Caption = Global.GetString(typeof(LinkedServerSecurityControl), "Impersonate");
            _colRemoteLogin.Caption = Global.GetString(typeof(LinkedServerSecurityControl), "Remote User");
            _colRemotePassword.Caption = Global.GetString(typeof(LinkedServerSecurityControl), "Remote Password");
            _btnAdd.Text = Global.GetString(typeof(LinkedServerSecurityControl), "&Add");
            _btnRemove.Text = Global.GetString(typeof(LinkedServerSecurityControl), "&Remove");
            _groupUnmapped.Text = Global.GetString(typeof(LinkedServerSecurityControl), "For a login not defined in the list above, connections will:");
            _rbNotMade.Text = Global.GetString(typeof(LinkedServerSecurityControl), "Not be made");
            _rbWithoutContext.Text = Global.GetString(typeof(LinkedServerSecurityControl), "Be made without using a security context");
            _rbCurrentContext.Text = Global.GetString(typeof(LinkedServerSecurityControl), "Be made using the login's current security context");
            _rbThisContext.Text = Global.GetString(typeof(LinkedServerSecurityControl), "Be made using this security context:");
            _labelRemoteLogin.Text = Global.GetString(typeof(LinkedServerSecurityControl), "Remote login:");
            _labelRemotePassword.Text = Global.GetString(typeof(LinkedServerSecurityControl), "With password:");
            // With _logins still null, Add and Remove start disabled. The designer checks
            // _rbWithoutContext, so the remote login boxes start disabled too.
            UpdateState();
        }

        #region Public members

        /// <summary>
        /// Shows the mapped logins, which the grid then edits in place, and the choice for other
        /// logins.
        /// </summary>
        public void ActivateControl(EnumActionType actionType, IList<LoginMappedProperties> logins, LoginMappedProperties unmappedLoginProperties)
        {
            _actionType = actionType;
            _logins = logins;
            // The grid gets the same list instance, not a copy. Later edits are therefore visible
            // to the caller without any copy-back step.
            _grid.DataSource = _logins;
            UnmappedLoginProperties = unmappedLoginProperties;
            UpdateState();
        }

        /// <summary>
        /// The mapping used for logins not in the list: a null Name means connections are not
        /// made; otherwise the name is empty and the mapping says how the connection is made.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LoginMappedProperties UnmappedLoginProperties
        {
            get
            {
                // Starts from the default mapping, which the "without context" choice returns
                // unchanged. For example, "this context" with login remote1 and password p yields
                // that default with RemoteLoginName remote1 and RemoteLoginPassword p.
                LoginMappedProperties loginMappedProperties = LoginMappedProperties.DefaultSpecial;
                if (_rbNotMade.Checked)
                {
                    // A null Name is the only marker for "not made". The setter tests for it
                    // first.
                    loginMappedProperties.Name = null;
                }
                else if (_rbCurrentContext.Checked)
                {
                    loginMappedProperties.IsImpersonate = true;
                }
                else if (_rbThisContext.Checked)
                {
                    // The text boxes are read only for this choice. Text left in them under
                    // another choice is not returned.
                    loginMappedProperties.RemoteLoginName = _textEditRemoteLogin.Text;
                    loginMappedProperties.RemoteLoginPassword = _textEditRemotePassword.Text;
                }
                return loginMappedProperties;
            }
            set
            {
                // Checking a radio or setting text raises OnUnmappedChanged. The flag stops those
                // loads from being reported as user edits, and the finally clears it even if a
                // setter throws.
                _bUpdating = true;
                try
                {
                    // The order of the tests decides the radio. A null value shows "not made". A
                    // mapping with both IsImpersonate and a remote login name shows "current
                    // context", because impersonation is tested before the name.
                    if (value == null || value.Name == null)
                        _rbNotMade.Checked = true;
                    else if (value.IsImpersonate)
                        _rbCurrentContext.Checked = true;
                    else if (!string.IsNullOrEmpty(value.RemoteLoginName))
                        _rbThisContext.Checked = true;
                    else
                        _rbWithoutContext.Checked = true;
                    // The texts are loaded whatever radio is chosen, so switching to "this
                    // context" later shows them. Null becomes an empty string.
                    _textEditRemoteLogin.Text = (value != null) ? (value.RemoteLoginName ?? string.Empty) : string.Empty;
                    _textEditRemotePassword.Text = (value != null) ? (value.RemoteLoginPassword ?? string.Empty) : string.Empty;
                }
                finally
                {
                    _bUpdating = false;
                }
                // Runs after the flag is cleared, so the remote login boxes follow the radio that
                // was just loaded.
                UpdateState();
            }
        }

        #endregion

        private void UpdateState()
        {
            _textEditRemoteLogin.Enabled = _rbThisContext.Checked;
            _textEditRemotePassword.Enabled = _rbThisContext.Checked;
            _btnAdd.Enabled = _logins != null;
            // Remove needs a focused row that holds a mapping. An empty list has none, so the
            // button is disabled.
            _btnRemove.Enabled = _logins != null && _gridView.GetRow(_gridView.FocusedRowHandle) is LoginMappedProperties;
        }

        private void OnUnmappedChanged(object sender, EventArgs e)
        {
            UpdateState();
            // Switching radios raises CheckedChanged twice, once for the radio being unchecked and
            // once for the one being checked. Listeners can therefore receive two events for a
            // single choice.
            if (!_bUpdating && TextAnyDataChanged != null)
                TextAnyDataChanged(this, e);
        }

        private void _btnAdd_Click(object sender, EventArgs e)
        {
            // Commits any cell still being edited before the list changes, so the typed value is
            // written to its own row.
            _gridView.CloseEditor();
            _logins.Add(LoginMappedProperties.DefaultSpecial);
            // The grid is told to re-read the list, so it shows the row just added.
            _grid.RefreshDataSource();
            // The list index of the new row is turned into a row handle, because the grid's row
            // order can differ from the list order.
            _gridView.FocusedRowHandle = _gridView.GetRowHandle(_logins.Count - 1);
            UpdateState();
        }

        private void _btnRemove_Click(object sender, EventArgs e)
        {
            LoginMappedProperties loginMappedProperties = _gridView.GetRow(_gridView.FocusedRowHandle) as LoginMappedProperties;
            // Nothing is focused, or the focused row is not a mapping, so there is nothing to
            // remove.
            if (loginMappedProperties == null)
                return;
            _gridView.CloseEditor();
            _logins.Remove(loginMappedProperties);
            _grid.RefreshDataSource();
            UpdateState();
        }

        private void _gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Keeps the Remove button in step with whether a mapping row is focused.
            UpdateState();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Controls dock from the last added to the first. The group docks at the bottom, then the
        /// label at the top and the button panel at the right, and the grid fills the space left
        /// over.
        /// </summary>
        private void InitializeComponent()
        {
            this._labelMappings = new DevExpress.XtraEditors.LabelControl();
            this._grid = new DevExpress.XtraGrid.GridControl();
            this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colLocalLogin = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colImpersonate = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colRemoteLogin = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colRemotePassword = new DevExpress.XtraGrid.Columns.GridColumn();
            this._checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this._passwordEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this._panelButtons = new DevExpress.XtraEditors.PanelControl();
            this._btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this._btnRemove = new DevExpress.XtraEditors.SimpleButton();
            this._groupUnmapped = new DevExpress.XtraEditors.GroupControl();
            this._rbNotMade = new System.Windows.Forms.RadioButton();
            this._rbWithoutContext = new System.Windows.Forms.RadioButton();
            this._rbCurrentContext = new System.Windows.Forms.RadioButton();
            this._rbThisContext = new System.Windows.Forms.RadioButton();
            this._labelRemoteLogin = new DevExpress.XtraEditors.LabelControl();
            this._textEditRemoteLogin = new DevExpress.XtraEditors.TextEdit();
            this._labelRemotePassword = new DevExpress.XtraEditors.LabelControl();
            this._textEditRemotePassword = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._passwordEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // _labelMappings
            // 
            this._labelMappings.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelMappings.Name = "_labelMappings";
            this._labelMappings.Size = new System.Drawing.Size(498, 18);
            // 
            // _grid
            // 
            this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grid.MainView = this._gridView;
            this._grid.Name = "_grid";
            this._grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this._checkEdit,
            this._passwordEdit});
            this._grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridView});
            // 
            // _gridView
            // 
            this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colLocalLogin,
            this._colImpersonate,
            this._colRemoteLogin,
            this._colRemotePassword});
            this._gridView.GridControl = this._grid;
            this._gridView.Name = "_gridView";
            this._gridView.OptionsCustomization.AllowFilter = false;
            this._gridView.OptionsView.ShowGroupPanel = false;
            this._gridView.OptionsView.ShowIndicator = false;
            this._gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this._gridView_FocusedRowChanged);
            // 
            // _colLocalLogin
            // 
            this._colLocalLogin.FieldName = "Name";
            this._colLocalLogin.Name = "_colLocalLogin";
            this._colLocalLogin.VisibleIndex = 0;
            // 
            // _colImpersonate
            // 
            this._colImpersonate.ColumnEdit = this._checkEdit;
            this._colImpersonate.FieldName = "IsImpersonate";
            this._colImpersonate.Name = "_colImpersonate";
            this._colImpersonate.VisibleIndex = 1;
            this._colImpersonate.Width = 70;
            // 
            // _colRemoteLogin
            // 
            this._colRemoteLogin.FieldName = "RemoteLoginName";
            this._colRemoteLogin.Name = "_colRemoteLogin";
            this._colRemoteLogin.VisibleIndex = 2;
            // 
            // _colRemotePassword
            // 
            this._colRemotePassword.ColumnEdit = this._passwordEdit;
            this._colRemotePassword.FieldName = "RemoteLoginPassword";
            this._colRemotePassword.Name = "_colRemotePassword";
            this._colRemotePassword.VisibleIndex = 3;
            // 
            // _checkEdit
            // 
            this._checkEdit.Name = "_checkEdit";
            // 
            // _passwordEdit
            // 
            this._passwordEdit.Name = "_passwordEdit";
            this._passwordEdit.PasswordChar = '*';
            // 
            // _panelButtons
            // 
            this._panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelButtons.Controls.Add(this._btnRemove);
            this._panelButtons.Controls.Add(this._btnAdd);
            this._panelButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this._panelButtons.Name = "_panelButtons";
            this._panelButtons.Size = new System.Drawing.Size(90, 200);
            // 
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(8, 4);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(75, 23);
            this._btnAdd.Click += new System.EventHandler(this._btnAdd_Click);
            // 
            // _btnRemove
            // 
            this._btnRemove.Location = new System.Drawing.Point(8, 33);
            this._btnRemove.Name = "_btnRemove";
            this._btnRemove.Size = new System.Drawing.Size(75, 23);
            this._btnRemove.Click += new System.EventHandler(this._btnRemove_Click);
            // 
            // _groupUnmapped
            // 
            this._groupUnmapped.Controls.Add(this._textEditRemotePassword);
            this._groupUnmapped.Controls.Add(this._labelRemotePassword);
            this._groupUnmapped.Controls.Add(this._textEditRemoteLogin);
            this._groupUnmapped.Controls.Add(this._labelRemoteLogin);
            this._groupUnmapped.Controls.Add(this._rbThisContext);
            this._groupUnmapped.Controls.Add(this._rbCurrentContext);
            this._groupUnmapped.Controls.Add(this._rbWithoutContext);
            this._groupUnmapped.Controls.Add(this._rbNotMade);
            this._groupUnmapped.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._groupUnmapped.Name = "_groupUnmapped";
            this._groupUnmapped.Size = new System.Drawing.Size(498, 190);
            // 
            // _rbNotMade
            // 
            this._rbNotMade.Location = new System.Drawing.Point(12, 26);
            this._rbNotMade.Name = "_rbNotMade";
            this._rbNotMade.Size = new System.Drawing.Size(470, 20);
            this._rbNotMade.CheckedChanged += new System.EventHandler(this.OnUnmappedChanged);
            // 
            // _rbWithoutContext
            // 
            this._rbWithoutContext.Checked = true;
            this._rbWithoutContext.Location = new System.Drawing.Point(12, 48);
            this._rbWithoutContext.Name = "_rbWithoutContext";
            this._rbWithoutContext.Size = new System.Drawing.Size(470, 20);
            this._rbWithoutContext.CheckedChanged += new System.EventHandler(this.OnUnmappedChanged);
            // 
            // _rbCurrentContext
            // 
            this._rbCurrentContext.Location = new System.Drawing.Point(12, 70);
            this._rbCurrentContext.Name = "_rbCurrentContext";
            this._rbCurrentContext.Size = new System.Drawing.Size(470, 20);
            this._rbCurrentContext.CheckedChanged += new System.EventHandler(this.OnUnmappedChanged);
            // 
            // _rbThisContext
            // 
            this._rbThisContext.Location = new System.Drawing.Point(12, 92);
            this._rbThisContext.Name = "_rbThisContext";
            this._rbThisContext.Size = new System.Drawing.Size(470, 20);
            this._rbThisContext.CheckedChanged += new System.EventHandler(this.OnUnmappedChanged);
            // 
            // _labelRemoteLogin
            // 
            this._labelRemoteLogin.Location = new System.Drawing.Point(32, 121);
            this._labelRemoteLogin.Name = "_labelRemoteLogin";
            this._labelRemoteLogin.Size = new System.Drawing.Size(100, 13);
            // 
            // _textEditRemoteLogin
            // 
            this._textEditRemoteLogin.Location = new System.Drawing.Point(140, 118);
            this._textEditRemoteLogin.Name = "_textEditRemoteLogin";
            this._textEditRemoteLogin.Size = new System.Drawing.Size(240, 20);
            this._textEditRemoteLogin.EditValueChanged += new System.EventHandler(this.OnUnmappedChanged);
            // 
            // _labelRemotePassword
            // 
            this._labelRemotePassword.Location = new System.Drawing.Point(32, 149);
            this._labelRemotePassword.Name = "_labelRemotePassword";
            this._labelRemotePassword.Size = new System.Drawing.Size(100, 13);
            // 
            // _textEditRemotePassword
            // 
            this._textEditRemotePassword.Location = new System.Drawing.Point(140, 146);
            this._textEditRemotePassword.Name = "_textEditRemotePassword";
            this._textEditRemotePassword.Properties.PasswordChar = '*';
            this._textEditRemotePassword.Size = new System.Drawing.Size(240, 20);
            this._textEditRemotePassword.EditValueChanged += new System.EventHandler(this.OnUnmappedChanged);
            // 
            // LinkedServerSecurityControl
            // 
            this.Controls.Add(this._grid);
            this.Controls.Add(this._panelButtons);
            this.Controls.Add(this._labelMappings);
            this.Controls.Add(this._groupUnmapped);
            this.Name = "LinkedServerSecurityControl";
            this.Size = new System.Drawing.Size(498, 434);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._passwordEdit)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
