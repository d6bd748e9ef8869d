namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    partial class SecurablesSelectObjectsEditForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (this._origGridObjectColumns != null)
                {
                    this._origGridObjectColumns.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurablesSelectObjectsEditForm));
            this.lblSelectTypesObjects = new DevExpress.XtraEditors.LabelControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.secureblesSelectObjectsTypes = new Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage.SecureblesSelectObjectsTypesControl();
            this.grListObjects = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.buttonDeselectAll = new DevExpress.XtraEditors.SimpleButton();
            this.buttonSelectAll = new DevExpress.XtraEditors.SimpleButton();
            this.panel0 = new System.Windows.Forms.Panel();
            this.baseSplitterControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            ((System.ComponentModel.ISupportInitialize)(this.grListObjects)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel0.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblSelectTypesObjects
            // 
            resources.ApplyResources(this.lblSelectTypesObjects, "lblSelectTypesObjects");
            this.globalImageListManager.SetGlobalImages(this.lblSelectTypesObjects, null);
            this.helpTopicProvider.SetHelpFile(this.lblSelectTypesObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.lblSelectTypesObjects, "");
            this.lblSelectTypesObjects.Name = "lblSelectTypesObjects";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.globalImageListManager.SetGlobalImages(this.btnOK, null);
            this.helpTopicProvider.SetHelpFile(this.btnOK, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
            this.btnOK.Name = "btnOK";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            // 
            // secureblesSelectObjectsTypes
            // 
            resources.ApplyResources(this.secureblesSelectObjectsTypes, "secureblesSelectObjectsTypes");
            this.secureblesSelectObjectsTypes.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.secureblesSelectObjectsTypes.Appearance.Options.UseBackColor = true;
            this.helpTopicProvider.SetHelpFile(this.secureblesSelectObjectsTypes, "");
            this.helpTopicProvider.SetHelpTopic(this.secureblesSelectObjectsTypes, "");
            this.secureblesSelectObjectsTypes.Name = "secureblesSelectObjectsTypes";
            // 
            // grListObjects
            // 
            this.grListObjects.AllowGroup = Quest.Toad.Grid.SettingOverride.None;
            resources.ApplyResources(this.grListObjects, "grListObjects");
            this.grListObjects.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.grListObjects.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.grListObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.grListObjects, "");
            this.grListObjects.Name = "grListObjects";
            this.grListObjects.ShowContextMenu = false;
            this.grListObjects.ShowNavigatorPanelEditButtons = true;
            this.grListObjects.UseEmbeddedNavigator = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.lblSelectTypesObjects);
            this.panel1.Controls.Add(this.secureblesSelectObjectsTypes);
            resources.ApplyResources(this.panel1, "panel1");
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.btnOK);
            this.panel3.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panel3, "panel3");
            this.helpTopicProvider.SetHelpFile(this.panel3, "");
            this.helpTopicProvider.SetHelpTopic(this.panel3, "");
            this.panel3.Name = "panel3";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.buttonDeselectAll);
            this.panel2.Controls.Add(this.buttonSelectAll);
            this.panel2.Controls.Add(this.grListObjects);
            resources.ApplyResources(this.panel2, "panel2");
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            this.panel2.Name = "panel2";
            // 
            // buttonDeselectAll
            // 
            resources.ApplyResources(this.buttonDeselectAll, "buttonDeselectAll");
            this.globalImageListManager.SetGlobalImages(this.buttonDeselectAll, null);
            this.helpTopicProvider.SetHelpFile(this.buttonDeselectAll, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonDeselectAll, "");
            this.buttonDeselectAll.Name = "buttonDeselectAll";
            this.buttonDeselectAll.Click += new System.EventHandler(this.buttonDeselectAll_Click);
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.globalImageListManager.SetGlobalImages(this.buttonSelectAll, null);
            this.helpTopicProvider.SetHelpFile(this.buttonSelectAll, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonSelectAll, "");
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // panel0
            // 
            this.panel0.BackColor = System.Drawing.Color.Transparent;
            this.panel0.Controls.Add(this.panel1);
            this.panel0.Controls.Add(this.baseSplitterControl1);
            this.panel0.Controls.Add(this.panel2);
            resources.ApplyResources(this.panel0, "panel0");
            this.helpTopicProvider.SetHelpFile(this.panel0, "");
            this.helpTopicProvider.SetHelpTopic(this.panel0, "");
            this.panel0.Name = "panel0";
            // 
            // baseSplitterControl1
            // 
            this.baseSplitterControl1.AnimationDelay = 20;
            this.baseSplitterControl1.AnimationStep = 20;
            this.baseSplitterControl1.BorderStyle3D = System.Windows.Forms.Border3DStyle.RaisedOuter;
            this.baseSplitterControl1.CollapseEnabled = true;
            this.baseSplitterControl1.Control1 = this.panel1;
            this.baseSplitterControl1.Control2 = this.panel2;
            this.baseSplitterControl1.ControlHost = this.panel0;
            this.baseSplitterControl1.ControlToHide = this.panel2;
            resources.ApplyResources(this.baseSplitterControl1, "baseSplitterControl1");
            this.baseSplitterControl1.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterControl1, "");
            this.baseSplitterControl1.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterControl1.Name = "baseSplitterControl1";
            this.baseSplitterControl1.TabStop = false;
            this.baseSplitterControl1.UseAnimations = false;
            this.baseSplitterControl1.VisualStyle = NJFLib.Controls.VisualStyles.Blend;
            // 
            // SecurablesSelectObjectsEditForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.panel0);
            this.Controls.Add(this.panel3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SecurablesSelectObjectsEditForm";
            this.Opacity = 1;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.grListObjects)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel0.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblSelectTypesObjects;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private SecureblesSelectObjectsTypesControl secureblesSelectObjectsTypes;
        private Base.BaseGridControl grListObjects;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel0;
        private Base.BaseSplitterControl baseSplitterControl1;
        private DevExpress.XtraEditors.SimpleButton buttonDeselectAll;
        private DevExpress.XtraEditors.SimpleButton buttonSelectAll;
    }
}
