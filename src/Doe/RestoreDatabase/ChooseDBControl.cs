/*
 * Shows a grid of databases whose check column behaves as a single-choice picker. The chosen name
 * lives in _sChosenDatabaseName and is kept in step with the rows from both sides. Setting
 * ChosenDatabaseName checks the matching row and focuses it. Checking a row in the grid clears any
 * other checked row and raises SourcesChanged when the name changes. CheckControl reuses an
 * existing instance and clears every check flag in the incoming Trl's table before assigning it.
 * The Trl setter disposes the Trl it replaces.
 */
namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using Quest.FastData;
    using Quest.Toad.Controls;
    using Quest.Toad.Norlera;
    using Quest.Toad.Grid;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.Databases;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public sealed class ChooseDBControl : BaseGridViewControl
    {
        private IContainer components;
        private GlobalImageListManager globalImageListManager1;
        private string _sChosenDatabaseName;
        /// <summary>
        /// Static key into the component's Events list; SourcesChanged handlers are stored and
        /// looked up under this one object.
        /// </summary>
        private static readonly object s_oSourcesChangedKey = new object();

        public event EventHandler SourcesChanged
        {
            add
            {
                this.Events.AddHandler(s_oSourcesChangedKey, value);
            }
            remove
            {
                this.Events.RemoveHandler(s_oSourcesChangedKey, value);
            }
        }

        public ChooseDBControl(ITrl trl, CreateTrlCallback createTrlCallback) : base(createTrlCallback)
        {
            this.InitializeComponent();
            this.InitializeComponentOwn();
        }

        /// <summary>
        /// Reuses oldControl only when it already is a ChooseDBControl; otherwise a new one is
        /// built. The new Trl must be a DatabaseShowListTrl, since PreinitializeTrl casts it. Its
        /// checks are cleared before assignment, so no earlier selection carries into the grid.
        /// </summary>
        public static ChooseDBControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createTrlCallback)
        {
            ChooseDBControl oDestination = oldControl as ChooseDBControl;
            if (oDestination == null)
            {
                oDestination = new ChooseDBControl(trl, createTrlCallback);
            }
            oDestination.PreinitializeTrl(trl);
            oDestination.Trl = trl;
            return oDestination;
        }

        public string ChosenDatabaseName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._sChosenDatabaseName;
            }
            set
            {
                // Change is measured against the stored name before it is overwritten, so focus
                // moves only when the selection really changes.
                bool valueChanged = !(0 == DoeUtils.CompareDatabaseNames(this._sChosenDatabaseName, value));
                if (base.Grid != null && base.Grid.DataSource != null)
                {
                    int nToFocusRowHandle = int.MinValue;
                    FastTable ft = (FastTable)base.Grid.DataSource;
                    // Every row is rewritten, so only rows whose Name matches value under the
                    // default collation rule end up checked. If several rows match, the last one
                    // becomes the focus target.
                    for (int i = 0; i < ft.Rows.Count; i++)
                    {
                        FastRow fr = ft.Rows[i];
                        fr[ConstStrings.SqlTrlColumnName_Checked] = 0 == DoeUtils.CompareDatabaseNames((string)fr["Name"], value, EnumCollationComparisonStyle.Default);
                        if ((bool)fr[ConstStrings.SqlTrlColumnName_Checked])
                        {
                            nToFocusRowHandle = base.Grid.GridView.GetRowHandle(i);
                            base.Grid.GridView.RefreshRow(nToFocusRowHandle);
                        }
                    }

                    // nToFocusRowHandle stays int.MinValue when no row matched, so
                    // IsValidRowHandle fails and focus is left alone.
                    if (valueChanged && base.Grid.GridView.IsValidRowHandle(nToFocusRowHandle))
                    {
                        Global.BeginInvoke(
                                (Action)
                                delegate
                                {
                                    ToadGridControl.SetFocusedHandle(base.Grid.GridView, nToFocusRowHandle);
                                }
                            );
                    }
                }
                // Stored even when the grid has no data source yet, in which case no row is
                // touched.
                this._sChosenDatabaseName = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the current Trl unless it is a CachedTrl already marked Disposed. Also
            // detaches the ColumnsPopulated handler hooked in InitializeComponentOwn.
            if (disposing)
            {
                IDisposable disposableTrl = this.Trl as IDisposable;
                if (disposableTrl != null && !((disposableTrl is CachedTrl) && ((CachedTrl)disposableTrl).Disposed))
                {
                    disposableTrl.Dispose();
                }

                ToadGridControl grid = this.Grid;
                if (grid != null)
                {
                    grid.ColumnsPopulated -= this.OnGrid_ColumnsPopulated;
                }

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseDBControl));
            this.globalImageListManager1 = new GlobalImageListManager(this.components);
            base.SuspendLayout();
            base.helpTopicProvider.SetHelpFile(this.grid, "");
            base.helpTopicProvider.SetHelpTopic(this.grid, "");

            base.globalImageListManager.SetGlobalImages(base.toolTip, null);
            this.globalImageListManager1.SetGlobalImages(base.toolTip, null);

            base.helpTopicProvider.SetHelpFile(this, "");
            base.helpTopicProvider.SetHelpTopic(this, "");
            base.Name = "ChooseDBControl";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void InitializeComponentOwn()
        {
            // A single click toggles the check cell, and only one row can be selected.
            // DatabaseStatus values are shown through an image combo built from that enum. The
            // check column's handler is attached later, in OnGrid_DataSourceChanged, once columns
            // exist.
            this.Grid.ForceSingleClickEditing = true;
            this.Grid.GridView.OptionsSelection.MultiSelect = false;

            RepositoryItemImageComboBox reposDatabaseStatus = new RepositoryItemImageComboBox();
            reposDatabaseStatus.BeginInit();
            reposDatabaseStatus.SmallImages = Global.ImageList;
            ICollection reposDatabaseStatusItems = RepositoryGenerator.GenerateImageItemsForEnum(typeof(DatabaseStatus), true, false);
            reposDatabaseStatus.Items.AddRange(reposDatabaseStatusItems);
            this.Grid.RepositoryGenerator.RegisterCustomEditor(typeof(DatabaseStatus), reposDatabaseStatus, false);
            reposDatabaseStatus.EndInit();

            this.Grid.GridControl.DataSourceChanged += this.OnGrid_DataSourceChanged;
            this.Grid.ColumnsPopulated += this.OnGrid_ColumnsPopulated;
        }

        public override ITrl Trl
        {
            get
            {
                return base.Trl;
            }
            set
            {
                // The previous Trl is read before replacement. It is disposed only if it differs
                // by Object.Equals and is not a CachedTrl already disposed, so assigning the same
                // Trl again disposes nothing.
                ITrl previousTrl = this.Trl;
                base.Trl = value;
                if (!Object.Equals(previousTrl, value) && previousTrl is IDisposable)
                {
                    IDisposable disposableTrl = previousTrl as IDisposable;
                    if (disposableTrl != null && !((disposableTrl is CachedTrl) && ((CachedTrl)disposableTrl).Disposed))
                    {
                        disposableTrl.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the check flag on every row of the Trl's table, so a reused table starts with
        /// nothing chosen. Throws InvalidCastException if trl is not a DatabaseShowListTrl.
        /// </summary>
        private void PreinitializeTrl(ITrl trl)
        {
            FastTable ft = ((DatabaseShowListTrl)trl).FastTable;
            foreach (FastRow fr in ft)
            {
                fr[ConstStrings.SqlTrlColumnName_Checked] = false;
            }
        }

        /// <summary>
        /// Remove-then-add keeps exactly one subscription on the check editor even when the data
        /// source is replaced several times. The check column must be present whenever any column
        /// is, or the indexer lookup fails.
        /// </summary>
        private void OnGrid_DataSourceChanged(Object sender, EventArgs e)
        {
            if (base.Grid.GridView.Columns.Count > 0)
            {
                base.Grid.Editable = true;
                base.Grid.GridView.OptionsBehavior.ReadOnly = false;
                base.Grid.GridView.OptionsBehavior.Editable = true;
                base.Grid.GridView.Columns[ConstStrings.SqlTrlColumnName_Checked].ColumnEdit.EditValueChanged -= this.OnColumnEditValueChanged;
                base.Grid.GridView.Columns[ConstStrings.SqlTrlColumnName_Checked].ColumnEdit.EditValueChanged += this.OnColumnEditValueChanged;
            }
        }

        /// <summary>
        /// Pins the check and Name columns to the left and caps the Name column's width at 600.
        /// </summary>
        private void OnGrid_ColumnsPopulated(Object sender, EventArgs e)
        {
            if (base.Grid.GridView.Columns.Count > 0)
            {
                base.Grid.GridView.Columns[ConstStrings.SqlTrlColumnName_Checked].Fixed = FixedStyle.Left;
                base.Grid.GridView.Columns["Name"].Fixed = FixedStyle.Left;
                base.Grid.GridView.Columns["Name"].MaxWidth = 600;
            }
        }

        /// <summary>
        /// Runs for the focused row's check editor. Checking a row takes its name as the choice and
        /// unchecks every other checked row with a different name. For example, checking DB2 while
        /// DB1 is checked leaves only DB2 checked. Unchecking sets the choice to null. Names here
        /// are compared with plain string equality, unlike the collation-aware setter.
        /// </summary>
        private void OnColumnEditValueChanged(Object sender, EventArgs e)
        {
            string previousChosenDatabaseName = this._sChosenDatabaseName;
            FastRow fr = (FastRow)base.Grid.GridView.GetFocusedRow();
            if ((bool)((DevExpress.XtraEditors.BaseEdit)sender).EditValue)
            {
                this._sChosenDatabaseName = (string)fr["Name"];
                FastTable ft = (FastTable)base.Grid.DataSource;
                for (int i = 0; i < ft.Rows.Count; i++)
                {
                    FastRow update = ft.Rows[i];
                    if ((bool)update[ConstStrings.SqlTrlColumnName_Checked] && (string)update["Name"] != this.ChosenDatabaseName)
                    {
                        // EditValue is true on this branch, so this always writes false.
                        update[ConstStrings.SqlTrlColumnName_Checked] = !((bool)((DevExpress.XtraEditors.BaseEdit)sender).EditValue);
                        base.Grid.GridView.RefreshRow(base.Grid.GridView.GetRowHandle(i));
                    }
                }
            }
            else
            {
                this._sChosenDatabaseName = null;
            }
            ((DevExpress.XtraEditors.BaseEdit)sender).Refresh();
            // SourcesChanged fires only when the chosen name actually differs, so rechecking the
            // same row raises nothing.
            if (previousChosenDatabaseName != this._sChosenDatabaseName)
            {
                this.Raise_SourcesChanged(this, e);
            }
        }

        private void Raise_SourcesChanged(Object oSender, EventArgs eventArgs)
        {
            // Reads the delegate stored under the static key; with no subscribers it is null and
            // nothing is raised.
            EventHandler handler = (EventHandler)this.Events[s_oSourcesChangedKey];
            if (handler != null)
            {
                handler(oSender, eventArgs);
            }
        }
    }
}
