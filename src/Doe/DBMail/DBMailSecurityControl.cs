/*
 * Edits which profiles each user can access, with a users grid above a collapsible profiles grid.
 * Activate stores a users table and a dictionary of per-user profile tables keyed by a binary id,
 * fixes the column indexes once and hooks focus changes in the users grid. Each focus change finds
 * the focused user's table, creating it from the template entry if it is missing. On first display
 * it merges that table into a copy of ProfilesList and shows the result in the profiles grid.
 * Merged tables carry a name prefix so later visits reuse them; ResetBuiltFlagToAllProfiles strips
 * the prefix and rebuilds the shown user's view.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using NJFLib.Controls;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Utils;

#endregion

namespace Quest.Toad.SqlServer.Doe.DBMail
{
    /// <summary>
    /// Nothing is loaded at construction; Activate must run before the grids, the Users getter or
    /// the focus handler can be used.
    /// </summary>
    public sealed class DBMailSecurityControl : BaseControl
    {
        #region Constants
        private static readonly string csLinkedIdColumnName = Common.ConstStrings.SqlTrlColumnName_Id;
        private static readonly string csNameColumnName = Common.ConstStrings.SqlTrlColumnName_Name;
        /// <summary>
        /// Holds the column name looked up in the template profile table to find the profile-name
        /// index.
        /// </summary>
        private const string csProfileNameColumnNumber = "ProfileName";
        /// <summary>
        /// Holds the column name looked up in the template profile table to find the index of the
        /// boolean access flag.
        /// </summary>
        private const string csProfileHasAccessColumnNumber = "HasAccess";
        #endregion

        #region Static Object Members
        /// <summary>
        /// Key of the template table in the profiles dictionary. InitializeColumnsNumbersProfiles
        /// indexes the dictionary with it directly, so the dictionary passed to Activate must
        /// contain this key or a KeyNotFoundException is thrown.
        /// </summary>
        public static readonly SqlBinary TemplateDataSourceID;
        /// <summary>
        /// Marker prepended to a profile table's TableName once it has been merged with
        /// ProfilesList; its presence is the only record that a table is already built.
        /// </summary>
        private const string csFilledProfilesDataSourcePrefix = "8979995AD41346448B1D090F5AE70BAB";
        #endregion

        #region Instance Object Members

        private IContainer components;
        private GroupControl groupControlProfiles;
        private GroupControl groupControlUsers;
        private BaseGridControl baseGridControlUsers;
        private BaseGridControl baseGridControlProfiles;
        private BaseSplitterControl baseSplitterControl;
        /// <summary>
        /// Per-user profile tables keyed by the user's linked id. The dictionary passed in is
        /// stored by reference, so the focus handler's additions and replacements show up in the
        /// caller's dictionary.
        /// </summary>
        private Dictionary<SqlBinary, DataTable> dicsqlbindtUsersProfiles;
        private DataTable dtProfiles;
        private RepositoryItemCheckEdit repositoryItemCheckEdit;

        /// <summary>
        /// int.MinValue means the index is not yet known. The Initialize methods fill an index only
        /// while it is negative, and DataColumnCollection.IndexOf returns -1 for a missing column,
        /// so a missing column is looked up again on the next Activate.
        /// </summary>
        private int nLinkedIdColumnNumber = int.MinValue;
        private int nNameColumnNumber = int.MinValue;
        private int nProfileNameColumnNumber = int.MinValue;
        private int nProfileHasAccessColumnNumber = int.MinValue;
        /// <summary>
        /// True when no table is known to carry the merge prefix. Any merge sets it to false, and
        /// ResetBuiltFlagToAllProfiles does nothing while it is true.
        /// </summary>
        private bool bAllProfilesDataSourcesReset = true;
        #endregion

        #region Constructor
        public DBMailSecurityControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes designer components only on an explicit dispose, then lets the base class
        /// release the rest.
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
        /// Designer layout: the users group is the splitter's first control, and the profiles group
        /// is its second control and the one it collapses. Both grids populate columns
        /// automatically, which keeps grid column order in step with the DataTable column order
        /// that the stored indexes rely on.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DBMailSecurityControl));
            this.groupControlProfiles = new GroupControl();
            this.baseGridControlProfiles = new BaseGridControl();
            this.groupControlUsers = new GroupControl();
            this.baseGridControlUsers = new BaseGridControl();
            this.baseSplitterControl = new BaseSplitterControl();
            ((ISupportInitialize)(this.groupControlProfiles)).BeginInit();
            this.groupControlProfiles.SuspendLayout();
            ((ISupportInitialize)(this.groupControlUsers)).BeginInit();
            this.groupControlUsers.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupControlProfiles
            // 
            this.groupControlProfiles.Controls.Add(this.baseGridControlProfiles);
            resources.ApplyResources(this.groupControlProfiles, "groupControlProfiles");
            this.helpTopicProvider.SetHelpFile(this.groupControlProfiles, "");
            this.helpTopicProvider.SetHelpTopic(this.groupControlProfiles, "");
            this.groupControlProfiles.Name = "groupControlProfiles";
            this.toolTip.SetSuperTip(this.groupControlProfiles, null);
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
            this.baseGridControlProfiles.ShowPreview = false;
            this.baseGridControlProfiles.ShowRowState = false;
            this.toolTip.SetSuperTip(this.baseGridControlProfiles, null);
            this.baseGridControlProfiles.UseEmbeddedNavigator = false;
            // 
            // groupControlUsers
            // 
            this.groupControlUsers.Controls.Add(this.baseGridControlUsers);
            resources.ApplyResources(this.groupControlUsers, "groupControlUsers");
            this.helpTopicProvider.SetHelpFile(this.groupControlUsers, "");
            this.helpTopicProvider.SetHelpTopic(this.groupControlUsers, "");
            this.groupControlUsers.Name = "groupControlUsers";
            this.toolTip.SetSuperTip(this.groupControlUsers, null);
            // 
            // baseGridControlUsers
            // 
            this.baseGridControlUsers.AllowCardView = true;
            this.baseGridControlUsers.AllowCompare = false;
            this.baseGridControlUsers.AllowDeleteRow = true;
            this.baseGridControlUsers.AllowFilter = SettingOverride.True;
            this.baseGridControlUsers.AllowFooter = SettingOverride.True;
            this.baseGridControlUsers.AllowGridView = true;
            this.baseGridControlUsers.AllowGroup = SettingOverride.False;
            this.baseGridControlUsers.AllowInsertRow = true;
            this.baseGridControlUsers.AllowOpenAsChart = false;
            this.baseGridControlUsers.AllowOpenInPivotGrid = false;
            this.baseGridControlUsers.AllowOpenInReportDesigner = false;
            this.baseGridControlUsers.AllowOpenInTableBrowser = false;
            this.baseGridControlUsers.AllowPreview = false;
            this.baseGridControlUsers.AllowSaveToXSD = true;
            this.baseGridControlUsers.AllowSort = SettingOverride.True;
            resources.ApplyResources(this.baseGridControlUsers, "baseGridControlUsers");
            this.baseGridControlUsers.AutoBestFit = SettingOverride.True;
            this.baseGridControlUsers.AutoPopulateColumns = true;
            this.baseGridControlUsers.AutoValidate = AutoValidate.Disable;
            this.baseGridControlUsers.ColumnAutoWidth = true;
            this.baseGridControlUsers.ColumnHints = false;
            this.baseGridControlUsers.CommitButtonBatchPanel = SettingOverride.False;
            this.baseGridControlUsers.Connection = null;
            this.baseGridControlUsers.DataSource = null;
            this.baseGridControlUsers.DisposeOldSource = false;
            this.baseGridControlUsers.Editable = true;
            this.baseGridControlUsers.ForceReadAll = false;
            this.baseGridControlUsers.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.baseGridControlUsers, "");
            this.helpTopicProvider.SetHelpTopic(this.baseGridControlUsers, "");
            this.baseGridControlUsers.Name = "baseGridControlUsers";
            this.baseGridControlUsers.ShowBatchPanel = SettingOverride.False;
            this.baseGridControlUsers.ShowContextMenu = false;
            this.baseGridControlUsers.ShowLineNumbers = false;
            this.baseGridControlUsers.ShowNavigatorPanel = SettingOverride.False;
            this.baseGridControlUsers.ShowNavigatorPanelEditButtons = false;
            this.baseGridControlUsers.ShowPreview = false;
            this.baseGridControlUsers.ShowRowState = false;
            this.toolTip.SetSuperTip(this.baseGridControlUsers, null);
            this.baseGridControlUsers.UseEmbeddedNavigator = false;
            // 
            // baseSplitterControl
            // 
            this.baseSplitterControl.AnimationDelay = 20;
            this.baseSplitterControl.AnimationStep = 20;
            this.baseSplitterControl.BorderStyle3D = Border3DStyle.Flat;
            this.baseSplitterControl.CollapseEnabled = true;
            this.baseSplitterControl.Control1 = this.groupControlUsers;
            this.baseSplitterControl.Control2 = this.groupControlProfiles;
            this.baseSplitterControl.ControlHost = this;
            this.baseSplitterControl.ControlToHide = this.groupControlProfiles;
            resources.ApplyResources(this.baseSplitterControl, "baseSplitterControl");
            this.baseSplitterControl.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterControl, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterControl, "");
            this.baseSplitterControl.HotColor = Color.Lavender;
            this.baseSplitterControl.Name = "baseSplitterControl";
            this.toolTip.SetSuperTip(this.baseSplitterControl, null);
            this.baseSplitterControl.TabStop = false;
            this.baseSplitterControl.UseAnimations = false;
            this.baseSplitterControl.VisualStyle = VisualStyles.Mozilla;
            // 
            // DBMailSecurityControl
            // 
            this.Controls.Add(this.groupControlUsers);
            this.Controls.Add(this.baseSplitterControl);
            this.Controls.Add(this.groupControlProfiles);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.MinimumSize = new Size(498, 434);
            this.Name = "DBMailSecurityControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            ((ISupportInitialize)(this.groupControlProfiles)).EndInit();
            this.groupControlProfiles.ResumeLayout(false);
            ((ISupportInitialize)(this.groupControlUsers)).EndInit();
            this.groupControlUsers.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region UI Methods
        /// <summary>
        /// Subscribes before loading data. Each call adds another FocusedRowChanged subscription,
        /// so after repeated calls the handler runs once per call on each focus change.
        /// </summary>
        public void Activate(DataTable dtUsers, Dictionary<SqlBinary, DataTable> dicsqlbindtUsersProfilesData)
        {
            SubscribeEventHandlers();
            RefreshControl(dtUsers, dicsqlbindtUsersProfilesData);
        }
        #endregion

        #region Instance Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DataTable Users
        {
            get
            {
                // Before the first Activate the grid's DataSource is not a DataView, so the cast
                // or the Table access fails.
                return ((DataView)baseGridControlUsers.DataSource).Table;
            }
            private set
            {
                // Wraps the table in a new DataView, so the grid sorts and filters the view while
                // the getter returns the underlying table.
                baseGridControlUsers.DataSource = new DataView(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Dictionary<SqlBinary, DataTable> UsersProfiles
        {
            get { return dicsqlbindtUsersProfiles; }
            private set
            {
                dicsqlbindtUsersProfiles = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTable ProfilesList
        {
            // Master list of all profiles. When it is null, the focus handler shows a user's own
            // table without merging.
            get { return dtProfiles; }
            set
            {
                dtProfiles = value;
            }
        }

        public string LinkedIdColumnName
        {
            // Returns the FieldName of the grid column at the stored index, or an empty string
            // while the index is unset or the grid has no view.
            get
            {
                string sRetVal = string.Empty;
                if ((baseGridControlUsers != null) && (nLinkedIdColumnNumber >= 0))
                {
                    GridView gvGridViewUsers = (GridView)baseGridControlUsers.CurrentView;
                    if (gvGridViewUsers != null)
                    {
                        sRetVal = gvGridViewUsers.Columns[nLinkedIdColumnNumber].FieldName;
                    }
                }
                return sRetVal;
            }
            // Stores the index of the grid column whose FieldName matches; an unknown name leaves
            // the previous index unchanged.
            set
            {
                if (baseGridControlUsers != null)
                {
                    GridView gvGridViewUsers = (GridView)baseGridControlUsers.CurrentView;
                    if (gvGridViewUsers != null)
                    {
                        GridColumn gcCheckedInfoColumn = gvGridViewUsers.Columns.ColumnByFieldName(value);
                        if (gcCheckedInfoColumn != null)
                        {
                            nLinkedIdColumnNumber = gvGridViewUsers.Columns.IndexOf((GridColumn)gcCheckedInfoColumn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as LinkedIdColumnName, over the name column of the users grid.
        /// </summary>
        public string NameColumnName
        {
            get
            {
                string sRetVal = string.Empty;
                if ((baseGridControlUsers != null) && (nNameColumnNumber >= 0))
                {
                    GridView gvGridViewUsers = (GridView)baseGridControlUsers.CurrentView;
                    if (gvGridViewUsers != null)
                    {
                        sRetVal = gvGridViewUsers.Columns[nNameColumnNumber].FieldName;
                    }
                }
                return sRetVal;
            }
            set
            {
                if (baseGridControlUsers != null)
                {
                    GridView gvGridViewUsers = (GridView)baseGridControlUsers.CurrentView;
                    if (gvGridViewUsers != null)
                    {
                        GridColumn gcNameColumn = gvGridViewUsers.Columns.ColumnByFieldName(value);
                        if (gcNameColumn != null)
                        {
                            nNameColumnNumber = gvGridViewUsers.Columns.IndexOf((GridColumn)gcNameColumn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern over the profiles grid. Its index is also used on DataRows in the focus
        /// handler, so the grid and table column orders must agree.
        /// </summary>
        public string ProfileNameColumnName
        {
            get
            {
                string sRetVal = string.Empty;
                if ((baseGridControlProfiles != null) && (nProfileNameColumnNumber >= 0))
                {
                    GridView gvGridViewProfiles = (GridView)baseGridControlProfiles.CurrentView;
                    if (gvGridViewProfiles != null)
                    {
                        sRetVal = gvGridViewProfiles.Columns[nProfileNameColumnNumber].FieldName;
                    }
                }
                return sRetVal;
            }
            set
            {
                if (baseGridControlProfiles != null)
                {
                    GridView gvGridViewProfiles = (GridView)baseGridControlProfiles.CurrentView;
                    if (gvGridViewProfiles != null)
                    {
                        GridColumn gcCheckedInfoColumn = gvGridViewProfiles.Columns.ColumnByFieldName(value);
                        if (gcCheckedInfoColumn != null)
                        {
                            nProfileNameColumnNumber = gvGridViewProfiles.Columns.IndexOf((GridColumn)gcCheckedInfoColumn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern over the access-flag column of the profiles grid.
        /// </summary>
        public string ProfileHasAccessColumnName
        {
            get
            {
                string sRetVal = string.Empty;
                if ((baseGridControlProfiles != null) && (nProfileHasAccessColumnNumber >= 0))
                {
                    GridView gvGridViewProfiles = (GridView)baseGridControlProfiles.CurrentView;
                    if (gvGridViewProfiles != null)
                    {
                        sRetVal = gvGridViewProfiles.Columns[nProfileHasAccessColumnNumber].FieldName;
                    }
                }
                return sRetVal;
            }
            set
            {
                if (baseGridControlProfiles != null)
                {
                    GridView gvGridViewProfiles = (GridView)baseGridControlProfiles.CurrentView;
                    if (gvGridViewProfiles != null)
                    {
                        GridColumn gcCheckedInfoColumn = gvGridViewProfiles.Columns.ColumnByFieldName(value);
                        if (gcCheckedInfoColumn != null)
                        {
                            nProfileHasAccessColumnNumber = gvGridViewProfiles.Columns.IndexOf((GridColumn)gcCheckedInfoColumn);
                        }
                    }
                }
            }
        }
        #endregion
      
        #region UI Methods
        /// <summary>
        /// Strips the merge prefix from every stored table so the next visit merges again from the
        /// current ProfilesList, then rebuilds the view for the user who is focused now.
        /// </summary>
        public void ResetBuiltFlagToAllProfiles()
        {
            if (!bAllProfilesDataSourcesReset)
            {
                foreach (var kvpUsersProfile in dicsqlbindtUsersProfiles)
                {
                    // Tables that were never merged or are null are skipped; only prefixed names
                    // are trimmed.
                    if ((kvpUsersProfile.Value != null) && kvpUsersProfile.Value.TableName.StartsWith(csFilledProfilesDataSourcePrefix, StringComparison.Ordinal))
                    {
                        kvpUsersProfile.Value.TableName = kvpUsersProfile.Value.TableName.Substring(csFilledProfilesDataSourcePrefix.Length);
                    }
                }
                bAllProfilesDataSourcesReset = true;
                RefreshProfilesView();
            }
        }
        #endregion

        #region Instance Methods

        /// <summary>
        /// Reruns the focus handler for the current user. The handler ignores its sender and event
        /// args and reads the users grid's focus itself, so passing the profiles view and its
        /// handle here has no effect on the result.
        /// </summary>
        private void RefreshProfilesView()
        {
            GridView gvGridViewUsers = (GridView)baseGridControlProfiles.CurrentView;
            FocusedRowChangedEventArgs eFocusedRowChanged = new FocusedRowChangedEventArgs(gvGridViewUsers.FocusedRowHandle, gvGridViewUsers.FocusedRowHandle);
            OnUsers_FocusedRowChanged(gvGridViewUsers, eFocusedRowChanged);
        }
      
        /// <summary>
        /// Indexes are resolved from the raw tables before the grids are bound; RefreshGridUsers
        /// then needs them to hide the id column and lock the name column.
        /// </summary>
        private void RefreshControl(DataTable dtUsers, Dictionary<SqlBinary, DataTable> dicsqlbindtUsersProfilesData)
        {
            InitializeColumnsNumbersUsers(dtUsers);
            InitializeColumnsNumbersProfiles(dicsqlbindtUsersProfilesData);
            UsersProfiles = dicsqlbindtUsersProfilesData;
            Users = dtUsers;
            RefreshGridUsers();
        }
      
        private void SubscribeEventHandlers()
        {
            GridView gvGridViewUsers = (GridView)baseGridControlUsers.CurrentView;
            gvGridViewUsers.FocusedRowChanged += OnUsers_FocusedRowChanged;
        }
        
        /// <summary>
        /// Finds the focused user's profile table, merges it with ProfilesList if not yet built,
        /// and binds it to the profiles grid. Without a linked id column nothing can be looked up,
        /// so it returns at once.
        /// </summary>
        private void OnUsers_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            DataTable dtProfileDataView = null;
            if (nLinkedIdColumnNumber < 0)
            {
                return;
            }

            GridView gvGridViewUsers = (GridView)baseGridControlUsers.CurrentView;
            // Group rows and other negative handles are ignored. The new-item row is let through,
            // and GetCellValue returns SqlBinary.Null for it, so that row gets its own entry under
            // SqlBinary.Null.
            if ((gvGridViewUsers.FocusedRowHandle < 0) && (gvGridViewUsers.FocusedRowHandle != GridControl.NewItemRowHandle))
            {
                return;
            }
            SqlBinary sqlbinRowsetID = GetCellValue(gvGridViewUsers, nLinkedIdColumnNumber, gvGridViewUsers.FocusedRowHandle);

            // A user with no entry gets a Clone of the template: same columns but no rows. It is
            // stored under the user's id so later visits reuse it.
            if (!UsersProfiles.TryGetValue(sqlbinRowsetID, out dtProfileDataView))
            {
                if (UsersProfiles.TryGetValue(TemplateDataSourceID, out dtProfileDataView))
                {
                    dtProfileDataView = dtProfileDataView.Clone();
                    UsersProfiles.Add(sqlbinRowsetID, dtProfileDataView);
                }
            }
            // Merges only when the table exists, the master list and access column are known, and
            // the table has no merge prefix yet.
            if ((dtProfileDataView != null) && (ProfilesList != null) && (nProfileHasAccessColumnNumber >= 0) && !dtProfileDataView.TableName.StartsWith(csFilledProfilesDataSourcePrefix, StringComparison.Ordinal))
            {
                // Starts from a full copy of the master list, so every profile appears and only
                // rows the user has access to are overwritten. Example: the list holds A, B and C
                // and the user's table has A true and C false; the result shows A with the user's
                // values, while B and C keep the master values.
                DataTable dtMergerdProfilesView = ProfilesList.Copy();
                dtMergerdProfilesView.BeginLoadData();
                try
                {
                    foreach (DataRow drCurrentProfile in dtProfileDataView.Rows)
                    {
                        object oHasAccess = drCurrentProfile[nProfileHasAccessColumnNumber];
                        // Blank and false flags are skipped, so only granted profiles override the
                        // master rows.
                        if ((!DoeUtils.IsBlankValue(oHasAccess) && (bool)oHasAccess))
                        {
                            // LoadDataRow updates the row whose primary key matches the profile
                            // name, or adds a new row when none matches, and returns that row.
                            DataRow drMergerdProfile = dtMergerdProfilesView.LoadDataRow(new[] { drCurrentProfile[nProfileNameColumnNumber] }, LoadOption.OverwriteChanges);
                            for (int i = 0; i < dtMergerdProfilesView.Columns.Count; i++)
                            {
                                // Copies by column index, so the user's table must share the
                                // master list's column order. Read-only columns and the key column
                                // are left as loaded.
                                if (!dtMergerdProfilesView.Columns[i].ReadOnly && (i != nProfileNameColumnNumber))
                                {
                                    drMergerdProfile[i] = drCurrentProfile[i];
                                }
                            }
                        }
                    }
                }
                finally
                {
                    dtMergerdProfilesView.EndLoadData();
                }
                // Prefixing the name marks the table as built so later focus changes show it as is
                // instead of merging again.
                dtMergerdProfilesView.TableName = csFilledProfilesDataSourcePrefix + dtMergerdProfilesView.TableName;
                // Accepting changes makes the merged values the unchanged baseline, so they do not
                // appear as user edits.
                dtMergerdProfilesView.AcceptChanges();
                UsersProfiles[sqlbinRowsetID] = dtMergerdProfilesView;
                dtProfileDataView = dtMergerdProfilesView;
                bAllProfilesDataSourcesReset = false;
            }
            // The DataSource may be null here when neither the user's entry nor the template
            // exists.
            baseGridControlProfiles.DataSource = dtProfileDataView;
            {
                GridView gvGridViewProfiles = (GridView)baseGridControlProfiles.CurrentView;
                // Reset row handle when data source change and view and data table not become consist
                if ((gvGridViewProfiles.FocusedRowHandle >= 0) && (gvGridViewProfiles.RowCount <= 0))
                {
                    // Equals int.MinValue; a negative handle clears a focus left on a row that the
                    // new, empty source no longer has.
                    gvGridViewProfiles.FocusedRowHandle = unchecked((int)0x80000000);
                }
                if (baseGridControlProfiles.DataSource != null)
                {
                    RefreshGridProfiles();
                }
            }
        }

        private void InitializeColumnsNumbersUsers(DataTable dtUsers)
        {
            if (nLinkedIdColumnNumber < 0)
            {
                nLinkedIdColumnNumber = dtUsers.Columns.IndexOf(csLinkedIdColumnName);
            }
            if (nNameColumnNumber < 0)
            {
                nNameColumnNumber = dtUsers.Columns.IndexOf(csNameColumnName);
            }
        }

        private void InitializeColumnsNumbersProfiles(Dictionary<SqlBinary, DataTable> dicsqlbindtUsersProfilesData)
        {
            DataTable dtProfileDataView = dicsqlbindtUsersProfilesData[TemplateDataSourceID];
            if (nProfileHasAccessColumnNumber < 0)
            {
                nProfileHasAccessColumnNumber = dtProfileDataView.Columns.IndexOf(csProfileHasAccessColumnNumber);
            }
            if (nProfileNameColumnNumber < 0)
            {
                nProfileNameColumnNumber = dtProfileDataView.Columns.IndexOf(csProfileNameColumnNumber);
            }
        }

        private void RefreshGridUsers()
        {
            GridView gvGridView = (GridView)baseGridControlUsers.CurrentView;
            gvGridView.OptionsSelection.MultiSelect = false;
            GridColumn gcColumnWithLinkedID = gvGridView.Columns[nLinkedIdColumnNumber];
            gcColumnWithLinkedID.Visible = false;
            GridColumn gcColumnWithNames = gvGridView.Columns[nNameColumnNumber];
            gcColumnWithNames.OptionsColumn.ReadOnly = true;
        }
        /// <summary>
        /// Applies a single shared check editor to every boolean column: null displays grayed,
        /// false unchecked, true checked. It also locks the profile-name column so only the flags
        /// can be edited.
        /// </summary>
        private void RefreshGridProfiles()
        {
            GridView gvGridView = (GridView)baseGridControlProfiles.CurrentView;
            gvGridView.OptionsSelection.MultiSelect = false;

            if (repositoryItemCheckEdit == null)
            {
                repositoryItemCheckEdit = new RepositoryItemCheckEdit();
                repositoryItemCheckEdit.ValueGrayed = null;
                repositoryItemCheckEdit.ValueUnchecked = false;
                repositoryItemCheckEdit.ValueChecked = true;
            }
            foreach (GridColumn gcCheckBoxColumn in gvGridView.Columns)
            {
                if (gcCheckBoxColumn.ColumnType == typeof(bool))
                {
                    gcCheckBoxColumn.ColumnEdit = repositoryItemCheckEdit;
                }
            }
            GridColumn gcColumnWithProfilesNames = gvGridView.Columns[nProfileNameColumnNumber];
            gcColumnWithProfilesNames.OptionsColumn.ReadOnly = true;
        }
        /// <summary>
        /// Returns SqlBinary.Null for negative row handles. For data rows it reads the underlying
        /// DataRow by column index, so that cell must hold a SqlBinary or the cast throws.
        /// </summary>
        private SqlBinary GetCellValue(GridView gridView, int nColumnNumber, int nRowHandle)
        {
            SqlBinary sqlbinRetVal = SqlBinary.Null;
            if (nRowHandle >= 0)
            {
                DataRow drLinkedIdRow = ((DataRowView)gridView.GetRow(nRowHandle)).Row;
                sqlbinRetVal = (SqlBinary)drLinkedIdRow[nColumnNumber];
            }
            return sqlbinRetVal;
        }
        #endregion
    }
}
