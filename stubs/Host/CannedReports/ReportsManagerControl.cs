// Stand-in for the host IDE's report manager tool window and its action: the report files opened, and the rows of the
// one with the focus. A report file (*.tdr) is read in its plainest form: a Report element whose Query runs on the
// current connection with the parameters the caller passes, by name (such as @DatabaseName).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.CannedReports
{
	/// <summary>The list of report files the user opened; one of them has the focus, and its rows are shown.</summary>
	public class ReportsManagerControl : UserControl
	{
		/// <summary>The host's action that shows the reports window.</summary>
		public const string ShowCannedReportsAction = "CannedReports.ShowCannedReports";

		private readonly ListBox _reports = new ListBox { Dock = DockStyle.Left, Width = 260, IntegralHeight = false };
		private readonly DataGridView _rows = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
		private readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 20 };
		private readonly Dictionary<string, DataTable> _results = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> _errors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public ReportsManagerControl()
		{
			Controls.Add(_rows);
			Controls.Add(_reports);
			Controls.Add(_status);
			_reports.SelectedIndexChanged += delegate
			{
				string report = (string)_reports.SelectedItem;
				string error;
				_rows.DataSource = Report(report);
				_status.Text = report != null && _errors.TryGetValue(report, out error) ? error : string.Empty;
			};
		}

		/// <summary>
		/// Adds the reports window to the main window as a tool window, registers the host's action that shows it, and
		/// opens in it the report files the main window is asked to open.
		/// </summary>
		public static ReportsManagerControl Install(MainWindow mainWindow)
		{
			ReportsManagerControl control = new ReportsManagerControl { Dock = DockStyle.Bottom, Height = 220, Visible = false };
			ActionEntry action = new ActionEntry(ShowCannedReportsAction, new ActionInvoker(typeof(ReportsManagerControl), "ShowCannedReports"));
			action.Caption = "Reports";
			ActionManager.Register(action);
			mainWindow.Controls.Add(control);
			mainWindow.AddToolWin(action.Guid, control);
			mainWindow.FileOpening += delegate(object sender, OpenFileEventArgs e)
			{
				if (string.Equals(Path.GetExtension(e.FileName), ".tdr", StringComparison.OrdinalIgnoreCase))
				{
					control.Open(e.FileName, e.Parameters as IDictionary<string, IDataParameter>, Global.CurrentConnection);
				}
			};
			return control;
		}

		/// <summary>The host's action: shows the reports window.</summary>
		public static void ShowCannedReports(object sender, ITrl[] trls)
		{
			Global.MainForm.GetToolWin(typeof(ReportsManagerControl), true, true);
		}

		/// <summary>The rows of an opened report; null when it isn't open or couldn't run.</summary>
		public DataTable Report(string reportPath)
		{
			DataTable rows;
			return reportPath != null && _results.TryGetValue(Path.GetFullPath(reportPath), out rows) ? rows : null;
		}

		/// <summary>Runs the report's query on the connection with the parameters, and lists the report with its rows (or its error).</summary>
		public void Open(string reportPath, IDictionary<string, IDataParameter> parameters, IConnection connection)
		{
			string full = Path.GetFullPath(reportPath);
			_results.Remove(full);
			_errors.Remove(full);
			try
			{
				XmlDocument report = new XmlDocument();
				report.Load(full);
				DataTable rows = new DataTable(report.DocumentElement.GetAttribute("Title"));
				IDbConnection db = connection.Db();
				try
				{
					using (IDbCommand command = db.CreateCommand())
					{
						command.CommandText = report.DocumentElement["Query"].InnerText;
						if (parameters != null)
						{
							foreach (IDataParameter given in parameters.Values)
							{
								IDbDataParameter parameter = command.CreateParameter();
								parameter.ParameterName = given.ParameterName;
								parameter.Value = given.Value ?? DBNull.Value;
								command.Parameters.Add(parameter);
							}
						}
						using (IDataReader reader = command.ExecuteReader())
						{
							rows.Load(reader);
						}
					}
				}
				finally
				{
					connection.Release(db);
				}
				_results[full] = rows;
			}
			catch (Exception ex)
			{
				_errors[full] = ex.Message;
			}
			SetFocusToReport(full);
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
			_reports.SelectedIndex = -1;
			_reports.SelectedIndex = index;
			_reports.Focus();
		}
	}
}
