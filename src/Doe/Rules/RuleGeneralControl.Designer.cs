namespace Quest.Toad.SqlServer.Doe.Rules
{
    partial class RuleGeneralControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl nameControl;
        private Quest.Toad.Editor.EditorControl bodyEditor;
        private DevExpress.XtraEditors.LabelControl labelBody;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Panel panel1;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuleGeneralControl));
            this.nameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
            this.bodyEditor = new Quest.Toad.Editor.EditorControl();
            this.labelBody = new DevExpress.XtraEditors.LabelControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameControl
            // 
            this.nameControl.Appearance.Options.UseFont = true;
            this.nameControl.CanGiveFocus = false;
            this.nameControl.DatabaseName = "";
            resources.ApplyResources(this.nameControl, "nameControl");
            this.helpTopicProvider.SetHelpFile(this.nameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.nameControl, "");
            this.nameControl.Name = "nameControl";
            this.nameControl.ObjectName = "";
            this.nameControl.SchemaName = "";
            // 
            // bodyEditor
            // 
            this.bodyEditor.AllowDrop = true;
            resources.ApplyResources(this.bodyEditor, "bodyEditor");
            this.bodyEditor.AutoList = true;
            this.bodyEditor.EditorForm = null;
            this.bodyEditor.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.bodyEditor, "");
            this.helpTopicProvider.SetHelpTopic(this.bodyEditor, "");
            this.bodyEditor.HighPerformanceMode = false;
            this.bodyEditor.Name = "bodyEditor";
            this.bodyEditor.ReadOnly = false;
            // 
            // labelBody
            // 
            this.helpTopicProvider.SetHelpFile(this.labelBody, "");
            this.helpTopicProvider.SetHelpTopic(this.labelBody, "");
            resources.ApplyResources(this.labelBody, "labelBody");
            this.labelBody.Name = "labelBody";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.labelBody);
            this.panel1.Controls.Add(this.bodyEditor);
            resources.ApplyResources(this.panel1, "panel1");
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            // 
            // RuleGeneralControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.nameControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RuleGeneralControl";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
