/*
 * Grid control for picking server roles through a checkbox column. CheckControl reuses or creates
 * the control, clears the check on every row of the new Trl's table, then assigns the Trl.
 * ChooseRoles ticks the rows named in a login's ServerRoles, ChoosenRoles yields the names of the
 * ticked rows, and RolesChanged fires when the checkbox editor's value changes. The Trl setter and
 * Dispose both dispose the Trl being dropped, except a CachedTrl that is already disposed.
 */
#region using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraVerticalGrid;

using Quest.FastData;
using Quest.Toad.Controls;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe;

#endregion

namespace Quest.Toad.SqlServer.Doe.Logins
{
   public sealed class ChooseServerRolesControl : BaseGridViewControl
   {
      #region Initialization
      #region Constructors
      public ChooseServerRolesControl(ITrl trl, CreateTrlCallback createTrlCallback)
         : base(createTrlCallback)
      {
         InitializeComponent();
         InitializeComponentOwn();
      }
      #endregion
      #region InitializeComponentOwn
      private void InitializeComponentOwn()
      {
         // Single-click editing and single selection let one click toggle a row's checkbox.
         Grid.ForceSingleClickEditing = true;
         Grid.GridView.OptionsSelection.MultiSelect = false;

         // DatabaseStatus columns get an image combo listing the enum's values. The editor is
         // registered before EndInit completes its setup.
         RepositoryItemImageComboBox repositoryEditorComboBoxStringView = new RepositoryItemImageComboBox();
         repositoryEditorComboBoxStringView.BeginInit();
         repositoryEditorComboBoxStringView.SmallImages = Global.ImageList;

         ICollection enumDatabaseStatus = RepositoryGenerator.GenerateImageItemsForEnum(typeof(DatabaseStatus), true, false);
         repositoryEditorComboBoxStringView.Items.AddRange(enumDatabaseStatus);

         Grid.RepositoryGenerator.RegisterCustomEditor(typeof(DatabaseStatus), repositoryEditorComboBoxStringView, false);

         repositoryEditorComboBoxStringView.EndInit();
         
         Grid.GridControl.DataSourceChanged += new EventHandler(OnGrid_DataSourceChanged);
         Grid.GridView.CellValueChanging += new CellValueChangedEventHandler(OnCellValueChanging);
      }
      #endregion
      #endregion
      #region Properties
      #region Trl
      /// <summary>
      /// The new value is stored first, and the old Trl is disposed only when it differs from the
      /// new one and is IDisposable. A CachedTrl already marked Disposed is left alone, so it is
      /// not disposed twice.
      /// </summary>
      public override ITrl Trl
      {
         get
         {
            return base.Trl;
         }
         set
         {
            ITrl oldTrl = this.Trl;
            base.Trl = value;
            if (!Object.Equals(oldTrl, value))
            {
               IDisposable oldTrlAsIDisposable = oldTrl as IDisposable;
               if (null != oldTrlAsIDisposable)
               {
                  CachedTrl oldTrlAsCached = oldTrlAsIDisposable as CachedTrl;
                  if (null == oldTrlAsCached || false == oldTrlAsCached.Disposed)
                     oldTrlAsIDisposable.Dispose();
               }
            }
         }
      }
      #endregion
      #region ChoosenRoles
      /// <summary>
      /// Lazy iterator: the grid is read when the sequence is enumerated, so it reflects the checks
      /// at that moment. It expects a FastTable data source whose Checked column holds a bool in
      /// every row.
      /// </summary>
      public IEnumerable<String> ChoosenRoles
      {
         get
         {
            FastTable fastTable = (FastTable)Grid.DataSource;
            IEnumerable<FastRow> enumFastRow = from FastRow fastRow in fastTable.Rows
                              where  (bool)fastRow[ConstStrings.SqlTrlColumnName_Checked]
                              select fastRow;
            foreach (FastRow fastRow in enumFastRow)
               yield return (String)fastRow[ConstStrings.SqlTrlColumnName_Name];
         }
      }
      #endregion
      #endregion
      #region Methods
      #region ChooseRoles
      /// <summary>
      /// Inner join on role name: roles absent from the grid are ignored, and matching rows are
      /// only set to true, so earlier checks stay as they are. loginPropertiesBase itself is
      /// dereferenced and must not be null.
      /// </summary>
      public void ChooseRoles(LoginPropertiesBase loginPropertiesBase)
      {
         if (null != Grid && null != Grid.DataSource && null != loginPropertiesBase.ServerRoles)
         {
            FastTable fastTable = (FastTable)Grid.DataSource;
            var choosenRoles = from fastRow in fastTable.Rows.Cast<FastRow>()
                              join sRoleName in loginPropertiesBase.ServerRoles on (String)fastRow[ConstStrings.SqlTrlColumnName_Name] equals sRoleName  
                              select fastRow;
            foreach (FastRow fastRow in choosenRoles)
               fastRow[ConstStrings.SqlTrlColumnName_Checked] = true;
         }
      }
      #endregion
      #region PreinitializeTrl
      /// <summary>
      /// Every row gets false before binding, so each row holds a bool when ChoosenRoles casts the
      /// Checked value.
      /// </summary>
      private void PreinitializeTrl(ITrl trl)
      {
         ServerRoleListShowTrl serverRoleTrl = (ServerRoleListShowTrl)trl;
         FastTable fastTable = serverRoleTrl.FastTable;
         foreach (FastRow fastRow in fastTable)
            fastRow[ConstStrings.SqlTrlColumnName_Checked] = false;
      }
      #endregion
      #region OnGrid_DataSourceChanged
      /// <summary>
      /// Removing the handler before adding it keeps exactly one subscription when the data source
      /// changes repeatedly.
      /// </summary>
      private void OnGrid_DataSourceChanged(object sender, EventArgs e)
      {
         if (0 < Grid.GridView.Columns.Count)
         {
            Grid.Editable = true;
            Grid.GridView.OptionsBehavior.ReadOnly = false;
            Grid.GridView.OptionsBehavior.Editable = true;
            Grid.GridView.Columns[ConstStrings.SqlTrlColumnName_Checked].ColumnEdit.EditValueChanged -= new EventHandler(OnColumnEditValueChanged);
            Grid.GridView.Columns[ConstStrings.SqlTrlColumnName_Checked].ColumnEdit.EditValueChanged += new EventHandler(OnColumnEditValueChanged);
         }
      }
      #endregion
      #region OnColumnEditValueChanged
      private void OnColumnEditValueChanged(object sender, EventArgs e)
      {
         Raise_RolesChanged(this, e);
      }
      #endregion
      #region OnCellValueChanging
      /// <summary>
      /// Closing the editor through BeginInvoke runs after the current edit event finishes, so a
      /// checkbox toggle is committed immediately instead of when focus leaves the cell.
      /// </summary>
      private void OnCellValueChanging(object sender, CellValueChangedEventArgs e)
      {
         if (typeof(Boolean) == e.Column.ColumnType)
         {
            ColumnView view = (ColumnView)sender;
            view.GridControl.BeginInvoke(new System.Action(() => { view.CloseEditor(); }));
         }
      }
      #endregion
      #region Raise_RolesChanged
      /// <summary>
      /// Handlers are stored in the component's Events list under s_oRolesChangedKey, so a missing
      /// entry means no subscribers.
      /// </summary>
      private void Raise_RolesChanged(object oSender, EventArgs eventArgs)
      {
         EventHandler rolesChangedEventHandler = (EventHandler)Events[s_oRolesChangedKey];
         if (null != rolesChangedEventHandler)
            rolesChangedEventHandler(oSender, eventArgs);
      }
      #endregion
      #region CheckControl
      /// <summary>
      /// Reuses oldControl when it is already this type, otherwise creates one. The checks are
      /// reset on the table before the Trl is assigned, and the setter disposes any different
      /// previous Trl.
      /// </summary>
      public static ChooseServerRolesControl CheckControl
      (
         ITrl trl,
         Control oldControl,
         CreateTrlCallback createTrlCallback
      )
      {
         ChooseServerRolesControl newControl = oldControl as ChooseServerRolesControl;
         if (null == newControl)
            newControl = new ChooseServerRolesControl(trl, createTrlCallback);
         newControl.PreinitializeTrl(trl);
         newControl.Trl = trl;
         return newControl;
      }
      #endregion
      #endregion
      #region Events
      /// <summary>
      /// Only the object's identity matters: it is the lookup key for RolesChanged handlers.
      /// </summary>
      private static readonly Object s_oRolesChangedKey = new Object();
      public event EventHandler RolesChanged
      {
         add { Events.AddHandler(s_oRolesChangedKey, value); }
         remove { Events.RemoveHandler(s_oRolesChangedKey, value); }
      }
      #endregion
      #region Dispose
      /// <summary>
      /// Applies the same dispose rule as the Trl setter to the current Trl, then disposes the
      /// designer components.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            ITrl trl = this.Trl;
            IDisposable trlAsIDisposable = trl as IDisposable;
            if (null != trlAsIDisposable)
            {
               CachedTrl oldTrlAsCached = trlAsIDisposable as CachedTrl;
               if (null == oldTrlAsCached || false == oldTrlAsCached.Disposed)
                  trlAsIDisposable.Dispose();
            }
            if (components != null)
               components.Dispose();
         }
         base.Dispose(disposing);
      }
      #endregion
      #region Component Designer generated code
      private System.ComponentModel.IContainer components = null;
      private GlobalImageListManager globalImageListManager1;

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseServerRolesControl));
         this.globalImageListManager1 = new GlobalImageListManager(this.components);
         this.SuspendLayout();
         // 
         // grid
         // 
         this.helpTopicProvider.SetHelpFile(this.grid, "");
         this.helpTopicProvider.SetHelpTopic(this.grid, "");
         // 
         // globalImageListManager
         // 
         this.globalImageListManager.SetGlobalImages(this.toolTip, null);
         this.globalImageListManager1.SetGlobalImages(this.toolTip, null);
         // 
         // ChooseServerRolesControl
         // 
         this.helpTopicProvider.SetHelpFile(this, "");
         this.helpTopicProvider.SetHelpTopic(this, "");
         this.Name = "ChooseServerRolesControl";
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion
   }
}
