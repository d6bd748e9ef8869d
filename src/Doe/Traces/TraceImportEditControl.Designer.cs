using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;
using Quest.Toad.Editor;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Doe.Traces
{
    partial class TraceImportEditControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TraceImportEditControl));
            this._panelProperties = new System.Windows.Forms.Panel();
            this.collapsibleSplitter = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.editorControlScript = new Quest.Toad.Editor.EditorControl();
            this._labelControlWhereClause = new DevExpress.XtraEditors.LabelControl();
            this._basePropertyGridProperties = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._panelProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelProperties
            // 
            resources.ApplyResources(this._panelProperties, "_panelProperties");
            this._panelProperties.Controls.Add(this.editorControlScript);
            this._panelProperties.Controls.Add(this._labelControlWhereClause);
            helpTopicProvider.SetHelpFile(this._panelProperties, "");
            helpTopicProvider.SetHelpTopic(this._panelProperties, "");
            this._panelProperties.Name = "_panelProperties";
            toolTip.SetSuperTip(this._panelProperties, null);
            // 
            // editorControlScript
            // 
            this.editorControlScript.AllowDrop = true;
            this.editorControlScript.AutoList = true;
            resources.ApplyResources(this.editorControlScript, "editorControlScript");
            this.editorControlScript.EditorForm = null;
            this.editorControlScript.Encoding = null;
            helpTopicProvider.SetHelpFile(this.editorControlScript, "");
            helpTopicProvider.SetHelpTopic(this.editorControlScript, "");
            this.editorControlScript.HighPerformanceMode = false;
            this.editorControlScript.Editor.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            this.editorControlScript.Name = "editorControlScript";
            this.editorControlScript.ReadOnly = false;
            // 
            // _labelControlWhereClause
            // 
            resources.ApplyResources(this._labelControlWhereClause, "_labelControlWhereClause");
            this._labelControlWhereClause.Appearance.Options.UseTextOptions = true;
            this._labelControlWhereClause.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this._labelControlWhereClause.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            helpTopicProvider.SetHelpFile(this._labelControlWhereClause, "");
            helpTopicProvider.SetHelpTopic(this._labelControlWhereClause, "");
            this._labelControlWhereClause.Name = "_labelControlWhereClause";
            // 
            // collapsibleSplitter
            // 
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter.CollapseEnabled = true;
            this.collapsibleSplitter.Control1 = this._basePropertyGridProperties;
            this.collapsibleSplitter.Control2 = this._panelProperties;
            this.collapsibleSplitter.ControlHost = this;
            this.collapsibleSplitter.ControlToHide = this._panelProperties;
            resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            this.collapsibleSplitter.ExpandParentForm = false;
            helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Name = "collapsibleSplitter";
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.Normal;
            // 
            // _basePropertyGridProperties
            // 
            resources.ApplyResources(this._basePropertyGridProperties, "_basePropertyGridProperties");
            helpTopicProvider.SetHelpFile(this._basePropertyGridProperties, "");
            helpTopicProvider.SetHelpTopic(this._basePropertyGridProperties, "");
            this._basePropertyGridProperties.Name = "_basePropertyGridProperties";
            this._basePropertyGridProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGridProperties.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            toolTip.SetSuperTip(this._basePropertyGridProperties, null);
            this._basePropertyGridProperties.ToolbarVisible = false;
            // 
            // TraceImportEditControl
            // 
            this.Controls.Add(this._basePropertyGridProperties);
            this.Controls.Add(this.collapsibleSplitter);
            this.Controls.Add(this._panelProperties);
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "TraceImportEditControl";
            resources.ApplyResources(this, "$this");
            toolTip.SetSuperTip(this, null);
            this._panelProperties.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Panel _panelProperties;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid _basePropertyGridProperties;
        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl collapsibleSplitter;
        private DevExpress.XtraEditors.LabelControl _labelControlWhereClause;
        private Quest.Toad.Editor.EditorControl editorControlScript;

        [Browsable(false)]
        public object SelectedObject
        {
            get { return _basePropertyGridProperties.SelectedObject; }
            set
            {
                if (_basePropertyGridProperties.SelectedObject != value)
                {
                    _basePropertyGridProperties.SelectedObject = value;
                }
            }
        }

        public string WhereClauseText
        {
            get
            {
                return editorControlScript.Editor.Text;
            }
            set
            {
                if (editorControlScript.Editor.Text != value)
                {
                    editorControlScript.Editor.Text = value;
                }
            }
        }

        [Browsable(false)]
        public Control PropertyGrid
        {
            get { return _basePropertyGridProperties; }
        }
    }
}
