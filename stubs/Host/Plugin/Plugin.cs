// Stand-in for the host IDE's plug-in services: worker threads, the current connection and opening scripts in the editor.
using System;
using System.Globalization;
using System.Threading;
using Quest.Toad.Db;
using Quest.Toad.Editor;

namespace Quest.Toad.Plugin
{
	/// <summary>Services the host gives plug-ins.</summary>
	public static class Plugin
	{
		/// <summary>A background thread (not started) that runs with the UI culture of the application.</summary>
		public static Thread CreateThread(ThreadStart start)
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
			Thread thread = new Thread(start);
			thread.IsBackground = true;
			thread.CurrentCulture = culture;
			thread.CurrentUICulture = uiCulture;
			return thread;
		}

		/// <summary>The connection of the active document.</summary>
		public static IConnection CurrentConnection
		{
			get { return Quest.Toad.Util.Global.CurrentConnection; }
		}

		/// <summary>Opens a new SQL editor with the script, on the connection.</summary>
		public static EditorForm OpenScriptInEditor(string script, IConnection connection)
		{
			EditorForm form = EditorForm.NewEditorForm();
			form.Connection = connection;
			form.ReceiveSqlResetCursor(script);
			return form;
		}
	}
}
