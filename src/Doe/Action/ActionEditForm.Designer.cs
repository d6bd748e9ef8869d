using DevExpress.XtraVerticalGrid;

namespace Quest.Toad.SqlServer.Doe.Action
{
    partial class ActionEditForm : Quest.Toad.SqlServer.Doe.Base.SqlServerDoeForm
    {
        // Declarations. Don't change.

        private System.ComponentModel.IContainer components;        // Required by Windows Form Designer
        private Quest.Toad.Doe.Base.DoePageControl objectsPageControl;
        protected DevExpress.XtraEditors.LabelControl pageLabel;
        protected DevExpress.XtraEditors.ImageListBoxControl imageListBoxControl;
        protected Quest.Toad.GlobalizedProperties.LivePropertyGrid propertyGrid;
        protected NJFLib.Controls.CollapsibleSplitter collapsibleSplitter;

        // Dispose method

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionEditForm));
            this.objectsPageControl = new Quest.Toad.Doe.Base.DoePageControl();
            this.collapsibleSplitter = new NJFLib.Controls.CollapsibleSplitter();
            this.propertyGrid = new Quest.Toad.GlobalizedProperties.LivePropertyGrid();
            this.imageListBoxControl = new DevExpress.XtraEditors.ImageListBoxControl();
            this.pageLabel = new DevExpress.XtraEditors.LabelControl();
            this.objectsPageControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // objectsPageControl
            // 
            this.objectsPageControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.objectsPageControl.Controls.Add(this.collapsibleSplitter);
            this.objectsPageControl.Controls.Add(this.propertyGrid);
            this.objectsPageControl.Controls.Add(this.imageListBoxControl);
            this.objectsPageControl.Controls.Add(this.pageLabel);
            this.objectsPageControl.Description = null;
            this.helpTopicProvider.SetHelpFile(this.objectsPageControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objectsPageControl, "");
            this.objectsPageControl.ImageIndex = 44;
            resources.ApplyResources(this.objectsPageControl, "objectsPageControl");
            this.objectsPageControl.Name = "objectsPageControl";
            this.objectsPageControl.ShowLabel = false;
            this.objectsPageControl.ShowPage = true;
            // 
            // collapsibleSplitter
            // 
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter.ControlToHide = this.propertyGrid;
            resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            this.collapsibleSplitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Name = "collapsibleSplitter";
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.helpTopicProvider.SetHelpFile(this.propertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.propertyGrid, "");
            this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // imageListBoxControl
            // 
            this.imageListBoxControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.imageListBoxControl, "imageListBoxControl");
            this.globalImageListManager.SetGlobalImages(this.imageListBoxControl, null);
            this.helpTopicProvider.SetHelpFile(this.imageListBoxControl, "");
            this.helpTopicProvider.SetHelpTopic(this.imageListBoxControl, "");
            this.imageListBoxControl.ItemHeight = 15;
            this.imageListBoxControl.Name = "imageListBoxControl";
            this.imageListBoxControl.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.imageListBoxControl.SelectedIndexChanged += new System.EventHandler(this.SelectionChanged);
            // 
            // pageLabel
            // 
            this.pageLabel.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pageLabel.Appearance.BackColor")));
            this.pageLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("pageLabel.Appearance.Font")));
            this.pageLabel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("pageLabel.Appearance.ForeColor")));
            this.pageLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("pageLabel.Appearance.Image")));
            this.pageLabel.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.pageLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.pageLabel, "pageLabel");
            this.pageLabel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.pageLabel, "");
            this.helpTopicProvider.SetHelpTopic(this.pageLabel, "");
            this.pageLabel.Name = "pageLabel";
            this.pageLabel.TabStop = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.objectsPageControl);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "ActionEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.objectsPageControl});
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.objectsPageControl, 0);
            this.objectsPageControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
