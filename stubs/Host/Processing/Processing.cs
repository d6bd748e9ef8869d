// Stand-in for the host's processing helpers: busy cursor, locks, background tasks and the script engine.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quest.Toad.Db;

namespace Quest.Toad.Processing
{
	/// <summary>Shows the wait cursor while alive.</summary>
	public sealed class Busy : IDisposable
	{
		private readonly Cursor previous;

		public Busy()
		{
			previous = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
		}

		public void Dispose() { Cursor.Current = previous; }
	}

	/// <summary>Locks an object across calls.</summary>
	public static class Lock
	{
		public static void Acquire(object obj) { Monitor.Enter(obj); }
		public static bool Acquire(object obj, int timeout) { return Monitor.TryEnter(obj, timeout); }
		public static void Release(object obj) { if (Monitor.IsEntered(obj)) Monitor.Exit(obj); }
	}

	/// <summary>Work the host shows in its task list while it runs.</summary>
	public interface IBackgroundTask
	{
		string Description { get; }
		bool CanCancel { get; }
		int TotalSteps { get; }
		int FinishedSteps { get; }
		bool Processing { get; }
	}

	/// <summary>Shows a background task in the host's task list while alive.</summary>
	public sealed class BackgroundProcess : IDisposable
	{
		private static readonly List<IBackgroundTask> running = new List<IBackgroundTask>();
		private IBackgroundTask task;

		public BackgroundProcess(IBackgroundTask task)
		{
			this.task = task;
			lock (running) running.Add(task);
			Changed?.Invoke(null, EventArgs.Empty);
		}

		/// <summary>The tasks now running.</summary>
		public static IList<IBackgroundTask> Running { get { lock (running) return running.ToArray(); } }

		public static event EventHandler Changed;

		public void Dispose()
		{
			if (task == null) return;
			lock (running) running.Remove(task);
			task = null;
			Changed?.Invoke(null, EventArgs.Empty);
		}
	}

	/// <summary>A background task whose progress is set by its owner.</summary>
	public class SimpleBackgroundTask : IBackgroundTask, IDisposable
	{
		/// <summary>Set when the user cancels the task.</summary>
		public bool Cancelled { get; set; }
		/// <summary>Asks the task to stop: sets Cancelled, which the task's work checks.</summary>
		public virtual void Cancel() { Cancelled = true; }
		public virtual void Dispose() { Processing = false; }

		public SimpleBackgroundTask(string description) { Description = description; }
		public SimpleBackgroundTask(string description, int totalSteps) : this(description) { TotalSteps = totalSteps; }

		public virtual string Description { get; set; }
		public virtual int TotalSteps { get; set; }
		public virtual int FinishedSteps { get; set; }
		public virtual bool CanCancel { get; set; }
		public virtual bool Processing { get; set; }
	}

	/// <summary>Runs a script engine's work for a form and reports when it ends.</summary>
	public class ScriptEngineManager : IDisposable
	{
		private readonly List<ScriptEngine> engines = new List<ScriptEngine>();

		public ScriptEngineManager(IHasConnection owner) { Owner = owner; }
		public IHasConnection Owner { get; private set; }

		/// <summary>An engine on a connection of its own, for work off the owner's thread.</summary>
		public ScriptEngine CreateScriptEngine()
		{
			Connection connection = (Connection)Owner.Connection;
			ScriptEngine engine = new ScriptEngine(connection, connection.Db(ConnectionType.ThreadSafe));
			lock (engines) engines.Add(engine);
			return engine;
		}

		public void ReleaseEngine(ScriptEngine engine)
		{
			if (engine == null) return;
			lock (engines) engines.Remove(engine);
			engine.Connection.Release(engine.DbConnection);
		}

		public void Dispose()
		{
			List<ScriptEngine> left;
			lock (engines) left = engines.ToList();
			foreach (ScriptEngine e in left) ReleaseEngine(e);
		}
	}
}

namespace Quest.Toad.Processing.Callbacks
{
	/// <summary>A callback a long operation reports to.</summary>
	public interface ICallBack
	{
	}

	/// <summary>A callback for a caller that takes no notice of progress.</summary>
	public class CallBack : ICallBack
	{
	}
}
