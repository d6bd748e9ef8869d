/*
 * A WinForms control for editing a trigger. It holds a label, a property grid and a script editor,
 * with the editor and grid in a panel split by a collapsible splitter. Its public properties pass
 * straight through to the grid and the editor, and the setters skip assignments that would not
 * change anything. The exception-place members hand callers the label, the grid or a plain event
 * name to use when reporting a missing body or DML event.
 */
namespace Quest.Toad.SqlServer.Doe.Triggers
{
    using ActiproSoftware.SyntaxEditor;
    using DevExpress.XtraEditors;
    using Quest.Toad.SqlServer.Doe.Base;
    using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
    using System;
    using System.ComponentModel;
    using System.Resources;
    using System.Windows.Forms;

    public sealed class TriggerPropertiesEditorControl : BaseControl
    {
        private IContainer components;
        private BasePropertyGrid basePropsGridTriggerProps;
        private Quest.Toad.Editor.EditorControl editorControlScript;
        private PanelControl pnlControls;
        private LabelControl lblTrigger;
        private BaseSplitterControl collapsibleSplitter;
        public string MissingDMLInsertEventExceptionPlace = "Insert";
        public string MissingDMLUpdateEventExceptionPlace = "Update";
        public string MissingDMLDeleteEventExceptionPlace = "Delete";

        public TriggerPropertiesEditorControl()
        {
            this.InitializeComponent();
            this.InitializeComponentOwn();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponentOwn()
        {
            // The script editor is kept as a single pane with no split view.
            this.editorControlScript.Editor.SplitType = SyntaxEditorSplitType.None;
            this.pnlControls.SizeChanged += new EventHandler(this.pnlControls_SizeChanged);
        }

        private void pnlControls_SizeChanged(object sender, EventArgs e)
        {
            // A panel taller than 500 pixels pins the grid at 301 pixels; a shorter panel leaves
            // the grid height unchanged.
            if (this.pnlControls.Height > 500)
            {
                this.basePropsGridTriggerProps.Height = 301;
            }
        }

        /// <summary>
        /// Most sizes and texts come from the control's resources. The splitter is the one that
        /// collapses the property grid, leaving the script editor in place.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Quest.Toad.SqlServer.Doe.Triggers.TriggerPropertiesEditorControl));
            this.basePropsGridTriggerProps = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.editorControlScript = new Quest.Toad.Editor.EditorControl();
            this.pnlControls = new PanelControl();
            this.collapsibleSplitter = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.lblTrigger = new LabelControl();
            this.pnlControls.BeginInit();
            this.pnlControls.SuspendLayout();
            base.SuspendLayout();
            this.basePropsGridTriggerProps.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.basePropsGridTriggerProps, "basePropsGridTriggerProps");
            this.helpTopicProvider.SetHelpFile(this.basePropsGridTriggerProps, "");
            this.helpTopicProvider.SetHelpTopic(this.basePropsGridTriggerProps, "");
            this.basePropsGridTriggerProps.Name = "basePropsGridTriggerProps";
            this.basePropsGridTriggerProps.PropertySort = PropertySort.Categorized;
            this.basePropsGridTriggerProps.ToolbarVisible = false;
            this.editorControlScript.AllowDrop = true;
            this.editorControlScript.AutoList = true;
            resources.ApplyResources(this.editorControlScript, "editorControlScript");
            this.editorControlScript.EditorForm = null;
            this.editorControlScript.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.editorControlScript, "");
            this.helpTopicProvider.SetHelpTopic(this.editorControlScript, "");
            this.editorControlScript.HighPerformanceMode = false;
            this.editorControlScript.Name = "editorControlScript";
            this.editorControlScript.ReadOnly = false;
            resources.ApplyResources(this.pnlControls, "pnlControls");
            this.pnlControls.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlControls.Appearance.Options.UseBackColor = true;
            this.pnlControls.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlControls.Controls.Add(this.editorControlScript);
            this.pnlControls.Controls.Add(this.collapsibleSplitter);
            this.pnlControls.Controls.Add(this.basePropsGridTriggerProps);
            this.helpTopicProvider.SetHelpFile(this.pnlControls, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlControls, "");
            this.pnlControls.Name = "pnlControls";
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BorderStyle3D = Border3DStyle.RaisedOuter;
            this.collapsibleSplitter.CollapseEnabled = true;
            this.collapsibleSplitter.Control1 = this.editorControlScript;
            this.collapsibleSplitter.Control2 = this.basePropsGridTriggerProps;
            this.collapsibleSplitter.ControlHost = this.pnlControls;
            this.collapsibleSplitter.ControlToHide = this.basePropsGridTriggerProps;
            resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            this.collapsibleSplitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Name = "collapsibleSplitter";
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            this.lblTrigger.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.lblTrigger.Appearance.Options.UseBackColor = true;
            this.helpTopicProvider.SetHelpFile(this.lblTrigger, "");
            this.helpTopicProvider.SetHelpTopic(this.lblTrigger, "");
            resources.ApplyResources(this.lblTrigger, "lblTrigger");
            this.lblTrigger.Name = "lblTrigger";
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            base.Controls.Add(this.lblTrigger);
            base.Controls.Add(this.pnlControls);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            base.Name = "TriggerPropertiesEditorControl";
            resources.ApplyResources(this, "$this");
            this.pnlControls.EndInit();
            this.pnlControls.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public string SelectedDatabase
        {
            get =>
                this.editorControlScript.SelectedDatabase;
            set
            {
                this.editorControlScript.SelectedDatabase = value;
            }
        }

        public object SelectedObject
        {
            get =>
                this.basePropsGridTriggerProps.SelectedObject;
            set
            {
                // The same instance is not assigned to the grid a second time.
                if (!ReferenceEquals(this.basePropsGridTriggerProps.SelectedObject, value))
                {
                    this.basePropsGridTriggerProps.SelectedObject = value;
                }
            }
        }

        public string BodyScript
        {
            get =>
                this.editorControlScript.Editor.Text;
            set
            {
                // The editor text is assigned only when it differs from the current text.
                if (this.editorControlScript.Editor.Text != value)
                {
                    this.editorControlScript.Editor.Text = value;
                }
            }
        }

        public Control MissingBodyExceptionPlace =>
            this.lblTrigger;

        public Control MissingDMLEventExceptionPlace =>
            this.basePropsGridTriggerProps;

        public Quest.Toad.Db.IConnection Connection
        {
            get =>
                this.editorControlScript.Connection;
            set
            {
                this.editorControlScript.Connection = value;
            }
        }
    }
}
