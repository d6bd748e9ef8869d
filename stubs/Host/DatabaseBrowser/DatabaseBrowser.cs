// Stand-in for the host IDE's database browser pieces a plug-in uses: the object palette, object viewer windows, browser settings and script output actions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Editor;
using Quest.Toad.Gui;
using Quest.Toad.Trl;

namespace Quest.Toad.DatabaseBrowser
{
	/// <summary>The database browser's settings.</summary>
	public class BrowserSettings
	{
		private static readonly BrowserSettings s_instance = new BrowserSettings();
		private readonly Dictionary<string, List<TrlExtraColumn>> _extraColumns = new Dictionary<string, List<TrlExtraColumn>>();

		public static BrowserSettings Instance
		{
			get { return s_instance; }
		}

		/// <summary>Whether generated SQL is formatted before it is shown.</summary>
		public bool AutoFormatGeneratedSQL { get; set; }

		/// <summary>The extra columns the user chose for lists of the given Trl type.</summary>
		public List<TrlExtraColumn> GetExtraColumns(object trlType, bool create)
		{
			string key = trlType == null ? string.Empty : trlType.ToString();
			List<TrlExtraColumn> columns;
			if (!_extraColumns.TryGetValue(key, out columns) && create)
			{
				columns = new List<TrlExtraColumn>();
				_extraColumns[key] = columns;
			}
			return columns;
		}
	}

	/// <summary>Generates DML statements for table Trls into a buffer.</summary>
	public static class BrowserCallbackActions
	{
		private static void Generate(StringBuilder buffer, ITrl[] trls, Func<string, string> statement)
		{
			if (buffer == null || trls == null) return;
			foreach (ITrl trl in trls)
			{
				if (trl == null) continue;
				string name = string.IsNullOrEmpty(trl.Parser.Schema) ? trl.Name : trl.Parser.Schema + "." + trl.Name;
				buffer.AppendLine(statement(name));
			}
		}

		public static void GenerateInsertStatement(StringBuilder buffer, ITrl[] trls)
		{
			Generate(buffer, trls, name => "INSERT INTO " + name + " VALUES ()");
		}

		public static void GenerateUpdateStatement(StringBuilder buffer, ITrl[] trls)
		{
			Generate(buffer, trls, name => "UPDATE " + name + " SET ");
		}

		public static void GenerateDeleteStatement(StringBuilder buffer, ITrl[] trls)
		{
			Generate(buffer, trls, name => "DELETE FROM " + name);
		}

		/// <summary>Sends the script to a document: an editor (appended or replacing), or a new editor.</summary>
		public static void SendSqlTo(object document, StringBuilder script, ITrl trl, bool append)
		{
			EditorForm editor = document as EditorForm;
			if (editor == null)
			{
				editor = EditorForm.NewEditorForm();
				if (trl != null) editor.Connection = trl.Connection;
			}
			if (append)
			{
				editor.Editor.Document.AppendText(script.ToString());
			}
			else
			{
				editor.ReceiveSqlResetCursor(script.ToString());
			}
		}
	}

	/// <summary>A toolbar button whose click generates a script for the selected Trls (to the output the user last chose).</summary>
	public class BrowserActionDropDown : BarButtonItem
	{
		public delegate void GenerateScriptDelegate(object sender, ITrl[] trls);

		private readonly UIActionEntry _entry;
		private readonly GenerateScriptDelegate _generate;

		public BrowserActionDropDown(UIActionEntry entry, BarManager manager, string caption, GenerateScriptDelegate generate)
		{
			_entry = entry;
			_generate = generate;
			Caption = caption;
			if (manager != null) Manager = manager;
			ItemClick += delegate
			{
				if (_generate != null) _generate(_entry, _entry == null ? new ITrl[0] : _entry.UIInvocationPoint.GetDataTrls());
			};
		}

		/// <summary>The editor window scripts are appended to: the active editor, if any.</summary>
		public static EditorForm FindEditorToAppend()
		{
			Form main = Quest.Toad.Util.Global.MainForm;
			EditorForm active = main == null ? null : main.ActiveMdiChild as EditorForm;
			if (active != null) return active;
			foreach (Form form in Application.OpenForms)
			{
				EditorForm editor = form as EditorForm;
				if (editor != null) return editor;
			}
			return null;
		}
	}

	/// <summary>Lists the columns (fields) of an object in the object palette.</summary>
	public class ColumnListController
	{
		private readonly List<ColumnDefinition> _columns = new List<ColumnDefinition>();
		private readonly List<PaletteNode> _nodes = new List<PaletteNode>();

		public sealed class ColumnDefinition
		{
			public ColumnDefinition(string name, string caption, bool visible)
			{
				Name = name;
				Caption = caption;
				Visible = visible;
			}

			public string Name { get; private set; }
			public string Caption { get; private set; }
			public bool Visible { get; set; }
		}

		public sealed class PaletteNode
		{
			public PaletteNode(object[] values, int imageIndex, string description, ITrl trl)
			{
				Values = values;
				ImageIndex = imageIndex;
				Description = description;
				Trl = trl;
			}

			public object[] Values { get; private set; }
			public int ImageIndex { get; private set; }
			public string Description { get; private set; }
			public ITrl Trl { get; private set; }
		}

		public IList<ColumnDefinition> Columns
		{
			get { return _columns; }
		}

