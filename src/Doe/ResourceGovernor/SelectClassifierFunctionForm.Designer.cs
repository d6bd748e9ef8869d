namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    partial class SelectClassifierFunctionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Toad.Doe.Base.DoePageControl m_doePageGeneral;
        private Doe.Base.BasePropertyGrid m_PropertyGrid;
        private Toad.Editor.EditorControl m_editorControl;
        private System.Windows.Forms.Panel m_panel;
        private System.Windows.Forms.Label m_label;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectClassifierFunctionForm));
            this.m_doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.m_panel = new System.Windows.Forms.Panel();
            this.m_editorControl = new Quest.Toad.Editor.EditorControl();
            this.m_label = new System.Windows.Forms.Label();
            this.m_PropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.m_doePageGeneral.SuspendLayout();
            this.m_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // m_doePageGeneral
            // 
            this.m_doePageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.m_doePageGeneral.Controls.Add(this.m_panel);
            this.m_doePageGeneral.Controls.Add(this.m_PropertyGrid);
            this.m_doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.m_doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.m_doePageGeneral, "");
            this.m_doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.m_doePageGeneral, "m_doePageGeneral");
            this.m_doePageGeneral.Name = "m_doePageGeneral";
            this.m_doePageGeneral.ShowLabel = false;
            this.m_doePageGeneral.ShowPage = true;
            // 
            // m_panel
            // 
            this.m_panel.Controls.Add(this.m_editorControl);
            this.m_panel.Controls.Add(this.m_label);
            resources.ApplyResources(this.m_panel, "m_panel");
            this.helpTopicProvider.SetHelpFile(this.m_panel, "");
            this.helpTopicProvider.SetHelpTopic(this.m_panel, "");
            this.m_panel.Name = "m_panel";
            // 
            // m_editorControl
            // 
            this.m_editorControl.AllowDrop = true;
            this.m_editorControl.AutoList = true;
            resources.ApplyResources(this.m_editorControl, "m_editorControl");
            this.m_editorControl.EditorForm = null;
            this.m_editorControl.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.m_editorControl, "");
            this.helpTopicProvider.SetHelpTopic(this.m_editorControl, "");
            this.m_editorControl.HighPerformanceMode = false;
            this.m_editorControl.Name = "m_editorControl";
            this.m_editorControl.ReadOnly = false;
            // 
            // m_label
            // 
            resources.ApplyResources(this.m_label, "m_label");
            this.globalImageListManager.SetGlobalImages(this.m_label, null);
            this.helpTopicProvider.SetHelpFile(this.m_label, "");
            this.helpTopicProvider.SetHelpTopic(this.m_label, "");
            this.m_label.Name = "m_label";
            // 
            // m_PropertyGrid
            // 
            resources.ApplyResources(this.m_PropertyGrid, "m_PropertyGrid");
            this.helpTopicProvider.SetHelpFile(this.m_PropertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.m_PropertyGrid, "");
            this.m_PropertyGrid.Name = "m_PropertyGrid";
            this.m_PropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.m_PropertyGrid.ToolbarVisible = false;
            this.m_PropertyGrid.ToolbarVisibleWithoutFail = false;
            // 
            // SelectClassifierFunctionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "SelectClassifierFunctionForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.m_doePageGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.m_doePageGeneral, 0);
            this.m_doePageGeneral.ResumeLayout(false);
            this.m_panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
