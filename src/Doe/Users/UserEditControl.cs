/*
 * Edits one database user: the controls from the designer part are laid out as labelled header
 * rows plus two grids, one for role membership and one for owned schemas, all bound to a shared
 * UserProperties model. ActivateControl must run before the control is used; it fills the editors
 * from the model, attaches handlers that copy every edit back into the model, and builds the grid
 * columns. The user-type combo drives which editors are visible and sets the model's For value,
 * and the database combo reloads the lists that depend on the chosen database. Label cells in both
 * grids are drawn as images and toggled by left click or the space key, with sorting folded into
 * the underlying list first.
 */
namespace Quest.Toad.SqlServer.Doe.Users
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using Quest.Toad.Controls;
    using Quest.Toad.Doe.Components;
    using Quest.Toad.Filter;
    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.Grid;
    using Quest.Toad.SqlServer.Common.Attributes;
    using Quest.Toad.SqlServer.Doe.Base;
    using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Controls;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Logins;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
    using Quest.Toad.SqlServer.Trl.Certificates;
    using Quest.Toad.SqlServer.Trl.Databases;
    using Quest.Toad.SqlServer.Trl.Logins;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    public sealed partial class UserEditControl : BaseControl
    {
        /// <summary>
        /// Model that every handler reads and writes; it stays null until ActivateControl runs, and
        /// the handlers it attaches dereference it without checks.
        /// </summary>
        private UserProperties _userProperties;

        #region GridViews

        /// <summary>
        /// Template views that hold the label and text columns; they are copied into the real grid
        /// views and kept here only so Dispose can free them, since they are not added to the
        /// components container.
        /// </summary>
        private GridView _gridViewRolesTemplate;
        private GridView _gridViewSchemasTemplate;
        /// <summary>
        /// The main views of gridRoles and gridSchemas, captured after initGridView so the draw and
        /// mouse handlers can use them directly.
        /// </summary>
        private GridView _gridViewRoles;
        private GridView _gridViewSchemas;

        /// <summary>
        /// Columns built in ActivateControl; the label columns' FieldName is compared in the draw
        /// and mouse handlers to tell the checkbox-like cell apart from the name cell.
        /// </summary>
        private GridColumn _gcRoleLabel;
        private GridColumn _gcRoleText;
        private GridColumn _gcSchemaLabel;
        private GridColumn _gcSchemaText;

        #endregion

        /// <summary>
        /// Filled through the out parameters of DOEHeaderControl.Add in MyInit and handed out by
        /// the public properties at the end of the class, so callers can place a missing-value
        /// marker next to the right header row.
        /// </summary>
        private System.Windows.Forms.Control _MissingNameExceptionPlace;
        private System.Windows.Forms.Control _MissingWinPrincipalExceptionPlace;
        private System.Windows.Forms.Control _MissingCertificateExceptionPlace;
        private System.Windows.Forms.Control _MissingPasswordExceptionPlace;

        private System.Windows.Forms.Control _MissingKeyExceptionPlace;
        private System.Windows.Forms.Control _MissingSqlLoginExceptionPlace;

        #region Public Constructors

        /// <summary>
        /// InitializeComponent must run first, because MyInit places the controls it creates into
        /// the header.
        /// </summary>
        public UserEditControl()
            : base()
        {
            InitializeComponent();

            MyInit();
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Use for cleanup resources
        /// </summary>
        /// <param name="disposing"> Indicates whether or not  method called directly or via finalizer. </param>
        protected override void Dispose(bool disposing)
        {
            // The template views are only created in ActivateControl, so they may still be null if
            // the control is disposed before being activated.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_gridViewRolesTemplate != null)
                {
                    _gridViewRolesTemplate.Dispose();
                }

                if (_gridViewSchemasTemplate != null)
                {
                    _gridViewSchemasTemplate.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        #region Initialization

        /// <summary>
        /// Builds the header rows in display order with a fixed label width of 110; only the rows
        /// for name, Windows principal, SQL login, key, certificate and password return a marker
        /// control.
        /// </summary>
        private void MyInit()
        {
            DOEHeaderControl.SetLabelWidth(110);

            DOEHeaderControl.Add("&Database:", comboBoxDatabase);
            DOEHeaderControl.Add("&User Name:", teUserName, out _MissingNameExceptionPlace);
            DOEHeaderControl.Add("Security &Type:", comboBoxUserType);
            DOEHeaderControl.Add("&Windows Principal:", teWindowsPrincipalName, out _MissingWinPrincipalExceptionPlace);
            DOEHeaderControl.Add("&Sql Servel Login:", trlCmbSqlServerLogins, out _MissingSqlLoginExceptionPlace);
            DOEHeaderControl.Add("Asymmetric &Key:", trlCmbKeys, out _MissingKeyExceptionPlace);
            DOEHeaderControl.Add("&Certificate:", trlcmbCertificates, out _MissingCertificateExceptionPlace);
            // The password row holds four controls: the main box, a "Confirm:" label, the
            // confirmation box and an empty label, and a single marker control is returned for the
            // whole row.
            DOEHeaderControl.Add("&Password:", 
                out _MissingPasswordExceptionPlace, tePasswordMain, new LabelControl { Text = "Confirm:" }, tePasswordConfirm, new LabelControl());
            
            DOEHeaderControl.Add("Default &Schema:", trlCmbDefSchema);
            DOEHeaderControl.Add("Default &Language:", trlCmbDefLanguage);
            
            // Both grid captions take an icon from the shared global image list, aligned to the
            // left of the label text.
            label1.ImageList = Global.ImageList;
            label1.ImageIndex = 92;
            label1.ImageAlign = ContentAlignment.MiddleLeft;

            label2.ImageList = Global.ImageList;
            label2.ImageIndex = 104;
            label2.ImageAlign = ContentAlignment.MiddleLeft;
        }

        #endregion

        #region Activation

        /// <summary>
        /// Fills every editor from the model and then wires change handlers, so initial values set
        /// here reach the model only through handlers the designer already attached (database and
        /// user type). Any action other than Create loads the existing certificate, key, login and
        /// password values; only Alter locks the identifying fields.
        /// </summary>
        public void ActivateControl(UserProperties userProperties)
        {
            this._userProperties = userProperties;

            // Any connection type other than "SqlServer" hides the default language row here; the
            // user-type handler run further down also sets this row's visibility.
            if (_userProperties.Connection.Type != "SqlServer")
            {
                trlCmbDefLanguage.Visible = false;
            }

            // Lists are shown by plain name; certificates and asymmetric keys are loaded for the
            // model's current database.
            trlCmbDefSchema.DisplayType = TrlDisplayType.Name;
            trlCmbDefSchema.Trls = _userProperties.DefaultSchemasList;

            trlCmbDefLanguage.DisplayType = TrlDisplayType.Name;
            trlCmbDefLanguage.Trls = _userProperties.DefaultLanguagesList;

            trlcmbCertificates.DisplayType = TrlDisplayType.Name;
            trlcmbCertificates.Trl = CertificateListTrl.GetCertificateListTrl(_userProperties.Connection, _userProperties.Database);
            
            trlCmbKeys.DisplayType = TrlDisplayType.Name;
            trlCmbKeys.Trl = AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(_userProperties.Connection, _userProperties.Database);

            // Setting the database text fires comboBoxDatabase_TextChanged, which reloads the
            // schema list and selects the not-specified entry; the saved default schema is
            // restored two lines below, and because the schema handler is not yet attached, the
            // model's value is not cleared in between.
            comboBoxDatabase.Text = _userProperties.Database;
            teUserName.Text = _userProperties.UserName;
            teWindowsPrincipalName.TextValue = _userProperties.LoginName;
            trlCmbDefSchema.SelectedTrl = _userProperties.DefaultSchemaTrl;
            trlCmbDefLanguage.SelectedTrl = _userProperties.DefaultLanguageTrl;

            // Selecting a user type fires comboBoxUserType_TextChanged, which shows the matching
            // editors and writes For back into the model; on Create the default comes from
            // FillComboBoxUserType.
            if (_userProperties.ActionType == EnumActionType.Create)
            {                
                comboBoxUserType.SelectedTrl = FillComboBoxUserType();
            }
            else
            {
                FillComboBoxUserType();
                // Outside Create, FillComboBoxUserType does not assign the combo's list, so the
                // combo shows only this entry, built from the model's stored For value.
                comboBoxUserType.SelectedTrl = new VirtualChildTrl(_userProperties.Connection, _userProperties.For.GlobalizedName(), _userProperties.For.IconIndex(), _userProperties.For);
            }
                        
            // The database list is loaded for every action except Alter; in Alter the combo only
            // shows the text set above.
            if (_userProperties.ActionType != EnumActionType.Alter)
            {
                DatabaseListTrl databaseListTrl = DatabaseListTrl.GetDatabaseListTrl(_userProperties.Connection);
                comboBoxDatabase.DisplayType = TrlDisplayType.Name;
                comboBoxDatabase.Trl = databaseListTrl;
            }
            // Any action except Create shows the existing certificate, key and login name, and
            // puts the constant ConstStrings.PWD_FOR_UI into both password boxes so the two
            // entries match.
            if (_userProperties.ActionType != EnumActionType.Create)
            {
                trlcmbCertificates.SelectedTrl = _userProperties.CertificateTrl;
                trlCmbKeys.SelectedTrl = _userProperties.AsymmetricKeyTrl;
                trlCmbSqlServerLogins.EditValue = _userProperties.LoginName;

                teWindowsPrincipalName.TextValue = _userProperties.LoginName;
                tePasswordMain.Text = ConstStrings.PWD_FOR_UI;
                tePasswordConfirm.Text = ConstStrings.PWD_FOR_UI;
            }

            #region Event_______________________________________________________

            // From here on, each editor pushes its value into the model as soon as it changes.
            teWindowsPrincipalName.ButtonPressedEvent += new EventHandler(lookupWindowsPrincipalButton_Click);

            teUserName.TextChanged += delegate(object sender, EventArgs args)
            {
                _userProperties.UserName = teUserName.Text;
            };

            teWindowsPrincipalName.TextChanged += delegate(object sender, EventArgs args)
            {
                _userProperties.LoginName = teWindowsPrincipalName.TextValue;
            };

            trlCmbSqlServerLogins.EditValueChanged += new EventHandler(trlCmbSqlServerLogins_EditValueChanged);

            trlCmbKeys.EditValueChanged += delegate(object sender, EventArgs args)
            {
                _userProperties.AsymmetricKeyTrl = trlCmbKeys.SelectedTrl;
            };

            trlcmbCertificates.EditValueChanged += delegate(object sender, EventArgs args)
            {
                _userProperties.CertificateTrl = trlcmbCertificates.SelectedTrl;
            };

            tePasswordMain.TextChanged += delegate(object sender, EventArgs args)
            {
                _userProperties.Password = tePasswordMain.Text;
            };

            tePasswordConfirm.TextChanged += delegate(object sender, EventArgs args)
            {
                _userProperties.PasswordConfirm = tePasswordConfirm.Text;
            };

            trlCmbDefSchema.EditValueChanged += (s, args) =>
            {
                // Any VirtualChildTrl selection in the schema or language combo is stored as null,
                // so only a real schema or language reaches the model.
                _userProperties.DefaultSchemaTrl = trlCmbDefSchema.SelectedTrl is VirtualChildTrl ? null : trlCmbDefSchema.SelectedTrl;
            };

            trlCmbDefLanguage.EditValueChanged += (s, args) =>
            {
                _userProperties.DefaultLanguageTrl = trlCmbDefLanguage.SelectedTrl is VirtualChildTrl ? null : trlCmbDefLanguage.SelectedTrl;
            };
            // When the model resets its passwords, the boxes are refilled from it;
            // OnPasswordChanged sets the confirmation box before the main one.
            _userProperties.PasswordReseted += OnPasswordChanged;

            #endregion __________________________________________________________

            // Alter locks the database, name, user type and the login, certificate and key
            // choices; the database combo switches to the Standard style, and the principal field
            // loses its lookup button.
            if (_userProperties.ActionType == EnumActionType.Alter)
            {
                comboBoxDatabase.Properties.ReadOnly = true;
                comboBoxDatabase.Properties.TextEditStyle = TextEditStyles.Standard;
                teUserName.Properties.ReadOnly = true;
                comboBoxUserType.Properties.ReadOnly = true;
                trlCmbSqlServerLogins.Properties.ReadOnly = true;
                trlcmbCertificates.Properties.ReadOnly = true;
                trlCmbKeys.Properties.ReadOnly = true;
                teWindowsPrincipalName.IsTextReadOnly = true;

                teWindowsPrincipalName.HideButton();
            }
            else
            {
                comboBoxDatabase.Properties.ReadOnly = false;
                teUserName.Properties.ReadOnly = false;
                comboBoxUserType.Properties.ReadOnly = false;
                // Creation goes back to the hidden text editor style, so the database can only be
                // picked from the list.
                comboBoxDatabase.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            }
           
            // Grid painting management

            gridRoles.DataSource = _userProperties.Roles;
            // The grids bind straight to the model's Roles and Schemas; bringDataSourceIntoAccord
            // expects these to be List<NameRecord>.
            gridSchemas.DataSource = _userProperties.Schemas;

            // Role grid templates
            _gcRoleLabel = new GridColumn();
            // Each grid gets two columns: a fixed-width label column drawn as an image and a
            // read-only name column with a localized caption.
            _gcRoleText = new GridColumn();
            _gridViewRolesTemplate = new GridView();
            setColumnLabelOptions(_gcRoleLabel);
            setColumnTextOptions(_gcRoleText, Global.GetString(typeof(UserEditControl), "Role Member Name", new object[0]));
            _gridViewRolesTemplate.Columns.Add(_gcRoleLabel);
            _gridViewRolesTemplate.Columns.Add(_gcRoleText);

            // Schema grid templates
            _gcSchemaLabel = new GridColumn();
            _gcSchemaText = new GridColumn();
            _gridViewSchemasTemplate = new GridView();
            setColumnLabelOptions(_gcSchemaLabel);
            setColumnTextOptions(_gcSchemaText, Global.GetString(typeof(UserEditControl), "Schema Name", new object[0]));
            _gridViewSchemasTemplate.Columns.Add(_gcSchemaLabel);
            _gridViewSchemasTemplate.Columns.Add(_gcSchemaText);

            // Apply grid templates to grid controls
            initGridView(gridRoles);
            // initGridView must run before the main view is read and synchronized, because it sets
            // the view options this code relies on.
            _gridViewRoles = (GridView) gridRoles.GridControl.MainView;
            // Synchronizes the grid's own main view with the template view that carries the two
            // columns.
            _gridViewRoles.SynchronizeData(_gridViewRolesTemplate);

            initGridView(gridSchemas);
            _gridViewSchemas = (GridView) gridSchemas.GridControl.MainView;
            _gridViewSchemas.SynchronizeData(_gridViewSchemasTemplate);

            // Handle Grid Events
            _gridViewRoles.CustomDrawCell += _gridViewRoles_CustomDrawCell;
            // Label cells cannot be edited (AllowEdit is false), so drawing, mouse clicks and the
            // space key are handled here to show and toggle the value.
            _gridViewSchemas.CustomDrawCell += _gridViewSchemas_CustomDrawCell;
            _gridViewRoles.MouseDown += _gridViewRoles_MouseDown;
            _gridViewSchemas.MouseDown += _gridViewSchemas_MouseDown;
            gridRoles.KeySpacePressed += gridRoles_KeySpacePressed;
            gridSchemas.KeySpacePressed += gridSchemas_KeySpacePressed;

            // For a server major version below 9, the schemas panel and the splitter are disabled,
            // hidden and given zero height, and the roles panel fills the space.
            if (_userProperties.Connection.Version.Major < 9)
            {
                panel2.Enabled = false;
                panel2.Visible = false;
                panel2.Height = 0;
                splitter1.Enabled = false;
                splitter1.Visible = false;
                splitter1.Height = 0;
                panel3.Dock = DockStyle.Fill;
            }
            
            // In Alter the login combo gets no list; its value was set directly from the model's
            // login name above.
            if (_userProperties.ActionType != EnumActionType.Alter)
            {
                // Only creation (a copy too, which needs a login of its own) needs the login list.
                // The logins already taken in this database are passed as the restrict list.
                loadLoginDropdownList();
            }
        }

        /// <summary>
        /// Called by the model's PasswordReseted event; setting each box's text also raises its
        /// TextChanged handler, which writes the same value back into the model.
        /// </summary>
        private void OnPasswordChanged(object sender, EventArgs e)
        {
            tePasswordConfirm.Text = this._userProperties.PasswordConfirm;
            tePasswordMain.Text = this._userProperties.Password;
        }

        void trlCmbSqlServerLogins_EditValueChanged(object sender, EventArgs e)
        {
            // A null selection or the model's VirtualNotSpecified entry both yield an empty login
            // name.
            string loginName = trlCmbSqlServerLogins.SelectedTrl == null || trlCmbSqlServerLogins.SelectedTrl == _userProperties.VirtualNotSpecified ? 
                    string.Empty : trlCmbSqlServerLogins.SelectedTrl.Name;

            // With SameNameLogin the user name mirrors the chosen login, for example picking login
            // "app" sets the user name to "app".
            if (_userProperties.For == EnumUseLogin.SameNameLogin)
            {
                teUserName.Text = loginName;
            }
            _userProperties.LoginName = loginName;
            
            // A group login forces the default schema to not-specified and locks it; any other
            // selection, including a virtual one, unlocks the schema combo again.
            if (trlCmbSqlServerLogins.SelectedTrl is LoginTrl)
            {
                if (((LoginTrl)trlCmbSqlServerLogins.SelectedTrl).IsGroupLogin)
                {
                    trlCmbDefSchema.SelectedTrl = _userProperties.VirtualNotSpecified;
                    trlCmbDefSchema.Properties.ReadOnly = true;
                }
                else
                {
                    trlCmbDefSchema.Properties.ReadOnly = false;
                }
            }
            else
            {
                trlCmbDefSchema.Properties.ReadOnly = false;                    
            }
        }

        /// <summary>
        /// Opens the directory picker seeded with the current principal text; an empty result, such
        /// as a cancelled dialog, leaves the field as it was.
        /// </summary>
        private void lookupWindowsPrincipalButton_Click(object sender, EventArgs e)
        {
            string ads = string.Empty;

            ads = Quest.Toad.SqlServer.Doe.Utils.ADPicker.ADPicker.RunDialog(_userProperties.Trl.Connection, Handle, teWindowsPrincipalName.TextValue);

            if (!string.IsNullOrEmpty(ads))
            {
                teWindowsPrincipalName.TextValue = ads;
            }
        }

        /// <summary>
        /// Builds the user-type list for this connection and returns the entry to select by
        /// default, or null when the model has no Trl; the list is assigned to the combo only on
        /// Create.
        /// </summary>
        private VirtualChildTrl FillComboBoxUserType()
        {
            VirtualChildTrl result = null;

            if (_userProperties.Trl == null)
            {
                return result;
            }

            // On Azure only Login and SameNameLogin are offered, whatever the enum holds.
            bool isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(_userProperties.Trl.Connection);

            TrlCollection list = new TrlCollection();

            // result keeps the last enum value marked as advanced, whether or not that value
            // passes the version check below.
            foreach (EnumUseLogin item in Enum.GetValues(typeof(EnumUseLogin)))
            {
                if (item.IsAdvancedElement())
                {
                    result = new VirtualChildTrl(_userProperties.Connection, item.GlobalizedName(), item.IconIndex(), item);
                }

                // On Azure the loop stops after its first pass, so only the first enum value is
                // checked for the advanced mark.
                if(isAzure)
                {
                    list.Add(new VirtualChildTrl(_userProperties.Connection, EnumUseLogin.Login.GlobalizedName(), EnumUseLogin.Login.IconIndex(), EnumUseLogin.Login));
                    list.Add(new VirtualChildTrl(_userProperties.Connection, EnumUseLogin.SameNameLogin.GlobalizedName(), EnumUseLogin.SameNameLogin.IconIndex(), EnumUseLogin.SameNameLogin));
                    break;
                }
                else
                {
                    // A type is kept when the server's major version is at least the one in its
                    // version attribute: a server at 10 keeps a type that needs 9 and drops one
                    // that needs 11.
                    if (_userProperties.Trl.Connection.Version.Major >= AttributesUtils.GetDbVersionAttr(item).GetMajorVersion())
                    {
                        list.Add(new VirtualChildTrl(_userProperties.Connection, item.GlobalizedName(), item.IconIndex(), item));
                    }
                }
            }

            VirtualListTrl vlt = new VirtualListTrl(_userProperties.Connection);
            vlt.Trls = list;
            if (_userProperties.ActionType == EnumActionType.Create)
            {
                comboBoxUserType.Trl = vlt;
            }
            
            // Without an advanced entry the first listed type is the default; this indexes the
            // list, so at least one type must have passed the filter.
            if (result == null)
            {
                return (VirtualChildTrl)list[0];
            }

            return result;
        }

        #endregion

        #region Controls's events

        /// <summary>
        /// Switch label to a permanent/temporal row when space's pressed
        /// </summary>
        /// <param name="source"> Grid contol that may or may not be table grid </param>
        /// <param name="arg"> Event arguments </param>
        private void gridRoles_KeySpacePressed(object source, EventArgs arg)
        {
            // Toggles the label of the focused row in the roles grid's main view.
            gridLabelToggle(gridRoles, gridViewRoles.FocusedRowHandle, _gcRoleLabel);
        }

        /// <summary>
        /// Switch label to a permanent/temporal row when space's pressed
        /// </summary>
        /// <param name="source"> Grid contol that may or may not be table grid </param>
        /// <param name="arg"> Event arguments </param>
        private void gridSchemas_KeySpacePressed(object source, EventArgs arg)
        {
            // Same as for roles, on the focused row of the schemas grid.
            gridLabelToggle(gridSchemas, gridViewSchemas.FocusedRowHandle, _gcSchemaLabel);
        }

        /// <summary>
        /// Switch label to a permanent/temporal row when mouse's clicked
        /// </summary>
        /// <param name="sender"> Grid contol that may or may not be table grid </param>
        /// <param name="e"> Event arguments </param>
        private void _gridViewRoles_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left click on a data row (handle 0 or more) inside the label column toggles;
            // clicks on headers, other columns or negative row handles are ignored.
            if (e.Button == MouseButtons.Left)
            {
                Point p = new Point(e.X, e.Y);
                GridHitInfo hit = _gridViewRoles.CalcHitInfo(p);

                if (hit.RowHandle >= 0 && hit.Column != null && hit.Column.FieldName == _gcRoleLabel.FieldName)
                {
                    gridLabelToggle(gridRoles, hit.RowHandle, _gcRoleLabel);
                }
            }
        }

        /// <summary>
        /// Switch label to a permanent/temporal row when mouse's clicked
        /// </summary>
        /// <param name="sender"> Grid contol that may or may not be table grid </param>
        /// <param name="e"> Event arguments </param>
        private void _gridViewSchemas_MouseDown(object sender, MouseEventArgs e)
        {
            // Same hit test as for roles, against the schemas view and its label column.
            if (e.Button == MouseButtons.Left)
            {
                Point p = new Point(e.X, e.Y);
                GridHitInfo hit = _gridViewSchemas.CalcHitInfo(p);

                if (hit.RowHandle >= 0 && hit.Column != null && hit.Column.FieldName == _gcSchemaLabel.FieldName)
                {
                    gridLabelToggle(gridSchemas, hit.RowHandle, _gcSchemaLabel);
                }
            }
        }

        /// <summary>
        /// Switch label to a permanent/temporal row (toggle)
        /// </summary>
        /// <param name="grid"> Grid contol that may or may not be table grid </param>
        /// <param name="rowHandle"> Recorde's grid row id </param>
        /// <param name="gc"> COlumn to be changed </param>
        private static void gridLabelToggle(BaseGridControl grid, int rowHandle, GridColumn gc)
        {
            // Works on the grid's current view and remembers the focused row, so focus can be put
            // back if the value change moves it.
            GridView currentGridView = (GridView)grid.CurrentView;
            NameRecord record = currentGridView.GetRow(rowHandle) as NameRecord;
            if (record != null)
            {
                // select selected
                int currentRowId = currentGridView.FocusedRowHandle;

                // need to restore sorting
                if (currentGridView.SortedColumns != null && currentGridView.SortedColumns.Count > 0)
                {
                    // While sorted, the underlying list is first rewritten in the order shown and
                    // sorting is cleared, so row handles keep pointing at the same records when
                    // the value changes.
                    bringDataSourceIntoAccord(currentGridView);
                }

                // Writes the inverted Label value through the view into the label column, so the
                // grid's data path carries the change.
                currentGridView.SetRowCellValue(rowHandle, gc, !record.Label);
                // A negative focused handle means no data row had focus, so nothing is restored.
                if (currentRowId >= 0 && currentGridView.FocusedRowHandle != currentRowId)
                {
                    currentGridView.FocusedRowHandle = currentRowId;
                }
            }
        }

        /// <summary>
        /// Clears grid sorting and place records sorted properly in underlying list
        /// </summary>
        /// <param name="gridView"> Grid whose underlying list to be arranged </param>
        private static void bringDataSourceIntoAccord(GridView gridView)
        {
            // Reads the records in the order the view shows them before sorting is cleared: if
            // list [A, B, C] is shown as [C, A, B], it is rewritten as [C, A, B], so handle 0
            // still points to C once the view is unsorted.
            List<NameRecord> list = gridView.GridControl.DataSource as List<NameRecord>;
            ArrayList al = new ArrayList();

            // Loops over the list's count of row handles, which match displayed data rows only
            // while the view has no groups.
            for (int i = 0; i < list.Count; i++)
            {
                NameRecord rec = (NameRecord)gridView.GetRow(i);
                al.Add(rec);
            }
            
            // Sorting must be cleared before the list is refilled, or the view would sort the
            // rewritten list again.
            gridView.ClearSorting();

            // The same list object is cleared and refilled, so the grid keeps its data source
            // reference.
            list.Clear();
            for (int i = 0; i < al.Count; i++)
            {
                list.Add(al[i] as NameRecord);
            }
        }

        /// <summary>
        /// Check/Uncheck Membership Role's label depending on the current state. Paint special marker for the permanent role.
        /// </summary>
        /// <param name="sender"> Grid contol </param>
        /// <param name="e"> Event arguments </param>
        private void _gridViewRoles_CustomDrawCell(Object sender, RowCellCustomDrawEventArgs e)
        {
            // Only label cells are custom drawn; the text is blanked and a 16 by 16 image is
            // placed at the cell's top-left corner.
            if (e != null && e.Column != null && e.Column.FieldName == _gcRoleLabel.FieldName)
            {
                Rectangle rect = e.Bounds;
                Rectangle br = new Rectangle(rect.X, e.Bounds.Y, 16, 16);
                e.DisplayText = ""; // Do not Draw Text

                NameRecord record = _gridViewRoles.GetRow(e.RowHandle) as NameRecord;

                // The image is picked from the global list in three ways: labelled and permanent,
                // labelled only, or not labelled, including when the row is not a NameRecord.
                if (record != null && record.Label)
                {
                    // Draw as checked
                    if (record.IsPermanent)
                    {
                        e.Graphics.DrawImage(Global.ImageList.Images[384], br);
                    }
                    else
                    {
                        e.Graphics.DrawImage(Global.ImageList.Images[500], br);
                    }
                }
                else
                {
                    // Draw as unchecked
                    e.Graphics.DrawImage(Global.ImageList.Images[499], br);
                }
            }
        }

        /// <summary>
        /// Check/Uncheck Schema's label depending on the current state
        /// </summary>
        /// <param name="sender"> Grid contol </param>
        /// <param name="e"> Event arguments </param>
        private void _gridViewSchemas_CustomDrawCell(Object sender, RowCellCustomDrawEventArgs e)
        {
            // Same drawing rules as for roles, applied to the schemas grid's label column.
            if (e != null && e.Column != null && e.Column.FieldName == _gcSchemaLabel.FieldName)
            {
                Rectangle rect = e.Bounds;
                Rectangle br = new Rectangle(rect.X, e.Bounds.Y, 16, 16);
                e.DisplayText = ""; // Do not Draw Text

                NameRecord record = _gridViewSchemas.GetRow(e.RowHandle) as NameRecord;

                if (record != null && record.Label)
                {
                    // Draw as checked
                    if (record.IsPermanent)
                    {
                        e.Graphics.DrawImage(Global.ImageList.Images[384], br);
                    }
                    else
                    {
                        e.Graphics.DrawImage(Global.ImageList.Images[500], br);
                    }
                }
                else
                {
                    // Draw as unchecked
                    e.Graphics.DrawImage(Global.ImageList.Images[499], br);
                }
            }
        }

        #endregion

        #region Grid's routine

        /// <summary>
        /// Current schema grid control's GridView
        /// </summary>
        private GridView gridViewSchemas
        {
            get
            {
                // Yields null when the schemas grid's main view is not a GridView.
                return gridSchemas.GridControl.MainView as GridView;
            }
        }

        /// <summary>
        /// Current role grid control's GridView
        /// </summary>
        private GridView gridViewRoles
        {
            get
            {
                // Yields null when the roles grid's main view is not a GridView.
                return gridRoles.GridControl.MainView as GridView;
            }
        }

        #endregion

        #region RefreshMethods

        /// <summary>
        /// Wired in the designer, so it also runs when ActivateControl sets the database text; it
        /// stores the database and reloads the default schema list for it.
        /// </summary>
        private void comboBoxDatabase_TextChanged(object sender, EventArgs e)
        {
            _userProperties.Database = comboBoxDatabase.Text;
            trlCmbDefSchema.Trls = _userProperties.DefaultSchemasList;
            // The previous default schema belongs to the old database, so the selection falls back
            // to not-specified.
            trlCmbDefSchema.SelectedTrl = _userProperties.VirtualNotSpecified;           

            // Outside Alter, certificates, keys and the logins already used in this database are
            // reloaded for the new database.
            if (_userProperties.ActionType != EnumActionType.Alter)
            {
                trlcmbCertificates.Trl = CertificateListTrl.GetCertificateListTrl(_userProperties.Connection, _userProperties.Database);
                trlCmbKeys.Trl = AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(_userProperties.Connection, _userProperties.Database);
                trlCmbSqlServerLogins.RestrictList = LoginProperties.GetOccupiedLoginList(_userProperties.Connection, _userProperties.Database);
            }

            // Refreshes both grids and the combos that depend on the database.
            this.refreshData();
        }

        private void refreshData()
        {
            // Grids re-read their data sources; nothing is re-queried here.
            gridSchemas.RefreshDataSource();
            gridRoles.RefreshDataSource();

            // TrlComboBoxEditWithImages forces to reload list
            trlCmbDefLanguage.Refresh();
            trlCmbDefSchema.Refresh();

            teUserName.Refresh();
        }

        /// <summary>
        /// Use when new role or schema has been created outside this control window
        /// </summary>
        public void InvalidateCache()
        {
            // Lets an outside caller refresh the grids and combos after roles or schemas are
            // created elsewhere.
            refreshData();
        }

        private void loadLoginDropdownList()
        {
            // Loads all server logins, then sets the restrict list to the logins already used in
            // the current database.
            trlCmbSqlServerLogins.Trl = LoginListTrl.GetLoginListTrl(_userProperties.Connection);
            trlCmbSqlServerLogins.ShowRestrict = false;
            trlCmbSqlServerLogins.RestrictList = LoginProperties.GetOccupiedLoginList(_userProperties.Connection, _userProperties.Database);
        }

        #endregion

        #region Grids

        /// <summary>
        /// Label column: first visible, bound to "LabelInt", caption a single space, fixed width of
        /// 20, sortable but not editable, filtering and grouping off.
        /// </summary>
        private void setColumnLabelOptions(GridColumn gc)
        {
            gc.VisibleIndex = 0;
            gc.FieldName = "LabelInt";
            gc.Caption = " ";
            gc.OptionsColumn.AllowSize = false;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.True;
            gc.OptionsColumn.AllowEdit = false;
            gc.OptionsColumn.FixedWidth = true;
            gc.Width = 20;
        }

        /// <summary>
        /// Name column: second visible, bound to "Text", resizable, sortable, read-only, filtering
        /// and grouping off.
        /// </summary>
        private void setColumnTextOptions(GridColumn gc, string caption)
        {
            gc.VisibleIndex = 1;
            gc.FieldName = "Text";
            gc.Caption = caption;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.True;
            gc.OptionsColumn.AllowEdit = false;
            gc.OptionsColumn.FixedWidth = false;
        }

        /// <summary>
        /// The argument is cast to the grid control wrapper, so passing any other type throws; the
        /// grid enables grouping and the navigator panel and disables card view.
        /// </summary>
        private void initGridView(object toadGridControl)
        {
            ToadGridControl toad = (ToadGridControl)toadGridControl;
            GridView gv = (GridView) toad.GridControl.MainView;
            // Setup the toad grid control
            toad.AllowGroup = SettingOverride.Enable;
            toad.AllowCardView = false;
            toad.ShowNavigatorPanel = SettingOverride.Enable;

            // Setup the dev express grid
            gv.OptionsMenu.EnableColumnMenu = false;
            gv.OptionsMenu.EnableFooterMenu = false;
            gv.OptionsMenu.EnableGroupPanelMenu = false;
            gv.OptionsBehavior.AutoSelectAllInEditor = true;
            gv.FocusRectStyle = DrawFocusRectStyle.None;
            gv.OptionsView.ShowHorizontalLines = DefaultBoolean.True;
            gv.OptionsView.ShowVerticalLines = DefaultBoolean.True;
            gv.OptionsView.ShowFooter = false;            
            gv.OptionsCustomization.AllowFilter = false;

            // Focused cells are not highlighted and only one row can be selected; Tab moves
            // between cells, and columns can be resized but not moved.
            gv.OptionsSelection.EnableAppearanceFocusedCell = false;
            gv.OptionsSelection.MultiSelect = false;
            
            gv.OptionsNavigation.UseTabKey = true;
            gv.OptionsCustomization.AllowColumnMoving = false;
            gv.OptionsCustomization.AllowColumnResizing = true;
        }

        #endregion

        private void panel1_SizeChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Focuses the user name box and selects all of its text, for example so a caller can point
        /// the user at a name to retype.
        /// </summary>
        public void SelectAndFocusObjectName()
        {
            this.ActiveControl = teUserName;
            this.teUserName.SelectionStart = 0;
            this.teUserName.SelectionLength = this.teUserName.Text.Length;
        }

        /// <summary>
        /// Each of these returns the marker control that DOEHeaderControl.Add handed back for that
        /// row in MyInit.
        /// </summary>
        public System.Windows.Forms.Control UserNameControl
        {
            get
            {
                return _MissingNameExceptionPlace;
            }
        }
        public System.Windows.Forms.Control PasswordControl
        {
            get
            {
                return _MissingPasswordExceptionPlace;            
            }
        }
        public System.Windows.Forms.Control AKeyControl
        {
            get
            {
                return _MissingKeyExceptionPlace;
            }
        }
        public System.Windows.Forms.Control CertificateControl
        {
            get
            {
                return _MissingCertificateExceptionPlace;
            }
        }
        public System.Windows.Forms.Control SqlLoginControl
        {
            get
            {
                return _MissingSqlLoginExceptionPlace;
            }
        }
        public System.Windows.Forms.Control WinPrincipalControl
        {
            get
            {
                return _MissingWinPrincipalExceptionPlace;
            }
        }

        /// <summary>
        /// Wired in the designer; runs whenever the selected user type changes, including the
        /// selections made in ActivateControl.
        /// </summary>
        private void comboBoxUserType_TextChanged(object sender, EventArgs e)
        {
            TrlComboBoxEditWithImages cmb = (TrlComboBoxEditWithImages) sender;
            // Expects the selected item to wrap a VirtualChildTrl whose Tag is an EnumUseLogin;
            // any other item makes these casts throw.
            VirtualChildTrl item = ((VirtualChildTrl)((TrlComboBoxRepositoryItem)cmb.SelectedItem).Trl);
            EnumUseLogin selectedUserType = (EnumUseLogin) item.Tag;

            // Each case shows the editors its user type needs, hides the others and stores the
            // type in the model's For; an unknown value changes nothing.
            switch (selectedUserType)
            {
                case EnumUseLogin.Login:
                    teWindowsPrincipalName.Visible = false;
                    teUserName.Properties.ReadOnly = false;

                    trlCmbSqlServerLogins.Visible = true;
                    trlCmbKeys.Visible = false;
                    trlcmbCertificates.Visible = false;
                    tePasswordMain.Visible = false;

                    trlCmbDefSchema.Visible = true;
                    trlCmbDefLanguage.Visible = false;

                    _userProperties.For = EnumUseLogin.Login;
                    // On Create the model's login name follows the login combo, or is empty when
                    // no real login is chosen.
                    if (_userProperties.ActionType == EnumActionType.Create)
                    {
                        if (trlCmbSqlServerLogins.SelectedTrl != null && trlCmbSqlServerLogins.SelectedTrl != _userProperties.VirtualNotSpecified)
                        {
                            _userProperties.LoginName = trlCmbSqlServerLogins.SelectedTrl.Name;
                        }
                        else
                        {
                            _userProperties.LoginName = string.Empty;
                        }
                        
                    }

                    break;

                case EnumUseLogin.SameNameLogin:
                    teWindowsPrincipalName.Visible = false;
                    // With SameNameLogin the user name cannot be typed; it is taken from the
                    // login.
                    teUserName.Properties.ReadOnly = true;

                    trlCmbSqlServerLogins.Visible = true;
                    trlCmbKeys.Visible = false;
                    trlcmbCertificates.Visible = false;
                    tePasswordMain.Visible = false;

                    trlCmbDefSchema.Visible = true;
                    trlCmbDefLanguage.Visible = false;

                    _userProperties.For = EnumUseLogin.SameNameLogin;

                    if (_userProperties.ActionType == EnumActionType.Create)
                    {
                        _userProperties.LoginName = (trlCmbSqlServerLogins.SelectedTrl != null && trlCmbSqlServerLogins.SelectedTrl != _userProperties.VirtualNotSpecified)
                            ? trlCmbSqlServerLogins.SelectedTrl.Name : string.Empty;
                    }

                    // The user name is copied from the model's login name when a real login is
                    // selected, or outside Create when the combo holds a non-empty login name;
                    // otherwise it is cleared.
                    if ((trlCmbSqlServerLogins.SelectedTrl != null && trlCmbSqlServerLogins.SelectedTrl != _userProperties.VirtualNotSpecified) 
                        || (_userProperties.ActionType != EnumActionType.Create && !string.IsNullOrEmpty((string)trlCmbSqlServerLogins.EditValue)))
                    {
                        teUserName.Text = _userProperties.LoginName;
                    }
                    else
                    {
                        teUserName.Text = string.Empty;
                    }

                    break;

                // Certificate and asymmetric key users show only their own picker, with no default
                // schema or language.
                case EnumUseLogin.Certificate:
                    teWindowsPrincipalName.Visible = false;
                    teUserName.Properties.ReadOnly = false;

                    trlCmbSqlServerLogins.Visible = false;
                    trlCmbKeys.Visible = false;
                    trlcmbCertificates.Visible = true;
                    tePasswordMain.Visible = false;

                    trlCmbDefSchema.Visible = false;
                    trlCmbDefLanguage.Visible = false;

                    _userProperties.For = EnumUseLogin.Certificate;
                    break;
                case EnumUseLogin.AsymmetricKey:
                    teWindowsPrincipalName.Visible = false;
                    teUserName.Properties.ReadOnly = false;

                    trlCmbSqlServerLogins.Visible = false;
                    trlCmbKeys.Visible = true;
                    trlcmbCertificates.Visible = false;
                    tePasswordMain.Visible = false;

                    trlCmbDefSchema.Visible = false;
                    trlCmbDefLanguage.Visible = false;

                    _userProperties.For = EnumUseLogin.AsymmetricKey;
                    break;
                // Without a login, only the default schema row stays visible.
                case EnumUseLogin.WithoutLogin:
                    teWindowsPrincipalName.Visible = false;
                    teUserName.Properties.ReadOnly = false;

                    trlCmbSqlServerLogins.Visible = false;
                    trlCmbKeys.Visible = false;
                    trlcmbCertificates.Visible = false;
                    tePasswordMain.Visible = false;
                    
                    trlCmbDefSchema.Visible = true;
                    trlCmbDefLanguage.Visible = false;

                    _userProperties.For = EnumUseLogin.WithoutLogin;
                    break;
                // Password-based users show the password row together with the default schema and
                // language rows.
                case EnumUseLogin.WithPassword:
                    teWindowsPrincipalName.Visible = false;
                    teUserName.Properties.ReadOnly = false;

                    trlCmbSqlServerLogins.Visible = false;
                    trlCmbKeys.Visible = false;
                    trlcmbCertificates.Visible = false;
                    tePasswordMain.Visible = true;
                    
                    trlCmbDefSchema.Visible = true;
                    trlCmbDefLanguage.Visible = true;

                    _userProperties.For = EnumUseLogin.WithPassword;
                    break;
                case EnumUseLogin.FromWinPrincipal:
                    teWindowsPrincipalName.Visible = true;
                    teUserName.Properties.ReadOnly = false;

                    trlCmbSqlServerLogins.Visible = false;
                    trlCmbKeys.Visible = false;
                    trlcmbCertificates.Visible = false;
                    tePasswordMain.Visible = false;
                    
                    trlCmbDefSchema.Visible = true;
                    trlCmbDefLanguage.Visible = true;

                    _userProperties.For = EnumUseLogin.FromWinPrincipal;
                    // A Windows principal user takes its login name from the principal text, or an
                    // empty name when that text is empty.
                    if (!string.IsNullOrEmpty(teWindowsPrincipalName.TextValue))
                    {
                        _userProperties.LoginName = teWindowsPrincipalName.TextValue;
                    }
                    else
                    {
                        _userProperties.LoginName = string.Empty;
                    }
                    
                    break;
                default:
                    break;
            }

            // Refreshes the grids and the dependent combos after the visible editors change.
            this.refreshData();
        }

        #endregion        
    }
}
