// Stand-in for the host IDE's debugger contract: what a plug-in's debug provider implements, and what it reports to the debugger client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Quest.Toad.Common.Debugger;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.Debugger
{
	/// <summary>The scope a watch (a variable) belongs to.</summary>
	public enum ContextType
	{
		Local,
		Locals = Local,
		LocalVariables = Local,
		Global,
		Parameter,
		Par = Parameter,
		LocalParameters = Parameter,
		Arguments = Parameter,
		Type,
		Script,
		LocalOrGlobal,
		Automatic,
		All,
	}

	/// <summary>The state a run is in, or the step the user asks for.</summary>
	public enum ExecutionState
	{
		Unknown,
		Go,
		ContinueExecution,
		StepInto,
		StepOver,
		StepOut,
		Paused,
		Breakpoint,
		Stopped,
		Error,
		Finished,
	}

	/// <summary>What an identifier in a watch expression is.</summary>
	public enum IdentifierType
	{
		Variable,
		Parameter,
		Function,
	}

	/// <summary>A line of a code object.</summary>
	public class CodeLocation
	{
		private readonly ITrl _codeTrl;
		private readonly int _line;

		public CodeLocation(ITrl codeTrl, int line)
		{
			_codeTrl = codeTrl;
			_line = line;
		}

		/// <summary>The code object (procedure, function, script).</summary>
		public ITrl CodeTrl
		{
			get { return _codeTrl; }
		}

		/// <summary>The zero-based line.</summary>
		public int Line
		{
			get { return _line; }
		}

		public override bool Equals(object obj)
		{
			CodeLocation other = obj as CodeLocation;
			return other != null && other._line == _line && Equals(other._codeTrl == null ? null : other._codeTrl.Location, _codeTrl == null ? null : _codeTrl.Location);
		}

		public override int GetHashCode()
		{
			return _line ^ (_codeTrl == null || _codeTrl.Location == null ? 0 : _codeTrl.Location.GetHashCode());
		}

		public override string ToString()
		{
			return (_codeTrl == null ? string.Empty : _codeTrl.Description) + ":" + (_line + 1);
		}
	}

	/// <summary>The frames of the code being run, innermost first.</summary>
	public class CallStack : IEnumerable<CodeLocation>
	{
		private readonly List<CodeLocation> _frames;

		public CallStack(IEnumerable<CodeLocation> frames)
		{
			_frames = new List<CodeLocation>(frames ?? new CodeLocation[0]);
		}

		public int Count
		{
			get { return _frames.Count; }
		}

		public CodeLocation this[int index]
		{
			get { return _frames[index]; }
		}

		public IEnumerator<CodeLocation> GetEnumerator()
		{
			return _frames.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>A variable (or expression) the user watches.</summary>
	public class Watch : IDisposable
	{
		private readonly string _name;
		private ContextType _contextType;

		public Watch(string name)
			: this(ContextType.Local, name)
		{
		}

		public Watch(ContextType contextType, string name)
			: this(contextType, -1, name)
		{
		}

		public Watch(ContextType contextType, int contextLevel, string name)
		{
			_contextType = contextType;
			_name = name;
			ContextLevel = contextLevel;
		}

		public string Name
		{
			get { return _name; }
		}

		public ContextType ContextType
		{
			get { return _contextType; }
			set { _contextType = value; }
		}

		/// <summary>The stack frame the watch is read in; -1 for the current one.</summary>
		public int ContextLevel { get; set; }

		/// <summary>Whether the name is an expression whose identifiers are evaluated.</summary>
		public bool EvaluateIdentifiers { get; set; }

		/// <summary>Provider data kept with the watch.</summary>
		public object Tag { get; set; }

		public void Dispose()
		{
			IDisposable disposable = Tag as IDisposable;
			Tag = null;
			if (disposable != null) disposable.Dispose();
		}

		public override string ToString()
		{
			return _name;
		}
	}

	/// <summary>The value of a watch.</summary>
	public interface IWatchValue
	{
		object Value { get; }
	}

	/// <summary>Flags of a debug symbol, as the debug engine reports them in a symbol's Properties.</summary>
	[Flags]
	public enum DbgSymbolProperties : uint
	{
		CONTEXT_PROPERTIES_NONE = 0x0,
		CONTEXT_PROPERTIES_READONLY = 0x1,
		CONTEXT_PROPERTIES_TRACEPOINT = 0x2,
		CONTEXT_PROPERTIES_PROCEDURE = 0x4,
	}

	/// <summary>A watch value made of several values (the values of a result), kept in order.</summary>
	public class SimpleArrayValue : IEvaluatorValue, IWatchValue
	{
		private readonly ArrayList _array = new ArrayList();

		/// <summary>The values, in the order they were added.</summary>
		public ArrayList Array
		{
			get { return _array; }
		}

		public object Value
		{
			get { return _array; }
		}

		public void Add(object value)
		{
			_array.Add(value);
		}

		public override string ToString()
		{
			string[] parts = new string[_array.Count];
			for (int i = 0; i < parts.Length; i++) parts[i] = _array[i] == null || _array[i] is DBNull ? "NULL" : _array[i].ToString();
			return "(" + string.Join(", ", parts) + ")";
		}
	}

	/// <summary>The value of an identifier in a watch expression.</summary>
	public interface IEvaluatorValue
	{
		object Value { get; }
	}

	/// <summary>What to run: the code object, or code text, and its parameters.</summary>
	public class DebugStart
	{
		public DebugStart(ITrl codeTrl, string code, IDataParameter[] parameters)
		{
			CodeTrl = codeTrl;
			Code = code;
			Parameters = parameters;
		}

		public ITrl CodeTrl { get; set; }

		public string Code { get; set; }

		public IDataParameter[] Parameters { get; set; }
	}

	/// <summary>What a provider reports when execution stops or ends.</summary>
	public class DebugExecutionArgs : EventArgs
	{
		private readonly CodeLocation _location;
		private readonly DebugStart _start;
		private readonly ExecutionState _state;
		private readonly int _level;

		public DebugExecutionArgs(CodeLocation location, ExecutionState state, int level)
		{
			_location = location;
			_state = state;
			_level = level;
		}

		public DebugExecutionArgs(DebugStart start, ExecutionState state, int level)
		{
			_start = start;
			_state = state;
			_level = level;
		}

		public CodeLocation Location { get { return _location; } }
		public DebugStart Start { get { return _start; } }
		public ExecutionState State { get { return _state; } }
		public int Level { get { return _level; } }
	}

	/// <summary>The debugger of a database type: what the host's debugger client drives.</summary>
	public interface IDebugProvider
	{
		void Initialize(Connection connection);
		int[] BreakableLines(ITrl trl);
		bool ApplyBreakpoint(CodeLocation breakpoint);
		bool ClearBreakpoint(CodeLocation breakpoint);
		object GetWatch(Watch watch);
		Watch[] GetAllWatches(ContextType contextType, int contextLevel);
		bool CanStepBack { get; }
		bool Running { get; }
		bool Started { get; }
		void StartExecution(DebugStart startInfo);
		void ContinueExecute(ExecutionState executionState);
		CallStack GetCurrentCallStack();
		IDataParameter[] CallbackParameters(CodeLocation location);
		string DefaultCallback(CodeLocation location, IDataParameter[] parameters);
	}

	/// <summary>The host's debugger client: where providers report what happens in a run.</summary>
	public static class DebugClient
	{
		private static int s_defaultContext = -1;

		/// <summary>Raised when a provider's run stops or ends.</summary>
		public static event EventHandler<DebugExecutionArgs> ExecutionChanged;

		/// <summary>Raised when a provider enables a breakpoint it could set.</summary>
		public static event EventHandler<BreakpointEventArgs> BreakpointEnabled;

		/// <summary>Raised when a provider has a statement's results to show.</summary>
		public static event EventHandler<CommandResultShownEventArgs> CommandResultShown;

		/// <summary>The stack frame the watches are read in; -1 for the current one.</summary>
		public static int DefaultContext
		{
			get { return s_defaultContext; }
			set { s_defaultContext = value; }
		}

		public static void ExecutionFinished(object provider, DebugExecutionArgs args)
		{
			EventHandler<DebugExecutionArgs> handler = ExecutionChanged;
			if (handler != null) handler(provider, args);
		}

		public static void ProviderEnableBreakpoint(CodeLocation breakpoint)
		{
			EventHandler<BreakpointEventArgs> handler = BreakpointEnabled;
			if (handler != null) handler(null, new BreakpointEventArgs(breakpoint));
		}

		public static void ShowCommandResultCallback(object source, EventArgs resultArgs)
		{
			EventHandler<CommandResultShownEventArgs> handler = CommandResultShown;
			if (handler != null) handler(source, new CommandResultShownEventArgs(resultArgs));
		}
	}

	public class BreakpointEventArgs : EventArgs
	{
		public BreakpointEventArgs(CodeLocation location)
		{
			Location = location;
		}

		public CodeLocation Location { get; private set; }
	}

	public class CommandResultShownEventArgs : EventArgs
	{
		public CommandResultShownEventArgs(EventArgs result)
		{
			Result = result;
		}

		public EventArgs Result { get; private set; }
	}

	/// <summary>Starts runs of code objects from outside the debugger window.</summary>
	public static class DebugMediator
	{
		public delegate void ExternalDebugRunAgainInvoker(object sender, ITrl[] trls);

		/// <summary>Raised to run (debug) code objects.</summary>
		public static event ExternalDebugRunAgainInvoker DebugRunRequested;

		/// <summary>Raised to run code objects again with the last start values.</summary>
		public static event ExternalDebugRunAgainInvoker DebugRunAgainRequested;

		public static void ExternalDebugRun(object sender, ITrl[] trls)
		{
			ExternalDebugRunAgainInvoker handler = DebugRunRequested;
			if (handler != null) handler(sender, trls);
		}

		public static void ExternalDebugRunAgain(object sender, ITrl[] trls)
		{
			ExternalDebugRunAgainInvoker handler = DebugRunAgainRequested;
			if (handler != null) handler(sender, trls);
		}
	}

	/// <summary>Asks the user what to run: the code object and its parameter values.</summary>
	public static class DebugStartControl
	{
		/// <summary>Builds the start of a run of the first code object, asking the user for its parameter values, with the block that runs it; null if cancelled.</summary>
		public static DebugStart RunStart(ITrl[] trls)
		{
			if (trls == null || trls.Length == 0 || trls[0] == null) return null;
			ITrl trl = trls[0];
			Connection connection = trl.Connection as Connection;
			RunParameterInfo[] infos = connection == null ? new RunParameterInfo[0] : (connection.GetRunParameters(trl) ?? new RunParameterInfo[0]);
			List<IDataParameter> parameters = new List<IDataParameter>();
			foreach (RunParameterInfo info in infos)
			{
				if (info != null && info.Parameter != null) parameters.Add(info.Parameter);
			}

			if (parameters.Count > 0)
			{
				using (Form form = new Form())
				{
					form.Text = trl.Description;
					form.StartPosition = FormStartPosition.CenterParent;
					form.Size = new System.Drawing.Size(420, 320);
					DataGridView grid = new DataGridView();
					grid.Dock = DockStyle.Fill;
					grid.AllowUserToAddRows = false;
					grid.Columns.Add("Name", "Parameter");
					grid.Columns.Add("Value", "Value");
					grid.Columns[0].ReadOnly = true;
					foreach (IDataParameter parameter in parameters)
					{
						grid.Rows.Add(parameter.ParameterName, parameter.Value == null || parameter.Value == DBNull.Value ? null : parameter.Value);
					}
					Panel buttons = new Panel();
					buttons.Dock = DockStyle.Bottom;
					buttons.Height = 36;
					Button ok = new Button();
					ok.Text = "OK";
					ok.DialogResult = DialogResult.OK;
					ok.SetBounds(240, 6, 75, 24);
					Button cancel = new Button();
					cancel.Text = "Cancel";
					cancel.DialogResult = DialogResult.Cancel;
					cancel.SetBounds(322, 6, 75, 24);
					buttons.Controls.Add(ok);
					buttons.Controls.Add(cancel);
					form.Controls.Add(grid);
					form.Controls.Add(buttons);
					form.AcceptButton = ok;
					form.CancelButton = cancel;
					if (form.ShowDialog() != DialogResult.OK) return null;
					grid.EndEdit();
					for (int i = 0; i < parameters.Count; i++)
					{
						object value = grid.Rows[i].Cells[1].Value;
						parameters[i].Value = value == null ? DBNull.Value : ValueOf(parameters[i], value);
					}
				}
			}
			return new DebugStart(trl, connection == null ? null : connection.GetRunBlock(trl, parameters.ToArray()), parameters.ToArray());
		}

		/// <summary>A typed value in its parameter's type, as the grid's date and time editors give it: a date as a DateTime, a time as a TimeSpan; other values as typed.</summary>
		private static object ValueOf(IDataParameter parameter, object value)
		{
			Type type;
			switch (parameter.DbType)
			{
				case DbType.Date:
				case DbType.DateTime:
				case DbType.DateTime2:
					type = typeof(DateTime);
					break;
				case DbType.DateTimeOffset:
					type = typeof(DateTimeOffset);
					break;
				case DbType.Time:
					type = typeof(TimeSpan);
					break;
				default:
					return value;
			}
			string text = value as string;
			return text == null ? value : System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromString(text);
		}
	}
}

namespace Quest.Toad.Debugger
{
	/// <summary>The results pane: shows what statements returned.</summary>
	public static class ScriptResultsControl
	{
		/// <summary>Raised for each result to show (with whether it replaces the results shown).</summary>
		public static event EventHandler<CommandResultShownEventArgs> ResultShown;

		public static void ShowCommandResult(Quest.Toad.Db.CommandResult result, bool clearPrevious)
		{
			EventHandler<CommandResultShownEventArgs> handler = ResultShown;
			if (handler != null) handler(clearPrevious, new CommandResultShownEventArgs(new CommandResultEventArgs(result)));
		}
	}

	/// <summary>A statement result passed with an event.</summary>
	public class CommandResultEventArgs : EventArgs
	{
		public CommandResultEventArgs(Quest.Toad.Db.CommandResult result)
		{
			Result = result;
		}

		public Quest.Toad.Db.CommandResult Result { get; private set; }
	}
}
