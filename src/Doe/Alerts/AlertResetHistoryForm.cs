/*
 * Clears an alert's occurrence history by scripting a call to msdb.dbo.sp_update_alert that zeroes
 * its count and stamps the reset date and time. ResetHistory, the menu handler, collects the
 * selected items, or the context item if none are selected, and takes the connection of the first.
 * For each item it resolves links to their target, then creates a form holding just that item,
 * executes it and closes it. GetScript scripts only the first item, and only if it is an alert;
 * NotifySuccess names that item in its message.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Text;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.Util;
using Quest.Toad.Gui.Confirmations;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
	public class AlertResetHistoryForm : SqlServerDoeForm
	{
		private System.ComponentModel.IContainer components;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (AlertResetHistoryForm));
      ((System.ComponentModel.ISupportInitialize) (this)).BeginInit();
      this.SuspendLayout();
      // 
      // $this
      // 
      this.globalImageListManager.SetGlobalImages(this.toolTip, null);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.helpTopicProvider.SetHelpFile(this, "toad.chm");
      this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
      this.Name = "AlertResetHistoryForm";
      ((System.ComponentModel.ISupportInitialize) (this)).EndInit();
      this.ResumeLayout(false);
		}

		#endregion

		public AlertResetHistoryForm()
		{
			InitializeComponent();
			// Background execution is off; ResetHistory closes each form right after Execute
			// returns.
			AllowBackgroundExecute = false;
		}

		public override ScriptInfo GetScript()
		{
			// Any other kind of first item falls back to the base script.
			AlertTrl alert = Trls.Count > 0 ? Trls[0] as AlertTrl : null;
			if (alert != null)
			{
				ScriptInfo scriptInfo = new ScriptInfo();
				NotificationInfo n = new NotificationInfo(ObjectActivity.Altered, alert);

				ScriptOptions options = new ScriptOptions();
				StringBuilder sb = new StringBuilder();
				if (options.UseStatementEnabled)
				{
					ScriptUtils.GetScriptChangeDB("msdb", sb, options);
					sb.AppendLine();
				}

				sb.AppendLine("DECLARE @curr_date INT, @curr_time INT");
				// The date is yyyymmdd (style 112) and the time is hhmmss; e.g. 14:05:09 gives
				// 14*10000 + 5*100 + 9 = 140509.
				sb.Append("SELECT @curr_date = CONVERT(INT, CONVERT(CHAR, GETDATE(), 112)), ");
				sb.AppendLine("@curr_time = (DATEPART(hh, GETDATE()) * 10000) + (DATEPART(mi, GETDATE()) * 100) + (DATEPART(ss, GETDATE()))");
				sb.Append("EXECUTE msdb.dbo.sp_update_alert @name = ");
				sb.Append(DoeUtils.EncloseInScriptString(alert.Name));
				sb.Append(", @count_reset_date = @curr_date, @count_reset_time = @curr_time, @occurrence_count = 0");
				ScriptUtils.AppendGo(sb, options);

				n.Append(sb.ToString());
				scriptInfo.NotificationInfo.Add(n);
				return scriptInfo;
			}
			return base.GetScript();
		}

		protected override bool HandleType(ITrl trl)
		{
			// Only alert items on this form's own connection are handled.
			return trl.Connection == Connection && trl is AlertTrl;
		}

		/// <summary>
		/// Notify user of successful execution.
		/// </summary>
		protected override void NotifySuccess()
		{
			ConfirmationForm.Show(Confirmations.XTrlAResultTrlB, ConfirmationButtons.OK, Global.ApplicationTitle, Global.GetString(typeof(AlertResetHistoryForm), "History for alert '{0}' cleaned successfully.", Trls[0].Name));
		}

		public static void ResetHistory(object sender, ItemClickEventArgs e)
		{
			TrlCollection trls = GetTrlCollection(e);
			IConnection conn = GetCurrentConnection(trls);

			// Does nothing without a connection or without items.
			if (conn == null || trls.Count < 1)
			{
				return;
			}

			foreach (ITrl t in trls)
			{
				ITrlObjectLink tl = t as ITrlObjectLink;
				// A link item is replaced by the object it points to.
				ITrl cleanTrl = tl != null ? tl.GetLinkObjectTrl() : t;
				AlertResetHistoryForm resetForm = new AlertResetHistoryForm();
				resetForm.Trls = new TrlCollection(new ITrl[] {cleanTrl});
				resetForm.Connection = conn;
				resetForm.Execute();
				resetForm.Close();
			}
		}

		private static TrlCollection GetTrlCollection(ItemClickEventArgs e)
		{
			// Returns null when the clicked item has no action entry; an empty selection is
			// replaced by the context item.
			UIActionEntry rhcEntry = UIActionEntry.GetUIActionEntry(e.Item);
			TrlCollection result = null;
			if (rhcEntry != null)
			{
				ITrl[] trlList = rhcEntry.UIInvocationPoint.GetDataTrls();
				result = new TrlCollection(trlList);
				if (result.Count == 0)
				{
					ITrl contextTrl = UIActionEntry.GetContextTrl(rhcEntry);
					result.Add(contextTrl);
				}
			}
			return result;
		}

		private static IConnection GetCurrentConnection(TrlCollection trllCollection)
		{
			IConnection connection = null;
			ITrl[] trlCollectionArry = trllCollection.ToArray();
			// Null when the collection is empty; otherwise the first item's connection.
			if (trlCollectionArry != null && trlCollectionArry.Length > 0)
			{
				connection = trlCollectionArry[0].Connection;
			}
			return connection;
		}
	}
}
