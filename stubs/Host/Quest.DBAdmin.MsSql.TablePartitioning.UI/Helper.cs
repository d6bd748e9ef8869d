// Stand-in for the maker's table partitioning library: the wizards that partition, unpartition, switch and clean up, each a form that builds the script from the catalog and runs it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Quest.DBAdmin.MsSql.TablePartitioning.UI
{
	/// <summary>Opens the partitioning wizards on one connection.</summary>
	public class Helper
	{
		private readonly Form _owner;
		private readonly SqlConnection _connection;
		private readonly IToadInteroperate _interoperate;

		public Helper(Form owner, SqlConnection connection, IToadInteroperate interoperate)
		{
			_owner = owner;
			_connection = connection;
			_interoperate = interoperate;
		}

		/// <summary>Shows a help topic: help file, topic.</summary>
		public static Action<string, string> ShowHelpMethod { get; set; }

		/// <summary>Makes another connection to the same database, for work beside the main one.</summary>
		public CreateConnectionHandler CreateAdditionalConnection { get; set; }

		/// <summary>Raised after a wizard ran its script.</summary>
		public event PartitioningWizardCompleteHandler PartitioningComplete;

		/// <summary>Raised when a wizard fails.</summary>
		public event PartitioningExceptionEventHandler PartitioningException;

		public SqlConnection Connection { get { return _connection; } }
		public IToadInteroperate Interoperate { get { return _interoperate; } }

		public void CreatePartitionedTable(string table, string schema, bool modal, bool openScriptInEditor)
		{
			Show(new WizardForm(this, WizardKind.PartitionIndex, schema, table, null), modal, openScriptInEditor);
		}

		public void AlterPartitionedTable(string table, string schema, bool modal)
		{
			Show(new WizardForm(this, WizardKind.PartitionIndex, schema, table, null), modal, false);
		}

		public void UnpartitionTable(string table, string schema, bool modal)
		{
			Show(new WizardForm(this, WizardKind.UnpartitionIndex, schema, table, null), modal, false);
		}

		public void CreatePartitionedIndex(string table, string schema, string index, bool modal, bool openScriptInEditor)
		{
			Show(new WizardForm(this, WizardKind.PartitionIndex, schema, table, index), modal, openScriptInEditor);
		}

		public void AlterPartitionedIndex(string table, string schema, string index, bool modal)
		{
			Show(new WizardForm(this, WizardKind.PartitionIndex, schema, table, index), modal, false);
		}

		public void UnpartitionIndex(string table, string schema, string index, bool modal)
		{
			Show(new WizardForm(this, WizardKind.UnpartitionIndex, schema, table, index), modal, false);
		}

		public void SwitchWizard(string table, string schema, bool modal)
		{
			Show(new WizardForm(this, WizardKind.Switch, schema, table, null), modal, false);
		}

		public void SlidingWindowScenario(string table, string schema, bool modal)
		{
			Show(new WizardForm(this, WizardKind.SlidingWindow, schema, table, null), modal, false);
		}

		public void CleanupWizard(bool modal)
		{
			Show(new WizardForm(this, WizardKind.Cleanup, null, null, null), modal, false);
		}

		internal void OnComplete()
		{
			PartitioningComplete?.Invoke(this);
		}

		internal void OnException(Exception ex)
		{
			PartitioningExceptionEventHandler handler = PartitioningException;
			if (handler != null)
				handler(this, new PartitioningExceptionEventArgs(ex));
			else
				MessageBox.Show(_owner, ex.Message, "Partitioning", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		internal void ShowHelp()
		{
			if (ShowHelpMethod != null && _interoperate != null && !string.IsNullOrEmpty(_interoperate.HelpFile))
				ShowHelpMethod(_interoperate.HelpFile, _interoperate.HelpTopic);
		}

		private void Show(WizardForm form, bool modal, bool openScriptInEditor)
		{
			try
			{
				form.Prepare();
			}
			catch (Exception ex)
			{
				form.Dispose();
				OnException(ex);
				return;
			}
			if (openScriptInEditor && _interoperate != null)
			{
				_interoperate.OpenInEditor(form.Script);
				form.Dispose();
				return;
			}
			if (modal)
			{
				using (form)
					form.ShowDialog(_owner);
			}
			else
			{
				form.Show(_owner);
			}
		}
	}

	internal enum WizardKind
	{
		PartitionIndex,
		UnpartitionIndex,
		Switch,
		SlidingWindow,
		Cleanup
	}

	/// <summary>One wizard: the choices it needs, the script they give, and buttons to run it or open it in the editor.</summary>
	internal sealed class WizardForm : Form
	{
		private readonly Helper _helper;
		private readonly WizardKind _kind;
		private readonly string _schema;
		private readonly string _table;
		private readonly string _index;
		private readonly ComboBox _first = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
		private readonly ComboBox _second = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, Dock = DockStyle.Fill };
		private readonly Label _firstLabel = new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
		private readonly Label _secondLabel = new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
		private readonly TextBox _script = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = s_font };
		// One font for every page (see the syntax editor's stand-in).
		private static readonly Font s_font = new Font(FontFamily.GenericMonospace, 9f);
		private IndexInfo _indexInfo;
		private readonly Dictionary<string, string> _schemeFunctions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WizardForm(Helper helper, WizardKind kind, string schema, string table, string index)
		{
			_helper = helper;
			_kind = kind;
			_schema = string.IsNullOrEmpty(schema) ? "dbo" : schema;
			_table = table;
			_index = index;

			Text = Title();
			Size = new Size(640, 480);
			StartPosition = FormStartPosition.CenterParent;
			if (helper.Interoperate != null)
			{
				Icon icon = helper.Interoperate.GetToadIcon();
				if (icon != null)
					Icon = icon;
			}

			TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4 };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			layout.Controls.Add(_firstLabel, 0, 0);
			layout.Controls.Add(_first, 1, 0);
			layout.Controls.Add(_secondLabel, 0, 1);
			layout.Controls.Add(_second, 1, 1);
			layout.Controls.Add(_script, 0, 2);
			layout.SetColumnSpan(_script, 2);

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button run = new Button { Text = "Execute" };
			Button editor = new Button { Text = "Open in Editor", AutoSize = true };
			Button help = new Button { Text = "Help" };
			buttons.Controls.AddRange(new Control[] { cancel, run, editor, help });
			layout.Controls.Add(buttons, 0, 3);
			layout.SetColumnSpan(buttons, 2);
			Controls.Add(layout);
			CancelButton = cancel;

			run.Click += delegate { Execute(); };
			editor.Click += delegate
			{
				if (_helper.Interoperate != null)
				{
					_helper.Interoperate.OpenInEditor(_script.Text);
					Close();
				}
			};
			help.Click += delegate { _helper.ShowHelp(); };
			_first.SelectedIndexChanged += delegate { BuildScript(); };
			_second.SelectedIndexChanged += delegate { BuildScript(); };
			_second.TextChanged += delegate { BuildScript(); };
		}

		public string Script
		{
			get { return _script.Text; }
		}

		private string QualifiedTable
		{
			get { return Quote(_schema) + "." + Quote(_table); }
		}

		private string Title()
		{
			switch (_kind)
			{
				case WizardKind.PartitionIndex: return _index == null ? "Partition Table " + _table : "Partition Index " + _index;
				case WizardKind.UnpartitionIndex: return _index == null ? "Unpartition Table " + _table : "Unpartition Index " + _index;
				case WizardKind.Switch: return "Switch Partitions of " + _table;
				case WizardKind.SlidingWindow: return "Sliding Window for " + _table;
				default: return "Partitioning Cleanup";
			}
		}

		/// <summary>Reads the choices from the catalog and builds the first script.</summary>
		public void Prepare()
		{
			SqlConnection connection = _helper.Connection;
			if (connection.State != ConnectionState.Open)
				connection.Open();

			switch (_kind)
			{
				case WizardKind.PartitionIndex:
					_indexInfo = IndexInfo.Read(connection, QualifiedTable, _index);
					_firstLabel.Text = "Partition scheme:";
					_secondLabel.Text = "Partitioning column:";
					_second.DropDownStyle = ComboBoxStyle.DropDownList;
					foreach (object[] row in Query(connection, "SELECT ps.name, pf.name FROM sys.partition_schemes ps JOIN sys.partition_functions pf ON pf.function_id = ps.function_id ORDER BY ps.name"))
					{
						_schemeFunctions[(string)row[0]] = (string)row[1];
						_first.Items.Add(row[0]);
					}
					foreach (object[] row in Query(connection, "SELECT c.name FROM sys.columns c WHERE c.object_id = OBJECT_ID(@table) ORDER BY c.column_id", "@table", QualifiedTable))
						_second.Items.Add(row[0]);
					break;
				case WizardKind.UnpartitionIndex:
					_indexInfo = IndexInfo.Read(connection, QualifiedTable, _index);
					_firstLabel.Text = "Filegroup:";
					_secondLabel.Visible = _second.Visible = false;
					foreach (object[] row in Query(connection, "SELECT name FROM sys.filegroups WHERE type = 'FG' ORDER BY is_default DESC, name"))
						_first.Items.Add(row[0]);
					break;
				case WizardKind.Switch:
					_firstLabel.Text = "Partition:";
					_secondLabel.Text = "Target table:";
					foreach (object[] row in Query(connection, "SELECT partition_number FROM sys.partitions WHERE object_id = OBJECT_ID(@table) AND index_id IN (0, 1) ORDER BY partition_number", "@table", QualifiedTable))
						_first.Items.Add(row[0]);
					foreach (object[] row in Query(connection, "SELECT SCHEMA_NAME(schema_id) + '.' + name FROM sys.tables WHERE object_id <> ISNULL(OBJECT_ID(@table), 0) ORDER BY 1", "@table", QualifiedTable))
						_second.Items.Add(row[0]);
					break;
				case WizardKind.SlidingWindow:
					_firstLabel.Text = "Next used filegroup:";
					_secondLabel.Text = "New boundary value:";
					foreach (object[] row in Query(connection, "SELECT name FROM sys.filegroups WHERE type = 'FG' ORDER BY is_default DESC, name"))
						_first.Items.Add(row[0]);
					break;
				default:
					_firstLabel.Visible = _first.Visible = false;
					_secondLabel.Visible = _second.Visible = false;
					break;
			}
			if (_first.Items.Count > 0)
				_first.SelectedIndex = 0;
			BuildScript();
		}

		private void BuildScript()
		{
			try
			{
				_script.Text = MakeScript();
			}
			catch (Exception ex)
			{
				_script.Text = "-- " + ex.Message;
			}
		}

		private string MakeScript()
		{
			string first = _first.SelectedItem == null ? null : _first.SelectedItem.ToString();
			string second = _second.Text;
			StringBuilder sb = new StringBuilder();
			switch (_kind)
			{
				case WizardKind.PartitionIndex:
					if (first == null || string.IsNullOrEmpty(second))
						return "-- Choose a partition scheme and a partitioning column.";
					return _indexInfo.CreateScript(QualifiedTable, _table, second, Quote(first) + "(" + Quote(second) + ")");
				case WizardKind.UnpartitionIndex:
					if (first == null)
						return "-- Choose a filegroup.";
					return _indexInfo.CreateScript(QualifiedTable, _table, null, Quote(first));
				case WizardKind.Switch:
					if (first == null || string.IsNullOrEmpty(second))
						return "-- Choose a partition and a target table.";
					int dot = second.IndexOf('.');
					string target = dot < 0 ? Quote(second) : Quote(second.Substring(0, dot)) + "." + Quote(second.Substring(dot + 1));
					return string.Format("ALTER TABLE {0} SWITCH PARTITION {1} TO {2};", QualifiedTable, first, target);
				case WizardKind.SlidingWindow:
					object[] scheme = null;
					foreach (object[] row in Query(_helper.Connection,
						"SELECT ps.name, pf.name, (SELECT TOP 1 CONVERT(nvarchar(4000), rv.value, 121) FROM sys.partition_range_values rv WHERE rv.function_id = pf.function_id ORDER BY rv.boundary_id) " +
						"FROM sys.indexes i JOIN sys.partition_schemes ps ON ps.data_space_id = i.data_space_id JOIN sys.partition_functions pf ON pf.function_id = ps.function_id " +
						"WHERE i.object_id = OBJECT_ID(@table) AND i.index_id IN (0, 1)", "@table", QualifiedTable))
						scheme = row;
					if (scheme == null)
						return "-- The table is not partitioned.";
					if (first == null || string.IsNullOrEmpty(second))
						return "-- Choose the next used filegroup and type the new boundary value.";
					sb.AppendFormat("ALTER PARTITION SCHEME {0} NEXT USED {1};", Quote((string)scheme[0]), Quote(first)).AppendLine();
					sb.AppendFormat("ALTER PARTITION FUNCTION {0}() SPLIT RANGE ({1});", Quote((string)scheme[1]), Literal(second)).AppendLine();
					if (scheme[2] != null)
						sb.AppendFormat("ALTER PARTITION FUNCTION {0}() MERGE RANGE ({1});", Quote((string)scheme[1]), Literal((string)scheme[2])).AppendLine();
					return sb.ToString();
				default:
					foreach (object[] row in Query(_helper.Connection, "SELECT ps.name FROM sys.partition_schemes ps WHERE NOT EXISTS (SELECT 1 FROM sys.indexes i WHERE i.data_space_id = ps.data_space_id) ORDER BY ps.name"))
						sb.AppendFormat("DROP PARTITION SCHEME {0};", Quote((string)row[0])).AppendLine();
					foreach (object[] row in Query(_helper.Connection,
						"SELECT pf.name FROM sys.partition_functions pf WHERE NOT EXISTS (SELECT 1 FROM sys.partition_schemes ps JOIN sys.indexes i ON i.data_space_id = ps.data_space_id WHERE ps.function_id = pf.function_id) ORDER BY pf.name"))
						sb.AppendFormat("DROP PARTITION FUNCTION {0};", Quote((string)row[0])).AppendLine();
					return sb.Length == 0 ? "-- There are no unused partition schemes or functions." : sb.ToString();
			}
		}

		private void Execute()
		{
			string script = _script.Text;
			if (script.TrimStart().StartsWith("--", StringComparison.Ordinal) && script.IndexOf('\n') < 0)
				return;
			try
			{
				using (SqlCommand command = new SqlCommand(script, _helper.Connection))
				{
					command.CommandTimeout = 0;
					command.ExecuteNonQuery();
				}
				_helper.OnComplete();
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				_helper.OnException(ex);
			}
		}

		internal static string Quote(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

		private static string Literal(string value)
		{
			decimal number;
			if (decimal.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out number))
				return value.Trim();
			return "N'" + value.Replace("'", "''") + "'";
		}

		internal static List<object[]> Query(SqlConnection connection, string sql, params object[] parameters)
		{
			List<object[]> rows = new List<object[]>();
			using (SqlCommand command = new SqlCommand(sql, connection))
			{
				for (int i = 0; i + 1 < parameters.Length; i += 2)
					command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
				using (SqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						object[] row = new object[reader.FieldCount];
						reader.GetValues(row);
						for (int i = 0; i < row.Length; i++)
							if (row[i] is DBNull)
								row[i] = null;
						rows.Add(row);
					}
				}
			}
			return rows;
		}
	}

	/// <summary>An index (the clustered one when no name is given) and its key columns.</summary>
	internal sealed class IndexInfo
	{
		public string Name;
		public bool Exists;
		public bool Clustered;
		public bool Unique;
		public readonly List<string> Keys = new List<string>();

		public static IndexInfo Read(SqlConnection connection, string table, string index)
		{
			IndexInfo info = new IndexInfo { Name = index, Clustered = index == null };
			foreach (object[] row in WizardForm.Query(connection,
				"SELECT i.name, i.index_id, i.is_unique FROM sys.indexes i WHERE i.object_id = OBJECT_ID(@table) AND ((@index IS NULL AND i.index_id = 1) OR i.name = @index)",
				"@table", table, "@index", index))
			{
				info.Exists = true;
				info.Name = (string)row[0];
				info.Clustered = Convert.ToInt32(row[1]) == 1;
				info.Unique = Convert.ToBoolean(row[2]);
				foreach (object[] key in WizardForm.Query(connection,
					"SELECT c.name, ic.is_descending_key FROM sys.index_columns ic JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id " +
					"WHERE ic.object_id = OBJECT_ID(@table) AND ic.index_id = @id AND ic.key_ordinal > 0 ORDER BY ic.key_ordinal",
					"@table", table, "@id", Convert.ToInt32(row[1])))
					info.Keys.Add(WizardForm.Quote((string)key[0]) + (Convert.ToBoolean(key[1]) ? " DESC" : string.Empty));
			}
			return info;
		}

		/// <summary>Rebuilds the index (or makes a clustered one) on the given data space.</summary>
		public string CreateScript(string qualifiedTable, string table, string partitionColumn, string dataSpace)
		{
			List<string> keys = new List<string>(Keys);
			if (keys.Count == 0 && partitionColumn != null)
				keys.Add(WizardForm.Quote(partitionColumn));
			if (keys.Count == 0)
				return "-- The table has no clustered index to move.";
			string name = Exists ? Name : "CIX_" + table + (partitionColumn == null ? string.Empty : "_" + partitionColumn);
			return string.Format("CREATE {0}{1} INDEX {2} ON {3} ({4}) WITH (DROP_EXISTING = {5}) ON {6};",
				Unique ? "UNIQUE " : string.Empty,
				Clustered ? "CLUSTERED" : "NONCLUSTERED",
				WizardForm.Quote(name), qualifiedTable, string.Join(", ", keys.ToArray()),
				Exists ? "ON" : "OFF", dataSpace);
		}
	}
}
