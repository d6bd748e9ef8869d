using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using DevExpress.XtraEditors;

namespace Quest.Toad.SqlServer.Doe.Tables
{
  partial class TableGeneralControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if( disposing && ( components != null ) )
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableGeneralControl));
            ActiproSoftware.SyntaxEditor.Document document1 = new ActiproSoftware.SyntaxEditor.Document();
            this.lpg = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelTableDescrioption = new DevExpress.XtraEditors.LabelControl();
            this.actiPro_tableDescription = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lpg
            // 
            this.lpg.BackColor = System.Drawing.Color.Gainsboro;
            resources.ApplyResources(this.lpg, "lpg");
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lpg);
            resources.ApplyResources(this.panel1, "panel1");
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.labelTableDescrioption);
            this.panel2.Controls.Add(this.actiPro_tableDescription);
            resources.ApplyResources(this.panel2, "panel2");
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            this.panel2.Name = "panel2";
            // 
            // labelTableDescrioption
            // 
            this.helpTopicProvider.SetHelpFile(this.labelTableDescrioption, "");
            this.helpTopicProvider.SetHelpTopic(this.labelTableDescrioption, "");
            resources.ApplyResources(this.labelTableDescrioption, "labelTableDescrioption");
            this.labelTableDescrioption.Name = "labelTableDescrioption";
            // 
            // actiPro_tableDescription
            // 
            resources.ApplyResources(this.actiPro_tableDescription, "actiPro_tableDescription");
            this.actiPro_tableDescription.Document = document1;
            this.helpTopicProvider.SetHelpFile(this.actiPro_tableDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.actiPro_tableDescription, "");
            this.actiPro_tableDescription.Name = "actiPro_tableDescription";
            this.actiPro_tableDescription.DocumentTextChanged += new ActiproSoftware.SyntaxEditor.DocumentModificationEventHandler(this.ActiPro_tableDescription_DocumentTextChanged);
            // 
            // TableGeneralControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "TableGeneralControl";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

    }

    #endregion

    private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpg;
    private TableProperties _tableProperties;
    private TableGeneralProperties _tableGeneralProperties;
    private Panel panel1;
    private Panel panel2;
    private SyntaxEditor actiPro_tableDescription;
    private LabelControl labelTableDescrioption;
  }
}
