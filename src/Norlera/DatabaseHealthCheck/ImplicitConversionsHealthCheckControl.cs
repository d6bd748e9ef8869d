/*
 * Health-check grid listing statements with implicit conversions. The constructor adds a
 * popup-menu button that opens the focused row's Statement Text in the editor on the same
 * connection, and it hooks a tooltip for the image column. After each load, SetData hides the plan
 * and flag columns and narrows the image column to 16 pixels.
 */
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using toad = Quest.Toad.Plugin.Plugin;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
	public class ImplicitConversionsHealthCheckControl : BaseGridHealthCheckControl
	{
		public ImplicitConversionsHealthCheckControl()
			: base()
		{
			var barButton = Grid.BarManager.Items.CreateButton(Global.GetString(typeof(ImplicitConversionsHealthCheckControl), "Send Statement To Editor"));
			barButton.ImageIndex = 35; //Send to editor
			barButton.ItemClick += (sender, itemClickEventArgs) => { SendFocusedStatementToEditor(); };
			Grid.PopupMenu.ItemLinks.Add(barButton);
			Grid.GridControl.ToolTipController = toolTip;
			toolTip.AutoPopDelay = 1000;
			toolTip.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
		}

		void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			GridHitInfo gridHitInfo = Grid.GridView.CalcHitInfo(e.ControlMousePosition);
			// A tooltip appears only over cells of the image column, and only when that cell's
			// image index differs from 694.
			if (gridHitInfo.InRowCell && gridHitInfo.Column.FieldName == "SpecialImageIndexColumn")
			{
				var currentRow = (FastRow)Grid.GridView.GetRow(gridHitInfo.RowHandle);
				var imageIndex = (int)currentRow["SpecialImageIndexColumn"];
				if (imageIndex != 694)
				{
					e.Info = new ToolTipControlInfo();
					e.Info.Text = Global.GetString(typeof(ImplicitConversionsHealthCheckControl), "Presence of implicit conversions in the query");
					e.Info.Object = Grid.GridControl;
				}
			}
		}

		protected override SqlTrl GetTrl(IConnection connection, string databaseName)
		{
			return DatabaseHCImplicitConversionsTrl.GetTrl(connection, databaseName);
		}

		protected override void SetData()
		{
			base.SetData();
			// Columns are adjusted only when the loaded table produced some.
			if (Grid.GridView.Columns.Count > 0)
			{
				Grid.GridView.Columns["Execution Plan"].Visible = false;
				Grid.GridView.Columns["Has implicit conversions"].Visible = false;
				Grid.GridView.Columns["SpecialImageIndexColumn"].ToolTip = Global.GetString(typeof(ImplicitConversionsHealthCheckControl), "Presence of implicit conversions in the query");
				Grid.GridView.Columns["SpecialImageIndexColumn"].Width = 16;
				Grid.GridView.Columns["SpecialImageIndexColumn"].MinWidth = 16;
			}
		}

		private void SendFocusedStatementToEditor()
		{
			// Nothing is sent for row handle -1 or when the focused row has no data object.
			if (Grid.GridView.FocusedRowHandle != -1 && Grid.GridView.GetRow(Grid.GridView.FocusedRowHandle) != null)
			{
				var currentRow = (FastRow)Grid.GridView.GetRow(Grid.GridView.FocusedRowHandle);
				string statementText = (string)currentRow["Statement Text"];
				toad.OpenScriptInEditor(statementText, mainHealthCheckTrl.Connection);
			}
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 500;
			// 
			// ImplicitConversionsHealthCheckControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			helpTopicProvider.SetHelpFile(this, "");
			helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "ImplicitConversionsHealthCheckControl";
			this.ResumeLayout(false);

		}
	}
}
