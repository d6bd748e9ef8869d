// Stand-in for the host's application-wide services: strings, main window, connections, settings, paths.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Quest.Toad.Db;

namespace Quest.Toad.Util
{
	/// <summary>
	/// The application's main window: an MDI container for documents (editors, browsers) and a
	/// set of tool windows found by type or by id.
	/// </summary>
	public class MainWindow : Form
	{
		private readonly Dictionary<Type, Control> toolWindows = new Dictionary<Type, Control>();
		private readonly Dictionary<Guid, Control> toolWindowsById = new Dictionary<Guid, Control>();

		public MainWindow() { IsMdiContainer = true; }

		/// <summary>Raised when a file is to be opened; the host decides how to show it.</summary>
		public event EventHandler<OpenFileEventArgs> FileOpening;

		/// <summary>The document with the focus; setting it activates the document.</summary>
		public Form ActiveDocument
		{
			get { return ActiveMdiChild; }
			set { if (value != null) { if (value.MdiParent == null) AddDocument(value); value.Activate(); } }
		}

		public void AddDocument(Form document)
		{
			document.MdiParent = this;
			document.Show();
		}

		/// <summary>Registers a tool window under its type and an id.</summary>
		public void AddToolWin(Guid id, Control toolWindow)
		{
			toolWindows[toolWindow.GetType()] = toolWindow;
			toolWindowsById[id] = toolWindow;
		}

		/// <summary>The open tool window of the type, or null.</summary>
		public Control FindOpenedToolWin(Type type)
		{
			Control toolWindow;
			return toolWindows.TryGetValue(type, out toolWindow) && !toolWindow.IsDisposed ? toolWindow : null;
		}

		/// <summary>The tool window of the type; when create is set one is made (with its parameterless constructor) and docked at the window's foot.</summary>
		public Control GetToolWin(Type type, bool create)
		{
			return GetToolWin(type, create, false);
		}

		public Control GetToolWin(Type type, bool create, bool show)
		{
			Control toolWindow = FindOpenedToolWin(type);
			if (toolWindow == null && create)
			{
				toolWindow = (Control)Activator.CreateInstance(type);
				toolWindows[type] = toolWindow;
				toolWindow.Dock = DockStyle.Bottom;
				Controls.Add(toolWindow);
			}
			if (toolWindow != null && show) toolWindow.Show();
			return toolWindow;
		}

		public void ShowToolWin(Guid id, bool show, bool activate)
		{
			Control toolWindow;
			if (!toolWindowsById.TryGetValue(id, out toolWindow)) return;
			toolWindow.Visible = show;
			if (activate) toolWindow.Focus();
		}

		public void OpenFile(string fileName, object parameters)
		{
			FileOpening?.Invoke(this, new OpenFileEventArgs(fileName, parameters));
		}
	}

	public class OpenFileEventArgs : EventArgs
	{
		public OpenFileEventArgs(string fileName, object parameters) { FileName = fileName; Parameters = parameters; }
		public string FileName { get; private set; }
		public object Parameters { get; private set; }
	}

	public enum EventlogEntryType { Output, Information, Warning, Error }

	/// <summary>The output window's panes an event log entry can go to.</summary>
	public enum OutputPane { Messages }

	/// <summary>The application's log of events shown to the user.</summary>
	public class EventLog
	{
		public event EventHandler<EventLogEntryArgs> EntryWritten;

		public void WriteEntry(object source, EventlogEntryType type, string title, string message, params object[] details)
		{
			Trace.WriteLine(string.Format("[{0}] {1}: {2}", type, title, message));
			EntryWritten?.Invoke(source, new EventLogEntryArgs(type, title, message));
		}
	}

	public class EventLogEntryArgs : EventArgs
	{
		public EventLogEntryArgs(EventlogEntryType type, string title, string message) { Type = type; Title = title; Message = message; }
		public EventlogEntryType Type { get; private set; }
		public string Title { get; private set; }
		public string Message { get; private set; }
	}

