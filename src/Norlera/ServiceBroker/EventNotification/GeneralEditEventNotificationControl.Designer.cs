using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Common.Controls;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification
{
    partial class GeneralEditEventNotificationControl
    {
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
        private void InitializeComponent()
        {
            this.teName = new DevExpress.XtraEditors.TextEdit();
            this.beTargetService = new DevExpress.XtraEditors.ButtonEdit();
            this.beTargetBroker = new DevExpress.XtraEditors.ButtonEdit();
            this.lblTargetServiceDescription = new DevExpress.XtraEditors.LabelControl();
            this.lblTargetBrokerDescription = new DevExpress.XtraEditors.LabelControl();
            this.panelScopeType = new DevExpress.XtraEditors.PanelControl();
            this.cbQueues = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
            this.ceQueue = new DevExpress.XtraEditors.CheckEdit();
            this.ceDatabase = new DevExpress.XtraEditors.CheckEdit();
            this.ceServer = new DevExpress.XtraEditors.CheckEdit();
            this.ceWithFanIn = new DevExpress.XtraEditors.CheckEdit();
            this.lblWithFanInDescription = new DevExpress.XtraEditors.LabelControl();
            this.headerControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            ((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.beTargetService.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.beTargetBroker.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelScopeType)).BeginInit();
            this.panelScopeType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbQueues.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceQueue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceServer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceWithFanIn.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // teName
            // 
            this.helpTopicProvider.SetHelpFile(this.teName, "");
            this.helpTopicProvider.SetHelpTopic(this.teName, "");
            this.teName.Location = new System.Drawing.Point(436, 6);
            this.teName.Name = "teName";
            this.teName.Size = new System.Drawing.Size(100, 20);
            this.teName.TabIndex = 1;
            // 
            // beTargetService
            // 
            this.helpTopicProvider.SetHelpFile(this.beTargetService, "");
            this.helpTopicProvider.SetHelpTopic(this.beTargetService, "");
            this.beTargetService.Location = new System.Drawing.Point(330, 6);
            this.beTargetService.Name = "beTargetService";
            this.beTargetService.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.beTargetService.Size = new System.Drawing.Size(100, 20);
            this.beTargetService.TabIndex = 2;
            this.beTargetService.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.TargetServiceButtonClick);
            this.beTargetService.EditValueChanged += new System.EventHandler(this.TargetServiceEditValueChanged);
            // 
            // beTargetBroker
            // 
            this.helpTopicProvider.SetHelpFile(this.beTargetBroker, "");
            this.helpTopicProvider.SetHelpTopic(this.beTargetBroker, "");
            this.beTargetBroker.Location = new System.Drawing.Point(211, 6);
            this.beTargetBroker.Name = "beTargetBroker";
            this.beTargetBroker.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.beTargetBroker.Size = new System.Drawing.Size(100, 20);
            this.beTargetBroker.TabIndex = 3;
            this.beTargetBroker.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.TargetBrokerButtonClick);
            this.beTargetBroker.EditValueChanged += new System.EventHandler(this.TargetBrokerEditValueChanged);
            // 
            // lblTargetServiceDescription
            // 
            this.helpTopicProvider.SetHelpFile(this.lblTargetServiceDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblTargetServiceDescription, "");
            this.lblTargetServiceDescription.Location = new System.Drawing.Point(168, 32);
            this.lblTargetServiceDescription.Name = "lblTargetServiceDescription";
            this.lblTargetServiceDescription.Size = new System.Drawing.Size(344, 26);
            this.lblTargetServiceDescription.TabIndex = 4;
            this.lblTargetServiceDescription.Text = "This service must honor the pre-existing contract\r\n http://schemas.microsoft.com/" +
    "SQL/Notifications/PostEventNotification.\r\n";
            // 
            // lblTargetBrokerDescription
            // 
            this.helpTopicProvider.SetHelpFile(this.lblTargetBrokerDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblTargetBrokerDescription, "");
            this.lblTargetBrokerDescription.Location = new System.Drawing.Point(168, 64);
            this.lblTargetBrokerDescription.Name = "lblTargetBrokerDescription";
            this.lblTargetBrokerDescription.Size = new System.Drawing.Size(307, 39);
            this.lblTargetBrokerDescription.TabIndex = 5;
            this.lblTargetBrokerDescription.Text = "Specify the GUID of the database that hosts the target service. \r\nIf blank, defau" +
    "lts to the GUID for the current database.\r\n\r\n";
            // 
            // panelScopeType
            // 
            this.panelScopeType.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelScopeType.Controls.Add(this.cbQueues);
            this.panelScopeType.Controls.Add(this.ceQueue);
            this.panelScopeType.Controls.Add(this.ceDatabase);
            this.panelScopeType.Controls.Add(this.ceServer);
            this.helpTopicProvider.SetHelpFile(this.panelScopeType, "");
            this.helpTopicProvider.SetHelpTopic(this.panelScopeType, "");
            this.panelScopeType.Location = new System.Drawing.Point(168, 109);
            this.panelScopeType.Name = "panelScopeType";
            this.panelScopeType.Size = new System.Drawing.Size(368, 79);
            this.panelScopeType.TabIndex = 6;
            // 
            // cbQueues
            // 
            this.cbQueues.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbQueues.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.cbQueues, "");
            this.helpTopicProvider.SetHelpTopic(this.cbQueues, "");
            this.cbQueues.IsPreExistedSelect = false;
            this.cbQueues.LocalFilterinfo = null;
            this.cbQueues.Location = new System.Drawing.Point(64, 50);
            this.cbQueues.Name = "cbQueues";
            this.cbQueues.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbQueues.ShowClearButton = false;
            this.cbQueues.ShowRestrict = true;
            this.cbQueues.Size = new System.Drawing.Size(304, 20);
            this.cbQueues.TabIndex = 3;
            this.cbQueues.EditValueChanged += new System.EventHandler(this.QueuesEditValueChanged);
            // 
            // ceQueue
            // 
            this.helpTopicProvider.SetHelpFile(this.ceQueue, "");
            this.helpTopicProvider.SetHelpTopic(this.ceQueue, "");
            this.ceQueue.Location = new System.Drawing.Point(0, 50);
            this.ceQueue.Name = "ceQueue";
            this.ceQueue.Properties.Caption = "Queue";
            this.ceQueue.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.ceQueue.Properties.RadioGroupIndex = 1;
            this.ceQueue.Size = new System.Drawing.Size(60, 19);
            this.ceQueue.TabIndex = 2;
            this.ceQueue.TabStop = false;
            this.ceQueue.CheckedChanged += new System.EventHandler(this.RadioGroupCheckedChanged);
            // 
            // ceDatabase
            // 
            this.helpTopicProvider.SetHelpFile(this.ceDatabase, "");
            this.helpTopicProvider.SetHelpTopic(this.ceDatabase, "");
            this.ceDatabase.Location = new System.Drawing.Point(0, 25);
            this.ceDatabase.Name = "ceDatabase";
            this.ceDatabase.Properties.Caption = "Database";
            this.ceDatabase.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.ceDatabase.Properties.RadioGroupIndex = 1;
            this.ceDatabase.Size = new System.Drawing.Size(75, 19);
            this.ceDatabase.TabIndex = 1;
            this.ceDatabase.TabStop = false;
            this.ceDatabase.CheckedChanged += new System.EventHandler(this.RadioGroupCheckedChanged);
            // 
            // ceServer
            // 
            this.helpTopicProvider.SetHelpFile(this.ceServer, "");
            this.helpTopicProvider.SetHelpTopic(this.ceServer, "");
            this.ceServer.Location = new System.Drawing.Point(0, 0);
            this.ceServer.Name = "ceServer";
            this.ceServer.Properties.Caption = "Server";
            this.ceServer.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.ceServer.Properties.RadioGroupIndex = 1;
            this.ceServer.Size = new System.Drawing.Size(75, 19);
            this.ceServer.TabIndex = 0;
            this.ceServer.TabStop = false;
            this.ceServer.CheckedChanged += new System.EventHandler(this.RadioGroupCheckedChanged);
            // 
            // ceWithFanIn
            // 
            this.helpTopicProvider.SetHelpFile(this.ceWithFanIn, "");
            this.helpTopicProvider.SetHelpTopic(this.ceWithFanIn, "");
            this.ceWithFanIn.Location = new System.Drawing.Point(168, 194);
            this.ceWithFanIn.Name = "ceWithFanIn";
            this.ceWithFanIn.Properties.Caption = "With fan_in";
            this.ceWithFanIn.Size = new System.Drawing.Size(93, 19);
            this.ceWithFanIn.TabIndex = 7;
            this.ceWithFanIn.CheckedChanged += new System.EventHandler(this.WithFanInCheckedChanged);
            // 
            // lblWithFanInDescription
            // 
            this.lblWithFanInDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.helpTopicProvider.SetHelpFile(this.lblWithFanInDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblWithFanInDescription, "");
            this.lblWithFanInDescription.Location = new System.Drawing.Point(170, 219);
            this.lblWithFanInDescription.Name = "lblWithFanInDescription";
            this.lblWithFanInDescription.Size = new System.Drawing.Size(353, 26);
            this.lblWithFanInDescription.TabIndex = 8;
            this.lblWithFanInDescription.Text = "Send only one message per event for event notifications\r\n created by the same ev" +
    "ent, for the same user, and by the same service.";
            // 
            // headerControl
            // 
            this.headerControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.headerControl, "");
            this.helpTopicProvider.SetHelpTopic(this.headerControl, "");
            this.headerControl.Location = new System.Drawing.Point(0, 0);
            this.headerControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.headerControl.Name = "headerControl";
            this.headerControl.Size = new System.Drawing.Size(529, 201);
            this.headerControl.TabIndex = 0;
            // 
            // GeneralEditEventNotificationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblWithFanInDescription);
            this.Controls.Add(this.ceWithFanIn);
            this.Controls.Add(this.panelScopeType);
            this.Controls.Add(this.lblTargetBrokerDescription);
            this.Controls.Add(this.lblTargetServiceDescription);
            this.Controls.Add(this.beTargetBroker);
            this.Controls.Add(this.beTargetService);
            this.Controls.Add(this.teName);
            this.Controls.Add(this.headerControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "GeneralEditEventNotificationControl";
            this.Size = new System.Drawing.Size(529, 401);
            ((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.beTargetService.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.beTargetBroker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelScopeType)).EndInit();
            this.panelScopeType.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbQueues.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceQueue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceServer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceWithFanIn.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private TextEdit teName;
        private ButtonEdit beTargetService;
        private HeaderControl headerControl;
        private ButtonEdit beTargetBroker;
        private DevExpress.XtraEditors.LabelControl lblTargetServiceDescription;
        private DevExpress.XtraEditors.LabelControl lblTargetBrokerDescription;
        private DevExpress.XtraEditors.PanelControl panelScopeType;
        private DevExpress.XtraEditors.CheckEdit ceQueue;
        private DevExpress.XtraEditors.CheckEdit ceDatabase;
        private DevExpress.XtraEditors.CheckEdit ceServer;
        private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbQueues;
        private DevExpress.XtraEditors.CheckEdit ceWithFanIn;
        private DevExpress.XtraEditors.LabelControl lblWithFanInDescription;
    }
}
