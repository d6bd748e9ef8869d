// Stand-in for the host IDE's SQL editor: the editor control (a syntax editor on a connection) and the SQL editor window.
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Quest.Toad.Db;
using Quest.Toad.Gui;

namespace Quest.Toad.Editor
{
	/// <summary>A SQL editor control: a syntax editor with the connection and database its text runs in.</summary>
	public class EditorControl : UserControl
	{
		private readonly SyntaxEditor _editor = new SyntaxEditor();
		private IConnection _connection;
		private string _selectedDatabase;

		/// <summary>Raised when text was loaded into the editor (LoadString or a file).</summary>
		public event EventHandler FileLoaded;


		public EditorControl()
		{
			_editor.Dock = DockStyle.Fill;
			Controls.Add(_editor);
			BarManager = new DevExpress.XtraBars.BarManager { Form = this };
			BarManager.Categories.Add("Edit");
			PopupMenu = new DevExpress.XtraBars.PopupMenu(BarManager);
			BarManager.SetPopupContextMenu(_editor, PopupMenu);
		}

		/// <summary>The syntax editor.</summary>
		[Browsable(false)]
		public SyntaxEditor Editor
		{
			get { return _editor; }
		}

		/// <summary>The editor window the control belongs to, if any.</summary>
		[DefaultValue(null)]
		public EditorForm EditorForm { get; set; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IConnection Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}

		/// <summary>The database the text runs in.</summary>
		[DefaultValue(null)]
		public string SelectedDatabase
		{
			get { return _selectedDatabase; }
			set { _selectedDatabase = value; }
		}

		[DefaultValue(false)]
		public bool ReadOnly
		{
			get { return _editor.Document.ReadOnly; }
			set { _editor.Document.ReadOnly = value; }
		}

		/// <summary>The encoding files are loaded and saved with; null for the default.</summary>
		[DefaultValue(null)]
		public Encoding Encoding { get; set; }

		/// <summary>The selected text; setting it replaces the selection (or inserts at the caret).</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SelectedText
		{
			get { return _editor.SelectedView.SelectedText; }
			set { _editor.SelectedView.InsertText(value ?? string.Empty); }
		}

		/// <summary>The bar manager and context menu of the editor (the menu shows on a right click in the text).</summary>
		[DefaultValue(null)]
		public DevExpress.XtraBars.BarManager BarManager { get; set; }

		[DefaultValue(null)]
		public DevExpress.XtraBars.PopupMenu PopupMenu { get; set; }

		public bool HighPerformanceMode { get; set; }
		public bool AutoList { get; set; }
		public bool HighlightDateRangeLabels { get; set; }
		public bool AllowBreakpoints { get; set; }

		/// <summary>Whether the text was changed since it was loaded.</summary>
		[Browsable(false)]
		public bool IsModified { get; set; }

		/// <summary>Replaces the text.</summary>
		public void LoadString(string text)
		{
			_editor.Text = text ?? string.Empty;
			IsModified = false;
			if (FileLoaded != null) FileLoaded(this, EventArgs.Empty);
		}

		/// <summary>Loads a file into the editor.</summary>
		public void LoadFile(string path)
		{
			LoadString(Encoding == null ? File.ReadAllText(path) : File.ReadAllText(path, Encoding));
		}

		/// <summary>The text to run: the selection, or all the text when nothing is selected.</summary>
		public string SendSql()
		{
			string selected = _editor.SelectedView.SelectedText;
			return string.IsNullOrEmpty(selected) ? _editor.Text : selected;
		}
	}

	/// <summary>The host's SQL editor window.</summary>
	public class EditorForm : DocumentForm, Quest.Toad.DatabaseBrowser.ISqlDocument
	{
		private readonly EditorControl _editorControl = new EditorControl();
		private readonly DataGridView _grid = new DataGridView();
		private readonly Label _status = new Label();

		public EditorForm()
		{
			_editorControl.Dock = DockStyle.Fill;
			_editorControl.EditorForm = this;
			Text = "SQL Editor";
			WindowState = FormWindowState.Maximized; // a document fills the host's document area
			_grid.Dock = DockStyle.Fill;
			_grid.ReadOnly = true;
			_grid.AllowUserToAddRows = false;
			_status.Dock = DockStyle.Bottom;
			_status.Height = 20;

			ToolStrip toolbar = new ToolStrip();
			toolbar.Items.Add("Run (F5)", null, delegate { ExecuteSqlScript(); });
			KeyPreview = true;
			KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.F5) ExecuteSqlScript(); };

			SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
			split.Panel1.Controls.Add(_editorControl);
			split.Panel2.Controls.Add(_grid);
			Controls.Add(split);
			Controls.Add(_status);
			Controls.Add(toolbar);
		}

		/// <summary>Opens a new, empty editor window on the current connection.</summary>
		public static EditorForm NewEditorForm()
		{
			EditorForm form = new EditorForm { Connection = Quest.Toad.Util.Global.CurrentConnection };
			Form main = Quest.Toad.Util.Global.MainForm;
			if (main != null && main.IsMdiContainer)
			{
				form.MdiParent = main;
			}
			form.Show();
			return form;
		}

		/// <summary>Opens a new editor window with the text.</summary>
		public static EditorForm NewEditorForm(string text)
		{
			EditorForm form = NewEditorForm();
			form.ReceiveSqlResetCursor(text);
			return form;
		}

		public EditorControl EditorControl
		{
			get { return _editorControl; }
		}

		public SyntaxEditor Editor
		{
			get { return _editorControl.Editor; }
		}

		public override IConnection Connection
		{
			get { return base.Connection; }
			set
			{
				base.Connection = value;
				_editorControl.Connection = value;
			}
		}

		public string SelectedDatabase
		{
			get { return _editorControl.SelectedDatabase; }
			set { _editorControl.SelectedDatabase = value; }
		}

		/// <summary>Whether the editor holds an object's database script (rather than the user's own SQL).</summary>
		public bool DatabaseScript { get; set; }

		/// <summary>Puts the text in the editor with the caret at its start.</summary>
		public void ReceiveSqlResetCursor(string text)
		{
			_editorControl.LoadString(text);
			Editor.Caret.Offset = 0;
		}

		/// <summary>
		/// Runs the text (or the selection), batch by batch, on a connection of its connection, in its database; shows the last
		/// result set, else the rows affected, or the error.
		/// </summary>
		public void ExecuteSqlScript()
		{
			Connection connection = Connection as Connection;
			if (connection == null) return;
			DataTable last = null;
			int affected = 0;
			IDbConnection db = connection.Db();
			try
			{
				if (!string.IsNullOrEmpty(SelectedDatabase)) connection.ChangeSchema(db, SelectedDatabase);
				foreach (string batch in ScriptEngine.Batches(_editorControl.SendSql(), connection.BatchTerminator))
				{
					using (IDbCommand command = connection.CreateCommand(db, batch))
					{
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
				connection.Release(db);
			}
		}

		public override bool CanCopy { get { return true; } }
		public override bool CanPaste { get { return true; } }
		public override bool IsModified { get { return _editorControl.IsModified; } }
		public override void DoCopy() { Editor.SelectedView.CopyToClipboard(); }
		public override void DoPaste() { Editor.SelectedView.PasteFromClipboard(); }
	}
}

namespace Quest.Toad.Editor
{
	/// <summary>The editor's syntax languages, by key, and the word lists (lexical patterns) of each database type's SQL language.</summary>
	public static class EditorLanguages
	{
		private static readonly System.Collections.Generic.Dictionary<string, SyntaxLanguage> s_languages = new System.Collections.Generic.Dictionary<string, SyntaxLanguage>(StringComparer.OrdinalIgnoreCase);
		private static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> s_patterns = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>(StringComparer.OrdinalIgnoreCase);
		private static bool s_sqlServerLoaded;

		/// <summary>The T-SQL reserved keywords: the "ReservedWordKey" group of the SQL Server language.</summary>
		internal const string SqlServerReservedWords = "ADD,ALL,ALTER,AND,ANY,AS,ASC,AUTHORIZATION,BACKUP,BEGIN,BETWEEN,BREAK,BROWSE,BULK,BY,CASCADE,CASE,CHECK,CHECKPOINT,CLOSE,CLUSTERED,COALESCE,COLLATE,COLUMN,COMMIT,COMPUTE,CONSTRAINT,CONTAINS,CONTAINSTABLE,CONTINUE,CONVERT,CREATE,CROSS,CURRENT,CURRENT_DATE,CURRENT_TIME,CURRENT_TIMESTAMP,CURRENT_USER,CURSOR,DATABASE,DBCC,DEALLOCATE,DECLARE,DEFAULT,DELETE,DENY,DESC,DISK,DISTINCT,DISTRIBUTED,DOUBLE,DROP,DUMP,ELSE,END,ERRLVL,ESCAPE,EXCEPT,EXEC,EXECUTE,EXISTS,EXIT,EXTERNAL,FETCH,FILE,FILLFACTOR,FOR,FOREIGN,FREETEXT,FREETEXTTABLE,FROM,FULL,FUNCTION,GOTO,GRANT,GROUP,HAVING,HOLDLOCK,IDENTITY,IDENTITY_INSERT,IDENTITYCOL,IF,IN,INDEX,INNER,INSERT,INTERSECT,INTO,IS,JOIN,KEY,KILL,LEFT,LIKE,LINENO,LOAD,MERGE,NATIONAL,NOCHECK,NONCLUSTERED,NOT,NULL,NULLIF,OF,OFF,OFFSETS,ON,OPEN,OPENDATASOURCE,OPENQUERY,OPENROWSET,OPENXML,OPTION,OR,ORDER,OUTER,OVER,PERCENT,PIVOT,PLAN,PRECISION,PRIMARY,PRINT,PROC,PROCEDURE,PUBLIC,RAISERROR,READ,READTEXT,RECONFIGURE,REFERENCES,REPLICATION,RESTORE,RESTRICT,RETURN,REVERT,REVOKE,RIGHT,ROLLBACK,ROWCOUNT,ROWGUIDCOL,RULE,SAVE,SCHEMA,SECURITYAUDIT,SELECT,SEMANTICKEYPHRASETABLE,SEMANTICSIMILARITYDETAILSTABLE,SEMANTICSIMILARITYTABLE,SESSION_USER,SET,SETUSER,SHUTDOWN,SOME,STATISTICS,SYSTEM_USER,TABLE,TABLESAMPLE,TEXTSIZE,THEN,TO,TOP,TRAN,TRANSACTION,TRIGGER,TRUNCATE,TRY_CONVERT,TSEQUAL,UNION,UNIQUE,UNPIVOT,UPDATE,UPDATETEXT,USE,USER,VALUES,VARYING,VIEW,WAITFOR,WHEN,WHERE,WHILE,WITH,WITHIN GROUP,WRITETEXT";

