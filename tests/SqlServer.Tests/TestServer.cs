using System;
using System.Collections.Generic;
using System.IO;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Map;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Tests
{
	/// <summary>
	/// The SQL Server stand-in (stubs/TdsServer) inside the test's process, on a free port of this machine. It answers from
	/// the answer texts given (each an answer file's text, in the format described in stubs/TdsServer/Program.cs, searched in
	/// the order given), then from the connect's answers (stubs/TdsServer/Answers). Each test starts its own; Dispose stops it.
	/// </summary>
	internal sealed class TestServer : IDisposable
	{
		private static readonly HashSet<int> s_ports = new HashSet<int>();
		private readonly TdsServer.Server _server = Started();
		private readonly List<string> _statements = new List<string>();
		private readonly StringWriter _log = new StringWriter();
		private readonly MainWindow _main;

		public TestServer(params string[] answers)
		{
			// Messages that an earlier test's windows left in the queue are handled first: under Mono one of them can end this test's dialog.
			System.Windows.Forms.Application.DoEvents();
			// As on the host's UI thread: the plug-in's work on other threads hands its results to this thread, through the host's
			// main window (one of the test's own, or a hidden one) and the thread's context, and they are taken when it pumps.
			System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
			if (Global.MainForm == null || Global.MainForm.IsDisposed)
			{
				Global.MainForm = _main = new MainWindow();
				_main.Handle.ToInt64(); // its handle made: other threads hand it work
			}
			for (int i = 0; i < answers.Length; i++) _server.Answers.Add(new TdsServer.Answer("answer " + (i + 1), answers[i]));
			string folder = Path.GetDirectoryName(new Uri(typeof(TdsServer.Server).Assembly.CodeBase).LocalPath);
			_server.Folders.Add(Path.Combine(folder, "Answers"));
			_server.Received += text => { lock (_statements) _statements.Add(text); };
			_server.Output = _log;
		}

		// A server started on a port that no earlier server of the run had: the plug-in's caches and SqlClient's pools know a server by its address.
		private static TdsServer.Server Started()
		{
			List<TdsServer.Server> taken = new List<TdsServer.Server>();
			while (true)
			{
				TdsServer.Server server = new TdsServer.Server(0);
				server.Start();
				lock (s_ports)
				{
					if (s_ports.Add(server.Port))
					{
						taken.ForEach(t => t.Dispose());
						return server;
					}
				}
				taken.Add(server);
			}
		}

		/// <summary>The texts of the requests the server got so far, in order (as the answers' expressions see them).</summary>
		public string[] Statements
		{
			get { lock (_statements) return _statements.ToArray(); }
		}

		/// <summary>What the server wrote: its logins ("-- spid: login user (application) to database"), requests and mistakes in answers.</summary>
		public string Log
		{
			get { lock (_log) return _log.ToString(); }
		}

		/// <summary>Connect options for the server, as the host's connect dialog gives them (SQL Server authentication).</summary>
		public SqlServerConnectMediator Options(string database = null)
		{
			return new SqlServerConnectMediator { FullInstanceName = "localhost," + _server.Port, UserName = "tester", Password = Encryption.Encrypt("secret"), Database = database };
		}

		/// <summary>
		/// A connection made and connected through the provider, as the host does, in the full edition: the test loads the
		/// edition's entry itself. (Tests that unload it run in the Edition collection, apart from the others.)
		/// </summary>
		public SqlServerConnection Connect(string database = null)
		{
			MapResolver.Load(new[] { "Feature:FullSqlServer" });
			SqlServerConnection connection = StartTests.Provider.CreateConnection(Options(database));
			connection.Connect();
			return connection;
		}

		public void Dispose()
		{
			if (_main != null)
			{
				if (Global.MainForm == _main) Global.MainForm = null;
				_main.Dispose();
			}
			_server.Dispose();
			// The test's garbage is finalized now, while this thread waits: Mono's drawing library frees fonts on the finalizer's
			// thread, which isn't safe beside this thread's drawing.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// Pooled connections to this server are dead now: a later server on the same port must not be handed them.
			System.Data.SqlClient.SqlConnection.ClearAllPools();
		}
	}
}
