namespace Quest.Toad.SqlServer.Doe.Databases.Shrink
{
	partial class ShrinkEditForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShrinkEditForm));
            this.doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.shrinkOptionsControl = new Quest.Toad.SqlServer.Doe.Databases.Shrink.ShrinkOptionsControl();
            this.doePageControlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePageControlGeneral
            // 
            this.doePageControlGeneral.Controls.Add(this.shrinkOptionsControl);
            this.doePageControlGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageControlGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageControlGeneral, "");
            this.doePageControlGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageControlGeneral, "doePageControlGeneral");
            this.doePageControlGeneral.Name = "doePageControlGeneral";
            this.doePageControlGeneral.ShowLabel = false;
            this.doePageControlGeneral.ShowPage = true;
            // 
            // shrinkOptionsControl
            // 
            resources.ApplyResources(this.shrinkOptionsControl, "shrinkOptionsControl");
            this.helpTopicProvider.SetHelpFile(this.shrinkOptionsControl, "");
            this.helpTopicProvider.SetHelpTopic(this.shrinkOptionsControl, "");
            this.shrinkOptionsControl.Name = "shrinkOptionsControl";
            // 
            // ShrinkEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageControlGeneral);
            this.Name = "ShrinkEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[]{
            this.doePageControlGeneral});
            this.ShowRefresh = true;
            this.Controls.SetChildIndex(this.doePageControlGeneral, 0);
            this.doePageControlGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

        private Quest.Toad.Doe.Base.DoePageControl doePageControlGeneral;
        private ShrinkOptionsControl shrinkOptionsControl;

	}
}
