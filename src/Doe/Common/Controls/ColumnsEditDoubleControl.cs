using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using Torritix.Common.Attributes;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
	/// <summary>
	/// The control for selecting / deselecting columns for index, unique constraint etc.
	/// </summary>
	public class ColumnsEditDoubleControl : ListDoubleControl
	{
		// Columns list from the table
		protected IList<ColumnProperties2> _objectColumnsList;

		// List of columns, selected for the index / constraint
		protected IList<ColumnProperties2> _selectedColumnsList;

		private GridColumn _columnOrder;
		private bool _withSortOrder;

		private IContainer components;

		public ColumnsEditDoubleControl()
		{
			// Items are matched across the two panes by column name; this handler is detached
			// again in Dispose.
			FindAtAllHandler += ComparingColumnsByNames;
		}

		/// <summary>
		/// Activates control using Lists of ColumnProperties objects.<br></br>
		/// </summary>
		/// <param name="lstcolumnsPropertiesAll">List of ColumnProperties objects, representing columns,
		/// which control is to display in the left pane. </param>
		/// <param name="lstcolumnsPropertiesSelected">List of ColumnProperties objects, representing columns,
		/// which control is to display in the right pane. </param>
		/// <param name="bRemoveSelectedFromAll">If true, selected items will be removed from the left pane grid.</param>
		public void ActivateControl( List<ColumnProperties2> lstcolumnsPropertiesAll,
			List<ColumnProperties2> lstcolumnsPropertiesSelected, bool bRemoveSelectedFromAll )
		{
			// This typed overload leaves _withSortOrder unchanged, so the sort column stays hidden
			// unless an earlier call enabled it.
			base.ActivateControl( lstcolumnsPropertiesAll, lstcolumnsPropertiesSelected, bRemoveSelectedFromAll );
		}

		/// <summary>
		/// Activates control using ICollection of objects that must support
		/// GetProperties() method in order for grid to work.<br></br>
		/// </summary>
		/// <param name="ilstobjectsPropertiesAll">List of objects (supporting GetProperties() method), representing columns,
		/// which control is to display in the left pane. </param>
		/// <param name="ilstobjectsPropertiesSelected">List of objects (supporting GetProperties() method), representing columns,
		/// which control is to display in the right pane. </param>
		/// <param name="bRemoveSelectedFromAll">If true, selected items will be removed from the left pane grid.</param>
		/// <param name="withSortOrder">If true, 'Sort Order' column will be visible.</param>
		public void ActivateControl( IList ilstobjectsPropertiesAll, IList ilstobjectsPropertiesSelected,
									 bool bRemoveSelectedFromAll, bool withSortOrder )
		{
			// This must be set before the base call, because the base builds the grid columns, and
			// InitializeGridColumns reads this flag.
			_withSortOrder = withSortOrder;
			base.ActivateControl( ilstobjectsPropertiesAll, ilstobjectsPropertiesSelected, bRemoveSelectedFromAll );
		}

		/// <summary>
		/// Loads ColumnProperties objects that represent columns which control is to display in the left pane.
		/// </summary>
		/// <param name="objectColumnsList">ColumnProperties objects that represent columns which control is to display in the left pane.</param>
		/// <param name="bRemoveSelectedFromAll">If true, selected items will be removed from the left pane grid.</param>
		public void LoadObjectObjectsList( List<ColumnProperties2> objectColumnsList, bool bRemoveSelectedFromAll )
		{
			base.LoadObjectObjectsList( objectColumnsList, bRemoveSelectedFromAll );
		}

		/// <summary>
		/// This function throws NotImplementedException.
		/// </summary>
		/// <param name="objectObjectsList">Ignored.</param>
		/// <param name="bRemoveSelectedFromAll">Ignored.</param>
		public new void LoadObjectObjectsList( IList objectObjectsList, bool bRemoveSelectedFromAll )
		{
			throw new NotImplementedException( "Do not use LoadObjectObjectsList( IList, bRemoveSelectedFromAll ). Use LoadObjectObjectsList( List<ColumnProperties>, bool ) instead." );
		}

		/// <summary>
		/// Compares two objects of ColumnProperties class returning their ColumnNames comparing as negative value if first object is less than second,
		/// returning 0 if both objects ColumnNames are equal and positive value if first object is greater than second.
		/// </summary>
		/// <param name="oFirst">First object to compare.</param>
		/// <param name="oSecond">Second object to compare.</param>
		protected static int ComparingColumnsByNames( object oFirst, object oSecond )
		{
			// Values that are not both ColumnProperties2 fall back to comparing ToString(), which
			// throws if either argument is null.
			return ( ( oFirst is ColumnProperties2 ) && ( oSecond is ColumnProperties2 ) ) ? ColumnProperties2.CompareColumnNames( (ColumnProperties2)oFirst, ( (ColumnProperties2)oSecond ) ) : string.Compare( oFirst.ToString(), oSecond.ToString() );
		}

		/// <summary>
		/// Initializes grid columns
		/// </summary>
		/// <param name="bAllColumnsGridUse">If true, left pane grid columns are initialized, otherwise - right pane grid columns are initialized</param>
		/// <returns>Initialized column</returns>
		protected override GridColumn[] InitializeGridColumns( bool bAllColumnsGridUse )
		{
			// Column name
			GridColumn columnName = new GridColumn();
			{
				columnName.FieldName = nameof( ColumnProperties2.ColumnName );
				columnName.Caption = Global.GetString( typeof( ColumnsEditDoubleControl ), "Name" );
				columnName.VisibleIndex = 0;
				SetStandardColumnOptions( columnName, true, false );
			}

			// Column data type
			GridColumn columnType = new GridColumn();
			{
				columnType.FieldName = nameof( ColumnProperties2.DataType );
				columnType.Caption = Global.GetString( typeof( ColumnsEditDoubleControl ), "Data Type" );
				columnType.VisibleIndex = 1;
				SetStandardColumnOptions( columnType, true, false );
			}

			// Sort direction in index/constraint
			_columnOrder = new GridColumn();
			{
				_columnOrder.FieldName = nameof(ColumnProperties2.SortDirectionStr);
				_columnOrder.Caption = Global.GetString( typeof( ColumnsEditDoubleControl ), "Sort Order" );
				// Sort Order is shown only in the right pane, and only when requested; -1 keeps
				// the column hidden.
				_columnOrder.VisibleIndex = _withSortOrder && !bAllColumnsGridUse ? 2 : -1;

				// The sort column is the only one built with a different first option, and it has
				// a drop-down editor.
				SetStandardColumnOptions( _columnOrder, false, false );

				RepositoryItemComboBox repositoryItemComboboxSortOrder = new RepositoryItemComboBox();
				{
					repositoryItemComboboxSortOrder.Name = "sortDirectionEditor";
					repositoryItemComboboxSortOrder.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.SingleClick;
					repositoryItemComboboxSortOrder.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
					repositoryItemComboboxSortOrder.Items.Clear();

					// One entry per enum value, in declaration order; none is shown as an empty
					// string so that no sort direction appears blank.
					foreach ( object enumValue in Enum.GetValues( typeof( EnumColumnsSortingDirection ) ) )
					{
						EnumColumnsSortingDirection eCSD = (EnumColumnsSortingDirection)enumValue;
						if ( eCSD == EnumColumnsSortingDirection.none )
						{
							repositoryItemComboboxSortOrder.Items.Add( "" );
						}
						else
						{
							repositoryItemComboboxSortOrder.Items.Add( eCSD.GetScriptString() );
						}
					}

					_columnOrder.ColumnEdit = repositoryItemComboboxSortOrder;
				}
			}

			// _columnOrder is overwritten on every call, so it refers to the grid that was
			// initialised last.
			return new GridColumn[] { columnName, columnType, _columnOrder };
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ColumnsEditDoubleControl ) );
			( (System.ComponentModel.ISupportInitialize)( this.pnlLeft ) ).BeginInit();
			this.pnlLeft.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize)( this.pnlRight ) ).BeginInit();
			this.pnlRight.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize)( this.pnlUpDownBtns ) ).BeginInit();
			this.pnlUpDownBtns.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlLeft
			// 
			this.helpTopicProvider.SetHelpFile( this.pnlLeft, "" );
			this.helpTopicProvider.SetHelpTopic( this.pnlLeft, "" );
			// 
			// pnlRight
			// 
			this.helpTopicProvider.SetHelpFile( this.pnlRight, "" );
			this.helpTopicProvider.SetHelpTopic( this.pnlRight, "" );
			// 
			// pnlUpDownBtns
			// 
			this.helpTopicProvider.SetHelpFile( this.pnlUpDownBtns, "" );
			this.helpTopicProvider.SetHelpTopic( this.pnlUpDownBtns, "" );
			// 
			// simpleButtonRemoveAll
			// 
			this.helpTopicProvider.SetHelpFile( this.simpleButtonRemoveAll, "" );
			this.helpTopicProvider.SetHelpTopic( this.simpleButtonRemoveAll, "" );
			this.simpleButtonRemoveAll.Click += new System.EventHandler( this.OnButtonRemoveAllColumnsFromIndex );
			// 
			// simpleButtonAddAll
			// 
			this.helpTopicProvider.SetHelpFile( this.simpleButtonAddAll, "" );
			this.helpTopicProvider.SetHelpTopic( this.simpleButtonAddAll, "" );
			this.simpleButtonAddAll.Click += new System.EventHandler( this.OnButtonAddAllColumnsToIndex );
			// 
			// simpleButtonMoveDown
			// 
			this.helpTopicProvider.SetHelpFile( this.simpleButtonMoveDown, "" );
			this.helpTopicProvider.SetHelpTopic( this.simpleButtonMoveDown, "" );
			this.simpleButtonMoveDown.Click += new System.EventHandler( this.OnButtonDownClick );
			// 
			// simpleButtonMoveUp
			// 
			this.helpTopicProvider.SetHelpFile( this.simpleButtonMoveUp, "" );
			this.helpTopicProvider.SetHelpTopic( this.simpleButtonMoveUp, "" );
			this.simpleButtonMoveUp.Click += new System.EventHandler( this.OnButtonUpClick );
			// 
			// gridLeft
			// 
			this.gridLeft.AllowFooter = SettingOverride.False;
			this.helpTopicProvider.SetHelpFile( this.gridLeft, "" );
			this.helpTopicProvider.SetHelpTopic( this.gridLeft, "" );
			// 
			// gridRight
			// 
			this.gridRight.AllowFooter = SettingOverride.False;
			this.helpTopicProvider.SetHelpFile( this.gridRight, "" );
			this.helpTopicProvider.SetHelpTopic( this.gridRight, "" );
			// 
			// ColumnsEditDoubleControl
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.helpTopicProvider.SetHelpFile( this, "" );
			this.helpTopicProvider.SetHelpTopic( this, "" );
			this.Name = "ColumnsEditDoubleControl";
			( (System.ComponentModel.ISupportInitialize)( this.pnlLeft ) ).EndInit();
			this.pnlLeft.ResumeLayout( false );
			( (System.ComponentModel.ISupportInitialize)( this.pnlRight ) ).EndInit();
			this.pnlRight.ResumeLayout( false );
			( (System.ComponentModel.ISupportInitialize)( this.pnlUpDownBtns ) ).EndInit();
			this.pnlUpDownBtns.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion // Component Designer generated code

		/// <summary>
		/// Detaches the column comparing handler and releases the components.
		/// </summary>
		/// <param name="disposing">Dispose()'s parameter from super</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Detaches the handler added in the constructor.
				FindAtAllHandler -= ComparingColumnsByNames;

				if ( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
	}
}
