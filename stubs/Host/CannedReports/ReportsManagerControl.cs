// Stand-in for the host IDE's report manager tool window.
using System;
using System.IO;
using System.Windows.Forms;

namespace Quest.Toad.CannedReports
{
	/// <summary>The list of report files the user opened; one of them has the focus.</summary>
	public class ReportsManagerControl : UserControl
	{
		private readonly ListBox _reports = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

		public ReportsManagerControl()
		{
			Controls.Add(_reports);
		}

		/// <summary>Lists the report file (once) and selects it.</summary>
		public void SetFocusToReport(string reportPath)
		{
			if (string.IsNullOrEmpty(reportPath)) return;
			string full = Path.GetFullPath(reportPath);
			int index = -1;
			for (int i = 0; i < _reports.Items.Count; i++)
			{
				if (string.Equals((string)_reports.Items[i], full, StringComparison.OrdinalIgnoreCase)) index = i;
			}
			if (index < 0) index = _reports.Items.Add(full);
			_reports.SelectedIndex = index;
			_reports.Focus();
		}
	}
}
