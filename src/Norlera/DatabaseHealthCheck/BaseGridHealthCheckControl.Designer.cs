using Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
	public class BaseGridHealthCheckControl : BaseHealthCheckControl
	{
		private System.ComponentModel.IContainer components;
		private Quest.Toad.Grid.ToadGridControl gcData;

		public BaseGridHealthCheckControl()
		{
			InitializeComponent();
			gcData.PopupMenu.BeforePopup += PopupMenu_BeforePopup;
		}

		private void PopupMenu_BeforePopup(object sender, CancelEventArgs e)
		{
			FillPopupMenu(e);
		}

		protected Grid.ToadGridControl Grid
		{
			get { return gcData; }
		}

		protected virtual void FillPopupMenu(CancelEventArgs e)
		{
		}

		protected override void PrepareGetData()
		{
			gcData.DataSource = null;
		}

		protected override void SetData()
		{
			gcData.DataSource = sqlTrl.FastTable;
			SetGridProperties();
		}

		private void SetGridProperties()
		{
			gcData.AllowCustomEditorsForNonFastTableDataSource = false;
			gcData.AllowDeleteRow = false;
			gcData.AllowDrop = false;
			gcData.AllowInsertRow = false;
			gcData.AllowTransformAndCleanse = false;
			gcData.GridView.OptionsSelection.MultiSelect = false;
			gcData.GridView.OptionsBehavior.Editable = false;
			gcData.GridView.OptionsBehavior.ReadOnly = true;
			gcData.UseEmbeddedNavigator = false;
			gcData.ShowContextMenu = true;
			gcData.GridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			gcData.GridView.OptionsSelection.UseIndicatorForSelection = false;
			foreach (DevExpress.XtraGrid.Columns.GridColumn c in gcData.GridView.Columns)
			{
				c.MinWidth = 50;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseGridHealthCheckControl));
			gcData = new Quest.Toad.Grid.ToadGridControl();
			this.SuspendLayout();
			// 
			// gcData
			// 
			this.gcData.AllowCustomEditorsForNonFastTableDataSource = false;
			this.gcData.AllowSendToLocalStorage = true;
			this.gcData.AllowSendToVisualization = true;
			this.gcData.AllowTransformAndCleanse = true;
			this.gcData.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.gcData.ConfirmationRowDeletion = true;
			this.gcData.Connection = null;
			resources.ApplyResources(this.gcData, "gcData");
			helpTopicProvider.SetHelpFile(this.gcData, "");
			helpTopicProvider.SetHelpTopic(this.gcData, "");
			this.gcData.Name = "gcData";
			this.gcData.ShowContextMenu = false;
			this.gcData.ShowNavigatorPanelEditButtons = true;
			this.gcData.UseEmbeddedNavigator = true;
			// 
			// HealthCheckCommonControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gcData);
			helpTopicProvider.SetHelpFile(this, "");
			helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "HealthCheckCommonControl";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
