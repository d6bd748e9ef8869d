namespace Quest.Toad.SqlServer.Doe.Defaults
{
    using System.Windows.Forms;
    using Quest.Toad.Util;

    public sealed class BoundColumnsEditControl : Quest.Toad.SqlServer.Doe.Common.Controls.ColumnsEditDoubleControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundColumnsEditControl"/> class.
        /// </summary>
        public BoundColumnsEditControl()
            : base()
        {
            InitializeComponent();
            this.GridLeftCaption = Global.GetString(typeof(BoundColumnsEditControl), "Unbound Columns:");
            this.GridRightCaption = Global.GetString(typeof(BoundColumnsEditControl), "Bound Columns:");
        }

        /// <summary>
        /// Gets or sets the caption of the left side grid.
        /// </summary>
        [System.ComponentModel.DefaultValue("Unbound Columns:")]
        public override string GridLeftCaption
        {
            get
            {
                return base.GridLeftCaption;
            }
            set
            {
                base.GridLeftCaption = value;
            }
        }

        /// <summary>
        /// Gets or sets the caption of the right side grid.
        /// </summary>
        [System.ComponentModel.DefaultValue("Bound Columns:")]
        public override string GridRightCaption
        {
            get
            {
                return base.GridRightCaption;
            }
            set
            {
                base.GridRightCaption = value;
            }
        }

        /// <summary>
        /// Specifies whether the Up/Down buttons panel is visible to user.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public override bool UpDownButtonsVisible
        {
            get
            {
                return base.UpDownButtonsVisible;
            }
            set
            {
                base.UpDownButtonsVisible = value;
            }
        }
        
        /// <summary>
        /// Specifies whether the Left and Right buttons are visible to user and enabled. Initially you cannot add items to the right side grid by right/left buttons.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public override bool AddingButtonsEnabled
        {
            get
            {
                return base.AddingButtonsEnabled;
            }
            set
            {
                base.AddingButtonsEnabled = value;
            }
        }

        /// <summary>
        /// Specifies whether the Delete button is visible to user and enabled. Initially you cannot remove items to the right side grid by delete button.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public override bool RemovingButtonsEnabled
        {
            get
            {
                return base.RemovingButtonsEnabled;
            }
            set
            {
                base.RemovingButtonsEnabled = value;
            }
        } 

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoundColumnsEditControl));
            ((System.ComponentModel.ISupportInitialize)(this.pnlLeft)).BeginInit();
            this.pnlLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRight)).BeginInit();
            this.pnlRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlUpDownBtns)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlLeft
            // 
            this.helpTopicProvider.SetHelpFile(this.pnlLeft, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlLeft, "");
            resources.ApplyResources(this.pnlLeft, "pnlLeft");
            // 
            // pnlRight
            // 
            this.helpTopicProvider.SetHelpFile(this.pnlRight, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlRight, "");
            resources.ApplyResources(this.pnlRight, "pnlRight");
            // 
            // simpleButtonRemoveAll
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonRemoveAll, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonRemoveAll, "");
            resources.ApplyResources(this.simpleButtonRemoveAll, "simpleButtonRemoveAll");
            // 
            // simpleButtonAddAll
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonAddAll, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonAddAll, "");
            resources.ApplyResources(this.simpleButtonAddAll, "simpleButtonAddAll");
            // 
            // simpleButtonMoveDown
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonMoveDown, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonMoveDown, "");
            resources.ApplyResources(this.simpleButtonMoveDown, "simpleButtonMoveDown");
            // 
            // simpleButtonMoveUp
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonMoveUp, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonMoveUp, "");
            resources.ApplyResources(this.simpleButtonMoveUp, "simpleButtonMoveUp");
            // 
            // gridLeft
            // 
            this.helpTopicProvider.SetHelpFile(this.gridLeft, "");
            this.helpTopicProvider.SetHelpTopic(this.gridLeft, "");
            resources.ApplyResources(this.gridLeft, "gridLeft");
            // 
            // gridRight
            // 
            this.helpTopicProvider.SetHelpFile(this.gridRight, "");
            this.helpTopicProvider.SetHelpTopic(this.gridRight, "");
            resources.ApplyResources(this.gridRight, "gridRight");
            // 
            // pnlUpDownBtns
            // 
            this.helpTopicProvider.SetHelpFile(this.pnlUpDownBtns, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlUpDownBtns, "");
            resources.ApplyResources(this.pnlUpDownBtns, "pnlUpDownBtns");
            // 
            // BoundColumnsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.GridLeftCaption = "Unbound Columns:";
            this.GridRightCaption = "Bound Columns:";
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BoundColumnsEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.pnlLeft)).EndInit();
            this.pnlLeft.ResumeLayout(false);
            this.pnlLeft.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRight)).EndInit();
            this.pnlRight.ResumeLayout(false);
            this.pnlRight.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlUpDownBtns)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
