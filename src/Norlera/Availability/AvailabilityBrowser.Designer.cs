namespace Quest.Toad.SqlServer.Norlera.Availability
{
	partial class AvailabilityBrowser
	{
		private System.ComponentModel.IContainer components;
        /// <summary>Компонент представления кэша иерархии</summary>
        private Quest.Toad.TreeList.ToadTreeList _toadTreeList;

		#region Component designer support
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method in the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AvailabilityBrowser));

            this.components = new System.ComponentModel.Container();
            this._toadTreeList = new Quest.Toad.TreeList.ToadTreeList();
            this._repositories = new DevExpress.XtraEditors.Repository.PersistentRepository(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._toadTreeList)).BeginInit();
            this.SuspendLayout();

            //
            // _toadTreeList
            //
            resources.ApplyResources(this._toadTreeList, "_toadTreeList");
            helpTopicProvider.SetHelpFile(this._toadTreeList, "");
            helpTopicProvider.SetHelpTopic(this._toadTreeList, "");
            this._toadTreeList.Name = "_toadTreeList";

            this._toadTreeList.OptionsPrint.UsePrintStyles = true;
            this._toadTreeList.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.OnBeforeExpand);

            //
			// AvailabilityBrowser
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._toadTreeList);
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "AvailabilityBrowser";
            ((System.ComponentModel.ISupportInitialize)(this._toadTreeList)).EndInit();
            this.ResumeLayout(false);
		}
		#endregion
	}
}
