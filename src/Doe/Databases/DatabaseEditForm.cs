/*
 * Drives a tabbed dialog that creates, copies or alters a SQL Server database, keeping all edited
 * state in one lazily built DatabaseSqlObject whose PropertiesTarget, ContainmentTarget and
 * FilestreamTarget feed the General, Filegroups and Options pages. Initialize must run before the
 * form is used: it builds the target properties, fills the header and grids, decides which
 * controls a system database may edit, and subscribes the handlers that Dispose later removes.
 * Page switches go through ActivatePage, which enables only the selected page and runs the General
 * or Filegroups setup at most once per form, tracked in a bit vector. GetScript copies the owner,
 * validates through CheckForErrors and, only when no error was found, fills the script through the
 * SQL object and adds notifications for the database and its filegroups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quest.Toad;
using Quest.Toad.Db;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.PartitionSchemes;
using Quest.Toad.SqlServer.Trl.Server;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using EnumExtensions = Quest.Toad.Util.EnumExtensions;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    #region " Class DatabaseEditForm "

    /// <summary>
    /// Form for creating and altering databases
    /// </summary>
    public sealed class DatabaseEditForm : SqlServerDoeForm
    {
        #region " Fields "

        # region " { Constants "

        /// <summary>
        /// These strings are the keys looked up in the system-database editability table built by
        /// IsEditableMemberSystemDB. Because both the table and the Initialize calls use these
        /// constants, renaming a SetEditable method changes both places together.
        /// </summary>
        public const string SetEditableFilesGrid_MethodName = nameof(SetEditableFilesGrid);
        public const string SetEditableOwnerName_MethodName = nameof(SetEditableOwnerName);
        public const string SetEditableContainmentStatus_MethodName = nameof(SetEditableContainmentStatus);
        public const string SetEditableFileGroupsGrid_MethodName = nameof(SetEditableFileGroupsGrid);

        /// <summary>
        /// Values are cast from the base form's PageIndex and used as indexes into SelectPageList,
        /// so they must follow the order in which pages are listed: General, Filegroups, Options
        /// and ExtendedProperties are added to Pages in that order.
        /// </summary>
        private enum PageIndexID
        {
            None = -1,
            General = 0,
            Filegroups = 1,
            Options = 2,
            ExtendedProperties = 3,
            SheduleJob = 4,
            Script = 5
        }

        /// <summary>
        /// ConvertFrom yields only None, General or Filegroups; their values 0, 1 and 2 are used
        /// directly as BitVector32 masks in OnPageActivated.
        /// </summary>
        [Flags]
        private enum PageIndexIDFlags
        {
            None = 0,
            General = 1,
            Filegroups = 2,
            Options = 4,
            ExtendedProperties = 8,
            SheduleJob = 2 * ExtendedProperties,
            Script = General + SheduleJob
        }

        #endregion " } Constants "

        # region " { Fields "

        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
        private Quest.Toad.Doe.Base.DoePageControl pageOptions;
        private DevExpress.XtraEditors.ComboBoxEdit comboOwner;
        private DevExpress.XtraEditors.ComboBoxEdit comboContainment;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid propgridContainment;
        private DevExpress.XtraEditors.TextEdit textName;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid gridOptions;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private Quest.Toad.Doe.Base.DoePageControl pageFilegroups;
        private Quest.Toad.Doe.Base.DoePageControl pageExtendedProperties;
        private FileGroupsControl fileGroups;
        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl baseSplitterControl1;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid propgridFilestream;
        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl baseSplitterFilestream;
        private FileGroupsControl fileGroupsFileStream;
        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl baseSplitterGeneral;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl DOEHeaderControl;
        private DatabaseFilesEditControl databaseFilesEditControl;

        /// <summary>
        /// Created on first read of SqlObject, using Trl and ActionType, so it must not be read
        /// before those are set.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Databases.DatabaseSqlObject _dbSqlObject;

        /// <summary>
        /// Holds one bit per page whose one-time activation handler has already run; it starts with
        /// every bit clear.
        /// </summary>
        private System.Collections.Specialized.BitVector32 _bv32PagesActivated =
            new System.Collections.Specialized.BitVector32(0);

        /// <summary>
        /// Cached partition scheme names for an existing database; filled on first read of
        /// PartitionSchemes and never refreshed afterwards.
        /// </summary>
        private System.Collections.Generic.List<DBObjectIDStruct> _lstPartitionSchemes = null;

        private System.ComponentModel.IContainer components = null;

        private ExtendedPropertiesControl extendedPropertiesControl;

        /// <summary>
        /// Resolved once in Initialize from the database location and connection, then handed to
        /// the extended properties control.
        /// </summary>
        Quest.Toad.SqlServer.Doe.Common.Enums.EnumCollationComparisonStyle _enumCollationComparisonStyle =
            Quest.Toad.SqlServer.Doe.Common.Enums.EnumCollationComparisonStyle.None;

        private Quest.Toad.Doe.Base.DoePageControl _firstActivePage;

        /// <summary>
        /// Remembers whether propgridFilestream was last made visible; null until
        /// SetVisibleNonTransactAccess first reads the control's own Visible value.
        /// </summary>
        Nullable<bool> _bn_Visible_propgridFilestream = null;

        /// <summary>
        /// Receives the control that the header creates for the Name row; CheckForErrors anchors
        /// name errors and their error icon to it.
        /// </summary>
        Control _cntlMissingNameExceptionPlace = null;

        /// <summary>
        /// Shared by every instance of the form: one lookup per platform from system database name
        /// to the SetEditable method names allowed for it.
        /// </summary>
        private static System.Collections.Generic.Dictionary<SSSqlPlatforms,
            ILookup<string, string>>
            s_dicHashSetDicEditableMembers =
                null;

        /// <summary>
        /// Bounds saved when the filestream property grid is hidden, so a later show can try to
        /// restore them; both stay empty rectangles until the first hide.
        /// </summary>
        private Rectangle _rect_Bounds_baseSplitterFilestream;
        private Rectangle _rect_Bounds_propgridFilestream;

        #endregion " } Fields "

        #endregion //" Fields "

        #region " Construction "

        public DatabaseEditForm()
        {
            // Designer setup must come first because InitializeComponentOwn works on controls it
            // creates.
            InitializeComponent();
            InitializeComponentOwn();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before the container disposes its components so no event
                // reaches a disposed control.
                UnsubscribeEventHandlers();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes a grid column editable or read-only and switches off filtering, grouping, moving
        /// and merging while still allowing resizing.
        /// </summary>
        static void SetColumnOptions(DevExpress.XtraGrid.Columns.GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMove = false;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
        }

        void InitializeComponentOwn()
        {
            // The UI stays disabled until the General page is first activated, where
            // OnGeneralActivated calls EnableUI.
            DisableUI();

            this.AllowEditSystemObject = true;

            helpTopicProvider.SetHelpFile(this.pageExtendedProperties, "TS20.chm");
            helpTopicProvider.SetHelpTopic(this.pageExtendedProperties, "Define_Extended_Properties.htm");

            // Set help topic and help file for dynamically created page
            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, @"Database_Browser/SQL_Script.htm");
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The Name row passes back the control that hosts textName, stored for error anchoring
            // in CheckForErrors.
            this.DOEHeaderControl.Add(Global.GetString(typeof(DatabaseEditForm), "O&wner:"),
                comboOwner);
            this.DOEHeaderControl.Add(Global.GetString(typeof(DatabaseEditForm), "&Name:"),
                textName, out _cntlMissingNameExceptionPlace);

            DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Database);

            // Properties must be built before the files control is initialised and before any read
            // of PropertiesTarget below.
            InitializeProperties();
            databaseFilesEditControl.Init(Trl, ActionType, SqlObject);

            if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
            {
                // Both create modes take the original snapshot from the target's initial
                // properties and prefill the name from the parser's schema; only plain Create
                // unlocks the name box. Setting textName.Text fires textName_TextChanged, which
                // pushes the name into the target properties.
                SqlObject.PropertiesOriginal = SqlObject.PropertiesTarget.InitialProperties;
                textName.Text = Trl.Parser.Schema;

                if (ActionType == EnumActionType.Create)
                    textName.Enabled = true;
            }
            else
            {
                textName.Text = SqlObject.PropertiesTarget.DatabaseName;
            }

            // Called after InitializeProperties because IsEditableMember reads SystemObject and
            // ObjectId from the now-built target properties.
            this.SetEditableFilesGrid(this.IsEditableMember(SetEditableFilesGrid_MethodName));
            this.SetEditableOwnerName(this.IsEditableMember(SetEditableOwnerName_MethodName));
            this.SetEditableContainmentStatus(this.IsEditableMember(SetEditableContainmentStatus_MethodName));
            this.SetEditableFileGroupsGrid(this.IsEditableMember(SetEditableFileGroupsGrid_MethodName));

            comboOwner.Properties.Items.AddRange(SqlObject.PropertiesTarget.Logins);
            string sOwnerNameCur = SqlObject.PropertiesTarget.Owner;
            // BinarySearch needs Logins sorted under the same case-insensitive comparer. When the
            // owner is found, the list's own spelling is used so that SelectedItem matches an
            // existing item; a negative index leaves the owner string as stored.
            int iOwnerIndex = SqlObject.PropertiesTarget.Logins.BinarySearch(SqlObject.PropertiesTarget.Owner,
                StringComparer.InvariantCultureIgnoreCase);
            if (iOwnerIndex >= 0)
            {
                sOwnerNameCur = SqlObject.PropertiesTarget.Logins[iOwnerIndex];
            }

            comboOwner.SelectedItem = sOwnerNameCur;

            gridOptions.SelectedObject = SqlObject.PropertiesTarget;
            this.fileGroups.Initialize(SqlObject.PropertiesTarget, false,
                false);

            // Filestream filegroups are offered only when the target has a Trl and the server
            // major version is 10 or higher; otherwise the filestream grid and its splitter are
            // hidden and the regular filegroups grid fills the page.
            bool bAvailable_FileStream =
                !(SqlObject.PropertiesTarget.Trl is null) &&
                !(SqlObject.PropertiesTarget.Trl.Connection.Version.Major < 10);
            if (bAvailable_FileStream)
            {
                this.fileGroupsFileStream.Initialize(SqlObject.PropertiesTarget, true,
                    SqlObject.PropertiesTarget.FileStreamEnabled);
            }
            else
            {
                this.baseSplitterControl1.Visible = false;
                this.fileGroupsFileStream.Hide();
                this.fileGroups.Dock = DockStyle.Fill;
            }

            // The extended properties control is created here rather than in the designer code, so
            // it is null until Initialize runs; UnsubscribeEventHandlers checks for that.
            this.extendedPropertiesControl = new ExtendedPropertiesControl();
            this.pageExtendedProperties.Controls.Add(this.extendedPropertiesControl);
            this.extendedPropertiesControl.Dock = DockStyle.Fill;

            if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
            {
                _enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(this.Trl.Location, this.Connection);
            }

            this.extendedPropertiesControl.ComparisonStyle = _enumCollationComparisonStyle;

            // A plain Create has no existing database whose extended properties could be read, so
            // the control is initialised only for the other actions.
            if (this.ActionType != EnumActionType.Create)
            {
                extendedPropertiesControl.Initialize(ActionType, ExtendedPropsObjectInfo.GetDatabaseInfo(this.SqlObject.PropertiesTarget.DatabaseName),
                        new DatabaseExtendedPropertiesTrl(this.Trl.Location + @"/EXTENDEDPROPERTIES", Connection));
            }

            // Enable auto commit on SQL Server 2000
            if (Connection.Version.Major < 9)
            {
                // GetScript later overwrites AutoCommit from IsMustRunWithoutTransaction, so this
                // value matters only until a script is generated.
                this.AutoCommit = true;
            }

            // Add "Server Properties Advanced" command
            if (Connection.Version.Major > 9)
            {
                // The extra bar button appears on the Filegroups page only when the server major
                // version is above 9.
                DevExpress.XtraBars.BarButtonItem srvProp = new DevExpress.XtraBars.BarButtonItem();
                srvProp.ImageIndex = 763;
                srvProp.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
                srvProp.Caption = Global.GetString(typeof(DatabaseEditForm),
                    "Server Properties");
                srvProp.Hint = Global.GetString(typeof(DatabaseEditForm),
                    "Open SQL Server Properties");
                srvProp.ItemClick += srvProp_ItemClick;
                this.pageFilegroups.AddBarItem(srvProp);
            }

            // The page-change handler is attached only after all controls are filled, so
            // ActivatePage never runs against a half-built form.
            ActivePageChanged += OnActivePageChanged_NotInherited;

            SubscribeEventHandlers();
        }


        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // In both create modes the whole prefilled name is selected so typing replaces it.
            if (ActionType == EnumActionType.CreateLike || ActionType == EnumActionType.Create)
            {
                this.textName.Focus();
                textName.SelectionStart = 0;
                textName.SelectionLength = textName.Text.Length;
            }
        }

        #endregion //" Construction "

        #region " Properties "
        
        /// <summary>
        /// For Create, a throwaway set of new-database properties supplies the default owner and
        /// file list, while everything else is copied from the model database's properties read in
        /// CreateLike mode; the name is then cleared and the action reset to Create. PostInitialize
        /// receives false only for plain Create.
        /// </summary>
        private void InitializeProperties()
        {
            if (ActionType == EnumActionType.Create)
            {
                DatabaseProperties tempProperties = new DatabaseProperties(this.Trl, EnumActionType.Create, false);
                string currentOwner = tempProperties.Owner;

                SqlObject.PropertiesTarget = new DatabaseProperties(
                    DatabaseTrl.GetModelDBTrl(Trl.Connection), EnumActionType.CreateLike, false);

                SqlObject.PropertiesTarget.DatabaseName = String.Empty;
                SqlObject.PropertiesTarget.Owner = currentOwner;
                SqlObject.PropertiesTarget.ActionType = EnumActionType.Create;
                SqlObject.PropertiesTarget.Files = tempProperties.Files;
            }

            SqlObject.PostInitialize(Trl.Connection, ActionType != EnumActionType.Create);
        }

        /// <summary>
        /// Shows the containment selector only on platforms reported as 2012 or later. The
        /// selection is set before the change handler is attached, so the initial value does not
        /// trigger ContainmentStatus_SelectedValueChanged.
        /// </summary>
        private void SetVisibleContainmentAll()
        {
            SuspendLayout();
            bool bVisible = SSPlatforms.Is2012OrLater;
            this.comboContainment.Visible = bVisible;
            if (bVisible)
            {
                this.DOEHeaderControl.Add(Global.GetString(typeof(DatabaseEditForm), "&Containment:"),
                    comboContainment);
                this.comboContainment.Properties.Items.AddRange(ContainmentStatuses);
                comboContainment.SelectedItem = (SqlObject.ContainmentTarget.ContainmentStatus).GlobalizedName();

                this.comboContainment.SelectedValueChanged += ContainmentStatus_SelectedValueChanged;
            }
            SetVisibleContainment();
            ResumeLayout();
        }

        /// <summary>
        /// The containment property grid and its splitter show only when the platform supports
        /// containment and the current status is not None.
        /// </summary>
        private void SetVisibleContainment()
        {
            SuspendLayout();
            bool bVisible =
                SSPlatforms.Is2012OrLater && SqlObject.ContainmentTarget.ContainmentStatus != EnumDatabaseContainmentStatus.None;
            this.propgridContainment.Visible = bVisible;
            this.baseSplitterGeneral.Visible = bVisible;
            ResumeLayout();
        }

        private static string[] s_asContainmentStatuses = null;

        /// <summary>
        /// Names are built once and cached in a static array; their position must match
        /// Enum.GetValues order, which ContainmentStatus_SelectedValueChanged relies on.
        /// </summary>
        private static string[] ContainmentStatuses
        {
            get
            {
                if (s_asContainmentStatuses == null)
                {
                    s_asContainmentStatuses = EnumExtensions.GlobalizedNames(typeof(EnumDatabaseContainmentStatus));
                }
                return s_asContainmentStatuses;
            }
        }
        
        /// <summary>
        /// Maps the chosen display name back to the enum by position in ContainmentStatuses. A name
        /// that is not in that list gives index -1, and the array access then throws.
        /// </summary>
        private void ContainmentStatus_SelectedValueChanged(object sender, EventArgs e)
        {
            string sContainmentStatusName = (string)comboContainment.SelectedItem;
            EnumDatabaseContainmentStatus[] aSTypes = (EnumDatabaseContainmentStatus[])Enum.GetValues(typeof(EnumDatabaseContainmentStatus));
            this.SqlObject.ContainmentTarget.ContainmentStatus =
                aSTypes[Array.FindIndex(ContainmentStatuses, sPar => sPar == sContainmentStatusName)];
            SetVisibleContainment();
        }

        /// <summary>
        /// Moves the filestream property grid in or out of the Filegroups layout when its required
        /// visibility differs from the remembered one, all under one suspended layout that finally
        /// resumes even on an exception.
        /// </summary>
        private void SetVisibleNonTransactAccess()
        {
            this.SuspendLayout();

            try
            {
                bool bVisible_Filestream = SSPlatforms.Is2012OrLater;
                if (bVisible_Filestream && this.propgridFilestream.SelectedObject is null)
                {
                    this.propgridFilestream.SelectedObject = SqlObject.FilestreamTarget;
                }

                if (!_bn_Visible_propgridFilestream.HasValue)
                {
                    _bn_Visible_propgridFilestream = this.propgridFilestream.Visible;
                }

                // Showing needs a change from hidden to supported; hiding needs a change from
                // shown to unsupported. If neither applies, the layout is left untouched.
                bool bMustMove_FromFileGroupsFileStreamTo_propgridFilestream =
                        _bn_Visible_propgridFilestream.Value == false && bVisible_Filestream;
                if (bMustMove_FromFileGroupsFileStreamTo_propgridFilestream)
                {
                    this.baseSplitterControl1.Control1 = this.propgridFilestream;
                }

                bool bMustMove_FromPropgBack_ToFileGroupsFileStream =
                    _bn_Visible_propgridFilestream.Value && bVisible_Filestream == false;

                if (bMustMove_FromFileGroupsFileStreamTo_propgridFilestream ||
                    bMustMove_FromPropgBack_ToFileGroupsFileStream)
                {
                    _bn_Visible_propgridFilestream = bVisible_Filestream;
                    if (_bn_Visible_propgridFilestream.Value)
                    {
                        // Must make space for propgridFilestream
                        int clientSizeHeight = this.pageFilegroups.ClientSize.Height;
                        Rectangle rect_Bounds_propgridFilestream = _rect_Bounds_propgridFilestream,
                        rect_Bounds_baseSplitterFilestream = _rect_Bounds_baseSplitterFilestream,
                        rect_Bounds_baseSplitterControl1 = this.baseSplitterControl1.Bounds;

                        // The filestream splitter must start at least MinSize below the first
                        // splitter. Example: first splitter bottom 100 and MinSize 30 give a
                        // minimum Y of 130, so a saved Y of 120 becomes 130.
                        if (rect_Bounds_baseSplitterFilestream.Y <
                            rect_Bounds_baseSplitterControl1.Bottom +
                            this.baseSplitterControl1.MinSize)
                        {
                            rect_Bounds_baseSplitterFilestream.Y =
                                rect_Bounds_baseSplitterControl1.Bottom +
                                this.baseSplitterControl1.MinSize;
                        }
                        // If the grid would then run past the page, the splitter is pulled up so
                        // the grid ends at the page bottom. With page height 400, grid height 300
                        // and splitter height 5, the test 130 + 5 + 300 = 435 > 400 moves Y to 400
                        // - 305 = 95.
                        if (rect_Bounds_baseSplitterFilestream.Bottom +
                            rect_Bounds_propgridFilestream.Height > clientSizeHeight)
                        {
                            rect_Bounds_baseSplitterFilestream.Y = clientSizeHeight -
                                    (rect_Bounds_propgridFilestream.Height +
                                        rect_Bounds_baseSplitterFilestream.Height);
                            // When even that breaks the minimum, as 95 < 130 does in the example,
                            // the controls are stacked from the top instead: filegroups at
                            // MinExtra height, then the first splitter, then the property grid at
                            // MinSize height, and the filestream splitter below it.
                            if (rect_Bounds_baseSplitterFilestream.Y <
                                rect_Bounds_baseSplitterControl1.Bottom +
                                this.baseSplitterControl1.MinSize)
                            {
                                Rectangle rect_Bounds_fileGroups = this.fileGroups.Bounds;
                                rect_Bounds_fileGroups.Y = 0;
                                rect_Bounds_fileGroups.Height =
                                    this.baseSplitterControl1.MinExtra;
                                this.fileGroups.Bounds = rect_Bounds_fileGroups;

                                rect_Bounds_fileGroups = this.fileGroups.Bounds;
                                rect_Bounds_baseSplitterControl1.Y =
                                    rect_Bounds_fileGroups.Bottom;
                                this.baseSplitterControl1.Bounds = rect_Bounds_baseSplitterControl1;

                                rect_Bounds_baseSplitterControl1 = this.baseSplitterControl1.Bounds;

                                Rectangle rect_Bounds_propgridFilestream2 = this.propgridFilestream.Bounds;
                                rect_Bounds_propgridFilestream2.Y =
                                    rect_Bounds_baseSplitterControl1.Bottom;
                                rect_Bounds_propgridFilestream2.Height =
                                    this.baseSplitterControl1.MinSize;
                                this.propgridFilestream.Bounds = rect_Bounds_propgridFilestream2;

                                rect_Bounds_propgridFilestream2 = this.propgridFilestream.Bounds;
                                rect_Bounds_baseSplitterFilestream.Y =
                                    rect_Bounds_propgridFilestream2.Bottom;
                            }
                        }
                        // Each Bounds assignment is read back before use because the control may
                        // adjust the rectangle it is given.
                        this.baseSplitterFilestream.Bounds = rect_Bounds_baseSplitterFilestream;

                        rect_Bounds_baseSplitterFilestream = baseSplitterFilestream.Bounds;
                        rect_Bounds_propgridFilestream.Y =
                            rect_Bounds_baseSplitterFilestream.Bottom;
                        rect_Bounds_propgridFilestream.Height =
                            this.baseSplitterFilestream.MinSize;
                        this.fileGroupsFileStream.Bounds = rect_Bounds_propgridFilestream;
                    }
                    else
                    {
                        // On hiding, the current bounds are saved so that a later show can start
                        // from them.
                        this._rect_Bounds_baseSplitterFilestream = this.baseSplitterFilestream.Bounds;
                        this._rect_Bounds_propgridFilestream = this.propgridFilestream.Bounds;
                    }

                    this.propgridFilestream.Visible = _bn_Visible_propgridFilestream.Value;
                    this.baseSplitterFilestream.Visible = _bn_Visible_propgridFilestream.Value;

                    if (_bn_Visible_propgridFilestream.Value == false)
                    {
                        // Decrease propgridFilestream via baseSplitterFilestream
                        Rectangle rect_Bounds_baseSplitterFilestream = this.baseSplitterFilestream.Bounds;
                        rect_Bounds_baseSplitterFilestream.Height = 0;
                        this.baseSplitterFilestream.Bounds = rect_Bounds_baseSplitterFilestream;

                        Rectangle rect_Bounds_propgridFilestream = this.propgridFilestream.Bounds;
                        rect_Bounds_propgridFilestream.Height = 0;
                        this.propgridFilestream.Bounds = rect_Bounds_propgridFilestream;
                    }
                }

                if (bMustMove_FromPropgBack_ToFileGroupsFileStream)
                {
                    this.baseSplitterControl1.Control1 = this.fileGroupsFileStream;
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        #endregion //" Properties "

        #region Methods


        #region " General "

        void srvProp_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The action is looked up by its dot-joined name and invoked with the
            // server-properties Trl for this form's connection.
            var action = Toad.ActionManagement.ActionManager.GetActionByName(string.Join(Common.ConstStrings.SqlDelimiter_Dot, new string[] { "SqlServer", "OpenServerProperies_Advanced" }));
            action.Invoker.Invoke(action, Quest.Toad.SqlServer.Trl.ServerProperties.ServerTrl.GetTrl(Connection));
        }

        private void SubscribeEventHandlers()
        {
            this.pageGeneral.PageShown += PageGeneral_PageShown;
            FormClosingBefore += this.extendedPropertiesControl.OnFormClosingBeforeHandler;
            this.fileGroups.ValueValidating += OnValidateValue;
            this.fileGroupsFileStream.ValueValidating += OnValidateValue;
        }

        /// <summary>
        /// Each control is checked for null because Dispose may run on a form whose Initialize
        /// never subscribed anything.
        /// </summary>
        private void UnsubscribeEventHandlers()
        {
            if (this.fileGroupsFileStream != null)
                this.fileGroupsFileStream.ValueValidating -= OnValidateValue;

            if (this.fileGroups != null)
                this.fileGroups.ValueValidating -= OnValidateValue;

            if (this.extendedPropertiesControl != null)
                FormClosingBefore -= this.extendedPropertiesControl.OnFormClosingBeforeHandler;

            if (this.pageGeneral != null)
                this.pageGeneral.PageShown -= PageGeneral_PageShown;
        }

        private Quest.Toad.SqlServer.Doe.Databases.DatabaseSqlObject SqlObject
        {
            get
            {
                if (null == _dbSqlObject)
                {
                    _dbSqlObject = new Quest.Toad.SqlServer.Doe.Databases.DatabaseSqlObject(
                        Trl.Location, ActionType, Trl.Connection, false, false);
                }

                return _dbSqlObject;
            }
        }

        /// <summary>
        /// New databases do not exist on the server yet, so create modes get a fresh empty list
        /// each time without touching the cache. For an existing database the scheme names are
        /// loaded once and wrapped with a null first argument.
        /// </summary>
        private System.Collections.Generic.List<DBObjectIDStruct> PartitionSchemes
        {
            get
            {
                if (SqlObject.PropertiesTarget.ActionType == EnumActionType.Create ||
                    SqlObject.PropertiesTarget.ActionType == EnumActionType.CreateLike)
                {
                    return new System.Collections.Generic.List<DBObjectIDStruct>();
                }

                if (_lstPartitionSchemes == null)
                {
                    _lstPartitionSchemes = new System.Collections.Generic.List<DBObjectIDStruct>(
                        ((SqlTrl)PartitionSchemeListTrl.GetTrl(Connection, SqlObject.PropertiesTarget.DatabaseName))
                            .GetTrls().Cast<ITrl>()
                            .Select(itrl => new DBObjectIDStruct(null, itrl.Name)));
                }

                return _lstPartitionSchemes;
            }
        }
        
        /// <summary>
        /// Only General and Filegroups have activation work; every other page maps to None.
        /// </summary>
        private static Quest.Toad.SqlServer.Doe.Databases.DatabaseEditForm.PageIndexIDFlags ConvertFrom(
            DatabaseEditForm.PageIndexID pageIndexID)
        {
            DatabaseEditForm.PageIndexIDFlags pageIndexIDFlags = PageIndexIDFlags.None;

            switch (pageIndexID)
            {
                case DatabaseEditForm.PageIndexID.General:
                    pageIndexIDFlags = DatabaseEditForm.PageIndexIDFlags.General;
                    break;

                case DatabaseEditForm.PageIndexID.Filegroups:
                    pageIndexIDFlags = DatabaseEditForm.PageIndexIDFlags.Filegroups;
                    break;

                default:
                    break;
            }

            return pageIndexIDFlags;
        }

        /// <summary>
        /// Runs once, on the first activation of General: binds the containment grid, binds the
        /// filestream grid when containment is in use, builds the containment header row and
        /// finally enables the UI.
        /// </summary>
        private void OnGeneralActivated(object sender, EventArgs e)
        {
            this.propgridContainment.SelectedObject = SqlObject.ContainmentTarget;
            if (SqlObject.ContainmentTarget.ContainmentStatus != EnumDatabaseContainmentStatus.None)
            {
                this.propgridFilestream.SelectedObject = SqlObject.FilestreamTarget;
            }
            SetVisibleContainmentAll();

            this.EnableUI();
        }

        private void OnFilegroupsActivated(object sender, EventArgs e)
        {
            SetVisibleNonTransactAccess();
        }

        private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
        {
            ActivatePage((PageIndexID)this.PageIndex);
        }

        /// <summary>
        /// Enables the page being shown and disables every other page in SelectPageList, so only
        /// the active page accepts input.
        /// </summary>
        private void ActivatePage(DatabaseEditForm.PageIndexID pageIndexID)
        {
            Quest.Toad.Doe.Base.DoePageControl doePageControl =
                (Quest.Toad.Doe.Base.DoePageControl)this.SelectPageList.Items[(Int32)pageIndexID].Value;
            doePageControl.Enabled = true;

            PageIndexIDFlags pageIndexIDFlags = ConvertFrom(pageIndexID);

            OnPageActivated(pageIndexIDFlags);

            for (Int32 i = 0; i < this.SelectPageList.Items.Count; i++)
            {
                if (i != (Int32)pageIndexID)
                {
                    ((Quest.Toad.Doe.Base.DoePageControl)this.SelectPageList.Items[i].Value).Enabled = false;
                }
            }
        }

        private void OnPageActivated(DatabaseEditForm.PageIndexIDFlags pageIndexIDFlags)
        {
            // BitVector32 tests a mask, and for None the mask is 0, so (data & 0) == 0 always
            // reads as already done; pages mapped to None therefore never run a handler, and
            // General and Filegroups run theirs only on their first activation.
            if (false == _bv32PagesActivated[(Int32)pageIndexIDFlags])
            {
                switch (pageIndexIDFlags)
                {
                    case PageIndexIDFlags.General:
                        OnGeneralActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Filegroups:
                        OnFilegroupsActivated(this, new EventArgs());
                        break;
                }

                _bv32PagesActivated[(Int32)pageIndexIDFlags] = true;
            }
        }

        /// <summary>
        /// Every edit of the name is propagated to the containment and filestream object ids and to
        /// DatabaseObject, then the file names are regenerated from the new name and the files grid
        /// redrawn.
        /// </summary>
        private void textName_TextChanged(object sender, EventArgs e)
        {
            this.SqlObject.PropertiesTarget.DatabaseName = this.textName.Text;
            this.SqlObject.ContainmentTarget.ObjectId = this.SqlObject.PropertiesTarget.ObjectId;
            this.SqlObject.FilestreamTarget.ObjectId = this.SqlObject.PropertiesTarget.ObjectId;
            DatabaseObject = this.SqlObject.PropertiesTarget.DatabaseName;
            this.SqlObject.PropertiesTarget.SetFileNames();

            databaseFilesEditControl.RefreshGrid();
        }

        private void PageGeneral_PageShown(object sender, EventArgs e)
        {
            databaseFilesEditControl.RefreshGrid();
            databaseFilesEditControl.RefreshFileGroups();
        }

        /// <summary>
        /// This form is used also for .Create action
        /// </summary>
        private void SetEditableOwnerName(bool bEditable)
        {
            this.comboOwner.Enabled = bEditable;
        }

        private void SetEditableContainmentStatus(bool bEditable)
        {
            this.comboContainment.Enabled = bEditable;
        }

        /// <summary>
        /// This form is used also for .Create action
        /// </summary>
        private void SetEditableFilesGrid(bool bEditable)
        {
            this.databaseFilesEditControl.SetEditableFilesGrid(bEditable);
        }

        private void SetEditableFileGroupsGrid(bool bEditable)
        {
            this.fileGroups.Editable = bEditable;
            this.fileGroupsFileStream.Editable = bEditable;
        }

        private void PageFilegroups_PageShown(object sender, EventArgs e)
        {
            UpdateFileGroups();
        }

        /// <summary>
        /// Static handler shared by both filegroup grids; it recovers the owning form from the
        /// sender, so the sender must sit on a DatabaseEditForm. Only the "Name" property is
        /// validated; the validator may rewrite the value through its ref argument, and that
        /// rewrite is written back only when it differs. Returns the error text, or null when
        /// nothing was checked or no error was found.
        /// </summary>
        private static String OnValidateValue(Object oSender, String propName, ref Object oValueActual, Object oValueOld, CancelEventArgs cancelEventArgs)
        {
            String sErrorDesrciption = null;

            DatabaseEditForm doeForm = (DatabaseEditForm)((Control)oSender).FindForm();

            String sValueToValidate_New = (String)oValueActual;
            String sCaseVariable = propName;
            switch (sCaseVariable)
            {
                case "Name":
                    sErrorDesrciption = doeForm.SqlObject.PropertiesTarget.ValidateFilegroupName(
                        doeForm.PartitionSchemes, ref sValueToValidate_New, cancelEventArgs);
                    break;
            }

            if (sValueToValidate_New != (String)oValueActual)
                oValueActual = sValueToValidate_New;

            return sErrorDesrciption;
        }

        #endregion //" General "

        #region " Editable "

        /// <summary>
        /// Objects that are not system databases are always editable; system databases consult the
        /// per-platform table.
        /// </summary>
        private Boolean IsEditableMember(String sMemberName)
        {
            bool bMemberIsEditable = true;

            if (this.SqlObject.PropertiesTarget.SystemObject)
                bMemberIsEditable = IsEditableMemberSystemDB(this.SqlObject.PropertiesTarget.ObjectId.ObjectName, sMemberName, this.SqlObject.PropertiesTarget.SSPlatforms);

            return bMemberIsEditable;
        }

        /// <summary>
        /// The lookup for a platform is built on first use and cached for all forms. On Azure it is
        /// empty, so nothing is editable. For other platforms a database name absent from the table
        /// yields an empty group and therefore false. Example: "msdb" with
        /// SetEditableOwnerName_MethodName gives true, while "tempdb" with the same name gives
        /// false. Keys are compared with default case-sensitive string equality.
        /// </summary>
        private static Boolean IsEditableMemberSystemDB(String sSystemDBName, String sMemberName, SSSqlPlatforms ssSqlPlatforms)
        {
            bool bResult = false;

            if (s_dicHashSetDicEditableMembers is null)
                s_dicHashSetDicEditableMembers = new System.Collections.Generic.Dictionary<SSSqlPlatforms, ILookup<string, string>>(Enum.GetValues(typeof(SSSqlPlatforms.EnumSSSqlPlatforms)).Length);

            if (!s_dicHashSetDicEditableMembers.ContainsKey(ssSqlPlatforms))
            {
                KeyValuePair<string, string>[] aHashSetEditableGroupedMembers = null;

                // On Azure the table is empty, so nothing is editable.
                if (ssSqlPlatforms.IsAzure)
                    aHashSetEditableGroupedMembers = new KeyValuePair<string, string>[0];
                else
                    aHashSetEditableGroupedMembers = new KeyValuePair<string, string>[]
                    {
                        new KeyValuePair<string,string>("master", SetEditableContainmentStatus_MethodName),
                        new KeyValuePair<string,string>("msdb", SetEditableFilesGrid_MethodName),
                        new KeyValuePair<string,string>("msdb", SetEditableOwnerName_MethodName),
                        new KeyValuePair<string,string>("master", SetEditableContainmentStatus_MethodName),
                        new KeyValuePair<string,string>("msdb", SetEditableFileGroupsGrid_MethodName),
                        new KeyValuePair<string,string>("master", SetEditableContainmentStatus_MethodName),
                        new KeyValuePair<string,string>("tempdb", SetEditableFilesGrid_MethodName),
                        new KeyValuePair<string,string>("master", SetEditableContainmentStatus_MethodName)
                    };

                s_dicHashSetDicEditableMembers.Add(ssSqlPlatforms, aHashSetEditableGroupedMembers.ToLookup(kvpPar => kvpPar.Key, kvpPar => kvpPar.Value));
            }

            bResult = s_dicHashSetDicEditableMembers[ssSqlPlatforms][sSystemDBName].Contains(sMemberName);

            return bResult;
        }

        #endregion //" Editable "
        /// <summary>
        /// A Trl belongs to this form only when it uses the very same connection object, compared
        /// by reference, and is a DatabaseTrl.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return ReferenceEquals(trl.Connection, Connection) && trl is DatabaseTrl;
        }
        #region " Confirm "

        /// <summary>
        /// Collects every problem into script.Errors rather than stopping at the first one; the
        /// name, file and filegroup checks run on each call, and the previous error icons are
        /// cleared first.
        /// </summary>
        private bool CheckForErrors(Quest.Toad.Doe.ScriptInfo script)
        {
            errorProvider.Clear();

            if (string.IsNullOrEmpty(SqlObject.PropertiesTarget.DatabaseName))
            {
                Quest.Toad.Doe.ScriptError newError = new Quest.Toad.Doe.ScriptError(Global.GetString(typeof(DatabaseEditForm),
                    "Missing Name"),
                    Global.GetString(typeof(DatabaseEditForm),
                    "You must specify a database name"), this.pageGeneral, _cntlMissingNameExceptionPlace, null);

                errorProvider.SetError(_cntlMissingNameExceptionPlace, newError.Description);

                script.Errors.Add(newError);
            }
            else if (ActionType == EnumActionType.CreateLike && !SqlObject.PropertiesTarget.IsNameChanged())
            {
                Quest.Toad.Doe.ScriptError newError = new Quest.Toad.Doe.ScriptError(Global.GetString(typeof(DatabaseEditForm),
                    "Invalid Name"),
                    Global.GetString(typeof(DatabaseEditForm),
                    "This database already exists. Please specify a different database name."), this.pageGeneral, _cntlMissingNameExceptionPlace, null);

                errorProvider.SetError(_cntlMissingNameExceptionPlace, newError.Description);

                script.Errors.Add(newError);
            }

            databaseFilesEditControl.CheckForErrors(script, errorProvider, pageGeneral);

            foreach (FileProperties fileProps in SqlObject.PropertiesTarget.Files)
            {
                // One error is added for each filestream file when filestream is enabled and no
                // filestream filegroup exists, so two such files give two identical errors.
                if (SqlObject.PropertiesTarget.FileStreamEnabled
                    && fileProps.Type == EnumDatabaseFileType.Filestream)
                {
                    if (SqlObject.PropertiesTarget.FileGroupsFileStream.Count == 0)
                    {
                        Quest.Toad.Doe.ScriptError newError = new Quest.Toad.Doe.ScriptError(Global.GetString(typeof(DatabaseEditForm),
                                    "Missing Filestream Filegroup"),
                                    Global.GetString(typeof(DatabaseEditForm),
                                    "You must add filestream filegroup"), this.pageFilegroups, fileGroupsFileStream, null);

                        script.Errors.Add(newError);
                    }
                }
            }

            // The flag is set by the first unnamed filegroup, so at most one "Missing Filegroup
            // Name" error is added however many filegroups lack a name.
            bool bFileGroupEmpty = false;
            foreach (FilegroupProperties origFilegroupProp in SqlObject.PropertiesTarget.FileGroupsAll)
            {
                bool bFileGroupFound = false;
                foreach (FilegroupProperties currFilegroupProp in SqlObject.PropertiesTarget.FileGroupsAll)
                {
                    if (!bFileGroupEmpty && origFilegroupProp.Name == string.Empty)
                    {
                        bFileGroupEmpty = true;
                        Quest.Toad.Doe.ScriptError newError = new Quest.Toad.Doe.ScriptError(Global.GetString(typeof(DatabaseEditForm),
                                    "Missing Filegroup Name"),
                                    Global.GetString(typeof(DatabaseEditForm),
                                    "You must specify a filegroup name"), pageFilegroups, (!SqlObject.PropertiesTarget.FileStreamEnabled || !currFilegroupProp.Filestream ? fileGroups : fileGroupsFileStream), null);

                        script.Errors.Add(newError);
                    }
                }

                if (bFileGroupFound)
                    break;
            }

            string sCollationNameCur = SqlObject.PropertiesTarget.Collation;
            // An empty collation when copying is not an error: the user is only told that a
            // default collation will be used.
            if (ActionType == EnumActionType.CreateLike && string.IsNullOrEmpty(sCollationNameCur))
            {
                Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
                              SQLServerConfirmations.DatabaseCollationCoundNotBeenLoaded,
                              Global.GetString(typeof(DatabaseEditForm),
                              "Confirm"),
                              Global.GetString(typeof(DatabaseEditForm),
                              "A database collation could not be defined because the database is not accessible. A new database will be created using a default collation.")
                              );
            }

            if (!string.IsNullOrEmpty(sCollationNameCur))
            {
                // On a non-NT platform or a Windows version below 6.0, any collation listed in
                // CollationListTrl.VistaAddedCollations is rejected and the error points at the
                // CollationBrowsable row of the options grid.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT ||
                    Environment.OSVersion.Version < new Version(6, 0))
                {
                    if (CollationListTrl.VistaAddedCollations.Select(
                        dbObjectIDStruct => dbObjectIDStruct.ObjectName).Any(
                            sCollationNamePar => sCollationNamePar == sCollationNameCur))
                    {
                        Quest.Toad.Doe.ScriptError newError = new Quest.Toad.Doe.ScriptError(
                                    Global.GetString(typeof(DatabaseEditForm), "Not Supported Collation"),
                                    Global.GetString(typeof(DatabaseEditForm), "Collation is not supported by client OS"),
                                    this.pageOptions, this.gridOptions, "CollationBrowsable");

                        script.Errors.Add(newError);
                    }
                }
            }

            return script.Errors.Count == 0;
        }

        public override Quest.Toad.Doe.ScriptInfo GetScript()
        {
            // The owner is taken from the combo text here because no change handler writes it back
            // while the user edits.
            SqlObject.PropertiesTarget.Owner = comboOwner.Text;

            AutoCommit = SqlObject.PropertiesTarget.IsMustRunWithoutTransaction();

            Quest.Toad.Doe.ScriptInfo script = new Quest.Toad.Doe.ScriptInfo();
            // On validation failure the returned script carries only the errors, with no statement
            // or notifications.
            if (!CheckForErrors(script))
            {
                return script;
            }

            ObjectActivity type;
            DatabaseTrl databaseTrl;

            // Create and CreateLike both address a new database built from the connection's schema
            // Trl with the entered name; altering reuses the form's own Trl.
            if (IsCreate || IsCreateLike)
            {
                databaseTrl = new DatabaseTrl(new TrlParser(Connection.SchemaTrl) { Schema = SqlObject.PropertiesTarget.DatabaseName }.ToString(),
                                                    Connection);
                type = ObjectActivity.Create;
            }
            else
            {
                type = ObjectActivity.Modify;
                databaseTrl = (DatabaseTrl)Trl;
            }

            ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForDOE(Connection);

            // The extended properties control is re-pointed at the current name before generating,
            // since the name may have changed since Initialize.
            this.extendedPropertiesControl.SetObjectInfo(
                ExtendedPropsObjectInfo.GetDatabaseInfo(this.SqlObject.PropertiesTarget.DatabaseName));

            Quest.Toad.Doe.NotificationInfo notificationInfo =
                new Quest.Toad.Doe.NotificationInfo(type, databaseTrl);
            SqlObject.GetScript(notificationInfo.Statement, scriptOptions,
                this.extendedPropertiesControl.GenerateScript(false));
            script.NotificationInfo.Add(notificationInfo);

            // We need generate ScriptInfo.NotificationInfo for Filegroups. Otherwise ExplorerTree will be updated too late and user will see error message:
            // Query analyzer could not find 'Filegroups\Master' object
            ITrl filegroupsTrls = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(Trl.Connection, SqlObject.PropertiesTarget.DatabaseName);
            script.NotificationInfo.Add(new Quest.Toad.Doe.NotificationInfo(type, filegroupsTrls));

            return script;
        }

        /// <summary>
        /// Gets or sets FirstActivePage property
        /// </summary>
        public DoePageControl FirstActivePage
        {
            get { return _firstActivePage; }
            set { _firstActivePage = value; }
        }

        protected override void NotifySuccess()
        {
            base.NotifySuccess();

            // After a successful run the cached Trls of the target properties are invalidated so
            // later reads fetch fresh server state.
            this.SqlObject.PropertiesTarget.InvalidateOwnTrls(Trl);
        }
        #endregion //" Confirm "

        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new DatabasePropertiesTrl(propertiesTrlLocation, connection);
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();

            // Both the default-parameter and the login caches are cleared before the logins are
            // read again for the owner combo.
            DatabaseDefaultParamsTrl trl = new DatabaseDefaultParamsTrl(Connection.TypeTrl + "DATABASEDEFAULTPARAMETERS", Connection);
            trl.InvalidateCache();

            ((CachedTrl)Quest.Toad.SqlServer.Trl.Logins.LoginListTrl.GetLoginListTrl(Connection)).InvalidateCache();

            comboOwner.Properties.Items.AddRange(SqlObject.PropertiesTarget.Logins);
            comboOwner.SelectedItem = SqlObject.PropertiesTarget.Owner;
        }

        private void DatabaseEditForm_ActivePageChanged(object sender, System.EventArgs e)
        {
            databaseFilesEditControl.RefreshGrid();
            UpdateFileGroups();
        }

        /// <summary>
        /// The filestream grid is refreshed only while filestream is enabled on the target.
        /// </summary>
        private void UpdateFileGroups()
        {
            if (this.SqlObject.PropertiesTarget != null)
            {
                this.fileGroups.UpdateDataSource();
                if (this.SqlObject.PropertiesTarget.FileStreamEnabled)
                    this.fileGroupsFileStream.UpdateDataSource();
            }
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Quest.Toad.SqlServer.Doe.Databases.DatabaseEditForm));
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.baseSplitterGeneral = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.propgridContainment = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.comboOwner = new DevExpress.XtraEditors.ComboBoxEdit();
            this.textName = new DevExpress.XtraEditors.TextEdit();
            this.comboContainment = new DevExpress.XtraEditors.ComboBoxEdit();
            this.DOEHeaderControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.pageOptions = new Quest.Toad.Doe.Base.DoePageControl();
            this.gridOptions = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.pageFilegroups = new Quest.Toad.Doe.Base.DoePageControl();
            this.fileGroups = new Quest.Toad.SqlServer.Doe.Databases.FileGroupsControl();
            this.baseSplitterControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.propgridFilestream = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.baseSplitterFilestream = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.fileGroupsFileStream = new Quest.Toad.SqlServer.Doe.Databases.FileGroupsControl();
            this.pageExtendedProperties = new Quest.Toad.Doe.Base.DoePageControl();
            this.databaseFilesEditControl = new Quest.Toad.SqlServer.Doe.Databases.DatabaseFilesEditControl();
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboOwner.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboContainment.Properties)).BeginInit();
            this.pageOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.pageFilegroups.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // pageGeneral
            // 
            this.pageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.pageGeneral.Controls.Add(this.databaseFilesEditControl);
            this.pageGeneral.Controls.Add(this.baseSplitterGeneral);
            this.pageGeneral.Controls.Add(this.propgridContainment);
            this.pageGeneral.Controls.Add(this.comboOwner);
            this.pageGeneral.Controls.Add(this.textName);
            this.pageGeneral.Controls.Add(this.comboContainment);
            this.pageGeneral.Controls.Add(this.DOEHeaderControl);
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "Databases\\Define_Database_Properties.htm");
            this.pageGeneral.ImageIndex = 44;
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            // 
            // baseSplitterGeneral
            // 
            this.baseSplitterGeneral.AnimationDelay = 20;
            this.baseSplitterGeneral.AnimationStep = 20;
            this.baseSplitterGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(230)))), ((int)(((byte)(220)))));
            this.baseSplitterGeneral.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.baseSplitterGeneral.CollapseEnabled = true;
            this.baseSplitterGeneral.Control1 = this.propgridContainment;
            this.baseSplitterGeneral.Control2 = null;
            this.baseSplitterGeneral.ControlHost = this.pageGeneral;
            this.baseSplitterGeneral.ControlToHide = null;
            resources.ApplyResources(this.baseSplitterGeneral, "baseSplitterGeneral");
            this.baseSplitterGeneral.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterGeneral, "");
            this.baseSplitterGeneral.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterGeneral.Name = "baseSplitterGeneral";
            this.baseSplitterGeneral.TabStop = false;
            this.baseSplitterGeneral.UseAnimations = false;
            this.baseSplitterGeneral.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // propgridContainment
            // 
            this.propgridContainment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.propgridContainment, "propgridContainment");
            this.helpTopicProvider.SetHelpFile(this.propgridContainment, "");
            this.helpTopicProvider.SetHelpTopic(this.propgridContainment, "");
            this.propgridContainment.Name = "propgridContainment";
            this.propgridContainment.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propgridContainment.TabStop = false;
            this.propgridContainment.ToolbarVisible = false;
            this.propgridContainment.ToolbarVisibleWithoutFail = false;
            // 
            // comboOwner
            // 
            resources.ApplyResources(this.comboOwner, "comboOwner");
            this.helpTopicProvider.SetHelpFile(this.comboOwner, "");
            this.helpTopicProvider.SetHelpTopic(this.comboOwner, "");
            this.comboOwner.Name = "comboOwner";
            this.comboOwner.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboOwner.Properties.Buttons"))))});
            this.comboOwner.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // textName
            // 
            resources.ApplyResources(this.textName, "textName");
            this.helpTopicProvider.SetHelpFile(this.textName, "");
            this.helpTopicProvider.SetHelpTopic(this.textName, "");
            this.textName.Name = "textName";
            this.textName.TextChanged += new System.EventHandler(this.textName_TextChanged);
            // 
            // comboContainment
            // 
            resources.ApplyResources(this.comboContainment, "comboContainment");
            this.helpTopicProvider.SetHelpFile(this.comboContainment, "");
            this.helpTopicProvider.SetHelpTopic(this.comboContainment, "");
            this.comboContainment.Name = "comboContainment";
            this.comboContainment.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboContainment.Properties.Buttons"))))});
            this.comboContainment.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // DOEHeaderControl
            // 
            resources.ApplyResources(this.DOEHeaderControl, "DOEHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.DOEHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.DOEHeaderControl, "");
            this.DOEHeaderControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.DOEHeaderControl.Name = "DOEHeaderControl";
            // 
            // pageOptions
            // 
            this.pageOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.pageOptions.Controls.Add(this.gridOptions);
            this.pageOptions.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageOptions, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageOptions, "Databases\\Define_Database_Properties.htm");
            this.pageOptions.ImageIndex = 44;
            resources.ApplyResources(this.pageOptions, "pageOptions");
            this.pageOptions.Name = "pageOptions";
            this.pageOptions.ShowLabel = false;
            this.pageOptions.ShowPage = true;
            // 
            // gridOptions
            // 
            this.gridOptions.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.gridOptions, "gridOptions");
            this.helpTopicProvider.SetHelpFile(this.gridOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.gridOptions, "");
            this.gridOptions.Name = "gridOptions";
            this.gridOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.gridOptions.TabStop = false;
            this.gridOptions.ToolbarVisible = false;
            this.gridOptions.ToolbarVisibleWithoutFail = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // pageFilegroups
            // 
            this.pageFilegroups.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.pageFilegroups.Controls.Add(this.fileGroups);
            this.pageFilegroups.Controls.Add(this.baseSplitterControl1);
            this.pageFilegroups.Controls.Add(this.propgridFilestream);
            this.pageFilegroups.Controls.Add(this.baseSplitterFilestream);
            this.pageFilegroups.Controls.Add(this.fileGroupsFileStream);
            this.pageFilegroups.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageFilegroups, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageFilegroups, "Databases\\Define_Database_Properties.htm");
            this.pageFilegroups.ImageIndex = 44;
            resources.ApplyResources(this.pageFilegroups, "pageFilegroups");
            this.pageFilegroups.Name = "pageFilegroups";
            this.pageFilegroups.ShowLabel = false;
            this.pageFilegroups.ShowPage = true;
            this.pageFilegroups.PageShown += new System.EventHandler(this.PageFilegroups_PageShown);
            // 
            // fileGroups
            // 
            resources.ApplyResources(this.fileGroups, "fileGroups");
            this.fileGroups.Editable = true;
            this.fileGroups.GgridFilegroupView = null;
            this.helpTopicProvider.SetHelpFile(this.fileGroups, "");
            this.helpTopicProvider.SetHelpTopic(this.fileGroups, "");
            this.fileGroups.Name = "fileGroups";
            // 
            // baseSplitterControl1
            // 
            this.baseSplitterControl1.AnimationDelay = 20;
            this.baseSplitterControl1.AnimationStep = 20;
            this.baseSplitterControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(230)))), ((int)(((byte)(220)))));
            this.baseSplitterControl1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.baseSplitterControl1.CollapseEnabled = true;
            this.baseSplitterControl1.Control1 = this.propgridFilestream;
            this.baseSplitterControl1.Control2 = this.fileGroups;
            this.baseSplitterControl1.ControlHost = this.fileGroups;
            this.baseSplitterControl1.ControlToHide = null;
            resources.ApplyResources(this.baseSplitterControl1, "baseSplitterControl1");
            this.baseSplitterControl1.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterControl1, "");
            this.baseSplitterControl1.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterControl1.Name = "baseSplitterControl1";
            this.baseSplitterControl1.TabStop = false;
            this.baseSplitterControl1.UseAnimations = false;
            this.baseSplitterControl1.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // propgridFilestream
            // 
            this.propgridFilestream.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.propgridFilestream, "propgridFilestream");
            this.helpTopicProvider.SetHelpFile(this.propgridFilestream, "");
            this.helpTopicProvider.SetHelpTopic(this.propgridFilestream, "");
            this.propgridFilestream.Name = "propgridFilestream";
            this.propgridFilestream.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propgridFilestream.TabStop = false;
            this.propgridFilestream.ToolbarVisible = false;
            this.propgridFilestream.ToolbarVisibleWithoutFail = false;
            // 
            // baseSplitterFilestream
            // 
            this.baseSplitterFilestream.AnimationDelay = 20;
            this.baseSplitterFilestream.AnimationStep = 20;
            this.baseSplitterFilestream.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(230)))), ((int)(((byte)(220)))));
            this.baseSplitterFilestream.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.baseSplitterFilestream.CollapseEnabled = true;
            this.baseSplitterFilestream.Control1 = this.fileGroupsFileStream;
            this.baseSplitterFilestream.Control2 = this.propgridFilestream;
            this.baseSplitterFilestream.ControlHost = this.pageFilegroups;
            this.baseSplitterFilestream.ControlToHide = null;
            resources.ApplyResources(this.baseSplitterFilestream, "baseSplitterFilestream");
            this.baseSplitterFilestream.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterFilestream, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterFilestream, "");
            this.baseSplitterFilestream.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterFilestream.Name = "baseSplitterFilestream";
            this.baseSplitterFilestream.TabStop = false;
            this.baseSplitterFilestream.UseAnimations = false;
            this.baseSplitterFilestream.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // fileGroupsFileStream
            // 
            resources.ApplyResources(this.fileGroupsFileStream, "fileGroupsFileStream");
            this.fileGroupsFileStream.Editable = true;
            this.fileGroupsFileStream.GgridFilegroupView = null;
            this.helpTopicProvider.SetHelpFile(this.fileGroupsFileStream, "");
            this.helpTopicProvider.SetHelpTopic(this.fileGroupsFileStream, "");
            this.fileGroupsFileStream.Name = "fileGroupsFileStream";
            // 
            // pageExtendedProperties
            // 
            this.pageExtendedProperties.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.pageExtendedProperties.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageExtendedProperties, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageExtendedProperties, "Define_Extended_Properties.htm");
            this.pageExtendedProperties.ImageIndex = 44;
            resources.ApplyResources(this.pageExtendedProperties, "pageExtendedProperties");
            this.pageExtendedProperties.Name = "pageExtendedProperties";
            this.pageExtendedProperties.ShowLabel = false;
            this.pageExtendedProperties.ShowPage = true;
            // 
            // databaseFilesEditControl
            // 
            resources.ApplyResources(this.databaseFilesEditControl, "databaseFilesEditControl");
            this.helpTopicProvider.SetHelpFile(this.databaseFilesEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.databaseFilesEditControl, "");
            this.databaseFilesEditControl.Name = "databaseFilesEditControl";
            // 
            // DatabaseEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pageGeneral);
            this.Controls.Add(this.pageFilegroups);
            this.Controls.Add(this.pageOptions);
            this.Controls.Add(this.pageExtendedProperties);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Databases\\Define_Database_Properties.htm");
            this.Name = "DatabaseEditForm";
            this.Opacity = 1;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral,
            this.pageFilegroups,
            this.pageOptions,
            this.pageExtendedProperties});
            this.ShowSqlPage = true;
            this.ActivePageChanged += new System.EventHandler(this.DatabaseEditForm_ActivePageChanged);
            this.Controls.SetChildIndex(this.pageExtendedProperties, 0);
            this.Controls.SetChildIndex(this.pageOptions, 0);
            this.Controls.SetChildIndex(this.pageFilegroups, 0);
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboOwner.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboContainment.Properties)).EndInit();
            this.pageOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.pageFilegroups.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The static constructor clears the cached containment names when the type is first
        /// initialised; the first read of ContainmentStatuses then fills them.
        /// </summary>
        static DatabaseEditForm()
        {
            s_asContainmentStatuses = null;
        }
    }

    #endregion //" Class DatabaseEditForm "
}
