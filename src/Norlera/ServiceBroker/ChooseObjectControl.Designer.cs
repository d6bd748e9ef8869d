namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
    partial class ChooseObjectControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TreeView treeObjects;
        private DevExpress.XtraEditors.PanelControl panelObject;
        private DevExpress.XtraEditors.LabelControl lblObject;
        private DevExpress.XtraEditors.TextEdit teObject;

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
            this.treeObjects = new System.Windows.Forms.TreeView();
            this.panelObject = new DevExpress.XtraEditors.PanelControl();
            this.lblObject = new DevExpress.XtraEditors.LabelControl();
            this.teObject = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.panelObject)).BeginInit();
            this.panelObject.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teObject.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // treeObjects
            // 
            this.treeObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.treeObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.treeObjects, "");
            this.treeObjects.HideSelection = false;
            this.treeObjects.Location = new System.Drawing.Point(0, 0);
            this.treeObjects.Name = "treeObjects";
            this.treeObjects.Size = new System.Drawing.Size(430, 406);
            this.treeObjects.TabIndex = 0;
            this.treeObjects.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeObjectsBeforeExpand);
            this.treeObjects.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeObjectsAfterSelect);
            // 
            // panelObject
            // 
            this.panelObject.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelObject.Controls.Add(this.teObject);
            this.panelObject.Controls.Add(this.lblObject);
            this.panelObject.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpTopicProvider.SetHelpFile(this.panelObject, "");
            this.helpTopicProvider.SetHelpTopic(this.panelObject, "");
            this.panelObject.Location = new System.Drawing.Point(0, 406);
            this.panelObject.Name = "panelObject";
            this.panelObject.Size = new System.Drawing.Size(430, 36);
            this.panelObject.TabIndex = 1;
            // 
            // lblObject
            // 
            this.helpTopicProvider.SetHelpFile(this.lblObject, "");
            this.helpTopicProvider.SetHelpTopic(this.lblObject, "");
            this.lblObject.Location = new System.Drawing.Point(4, 11);
            this.lblObject.Name = "lblObject";
            this.lblObject.Size = new System.Drawing.Size(64, 13);
            this.lblObject.TabIndex = 0;
            this.lblObject.Text = "Object name:";
            // 
            // teObject
            // 
            this.teObject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.helpTopicProvider.SetHelpFile(this.teObject, "");
            this.helpTopicProvider.SetHelpTopic(this.teObject, "");
            this.teObject.Location = new System.Drawing.Point(90, 8);
            this.teObject.Name = "teObject";
            this.teObject.Size = new System.Drawing.Size(336, 20);
            this.teObject.TabIndex = 1;
            this.teObject.EditValueChanged += new System.EventHandler(this.ObjectEditValueChanged);
            // 
            // ChooseObjectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeObjects);
            this.Controls.Add(this.panelObject);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ChooseObjectControl";
            this.Size = new System.Drawing.Size(430, 442);
            ((System.ComponentModel.ISupportInitialize)(this.panelObject)).EndInit();
            this.panelObject.ResumeLayout(false);
            this.panelObject.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teObject.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
