/*
 * Shows and edits the table-and-view part of a full-text catalog: a combo of unique index names, a
 * grid of eligible columns, and a property grid that shows the catalog properties object.
 * LoadObjectProperties is the entry point. Given an object, it stores it, fills the combo, binds
 * the grid and rebuilds its four columns from a template view; given null, it clears, hides and
 * disables everything. Edits go back into the same object: the combo sets CurrentUniqueIndex, and
 * the check box column sets FullTextIndexed and ShowIsEnabled. Whether the Language and DataType
 * columns can be edited is recomputed from one row whenever focus or a check box changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.Util;
using System.Data;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
	public class FullTextCatalogTablesViewsPageControl : BaseControl
	{
		#region Vars
		private System.ComponentModel.IContainer components;
		private BaseGridControl gridElibleColumns;
		private DevExpress.XtraEditors.LabelControl lblUniqueIndex;
		private DevExpress.XtraEditors.LabelControl lblEligibleColumns;
		private DevExpress.XtraEditors.ComboBoxEdit cmbUniqueIndex;
		private BasePropertyGrid gridTrackChanges;
		private PanelControl pnlOptionsAndEligibleColumns;
		private BaseSplitterControl baseSplittelObject;
		private DevExpress.XtraEditors.LabelControl lblTitle;
		#endregion
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{ components.Dispose(); }
				
				// The template view is owned here, not by the grid control, so it has to be
				// released here; only the latest template is still referenced.
				if (this._origGridEligiblecolumns != null)
				{ _origGridEligiblecolumns.Dispose(); }
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the page. The splitter divides the panel between the eligible-columns grid and
		/// the property grid. The combo's text editor is disabled, so only listed items can be
		/// picked, and its selection change is wired to write back into the properties.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FullTextCatalogTablesViewsPageControl));
			this.gridElibleColumns = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
			this.pnlOptionsAndEligibleColumns = new DevExpress.XtraEditors.PanelControl();
			this.baseSplittelObject = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
			this.gridTrackChanges = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.lblEligibleColumns = new DevExpress.XtraEditors.LabelControl();
			this.cmbUniqueIndex = new DevExpress.XtraEditors.ComboBoxEdit();
			this.lblUniqueIndex = new DevExpress.XtraEditors.LabelControl();
			this.lblTitle = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.gridElibleColumns)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlOptionsAndEligibleColumns)).BeginInit();
			this.pnlOptionsAndEligibleColumns.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbUniqueIndex.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// gridElibleColumns
			// 
			this.gridElibleColumns.AllowFooter = Quest.Toad.Grid.SettingOverride.True;
			this.gridElibleColumns.AllowGroup = Quest.Toad.Grid.SettingOverride.True;
			this.gridElibleColumns.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.gridElibleColumns.ConfirmationRowDeletion = false;
			this.gridElibleColumns.Connection = null;
			resources.ApplyResources(this.gridElibleColumns, "gridElibleColumns");
			this.helpTopicProvider.SetHelpFile(this.gridElibleColumns, "");
			this.helpTopicProvider.SetHelpTopic(this.gridElibleColumns, "");
			this.gridElibleColumns.Name = "gridElibleColumns";
			this.gridElibleColumns.ResetPropertyEditableOnThis = null;
			this.gridElibleColumns.ShowContextMenu = false;
			this.gridElibleColumns.ShowNavigatorPanelEditButtons = true;
			this.gridElibleColumns.UseEmbeddedNavigator = false;
			// 
			// pnlOptionsAndEligibleColumns
			// 
			resources.ApplyResources(this.pnlOptionsAndEligibleColumns, "pnlOptionsAndEligibleColumns");
			this.pnlOptionsAndEligibleColumns.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlOptionsAndEligibleColumns.Controls.Add(this.gridElibleColumns);
			this.pnlOptionsAndEligibleColumns.Controls.Add(this.baseSplittelObject);
			this.pnlOptionsAndEligibleColumns.Controls.Add(this.gridTrackChanges);
			this.helpTopicProvider.SetHelpFile(this.pnlOptionsAndEligibleColumns, "");
			this.helpTopicProvider.SetHelpTopic(this.pnlOptionsAndEligibleColumns, "");
			this.pnlOptionsAndEligibleColumns.Name = "pnlOptionsAndEligibleColumns";
			// 
			// baseSplittelObject
			// 
			this.baseSplittelObject.AnimationDelay = 20;
			this.baseSplittelObject.AnimationStep = 20;
			this.baseSplittelObject.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
			this.baseSplittelObject.CollapseEnabled = true;
			this.baseSplittelObject.Control1 = this.gridElibleColumns;
			this.baseSplittelObject.Control2 = this.gridTrackChanges;
			this.baseSplittelObject.ControlHost = this.pnlOptionsAndEligibleColumns;
			this.baseSplittelObject.ControlToHide = null;
			resources.ApplyResources(this.baseSplittelObject, "baseSplittelObject");
			this.baseSplittelObject.ExpandParentForm = false;
			this.helpTopicProvider.SetHelpFile(this.baseSplittelObject, "");
			this.helpTopicProvider.SetHelpTopic(this.baseSplittelObject, "");
			this.baseSplittelObject.HotColor = System.Drawing.Color.Lavender;
			this.baseSplittelObject.Name = "baseSplittelObject";
			this.baseSplittelObject.TabStop = false;
			this.baseSplittelObject.UseAnimations = false;
			this.baseSplittelObject.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
			// 
			// gridTrackChanges
			// 
			resources.ApplyResources(this.gridTrackChanges, "gridTrackChanges");
			this.helpTopicProvider.SetHelpFile(this.gridTrackChanges, "");
			this.helpTopicProvider.SetHelpTopic(this.gridTrackChanges, "");
			this.gridTrackChanges.Name = "gridTrackChanges";
			this.gridTrackChanges.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.gridTrackChanges.ToolbarVisible = false;
			this.gridTrackChanges.ToolbarVisibleWithoutFail = false;
			// 
			// lblEligibleColumns
			// 
			this.helpTopicProvider.SetHelpFile(this.lblEligibleColumns, "");
			this.helpTopicProvider.SetHelpTopic(this.lblEligibleColumns, "");
			resources.ApplyResources(this.lblEligibleColumns, "lblEligibleColumns");
			this.lblEligibleColumns.Name = "lblEligibleColumns";
			// 
			// cmbUniqueIndex
			// 
			resources.ApplyResources(this.cmbUniqueIndex, "cmbUniqueIndex");
			this.helpTopicProvider.SetHelpFile(this.cmbUniqueIndex, "");
			this.helpTopicProvider.SetHelpTopic(this.cmbUniqueIndex, "");
			this.cmbUniqueIndex.Name = "cmbUniqueIndex";
			this.cmbUniqueIndex.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cmbUniqueIndex.Properties.Buttons"))))});
			this.cmbUniqueIndex.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cmbUniqueIndex.SelectedIndexChanged += new System.EventHandler(this.cmbUniqueIndex_SelectedIndexChanged);
			// 
			// lblUniqueIndex
			// 
			resources.ApplyResources(this.lblUniqueIndex, "lblUniqueIndex");
			this.helpTopicProvider.SetHelpFile(this.lblUniqueIndex, "");
			this.helpTopicProvider.SetHelpTopic(this.lblUniqueIndex, "");
			this.lblUniqueIndex.Name = "lblUniqueIndex";
			// 
			// lblTitle
			// 
			this.helpTopicProvider.SetHelpFile(this.lblTitle, "");
			this.helpTopicProvider.SetHelpTopic(this.lblTitle, "");
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.Name = "lblTitle";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cmbUniqueIndex);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblEligibleColumns);
			this.Controls.Add(this.lblUniqueIndex);
			this.Controls.Add(this.pnlOptionsAndEligibleColumns);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "FullTextCatalogTablesViewsPageControl";
			((System.ComponentModel.ISupportInitialize)(this.gridElibleColumns)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlOptionsAndEligibleColumns)).EndInit();
			this.pnlOptionsAndEligibleColumns.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.cmbUniqueIndex.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#region Constructor

		public FullTextCatalogTablesViewsPageControl()
		{
			InitializeComponent();

			this.lblUniqueIndex.Text = Global.GetString(typeof(FullTextCatalogTablesViewsPageControl), "Unique Index:");
			this.lblEligibleColumns.Text = Global.GetString(typeof(FullTextCatalogTablesViewsPageControl), "Eligible columns:");

			// The columns are built here while no properties are loaded, so the Language and
			// DataType combos start empty until LoadObjectProperties builds them again.
			ActivationEligibleColumnsGrid();
		}
		#endregion

		#region Private/Friend
		/// <summary>
		/// Full text catalog properties
		/// </summary>
		private FullTextCatalogObjectProperties _textCatalogsProperties;
		#endregion

		#region Method

		/// <summary>
		/// Null is the "no object" state: the field is cleared first, so the combo handler ignores
		/// the combo reset that follows, and the page is hidden and disabled.
		/// </summary>
		public void LoadObjectProperties(FullTextCatalogObjectProperties textCatalogsProperties)
		{
			if (textCatalogsProperties != null)
			{
				this._textCatalogsProperties = new FullTextCatalogObjectProperties();
				_textCatalogsProperties = textCatalogsProperties;
				Enabled = true;
				baseSplittelObject.Show();
				gridTrackChanges.Show();
				// The field is already set here, so selecting an index while loading also writes
				// it back to CurrentUniqueIndex through the combo handler.
				LoadUniqueIndex(_textCatalogsProperties.UniqueIndex, _textCatalogsProperties.CurrentUniqueIndex);

				if (_textCatalogsProperties.EigibleColumns.Count != 0)
				{
					gridElibleColumns.DataSource = _textCatalogsProperties.EigibleColumns;
					// Rebuilt after the field is set so that the Language and DataType combos are
					// filled from this object.
					ActivationEligibleColumnsGrid();
					// Uses row 0 rather than the focused row, because focus may not yet point into
					// the newly bound data.
					EnabledComboBoxCurrentRow(false);
				}
				else
				{ gridElibleColumns.DataSource = null;}
				
				gridTrackChanges.SelectedObject = _textCatalogsProperties;
			}
			else
			{
				this._textCatalogsProperties = null;
				this.cmbUniqueIndex.SelectedItem = null;
				gridElibleColumns.DataSource = null;
				ActivationEligibleColumnsGrid();
				gridTrackChanges.SelectedObject = null;
				baseSplittelObject.Hide();
				gridTrackChanges.Hide();
				Enabled = false;
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// The null guard matters because clearing the combo in the null branch of
		/// LoadObjectProperties also raises this event.
		/// </summary>
		private void cmbUniqueIndex_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_textCatalogsProperties != null) 
			{ _textCatalogsProperties.CurrentUniqueIndex = (sender as ComboBoxEdit).Text; }
		}

		/// <summary>
		/// Handles the check box editor directly, so FullTextIndexed on the focused row is updated
		/// as soon as the box is clicked. Checking a box raises ShowIsEnabled if the catalog is not
		/// enabled. Unchecking scans every eligible column and lowers ShowIsEnabled only when none
		/// is still indexed, so with two checked rows, unchecking one leaves it unchanged.
		/// </summary>
		void etailed_CheckedChanged(object sender, EventArgs e)
		{
			EligibleColumnsProperies eProp = gridElibleColumns.GridView.GetRow(gridElibleColumns.GridView.FocusedRowHandle) as EligibleColumnsProperies;
			if (eProp != null)
			{
				eProp.FullTextIndexed = (sender as CheckEdit).Checked;
				if ((sender as CheckEdit).Checked)
				{
					if (!_textCatalogsProperties.IsEnabled)
					{ _textCatalogsProperties.ShowIsEnabled = true; }
				}
				else
				{
					bool showEnable = false;
					foreach (EligibleColumnsProperies iterator in _textCatalogsProperties.EigibleColumns)
					{
						if (iterator.FullTextIndexed)
						{ showEnable = true; }
					}
					if (!showEnable)
					{ _textCatalogsProperties.ShowIsEnabled = showEnable;}
				}
			}
			EnabledComboBoxCurrentRow(true);
		}
		private void _gridEligiblecolumns_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{ EnabledComboBoxCurrentRow(true); }	
		/// <summary>
		/// Enabled Comboboxes row current
		/// </summary>
		private void EnabledComboBoxCurrentRow(bool focus)
		{
			GridView gridColumns = gridElibleColumns.GridControl.MainView as GridView;

			EligibleColumnsProperies eProp = null;
			if (focus)
			{ eProp = gridColumns.GetRow(gridColumns.FocusedRowHandle) as EligibleColumnsProperies; }
			else
			{ eProp = gridColumns.GetRow(0) as EligibleColumnsProperies;}

			if (eProp != null)
			{
				SetColumnOptions(gridColumns.Columns[2], !eProp.FullTextIndexed);
				if ((string.Compare(eProp.SystemType, SqlDbType.Image.ToString(), true) == 0 ||
						 (string.Compare(eProp.SystemType, SqlDbType.VarBinary.ToString(), true) == 0 & eProp.Length == -1)) &
						 eProp.FullTextIndexed)
				{ SetColumnOptions(gridColumns.Columns[3], false); }
				else
				{ SetColumnOptions(gridColumns.Columns[3], true); }
			}
		}

		/// <summary>
		/// Is there a possible type to convert
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private bool ImplementsPossibleType(string type, int length)
		{
			if (String.Compare(type, SqlDbType.Char.ToString(), true) == 0)
			{ return true; }
			if (String.Compare(type, SqlDbType.NChar.ToString(), true) == 0)
			{ return true; }
			if (String.Compare(type, SqlDbType.VarChar.ToString(), true) == 0 ||
				String.Compare(type, SqlDbType.NVarChar.ToString(), true) == 0)
			{ return true; }
			return false;
		}
		/// <summary>
		/// Index must not be null, or the foreach throws. A non-empty indexSelected is selected.
		/// Otherwise the first item is selected, and an empty list leaves the combo blank.
		/// </summary>
		private void LoadUniqueIndex(List<string> Index, string indexSelected)
		{
			this.cmbUniqueIndex.Properties.Items.Clear();
			this.cmbUniqueIndex.Text = string.Empty;
			foreach (string iterator in Index)
			{
				cmbUniqueIndex.Properties.Items.Add(iterator);
			}
			if (!String.IsNullOrEmpty(indexSelected))
			{
				this.cmbUniqueIndex.SelectedText = null;
				this.cmbUniqueIndex.SelectedItem = indexSelected;
			}
			else
			{
				if (this.cmbUniqueIndex.Properties.Items.Count != 0)
				{
					this.cmbUniqueIndex.SelectedText = null;
					this.cmbUniqueIndex.SelectedItem = cmbUniqueIndex.Properties.Items[0];
				}
			}
		}
		#endregion

		#region GridControl
		/// <summary>
		/// GridView columns  Eligible Columns
		/// </summary>
		private GridView _gridEligiblecolumns;
		/// <summary>
		/// Template view whose column layout is copied into the grid's live main view by
		/// SynchronizeData. A new one is created on every rebuild.
		/// </summary>
		private GridView _origGridEligiblecolumns;
		/// <summary>
		/// Activate grid Eligible Columns
		/// </summary>
		private void ActivationEligibleColumnsGrid()
		{
			_gridEligiblecolumns = gridElibleColumns.GridControl.MainView as GridView;
			_gridEligiblecolumns.SynchronizeData(_origGridEligiblecolumns);
			_gridEligiblecolumns.FocusedRowChanged += new FocusedRowChangedEventHandler(_gridEligiblecolumns_FocusedRowChanged);

			//--------------------------------------------------
			_origGridEligiblecolumns = new GridView();{_origGridEligiblecolumns.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn() });}

			// Column 0 is the FullTextIndexed check box. Its sizing options are set after
			// SetColumnOptions because that call turns AllowSize back on.
			GridColumn gridColumResultset = _origGridEligiblecolumns.Columns[0];
			gridColumResultset.OptionsColumn.ShowCaption = false;
			gridColumResultset.FieldName = "FullTextIndexed";
			RepositoryItemCheckEdit edit = new RepositoryItemCheckEdit();
			edit.CheckedChanged += new EventHandler(etailed_CheckedChanged);
			gridColumResultset.ColumnEdit = edit;
			gridColumResultset.VisibleIndex = 0;
			SetColumnOptions(gridColumResultset, false);
			gridColumResultset.OptionsColumn.AllowSize = false;
			gridColumResultset.OptionsColumn.FixedWidth = true;
			gridColumResultset.Width = 16;
			//--------------------------------------------------
			gridColumResultset = _origGridEligiblecolumns.Columns[1];
			gridColumResultset.FieldName = "AvailableColumns";
			gridColumResultset.Caption = Global.GetString(typeof(FullTextCatalogTablesViewsPageControl), "Column Name");
			gridColumResultset.VisibleIndex = 1;
			SetColumnOptions(gridColumResultset, true);
			//--------------------------------------------------
			gridColumResultset = _origGridEligiblecolumns.Columns[2];
			RepositoryItemComboBox combo = new RepositoryItemComboBox();
			combo.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			// Language names are the keys of FullTextCatalogProperties.Languages. Any key that is
			// not a string is skipped.
			if (_textCatalogsProperties != null)
			{
				foreach (System.Collections.DictionaryEntry iterator in FullTextCatalogProperties.Languages)
				{
					string s = iterator.Key as string;
					if (s != null)
					{ combo.Items.Add(s); }
				}
			}
			
			gridColumResultset.ColumnEdit = combo;
			gridColumResultset.FieldName = "Language";
			gridColumResultset.Caption = Global.GetString(typeof(FullTextCatalogTablesViewsPageControl), "Language for Word Breaker");
			gridColumResultset.VisibleIndex = 2;
			SetColumnOptions(gridColumResultset, false);
			 //--------------------------------------------------
			gridColumResultset = _origGridEligiblecolumns.Columns[3]; 
			RepositoryItemComboBox combo2 = new RepositoryItemComboBox();
			combo2.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			
			// The DataType choices are the names of the eligible columns whose type passes
			// ImplementsPossibleType.
			if (_textCatalogsProperties != null)
			{
				foreach (EligibleColumnsProperies iterator in _textCatalogsProperties.EigibleColumns)
				{
					if (ImplementsPossibleType(iterator.SystemType, iterator.Length))
					{ combo2.Items.Add(iterator.AvailableColumns); }
				}
			}
			gridColumResultset.ColumnEdit = combo2;
			gridColumResultset.Caption = "Column Data Type";
			gridColumResultset.FieldName = "DataType";
			gridColumResultset.Caption = Global.GetString(typeof(FullTextCatalogTablesViewsPageControl), "Column Data Type");
			gridColumResultset.VisibleIndex = 3;
			SetColumnOptions(gridColumResultset, true);
			//--------------------------------------------------
			_gridEligiblecolumns.SynchronizeData(_origGridEligiblecolumns);
			_gridEligiblecolumns.OptionsSelection.MultiSelect = false;
			_gridEligiblecolumns.OptionsSelection.EnableAppearanceFocusedCell = false;
			_gridEligiblecolumns.OptionsSelection.EnableAppearanceFocusedRow = true ;
			_gridEligiblecolumns.OptionsBehavior.Editable = true; 
		}
		/// <summary>
		/// Set options gird columns
		/// </summary>
		private static void SetColumnOptions(GridColumn gc, bool readOnly)
		{
			gc.OptionsColumn.ReadOnly = readOnly;
			gc.OptionsColumn.AllowEdit = !readOnly;
			gc.OptionsColumn.AllowSize = true;
			gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
			gc.OptionsFilter.AllowAutoFilter = false;
			gc.OptionsFilter.AllowFilter = false;
			gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
		}
		#endregion
	}
}
