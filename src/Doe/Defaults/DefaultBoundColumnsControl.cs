/*
 * Hosts a table picker and an editor for choosing bound columns, and turns the chosen columns into
 * DBObjectIDStruct entries. LoadTables must run first: it stores the connection and fills the
 * picker with the tables of one database. Changing the picked table raises TextChanged, which
 * reloads every column of that table with the cache invalidated and an empty selection, then
 * raises ObjectNameChanged. Setting BoundColumnsNames reloads the same table from cache and marks
 * the given columns as selected, while reading it turns the editor's current selection back into
 * DBObjectIDStruct entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Components;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Defaults
{
    public sealed class DefaultBoundColumnsControl : BaseControl
    {
        public DefaultBoundColumnsControl()
        {
            // The designer-built controls must exist before InitializeComponentOwn, because it
            // places the picker in the header and hooks its events.
            InitializeComponent();

            InitializeComponentOwn();
        }
        private void InitializeComponentOwn()
        {
            // The combo box becomes the header's labelled editor, with the ampersand giving the
            // Table label its access key.
            DefaultBoundColumnsHeader.Add("&Table:", trlComboBoxTableList);
            // A finished text change drives LoadColumns and ObjectNameChanged, while
            // EditValueChanging is only forwarded to this control's own ObjectNameChanging
            // subscribers.
            this.trlComboBoxTableList.TextChanged += new System.EventHandler(this.OnTextTableChanged);
            this.trlComboBoxTableList.EditValueChanging += new ChangingEventHandler(this.OnTextTableChanging);
            // Replaces the Short display type set by the designer, because it runs after
            // InitializeComponent.
            trlComboBoxTableList.DisplayType = TrlDisplayType.ShortWithNotA;
        }
        // ====================================================
        // ====================================================
        public event ChangingEventHandler ObjectNameChanging;
        /// <summary>
        /// Raised after the columns have been reloaded for a newly picked table, or by RefreshData
        /// with null event args.
        /// </summary>
        public event System.EventHandler ObjectNameChanged;

       // ====================================================
        // ====================================================
        public string SchemaName
        {
            get
            {
                // With no picked table this returns an empty string; otherwise it returns the
                // second Extra part of the picked entry's parser.
                ITrl itrlSelected = this.trlComboBoxTableList.SelectedTrl;
                if (itrlSelected == null)
                {
                    return String.Empty;
                }
                else
                {
                    // This is the same Extra[1] part that LoadColumns checks and keeps as the
                    // previous schema name.
                    return itrlSelected.Parser.Extra[1];
                }
            }
        }
        public string ObjectName
        {
            get
            {
                ITrl itrlSelected = this.trlComboBoxTableList.SelectedTrl;
                if (itrlSelected == null)
                {
                    return String.Empty;
                }
                else
                {
                    // The parser's DatabaseObject part, which LoadColumns passes as the table
                    // whose columns it loads.
                    return itrlSelected.Parser.DatabaseObject;
                }
            }
        }

        // ====================================================
        // ====================================================
        public string GetDatabaseName()
        {
            ITrl itrlSelected = this.trlComboBoxTableList.SelectedTrl;
            if (itrlSelected == null)
            {
                return String.Empty;
            }
            else
            {
                // The parser's Schema part is returned here, and LoadColumns passes this method
                // itself as a delegate to ColumnProperties2.
                return itrlSelected.Parser.Schema;
            }
        }

        // ====================================================
        // ====================================================
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<DBObjectIDStruct> BoundColumnsNames
        {
            get
            {
                // Reads the editor's current selection, so the result reflects any changes the
                // user has made.
                IList<ColumnProperties2> lstColumns = this.boundColumnsEditControlColumns.ObjectListSelected;
                if (lstColumns == null)
                {
                    // A null selection yields an empty list rather than null.
                    lstColumns = new List<ColumnProperties2>(0);
                }
                List<DBObjectIDStruct> lstDBObjectIDStruct = new List<DBObjectIDStruct>(lstColumns.Count);
                foreach (ColumnProperties2 columnProperties in lstColumns)
                {
                    // Only the column name and the Column object type are filled in, and the other
                    // three parts are null.
                    lstDBObjectIDStruct.Add(new DBObjectIDStruct(columnProperties.ColumnName, null, null, null, ToadObjectType.Column));
                }
                return lstDBObjectIDStruct;
            }
            set
            {
                // Passes false, so the table's columns come from cache, unlike a table change,
                // which passes true.
                this.LoadColumns(value, false);
            }
        }
        // ====================================================
        // ====================================================
        public void LoadTables(ITrl itrl, string sDatabaseName, string sSchemaName, bool invalidateCache)
        {
            // LoadColumns uses this connection and skips loading columns while it is null, so this
            // call has to come first.
            _connection = itrl.Connection;
            TableListTrl trlTables = TableListTrl.GetTableListTrl(itrl.Connection, sDatabaseName);
            this.trlComboBoxTableList.Trl = trlTables;
        }//LoadTables

        // ====================================================
        // ====================================================
        void LoadColumns(List<DBObjectIDStruct> lstdbObjectIDStructResult, bool invalidateCache)
        {
            // LoadColumns reads the picked item from EditValue, not SelectedTrl as the name
            // properties do.
            TrlComboBoxRepositoryItem repo = this.trlComboBoxTableList.EditValue as TrlComboBoxRepositoryItem;
            ITrl itrlObject = (repo == null ? null : repo.Trl);

            if (itrlObject == null)
            {
                // With no picked table the editor is not cleared, and the previous names are left
                // unchanged.
                return;
            }
            // Cleared before the guard below, so a table with a missing name part leaves the
            // editor empty.
            boundColumnsEditControlColumns.Clear();
            if (_connection != null && !DoeUtils.IsBlankOrEmptyString(itrlObject.Parser.Schema) && !String.IsNullOrEmpty(itrlObject.Parser.Extra[1]) && !String.IsNullOrEmpty(itrlObject.Parser.DatabaseObject))
            {
                // Loads every column of the table, and invalidateCache decides whether the cache
                // is bypassed.
                List<ColumnProperties2> lstAllColumns = ColumnProperties2.LoadTableColumns(_connection, GetDatabaseName, null, true, itrlObject.Parser.Schema, itrlObject.Parser.Extra[1], itrlObject.Parser.DatabaseObject, invalidateCache);
                ArrayList arrTableColumns = new ArrayList(lstAllColumns.Count);

                foreach (ColumnProperties2 columnProperties in lstAllColumns)
                {
                    arrTableColumns.Add(new DBObjectIDStruct(columnProperties.ColumnName, null, null, null, ToadObjectType.Column));
                }


                if (lstdbObjectIDStructResult == null)
                {
                    lstdbObjectIDStructResult = new List<DBObjectIDStruct>(0);
                }

                // Create new Binding list
                List<ColumnProperties2> lstColumnProperties = new List<ColumnProperties2>(lstdbObjectIDStructResult.Count);

                // Create new Binding list of selected columns
                ColumnProperties2 curColumnProperty = null;
                foreach (DBObjectIDStruct objStruct in lstdbObjectIDStructResult)
                {
                    // Each selected column is built as a new Create-mode property on the current
                    // connection, named from the entry's ChildObjectName.
                    curColumnProperty = new ColumnProperties2(_connection, GetDatabaseName, null, true, EnumActionType.Create);

                    curColumnProperty.ColumnName = objStruct.ChildObjectName;

                    // When a table column with this name is found, its data type is copied;
                    // otherwise the selected entry keeps no data type.
                    ColumnProperties2 objColumnProperties = ColumnProperties2.FindColumnProperties(lstAllColumns, curColumnProperty.ColumnName);
                    if (objColumnProperties != null)
                    {
                        curColumnProperty.DataType = objColumnProperties.DataType;
                    }
                    lstColumnProperties.Add(curColumnProperty);
                }
                // The editor receives all of the table's columns together with the selected subset
                // built above.
                boundColumnsEditControlColumns.ActivateControl(lstAllColumns, lstColumnProperties, true);
            }
            // These three fields are set even when the guard skipped loading, as long as a table
            // is picked.
            this._sTableNameColumnsPrevious = itrlObject.Parser.DatabaseObject;
            this._sSchemaNameColumnsPrevious = itrlObject.Parser.Extra[1];
            this._sDatabaseNameColumnsPrevious = itrlObject.Parser.Schema;
        }//LoadColumns
        // ====================================================
        // ====================================================
        IConnection _connection;
        // ====================================================
        // ====================================================
        string _sDatabaseNameColumnsPrevious;
        string _sSchemaNameColumnsPrevious;
        string _sTableNameColumnsPrevious;
        /// <summary>
        /// Passing null clears any selection and true forces a fresh column load before subscribers
        /// are told of the change.
        /// </summary>
        private void OnTextTableChanged(object sender, System.EventArgs e)
        {
            LoadColumns(null, true);
            if (this.ObjectNameChanged != null)
            {
                this.ObjectNameChanged(this, e);
            }
        }
        private void OnTextTableChanging(object sender, ChangingEventArgs e)
        {
            if (this.ObjectNameChanging != null)
            {
                // The same ChangingEventArgs instance is passed on, so a subscriber's changes to
                // it reach the editor.
                this.ObjectNameChanging(this, e);
            }
        }
        // ====================================================
        // ====================================================
        public void RefreshData()
        {
            // Reuses the table-change path, so subscribers to ObjectNameChanged receive null event
            // args.
            OnTextTableChanged(this, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // ====================================================
        // ====================================================
        private System.ComponentModel.IContainer components;
        private NJFLib.Controls.CollapsibleSplitter collapsibleSplitter;
        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl baseGridControl1;
        /// <summary>
        /// Shows the table's columns and holds the selection that BoundColumnsNames reads and
        /// writes.
        /// </summary>
        private BoundColumnsEditControl boundColumnsEditControlColumns;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl DefaultBoundColumnsHeader;
        /// <summary>
        /// The table picker whose selection is the source of SchemaName, ObjectName and the table
        /// that LoadColumns uses.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Base.SqlServerTrlComboBoxEdit trlComboBoxTableList;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultBoundColumnsControl));
            this.collapsibleSplitter = new NJFLib.Controls.CollapsibleSplitter();
            this.baseGridControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.boundColumnsEditControlColumns = new Quest.Toad.SqlServer.Doe.Defaults.BoundColumnsEditControl();
            this.DefaultBoundColumnsHeader = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.trlComboBoxTableList = new Quest.Toad.SqlServer.Doe.Base.SqlServerTrlComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.baseGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlComboBoxTableList.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // splitReports
            // 
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.collapsibleSplitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter.ControlToHide = null;
            this.collapsibleSplitter.Cursor = System.Windows.Forms.Cursors.HSplit;
            resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            this.collapsibleSplitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Name = "splitReports";
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            // 
            // baseGridControl1
            // 
            this.baseGridControl1.AllowGroup = Quest.Toad.Grid.SettingOverride.Disallowed;
            this.baseGridControl1.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.baseGridControl1.ConfirmationRowDeletion = false;
            this.baseGridControl1.Connection = null;
            resources.ApplyResources(this.baseGridControl1, "baseGridControl1");
            this.helpTopicProvider.SetHelpFile(this.baseGridControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.baseGridControl1, "");
            this.baseGridControl1.Name = "baseGridControl1";
            this.baseGridControl1.ResetPropertyEditableOnThis = null;
            this.baseGridControl1.ShowContextMenu = false;
            this.baseGridControl1.ShowNavigatorPanelEditButtons = true;
            this.baseGridControl1.UseEmbeddedNavigator = false;
            // 
            // boundColumnsEditControlColumns
            // 
            resources.ApplyResources(this.boundColumnsEditControlColumns, "boundColumnsEditControlColumns");
            this.helpTopicProvider.SetHelpFile(this.boundColumnsEditControlColumns, "");
            this.helpTopicProvider.SetHelpTopic(this.boundColumnsEditControlColumns, "");
            this.boundColumnsEditControlColumns.Name = "boundColumnsEditControlColumns";
            // 
            // DefaultBoundColumnsHeader
            // 
            resources.ApplyResources(this.DefaultBoundColumnsHeader, "DefaultBoundColumnsHeader");
            this.helpTopicProvider.SetHelpFile(this.DefaultBoundColumnsHeader, "");
            this.helpTopicProvider.SetHelpTopic(this.DefaultBoundColumnsHeader, "");
            this.DefaultBoundColumnsHeader.MinimumSize = new System.Drawing.Size(200, 26);
            this.DefaultBoundColumnsHeader.Name = "DefaultBoundColumnsHeader";
            // 
            // trlComboBoxTableList
            // 
            this.trlComboBoxTableList.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Short;
            this.helpTopicProvider.SetHelpFile(this.trlComboBoxTableList, "");
            this.helpTopicProvider.SetHelpTopic(this.trlComboBoxTableList, "");
            this.trlComboBoxTableList.IsPreExistedSelect = false;
            this.trlComboBoxTableList.LocalFilterinfo = null;
            resources.ApplyResources(this.trlComboBoxTableList, "trlComboBoxTableList");
            this.trlComboBoxTableList.Name = "trlComboBoxTableList";
            this.trlComboBoxTableList.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("trlComboBoxEdit1.Properties.Buttons"))))});
            this.trlComboBoxTableList.ShowRestrict = true;
            // 
            // DefaultBoundColumnsControl
            // 
            this.Controls.Add(this.trlComboBoxTableList);
            this.Controls.Add(this.boundColumnsEditControlColumns);
            this.Controls.Add(this.DefaultBoundColumnsHeader);
            this.Controls.Add(this.baseGridControl1);
            this.Controls.Add(this.collapsibleSplitter);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "DefaultBoundColumnsControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.baseGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlComboBoxTableList.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