	/// <summary>Loads plug-in assemblies by name from the application directory.</summary>
	public class AssemblyLoader
	{
		public Assembly GetAssembly(string name, bool throwOnError)
		{
			try
			{
				string path = Path.Combine(Global.ApplicationDirectory, name);
				if (File.Exists(path)) return Assembly.LoadFrom(path);
				return Assembly.Load(Path.GetFileNameWithoutExtension(name));
			}
			catch (Exception)
			{
				if (throwOnError) throw;
				return null;
			}
		}
	}

	/// <summary>Application-wide services.</summary>
	public static class Global
	{
		private static readonly Dictionary<string, string> translations = new Dictionary<string, string>();
		private static string applicationDirectory;
		private static string applicationDataDirectory;

		private static string applicationName;
		private static string applicationTitle;

		/// <summary>The application's name; the entry program's product name unless the host sets it.</summary>
		public static string ApplicationName
		{
			get { return applicationName ?? (applicationName = Application.ProductName); }
			set { applicationName = value; }
		}

		public static string ApplicationTitle
		{
			get { return applicationTitle ?? ApplicationName; }
			set { applicationTitle = value; }
		}
		public static bool IsBeta { get; set; }
		public static bool BatchMode { get; set; }
		public static bool InDesignMode { get; set; }
		public static int ApplicationEventsCycleWaitInterval { get; set; } = 50;
		public static Quest.Toad.Settings.ToadSettings Settings { get; } = new Quest.Toad.Settings.ToadSettings();
		public static EventLog EventLog { get; } = new EventLog();
		public static AssemblyLoader AssemblyLoader { get; } = new AssemblyLoader();
		public static StringDictionary CommandLineArguments { get; } = new StringDictionary();
		private static ImageList imageList;
		/// <summary>The application's small image list: the shared one every Trl image index refers to, unless the host sets another.</summary>
		public static ImageList ImageList
		{
			get { return imageList ?? Quest.Toad.Controls.GlobalImageListManager.ImageList; }
			set { imageList = value; }
		}
		/// <summary>The main window; set by the host at start.</summary>
		public static MainWindow MainForm { get; set; }
		/// <summary>The connection of the active window.</summary>
		public static IConnection CurrentConnection { get; set; }
		public static ConnectionCollection Connections { get; } = new ConnectionCollection();
		/// <summary>The tree of saved connections.</summary>
		public static Quest.Toad.ConnectionManager.ConnectionHierarchy ConnHierarchy { get { return Quest.Toad.ConnectionManager.ConnectionHierarchy.Instance; } }

