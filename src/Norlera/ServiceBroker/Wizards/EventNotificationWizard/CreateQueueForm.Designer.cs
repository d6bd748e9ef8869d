using Quest.Toad.Controls;
using Quest.Toad.Gui;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
  partial class CreateQueueForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null) components.Dispose();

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
        this.createQueueControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.CreateQueueControl();
        this.buttonPanelControl = new Quest.Toad.Controls.ButtonPanelControl();
        this.SuspendLayout();
        // 
        // createQueueControl
        // 
        this.globalImageListManager.SetGlobalImages(this.toolTip, null);
        this.createQueueControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.helpTopicProvider.SetHelpFile(this.createQueueControl, "");
        this.helpTopicProvider.SetHelpTopic(this.createQueueControl, "");
        this.createQueueControl.Location = new System.Drawing.Point(0, 0);
        this.createQueueControl.Name = "createQueueControl";
        this.createQueueControl.Size = new System.Drawing.Size(548, 403);
        this.createQueueControl.TabIndex = 0;
        // 
        // buttonPanelControl
        // 
        this.buttonPanelControl.ButtonDistance = 8;
        this.buttonPanelControl.ButtonMargin = 4;
        this.buttonPanelControl.ButtonOkExtendedSizeOn = false;
        this.buttonPanelControl.ButtonType = Quest.Toad.Controls.ButtonPanelType.OKCancel;
        this.buttonPanelControl.DefaultResult = System.Windows.Forms.DialogResult.OK;
        this.buttonPanelControl.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.buttonPanelControl.DrawSeparator = true;
        this.buttonPanelControl.Expanded = false;
        this.helpTopicProvider.SetHelpFile(this.buttonPanelControl, "");
        this.helpTopicProvider.SetHelpTopic(this.buttonPanelControl, "");
        this.buttonPanelControl.Location = new System.Drawing.Point(0, 403);
        this.buttonPanelControl.Name = "buttonPanelControl";
        this.buttonPanelControl.Size = new System.Drawing.Size(548, 33);
        this.buttonPanelControl.TabIndex = 1;
        // 
        // CreateQueueForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(548, 436);
        this.Controls.Add(this.createQueueControl);
        this.Controls.Add(this.buttonPanelControl);
        this.helpTopicProvider.SetHelpFile(this, "");
        this.helpTopicProvider.SetHelpTopic(this, "");
        this.Name = "CreateQueueForm";
        this.Text = "Queue Properties";
        this.ResumeLayout(false);

    }

    #endregion

    private CreateQueueControl createQueueControl;
    private ButtonPanelControl buttonPanelControl;
  }
}
