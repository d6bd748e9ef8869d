// Stand-in for the host IDE's Output tool window.
using System;
using System.Windows.Forms;
using Quest.Toad.Notification;

namespace Quest.Toad.ScriptResults
{
	/// <summary>The Output pane: lists the lines sent with NotificationManager.SendOutput, under their category, and the entries of the application's event log, under their title.</summary>
	public class OutputControl : UserControl
	{
		private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

		public OutputControl()
		{
			_list.Columns.Add(Quest.Toad.Util.Global.GetString(typeof(OutputControl), "Category"), 150);
			_list.Columns.Add(Quest.Toad.Util.Global.GetString(typeof(OutputControl), "Text"), 600);
			Controls.Add(_list);
			NotificationManager.Output += OnOutput;
			Quest.Toad.Util.Global.EventLog.EntryWritten += OnEntryWritten;
		}

		private void OnOutput(object sender, OutputEventArgs e)
		{
			Add(e.Category == null ? string.Empty : e.Category.Name, e.Text);
		}

		private void OnEntryWritten(object sender, Quest.Toad.Util.EventLogEntryArgs e)
		{
			Add(e.Title, e.Message);
		}

		private void Add(string category, string text)
		{
			if (IsDisposed) return;
			if (InvokeRequired && IsHandleCreated)
			{
				BeginInvoke(new Action<string, string>(Add), category, text);
				return;
			}
			_list.Items.Add(new ListViewItem(new[] { category ?? string.Empty, text ?? string.Empty }));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				NotificationManager.Output -= OnOutput;
				Quest.Toad.Util.Global.EventLog.EntryWritten -= OnEntryWritten;
			}
			base.Dispose(disposing);
		}
	}
}
