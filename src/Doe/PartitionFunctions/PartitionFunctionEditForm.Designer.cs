namespace Quest.Toad.SqlServer.Doe.PartitionFunctions
{
	partial class PartitionFunctionEditForm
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Quest.Toad.SqlServer.Doe.PartitionFunctions.PartitionFunctionEditForm));
			this.doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.generalPartFuncControl = new Quest.Toad.SqlServer.Doe.PartitionFunctions.PartitionFunctionControl();
			this.objectNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.doePageControlGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// globalImageListManager
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// doePageControlGeneral
			// 
			this.doePageControlGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.doePageControlGeneral.Controls.Add(this.generalPartFuncControl);
			this.doePageControlGeneral.Controls.Add(this.objectNameControl);
			this.doePageControlGeneral.Description = null;
			resources.ApplyResources(this.doePageControlGeneral, "doePageControlGeneral");
			this.helpTopicProvider.SetHelpFile(this.doePageControlGeneral, "");
			this.helpTopicProvider.SetHelpTopic(this.doePageControlGeneral, "");
			this.doePageControlGeneral.ImageIndex = 44;
			this.doePageControlGeneral.Name = "doePageControlGeneral";
			this.doePageControlGeneral.ShowLabel = false;
			this.doePageControlGeneral.ShowPage = true;
			// 
			// generalPartFuncControl
			// 
			this.generalPartFuncControl.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.generalPartFuncControl, "generalPartFuncControl");
			this.helpTopicProvider.SetHelpFile(this.generalPartFuncControl, "");
			this.helpTopicProvider.SetHelpTopic(this.generalPartFuncControl, "");
			this.generalPartFuncControl.Name = "generalPartFuncControl";
			// 
			// objectNameControl
			// 
			this.objectNameControl.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.objectNameControl.Appearance.Options.UseBackColor = true;
			this.objectNameControl.Appearance.Options.UseFont = true;
			this.objectNameControl.CanGiveFocus = false;
			this.objectNameControl.DatabaseName = "";
			resources.ApplyResources(this.objectNameControl, "objectNameControl");
			this.helpTopicProvider.SetHelpFile(this.objectNameControl, null);
			this.helpTopicProvider.SetHelpTopic(this.objectNameControl, null);
			this.objectNameControl.Name = "objectNameControl";
			this.objectNameControl.ObjectName = "";
			this.objectNameControl.SchemaName = "";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// PartitionFunctionEditForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.doePageControlGeneral);
			this.helpTopicProvider.SetHelpFile(this, "toad.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
			this.Name = "PartitionFunctionEditForm";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageControlGeneral});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this.doePageControlGeneral, 0);
			this.doePageControlGeneral.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private Quest.Toad.Doe.Base.DoePageControl doePageControlGeneral;
		private Common.Controls.ObjectNameControl objectNameControl;
		private Quest.Toad.SqlServer.Doe.PartitionFunctions.PartitionFunctionControl generalPartFuncControl;
		private System.Windows.Forms.ErrorProvider errorProvider;

	}
}
