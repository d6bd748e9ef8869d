/*
 * A document-editor form for creating, copying or altering a user-defined type, which the user can
 * switch between a plain data type and a table type with a combo box. Initialize builds a shared
 * UddtCommon model from the form's Trl and binds its parts to the property grid, the columns
 * control and the constraints control. It also wires name events that copy names from the name
 * control into the model. setPanelsVisibility runs when the combo box changes; it flips the
 * model's table-type flag and swaps the visible panel and the Constraints page. GetScript checks
 * names and columns, then joins the model's script with the extended-properties script (outside
 * Azure) and returns them as notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;

namespace Quest.Toad.SqlServer.Doe.UDT
{
    public sealed class UdtEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// These localized captions are both the combo box items and the values TableType compares
        /// against, so the combo box text must match one of them exactly for its type to be
        /// recognised.
        /// </summary>
        private static readonly string normalUDT = Global.GetString(typeof(UdtEditForm), "User-defined data type");
        private static readonly string tableUDT = Global.GetString(typeof(UdtEditForm), "User-defined table type");

        private System.ComponentModel.IContainer components;
        private DoePageControl doePageGeneral;
        private BasePropertyGrid lpg;
        private ObjectNameControl objectNameControl;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private ColumnsControl columnsControl;
        private DoePageControl doePageConstraints;
        private TableConstraintsControl constraintsControl;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxUdtType;

        // Undo variables
        private UddtCommon _uddtCommon;
        /// <summary>
        /// For actions other than Create, these hold the identity of the loaded object; GetScript
        /// compares them to reject a CreateLike that keeps the same database, schema and name.
        /// </summary>
        private string _originalName = String.Empty;
        private string _originalOwner = String.Empty;
        private string _originalDatabase = String.Empty;
        /// <summary>
        /// Starts as None so that Initialize looks up the database comparison style only if it is
        /// still unset, then hands it to the extended-properties page.
        /// </summary>
        private EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;
        /// <summary>
        /// Schema that Initialize gives the model when it has no owner.
        /// </summary>
        private string dboValue = "dbo";

        ExtendedPropertiesPage pageExtended;

        /// <summary>
        /// Set in Initialize; when true, no extended-properties page is created, and every use of
        /// pageExtended below is inside a check of this flag.
        /// </summary>
        private bool _isAzure = false;

        public UdtEditForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the General page and the Constraints page. The General page holds a header panel
        /// with the name control and type combo box, plus a property-grid panel and a columns panel
        /// that fill the same space; setPanelsVisibility shows only one of the latter two.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UdtEditForm));
            this.doePageGeneral = new DoePageControl();
            this.panel3 = new System.Windows.Forms.Panel();
            this.columnsControl = new ColumnsControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lpg = new BasePropertyGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBoxUdtType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.objectNameControl = new ObjectNameControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageConstraints = new DoePageControl();
            this.constraintsControl = new TableConstraintsControl();
            this.doePageGeneral.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxUdtType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.doePageConstraints.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, ((string[])(null)));
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.Controls.Add(this.panel3);
            this.doePageGeneral.Controls.Add(this.panel2);
            this.doePageGeneral.Controls.Add(this.panel1);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "UDDTs\\Define_General_UDDT_Properties_.htm");
            this.doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.columnsControl);
            this.helpTopicProvider.SetHelpFile(this.panel3, "");
            this.helpTopicProvider.SetHelpTopic(this.panel3, "");
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // columnsControl
            // 
            this.columnsControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.columnsControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.columnsControl, "columnsControl");
            this.helpTopicProvider.SetHelpFile(this.columnsControl, "");
            this.helpTopicProvider.SetHelpTopic(this.columnsControl, "");
            this.columnsControl.Name = "columnsControl";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.lpg);
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // lpg
            // 
            resources.ApplyResources(this.lpg, "lpg");
            this.lpg.BackColor = System.Drawing.Color.Transparent;
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.comboBoxUdtType);
            this.panel1.Controls.Add(this.objectNameControl);
            resources.ApplyResources(this.panel1, "panel1");
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            // 
            // comboBoxUdtType
            // 
            resources.ApplyResources(this.comboBoxUdtType, "comboBoxUdtType");
            this.helpTopicProvider.SetHelpFile(this.comboBoxUdtType, "");
            this.helpTopicProvider.SetHelpTopic(this.comboBoxUdtType, "");
            this.comboBoxUdtType.Name = "comboBoxUdtType";
            this.comboBoxUdtType.Properties.AutoHeight = ((bool)(resources.GetObject("comboBoxUdtType.Properties.AutoHeight")));
            this.comboBoxUdtType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxUdtType.Properties.Buttons"))))});
            this.comboBoxUdtType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboBoxUdtType.SelectedIndexChanged += new System.EventHandler(this.comboBoxUdtType_SelectedIndexChanged);
            // 
            // objectNameControl
            // 
            this.objectNameControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.objectNameControl.Appearance.Options.UseBackColor = true;
            this.objectNameControl.Appearance.Options.UseFont = true;
            this.objectNameControl.CanGiveFocus = true;
            this.objectNameControl.DatabaseName = "";
            resources.ApplyResources(this.objectNameControl, "objectNameControl");
            this.helpTopicProvider.SetHelpFile(this.objectNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameControl, "");
            this.objectNameControl.Name = "objectNameControl";
            this.objectNameControl.ObjectName = "";
            this.objectNameControl.SchemaName = "";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // doePageConstraints
            // 
            this.doePageConstraints.Controls.Add(this.constraintsControl);
            this.doePageConstraints.Description = null;
            resources.ApplyResources(this.doePageConstraints, "doePageConstraints");
            this.helpTopicProvider.SetHelpFile(this.doePageConstraints, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageConstraints, "");
            this.doePageConstraints.ImageIndex = 44;
            this.doePageConstraints.Name = "doePageConstraints";
            this.doePageConstraints.ShowLabel = false;
            this.doePageConstraints.ShowPage = true;
            // 
            // constraintsControl
            // 
            this.constraintsControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.constraintsControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.constraintsControl, "constraintsControl");
            this.helpTopicProvider.SetHelpFile(this.constraintsControl, "");
            this.helpTopicProvider.SetHelpTopic(this.constraintsControl, "");
            this.constraintsControl.Name = "constraintsControl";
            this.constraintsControl.TabStop = false;
            // 
            // UdtEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageGeneral);
            this.Controls.Add(this.doePageConstraints);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "UDDTs\\Define_General_UDDT_Properties_.htm");
            this.Name = "UdtEditForm";
            this.Pages.AddRange(new DoePageControl[] {
            this.doePageGeneral,
            this.doePageConstraints});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageConstraints, 0);
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.doePageGeneral.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxUdtType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.doePageConstraints.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets value
        /// </summary>
        public bool TableType
        {
            // True only when the combo box shows exactly the table-type caption; any other text,
            // including empty, reads as a plain data type.
            get
            {
                return (comboBoxUdtType.Text == tableUDT);
            }
            set
            {
                // Writes the caption into the combo box; setPanelsVisibility later reads it back
                // through the getter and copies it into the model.
                if (value == true)
                {
                    comboBoxUdtType.Text = tableUDT;
                    comboBoxUdtType.SelectedText = tableUDT;
                }
                else
                {
                    comboBoxUdtType.Text = normalUDT;
                    comboBoxUdtType.SelectedText = normalUDT;
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Order matters here: the combo box needs its items before TableType is set, and the model
        /// must exist before setPanelsVisibility and the control bindings run. Names must also be
        /// synced before DatabaseObject is read from the model.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            _isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection);

            // Azure connections get no Extended Properties tab.
            if (!_isAzure)
            {
                // add extended tab
                pageExtended = new ExtendedPropertiesPage();
                Controls.Add(pageExtended);
                Pages.Add(pageExtended);
                helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
                helpTopicProvider.SetHelpTopic(pageExtended, "Define_Extended_Properties.htm");
            }

            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");

            comboBoxUdtType.Properties.Items.Add(normalUDT);
            comboBoxUdtType.Properties.Items.Add(tableUDT);

            // Resets the combo box to a plain type before the model exists; if setPanelsVisibility
            // runs now, it does nothing because _uddtCommon is still null.
            TableType = false;

            _uddtCommon = new UddtCommon(Trl, ActionType, ScriptOptions.GetScriptOptionsForDOE(Trl.Connection));

            // On servers whose major version is below 10, the model is forced to a plain type and
            // the combo box is locked.
            if (_uddtCommon.UddtProperties.Connection.Version.Major < 10)
            {
                TableType = false;
                _uddtCommon.IsTableType = false;
                comboBoxUdtType.Enabled = false;
            }

            // Shows the model's own type, for example an existing table type when editing;
            // setPanelsVisibility then matches the panels and the Constraints page to it.
            TableType = _uddtCommon.IsTableType;

            setPanelsVisibility();
            
            // For existing objects the name control is seeded from the parsed Trl (Schema,
            // Extra[1] and DatabaseObject); in Create mode it gets only the Trl. Either way the
            // type combo box goes into the control's header.
            if (ActionType != EnumActionType.Create)
            {
                objectNameControl.ActivateControl(Trl.Parser.Schema, Trl.Parser.Extra[1], Trl.Parser.DatabaseObject, Trl, ActionType, true);
                objectNameControl.AddControlToHeader(Global.GetString(typeof(UdtEditForm), "&Type:"), comboBoxUdtType);
            }
            else
            {
                objectNameControl.ActivateControl(Trl);
                objectNameControl.AddControlToHeader(Global.GetString(typeof(UdtEditForm), "&Type:"), comboBoxUdtType);
            }

            // An empty owner becomes dbo; in Create mode NamesFromControlToObject below replaces
            // it with the control's schema.
            if (string.IsNullOrEmpty(_uddtCommon.Owner))
            {
                _uddtCommon.Owner = dboValue;
            }

            // Extra[1] is read here only when Extra has at least two elements.
            if (Trl.Parser.Extra != null && Trl.Parser.Extra.Length > 1)
            {
                objectNameControl.SchemaName = Trl.Parser.Extra[1];
            }

            lpg.SelectedObject = _uddtCommon.UddtProperties;
            columnsControl.ActivateControl(_uddtCommon.TableProperties);
            constraintsControl.ActivateControl(Trl, _uddtCommon.TableProperties);

            // TabIndexChanged triggers the full three-name sync, while the object-name and
            // database-name events each update a single model field.
            objectNameControl.TabIndexChanged += new EventHandler(objectNameControl_TextAnyDataChanged);
            objectNameControl.ObjectNameChanged += new EventHandler(objectNameControl_ObjectNameChanged);
            objectNameControl.DataBaseNameChanged += new EventHandler(objectNameControl_DataBaseNameChanged);


            // Create pushes the control's names into the model. Other actions push the model's
            // names into the control and record them as the originals that GetScript checks for
            // CreateLike.
            if (this.ActionType == EnumActionType.Create)
            {
                NamesFromControlToObject();
            }
            else
            {
                NamesFromObjectToControl();
                _originalDatabase = _uddtCommon.Database;
                _originalOwner = _uddtCommon.Owner;
                _originalName = _uddtCommon.Name;
            }

            // CreateLike focuses and selects the copied name; GetScript rejects it if it stays
            // unchanged together with the schema and database.
            if (ActionType == EnumActionType.CreateLike)
            {
                objectNameControl.SelectAndFocusObjectName();
            }

            DatabaseObject = _uddtCommon.Name;
            DatabaseType = Global.GetString(typeof(UdtEditForm), "User-Defined Data Type");

            if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
            {
                _enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location, Connection);
            }

            if(!_isAzure)
            {
                pageExtended.ComparisonStyle = _enumCollationComparisonStyle;
                if (ActionType != EnumActionType.Create)
                {
                    // Existing objects load their extended properties using the object's info and
                    // a Trl at the form's location plus /EXTENDEDPROPERTIES. In Create mode the
                    // page gets its object info later, in GetScript.
                    pageExtended.Initialize(
                        ActionType,
                        ExtendedPropsObjectInfo.GetUDDTInfo(Connection, _uddtCommon.Database, _uddtCommon.Owner, _uddtCommon.Name), new UddtExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Connection));
                }

                // Lets the extended-properties page handle the form's pre-close event.
                FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
            }

            ActivePageChanged += new EventHandler(UdtEditForm_ActivePageChanged);
        }

        /// <summary>
        /// The Constraints page shows its current row and refreshes its grid. Returning to General
        /// refreshes the columns grid only for table types, the one case where the columns panel is
        /// visible.
        /// </summary>
        private void UdtEditForm_ActivePageChanged(object sender, EventArgs e)
        {
            if (ActivePage.Name == doePageConstraints.Name)
            {
                constraintsControl.ShowCurrentRow();
                constraintsControl.RefreshGridControl();
            }
            else if (ActivePage.Name == doePageGeneral.Name && _uddtCommon.IsTableType)
            {
                columnsControl.RefreshGridControl();
            }
        }

        /// <summary>
        /// Copies the combo box state into the model, then shows the property-grid panel for plain
        /// types or the columns panel for table types. It also inserts the Constraints page at
        /// index 1 or removes it; the Contains checks stop repeated calls from adding the page
        /// twice or removing a missing one.
        /// </summary>
        private void setPanelsVisibility()
        {
            if (_uddtCommon != null)
            {
                _uddtCommon.IsTableType = TableType;

                panel2.Visible = !_uddtCommon.IsTableType;
                panel3.Visible = _uddtCommon.IsTableType;

                doePageConstraints.Visible = _uddtCommon.IsTableType;
                if (_uddtCommon.IsTableType && !Pages.Contains(doePageConstraints))
                {
                    Pages.Insert(1, doePageConstraints);
                }
                else if (!_uddtCommon.IsTableType && Pages.Contains(doePageConstraints))
                {
                    Pages.Remove(doePageConstraints);
                }

                panel2.Dock = DockStyle.Fill;
                panel3.Dock = DockStyle.Fill;
            }
        }

        private void objectNameControl_DataBaseNameChanged(object sender, EventArgs e)
        {
            _uddtCommon.Database = objectNameControl.DatabaseName;
        }

        /// <summary>
        /// Updates only the model's name and the DatabaseObject caption; schema and database are
        /// left untouched.
        /// </summary>
        private void objectNameControl_ObjectNameChanged(object sender, EventArgs e)
        {
            _uddtCommon.Name = objectNameControl.ObjectName;
            DatabaseObject = _uddtCommon.Name;
        }

        private void objectNameControl_TextAnyDataChanged(object sender, EventArgs e)
        {
            NamesFromControlToObject();
        }

        /// <summary>
        /// The control's schema becomes the model's Owner.
        /// </summary>
        private void NamesFromControlToObject()
        {
            _uddtCommon.Database = objectNameControl.DatabaseName;
            _uddtCommon.Owner = objectNameControl.SchemaName;
            _uddtCommon.Name = objectNameControl.ObjectName;
        }

        private void NamesFromObjectToControl()
        {
            objectNameControl.DatabaseName = _uddtCommon.Database;
            objectNameControl.SchemaName = _uddtCommon.Owner;
            objectNameControl.ObjectName = _uddtCommon.Name;
        }

        /// <summary>
        /// Claims a Trl only if it uses this form's connection and is a UddtTrl.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection && trl is UddtTrl;
        }

        protected override Quest.Toad.SqlServer.Trl.BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new UddtPropertiesTrl(propertiesTrlLocation, connection);
        }

        #endregion Private Methods

        #region Event handlers

        /// <summary>
        /// Re-syncs names first, then gathers every validation error instead of stopping at the
        /// first. Script and notifications are built only when there are no errors, so the returned
        /// ScriptInfo holds either errors or notifications.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            errorProvider.Clear();
            NamesFromControlToObject();

            ScriptInfo si = new ScriptInfo();
            if (string.IsNullOrEmpty(objectNameControl.ObjectName))
            {
                string titleMessage = Global.GetString(typeof(UdtEditForm), "Missing Name");
                string textMessage = Global.GetString(typeof(UdtEditForm), "You must specify a UDDT name");
                ScriptError error = new ScriptError(titleMessage, textMessage, doePageGeneral, objectNameControl.MissingNameExceptionPlace, null);
                errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, error.Description);
                si.Errors.Add(error);
            }

            // Table types need at least one column; a null list counts as empty.
            if (TableType)
            {
                if (_uddtCommon.TableProperties.ColumnsList == null || _uddtCommon.TableProperties.ColumnsList.Count < 1)
                {
                    ScriptError error = new ScriptError(Global.GetString(typeof(UdtEditForm), "Empty column list"), Global.GetString(typeof(UdtEditForm), "You must specify table column list"), doePageGeneral, columnsControl.GridControlPosition, null);
                    errorProvider.SetError(columnsControl.GridControlPosition, error.Description);
                    si.Errors.Add(error);
                }
            }

            // A CreateLike copy that keeps the original database, owner and name is refused. The
            // test uses exact string equality, so a name that differs only in letter case passes
            // this check.
            if (_uddtCommon.Name == _originalName && ActionType == EnumActionType.CreateLike && _uddtCommon.Owner == _originalOwner && _uddtCommon.Database == _originalDatabase)
            {
                string titleMessage = Global.GetString(typeof(UdtEditForm), "Invalid Name");
                string textMessage = Global.GetString(typeof(UdtEditForm), "This UDDT already exists. Please specify a different name.");
                ScriptError error = new ScriptError(titleMessage, textMessage, doePageGeneral, objectNameControl.MissingNameExceptionPlace, null);
                errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, error.Description);
                si.Errors.Add(error);
            }

            // dar stays CREATED and trl stays null for any action other than Create, CreateLike or
            // Edit.
            ObjectActivity dar = ObjectActivity.CREATED;
            ITrl trl = null;

            if (si.Errors.Count == 0)
            {
                ContextDatabaseForAzure = _uddtCommon.Database;
                if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
                {
                    dar = ObjectActivity.CREATED;

                    // A new object gets a Trl built from the model's database, owner and name, and
                    // the extended-properties page is pointed at the same object so its script
                    // targets the new name.
                    trl = UddtTrl.GetUddtTrl(Connection, _uddtCommon.Database, _uddtCommon.Owner, _uddtCommon.Name);

                    if (!_isAzure)
                    {
                        pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.
                        GetUDDTInfo(Connection, _uddtCommon.Database, _uddtCommon.Owner, _uddtCommon.Name));
                    }
                }
                else if (ActionType == EnumActionType.Edit)
                {
                    dar = ObjectActivity.ALTERED;
                    trl = Trl;
                }

                NotificationInfo mainNotification = new NotificationInfo(dar, trl);
                ScriptClass sc = _uddtCommon.GetScript();

                string extPropsScript = String.Empty;

                if (!_isAzure)
                {
                    extPropsScript = pageExtended.GenerateScript(sc.Recreated);

                    // When the model produces no script but extended properties changed, a USE
                    // statement for the model's database comes first, followed by whatever
                    // AppendGoCommand adds for the script options. For example, database Sales
                    // gives "USE [Sales];" before the extended-property statements.
                    if (string.IsNullOrEmpty(sc.Script) && !string.IsNullOrEmpty(extPropsScript))
                    {
                        StringBuilder sbItem = new StringBuilder();
                        sbItem.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(_uddtCommon.Database));
                        ScriptUtils.AppendGoCommand(sbItem, _uddtCommon.ScriptOptions);

                        sc.Script = sbItem.ToString();
                    }
                }

                // One notification carries the type script and the extended-properties script
                // combined.
                mainNotification.Append(sc.ToString() + extPropsScript);

                si.NotificationInfo.Add(mainNotification);

                // Each Trl that the table properties marked for invalidation gets its own
                // notification with the same activity.
                foreach (ITrl tbl in _uddtCommon.TableProperties.TrlsForInvalidate.Values)
                {
                    si.NotificationInfo.Add(new NotificationInfo(dar, tbl));
                }
            }

            return si;
        }

        #endregion Event handlers

        #region Toolbar button event handlers

        /// <summary>
        /// After the base refresh, also reloads the name control's data.
        /// </summary>
        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            objectNameControl.RefreshData();
        }

        #endregion Toolbar button event handlers

        /// <summary>
        /// Each change of type selection updates the model's flag and rebuilds the panels and
        /// pages.
        /// </summary>
        private void comboBoxUdtType_SelectedIndexChanged(object sender, EventArgs e)
        {
            setPanelsVisibility();
        }
    }
}
