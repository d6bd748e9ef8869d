namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues
{
    partial class GeneralEditQueueControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl headerControl;
        private DevExpress.XtraEditors.TextEdit teName;
        private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbSchema;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid propertyGrid;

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
            this.headerControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.teName = new DevExpress.XtraEditors.TextEdit();
            this.cbSchema = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
            this.propertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSchema.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // headerControl
            // 
            this.headerControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.headerControl, "");
            this.helpTopicProvider.SetHelpTopic(this.headerControl, "");
            this.headerControl.Location = new System.Drawing.Point(0, 0);
            this.headerControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.headerControl.Name = "headerControl";
            this.headerControl.Size = new System.Drawing.Size(478, 26);
            this.headerControl.TabIndex = 0;
            // 
            // teName
            // 
            this.helpTopicProvider.SetHelpFile(this.teName, "");
            this.helpTopicProvider.SetHelpTopic(this.teName, "");
            this.teName.Location = new System.Drawing.Point(12, 41);
            this.teName.Name = "teName";
            this.teName.Size = new System.Drawing.Size(100, 20);
            this.teName.TabIndex = 1;
            // 
            // cbSchema
            // 
            this.cbSchema.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
            this.helpTopicProvider.SetHelpFile(this.cbSchema, "");
            this.helpTopicProvider.SetHelpTopic(this.cbSchema, "");
            this.cbSchema.IsPreExistedSelect = false;
            this.cbSchema.LocalFilterinfo = null;
            this.cbSchema.Location = new System.Drawing.Point(12, 67);
            this.cbSchema.Name = "cbSchema";
            this.cbSchema.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbSchema.ShowClearButton = false;
            this.cbSchema.ShowRestrict = true;
            this.cbSchema.Size = new System.Drawing.Size(100, 20);
            this.cbSchema.TabIndex = 2;
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.propertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.propertyGrid, "");
            this.propertyGrid.Location = new System.Drawing.Point(0, 26);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(478, 337);
            this.propertyGrid.TabIndex = 3;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // GeneralEditQueueControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.cbSchema);
            this.Controls.Add(this.teName);
            this.Controls.Add(this.headerControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "GeneralEditQueueControl";
            this.Size = new System.Drawing.Size(478, 363);
            ((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSchema.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
