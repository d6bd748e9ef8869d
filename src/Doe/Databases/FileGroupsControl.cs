/*
 * A user control that lists a database's filegroups in a grid, showing either the data filegroups
 * or the filestream filegroups of one DatabaseProperties object. Initialize must run first: it
 * stores that object, sets captions and editability, and calls ActivationFilegroupGrid. That
 * method builds a template view with five fixed columns, copies its layout into the grid's main
 * view and binds the chosen collection. The Add, Remove and check-box handlers change the
 * DatabaseProperties collections directly, then rebuild the grid or refresh it and recompute
 * button and column state. Edits to the name column go through ValidatingEditor to ValidateCell,
 * which asks ValueValidating subscribers for error text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using Quest.Toad.Gui;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	internal sealed class FileGroupsControl : BaseControl, IValueValidating, IValueValidatingInvoker, IEditable
	{
		#region Events
		/// <summary>
		/// Key under which ValueValidating handlers are stored in the component's Events list;
		/// ValueValidatingInvoke reads them back with the same key.
		/// </summary>
		private static readonly object _s_oValidatingEventKey = new object();
		public event ValidateValue ValueValidating
		{
			add { Events.AddHandler(_s_oValidatingEventKey, value); }
			remove { Events.RemoveHandler(_s_oValidatingEventKey, value); }
		}
		#endregion Events

		#region Private Data Fields
		/// <summary>
		/// Selects FileGroupsFileStream instead of FileGroups as the shown collection, hides the
		/// extended-properties column, skips the file prompt when setting Default, and sets the
		/// type of files added from the prompts.
		/// </summary>
		private bool _isFileStreamFG = false;
		/// <summary>
		/// Assigned only by Initialize; the handlers dereference it without a null check, so
		/// Initialize must run before the grid is used.
		/// </summary>
		private DatabaseProperties _pl;
		/// <summary>
		/// The grid control's main view, reassigned on every ActivationFilegroupGrid call.
		/// </summary>
		private GridView _gridFilegroupView;
		/// <summary>
		/// Template view whose columns are copied into the main view; the previous instance is
		/// disposed on each rebuild and in Dispose.
		/// </summary>
		private GridView _origGridFilegroupsView;
		#endregion Private Data Fields

		#region Properties - Public
		/// <summary>
		/// Exposes the designer-created grid control and allows it to be replaced.
		/// </summary>
		public BaseGridControl GridFileGroupsControl
		{
			get { return gridFilegroup; }
			set { gridFilegroup = value; }
		}

		/// <summary>
		/// Exposes the current main view; ActivationFilegroupGrid overwrites whatever was assigned.
		/// </summary>
		public GridView GgridFilegroupView 
		{
			get { return _gridFilegroupView; }
			set { _gridFilegroupView = value; }
		}

		/// <summary>
		/// Field name bound by column 0, also used as the resource key for that column's caption.
		/// </summary>
		public const string FilegroupName_ColumnName = "Name";

		/// <summary>
		/// Index of the name column in the main view; int.MinValue means unresolved, and then the
		/// getter returns an empty string and ValidateCell validates nothing.
		/// </summary>
		private int _nFilegroupNameColumnNumber = int.MinValue;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string FilegroupNameColumnName
		{
			get
			{
				string tableColumnName = string.Empty;

				if ((GgridFilegroupView != null) && (_nFilegroupNameColumnNumber >= 0))
				{
					tableColumnName = GgridFilegroupView.Columns[_nFilegroupNameColumnNumber].FieldName;
				}

				return tableColumnName;
			}
			// Resolves the index from a field name; an unknown name or a null view leaves the
			// previous index unchanged.
			private set
			{
				if (GgridFilegroupView != null)
				{
					GridColumn gridColumn = GgridFilegroupView.Columns.ColumnByFieldName(value);
					if (gridColumn != null)
					{
						_nFilegroupNameColumnNumber = GgridFilegroupView.Columns.IndexOf(gridColumn);
					}
				}
			}
		}
		#endregion Properties - Public

		#region Constructor
		public FileGroupsControl()
		{
			InitializeComponent();
			this.lblName.Text = Global.GetString(typeof(FileGroupsControl), "Filestream:");
		}
		#endregion Constructor

		#region Event Handler
		#region Button Event Handlers
		/// <summary>
		/// CloseEditor commits any open cell edit before the collection changes. The new filegroup
		/// starts with an empty name, so UpdateAddFilegroupButtonState then disables Add until that
		/// row is named, which keeps at most one unnamed row.
		/// </summary>
		private void btnAddFG_Click(object sender, EventArgs e)
		{
			_gridFilegroupView.CloseEditor();
			FilegroupProperties fg = new FilegroupProperties(_pl.Trl.Connection, string.Empty, _pl.Files, _isFileStreamFG);
			fg.SetInitialState();
			// Extended properties are prepared for a Create action using the name as it is now,
			// which is still empty.
			fg.ExtendedProperties.Initialize(EnumActionType.Create, ExtendedPropsObjectInfo.GetFilegroupInfo(_pl.Trl.Parser.Schema, fg.Name), _pl.Trl.Connection, false);
			_pl.AddFilegroup(fg);
			// The grid is rebuilt so the added row appears, then column locks and Remove are
			// recomputed for the focused row.
			this.ActivationFilegroupGrid();
			this.UpdateFilegroupRepository();
			UpdateAddFilegroupButtonState();
		}

		private void btnRemoveFG_Click(object sender, EventArgs e)
		{
			// The as-cast yields null when no row is focused, which makes the click do nothing.
			// The primary filegroup cannot reach here while the grid is editable, because
			// UpdateFilegroupRepository disables Remove for it.
			FilegroupProperties fg = _gridFilegroupView.GetRow(_gridFilegroupView.FocusedRowHandle) as FilegroupProperties;
			if(fg != null)
			{
				_pl.RemoveFilegroup(fg);
				this.ActivationFilegroupGrid();
				this.UpdateFilegroupRepository();
				UpdateAddFilegroupButtonState();
			}
		}

		/// <summary>
		/// BeginUpdate runs before the dialog opens so that Cancel can roll back edits made inside
		/// it; on OK the row is pushed back to the grid with UpdateCurrentRow.
		/// </summary>
		private void extendedPropertiesButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			FilegroupProperties fg = (FilegroupProperties)_gridFilegroupView.GetRow(_gridFilegroupView.FocusedRowHandle);
			if(fg != null && fg.ExtendedProperties != null)
			{
				using(ExtendedPropertiesEditForm dlg = new ExtendedPropertiesEditForm(fg.ExtendedProperties))
				{
					fg.ExtendedProperties.BeginUpdate();
					if(dlg.ShowDialog() == DialogResult.OK)
					{
						_gridFilegroupView.UpdateCurrentRow();
					}
					else
					{
						fg.ExtendedProperties.CancelUpdate();
					}
				}
			}
		}
		#endregion Button Event Handlers

		#region GridView Event Handlers
		private void gridFilegroupView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateFilegroupRepository();
		}

		/// <summary>
		/// Moves the Default flag to the focused filegroup. Because &amp;&amp; binds tighter than
		/// ||, a data filegroup qualifies only if it is not already default and the database has at
		/// least one file, and a filestream filegroup qualifies if it is not already default. All
		/// groups of the same type are then cleared except the current one: with A default and B
		/// focused, A becomes false and B true.
		/// </summary>
		private void setDefault()
		{
			FilegroupProperties _currentFG = _gridFilegroupView.GetRow(_gridFilegroupView.FocusedRowHandle) as FilegroupProperties;
			
			if (!_currentFG.Default && _pl.Files.Count > 0 && !_currentFG.Filestream || !_currentFG.Default && _currentFG.Filestream)
			{
				foreach (FilegroupProperties fg in _pl.GetFileGroups(_currentFG.Filestream ? EnumDatabaseFileType.FileStream : EnumDatabaseFileType.Data))
				{
					fg.Default = (fg == _currentFG);
				}
			}
		}
		#endregion GridView Event Handlers
		#endregion Event Handler

		#region IValueValidating Members
		/// <summary>
		/// Calls the combined delegate stored for ValueValidating. With several subscribers the
		/// returned text is that of the last handler; with none the result is null.
		/// </summary>
		string IValueValidatingInvoker.ValueValidatingInvoke(object oSender, string sValueName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs)
		{
			string errorText = null;

			ValidateValue valueValidatingDelegate = (ValidateValue)Events[_s_oValidatingEventKey];
			if(valueValidatingDelegate != null)
			{
				errorText = valueValidatingDelegate(oSender, sValueName, ref oValueActual, oValueOld, cancelEventArgs);
			}

			return errorText;
		}
		#endregion IValueValidating Members

		#region IEditable Members
		/// <summary>
		/// The setter acts only on a real change, and it sets Add and Remove to the same enabled
		/// state as the grid.
		/// </summary>
		public bool Editable
		{
			get { return gridFilegroup.Editable; }
			set
			{
				if (gridFilegroup.Editable != value)
				{
					gridFilegroup.Editable = value;
					btnAddFG.Enabled = btnRemoveFG.Enabled = gridFilegroup.Editable;
				}
			}
		}
		#endregion IEditable Members

		#region Methods - Private
		/// <summary>
		/// Rebuilds the column layout from scratch and rebinds the data. FocusedRowChanged is
		/// detached here and re-attached in SubscribeEventHandlers, so repeated calls do not add it
		/// twice. Columns must stay in this order: UpdateFilegroupRepository addresses them by
		/// index (0 name, 2 read-only, 3 default).
		/// </summary>
		private void ActivationFilegroupGrid()
		{
			GgridFilegroupView = (GridView)gridFilegroup.GridControl.MainView;
			if (_origGridFilegroupsView != null)
			{
				_origGridFilegroupsView.Dispose();
				_origGridFilegroupsView = null;
			}

			_origGridFilegroupsView = new GridView();
			_gridFilegroupView.FocusedRowChanged -= new FocusedRowChangedEventHandler(gridFilegroupView_FocusedRowChanged);
			_origGridFilegroupsView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
					new DevExpress.XtraGrid.Columns.GridColumn(),
					new DevExpress.XtraGrid.Columns.GridColumn(),
					new DevExpress.XtraGrid.Columns.GridColumn(),
					new DevExpress.XtraGrid.Columns.GridColumn(),
					new DevExpress.XtraGrid.Columns.GridColumn()});
			
			#region column setting

			GridColumn col0 = _origGridFilegroupsView.Columns[0];
			col0.FieldName = FilegroupName_ColumnName;
			col0.Caption = Global.GetString(typeof(FileGroupsControl), FilegroupName_ColumnName);
			RepositoryItemTextEdit riTextEditName = new RepositoryItemTextEdit();
			col0.ColumnEdit = riTextEditName;
			col0.VisibleIndex = 0;
			// Name is editable by default; UpdateFilegroupRepository locks it again when the
			// primary filegroup is focused.
			SetColumnOptions(col0, false);

			GridColumn col1 = _origGridFilegroupsView.Columns[1];
			col1.FieldName = "FilesCount";
			col1.Caption = Global.GetString(typeof(FileGroupsControl), "Files Count");
			col1.VisibleIndex = 1;
			// File count is computed by the data object and shown read-only.
			SetColumnOptions(col1, true);

			GridColumn col2 = _origGridFilegroupsView.Columns[2];
			col2.FieldName = "ReadOnly";
			col2.Caption = Global.GetString(typeof(FileGroupsControl), "Read Only");
			RepositoryItemCheckEdit riCheckEditReadOnly = new RepositoryItemCheckEdit();
			col2.ColumnEdit = riCheckEditReadOnly;
			riCheckEditReadOnly.EditValueChanging += new ChangingEventHandler(readOnlyCheckEdit_EditValueChanging);
			col2.VisibleIndex = 2;
			SetColumnOptions(col2, false);

			GridColumn col3 = _origGridFilegroupsView.Columns[3];
			col3.FieldName = "Default";
			col3.Caption = Global.GetString(typeof(FileGroupsControl), "Default");
			RepositoryItemCheckEdit riCheckEditDefault = new RepositoryItemCheckEdit();
			col3.ColumnEdit = riCheckEditDefault;
			riCheckEditDefault.EditValueChanging += new ChangingEventHandler(defaultCheckEdit_EditValueChanging);
			col3.VisibleIndex = 3;
			SetColumnOptions(col3, false);

			GridColumn col4 = _origGridFilegroupsView.Columns[4];
			col4.FieldName = "ExtendedProperties";
			col4.Caption = Global.GetString(typeof(FileGroupsControl), "Extended Properties");
			// VisibleIndex -1 keeps the extended-properties column out of filestream grids.
			col4.VisibleIndex = _isFileStreamFG ? -1 : 4;
			RepositoryItemButtonEdit riButtonEditExtendedProperties = new RepositoryItemButtonEdit();
			riButtonEditExtendedProperties.ButtonClick += new ButtonPressedEventHandler(extendedPropertiesButtonEdit_ButtonClick);
			riButtonEditExtendedProperties.TextEditStyle = TextEditStyles.DisableTextEditor;
			col4.ColumnEdit = riButtonEditExtendedProperties;
			SetColumnOptions(col4, false);
			#endregion column setting

			// For a server whose major version is below 9, the extended-properties column is
			// hidden for both grid kinds.
			if (_pl.Connection.Version.Major < 9)
			{
				col4.Visible = false;
			}

			// Binds whichever collection _isFileStreamFG selects, then copies the template's
			// column settings into the main view.
			gridFilegroup.DataSource = _isFileStreamFG ? _pl.FileGroupsFileStream : _pl.FileGroups;
			_gridFilegroupView.SynchronizeData(_origGridFilegroupsView);

			_gridFilegroupView.OptionsSelection.MultiSelect = false;
			_gridFilegroupView.OptionsSelection.EnableAppearanceFocusedCell = false;
			_gridFilegroupView.OptionsSelection.EnableAppearanceFocusedRow = true;
			_gridFilegroupView.OptionsBehavior.Editable = true;
			_gridFilegroupView.OptionsNavigation.UseTabKey = true;

			SubscribeEventHandlers();
		}

		/// <summary>
		/// Unchecking Default is always cancelled, so the default can move only by checking another
		/// row. Checking a data filegroup that has no files first offers to add one; declining
		/// cancels the change. Filestream filegroups skip this prompt. Once accepted, setDefault
		/// clears the other rows and the grid is refreshed to show them.
		/// </summary>
		private void defaultCheckEdit_EditValueChanging(object sender, ChangingEventArgs e)
		{
			bool newVal = (bool)e.NewValue;
			FilegroupProperties currFG = _gridFilegroupView.GetRow(_gridFilegroupView.FocusedRowHandle) as FilegroupProperties;

			if (newVal)
			{
				DialogResult dialogResult = DialogResult.Yes;
				if (!_isFileStreamFG && currFG.FilesCount < 1)
				{
					dialogResult = ConfirmationForm.Show(ConfirmationButtons.YesNo, Global.GetString(typeof(FileGroupsControl), "Confirm"), Global.GetString(typeof(FileGroupsControl), "To change this property the filegroup must contain at least one file. Do you want to add the file to this filegroup?"));

					if (dialogResult == DialogResult.Yes || dialogResult == DialogResult.OK)
					{
						// The new file is typed to match this grid's filegroup kind and attached
						// to the focused filegroup, so FilesCount and the file total become
						// non-zero before setDefault checks them.
						FileProperties file = _pl.AddFile();
						file.Type = _isFileStreamFG ? EnumDatabaseFileType.FileStream : EnumDatabaseFileType.Data;
						file.Filegroup = currFG;
					}
				}

				if (dialogResult == DialogResult.Yes || dialogResult == DialogResult.OK)
				{
					setDefault();
					gridFilegroup.RefreshDataSource();
				}
				else
				{
					e.Cancel = true;
				}
			}
			else
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Checking Read Only requires at least one file, offering to add one as the Default
		/// handler does, but here it applies to filestream groups too. Unchecking is always
		/// accepted. The value is written to the filegroup directly and the grid refreshed.
		/// </summary>
		private void readOnlyCheckEdit_EditValueChanging(object sender, ChangingEventArgs e)
		{
			bool newVal = (bool)e.NewValue;
			FilegroupProperties currFG = _gridFilegroupView.GetRow(_gridFilegroupView.FocusedRowHandle) as FilegroupProperties;

			// PRIMARY cannot be read-only
			if (currFG.Name == FilegroupProperties.PrimaryFGName)
			{
				ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(FileGroupsControl), "Warning"), Global.GetString(typeof(FileGroupsControl), "Cannot change this property of the PRIMARY filegroup."));
				e.Cancel = true;
				return;
			}

			if (newVal)
			{
				DialogResult dialogResult = DialogResult.Yes;
				if (currFG.FilesCount < 1)
				{
					dialogResult = ConfirmationForm.Show(ConfirmationButtons.YesNo, Global.GetString(typeof(FileGroupsControl), "Confirm"), Global.GetString(typeof(FileGroupsControl), "To change this property the filegroup must contain at least one file. Do you want to add the file to this filegroup?"));

					if (dialogResult == DialogResult.Yes || dialogResult == DialogResult.OK)
					{
						FileProperties file = _pl.AddFile();
						file.Type = _isFileStreamFG ? EnumDatabaseFileType.FileStream : EnumDatabaseFileType.Data;
						file.Filegroup = currFG;
					}
				}

				if (dialogResult == DialogResult.Yes || dialogResult == DialogResult.OK)
				{
					currFG.ReadOnly = newVal;
					gridFilegroup.RefreshDataSource();
				}
				else
				{
					e.Cancel = true;
				}
			}
			else
			{
				currFG.ReadOnly = newVal;
				gridFilegroup.RefreshDataSource();
			}
		}
		#endregion Methods - Private

		#region Event Handlers - subscribe/unsubscribe
		/// <summary>
		/// ValidatingEditor is removed before it is added, so it is attached only once however
		/// often the grid is rebuilt. CellValueChanged re-evaluates Add after each cell edit, for
		/// example once a new row receives a name.
		/// </summary>
		private void SubscribeEventHandlers()
		{
			_gridFilegroupView.FocusedRowChanged += new FocusedRowChangedEventHandler(gridFilegroupView_FocusedRowChanged);
			_gridFilegroupView.ValidatingEditor -= new BaseContainerValidateEditorEventHandler(OnColumn_ValidatingEditor);
			_gridFilegroupView.ValidatingEditor += new BaseContainerValidateEditorEventHandler(OnColumn_ValidatingEditor);
			_gridFilegroupView.CellValueChanged += (oSender, e) => UpdateAddFilegroupButtonState();
		}

		/// <summary>
		/// The null check covers disposal of a control that was never initialized.
		/// </summary>
		private void UsubscribeEventHandlers()
		{
			if(_gridFilegroupView != null)
			{
				_gridFilegroupView.ValidatingEditor -= new BaseContainerValidateEditorEventHandler(OnColumn_ValidatingEditor);
				_gridFilegroupView.FocusedRowChanged -= new FocusedRowChangedEventHandler(gridFilegroupView_FocusedRowChanged);
			}
		}
		#endregion Event Handlers - subscribe/unsubscribe

		#region Methods - Private - HelperMethods
		/// <summary>
		/// A read-only column is both marked ReadOnly and barred from editing. Sizing stays
		/// allowed, while grouping, merging, filtering and sorting are turned off for every column
		/// passed in.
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

		/// <summary>
		/// Recomputes per-row state after focus or data changes. When the primary filegroup is
		/// focused, its name is locked and Remove is disabled. Columns 2 and 3 are re-enabled every
		/// time. With no focused row, Remove is disabled.
		/// </summary>
		private void UpdateFilegroupRepository()
		{
			_pl.UpdateFG();
			FilegroupProperties curFilegroup = _gridFilegroupView.GetRow(_gridFilegroupView.FocusedRowHandle) as FilegroupProperties;
			if (curFilegroup != null)
			{
				bool isPrimary = _pl.PrimaryFilegroup == curFilegroup;

				_gridFilegroupView.Columns[0].OptionsColumn.ReadOnly = isPrimary;
				_gridFilegroupView.Columns[0].OptionsColumn.AllowEdit = !isPrimary;

				_gridFilegroupView.Columns[2].OptionsColumn.ReadOnly = false;
				_gridFilegroupView.Columns[2].OptionsColumn.AllowEdit = true;
				_gridFilegroupView.Columns[3].OptionsColumn.ReadOnly = false;
				_gridFilegroupView.Columns[3].OptionsColumn.AllowEdit = true;

				btnRemoveFG.Enabled = gridFilegroup.Editable && !isPrimary;
			}
			else
			{
				btnRemoveFG.Enabled = false;
			}
		}

		/// <summary>
		/// Disables Add while any filegroup in the shown collection has a null or empty name;
		/// otherwise Add follows the grid's Editable flag. Example: after Add the new row has an
		/// empty name, so the button stays off until a name is entered.
		/// </summary>
		private void UpdateAddFilegroupButtonState()
		{
			if (_isFileStreamFG)
			{
				foreach (FilegroupProperties fgp in _pl.FileGroupsFileStream)
				{
					if (string.IsNullOrEmpty(fgp.Name))
					{
						btnAddFG.Enabled = false;
						return;
					}
				}
			}
			else
			{
				foreach (FilegroupProperties fgp in _pl.FileGroups)
				{
					if (string.IsNullOrEmpty(fgp.Name))
					{
						btnAddFG.Enabled = false;
						return;
					}
				}
			}

			btnAddFG.Enabled = gridFilegroup.Editable;
		}

		#endregion Methods - Private - HelperMethods

		/// <summary>
		/// The value is copied into a local so validators can replace it through the ref parameter;
		/// it is written back to e.Value even when validation fails. Either a cancel request or
		/// non-null error text marks the edit invalid.
		/// </summary>
		private void OnColumn_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
		{
			GridView view = (GridView)sender;
			object dataAddition = e.Value;
			CancelEventArgs cancelEventArgs = new CancelEventArgs();
			string errorString = ValidateCell(view, view.FocusedColumn.AbsoluteIndex, view.FocusedRowHandle, ref dataAddition, cancelEventArgs);

			if(cancelEventArgs.Cancel) e.Valid = false;
			if(errorString != null)
			{
				e.Valid = false;
				e.ErrorText = errorString;
			}
			e.Value = dataAddition;
		}

		/// <summary>
		/// Only the name column is validated. Any other column index is reset to int.MinValue, so
		/// the second test fails and the result is null. While the name column index is unresolved,
		/// nothing is validated at all. The row's current name is passed as the old value.
		/// </summary>
		private string ValidateCell(GridView gridView, int nColumnNumber, int nRowNumber, ref object oValue, CancelEventArgs cancelEventArgs)
		{
			string errorText = null;

			if(nColumnNumber != _nFilegroupNameColumnNumber)
			{
				nColumnNumber = int.MinValue;
			}

			if (nColumnNumber >= 0 && nColumnNumber == _nFilegroupNameColumnNumber)
			{
				FilegroupProperties nln = (FilegroupProperties)gridView.GetRow(nRowNumber);
				errorText = ((IValueValidatingInvoker)this).ValueValidatingInvoke(this, gridView.Columns[nColumnNumber].FieldName, ref oValue, nln.Name, cancelEventArgs);
			}

			return errorText;
		}

		#region Public Methods
		/// <summary>
		/// Stores the inputs before anything else, because ActivationFilegroupGrid reads both.
		/// </summary>
		public void Initialize(DatabaseProperties databaseProperties, bool isFileStreamFG, bool filestreamEnabled)
		{
			_pl = databaseProperties;
			_isFileStreamFG = isFileStreamFG;

			lblName.Visible = isFileStreamFG;
			labelFS_enebled_disabled.Visible = isFileStreamFG;

			// Data grids, and filestream grids on a server whose major version is below 10, hide
			// the label, fill the panel with the grid and use one pair of captions. Other
			// filestream grids use captions with different access-key letters, and their
			// editability follows filestreamEnabled.
			if ((databaseProperties != null && databaseProperties.Trl != null && 
				databaseProperties.Trl.Connection.Version.Major < 10) || !isFileStreamFG)
			{
				lblName.Hide();
				gridFilegroup.Dock = DockStyle.Fill;
				btnAddFG.Text = Global.GetString(typeof(FileGroupsControl), "&Add");
				btnRemoveFG.Text = Global.GetString(typeof(FileGroupsControl), "D&elete");
			}
			else
			{
				btnAddFG.Text = Global.GetString(typeof(FileGroupsControl), "A&dd");
				btnRemoveFG.Text = Global.GetString(typeof(FileGroupsControl), "De&lete");

				if (filestreamEnabled)
				{
					labelFS_enebled_disabled.Text = Global.GetString(typeof(FileGroupsControl), "Enabled");
					gridFilegroup.Editable = true;
				}
				else
				{
					labelFS_enebled_disabled.Text = Global.GetString(typeof(FileGroupsControl), "Disabled (to enable go to Server Properties > Advanced)");
					btnAddFG.Enabled = btnRemoveFG.Enabled = false;
					gridFilegroup.Editable = false;
				}
			}

			// The grid is built after captions and editability are set, and Add state is evaluated
			// against the bound collection.
			ActivationFilegroupGrid();
			UpdateAddFilegroupButtonState();
		}

		/// <summary>
		/// Rebuilds the grid and resolves the name column index on the first call only; name
		/// validation stays inactive until this method has run.
		/// </summary>
		public void UpdateDataSource()
		{
			ActivationFilegroupGrid();

			if (_nFilegroupNameColumnNumber < 0)
			{
				FilegroupNameColumnName = FilegroupName_ColumnName;
			}

			gridFilegroup.GridControl.RefreshDataSource();

			//for updating state of Default column
			UpdateFilegroupRepository();
		}
		#endregion Public Methods

		#region IDispose
		/// <summary>
		/// Detaches the grid handlers, then disposes the designer components and the template view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UsubscribeEventHandlers();

				if (components != null)
				{
					components.Dispose();
				}

				if (_origGridFilegroupsView != null)
				{
					_origGridFilegroupsView.Dispose();
					_origGridFilegroupsView = null;
				}
			}

			base.Dispose(disposing);
		}
		#endregion IDispose

    #region Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
    private Quest.Toad.SqlServer.Doe.Base.BaseGridControl gridFilegroup;
    private DevExpress.XtraEditors.SimpleButton btnAddFG;
		private DevExpress.XtraEditors.SimpleButton btnRemoveFG;
		private DevExpress.XtraEditors.LabelControl lblName;
    /// <summary>
    /// Panel holding the grid and the two labels; the buttons sit outside it on the control itself.
    /// </summary>
    private PanelControl pnlGrid;
    /// <summary>
    /// Shows whether filestream is enabled; it is visible only in filestream grids that meet the
    /// version test in Initialize.
    /// </summary>
    private LabelControl labelFS_enebled_disabled;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileGroupsControl));
      this.gridFilegroup = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
      this.btnAddFG = new DevExpress.XtraEditors.SimpleButton();
      this.btnRemoveFG = new DevExpress.XtraEditors.SimpleButton();
      this.lblName = new DevExpress.XtraEditors.LabelControl();
      this.pnlGrid = new DevExpress.XtraEditors.PanelControl();
      this.labelFS_enebled_disabled = new DevExpress.XtraEditors.LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this.pnlGrid)).BeginInit();
      this.pnlGrid.SuspendLayout();
      this.SuspendLayout();
      // 
      // gridFilegroup
      // 
      this.gridFilegroup.AllowCardView = false;
      this.gridFilegroup.AllowCompare = false;
      this.gridFilegroup.AllowDeleteRow = false;
      this.gridFilegroup.AllowFilter = Quest.Toad.Grid.SettingOverride.Disable;
      this.gridFilegroup.AllowFooter = Quest.Toad.Grid.SettingOverride.Enable;
      this.gridFilegroup.AllowGridView = true;
      this.gridFilegroup.AllowGroup = Quest.Toad.Grid.SettingOverride.Enable;
      this.gridFilegroup.AllowInsertRow = false;
      this.gridFilegroup.AllowOpenAsChart = false;
      this.gridFilegroup.AllowOpenInPivotGrid = false;
      this.gridFilegroup.AllowOpenInReportDesigner = false;
      this.gridFilegroup.AllowOpenInTableBrowser = false;
      this.gridFilegroup.AllowPreview = false;
      this.gridFilegroup.AllowSaveToXSD = false;
      this.gridFilegroup.AllowSort = Quest.Toad.Grid.SettingOverride.Enable;
      resources.ApplyResources(this.gridFilegroup, "gridFilegroup");
      this.gridFilegroup.AutoBestFit = Quest.Toad.Grid.SettingOverride.Disable;
      this.gridFilegroup.AutoPopulateColumns = true;
      this.gridFilegroup.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
      this.gridFilegroup.ColumnAutoWidth = true;
      this.gridFilegroup.ColumnHints = false;
      this.gridFilegroup.CommitButtonBatchPanel = Quest.Toad.Grid.SettingOverride.Enable;
      this.gridFilegroup.Connection = null;
      this.gridFilegroup.DataSource = null;
      this.gridFilegroup.DisposeOldSource = false;
      this.gridFilegroup.Editable = true;
      this.gridFilegroup.ForceReadAll = false;
      this.gridFilegroup.ForceSingleClickEditing = false;
      this.helpTopicProvider.SetHelpFile(this.gridFilegroup, "");
      this.helpTopicProvider.SetHelpTopic(this.gridFilegroup, "");
      this.gridFilegroup.Name = "gridFilegroup";
      this.gridFilegroup.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.Enable;
      this.gridFilegroup.ShowContextMenu = false;
      this.gridFilegroup.ShowLineNumbers = false;
      this.gridFilegroup.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Enable;
      this.gridFilegroup.ShowNavigatorPanelEditButtons = false;
      this.gridFilegroup.ShowNotNullIndicator = false;
      this.gridFilegroup.ShowPreview = false;
      this.gridFilegroup.ShowRowState = false;
      this.toolTip.SetSuperTip(this.gridFilegroup, null);
      this.gridFilegroup.TabStop = false;
      this.gridFilegroup.UseEmbeddedNavigator = false;
      // 
      // btnAddFG
      // 
      resources.ApplyResources(this.btnAddFG, "btnAddFG");
      this.helpTopicProvider.SetHelpFile(this.btnAddFG, "");
      this.helpTopicProvider.SetHelpTopic(this.btnAddFG, "");
      this.btnAddFG.Name = "btnAddFG";
      this.btnAddFG.TabStop = false;
      this.btnAddFG.Click += new System.EventHandler(this.btnAddFG_Click);
      // 
      // btnRemoveFG
      // 
      resources.ApplyResources(this.btnRemoveFG, "btnRemoveFG");
      this.helpTopicProvider.SetHelpFile(this.btnRemoveFG, "");
      this.helpTopicProvider.SetHelpTopic(this.btnRemoveFG, "");
      this.btnRemoveFG.Name = "btnRemoveFG";
      this.btnRemoveFG.TabStop = false;
      this.btnRemoveFG.Click += new System.EventHandler(this.btnRemoveFG_Click);
      // 
      // lblName
      // 
      this.helpTopicProvider.SetHelpFile(this.lblName, "");
      this.helpTopicProvider.SetHelpTopic(this.lblName, "");
      resources.ApplyResources(this.lblName, "lblName");
      this.lblName.Name = "lblName";
      // 
      // pnlGrid
      // 
      resources.ApplyResources(this.pnlGrid, "pnlGrid");
      this.pnlGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.pnlGrid.Controls.Add(this.labelFS_enebled_disabled);
      this.pnlGrid.Controls.Add(this.gridFilegroup);
      this.pnlGrid.Controls.Add(this.lblName);
      this.helpTopicProvider.SetHelpFile(this.pnlGrid, "");
      this.helpTopicProvider.SetHelpTopic(this.pnlGrid, "");
      this.pnlGrid.Name = "pnlGrid";
      this.toolTip.SetSuperTip(this.pnlGrid, null);
      // 
      // labelFS_enebled_disabled
      // 
      this.helpTopicProvider.SetHelpFile(this.labelFS_enebled_disabled, "");
      this.helpTopicProvider.SetHelpTopic(this.labelFS_enebled_disabled, "");
      resources.ApplyResources(this.labelFS_enebled_disabled, "labelFS_enebled_disabled");
      this.labelFS_enebled_disabled.Name = "labelFS_enebled_disabled";
      // 
      // FileGroupsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.pnlGrid);
      this.Controls.Add(this.btnAddFG);
      this.Controls.Add(this.btnRemoveFG);
      this.helpTopicProvider.SetHelpFile(this, "");
      this.helpTopicProvider.SetHelpTopic(this, "");
      this.Name = "FileGroupsControl";
      this.toolTip.SetSuperTip(this, null);
      ((System.ComponentModel.ISupportInitialize)(this.pnlGrid)).EndInit();
      this.pnlGrid.ResumeLayout(false);
      this.pnlGrid.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion Designer generated code
  }
}
