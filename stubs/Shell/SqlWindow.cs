// The example host program: a SQL window that runs SQL on the connection and shows the last result set.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Db;

namespace Shell
{
	internal sealed class SqlWindow : Form
	{
		private readonly IConnection _connection;
		private readonly TextBox _sql = new TextBox();
		private readonly DataGridView _grid = new DataGridView();
		private readonly Label _status = new Label();

		public SqlWindow(IConnection connection)
		{
			_connection = connection;
			Text = "SQL - " + connection.Description;
			Size = new Size(800, 600);

			_sql.Multiline = true;
			_sql.AcceptsTab = true;
			_sql.ScrollBars = ScrollBars.Both;
			_sql.Font = new Font(FontFamily.GenericMonospace, 10f);
			_sql.Dock = DockStyle.Fill;
			_grid.Dock = DockStyle.Fill;
			_grid.ReadOnly = true;
			_grid.AllowUserToAddRows = false;
			_status.Dock = DockStyle.Bottom;
			_status.Height = 20;

			ToolStrip toolbar = new ToolStrip();
			toolbar.Items.Add("Run (F5)", null, delegate { RunSql(); });
			KeyPreview = true;
			KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.F5) RunSql(); };

			SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
			split.Panel1.Controls.Add(_sql);
			split.Panel2.Controls.Add(_grid);
			Controls.Add(split);
			Controls.Add(_status);
			Controls.Add(toolbar);
		}

		/// <summary>Runs the text (or the selection), batch by batch, on a connection of the connection; shows the last result set.</summary>
		private void RunSql()
		{
			string script = _sql.SelectionLength > 0 ? _sql.SelectedText : _sql.Text;
			DataTable last = null;
			int affected = 0;
			IDbConnection db = _connection.Db();
			try
			{
				foreach (string batch in Batches(script, ((Connection)_connection).BatchTerminator))
				{
					using (IDbCommand command = db.CreateCommand())
					{
						command.CommandText = batch;
						using (IDataReader reader = command.ExecuteReader())
						{
							while (!reader.IsClosed)
							{
								DataTable table = new DataTable();
								table.Load(reader);
								if (table.Columns.Count > 0) last = table;
							}
							if (reader.RecordsAffected > 0) affected += reader.RecordsAffected;
						}
					}
				}
				_grid.DataSource = last;
				_status.Text = last != null ? last.Rows.Count + " row(s)" : affected + " row(s) affected";
			}
			catch (Exception ex)
			{
				_status.Text = ex.Message;
			}
			finally
			{
				_connection.Release(db);
			}
		}

		private static IEnumerable<string> Batches(string script, string terminator)
		{
			List<string> lines = new List<string>();
			foreach (string line in (script ?? string.Empty).Split('\n'))
			{
				if (!string.IsNullOrEmpty(terminator) && string.Equals(line.Trim(), terminator, StringComparison.OrdinalIgnoreCase))
				{
					if (string.Join("\n", lines).Trim().Length > 0) yield return string.Join("\n", lines);
					lines.Clear();
				}
				else
				{
					lines.Add(line);
				}
			}
			if (string.Join("\n", lines).Trim().Length > 0) yield return string.Join("\n", lines);
		}
	}
}
