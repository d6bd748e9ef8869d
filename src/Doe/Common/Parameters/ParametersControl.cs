/*
 * Hosts a grid of ParameterProperties rows with Add, Remove, Up and Down buttons. The constructor
 * registers a data type editor with empty settings; ActivateControl later supplies the real
 * connection, database and type list, prepares each row, binds the list and attaches the view
 * handlers. Cell edits are validated in OnCellValueChanged, and an invalid value throws. Every
 * edit, removal or move is reported through ParameterChangedEvent. OnShowingEditor makes a cell
 * read-only when its row marks that property hidden or not editable.
 */
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraGrid.Columns;
using System;
using Quest.Toad.GlobalizedProperties;
using DevExpress.XtraGrid.Views.Base;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.DataTypes.Controls;
using Quest.Toad.Util.Events;

namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
	public class ParametersControl: Quest.Toad.Controls.BaseUserControl
	{
		private System.ComponentModel.IContainer components;
		private IConnection _iconnection;
		private string _sDatabaseName;
		/// <summary>
		/// Decides whether OnColumnsPopulated shows the NotUseAsVariableInBody column.
		/// </summary>
		private bool _bShowUseParamColumn = false;
		/// <summary>
		/// Kept so that new rows created in OnInitNewRow use the same type list as the data type
		/// editor.
		/// </summary>
		private EnumStandardTypeListType _enumStandardTypeListType;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnAddRow = new DevExpress.XtraEditors.SimpleButton();
			this.btnRemoveRow = new DevExpress.XtraEditors.SimpleButton();
			this.panel1 = new DevExpress.XtraEditors.PanelControl();
			this.btnRowUp = new DevExpress.XtraEditors.SimpleButton();
			this.btnRowDown = new DevExpress.XtraEditors.SimpleButton();
			this.globalImageListManager1 = new Quest.Toad.Controls.GlobalImageListManager(this.components);
			this.baseGridControl = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
			((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.baseGridControl)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.globalImageListManager1.SetGlobalImages(this.toolTip, null);
			// 
			// btnAddRow
			// 
			this.btnAddRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.globalImageListManager1.SetGlobalImages(this.btnAddRow, null);
			this.helpTopicProvider.SetHelpFile(this.btnAddRow, "");helpTopicProvider.SetHelpTopic(this.btnAddRow, "");this.btnAddRow.Location = new System.Drawing.Point(430, 5);
			this.btnAddRow.Name = "btnAddRow";
			this.btnAddRow.Size = new System.Drawing.Size(75, 23);
			this.btnAddRow.TabIndex = 1;
			this.btnAddRow.Text = "Add";
			this.btnAddRow.Click += new System.EventHandler(this.btnAddRow_Click);
			// 
			// btnRemoveRow
			// 
			this.btnRemoveRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.globalImageListManager1.SetGlobalImages(this.btnRemoveRow, null);
			this.helpTopicProvider.SetHelpFile(this.btnRemoveRow, "");helpTopicProvider.SetHelpTopic(this.btnRemoveRow, "");this.btnRemoveRow.Location = new System.Drawing.Point(512, 5);
			this.btnRemoveRow.Name = "btnRemoveRow";
			this.btnRemoveRow.Size = new System.Drawing.Size(75, 23);
			this.btnRemoveRow.TabIndex = 2;
			this.btnRemoveRow.Text = "Remove";
			this.btnRemoveRow.Click += new System.EventHandler(this.btnRemoveRow_Click);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panel1.Controls.Add(this.btnAddRow);
			this.panel1.Controls.Add(this.btnRowUp);
			this.panel1.Controls.Add(this.btnRowDown);
			this.panel1.Controls.Add(this.btnRemoveRow);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.helpTopicProvider.SetHelpFile(this.panel1, "");helpTopicProvider.SetHelpTopic(this.panel1, "");this.panel1.Location = new System.Drawing.Point(0, 257);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(594, 33);
			this.panel1.TabIndex = 2;
			// 
			// btnRowUp
			// 
			this.globalImageListManager1.SetGlobalImages(this.btnRowUp, new string[] {
				"ImageList"});
			this.helpTopicProvider.SetHelpFile(this.btnRowUp, "");helpTopicProvider.SetHelpTopic(this.btnRowUp, "");this.btnRowUp.ImageIndex = 25;
			this.btnRowUp.Location = new System.Drawing.Point(6, 5);
			this.btnRowUp.Name = "btnRowUp";
			this.btnRowUp.Size = new System.Drawing.Size(25, 23);
			this.btnRowUp.TabIndex = 3;
			this.btnRowUp.Text = "U";
			this.btnRowUp.ToolTip = "Move parameter up";
			this.btnRowUp.Click += new System.EventHandler(this.OnRowUp);
			// 
			// btnRowDown
			// 
			this.globalImageListManager1.SetGlobalImages(this.btnRowDown, new string[] {
				"ImageList"});
			this.helpTopicProvider.SetHelpFile(this.btnRowDown, "");helpTopicProvider.SetHelpTopic(this.btnRowDown, "");this.btnRowDown.ImageIndex = 26;
			this.btnRowDown.Location = new System.Drawing.Point(37, 5);
			this.btnRowDown.Name = "btnRowDown";
			this.btnRowDown.Size = new System.Drawing.Size(25, 23);
			this.btnRowDown.TabIndex = 4;
			this.btnRowDown.Text = "D";
			this.btnRowDown.ToolTip = "Move parameter down";
			this.btnRowDown.Click += new System.EventHandler(this.OnRowDown);
			// 
			// baseGridControl
			// 
			this.baseGridControl.AllowCustomEditorsForNonFastTableDataSource = true;
			this.baseGridControl.AllowSendToLocalStorage = true;
			this.baseGridControl.AllowSendToVisualization = true;
			this.baseGridControl.AllowTransformAndCleanse = true;
			this.baseGridControl.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.baseGridControl.ConfirmationRowDeletion = false;
			this.baseGridControl.Connection = null;
			this.baseGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this.baseGridControl, "");helpTopicProvider.SetHelpTopic(this.baseGridControl, "");this.baseGridControl.Location = new System.Drawing.Point(0, 0);
			this.baseGridControl.Margin = new System.Windows.Forms.Padding(0);
			this.baseGridControl.Name = "baseGridControl";
			this.baseGridControl.ResetPropertyEditableOnThis = ((System.Nullable<bool>)(null));
			this.baseGridControl.ShowContextMenu = false;
			this.baseGridControl.ShowNavigatorPanelEditButtons = true;
			this.baseGridControl.Size = new System.Drawing.Size(594, 257);
			this.baseGridControl.TabIndex = 0;
			this.baseGridControl.UseEmbeddedNavigator = true;
			this.baseGridControl.AllowSort = Quest.Toad.Grid.SettingOverride.Yes;
			this.baseGridControl.ColumnAutoWidth = false;
			// 
			// ParametersControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.baseGridControl);
			this.Controls.Add(this.panel1);
			this.helpTopicProvider.SetHelpFile(this, "");helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "ParametersControl";
			this.Size = new System.Drawing.Size(594, 290);
			((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.baseGridControl)).EndInit();
			this.ResumeLayout(false);
		}
		private DevExpress.XtraEditors.SimpleButton btnAddRow;
		private Quest.Toad.SqlServer.Doe.Base.BaseGridControl baseGridControl;
		private DevExpress.XtraEditors.SimpleButton btnRemoveRow;
		private DevExpress.XtraEditors.PanelControl panel1;
		private DevExpress.XtraEditors.SimpleButton btnRowUp;
		private DevExpress.XtraEditors.SimpleButton btnRowDown;
		private Quest.Toad.Controls.GlobalImageListManager globalImageListManager1;
		
		public ParametersControl()
		{
			InitializeComponent();
			
			//
			// Basic
			//
			baseGridControl.ForceSingleClickEditing = true;
			baseGridControl.RepositoryGenerator.CellNullText = null;
			// The arguments below are placeholders: no connection, no database and an empty type
			// list. ActivateControl replaces them through RenewItems.
			DataTypeRepositoryItem dataTypeRepositoryItem = new DataTypeRepositoryItem()
					{
			             	TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard,
			             	ValidateOnEnterKey = true
			             };
			         bool bReadOnly = false;
			         IConnection iconnection = null;
			         string sDatabaseName = null;
			         Quest.Toad.SqlServer.Doe.Common.DataTypes.EnumStandardTypeListType enumStandardTypeListType = Quest.Toad.SqlServer.Doe.Common.DataTypes.EnumStandardTypeListType.None;
					 bool bIgnoreNamedBinaryStreams = false;
			    dataTypeRepositoryItem.RegisterForGrid(this.baseGridControl, bReadOnly, iconnection, sDatabaseName, enumStandardTypeListType, bIgnoreNamedBinaryStreams);
			    
			    baseGridControl.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Yes;
		}
		
		/// <summary>
		/// Each item in ibindingList must be a ParameterProperties, or the cast in the loop throws.
		/// The editor is renewed and every row refreshed and validated before the list is bound to
		/// the grid.
		/// </summary>
		public void ActivateControl( IBindingList ibindingList,
		                            IConnection iconnection,
		                            string sDatabaseName,
		                            bool bShowUseParamColumn,
		                            Quest.Toad.SqlServer.Doe.Common.DataTypes.EnumStandardTypeListType enumStandardTypeListType,
		                            bool bDoNotGenerateText )
		{
			_iconnection = iconnection;
			_sDatabaseName = sDatabaseName;
			_bShowUseParamColumn = bShowUseParamColumn;
			_enumStandardTypeListType = enumStandardTypeListType;
			
			// Relies on the constructor having registered a DataTypeRepositoryItem for
			// DataTypeClass2.
			DataTypeRepositoryItem dataTypeRepositoryItem = (DataTypeRepositoryItem)baseGridControl.RepositoryGenerator.GetCustomEditor(typeof (DataTypeClass2));
			dataTypeRepositoryItem.RenewItems(iconnection, sDatabaseName, enumStandardTypeListType, bDoNotGenerateText);
			
			//
			// BaseGridControl 
			//
			baseGridControl.ColumnsPopulated -= this.OnColumnsPopulated;
			// Removing each handler before adding it keeps one subscription even when
			// ActivateControl is called repeatedly. Both GridView and CardView are wired, so the
			// behaviour is the same in either view.
			baseGridControl.ColumnsPopulated += this.OnColumnsPopulated;
			foreach (ParameterProperties parameterProperties in ibindingList)
			{
				parameterProperties.OnPropertiesUpdated();
				parameterProperties.ActivatePropertiesValidator();
			}
			baseGridControl.DataSource = ibindingList;
			
			//
			// Update grid
			//
			baseGridControl.GridView.InitNewRow -= new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(OnInitNewRow);
			baseGridControl.GridView.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(OnInitNewRow);
			baseGridControl.CardView.InitNewRow -= new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(OnInitNewRow);
			baseGridControl.CardView.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(OnInitNewRow);
			
			baseGridControl.GridView.CellValueChanging -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanging);
			baseGridControl.GridView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanging);
			baseGridControl.CardView.CellValueChanging -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanging);
			baseGridControl.CardView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanging);
			
			baseGridControl.GridView.CellValueChanged -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanged);
			baseGridControl.GridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanged);
			baseGridControl.CardView.CellValueChanged -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanged);
			baseGridControl.CardView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnCellValueChanged);
			
			baseGridControl.GridView.ShowingEditor -= new System.ComponentModel.CancelEventHandler(OnShowingEditor);
			baseGridControl.GridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(OnShowingEditor);
			baseGridControl.CardView.ShowingEditor -= new System.ComponentModel.CancelEventHandler(OnShowingEditor);
			baseGridControl.CardView.ShowingEditor += new System.ComponentModel.CancelEventHandler(OnShowingEditor);
		}
		
		//
		// Events
		//
		
		public event EventHandler<StateChangeEventArgs<ParameterProperties>> ParameterChangedEvent
		{
			// Handlers are kept in the control's Events list under the static key below, not in a
			// delegate field.
			add { Events.AddHandler(s_oParameterChangedEvent, value); }
			remove { Events.RemoveHandler(s_oParameterChangedEvent, value); }
		}
		
		private static object s_oParameterChangedEvent = new object();
		
		//
		// Handlers
		//
		
		private void OnColumnsPopulated(object sender, EventArgs e)
		{
			BaseGridControl baseGridControl = (BaseGridControl) sender;
			if (baseGridControl.AutoPopulateColumns)
			{
				baseGridControl.AutoPopulateColumns = false;
			}
			ColumnView columnView = baseGridControl.CurrentView;

			// Order
			columnView.BeginUpdate();
			try
			{
				int iVisibleIndex = 0;
				// Example: with the column hidden, NotUseAsVariableInBody gets -1, Name 0 and
				// Description 8. With it shown, it takes 0, Name 1 and Description 9.
				columnView.Columns["NotUseAsVariableInBody"].VisibleIndex = (!_bShowUseParamColumn) ? -1 : iVisibleIndex++;
				columnView.Columns["Name"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["DataType"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["Length"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["Precision"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["Scale"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["DefaultValue"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["IsOutput"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["IsVarying"].VisibleIndex = iVisibleIndex++;
				columnView.Columns["Description"].VisibleIndex = iVisibleIndex;
				
				// Captions come from the globalized display names of a fresh ParameterProperties
				// instance; descriptors with no matching grid column are skipped.
				foreach (GlobalizedPropertyDescriptor globalizedPropertyDescriptor in new ParameterProperties().GetProperties(new Attribute[] { new GlobalizedNameAttribute(null) }))
				{
					GridColumn gridColumn = columnView.Columns[globalizedPropertyDescriptor.Name];
					if (gridColumn != null)
					{
						gridColumn.Caption = globalizedPropertyDescriptor.DisplayName;
					}
				}
			}
			finally
			{
				// In finally, so the view leaves update mode even if a column lookup throws.
				columnView.EndUpdate();
			}
		}
		
		private void OnInitNewRow(object sender, InitNewRowEventArgs e)
		{
		    ColumnView view = (ColumnView)sender;
		    ParameterProperties parameterProperties = (ParameterProperties) view.GetRow(e.RowHandle);
		    // A row added from the grid starts with this flag forced on.
		    parameterProperties.IsForcedNotUseAsVariableInBody = true;
			
			// The delegate reads _sDatabaseName only when it is called, so it picks up the value
			// stored by the latest ActivateControl call.
			ParametersCollection.InitializeParameterProperties(parameterProperties, _iconnection, delegate() {return _sDatabaseName;}, _enumStandardTypeListType);
			if (!parameterProperties.SSPlatforms.IsAzure)
			{
				parameterProperties.ExtendedProperties = new ExtendedPropertiesPL();
			}
			parameterProperties.ActivatePropertiesValidator();
		}
		
		/// <summary>
		/// Close editor when a boolean value has changed
		/// </summary>
		private void OnCellValueChanging(object sender, CellValueChangedEventArgs e)
		{
			if (e.Column.ColumnType == typeof(bool))  // if asyncronous operation (NULL or NOT NULL - boolean) - close editor
			{
				ColumnView columnView = (ColumnView) sender;
				// Closing is posted with BeginInvoke, so it runs after the grid has finished
				// processing the current change.
				columnView.GridControl.BeginInvoke(new System.Action(delegate {columnView.CloseEditor();}));
			}
		}
		
		/// <summary>
		/// OnCellValueChanged
		/// </summary>
		private void OnCellValueChanged(object sender, CellValueChangedEventArgs e)
		{
		    ColumnView view = (ColumnView)sender;
		    ParameterProperties parameterProperties = (ParameterProperties) view.GetRow(e.RowHandle);
		    
		    // Validate;
		    CancelEventArgs ce = new CancelEventArgs();
		    object objNewValue = e.Value;
		    // The old value is read from the grid cell. Either a returned message or a cancel flag
		    // rejects the edit, and a fixed localized text is used when no message is given.
		    string sMessage = ((Utils.Interfaces.IValueValidatingInvoker)parameterProperties).ValueValidatingInvoke(parameterProperties, e.Column.FieldName, ref objNewValue, view.GetRowCellValue(e.RowHandle, e.Column), ce);
		    if ((sMessage != null) || ce.Cancel)
		    {
		    	throw new Quest.Toad.Exceptions.InformationException(sMessage ?? Global.GetString(typeof(ParametersControl), "Value is not valid"));
		    }
		    
		    // Event
		    view.GridControl.BeginInvoke(new System.Action(delegate {RaiseParameterChangedEvent(parameterProperties, e.Column.FieldName);}));
		}
		
		#region Row add/remove
		private void btnAddRow_Click(object sender, EventArgs e)
		{
			baseGridControl.AddNewRow();
		}
		
		private void btnRemoveRow_Click(object sender, EventArgs e)
		{
			ColumnView view = this.baseGridControl.CurrentView;
			int[] selectedRows = view.GetSelectedRows();
			if (selectedRows.Length > 0)
			{
				// The first selected row is read before deletion because it can no longer be
				// fetched afterwards. Only that row is reported, with a null property name, even
				// if several rows are deleted.
				ParameterProperties parameterProperties = (ParameterProperties) view.GetRow(selectedRows[0]);
				baseGridControl.DeleteSelectedRows();
				RaiseParameterChangedEvent(parameterProperties, null);
			}
		}
		#endregion
		#region MoveRow
		private void OnRowUp(object sender, EventArgs e)
		{
			ChangeRowsByPlaces(true);
		}
		
		private void OnRowDown(object sender, EventArgs e)
		{
			ChangeRowsByPlaces(false);
		}
		
		private void ChangeRowsByPlaces(bool bUp)
		{
		    ColumnView view = this.baseGridControl.CurrentView;
		    IBindingList bindingList = (IBindingList) this.baseGridControl.DataSource;
		    int focused = view.FocusedRowHandle;
		    if (view.IsValidRowHandle(focused))
		    {
		        // get place in bindingList
		        object selObj = view.GetRow(focused);
		        // The move works on list positions; GetRowHandle maps the new position back to a
		        // grid row for focusing.
		        int i = bindingList.IndexOf(selObj);
		        // move the item
		        if (bUp) 
		        {
		            // Example: with three items and the focused item at index 1, moving up removes
		            // it, reinserts it at 0 and focuses row 0. At either end nothing moves, but
		            // focus is reset and the event is still raised.
		            if (i > 0) {
		                bindingList.RemoveAt(i);
		                bindingList.Insert(--i, selObj);
		            }
		        }
		        else 
		        {
		            if (i < bindingList.Count-1) {
		                bindingList.RemoveAt(i);
		                bindingList.Insert(++i, selObj);
		            }
		        }
		        view.FocusedRowHandle = view.GetRowHandle(i);
		        RaiseParameterChangedEvent((ParameterProperties)selObj, null);
		    }
		}
		#endregion
		
		/// <summary>
		/// OnShowingEditor
		/// </summary>
		private void OnShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
		    ColumnView view = (ColumnView)sender;
		    if (view != null) {
		        int focusedRow = view.FocusedRowHandle;
		        if (view.IsValidRowHandle(focusedRow)) {
		            ParameterProperties parameterProperties = (ParameterProperties) view.GetRow(focusedRow);
		            GridColumn gridColumn = view.FocusedColumn;
		            // The column editor is shared by all rows, so its read-only flag is recomputed
		            // each time an editor opens and follows the focused row's visible and editable
		            // state.
		            gridColumn.RealColumnEdit.ReadOnly = (!parameterProperties.GetVisible(view.FocusedColumn.FieldName) || !parameterProperties.GetEditable(view.FocusedColumn.FieldName));
		        }
		    }
		}

		private void RaiseParameterChangedEvent(ParameterProperties parameterProperties, string sPropertyName)
		{
			EventHandler<StateChangeEventArgs<ParameterProperties>> parameterChangedEvent = (EventHandler<StateChangeEventArgs<ParameterProperties>>) Events[s_oParameterChangedEvent];
			if (parameterChangedEvent != null)
			{
				// A null PropertyName marks a removal or a move rather than a single cell edit.
				parameterChangedEvent(this, new StateChangeEventArgs<ParameterProperties>(parameterProperties) {PropertyName = sPropertyName});
			}
		}
	}
}
