/*
 * Extends the shared grid control for object editors. Delete, Insert, Space and Down keystrokes in
 * the inner grid become events stored in the component's Events list. When focus leaves, an
 * in-progress edit is closed or cancelled according to AutoValidate, and Escape removes an
 * unfinished new-item row. The constructor wires the inner grid handlers and makes the grid
 * editable, with row multi-select and no deletion prompt. An optional nullable flag re-applies a
 * fixed Editable value each time the data source changes, and ISupportInitialize.EndInit raises
 * EndInitAfter so subscribers can run once initialization completes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Trl.Databases;

namespace Quest.Toad.SqlServer.Doe.Base
{
	public sealed class BaseGridControl : Quest.Toad.Grid.ToadGridControl, ISupportInitialize
	{
        /// <summary>
        /// Each event is stored in the inherited Events list under its own static key object, so
        /// handlers cost nothing until subscribed and are fetched back with the same key when
        /// raised.
        /// </summary>
        private static readonly object EndInitAfterEventKey = new object();
		/// <summary>
		/// Signals that initialization is complete
		/// </summary>
		[Category("Behaviour"),
		 Browsable(true),
		 Description("Signals that initialization is complete")]
		public event EventHandler EndInitAfter
		{
			add { Events.AddHandler(EndInitAfterEventKey, value); }
			remove { Events.RemoveHandler(EndInitAfterEventKey, value); }
		}

		private static readonly object KeyDeletePressedEventKey = new object();
		[Description("Signals that <Del> key is pressed"),
		Category("Navigation"),
		Browsable(true)]
		public event KeyPressedEventHandler KeyDeletePressed
		{
			add { Events.AddHandler(KeyDeletePressedEventKey, value); }
			remove { Events.RemoveHandler(KeyDeletePressedEventKey, value); }
		}

		private static readonly object KeyInsertPressedEventKey = new object();
		[Category("Navigation"),
		Browsable(true),
		Description("Signals that <Ins> key is pressed")]
		public event KeyPressedEventHandler KeyInsertPressed
		{
			add { Events.AddHandler(KeyInsertPressedEventKey, value); }
			remove { Events.RemoveHandler(KeyInsertPressedEventKey, value); }
		}

		private static readonly object KeyDownArrowPressedEventKey = new object();
		[Category("Navigation"),
		Browsable(true),
		Description("Signals that <Down> key is pressed")]
		public event KeyPressedEventHandler KeyDownArrowPressed
		{
			add { Events.AddHandler(KeyDownArrowPressedEventKey, value); }
			remove { Events.RemoveHandler(KeyDownArrowPressedEventKey, value); }
		}

		private static readonly object KeySpacePressedEventKey = new object();
		[Category("Navigation"),
		Browsable(true),
		Description("Signals that <Space> key is pressed")]
		public event KeyPressedEventHandler KeySpacePressed
		{
			add { Events.AddHandler(KeySpacePressedEventKey, value); }
			remove { Events.RemoveHandler(KeySpacePressedEventKey, value); }
		}

        /// <summary>
        /// Null leaves Editable alone; true or false is forced onto Editable whenever the data
        /// source changes.
        /// </summary>
        private bool? _bnResetPropertyEditableOnThis = null;

        public BaseGridControl()
		{
            AllowCustomEditorsForNonFastTableDataSource = true;


            ((GridView)(this.GridView)).OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
			base.GridControl.KeyDown += new KeyEventHandler(GridControl_KeyDown);
			base.GridControl.Leave += new EventHandler(GridControl_Leave);
			base.GridControl.ProcessGridKey += new KeyEventHandler(GridControl_ProcessGridKey);
            base.ConfirmationRowDeletion = false;
            base.Editable = true;
		}

        public bool? ResetPropertyEditableOnThis
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _bnResetPropertyEditableOnThis; }
            set 
            { 
                _bnResetPropertyEditableOnThis = value;
                // Unsubscribing first keeps a repeated set from attaching the handler twice;
                // removing a handler that is not attached does nothing.
                base.GridControl.DataSourceChanged -= new EventHandler( GridControl_DataSourceChanged );
                if( _bnResetPropertyEditableOnThis.HasValue )
                {
                    base.GridControl.DataSourceChanged += new EventHandler( GridControl_DataSourceChanged );
                }
                // Applies the new value at once instead of waiting for the next data source
                // change.
                GridControl_DataSourceChanged( this, EventArgs.Empty );
            }
        }

        #region Private Methods

		private void OnSettingsChanging(object sender, EventArgs eUnused)
		{
			OverrideGridViewSettings();
		}

		private void OverrideGridViewSettings()
		{
			base.ShowPreview = false;
			OverrideGridViewSettingsOnDefault((GridView)base.GridControl.MainView);
		}

		private void GridControl_Leave(object sender, EventArgs e)
		{
			GridView view = base.GridControl.MainView as GridView;
			if (null != view)
			{
				if (view.IsEditing)
				{
					// Only the two enabled AutoValidate modes validate the editor; any other mode
					// closes it without a check.
					if (AutoValidate == AutoValidate.EnableAllowFocusChange || AutoValidate == AutoValidate.EnablePreventFocusChange)
					{
						if( !view.ValidateEditor() )
						{
							// Prevent mode leaves the invalid editor open and returns before
							// CloseEditor, so focus change does not commit the bad value.
							if (AutoValidate == AutoValidate.EnablePreventFocusChange)
							{
								return;
							}
							else // if the current cell is invalid then Cancel User's changes and Close editor.
							{
								view.HideEditor();
								view.CancelUpdateCurrentRow();
							}
						}
					}
					// Reached when validation passed, was skipped, or the invalid edit was just
					// cancelled.
					view.CloseEditor();
				}
			}
		}

		private void GridControl_KeyDown(object sender, KeyEventArgs e)
		{
			// The checks are separate ifs, but a key code matches only one of them, so at most one
			// event is raised per keystroke.
			if (e.KeyCode == Keys.Delete) 
			{
				this.executeDelete();
			}

			if (e.KeyCode == Keys.Insert) 
			{
				this.executeInsert(); 
			}

			if (e.KeyCode == Keys.Space) 
			{
				this.executeSpacePress(); 
			}

			if (e.KeyCode == Keys.Down) 
			{
				KeyPressedEventHandler handler = (KeyPressedEventHandler) Events[KeyDownArrowPressedEventKey];
				if( handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}

		private void GridControl_ProcessGridKey(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				GridView gridView = base.GridControl.MainView as GridView;
				if (gridView != null && gridView.IsEditing)
				{
					// Escape while editing the new item row deletes that row, so a half-entered
					// record is dropped instead of left pending.
					if (IsNewItemRowFocused(gridView))
					{
						// remove the new item row
						gridView.DeleteRow(gridView.FocusedRowHandle);
					}
				}
			}
		}

		private void executeDelete()
		{
			// The handler is read from the Events list under the same key the add accessor used;
			// null means nobody subscribed.
			KeyPressedEventHandler handler = (KeyPressedEventHandler) Events[KeyDeletePressedEventKey];
			if( handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
		
		private void executeInsert()
		{
			KeyPressedEventHandler handler = (KeyPressedEventHandler) Events[KeyInsertPressedEventKey];
			if( handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
		
		private void executeSpacePress()
		{
			KeyPressedEventHandler handler = (KeyPressedEventHandler) Events[KeySpacePressedEventKey];
			if( handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

        private void GridControl_DataSourceChanged( object sender, EventArgs e )
        {
            bool? bnResetValue = this.ResetPropertyEditableOnThis;
            if( bnResetValue.HasValue )
            {
                // Editable is written only when it differs, so a data source change with a
                // matching value reassigns nothing.
                if( this.ResetPropertyEditableOnThis.Value != base.Editable )
                {
                    base.Editable = this.ResetPropertyEditableOnThis.Value;
                }
            }
        }
        #endregion

		#region static Methods
		public static void OverrideGridViewSettingsOnDefault(GridView gridView)
		{
		}

		/// <summary>
		/// True only for a non-null view that is editing with focus on the new item row; a focused
		/// new item row that is not being edited gives false.
		/// </summary>
		public static bool IsNewItemRowFocused(GridView gridView)
		{
			bool bReturn = false;
			if (gridView != null)
			{
				if(gridView.IsEditing)
				{
					bReturn = (gridView.FocusedRowHandle == DevExpress.XtraGrid.GridControl.NewItemRowHandle);
				}
			}

			return bReturn;
		}

		public static bool IsPointInRow(GridView gridView, Point pnt)
		{
			// The point must be in the grid's client coordinates, as CalcHitInfo expects.
			GridHitInfo hitInfo = gridView.CalcHitInfo(pnt);
			return (hitInfo.InRow);
		}
		#endregion

		#region Overriden Methods
		/// <summary>
		/// Adds a new row to the grid's main view (and focuses it); nothing without a grid.
		/// </summary>
		public void AddNewRow()
		{
			// A missing inner grid or a main view that is not a ColumnView both make this a no-op.
			ColumnView view = this.GridControl == null ? null : this.GridControl.MainView as ColumnView;
			if (view != null)
			{
				view.AddNewRow();
			}
		}

		/// <summary>
		/// Deletes the rows selected in the grid's main view; nothing without a grid.
		/// </summary>
		public void DeleteSelectedRows()
		{
			ColumnView view = this.GridControl == null ? null : this.GridControl.MainView as ColumnView;
			if (view != null)
			{
				view.DeleteSelectedRows();
			}
		}

		public void RefreshDataSource()
		{
			if (this.GridControl != null)
			{
				GridView view = this.GridControl.MainView as GridView;
				if (view != null)
				{
					// Without a data source there is nothing to refresh, so focus is left as is.
					if (this.GridControl.DataSource != null)
					{
						// note the currently focused row 
						int focusedRowHandle = view.FocusedRowHandle;

						this.GridControl.RefreshDataSource();

						// Negative handles, such as the new item row's, are not restored; a
						// focused handle of 7 is set back to 7, which after the refresh may hold a
						// different record if the rows changed.
						if (focusedRowHandle >= 0)
						{
							view.FocusedRowHandle = focusedRowHandle;
						}
					}
				}
			}			
		}

		protected override void OnLoad(EventArgs e)
		{
			// Subscribed at load, so each later SettingsChanging hides the preview and reruns the
			// static settings hook.
			this.SettingsChanging += new EventHandler(OnSettingsChanging);
			base.OnLoad(e);
		}
		#endregion

		#region ISupportInitialize implementation
		void ISupportInitialize.BeginInit()
		{
		}

		private void OnEndInit()
		{
			EventHandler handler = (EventHandler) Events[EndInitAfterEventKey];
			if (null != handler)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// EndInit raises EndInitAfter while BeginInit does nothing, so the pair only marks the end
		/// of initialization.
		/// </summary>
		void ISupportInitialize.EndInit()
		{
			OnEndInit();
		}
		#endregion

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Detaches the handler that ResetPropertyEditableOnThis may have attached, so the
                // inner grid stops calling back into this control.
                base.GridControl.DataSourceChanged -= new EventHandler( GridControl_DataSourceChanged );
            }

            base.Dispose( disposing );
        }
	}
}
