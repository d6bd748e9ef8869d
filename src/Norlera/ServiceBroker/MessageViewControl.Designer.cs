using Quest.Toad.Editor;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
  partial class MessageViewControl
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
      this.editorControl = new Quest.Toad.Editor.EditorControl();
      this.SuspendLayout();
      // 
      // editorControl
      // 
      this.editorControl.AllowDrop = true;
      this.editorControl.AutoList = true;
      this.editorControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.editorControl.EditorForm = null;
      this.editorControl.Encoding = null;
      this.editorControl.HighlightDateRangeLabels = false;
      this.editorControl.HighPerformanceMode = false;
      this.editorControl.Location = new System.Drawing.Point(0, 0);
      this.editorControl.Name = "editorControl";
      this.editorControl.ReadOnly = true;
      this.editorControl.Size = new System.Drawing.Size(661, 432);
      this.editorControl.TabIndex = 0;
      // 
      // MessageViewControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.editorControl);
      this.Name = "MessageViewControl";
      this.Size = new System.Drawing.Size(661, 432);
      this.ResumeLayout(false);

    }

    #endregion

    private EditorControl editorControl;

  }
}
