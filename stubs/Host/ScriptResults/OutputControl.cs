// Stand-in for the host IDE's Output tool window.
using System;
using System.Windows.Forms;
using Quest.Toad.Notification;

namespace Quest.Toad.ScriptResults
{
	/// <summary>The Output pane: lists the lines sent with NotificationManager.SendOutput, under their category.</summary>
	public class OutputControl : UserControl
	{
		private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

		public OutputControl()
		{
			_list.Columns.Add(Quest.Toad.Util.Global.GetString(typeof(OutputControl), "Category"), 150);
			_list.Columns.Add(Quest.Toad.Util.Global.GetString(typeof(OutputControl), "Text"), 600);
			Controls.Add(_list);
			NotificationManager.Output += OnOutput;
		}

		private void OnOutput(object sender, OutputEventArgs e)
		{
			if (IsDisposed) return;
			if (InvokeRequired && IsHandleCreated)
			{
				BeginInvoke(new EventHandler<OutputEventArgs>(OnOutput), sender, e);
				return;
			}
			_list.Items.Add(new ListViewItem(new[] { e.Category == null ? string.Empty : e.Category.Name, e.Text ?? string.Empty }));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) NotificationManager.Output -= OnOutput;
			base.Dispose(disposing);
		}
	}
}