		/// <summary>The language of a key ("XML", "VBScript"...), made once.</summary>
		public static SyntaxLanguage LanguageForKey(string key)
		{
			lock (s_languages)
			{
				SyntaxLanguage language;
				if (!s_languages.TryGetValue(key, out language))
				{
					language = new SyntaxLanguage(key);
					s_languages[key] = language;
				}
				return language;
			}
		}

		/// <summary>The language of the SQL editor.</summary>
		public static SyntaxLanguage GetDefaultLanguage()
		{
			return LanguageForKey("SQL");
		}

		/// <summary>Adds words to a pattern group of a database type's language.</summary>
		public static void RegisterLexicalPatterns(string connectionType, string patternGroup, System.Collections.Generic.IEnumerable<string> words)
		{
			lock (s_patterns)
			{
				string key = connectionType + "/" + patternGroup;
				System.Collections.Generic.List<string> list;
				if (!s_patterns.TryGetValue(key, out list))
				{
					list = new System.Collections.Generic.List<string>();
					s_patterns[key] = list;
				}
				list.AddRange(words);
			}
		}

		/// <summary>The words of a pattern group of the connection's language.</summary>
		public static System.Collections.Generic.IEnumerable<string> GetLexicalPatterns(IConnection connection, string patternGroup)
		{
			lock (s_patterns)
			{
				if (!s_sqlServerLoaded)
				{
					// The SQL Server language (on SQL Server and on Azure) is loaded when it is first asked for.
					s_sqlServerLoaded = true;
					RegisterLexicalPatterns(WellKnown.SqlServer, "ReservedWordKey", SqlServerReservedWords.Split(','));
					RegisterLexicalPatterns(WellKnown.SqlAzure, "ReservedWordKey", SqlServerReservedWords.Split(','));
				}
				System.Collections.Generic.List<string> list;
				string type = connection == null ? string.Empty : connection.Type;
				return s_patterns.TryGetValue(type + "/" + patternGroup, out list) ? list.ToArray() : new string[0];
			}
		}
	}
}

namespace Quest.Toad.Editor
{
	/// <summary>The SQL editor's settings.</summary>
	public class EditorSettings
	{
		private static readonly EditorSettings s_instance = new EditorSettings();

		public EditorSettings()
		{
			ParameterPrefix = ":";
			ParameterSuffix = string.Empty;
			ParameterEscape = string.Empty;
		}

		public static EditorSettings Instance
		{
			get { return s_instance; }
		}

		/// <summary>The characters that start, end and escape a bind parameter in scripts.</summary>
		public string ParameterPrefix { get; set; }
		public string ParameterSuffix { get; set; }
		public string ParameterEscape { get; set; }
	}
}

namespace Quest.Toad.Editor
{
	/// <summary>The editor's code templates (the text new objects start with), by name.</summary>
	public static class EditorTemplates
	{
		private static readonly System.Collections.Generic.Dictionary<string, string> s_templates = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Adds or replaces a template.</summary>
		public static void SetCodeTemplate(string name, string code)
		{
			lock (s_templates) s_templates[name] = code;
		}

		/// <summary>The template's code, or null when there is none.</summary>
		public static string GetCodeTemplate(string name)
		{
			lock (s_templates)
			{
				string code;
				return name != null && s_templates.TryGetValue(name, out code) ? code : null;
			}
		}
	}
}
