namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    partial class EditConversationControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl headerControl;
        private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbInitiatorService;
        private DevExpress.XtraEditors.ButtonEdit beTargetService;
        private DevExpress.XtraEditors.TextEdit teBrokerInstance;
        private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbContract;
        private DevExpress.XtraEditors.TextEdit teConversationGroup;
        private System.Windows.Forms.DateTimePicker dtLifeTime;
        private DevExpress.XtraEditors.CheckEdit ceEncryption;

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
            this.cbInitiatorService = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
            this.beTargetService = new DevExpress.XtraEditors.ButtonEdit();
            this.teBrokerInstance = new DevExpress.XtraEditors.TextEdit();
            this.cbContract = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
            this.teConversationGroup = new DevExpress.XtraEditors.TextEdit();
            this.dtLifeTime = new System.Windows.Forms.DateTimePicker();
            this.ceEncryption = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cbInitiatorService.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.beTargetService.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teBrokerInstance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContract.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teConversationGroup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceEncryption.Properties)).BeginInit();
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
            // cbInitiatorService
            // 
            this.cbInitiatorService.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
            this.helpTopicProvider.SetHelpFile(this.cbInitiatorService, "");
            this.helpTopicProvider.SetHelpTopic(this.cbInitiatorService, "");
            this.cbInitiatorService.IsPreExistedSelect = false;
            this.cbInitiatorService.LocalFilterinfo = null;
            this.cbInitiatorService.Location = new System.Drawing.Point(12, 41);
            this.cbInitiatorService.Name = "cbInitiatorService";
            this.cbInitiatorService.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbInitiatorService.ShowClearButton = false;
            this.cbInitiatorService.ShowRestrict = true;
            this.cbInitiatorService.Size = new System.Drawing.Size(100, 20);
            this.cbInitiatorService.TabIndex = 1;
            // 
            // beTargetService
            // 
            this.helpTopicProvider.SetHelpFile(this.beTargetService, "");
            this.helpTopicProvider.SetHelpTopic(this.beTargetService, "");
            this.beTargetService.Location = new System.Drawing.Point(12, 67);
            this.beTargetService.Name = "beTargetService";
            this.beTargetService.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.beTargetService.Size = new System.Drawing.Size(100, 20);
            this.beTargetService.TabIndex = 2;
            this.beTargetService.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.TargetServiceButtonClick);
            // 
            // teBrokerInstance
            // 
            this.helpTopicProvider.SetHelpFile(this.teBrokerInstance, "");
            this.helpTopicProvider.SetHelpTopic(this.teBrokerInstance, "");
            this.teBrokerInstance.Location = new System.Drawing.Point(12, 93);
            this.teBrokerInstance.Name = "teBrokerInstance";
            this.teBrokerInstance.Size = new System.Drawing.Size(100, 20);
            this.teBrokerInstance.TabIndex = 3;
            // 
            // cbContract
            // 
            this.cbContract.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
            this.helpTopicProvider.SetHelpFile(this.cbContract, "");
            this.helpTopicProvider.SetHelpTopic(this.cbContract, "");
            this.cbContract.IsPreExistedSelect = false;
            this.cbContract.LocalFilterinfo = null;
            this.cbContract.Location = new System.Drawing.Point(12, 119);
            this.cbContract.Name = "cbContract";
            this.cbContract.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbContract.ShowClearButton = true;
            this.cbContract.ShowRestrict = true;
            this.cbContract.Size = new System.Drawing.Size(100, 20);
            this.cbContract.TabIndex = 4;
            // 
            // teConversationGroup
            // 
            this.helpTopicProvider.SetHelpFile(this.teConversationGroup, "");
            this.helpTopicProvider.SetHelpTopic(this.teConversationGroup, "");
            this.teConversationGroup.Location = new System.Drawing.Point(12, 145);
            this.teConversationGroup.Name = "teConversationGroup";
            this.teConversationGroup.Size = new System.Drawing.Size(100, 20);
            this.teConversationGroup.TabIndex = 5;
            // 
            // dtLifeTime
            // 
            this.dtLifeTime.CustomFormat = "G";
            this.dtLifeTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.helpTopicProvider.SetHelpFile(this.dtLifeTime, "");
            this.helpTopicProvider.SetHelpTopic(this.dtLifeTime, "");
            this.dtLifeTime.Location = new System.Drawing.Point(12, 171);
            this.dtLifeTime.Name = "dtLifeTime";
            this.dtLifeTime.ShowCheckBox = true;
            this.dtLifeTime.Size = new System.Drawing.Size(160, 20);
            this.dtLifeTime.TabIndex = 6;
            // 
            // ceEncryption
            // 
            this.helpTopicProvider.SetHelpFile(this.ceEncryption, "");
            this.helpTopicProvider.SetHelpTopic(this.ceEncryption, "");
            this.ceEncryption.Location = new System.Drawing.Point(12, 197);
            this.ceEncryption.Name = "ceEncryption";
            this.ceEncryption.Properties.Caption = "";
            this.ceEncryption.Size = new System.Drawing.Size(20, 19);
            this.ceEncryption.TabIndex = 7;
            // 
            // EditConversationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ceEncryption);
            this.Controls.Add(this.dtLifeTime);
            this.Controls.Add(this.teConversationGroup);
            this.Controls.Add(this.cbContract);
            this.Controls.Add(this.teBrokerInstance);
            this.Controls.Add(this.beTargetService);
            this.Controls.Add(this.cbInitiatorService);
            this.Controls.Add(this.headerControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "EditConversationControl";
            this.Size = new System.Drawing.Size(478, 363);
            ((System.ComponentModel.ISupportInitialize)(this.cbInitiatorService.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.beTargetService.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teBrokerInstance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContract.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teConversationGroup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceEncryption.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