		public IList<PaletteNode> Nodes
		{
			get { return _nodes; }
		}

		/// <summary>Defines the columns for the object's fields (AddColumn).</summary>
		protected virtual void FillColumnList(ITrl trl)
		{
		}

		/// <summary>Adds a line per field of the object (AddNode).</summary>
		protected virtual void FillFields(ITrl parentTrl, ITrl trl)
		{
		}

		protected void AddColumn(string name, string caption, bool visible)
		{
			_columns.Add(new ColumnDefinition(name, caption, visible));
		}

		protected void AddNode(object[] values, int imageIndex, string description)
		{
			AddNode(values, imageIndex, description, null);
		}

		/// <summary>Adds a line for the field's Trl; its description is the Trl's name.</summary>
		protected void AddNode(object[] values, int imageIndex, ITrl trl)
		{
			AddNode(values, imageIndex, trl == null ? null : trl.Name, trl);
		}

		protected void AddNode(object[] values, int imageIndex, string description, ITrl trl)
		{
			_nodes.Add(new PaletteNode(values, imageIndex, description, trl));
		}

		/// <summary>Fills the columns and the lines of the fields of an object.</summary>
		public void Fill(ITrl parentTrl, IEnumerable<ITrl> fields)
		{
			_columns.Clear();
			_nodes.Clear();
			FillColumnList(parentTrl);
			foreach (ITrl field in fields)
			{
				FillFields(parentTrl, field);
			}
		}
	}

	/// <summary>A window that shows an object view (a Trl's view, or the views of its categories) outside the browser.</summary>
	public class ObjectViewerForm : Form
	{
		private bool _canHandleConnection = true;

		public ObjectViewerForm()
		{
			StartPosition = FormStartPosition.CenterParent;
			Size = new System.Drawing.Size(640, 480);
		}

		/// <summary>Whether the window follows a change of the current connection.</summary>
		public void SetCanHandleConnection(bool canHandle)
		{
			_canHandleConnection = canHandle;
		}

		public bool CanHandleConnection
		{
			get { return _canHandleConnection; }
		}
	}

	/// <summary>The object palette: the columns (fields) of the selected object, for dragging into the editor.</summary>
	public class ObjectPaletteControl : UserControl
	{
		private static ObjectPaletteControl s_active;
		private ITrl _activeTrl;

		public ObjectPaletteControl()
		{
			s_active = this;
		}

		/// <summary>The palette last shown.</summary>
		public static ObjectPaletteControl ActivePalette
		{
			get { return s_active; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IConnection Connection { get; set; }

		/// <summary>The schema the palette lists objects of.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CurrentSchema { get; set; }

		/// <summary>The location of the object shown last.</summary>
		[Browsable(false)]
		public string LastLocation
		{
			get { return _activeTrl == null ? null : _activeTrl.Location; }
		}

		/// <summary>Raised when the browsers should read their object lists again.</summary>
		public static event EventHandler RefreshLeftRequested;

		/// <summary>Asks the browsers to read their object lists (the left-hand tree) again.</summary>
		public static void RefreshLeft()
		{
			EventHandler handler = RefreshLeftRequested;
			if (handler != null) handler(null, EventArgs.Empty);
		}

		/// <summary>Shows the object.</summary>
		public void SetActiveTrl(ITrl trl)
		{
			_activeTrl = trl;
			if (trl != null)
			{
				Connection = trl.Connection;
				CurrentSchema = trl.Parser.Schema;
			}
		}

		/// <summary>Opens the view of the first Trl in its own window; a Trl of categories gets a tab per category, each showing its view.</summary>
		public static ObjectViewerForm OpenExternalNorlera(object sender, ITrl[] trls, string caption, int imageIndex)
		{
			ObjectViewerForm form = new ObjectViewerForm();
			ITrl trl = trls != null && trls.Length > 0 ? trls[0] : null;
			ShowTrl show = trl as ShowTrl;
			form.Text = string.IsNullOrEmpty(caption) && trl != null ? trl.Description : caption;
			if (imageIndex >= 0 && imageIndex < Quest.Toad.Controls.GlobalImageListManager.ImageList.Images.Count)
			{
				System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[imageIndex]);
				form.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
			}
			form.Show(); // the views are laid out at the window's size
			if (show != null)
			{
				Control view = show.Show(null);
				if (view != null)
				{
					view.Dock = DockStyle.Fill;
					form.Controls.Add(view);
				}
			}
			else if (trl is ITrlList)
			{
				TabControl tabs = new TabControl { Dock = DockStyle.Fill };
				form.Controls.Add(tabs);
				foreach (ITrl category in trl.GetTrls())
				{
					ITrlShow categoryShow = category as ITrlShow;
					Control view = categoryShow == null ? null : categoryShow.Show(null);
					if (view == null) continue;
					view.Dock = DockStyle.Fill;
					TabPage page = new TabPage(category.Description);
					tabs.TabPages.Add(page);
					page.Controls.Add(view);
				}
			}
			return form;
		}
	}

	/// <summary>The database browser window: the object tree and the object palette.</summary>
	public class DatabaseBrowserForm : DocumentForm
	{
		private readonly ObjectPaletteControl _palette = new ObjectPaletteControl();

		public ObjectPaletteControl ObjectPalette
		{
			get { return _palette; }
		}
	}
}
