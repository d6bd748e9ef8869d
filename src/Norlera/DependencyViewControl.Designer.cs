namespace Quest.Toad.SqlServer.Norlera
{
    partial class DependencyViewControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer;
        private DevExpress.XtraEditors.LabelControl labelUses;
        private System.Windows.Forms.TreeView treeUses;
        private DevExpress.XtraEditors.LabelControl labelUsedBy;
        private System.Windows.Forms.TreeView treeUsedBy;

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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.labelUses = new DevExpress.XtraEditors.LabelControl();
            this.treeUses = new System.Windows.Forms.TreeView();
            this.labelUsedBy = new DevExpress.XtraEditors.LabelControl();
            this.treeUsedBy = new System.Windows.Forms.TreeView();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.splitContainer, "");
            this.helpTopicProvider.SetHelpTopic(this.splitContainer, "");
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.treeUses);
            this.splitContainer.Panel1.Controls.Add(this.labelUses);
            this.splitContainer.Panel2.Controls.Add(this.treeUsedBy);
            this.splitContainer.Panel2.Controls.Add(this.labelUsedBy);
            this.splitContainer.Size = new System.Drawing.Size(600, 400);
            this.splitContainer.SplitterDistance = 300;
            this.splitContainer.TabIndex = 0;
            // 
            // labelUses
            // 
            this.labelUses.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.labelUses, "");
            this.helpTopicProvider.SetHelpTopic(this.labelUses, "");
            this.labelUses.Location = new System.Drawing.Point(0, 0);
            this.labelUses.Name = "labelUses";
            this.labelUses.Size = new System.Drawing.Size(104, 13);
            this.labelUses.TabIndex = 0;
            this.labelUses.Text = "Objects this one uses";
            // 
            // treeUses
            // 
            this.treeUses.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.treeUses, "");
            this.helpTopicProvider.SetHelpTopic(this.treeUses, "");
            this.treeUses.Location = new System.Drawing.Point(0, 13);
            this.treeUses.Name = "treeUses";
            this.treeUses.Size = new System.Drawing.Size(300, 387);
            this.treeUses.TabIndex = 1;
            // 
            // labelUsedBy
            // 
            this.labelUsedBy.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.labelUsedBy, "");
            this.helpTopicProvider.SetHelpTopic(this.labelUsedBy, "");
            this.labelUsedBy.Location = new System.Drawing.Point(0, 0);
            this.labelUsedBy.Name = "labelUsedBy";
            this.labelUsedBy.Size = new System.Drawing.Size(116, 13);
            this.labelUsedBy.TabIndex = 0;
            this.labelUsedBy.Text = "Objects that use this one";
            // 
            // treeUsedBy
            // 
            this.treeUsedBy.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.treeUsedBy, "");
            this.helpTopicProvider.SetHelpTopic(this.treeUsedBy, "");
            this.treeUsedBy.Location = new System.Drawing.Point(0, 13);
            this.treeUsedBy.Name = "treeUsedBy";
            this.treeUsedBy.Size = new System.Drawing.Size(296, 387);
            this.treeUsedBy.TabIndex = 1;
            // 
            // DependencyViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "DependencyViewControl";
            this.Size = new System.Drawing.Size(600, 400);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
