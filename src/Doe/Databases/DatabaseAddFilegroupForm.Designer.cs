using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    internal sealed class DatabaseAddFilegroupForm : BaseFormModal
    {
        #region Fields (2) 

        private System.ComponentModel.IContainer components;
        private BasePropertyGrid propertyGrid;
        private SimpleButton btnCancel;
        private SimpleButton btnOK;
        
        #endregion Fields

        #region Methods (3) 

        // Protected Methods (1) 

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseAddFilegroupForm));
            this.propertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.helpTopicProvider.SetHelpFile(this.propertyGrid, resources.GetString("propertyGrid.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.propertyGrid, resources.GetString("propertyGrid.HelpTopic"));
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpTopicProvider.SetHelpFile(this.btnCancel, resources.GetString("btnCancel.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, resources.GetString("btnCancel.HelpTopic"));
            this.btnCancel.Name = "btnCancel";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.helpTopicProvider.SetHelpFile(this.btnOK, resources.GetString("btnOK.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.btnOK, resources.GetString("btnOK.HelpTopic"));
            this.btnOK.Name = "btnOK";
            // 
            // DatabaseAddFilegroupForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.propertyGrid);
            this.helpTopicProvider.SetHelpFile(this, resources.GetString("$this.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this, resources.GetString("$this.HelpTopic"));
            this.Name = "DatabaseAddFilegroupForm";
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code
        #endregion Methods

        #region Constructors (1) 

        public DatabaseAddFilegroupForm(FilegroupProperties prop)
        {
            InitializeComponent(); 
            
            this.propertyGrid.SelectedObject = prop;
        } // DatabaseAddFilegroupForm

        #endregion Constructors

    } // class DatabaseAddFilegroupForm
} // namespace Quest.Toad.SqlServer.Doe.Databases
