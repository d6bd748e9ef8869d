/*
 * Edits mail profiles and the ordered SMTP accounts of each profile in two linked DevExpress
 * grids. The profiles grid is bound to a DataView over a caller-supplied table, and the accounts
 * grid is rebound, on each change of the focused profile, to the DataTable stored under that
 * profile's ID in a shared dictionary. Activate must run first: it builds the account-name combo
 * editor, wires grid and button events, then refreshes, which resolves column indices from default
 * field names and forces a focus change that loads the focused profile's accounts. A profile with
 * no accounts table gets a schema-only clone of the table kept under TemplateDataSourceID, and new
 * rows in both grids take temporary IDs from one counter that starts at int.MinValue. Name edits
 * that match another live row are rejected, account order lives in a hidden priority column that
 * the up and down buttons swap, and owners hear of changes through ProfilesListChanged and
 * ProfileAccountChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using SettingOverride = Quest.Toad.Grid.SettingOverride;


namespace Quest.Toad.SqlServer.Doe.DBMail
{
    /// <summary>
    /// ProfilesAccounts stores the dictionary passed to Activate, not a copy, so the tables this
    /// control adds for newly focused profiles and the entries it drops for deleted ones are
    /// visible to the caller.
    /// </summary>
    public sealed class DBMailProfilesControl : BaseControl
    {
        public DBMailProfilesControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: the profiles group and the accounts group sit either side of a
        /// splitter that can collapse the accounts group. Both grids are editable and auto-populate
        /// their columns, which lets the column-name properties find columns by field name once a
        /// data source is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DBMailProfilesControl));
            this.simpleButtonAddAccount = new SimpleButton();
            this.groupControlProfiles = new GroupControl();
            this.simpleButtonRemoveProfile = new SimpleButton();
            this.simpleButtonAddProfile = new SimpleButton();
            this.baseGridControlProfiles = new BaseGridControl();
            this.baseSplitterControl = new BaseSplitterControl();
            this.groupControlAccounts = new GroupControl();
            this.simpleButtonDown = new SimpleButton();
            this.simpleButtonUp = new SimpleButton();
            this.simpleButtonRemoveAccount = new SimpleButton();
            this.baseGridControlAccounts = new BaseGridControl();
            this.globalImageListManager = new Quest.Toad.Controls.GlobalImageListManager(this.components);
            ((ISupportInitialize)(this.groupControlProfiles)).BeginInit();
            this.groupControlProfiles.SuspendLayout();
            ((ISupportInitialize)(this.groupControlAccounts)).BeginInit();
            this.groupControlAccounts.SuspendLayout();
            this.SuspendLayout();
            // 
            // simpleButtonAddAccount
            // 
            resources.ApplyResources(this.simpleButtonAddAccount, "simpleButtonAddAccount");
            this.helpTopicProvider.SetHelpFile(this.simpleButtonAddAccount, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonAddAccount, "");
            this.simpleButtonAddAccount.Name = "simpleButtonAddAccount";
            // 
            // groupControlProfiles
            // 
            this.groupControlProfiles.Controls.Add(this.simpleButtonRemoveProfile);
            this.groupControlProfiles.Controls.Add(this.simpleButtonAddProfile);
            this.groupControlProfiles.Controls.Add(this.baseGridControlProfiles);
            resources.ApplyResources(this.groupControlProfiles, "groupControlProfiles");
            this.helpTopicProvider.SetHelpFile(this.groupControlProfiles, "");
            this.helpTopicProvider.SetHelpTopic(this.groupControlProfiles, "");
            this.groupControlProfiles.Name = "groupControlProfiles";
            this.toolTip.SetSuperTip(this.groupControlProfiles, null);
            // 
            // simpleButtonRemoveProfile
            // 
            resources.ApplyResources(this.simpleButtonRemoveProfile, "simpleButtonRemoveProfile");
            this.helpTopicProvider.SetHelpFile(this.simpleButtonRemoveProfile, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonRemoveProfile, "");
            this.simpleButtonRemoveProfile.Name = "simpleButtonRemoveProfile";
            // 
            // simpleButtonAddProfile
            // 
            resources.ApplyResources(this.simpleButtonAddProfile, "simpleButtonAddProfile");
            this.helpTopicProvider.SetHelpFile(this.simpleButtonAddProfile, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonAddProfile, "");
            this.simpleButtonAddProfile.Name = "simpleButtonAddProfile";
            // 
            // baseGridControlProfiles
            // 
            this.baseGridControlProfiles.AllowCardView = true;
            this.baseGridControlProfiles.AllowCompare = false;
            this.baseGridControlProfiles.AllowDeleteRow = true;
            this.baseGridControlProfiles.AllowFilter = SettingOverride.True;
            this.baseGridControlProfiles.AllowFooter = SettingOverride.True;
            this.baseGridControlProfiles.AllowGridView = true;
            this.baseGridControlProfiles.AllowGroup = SettingOverride.False;
            this.baseGridControlProfiles.AllowInsertRow = true;
            this.baseGridControlProfiles.AllowOpenAsChart = false;
            this.baseGridControlProfiles.AllowOpenInPivotGrid = false;
            this.baseGridControlProfiles.AllowOpenInReportDesigner = false;
            this.baseGridControlProfiles.AllowOpenInTableBrowser = false;
            this.baseGridControlProfiles.AllowPreview = false;
            this.baseGridControlProfiles.AllowSaveToXSD = true;
            this.baseGridControlProfiles.AllowSort = SettingOverride.True;
            resources.ApplyResources(this.baseGridControlProfiles, "baseGridControlProfiles");
            this.baseGridControlProfiles.AutoBestFit = SettingOverride.True;
            this.baseGridControlProfiles.AutoPopulateColumns = true;
            this.baseGridControlProfiles.AutoValidate = AutoValidate.EnableAllowFocusChange;
            this.baseGridControlProfiles.ColumnAutoWidth = true;
            this.baseGridControlProfiles.ColumnHints = false;
            this.baseGridControlProfiles.CommitButtonBatchPanel = SettingOverride.False;
            this.baseGridControlProfiles.Connection = null;
            this.baseGridControlProfiles.DataSource = null;
            this.baseGridControlProfiles.DisposeOldSource = false;
            this.baseGridControlProfiles.Editable = true;
            this.baseGridControlProfiles.ForceReadAll = false;
            this.baseGridControlProfiles.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.baseGridControlProfiles, "");
            this.helpTopicProvider.SetHelpTopic(this.baseGridControlProfiles, "");
            this.baseGridControlProfiles.Name = "baseGridControlProfiles";
            this.baseGridControlProfiles.ShowBatchPanel = SettingOverride.False;
            this.baseGridControlProfiles.ShowContextMenu = false;
            this.baseGridControlProfiles.ShowLineNumbers = false;
            this.baseGridControlProfiles.ShowNavigatorPanel = SettingOverride.False;
            this.baseGridControlProfiles.ShowNavigatorPanelEditButtons = false;
            this.baseGridControlProfiles.ShowNotNullIndicator = false;
            this.baseGridControlProfiles.ShowPreview = false;
            this.baseGridControlProfiles.ShowRowState = false;
            this.toolTip.SetSuperTip(this.baseGridControlProfiles, null);
            this.baseGridControlProfiles.UseEmbeddedNavigator = false;
            // 
            // baseSplitterControl
            // 
            this.baseSplitterControl.AnimationDelay = 20;
            this.baseSplitterControl.AnimationStep = 20;
            this.baseSplitterControl.BorderStyle3D = Border3DStyle.Flat;
            this.baseSplitterControl.CollapseEnabled = true;
            this.baseSplitterControl.Control1 = this.groupControlProfiles;
            this.baseSplitterControl.Control2 = this.groupControlAccounts;
            this.baseSplitterControl.ControlHost = this;
            this.baseSplitterControl.ControlToHide = this.groupControlAccounts;
            resources.ApplyResources(this.baseSplitterControl, "baseSplitterControl");
            this.baseSplitterControl.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterControl, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterControl, "");
            this.baseSplitterControl.HotColor = Color.Lavender;
            this.baseSplitterControl.Name = "baseSplitterControl";
            this.toolTip.SetSuperTip(this.baseSplitterControl, null);
            this.baseSplitterControl.TabStop = false;
            this.baseSplitterControl.UseAnimations = false;
            this.baseSplitterControl.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // groupControlAccounts
            // 
            this.groupControlAccounts.Controls.Add(this.simpleButtonDown);
            this.groupControlAccounts.Controls.Add(this.simpleButtonUp);
            this.groupControlAccounts.Controls.Add(this.simpleButtonRemoveAccount);
            this.groupControlAccounts.Controls.Add(this.baseGridControlAccounts);
            this.groupControlAccounts.Controls.Add(this.simpleButtonAddAccount);
            resources.ApplyResources(this.groupControlAccounts, "groupControlAccounts");
            this.helpTopicProvider.SetHelpFile(this.groupControlAccounts, "");
            this.helpTopicProvider.SetHelpTopic(this.groupControlAccounts, "");
            this.groupControlAccounts.Name = "groupControlAccounts";
            this.toolTip.SetSuperTip(this.groupControlAccounts, null);
            // 
            // simpleButtonDown
            // 
            resources.ApplyResources(this.simpleButtonDown, "simpleButtonDown");
            this.globalImageListManager.SetGlobalImageList(this.simpleButtonDown, (StringCollection)resources.GetObject("simpleButtonDown.GlobalImageList"));
            this.helpTopicProvider.SetHelpFile(this.simpleButtonDown, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonDown, "");
            this.simpleButtonDown.ImageLocation = ImageLocation.TopLeft;
            this.simpleButtonDown.ImageIndex = 26;
            this.simpleButtonDown.Name = "simpleButtonDown";
            // 
            // simpleButtonUp
            // 
            resources.ApplyResources(this.simpleButtonUp, "simpleButtonUp");
            this.globalImageListManager.SetGlobalImageList(this.simpleButtonUp, (StringCollection)resources.GetObject("simpleButtonUp.GlobalImageList"));
            this.helpTopicProvider.SetHelpFile(this.simpleButtonUp, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonUp, "");
            this.simpleButtonUp.ImageLocation = ImageLocation.TopLeft;
            this.simpleButtonUp.ImageIndex = 25;
            this.simpleButtonUp.Name = "simpleButtonUp";
            // 
            // simpleButtonRemoveAccount
            // 
            resources.ApplyResources(this.simpleButtonRemoveAccount, "simpleButtonRemoveAccount");
            this.helpTopicProvider.SetHelpFile(this.simpleButtonRemoveAccount, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonRemoveAccount, "");
            this.simpleButtonRemoveAccount.Name = "simpleButtonRemoveAccount";
            // 
            // baseGridControlAccounts
            // 
            this.baseGridControlAccounts.AllowCardView = true;
            this.baseGridControlAccounts.AllowCompare = false;
            this.baseGridControlAccounts.AllowDeleteRow = true;
            this.baseGridControlAccounts.AllowFilter = SettingOverride.True;
            this.baseGridControlAccounts.AllowFooter = SettingOverride.True;
            this.baseGridControlAccounts.AllowGridView = true;
            this.baseGridControlAccounts.AllowGroup = SettingOverride.False;
            this.baseGridControlAccounts.AllowInsertRow = true;
            this.baseGridControlAccounts.AllowOpenAsChart = false;
            this.baseGridControlAccounts.AllowOpenInPivotGrid = false;
            this.baseGridControlAccounts.AllowOpenInReportDesigner = false;
            this.baseGridControlAccounts.AllowOpenInTableBrowser = false;
            this.baseGridControlAccounts.AllowPreview = false;
            this.baseGridControlAccounts.AllowSaveToXSD = true;
            this.baseGridControlAccounts.AllowSort = SettingOverride.True;
            resources.ApplyResources(this.baseGridControlAccounts, "baseGridControlAccounts");
            this.baseGridControlAccounts.AutoBestFit = SettingOverride.True;
            this.baseGridControlAccounts.AutoPopulateColumns = true;
            this.baseGridControlAccounts.AutoValidate = AutoValidate.EnableAllowFocusChange;
            this.baseGridControlAccounts.ColumnAutoWidth = true;
            this.baseGridControlAccounts.ColumnHints = false;
            this.baseGridControlAccounts.CommitButtonBatchPanel = SettingOverride.False;
            this.baseGridControlAccounts.Connection = null;
            this.baseGridControlAccounts.DataSource = null;
            this.baseGridControlAccounts.DisposeOldSource = false;
            this.baseGridControlAccounts.Editable = true;
            this.baseGridControlAccounts.ForceReadAll = false;
            this.baseGridControlAccounts.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.baseGridControlAccounts, "");
            this.helpTopicProvider.SetHelpTopic(this.baseGridControlAccounts, "");
            this.baseGridControlAccounts.Name = "baseGridControlAccounts";
            this.baseGridControlAccounts.ShowBatchPanel = SettingOverride.False;
            this.baseGridControlAccounts.ShowContextMenu = false;
            this.baseGridControlAccounts.ShowLineNumbers = false;
            this.baseGridControlAccounts.ShowNavigatorPanel = SettingOverride.False;
            this.baseGridControlAccounts.ShowNavigatorPanelEditButtons = false;
            this.baseGridControlAccounts.ShowNotNullIndicator = false;
            this.baseGridControlAccounts.ShowPreview = false;
            this.baseGridControlAccounts.ShowRowState = false;
            this.toolTip.SetSuperTip(this.baseGridControlAccounts, null);
            this.baseGridControlAccounts.UseEmbeddedNavigator = false;
            // 
            // DBMailProfilesControl
            // 
            this.Controls.Add(this.groupControlProfiles);
            this.Controls.Add(this.baseSplitterControl);
            this.Controls.Add(this.groupControlAccounts);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.MinimumSize = new Size(498, 538);
            this.Name = "DBMailProfilesControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            ((ISupportInitialize)(this.groupControlProfiles)).EndInit();
            this.groupControlProfiles.ResumeLayout(false);
            ((ISupportInitialize)(this.groupControlAccounts)).EndInit();
            this.groupControlAccounts.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raised with the edited DataRow and its DataColumn when an account-name cell changes; see
        /// OnAccounts_CellValueChanged.
        /// </summary>
        public event DataTableCellChangedHandler ProfileAccountChanged;
        
        /// <summary>
        /// Must run before the control is used, because the column indices, the accounts combo
        /// editor and every grid and button handler are set up here or in the refresh it triggers.
        /// </summary>
        public void Activate(DataTable dtProfiles, Dictionary<int, DataTable> dicndtProfilesAccountsData)
        {
            m_repositoryItemComboBoxAccountsList = new RepositoryItemComboBox();
            // Hiding the text editor leaves the dropdown as the only way to pick an account name;
            // its items are loaded on each popup by OnAccountNameColumnEditor_QueryPopUp.
            m_repositoryItemComboBoxAccountsList.TextEditStyle = TextEditStyles.HideTextEditor;

            // Handlers are attached before RefreshControl because its focus reset relies on
            // OnProfiles_FocusedRowChanged to bind the accounts grid.
            SubscribeEventHandlers();
            RefreshControl(dtProfiles, dicndtProfilesAccountsData);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTable Profiles
        {
            get
            {
                // The grid holds the DataView built by the private setter, so the table is read
                // back through it; null before the first assignment.
                return this.baseGridControlProfiles.DataSource == null ? null : (this.baseGridControlProfiles.DataSource as DataView).Table;
            }

            private set
            {
                // Wrapping the table in a new DataView each time keeps the grid bound to a view
                // rather than the table itself, which the getter's cast depends on.
                this.baseGridControlProfiles.DataSource = new DataView(value);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<int, DataTable> ProfilesAccounts
        {
            // The same dictionary instance given to Activate; it maps profile IDs to their
            // accounts tables, with the template table under TemplateDataSourceID.
            get
            {
                return m_dicndtProfilesAccounts;
            }

            private set
            {
                m_dicndtProfilesAccounts = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<DBObjectIDStruct> AccountsList
        {
            get
            {
                return m_lstdbObjectIDStructAccounts;
            }

            set
            {
                m_lstdbObjectIDStructAccounts = value;
                // The add buttons depend on this list being non-empty, so their state is
                // recomputed whenever the list is replaced.
                RefreshButtons();
            }
        }

        /// <summary>
        /// Maps between a field name and m_nLinkedIdColumnNumber, the index of the profile ID
        /// column; the getter returns an empty string while the index is still negative, meaning
        /// unresolved.
        /// </summary>
        public string LinkedIdColumnName
        {
            get 
            {
                string sRet = string.Empty;

                if (this.baseGridControlProfiles != null)
                {
                    if (m_nLinkedIdColumnNumber >= 0)
                    {
                        GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;
                        
                        if (gv != null)
                        {
                            sRet = gv.Columns[m_nLinkedIdColumnNumber].FieldName;
                        }
                    }
                }

                return sRet;
            }

            set
            {
                if (this.baseGridControlProfiles != null) 
                {
                    GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;
                    if (gv != null)
                    {
                        // A name with no matching column leaves the stored index unchanged, so the
                        // columns must already exist, which means the data source is set, before
                        // this setter can resolve anything.
                        GridColumn gc = gv.Columns.ColumnByFieldName(value);

                        if (gc != null)
                        {
                            m_nLinkedIdColumnNumber = gv.Columns.IndexOf(gc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same field-name and index mapping as LinkedIdColumnName, for the profile name column
        /// that GetMessageIfCellIsNotValidate checks for duplicates.
        /// </summary>
        public string NameColumnName
        {
            get
            {
                string sRet = string.Empty;
                
                if (this.baseGridControlProfiles != null)
                {
                    if (m_nNameColumnNumber >= 0)
                    {
                        GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;
                        
                        if (gv != null)
                        {
                            sRet = gv.Columns[m_nNameColumnNumber].FieldName;
                        }
                    }
                }

                return sRet;
            }

            set
            {
                if (this.baseGridControlProfiles != null)
                {
                    GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;
                        
                    if (gv != null)
                    {
                        GridColumn gc = gv.Columns.ColumnByFieldName(value);
                        
                        if (gc != null)
                        {
                            m_nNameColumnNumber = gv.Columns.IndexOf(gc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Field-name and index mapping for the hidden priority column that orders accounts. Like
        /// the other accounts indices, it is resolved once and then reused for every accounts table
        /// bound later, so those tables are expected to share the template's column order.
        /// </summary>
        public string AccountsSortColumnName
        {
            get
            {
                string sRet = string.Empty;

                if (this.baseGridControlAccounts != null)
                {
                    if (m_nAccountsSortColumnNumber >= 0)
                    {
                        GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;
                        
                        if (gv != null)
                        {
                            sRet = gv.Columns[m_nAccountsSortColumnNumber].FieldName;
                        }
                    }
                }

                return sRet;
            }

            set
            {
                if (this.baseGridControlAccounts != null)
                {
                    GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;

                    if (gv != null)
                    {
                        GridColumn gc = gv.Columns.ColumnByFieldName(value);

                        if (gc != null)
                        {
                            m_nAccountsSortColumnNumber = gv.Columns.IndexOf(gc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Field-name and index mapping for the account-name column, the only accounts column that
        /// is validated and the one given the combo editor.
        /// </summary>
        public string AccountNameColumnName
        {
            get
            {
                string sRet = string.Empty;

                if (this.baseGridControlAccounts != null)
                {
                    if (m_nAccountNameColumnNumber >= 0)
                    {
                        GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;

                        if (gv != null)
                        {
                            sRet = gv.Columns[m_nAccountNameColumnNumber].FieldName;
                        }
                    }
                }

                return sRet;
            }

            set
            {
                if (this.baseGridControlAccounts != null)
                {
                    GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;

                    if (gv != null)
                    {
                        GridColumn gc = gv.Columns.ColumnByFieldName(value);

                        if (gc != null)
                        {
                            m_nAccountNameColumnNumber = gv.Columns.IndexOf(gc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Field-name and index mapping for the hidden account ID column that OnAccounts_InitNewRow
        /// fills.
        /// </summary>
        public string AccountIDColumnName
        {
            get
            {
                string sRet = string.Empty;

                if (this.baseGridControlAccounts != null)
                {
                    if (m_nAccountIDColumnNumber >= 0)
                    {
                        GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;

                        if (gv != null)
                        {
                            sRet = gv.Columns[m_nAccountIDColumnNumber].FieldName;
                        }
                    }
                }

                return sRet;
            }

            set
            {
                if (this.baseGridControlAccounts != null)
                {
                    GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;

                    if (gv != null)
                    {
                        GridColumn gc = gv.Columns.ColumnByFieldName(value);

                        if (gc != null)
                        {
                            m_nAccountIDColumnNumber = gv.Columns.IndexOf(gc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebinds the control to new data. It detaches from the old profiles table, binds the new
        /// one, resolves the profile columns, reloads the accounts grid for the focused profile and
        /// then attaches to the new table.
        /// </summary>
        private void RefreshControl(DataTable dtProfiles, Dictionary<int, DataTable> dicndtProfilesAccountsData)
        {
            // Must run while Profiles still returns the old table; otherwise the old table would
            // keep raising ProfilesListChanged.
            UnsubscribeDataSourceEventHandlers();
            
            // update controls below
            this.ProfilesAccounts = dicndtProfilesAccountsData;
            this.Profiles = dtProfiles;

            // Runs after Profiles is set so that the auto-populated columns exist when column
            // names are resolved to indices.
            RefreshGridProfiles();

            // if something is focused then refresh acconts
            GridView gvProfiles = (GridView)this.baseGridControlProfiles.CurrentView;
            int nFocusedProfilesRowHandle = gvProfiles.FocusedRowHandle;

            if (nFocusedProfilesRowHandle >= 0)
            {
                // Moving the handle away and back forces FocusedRowChanged even when the focused
                // row did not change, so OnProfiles_FocusedRowChanged binds the accounts of the
                // new table. When no data row is focused (negative handle), the accounts grid is
                // not rebound here.
                gvProfiles.FocusedRowHandle = GridControl.InvalidRowHandle;
                gvProfiles.FocusedRowHandle = nFocusedProfilesRowHandle;
            }

            SubscribeDataSourceEventHandlers();

            RefreshButtons();
        }

        private void SubscribeEventHandlers()
        {
            /// Grid event handling
            GridView gvProfiles = (GridView)this.baseGridControlProfiles.CurrentView;
            GridView gvAccounts = (GridView)this.baseGridControlAccounts.CurrentView;

            gvProfiles.FocusedRowChanged += new FocusedRowChangedEventHandler(OnProfiles_FocusedRowChanged);
            gvProfiles.InitNewRow += new InitNewRowEventHandler(OnProfiles_InitNewRow);
            // One validation handler serves both views; GetMessageIfCellIsNotValidate tells them
            // apart by comparing the view it is given.
            gvProfiles.ValidatingEditor += new BaseContainerValidateEditorEventHandler(OnColumn_ValidatingEditor);

            gvAccounts.FocusedRowChanged += new FocusedRowChangedEventHandler(OnAccounts_FocusedRowChanged);
            gvAccounts.InitNewRow += new InitNewRowEventHandler(OnAccounts_InitNewRow);
            gvAccounts.ValidatingEditor += new BaseContainerValidateEditorEventHandler(OnColumn_ValidatingEditor);
            gvAccounts.CellValueChanged += new CellValueChangedEventHandler(OnAccounts_CellValueChanged);

            /// Button handling
            this.simpleButtonUp.Click += new EventHandler(OnButtonUp_Click);
            this.simpleButtonDown.Click += new EventHandler(OnButtonDown_Click);
            this.simpleButtonAddProfile.Click += new EventHandler(OnButtonAddProfile_Click);
            // Both remove buttons share one handler, which picks the grid from the sender.
            this.simpleButtonRemoveProfile.Click += new EventHandler(OnButtonRemove_Click);
            this.simpleButtonAddAccount.Click += new EventHandler(OnButtonAddAccount_Click);
            this.simpleButtonRemoveAccount.Click += new EventHandler(OnButtonRemove_Click);
        }

        /// <summary>
        /// Attaches the popup loader to the editor of the account-name column, which
        /// RefreshGridAccounts has just set to the shared combo repository item.
        /// OnProfiles_FocusedRowChanged calls this each time the accounts grid gets a data source.
        /// </summary>
        private void SubscribeColumnsEventHandlers()
        {
            GridView gvAccounts = (GridView)this.baseGridControlAccounts.CurrentView;
            GridColumn columnAccountName = gvAccounts.Columns[m_nAccountNameColumnNumber];
            RepositoryItemPopupBase cbeAccountName = (RepositoryItemPopupBase)columnAccountName.ColumnEdit;
            cbeAccountName.QueryPopUp += new CancelEventHandler(OnAccountNameColumnEditor_QueryPopUp);
        }

        /// <summary>
        /// Listens to row additions and deletions in the current profiles table so owners can be
        /// told the list changed; the deletion handler also keeps ProfilesAccounts in step.
        /// </summary>
        private void SubscribeDataSourceEventHandlers()
        {
            /// DataTable event handling

            DataTable dt = this.Profiles;

            if (dt != null)
            {
                dt.RowChanged += new DataRowChangeEventHandler(OnProfiles_RowChanged);
                dt.RowDeleted += new DataRowChangeEventHandler(OnProfiles_RowDeleted);
            }
        }

        /// <summary>
        /// Mirror of SubscribeDataSourceEventHandlers, removing the same two handlers from whatever
        /// table Profiles currently returns.
        /// </summary>
        private void UnsubscribeDataSourceEventHandlers()
        {
            /// DataTable event handling

            DataTable dt = this.Profiles;

            if (dt != null)
            {
                dt.RowChanged -= new DataRowChangeEventHandler(OnProfiles_RowChanged);
                dt.RowDeleted -= new DataRowChangeEventHandler(OnProfiles_RowDeleted);
            }
        }
                
        /// <summary>
        /// A non-null message marks the edit invalid and becomes the error text; null lets the
        /// value through.
        /// </summary>
        private void OnColumn_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            GridView gvView = (GridView)sender;
            // get a message does the newly value is valid    
            string sMsg = GetMessageIfCellIsNotValidate(gvView,
                                                        gvView.FocusedColumn.AbsoluteIndex,
                                                        gvView.FocusedRowHandle,
                                                        e.Value);

            // check is there message and appropriate
            if (sMsg != null)
            {
                e.Valid = false;
                e.ErrorText = sMsg;
            }
        }
     
        /// <summary>
        /// Returns null when the value is acceptable or the column is not checked, and otherwise an
        /// error text. Only the account-name column of the accounts view and the name column of the
        /// profiles view are checked; any other column is mapped to TemplateDataSourceID, which is
        /// negative and skips the check.
        /// </summary>
        private string GetMessageIfCellIsNotValidate(GridView gridView, int nColumnNumber, int nRowNumber, object oValue)
        {
            string sMsg = null;

            if (gridView == this.baseGridControlAccounts.CurrentView)
            {
                if (nColumnNumber != m_nAccountNameColumnNumber)
                {
                    nColumnNumber = TemplateDataSourceID;
                }
            }
            else if (nColumnNumber != m_nNameColumnNumber)
            {
                nColumnNumber = TemplateDataSourceID;
            }

            if (nColumnNumber >= 0)
            {
                // Starts empty so that a value passing every test ends with an empty message,
                // which is turned into null below; any non-empty message that
                // DoeUtils.IsBlankValue leaves here is returned.
                sMsg = string.Empty;
                
                if (!DoeUtils.IsBlankValue(oValue, ref sMsg))
                {
                    DataTable table = ((DataView)gridView.DataSource).Table;
                    DataRow dr = ((DataRowView)gridView.GetRow(nRowNumber)).Row;
                    // The edited row's own index is skipped so that a value is never reported as a
                    // duplicate of itself.
                    int nEditedRowIndex = table.Rows.IndexOf(dr);
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        if (i != nEditedRowIndex)
                        {
                            DataRow drCompared = table.Rows[i];
                            // Tests the Deleted flag of RowState; deleted rows are skipped because
                            // their current values cannot be read and they no longer count as
                            // duplicates.
                            BitVector32 bvRowState = new BitVector32((int)drCompared.RowState);
                            
                            // if row is not deleted
                            if (!bvRowState[(int)DataRowState.Deleted])
                            {
                                // The grid column index is used directly as the DataTable column
                                // index, so the grid's column order must match the table's.
                                object oCompared = drCompared[nColumnNumber];
                                object oValueLocal = oValue;

                                // convert to string
                                if (oCompared is string && !(oValueLocal is string))
                                {
                                    // When the stored cell is a string, the editor value is
                                    // compared as a string even if the editor supplied another
                                    // type.
                                    oValueLocal = oValueLocal.ToString();
                                }

                                if (DoeUtils.Compare(oValueLocal, oCompared, true) == 0)
                                {
                                    // The first match ends the scan, since one duplicate is enough
                                    // to reject the edit.
                                    sMsg = ConstStrings.ErrorMessageSameValue;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (sMsg.Length <= 0)
                {
                    sMsg = null;
                }
            }

            return sMsg;
        }

        /// <summary>
        /// Only row additions and deletions change the profile list; ordinary cell edits do not
        /// raise ProfilesListChanged.
        /// </summary>
        private void OnProfiles_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add || e.Action == DataRowAction.Delete)
            {
                // raise the event if it is not handled
                if (ProfilesListChanged != null)
                {
                    ProfilesListChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// After telling owners that the list changed, removes the deleted profile's accounts table
        /// from ProfilesAccounts.
        /// </summary>
        private void OnProfiles_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            // raise the event if it is not handled
            if (ProfilesListChanged != null)
            {
                ProfilesListChanged(this, new EventArgs());
            }

            // A profile added and removed before saving leaves a detached row with no version to
            // read; its accounts table is the one under an ID that no profile row holds.
            if (!e.Row.HasVersion(DataRowVersion.Original))
            {
                // Keys are copied to a list because removing from a Dictionary while enumerating
                // its Keys throws. Rows.Find needs the profiles table to have a primary key
                // holding the profile ID for this sweep to match entries to rows, and the template
                // entry is never removed.
                foreach (int nID in new List<int>(ProfilesAccounts.Keys))
                {
                    if (nID != TemplateDataSourceID && e.Row.Table.Rows.Find(nID) == null)
                    {
                        ProfilesAccounts.Remove(nID);
                    }
                }
                return;
            }

            // A deleted row's current values are gone, so its ID is read from the Original
            // version; the value is SqlInt32 or int depending on the column type.
            object oValue = e.Row[m_nLinkedIdColumnNumber, DataRowVersion.Original];  // get old value page id
            int    nProfileID = oValue is INullable ? ((SqlInt32)oValue).Value : (int)oValue;

            if (ProfilesAccounts.ContainsKey(nProfileID))
            {
                ProfilesAccounts.Remove(nProfileID);                       // delete it from linking list
            }
        }

        /// <summary>
        /// Only account-name edits are reported, and only when something subscribes to
        /// ProfileAccountChanged.
        /// </summary>
        private void OnAccounts_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.AbsoluteIndex == m_nAccountNameColumnNumber)
            {
                GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;
                DataTable dt = (gv.DataSource as DataView).Table;

                if (dt != null && ProfileAccountChanged != null)
                {
                    // raise the event if it is not handled
                    DataRow dr = ((DataRowView)gv.GetRow(e.RowHandle)).Row;
                    // As in validation, the grid column index doubles as the DataTable column
                    // index.
                    DataColumn dc = dt.Columns[e.Column.AbsoluteIndex];

                    ProfileAccountChanged(dr, dc);
                }
            }
        }

        /// <summary>
        /// A profile can be added only when at least one SMTP account exists to attach to it;
        /// otherwise a message box explains why.
        /// </summary>
        private void OnButtonAddProfile_Click(object sender, EventArgs e)
        {
            if (AccountsList != null && AccountsList.Count > 0)
            {
                // add new row
                GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;
                // AddNewRow raises InitNewRow, so OnProfiles_InitNewRow has already given the row
                // its temporary ID by the time the name editor opens.
                gv.AddNewRow();
                GridColumn gc = gv.Columns[m_nNameColumnNumber];
                gv.FocusedColumn = gc;
                // Opens the name editor at once. RefreshButtons then sees the focused new-item row
                // and disables the add buttons until that row is committed.
                gv.ShowEditor();
            
                // new row state of buttons
                RefreshButtons();   

                if (gv.ActiveEditor != null)
                {
                    // start editing name column from empty string
                    gv.ActiveEditor.EditValue = string.Empty;
                }
            }
            else
            {
                // something wrong SMTP server list is emty something is wrong
                ConfirmationForm.Show(Confirmations.Ok, Global.ApplicationTitle, csAccountListEmptyMessage);
            }
        }

        private void OnButtonAddAccount_Click (object sender, EventArgs e)
        {
            // add new row
            GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;
            // As with profiles, InitNewRow fills in the new row's ID and next priority before the
            // name editor opens.
            gv.AddNewRow();
            GridColumn gc = gv.Columns[m_nAccountNameColumnNumber];
            gv.FocusedColumn = gc;
            gv.ShowEditor();

            // new row state of buttons
            RefreshButtons();
   
            // show drop down list if there is any value to select
            PopupBaseEdit te = (PopupBaseEdit)gv.ActiveEditor;
            // The cast holds because RefreshGridAccounts gives the account-name column the combo
            // repository item; opening the popup fires QueryPopUp, which loads the current account
            // list.
            te.ShowPopup();
       
            // start editing name column from empty string
            te.EditValue = string.Empty;            
        }

        private void OnButtonRemove_Click(object sender, EventArgs e)
        {
            // remove row
            GridView gv = ((SimpleButton)sender) == this.simpleButtonRemoveAccount 
                          ? (GridView)this.baseGridControlAccounts.CurrentView
                          : (GridView)this.baseGridControlProfiles.CurrentView;
            // Deleting a profile row raises the table's RowDeleted event, which drops that
            // profile's accounts table from ProfilesAccounts.
            gv.DeleteRow(gv.FocusedRowHandle);

            // new row state of buttons
            RefreshButtons();   
        }

        /// <summary>
        /// Moves the focused account up one place by swapping priority values with the row above;
        /// because the view sorts by priority, the swap reorders the rows. Handle 0, the first row,
        /// and negative handles such as the new-item row are excluded.
        /// </summary>
        private void OnButtonUp_Click(object sender, EventArgs e)
        {
            GridView gvAccounts = (GridView)this.baseGridControlAccounts.CurrentView;
            
            int nFocusedRowHandle = gvAccounts.FocusedRowHandle;
            
            if (nFocusedRowHandle > 0)
            {
                int nAccountSortValue = GetCellValue(gvAccounts, m_nAccountsSortColumnNumber, nFocusedRowHandle);
                // GetCellValue returns TemplateDataSourceID, a negative value, for handles it
                // cannot read, and negative priorities also stop the swap.
                if (nAccountSortValue >= 0)
                {
                    int nUpperAccountSortValue = GetCellValue(gvAccounts, m_nAccountsSortColumnNumber, nFocusedRowHandle - 1);
                    if (nUpperAccountSortValue >= 0)
                    {
                        // Row handles may change once the first priority is written and the view
                        // resorts, so the focused row is tracked by its data-source index and its
                        // handle is looked up again. For priorities 1, 2, 3 with the third row
                        // focused, the row above gets 3, the focused row gets 2, and focus follows
                        // it to handle 1.
                        int nDataSourceRowNumber = gvAccounts.GetDataSourceRowIndex(nFocusedRowHandle);

                        // begin update
                        gvAccounts.BeginUpdate();
                        try 
                        {
                            // set reverse values     
                            SetCellValue(gvAccounts, m_nAccountsSortColumnNumber, nFocusedRowHandle - 1, nAccountSortValue);
                            SetCellValue(gvAccounts, m_nAccountsSortColumnNumber, gvAccounts.GetRowHandle(nDataSourceRowNumber), nUpperAccountSortValue);
        
                            gvAccounts.FocusedRowHandle = gvAccounts.GetRowHandle(nDataSourceRowNumber);
                        } 
                        finally 
                        {
                            // end update
                            gvAccounts.EndUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of OnButtonUp_Click for moving down: negative handles and the last row (handle
        /// RowCount - 1) are excluded, and priorities are swapped with the row below. For
        /// priorities 4 and 7 with the first row focused, the lower row gets 4, the focused row
        /// gets 7, and focus moves to handle 1.
        /// </summary>
        private void OnButtonDown_Click(object sender, EventArgs e)
        {
            GridView gvtAccounts = (GridView)this.baseGridControlAccounts.CurrentView;
            
            int nFocusedRowHandle = gvtAccounts.FocusedRowHandle;
            
            if (nFocusedRowHandle >= 0 && nFocusedRowHandle < gvtAccounts.RowCount - 1)
            {
                int nAccountSortValue = GetCellValue(gvtAccounts, m_nAccountsSortColumnNumber, nFocusedRowHandle);
                if (nAccountSortValue >= 0)
                {
                    int nBelowAccountSortValue = GetCellValue(gvtAccounts, m_nAccountsSortColumnNumber, nFocusedRowHandle + 1);
                    if (nBelowAccountSortValue >= 0)
                    {
                        int nDataSourceRowNumber = gvtAccounts.GetDataSourceRowIndex(nFocusedRowHandle);

                        // set reverse values
                        SetCellValue(gvtAccounts, m_nAccountsSortColumnNumber, nFocusedRowHandle + 1, nAccountSortValue);
                        SetCellValue(gvtAccounts, m_nAccountsSortColumnNumber, gvtAccounts.GetRowHandle(nDataSourceRowNumber), nBelowAccountSortValue);
                        
                        gvtAccounts.FocusedRowHandle = gvtAccounts.GetRowHandle(nDataSourceRowNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Binds the accounts grid to the table of the newly focused profile. The new-item row
        /// passes the handle test, but GetCellValue returns TemplateDataSourceID for its negative
        /// handle, so, like an unresolved ID column, it leaves the accounts grid with no data
        /// source.
        /// </summary>
        private void OnProfiles_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            DataTable dtAccounts = null;

            if (m_nLinkedIdColumnNumber >= 0)
            {
                GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;

                if (gv.FocusedRowHandle >= 0 || gv.FocusedRowHandle == GridControl.NewItemRowHandle)
                {
                    int nProfileID = GetCellValue(gv, m_nLinkedIdColumnNumber, gv.FocusedRowHandle);
                    if (nProfileID != TemplateDataSourceID)
                    {
                        // A profile seen for the first time gets its own copy of the template,
                        // taken with DataTable.Clone, which copies the columns but no rows. The
                        // copy is stored so later focus changes return the same table; without a
                        // template entry the grid stays unbound.
                        if (!ProfilesAccounts.TryGetValue(nProfileID, out dtAccounts))
                        {
                            // in profiles template always holds a copy of empty accounts list             
                            if (ProfilesAccounts.TryGetValue(TemplateDataSourceID, out dtAccounts))
                            {
                                dtAccounts = dtAccounts.Clone();
                                ProfilesAccounts.Add(nProfileID, dtAccounts);
                            }
                        }
                    }
                }
            }

            // set datasource for GridControl based on profile ID
            this.baseGridControlAccounts.DataSource = dtAccounts;

            GridView gvAccounts = (GridView)this.baseGridControlAccounts.CurrentView;
            // For an empty accounts table, a non-negative focused handle is replaced by a negative
            // one so that RefreshButtons treats no account as focused.
            if (gvAccounts.FocusedRowHandle >= 0 && gvAccounts.RowCount <= 0)
            {
                gvAccounts.FocusedRowHandle = TemplateDataSourceID;
            }

            if (this.baseGridControlAccounts.DataSource != null)
            {
                // Column settings and the popup handler are applied to each newly bound accounts
                // table.
                RefreshGridAccounts();
                SubscribeColumnsEventHandlers();
            }

            RefreshButtons();
        }
        
        private void OnAccounts_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshButtons();
        }

        /// <summary>
        /// Temporary IDs come from one counter, shared with accounts, that starts at int.MinValue
        /// and is incremented before use. The first ID is therefore int.MinValue + 1, never
        /// TemplateDataSourceID, and no two new rows in this control get the same value.
        /// </summary>
        private void OnProfiles_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;
            DataRow dr = ((DataRowView)gv.GetRow(e.RowHandle)).Row;
            // set 'new' profile ID value
            dr[m_nLinkedIdColumnNumber] = ++m_nNewIDCurrentValue;
        }
        
        /// <summary>
        /// Gives the new account a temporary ID from the shared counter and a priority one above
        /// the highest among non-deleted rows, which places it last. For priorities 1, 2 and 5 the
        /// new row gets 6; in an empty table, or one with no positive priority, the maximum stays 0
        /// and the new row gets 1.
        /// </summary>
        private void OnAccounts_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;
            DataRow dr = ((DataRowView)gv.GetRow(e.RowHandle)).Row;

            // set 'new' account ID value
            dr[m_nAccountIDColumnNumber] = ++m_nNewIDCurrentValue;

            // The new row's own sort cell decides whether the column holds SqlInt32 or int, and
            // both the comparison and the stored value use that type.
            bool bIsSortValueNullable = dr[m_nAccountsSortColumnNumber] is INullable;

            DataTable dt = ((DataView)gv.DataSource).Table;
            int nMaxSortValueInt = 0;
            SqlInt32 oMaxSortValueNullable = new SqlInt32(0);

            foreach (DataRow drLocal in dt.Rows)
            {
                BitVector32 bvRowState = new BitVector32((int)drLocal.RowState);
                // if row is not deleted
                if (!bvRowState[(int)DataRowState.Deleted])
                {
                    if (bIsSortValueNullable)
                    {
                        if ((SqlInt32)drLocal[m_nAccountsSortColumnNumber] > oMaxSortValueNullable)
                        {
                            oMaxSortValueNullable = (SqlInt32)drLocal[m_nAccountsSortColumnNumber];
                        }
                    }
                    else
                    {
                        if ((int)drLocal[m_nAccountsSortColumnNumber] > nMaxSortValueInt)
                        {
                            nMaxSortValueInt = (int)drLocal[m_nAccountsSortColumnNumber];
                        }
                    }
                }
            }

            dr[m_nAccountsSortColumnNumber] = bIsSortValueNullable ? (object)(oMaxSortValueNullable + 1) : ++nMaxSortValueInt;
        }

        /// <summary>
        /// Reloads the dropdown on every popup, so changes to AccountsList after activation show up
        /// without rebuilding the editor; with a null list the existing items stay.
        /// </summary>
        private void OnAccountNameColumnEditor_QueryPopUp (object sender, CancelEventArgs e)
        {
            if (AccountsList != null)
            {
                ComboBoxEdit ce = (ComboBoxEdit)sender;
                ce.Properties.Items.Clear();
                ce.Properties.Items.AddRange(AccountsList);
            }
        }
        
        /// <summary>
        /// Recomputes the enabled state of all six buttons from the focus of both grids and from
        /// the account list.
        /// </summary>
        private void RefreshButtons()
        {
            GridView gvProfiles = (GridView)this.baseGridControlProfiles.CurrentView;
            bool bIsProfileFocused = false;

            // No new profile can be started while the new-item row is still being entered, and
            // removal needs a focused data row.
            if (gvProfiles != null)
            {
                // set profiles buttons state
                this.simpleButtonAddProfile.Enabled = !BaseGridControl.IsNewItemRowFocused(gvProfiles);
                bIsProfileFocused = gvProfiles.FocusedRowHandle >= 0;
                this.simpleButtonRemoveProfile.Enabled = bIsProfileFocused;
            }
            else
            {
                // switch buttons off
                this.simpleButtonAddProfile.Enabled = false;
                this.simpleButtonRemoveProfile.Enabled = false;
            }

            GridView gvAccounts = (GridView)this.baseGridControlAccounts.CurrentView;
            
            // Adding an account needs a committed, focused profile rather than the new-item row,
            // no pending new account, and at least one SMTP account to choose from.
            if (gvAccounts != null)
            {
                // set accounts buttons state
                this.simpleButtonAddAccount.Enabled = !BaseGridControl.IsNewItemRowFocused(gvProfiles) 
                                                      && !BaseGridControl.IsNewItemRowFocused(gvAccounts) 
                                                      && bIsProfileFocused 
                                                      && this.AccountsList != null
                                                      && this.AccountsList.Count > 0; 

                bool bIsAccountFocused = gvAccounts.FocusedRowHandle >= 0;
                // Removal needs more than one row, so the last remaining account cannot be removed
                // with this button.
                this.simpleButtonRemoveAccount.Enabled = bIsAccountFocused && gvAccounts.RowCount > 1;
                // Up is off on the first row and down is off on the last, matching the guards in
                // the click handlers.
                this.simpleButtonUp.Enabled = bIsAccountFocused && gvAccounts.FocusedRowHandle > 0;
                this.simpleButtonDown.Enabled = bIsAccountFocused && gvAccounts.FocusedRowHandle < gvAccounts.RowCount - 1;
            }
            else
            {
                // switch buttons off
                this.simpleButtonAddAccount.Enabled = false;
                this.simpleButtonRemoveAccount.Enabled = false;
                this.simpleButtonUp.Enabled = false;
                this.simpleButtonDown.Enabled = false;
            }
        }

        /// <summary>
        /// On the first call, resolves the profile ID and name column indices from default field
        /// names, then hides the ID column; the ID column must exist, since its index is used at
        /// once.
        /// </summary>
        private void RefreshGridProfiles()
        {
            GridView gv = (GridView)this.baseGridControlProfiles.CurrentView;

            gv.OptionsSelection.MultiSelect = false; // single select row
            
            if (m_nLinkedIdColumnNumber < 0)
            {
                LinkedIdColumnName = csLinkedIdColumnName;
            }

            /// hide 'page id' column
            GridColumn gc = gv.Columns[m_nLinkedIdColumnNumber];
            gc.Visible = false;
            
            if (m_nNameColumnNumber < 0)
            {
                NameColumnName = csNameColumnName;
            }
        }

        /// <summary>
        /// Locks every accounts column, then unlocks only the priority, name and ID columns. The
        /// priority column sorts the view in ascending order and is hidden, with header sorting
        /// turned off, so the order the user sees changes only through the up and down buttons.
        /// </summary>
        private void RefreshGridAccounts()
        {
            GridView gv = (GridView)this.baseGridControlAccounts.CurrentView;

            gv.OptionsSelection.MultiSelect = false; // single select row

            // set all columns readonly
            foreach (GridColumn columnForEach in gv.Columns)
            {
                columnForEach.OptionsColumn.ReadOnly = true;
            }
            
            if (m_nAccountsSortColumnNumber < 0)
            {
                AccountsSortColumnName = csAccountsSortColumnNumber;
            }

            GridColumn ac = gv.Columns[m_nAccountsSortColumnNumber];
            ac.OptionsColumn.ReadOnly = false;
            ac.SortOrder = ColumnSortOrder.Ascending;
            // service column
            ac.Visible = false;
            // switch off sorting in header row
            gv.OptionsCustomization.AllowSort = false;

            if (m_nAccountNameColumnNumber < 0)
            {
                AccountNameColumnName = csAccountNameColumnNumber;
            }

            GridColumn acn = gv.Columns[m_nAccountNameColumnNumber];
            acn.OptionsColumn.ReadOnly = false;
            acn.ColumnEdit = m_repositoryItemComboBoxAccountsList;

            if (m_nAccountIDColumnNumber < 0)
            {
                AccountIDColumnName = csAccountIDColumnNumber;
            }
            GridColumn aci = gv.Columns[m_nAccountIDColumnNumber];
            aci.OptionsColumn.ReadOnly = false;
            aci.Visible = false;
        }

        /// <summary>
        /// Reads an int cell for a row handle, unwrapping SqlInt32 when the column uses it; such a
        /// value must not be null, because SqlInt32.Value throws on null. Negative handles, such as
        /// the new-item row, return TemplateDataSourceID without reading anything.
        /// </summary>
        private int GetCellValue (GridView gridView, int nColumnNumber, int nRowHandle)
        {
            int nRet = TemplateDataSourceID;

            if (nRowHandle >= 0)
            {
                DataRow dr = ((DataRowView)gridView.GetRow(nRowHandle)).Row;
                object oValue = dr[nColumnNumber];
                nRet = oValue is INullable ? ((SqlInt32)oValue).Value : (int)oValue;
            }
            
            return nRet;
        }
        
        /// <summary>
        /// Writes an int into a cell and ignores negative handles; the type is chosen from the
        /// cell's current value.
        /// </summary>
        private void SetCellValue(GridView gridView, int nColumnNumber, int nRowHandle, int nValue)
        {
            if (nRowHandle >= 0)
            {
                DataRow dr = ((DataRowView)gridView.GetRow(nRowHandle)).Row;
                // Stores the value in the column's own type, SqlInt32 or int.
                dr[nColumnNumber] = dr[nColumnNumber] is INullable ? (object)new SqlInt32(nValue) : nValue;
            }
        }
        
        /// <summary>
        /// Default field names that RefreshGridProfiles and RefreshGridAccounts use when a column
        /// index has not been resolved yet.
        /// </summary>
        private static readonly string csLinkedIdColumnName = ConstStrings.SqlTrlColumnName_Id;
        private static readonly string csNameColumnName = ConstStrings.SqlTrlColumnName_Name;
        private static readonly string csAccountListEmptyMessage = Global.GetString(typeof(DBMailProfilesControl), "SMTP account list is empty. Add SMTP account before create a mail profile.");
        private const string csAccountsSortColumnNumber = "AccountPriority";
        private const string csAccountNameColumnNumber = "AccountName";
        private const string csAccountIDColumnNumber = "AccountId";
        /// <summary>
        /// int.MinValue serves as the dictionary key of the template accounts table, as the
        /// no-value result of GetCellValue, and as the marker that skips a column in validation.
        /// </summary>
        public const int TemplateDataSourceID = int.MinValue;

        private IContainer components;
        private SimpleButton simpleButtonAddAccount;
        private GroupControl groupControlProfiles;
        private BaseGridControl baseGridControlProfiles;
        private BaseSplitterControl baseSplitterControl;
        private GroupControl groupControlAccounts;
        private BaseGridControl baseGridControlAccounts;
        private SimpleButton simpleButtonUp;
        private SimpleButton simpleButtonDown;
        private SimpleButton simpleButtonRemoveAccount;
        private SimpleButton simpleButtonRemoveProfile;
        private SimpleButton simpleButtonAddProfile;
        private Quest.Toad.Controls.GlobalImageListManager globalImageListManager;

        private Dictionary<int, DataTable> m_dicndtProfilesAccounts;
        private List<DBObjectIDStruct> m_lstdbObjectIDStructAccounts;
        private RepositoryItemComboBox m_repositoryItemComboBoxAccountsList;
        /// <summary>
        /// Column indices start at int.MinValue, meaning unresolved; the column-name properties
        /// turn field names into these indices.
        /// </summary>
        private int m_nLinkedIdColumnNumber = int.MinValue;
        private int m_nNameColumnNumber = int.MinValue;
        private int m_nAccountsSortColumnNumber = int.MinValue;
        private int m_nAccountNameColumnNumber = int.MinValue;
        private int m_nAccountIDColumnNumber = int.MinValue;
        /// <summary>
        /// Counter for the temporary IDs of new profile and account rows; see
        /// OnProfiles_InitNewRow.
        /// </summary>
        private int m_nNewIDCurrentValue = int.MinValue;
        /// <summary>
        /// Raised when a profile row is added to or deleted from the bound profiles table.
        /// </summary>
        public EventHandler ProfilesListChanged;
    }
}
