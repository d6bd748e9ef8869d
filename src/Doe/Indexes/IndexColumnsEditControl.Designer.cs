namespace Quest.Toad.SqlServer.Doe.Indexes
{
    using Util;

    partial class IndexColumnsEditControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (this._origViewLeft != null)
                {
                    this._origViewLeft.Dispose();
                }
                if (this._origViewRight != null)
                {
                    this._origViewRight.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndexColumnsEditControl));
            this.pnlLeft.BeginInit();
            this.pnlLeft.SuspendLayout();
            this.pnlRight.BeginInit();
            this.pnlRight.SuspendLayout();
            this.gridLeft.BeginInit();
            this.gridRight.BeginInit();
            this.pnlUpDownBtns.BeginInit();
            this.SuspendLayout();
            // 
            // pnlLeft
            // 
            helpTopicProvider.SetHelpFile(this.pnlLeft, "");
            helpTopicProvider.SetHelpTopic(this.pnlLeft, "");
            // 
            // pnlRight
            // 
            helpTopicProvider.SetHelpFile(this.pnlRight, "");
            helpTopicProvider.SetHelpTopic(this.pnlRight, "");
            // 
            // simpleButtonRemoveAll
            // 
            helpTopicProvider.SetHelpFile(this.simpleButtonRemoveAll, "");
            helpTopicProvider.SetHelpTopic(this.simpleButtonRemoveAll, "");
            this.simpleButtonRemoveAll.Click += new System.EventHandler(this.OnButtonRemoveAllColumnsFromIndex);
            // 
            // simpleButtonAddAll
            // 
            helpTopicProvider.SetHelpFile(this.simpleButtonAddAll, "");
            helpTopicProvider.SetHelpTopic(this.simpleButtonAddAll, "");
            this.simpleButtonAddAll.Click += new System.EventHandler(this.OnButtonAddAllColumnsToIndex);
            // 
            // simpleButtonMoveDown
            // 
            helpTopicProvider.SetHelpFile(this.simpleButtonMoveDown, "");
            helpTopicProvider.SetHelpTopic(this.simpleButtonMoveDown, "");
            this.simpleButtonMoveDown.Click += new System.EventHandler(this.OnButtonDownClick);
            // 
            // simpleButtonMoveUp
            // 
            helpTopicProvider.SetHelpFile(this.simpleButtonMoveUp, "");
            helpTopicProvider.SetHelpTopic(this.simpleButtonMoveUp, "");
            this.simpleButtonMoveUp.Click += new System.EventHandler(this.OnButtonUpClick);
            // 
            // gridLeft
            // 
            this.gridLeft.AllowFooter = Quest.Toad.Grid.SettingOverride.Enable;
            helpTopicProvider.SetHelpFile(this.gridLeft, "");
            helpTopicProvider.SetHelpTopic(this.gridLeft, "");
            // 
            // gridRight
            // 
            this.gridRight.AllowFooter = Quest.Toad.Grid.SettingOverride.Enable;
            helpTopicProvider.SetHelpFile(this.gridRight, "");
            helpTopicProvider.SetHelpTopic(this.gridRight, "");
            // 
            // simpleButtonAdd
            // 
            helpTopicProvider.SetHelpFile(this.simpleButtonAdd, "");
            helpTopicProvider.SetHelpTopic(this.simpleButtonAdd, "");
            // 
            // simpleButtonRemove
            // 
            helpTopicProvider.SetHelpFile(this.simpleButtonRemove, "");
            helpTopicProvider.SetHelpTopic(this.simpleButtonRemove, "");
            // 
            // pnlUpDownBtns
            // 
            helpTopicProvider.SetHelpFile(this.pnlUpDownBtns, "");
            helpTopicProvider.SetHelpTopic(this.pnlUpDownBtns, "");
            // 
            // IndexColumnsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.GridLeftCaption = "Table columns:";
            this.GridRightCaption = "Index columns:";
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "IndexColumnsEditControl";
            this.pnlLeft.EndInit();
            this.pnlLeft.ResumeLayout(false);
            this.pnlLeft.PerformLayout();
            this.pnlRight.EndInit();
            this.pnlRight.ResumeLayout(false);
            this.pnlRight.PerformLayout();
            this.gridLeft.EndInit();
            this.gridRight.EndInit();
            this.pnlUpDownBtns.EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
