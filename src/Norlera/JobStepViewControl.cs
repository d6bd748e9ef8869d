/*
 * Shows a job's steps in a grid, with a read-only script editor below it; focusing or selecting a
 * row puts that step's command in the editor. Each refresh rebuilds the step list from the
 * control's current Trl and Connection, going through JobTrl, JobProperties and JobStepProperties.
 * CheckControl reuses an existing control when its Trl matches the new one and its callback is the
 * same; otherwise it creates a new control and shows the first row.
 */
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Trl.Jobs;

namespace Quest.Toad.SqlServer.Norlera
{
  public class JobStepViewControl : BaseGridViewControl
  {
    public JobStepViewControl(ITrl trl, CreateTrlCallback createTrl)
      : base(createTrl)
    {
      InitializeComponent();

      // Both events refresh the editor, so moving the focus and changing the selection each show
      // the matching step.
      Grid.GridView.FocusedRowChanged += grid_FocusedRowChanged;
      Grid.GridView.SelectionChanged += grid_SelectionChanged;
      editorControl1.Editor.IndicatorMarginVisible = false;
    }

    private void DisplayJobStepScript(int rowIndex, ITrl trlToCheck)
    {
      // Stays empty when Trl is not a JobStepsTrl or the row is out of range, so the editor is
      // cleared instead of showing an older script.
      string sStmt = string.Empty;
      JobStepsTrl trl = Trl as JobStepsTrl;

      if (null != trl)
      {
        // The job and its steps are loaded again on every call, not cached between row changes.
        JobTrl jobTrl = JobTrl.GetJobTrl(Connection, trl.Parser.DatabaseObject, trl.Parser.Schema);
        JobProperties jp = new JobProperties(jobTrl, EnumActionType.CreateLike);
        JobStepProperties jsp = new JobStepProperties(jp.Steps, Connection);

        // The grid row handle is mapped to its data source index, the position in the step
        // list; a negative index is checked before indexing.
        int dataIndex = Grid.GridView.GetDataSourceRowIndex(rowIndex);
        if (dataIndex >= 0 && dataIndex < jsp.JobStepCollection.Count)
        {
          sStmt = jsp.JobStepCollection[dataIndex].JobStepCommand;
        }
      }

      editorControl1.Editor.Text = sStmt;
    }

    private void grid_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      DisplayJobStepScript(e.FocusedRowHandle, null);
    }

    private void grid_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
      DisplayJobStepScript(e.ControllerRow, null);
    }

    #region Visitor support

    /// <summary>
    /// Reuse needs the same Trl type and the same CreateTrlCallback; when both Trls are BaseSqlTrl,
    /// their Statement must also be equal.
    /// </summary>
    public static JobStepViewControl CheckControl(ITrl trl, System.Windows.Forms.Control oldControl, CreateTrlCallback createTrlCallback)
    {
      JobStepViewControl ctlTriggersView = oldControl as JobStepViewControl;

      if (null != ctlTriggersView)
      {
        BaseSqlTrl oldTrl = ctlTriggersView.Trl as BaseSqlTrl;
        BaseSqlTrl newTrl = trl as BaseSqlTrl;

        // When neither is a BaseSqlTrl, reuse needs the same type and the same callback.
        if (null == oldTrl && null == newTrl)
        {
          if (null != ctlTriggersView.Trl &&
            trl.GetType() == ctlTriggersView.Trl.GetType() &&
            ctlTriggersView.CreateTrlCallback == createTrlCallback)
          {
            ctlTriggersView.DisplayJobStepScript(0, trl);

            return ctlTriggersView;
          }
        }
        else if (null != oldTrl && null != newTrl && oldTrl.GetType() == newTrl.GetType() &&
                 oldTrl.Statement == newTrl.Statement &&
                 ctlTriggersView.CreateTrlCallback == createTrlCallback)
        {
          ctlTriggersView.DisplayJobStepScript(0, newTrl);

          return ctlTriggersView;
        }
      }

      // When nothing can be reused, a new control is built and shows row 0.
      ctlTriggersView = new JobStepViewControl(trl, createTrlCallback);
      ctlTriggersView.DisplayJobStepScript(0, trl);

      return ctlTriggersView;
    }

    #endregion  // Visitor support

    #region Windows Form Designer generated code
    private System.ComponentModel.Container components = null;
    private DevExpress.XtraEditors.SplitterControl splitterControl1;
    private Quest.Toad.Editor.EditorControl editorControl1;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Only the designer container is disposed here, and only on explicit disposal; the base
      // class then releases its own resources.
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            this.editorControl1 = new Quest.Toad.Editor.EditorControl();
            this.SuspendLayout();
            // 
            // grid
            // 
            ((Quest.Toad.Controls.BaseUserControl)(this)).helpTopicProvider.SetHelpTopic(this.Grid, "");
            this.Grid.Size = new System.Drawing.Size(608, 307);
            // 
            // splitterControl1
            // 
            this.splitterControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            ((Quest.Toad.Controls.BaseUserControl)(this)).helpTopicProvider.SetHelpFile(this.splitterControl1, "");
            ((Quest.Toad.Controls.BaseUserControl)(this)).helpTopicProvider.SetHelpTopic(this.splitterControl1, "");
            this.splitterControl1.Location = new System.Drawing.Point(0, 539);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(608, 5);
            this.splitterControl1.TabIndex = 1;
            this.splitterControl1.TabStop = false;
            // 
            // editorControl1
            // 
            this.editorControl1.AllowDrop = true;
            this.editorControl1.Connection = null;
            this.editorControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            ((Quest.Toad.Controls.BaseUserControl)(this)).helpTopicProvider.SetHelpTopic(this.editorControl1, "");
            this.editorControl1.Location = new System.Drawing.Point(0, 307);
            this.editorControl1.Name = "editorControl1";
            this.editorControl1.ReadOnly = true;
            this.editorControl1.Size = new System.Drawing.Size(608, 232);
            this.editorControl1.TabIndex = 2;
            // 
            // BaseTriggerViewControl
            // 
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.editorControl1);
            ((Quest.Toad.Controls.BaseUserControl)(this)).helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BaseTriggerViewControl";
            this.MinimumSize = new System.Drawing.Size(500, 222);
            this.Controls.SetChildIndex(this.editorControl1, 0);
            this.Controls.SetChildIndex(this.splitterControl1, 0);
            this.Controls.SetChildIndex(this.Grid, 0);
            this.ResumeLayout(false);

		}
		#endregion
    #endregion
  }
}
