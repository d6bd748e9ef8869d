namespace Quest.Toad.SqlServer.Norlera.StorageManagement {
    partial class DiskListControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        private void InitializeComponent() {
            this.labelWait = new DevExpress.XtraEditors.LabelControl();
            this.previewScrollablePanel = new DevExpress.XtraEditors.XtraScrollableControl();
            this.panelDiskInfo = new DevExpress.XtraEditors.PanelControl();
            this.panelScript = new DevExpress.XtraEditors.PanelControl();
            this.diskListScriptControl = new DiskListScriptControl();
            this.collapsibleSplitter = new NJFLib.Controls.CollapsibleSplitter();
            ((System.ComponentModel.ISupportInitialize)(this.panelDiskInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelScript)).BeginInit();
            this.panelScript.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelWait
            // 
            this.labelWait.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelWait.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelWait.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.helpTopicProvider.SetHelpFile(this.labelWait, null);
            this.helpTopicProvider.SetHelpTopic(this.labelWait, null);
            this.labelWait.Location = new System.Drawing.Point(324, 235);
            this.labelWait.Name = "labelWait";
            this.labelWait.Size = new System.Drawing.Size(164, 0);
            this.labelWait.TabIndex = 5;
            // 
            // previewScrollablePanel
            // 
            this.previewScrollablePanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.helpTopicProvider.SetHelpFile(this.previewScrollablePanel, null);
            this.helpTopicProvider.SetHelpTopic(this.previewScrollablePanel, null);
            this.previewScrollablePanel.Location = new System.Drawing.Point(0, 31);
            this.previewScrollablePanel.Name = "previewScrollablePanel";
            this.previewScrollablePanel.Size = new System.Drawing.Size(216, 284);
            this.previewScrollablePanel.TabIndex = 0;
            // 
            // panelDiskInfo
            // 
            this.panelDiskInfo.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelDiskInfo.Appearance.Options.UseBackColor = true;
            this.panelDiskInfo.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelDiskInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelDiskInfo, null);
            this.helpTopicProvider.SetHelpTopic(this.panelDiskInfo, null);
            this.panelDiskInfo.Location = new System.Drawing.Point(216, 31);
            this.panelDiskInfo.Name = "panelDiskInfo";
            this.panelDiskInfo.Size = new System.Drawing.Size(597, 284);
            this.panelDiskInfo.TabIndex = 6;
            // 
            // panelScript
            // 
            this.panelScript.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelScript.Appearance.Options.UseBackColor = true;
            this.panelScript.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelScript.Controls.Add(this.diskListScriptControl);
            this.panelScript.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpTopicProvider.SetHelpFile(this.panelScript, null);
            this.helpTopicProvider.SetHelpTopic(this.panelScript, null);
            this.panelScript.Location = new System.Drawing.Point(0, 324);
            this.panelScript.Name = "panelScript";
            this.panelScript.Size = new System.Drawing.Size(813, 192);
            this.panelScript.TabIndex = 7;
            // 
            // diskListScriptControl
            // 
            this.diskListScriptControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.diskListScriptControl, null);
            this.helpTopicProvider.SetHelpTopic(this.diskListScriptControl, null);
            this.diskListScriptControl.Location = new System.Drawing.Point(0, 0);
            this.diskListScriptControl.Name = "diskListScriptControl";
            this.diskListScriptControl.Size = new System.Drawing.Size(813, 192);
            this.diskListScriptControl.TabIndex = 0;
            // 
            // collapsibleSplitter
            // 
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter.ControlToHide = this.panelScript;
            this.collapsibleSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.collapsibleSplitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, null);
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, null);
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Location = new System.Drawing.Point(0, 315);
            this.collapsibleSplitter.Name = "collapsibleSplitter";
            this.collapsibleSplitter.TabIndex = 8;
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // DiskListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDiskInfo);
            this.Controls.Add(this.previewScrollablePanel);
            this.Controls.Add(this.collapsibleSplitter);
            this.Controls.Add(this.panelScript);
            this.Controls.Add(this.labelWait);
            this.helpTopicProvider.SetHelpFile(this, "ts20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "2011");
            this.Name = "DiskListControl";
            this.Size = new System.Drawing.Size(813, 516);
            this.Controls.SetChildIndex(this.labelWait, 0);
            this.Controls.SetChildIndex(this.panelScript, 0);
            this.Controls.SetChildIndex(this.collapsibleSplitter, 0);
            this.Controls.SetChildIndex(this.previewScrollablePanel, 0);
            this.Controls.SetChildIndex(this.panelDiskInfo, 0);
            ((System.ComponentModel.ISupportInitialize)(this.panelDiskInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelScript)).EndInit();
            this.panelScript.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.LabelControl labelWait;
        private DevExpress.XtraEditors.XtraScrollableControl previewScrollablePanel;
        private DevExpress.XtraEditors.PanelControl panelDiskInfo;
        private DevExpress.XtraEditors.PanelControl panelScript;
        private NJFLib.Controls.CollapsibleSplitter collapsibleSplitter;
        private DiskListScriptControl diskListScriptControl;


    }
}
