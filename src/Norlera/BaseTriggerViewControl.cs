/*
 * A grid sits above a splitter and a read-only script editor, and the editor shows the recreate
 * script for the row the grid focuses or selects. Focus and selection events both call
 * DisplayTriggerScript. It maps the grid row to a Trl in the ShowListTrl list and copies that
 * Trl's RecreateSource into the editor, or clears the editor when no single row applies.
 * DisplayTriggerScript also guards against re-entry: it queues the latest request and replays it
 * once the running call ends. CheckControl decides whether an existing control can be reused for a
 * new Trl or a new one must be built, and either way it shows row 0.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Norlera;
using Quest.Toad.Editor;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera
{
    public sealed class BaseTriggerViewControl : BaseGridViewControl
    {
        private Container components;
        private SplitterControl splitterControl1;
        private EditorControl editorControl1;

        /// <summary>
        /// Set while DisplayTriggerScript runs, so that a call made during that time is deferred
        /// instead of nesting.
        /// </summary>
        private bool _bIsInside_DisplayTriggerScript_Already = false;
        /// <summary>
        /// Row handle of the most recent deferred call, or null when none is pending; each later
        /// deferred call overwrites the earlier one.
        /// </summary>
        private int? _nnDisplayTriggerScript_RowIndex = null;
        private ITrl _itrlDisplayTriggerScript_ToCheck = null;

        public BaseTriggerViewControl(ITrl trl, CreateTrlCallback createTrl) : base(createTrl)
        {
            InitializeComponent();
            // Both grid events end in DisplayTriggerScript, so focus and selection changes update
            // the editor the same way.
            Grid.GridView.FocusedRowChanged += grid_FocusedRowChanged;
            Grid.GridView.SelectionChanged += grid_SelectionChanged;
            editorControl1.Editor.IndicatorMarginVisible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BaseTriggerViewControl));
            this.splitterControl1 = new SplitterControl();
            this.editorControl1 = new EditorControl();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.MinimumSize = new Size(500, 100);
            resources.ApplyResources(this.grid, "grid");
            // 
            // splitterControl1
            // 
            resources.ApplyResources(this.splitterControl1, "splitterControl1");
            this.helpTopicProvider.SetHelpFile(this.splitterControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.splitterControl1, "");
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.TabStop = false;
            // 
            // editorControl1
            // 
            this.editorControl1.AllowDrop = true;
            this.editorControl1.AutoList = true;
            resources.ApplyResources(this.editorControl1, "editorControl1");
            this.editorControl1.EditorForm = null;
            this.editorControl1.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.editorControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.editorControl1, "");
            this.editorControl1.HighlightDateRangeLabels = false;
            this.editorControl1.HighPerformanceMode = false;
            this.editorControl1.MinimumSize = new Size(500, 100);
            this.editorControl1.Name = "editorControl1";
            this.editorControl1.ReadOnly = true;
            // 
            // BaseTriggerViewControl
            // 
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.editorControl1);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BaseTriggerViewControl";
            resources.ApplyResources(this, "$this");
            this.MinimumSize = new Size(500, 222);
            this.Controls.SetChildIndex(this.grid, 0);
            this.Controls.SetChildIndex(this.editorControl1, 0);
            this.Controls.SetChildIndex(this.splitterControl1, 0);
            this.ResumeLayout(false);
        }

        private void DisplayTriggerScript(int rowIndex, ITrl trlToCheck)
        {
            // A nested call keeps only its arguments and returns. If three calls arrive during one
            // run, only the third is replayed.
            if (_bIsInside_DisplayTriggerScript_Already) { _nnDisplayTriggerScript_RowIndex = rowIndex; _itrlDisplayTriggerScript_ToCheck = trlToCheck; return; }
            _bIsInside_DisplayTriggerScript_Already = true;
            int? nn = null; ITrl itrlToCheckAgain = null;
            try
            {
                string strReplacementEditorText = string.Empty;
                
                // A negative row handle, or a view that is not a GridView, leaves the text empty
                // and so clears the editor.
                if ((rowIndex >= 0) && (Grid.GridView is GridView))
                {
                    GridView gridView = Grid.GridControl.DefaultView as GridView;
                    if (gridView.RowCount > 0)
                    {
                        // With two or more rows selected, no script is shown and the editor is
                        // cleared.
                        if ((gridView.SelectedRowsCount == 0) || (gridView.SelectedRowsCount == 1)) // none or single selection
                        {
                            ShowListTrl shwList = this.Trl as ShowListTrl;
                            if (shwList != null)
                            {
                                TrlCollection trls = shwList.GetTrls();
                                if (trls.Count > 0)
                                {
                                    // The grid row handle is mapped to its data source index, which
                                    // is the position in the Trl list.
                                    int dataIndex = gridView.GetDataSourceRowIndex(rowIndex);
                                    // A data source index outside the Trl list also leaves the
                                    // editor empty.
                                    if (dataIndex >= 0 && dataIndex < trls.Count)
                                    {
                                        ITrl trl = trls[dataIndex];
                                        ITrlSource trlSrc = (ITrlSource)trl;
                                        if (trlSrc != null)
                                        {
                                            strReplacementEditorText = trlSrc.RecreateSource;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                editorControl1.Editor.Text = strReplacementEditorText;
            }
            finally
            {
                // The flag is cleared before the pending request is taken, so the replay below
                // runs normally and is not itself deferred.
                _bIsInside_DisplayTriggerScript_Already = false;
                if (_nnDisplayTriggerScript_RowIndex != null)
                {
                    nn = _nnDisplayTriggerScript_RowIndex; _nnDisplayTriggerScript_RowIndex = null;
                    itrlToCheckAgain = _itrlDisplayTriggerScript_ToCheck; _itrlDisplayTriggerScript_ToCheck = null;
                }
            }
            // The replay runs outside the try, after the guard is reset, and picks up whichever
            // row was last requested during this run.
            if (nn != null) { DisplayTriggerScript(nn.Value, itrlToCheckAgain); }
        }

        private void grid_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            DisplayTriggerScript(e.FocusedRowHandle, null);
        }

        private void grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisplayTriggerScript(e.ControllerRow, null);
        }

        public static BaseTriggerViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createTrlCallback)
        {
            BaseTriggerViewControl ctlExisting = oldControl as BaseTriggerViewControl;
            // Reuse needs the same Trl type and the same callback. For SQL Trls, the Statement
            // text must match as well.
            if (ctlExisting != null)
            {
                BaseSqlTrl trlOld = ctlExisting.Trl as BaseSqlTrl;
                BaseSqlTrl trlNew = trl as BaseSqlTrl;
                if ((trlOld == null) && (trlNew == null))
                {
                    // As in the SQL branch below, reuse here requires the same callback. This
                    // path also reads trl.GetType(), so a null trl throws here.
                    if (ctlExisting.Trl != null && trl.GetType() == ctlExisting.Trl.GetType()
                        && ctlExisting.CreateTrlCallback == createTrlCallback)
                    {
                        ctlExisting.DisplayTriggerScript(0, ctlExisting.Trl);
                        return ctlExisting;
                    }
                }
                else if ((trlOld != null && trlNew != null)
                    && (trlOld.GetType() == trlNew.GetType()) && (trlOld.Statement == trlNew.Statement)
                    && (ctlExisting.CreateTrlCallback == createTrlCallback))
                {
                    ctlExisting.DisplayTriggerScript(0, trlNew);
                    return ctlExisting;
                }
            }

            // Any mismatch, or an old control of another type, gets a new control built for the
            // new Trl.
            ctlExisting = new BaseTriggerViewControl(trl, createTrlCallback);

            ctlExisting.DisplayTriggerScript(0, trl);

            return ctlExisting;
        }
    }
}
