// Stand-in for the host's notification hub: object change alerts, errors and output sent to subscribers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.Notification
{
	public enum ObjectActivity
	{
		None, Unknown, Undefined, Create, Created, CREATED, Alter, Altered, ALTERED, AlterDependencies, AlterObject, Modify, Modified,
		Edit, Execute, Executing, Other, Dropped, DROPPED, Destroyed, Changed, Change, ReplaceObject, DBObjectChanged, Add, Update, Updated,
		Generate, Scripted, ScriptObject, Save, Renamed, OnModify, OnCreate, NoActivity, New, Invalidated, DetachFromParentObject,
		Delete, DBList, CreateTable, CreateScript, CreateObject, CreateHead
	}

	/// <summary>Ids of the output lines a query sends when it ends.</summary>
	public enum NotificationId
	{
		SelectCompleted = 1,
		SelectComplete_EmptySet = 2
	}

	/// <summary>Handles the notification that an object was dropped.</summary>
	public delegate void DBObjectDropHandler(object sender, DBObjectEventArgs args);

	public class DBObjectEventArgs : EventArgs
	{
		public DBObjectEventArgs(ITrl trl, ObjectActivity activity) { Trl = trl; Activity = activity; }

		/// <summary>The connection of the object.</summary>
		public IConnection Connection { get { return Trl == null ? null : Trl.Connection; } }
		public DBObjectEventArgs(ITrl trl, ObjectActivity activity, string recreateScript, string alterStatement, object data)
			: this(trl, activity)
		{
			RecreateScript = recreateScript;
			AlterStatement = alterStatement;
			Data = data;
		}

		public ITrl Trl { get; private set; }
		public ITrl[] Trls { get; set; }
		public ObjectActivity Activity { get; private set; }
		public string RecreateScript { get; private set; }
		public string AlterStatement { get; private set; }
		public object Data { get; private set; }
		public object Sender { get; set; }
	}

	/// <summary>A subscriber told of object changes.</summary>
	public interface IDBObjectEventSink
	{
		void DBObjectCreateNotification(object sender, DBObjectEventArgs args);
		void DBObjectAlterNotification(object sender, DBObjectEventArgs args);
		void DBObjectDropNotification(object sender, DBObjectEventArgs args);
		/// <summary>The locations the subscriber wants to hear about.</summary>
		object[] GetListenPaths();
	}

	/// <summary>A subscriber told of settings changes.</summary>
	public interface ISettingsEventSink
	{
		void SettingsChanged(object sender, EventArgs args);
		void RevertSettings(object sender, EventArgs args);
	}

	public interface IExceptionEventSink
	{
		void HandleException(object sender, ExceptionEventArgs args);
	}

	public class ExceptionEventArgs : EventArgs
	{
		public ExceptionEventArgs(Exception exception) { Exception = exception; }
		/// <summary>The error; a subscriber may replace it with a clearer one.</summary>
		public Exception Exception { get; set; }
		/// <summary>Set by a subscriber that dealt with the error.</summary>
		public bool Handled { get; set; }
	}

	/// <summary>How important an output line is.</summary>
	public enum NotificationMessageLevel
	{
		Information,
		Warning,
		Error,
	}

	public class OutputEventArgs : EventArgs
	{
		/// <summary>The line's level (Information unless the sender says otherwise).</summary>
		public NotificationMessageLevel Level { get; set; }

		/// <summary>The heading output is grouped under.</summary>
		public class OutputCategory
		{
			public OutputCategory(string name) { Name = name; }

			public OutputCategory(string name, object connection, System.Data.IDbConnection dbConnection) : this(name)
			{
				Connection = connection;
				DbConnection = dbConnection;
			}

			public string Name { get; private set; }
			/// <summary>The connection the output came from, if any.</summary>
			public object Connection { get; private set; }
			public System.Data.IDbConnection DbConnection { get; private set; }
			public override string ToString() { return Name; }
		}

		public OutputEventArgs(int id, OutputCategory category, string text) { Id = id; Category = category; Text = text; }
		public int Id { get; private set; }
		public OutputCategory Category { get; private set; }
		public string Text { get; private set; }
		public int Line { get; set; }
		public int Column { get; set; }
	}

	public class ConnectionLockedEventArgs : EventArgs
	{
		public ConnectionLockedEventArgs(object connection, bool locked) { Connection = connection; Locked = locked; }
		public object Connection { get; private set; }
		public bool Locked { get; private set; }
	}

	public class ConnectionEventArgs : EventArgs
	{
		public ConnectionEventArgs(IConnection connection) { Connection = connection; }
		public IConnection Connection { get; private set; }
	}

	/// <summary>Raised before a connection changes; a handler can keep the old one by clearing CanChange.</summary>
	public class ConnectionChangingEventArgs : ConnectionEventArgs
	{
		public ConnectionChangingEventArgs(IConnection connection) : base(connection) { CanChange = true; }
		public bool CanChange { get; set; }
	}

	public delegate void ConnectionChangedEventHandler(object sender, ConnectionEventArgs e);
	public delegate void ConnectionChangingEventHandler(object sender, ConnectionChangingEventArgs e);

	/// <summary>Routes notifications to the subscribers that handle them.</summary>
	public static class NotificationManager
	{
		private static readonly List<object> subscribers = new List<object>();

		public static event EventHandler<OutputEventArgs> Output;
		public static event EventHandler<ConnectionLockedEventArgs> ConnectionLockChanged;
		public static event ConnectionChangedEventHandler ConnectionChangedEvent;
		/// <summary>Handler run when a debug session stops.</summary>
		public delegate void DebugStopHandler(object sender, Quest.Toad.Debugger.DebugExecutionArgs args);
		/// <summary>Raised with each error no subscriber handled, for the host to show.</summary>
		public static event EventHandler<ExceptionEventArgs> ExceptionRaised;

		public static void AddSubscriber(object subscriber) { lock (subscribers) if (!subscribers.Contains(subscriber)) subscribers.Add(subscriber); }
		public static void RemoveSubscriber(object subscriber) { lock (subscribers) subscribers.Remove(subscriber); }

		private static List<T> Subscribers<T>() { lock (subscribers) return subscribers.OfType<T>().ToList(); }

		public static void DBObjectAlert(object sender, ITrl trl, ObjectActivity activity)
		{
			DBObjectAlert(sender, trl, activity, null, null, null);
		}

		public static void DBObjectAlert(object sender, ITrl trl, ObjectActivity activity, string recreateScript)
		{
			DBObjectAlert(sender, trl, activity, recreateScript, null, null);
		}

		public static void DBObjectAlert(object sender, ITrl[] trls, ObjectActivity activity, string recreateScript)
		{
			foreach (ITrl t in trls ?? new ITrl[0]) DBObjectAlert(sender, t, activity, recreateScript, null, null);
		}

		/// <summary>Tells subscribers that an object was created, altered or dropped, and drops the caches of its location.</summary>
		public static void DBObjectAlert(object sender, ITrl trl, ObjectActivity activity, string recreateScript, string alterStatement, object data)
		{
			DBObjectEventArgs args = new DBObjectEventArgs(trl, activity, recreateScript, alterStatement, data) { Sender = sender };
			foreach (IDBObjectEventSink sink in Subscribers<IDBObjectEventSink>())
			{
				switch (activity)
				{
					case ObjectActivity.Create:
					case ObjectActivity.Created:
					case ObjectActivity.CREATED:
					case ObjectActivity.CreateObject:
					case ObjectActivity.CreateTable:
						sink.DBObjectCreateNotification(sender, args);
						break;
					case ObjectActivity.Dropped:
					case ObjectActivity.DROPPED:
					case ObjectActivity.Destroyed:
					case ObjectActivity.Delete:
						sink.DBObjectDropNotification(sender, args);
						break;
					default:
						sink.DBObjectAlterNotification(sender, args);
						break;
				}
			}
		}

		/// <summary>Reports an error to the subscribers; written to the trace when nobody listens.</summary>
		public static void Exception(object sender, Exception exception)
		{
			List<IExceptionEventSink> sinks = Subscribers<IExceptionEventSink>();
			ExceptionEventArgs args = new ExceptionEventArgs(exception);
			foreach (IExceptionEventSink sink in sinks)
			{
				sink.HandleException(sender, args);
				if (args.Handled) return;
			}
			if (args.Exception is Quest.Toad.Exceptions.IgnoredException) return;
			ExceptionRaised?.Invoke(sender, args);
			if (ExceptionRaised == null) Trace.WriteLine(args.Exception);
		}

		public static void Exception(Exception exception) { Exception(null, exception); }

		/// <summary>Reports an error; when display is false it is only written to the trace.</summary>
		public static void Exception(object sender, Exception exception, bool display)
		{
			if (display) Exception(sender, exception);
			else Trace.WriteLine(exception);
		}

		/// <summary>Unwraps an error to the one worth showing.</summary>
		public static Exception PreProcessException(Exception exception)
		{
			while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
			return exception;
		}

		/// <summary>Writes a line to the output, under a category.</summary>
		public static void SendOutput(object sender, int id, OutputEventArgs.OutputCategory category, string text)
		{
			Output?.Invoke(sender, new OutputEventArgs(id, category, text));
		}

		public static void SendOutput(object sender, OutputEventArgs.OutputCategory category, string text) { SendOutput(sender, 0, category, text); }

		/// <summary>Writes a line to the output at a message level.</summary>
		public static void SendOutput(object sender, NotificationMessageLevel level, OutputEventArgs.OutputCategory category, string text)
		{
			Output?.Invoke(sender, new OutputEventArgs(0, category, text) { Level = level });
		}

		/// <summary>Writes a line to the output with the script position (line, column) it refers to.</summary>
		public static void SendOutput(object sender, int id, OutputEventArgs.OutputCategory category, string text, int line, int column)
		{
			Output?.Invoke(sender, new OutputEventArgs(id, category, text) { Line = line, Column = column });
		}

		public static void ConnectionLocked(object sender, ConnectionLockedEventArgs args) { ConnectionLockChanged?.Invoke(sender, args); }

		public static void ConnectionChanged(object sender, IConnection connection) { ConnectionChangedEvent?.Invoke(sender, new ConnectionEventArgs(connection)); }

	}
}