		public static string ApplicationDirectory
		{
			get { return applicationDirectory ?? (applicationDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/')); }
			set { applicationDirectory = value; }
		}

		public static string ApplicationDataDirectory
		{
			get
			{
				if (applicationDataDirectory == null)
				{
					applicationDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName) + Path.DirectorySeparatorChar;
				}
				return applicationDataDirectory;
			}
			set { applicationDataDirectory = value; }
		}

		public static event EventHandler<EventLogEntryArgs> StatusMessage;

		/// <summary>Adds a translation of a key for a type.</summary>
		public static void AddTranslation(Type type, string key, string text)
		{
			lock (translations) translations[(type == null ? string.Empty : type.FullName) + "|" + key] = text;
		}

		/// <summary>The translation of the key for the type, or the key itself when there is none; formatted with the arguments.</summary>
		public static string GetString(Type type, string key, params object[] args)
		{
			string text;
			lock (translations)
			{
				if (key == null || !translations.TryGetValue((type == null ? string.Empty : type.FullName) + "|" + key, out text))
					text = key;
			}
			if (text != null && args != null && args.Length > 0) text = string.Format(text, args);
			return text;
		}

		/// <summary>Like GetString, for a key that is an underscore and a name: with no translation, the name itself.</summary>
		public static string GetStringForce(Type type, string key, params object[] args)
		{
			lock (translations)
			{
				if (key != null && key.StartsWith("_") && !translations.ContainsKey((type == null ? string.Empty : type.FullName) + "|" + key)) key = key.Substring(1);
			}
			return GetString(type, key, args);
		}

		public static bool InvokeRequired { get { Form f = MainForm; return f != null && f.IsHandleCreated && f.InvokeRequired; } }

		public static object Invoke(Delegate method, params object[] args)
		{
			Form f = MainForm;
			if (f != null && f.IsHandleCreated && f.InvokeRequired) return f.Invoke(method, args);
			return method.DynamicInvoke(args);
		}

		public static object Invoke(Action action) { return Invoke((Delegate)action); }

		public static IAsyncResult BeginInvoke(Delegate method, params object[] args)
		{
			Form f = MainForm;
			if (f != null && f.IsHandleCreated) return f.BeginInvoke(method, args);
			method.DynamicInvoke(args);
			return null;
		}

		public static IAsyncResult BeginInvoke(Action action) { return BeginInvoke((Delegate)action); }

		public static void DisplayStatusMessage(string message) { DisplayStatusMessage(0, message); }

		public static void DisplayStatusMessage(int timeout, string message)
		{
			StatusMessage?.Invoke(null, new EventLogEntryArgs(EventlogEntryType.Information, null, message));
		}

		/// <summary>The file a layout of the given name is saved to.</summary>
		public static string LayoutFile(string name)
		{
			string dir = Path.Combine(ApplicationDataDirectory, "Layouts");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		/// <summary>Collapses runs of white space to single spaces.</summary>
		public static string SimplifyWhitespace(string text)
		{
			return text == null ? null : Regex.Replace(text, @"\s+", " ").Trim();
		}

		public static string FormatXml(string xml)
		{
			if (string.IsNullOrEmpty(xml)) return xml;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			StringBuilder sb = new StringBuilder();
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
				doc.Save(w);
			return sb.ToString();
		}

		public static bool IsDbTypeStringType(DbType type)
		{
			switch (type)
			{
				case DbType.String:
				case DbType.StringFixedLength:
				case DbType.AnsiString:
				case DbType.AnsiStringFixedLength:
				case DbType.Xml:
					return true;
				default:
					return false;
			}
		}

		/// <summary>Writes each parameter's value into the text in place of its ":name" marker, as a literal.</summary>
		public static string SubstituteParameters(string sql, IDataParameter[] parameters)
		{
			if (parameters == null) return sql;
			foreach (IDataParameter parameter in parameters.OrderByDescending(x => x.ParameterName.Length))
			{
				object value = parameter.Value;
				string literal = value == null || value is DBNull ? "NULL"
					: (value is string || value is DateTime || value is Guid || IsDbTypeStringType(parameter.DbType)) ? "'" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture).Replace("'", "''") + "'"
					: Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
				sql = Regex.Replace(sql, @"(?<![:\w]):" + Regex.Escape(parameter.ParameterName.TrimStart('@', ':')) + @"\b", literal.Replace("$", "$$"));
			}
			return sql;
		}

		/// <summary>The parameters a statement names (":name" markers), made by the connection.</summary>
		public static object[] StatementParameters(Connection connection, string sql)
		{
			if (string.IsNullOrEmpty(sql)) return null;
			List<object> result = new List<object>();
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (Match match in Regex.Matches(sql, @"(?<![:\w]):([A-Za-z_]\w*)"))
			{
				if (!seen.Add(match.Groups[1].Value)) continue;
				IDataParameter parameter = connection.CreateParameter(null, null);
				parameter.ParameterName = connection.ParameterMarker + match.Groups[1].Value;
				result.Add(parameter);
			}
			return result.Count == 0 ? null : result.ToArray();
		}
	}
}
