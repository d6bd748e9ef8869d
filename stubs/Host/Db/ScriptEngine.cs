// Stand-in for the host's script engine: runs statements and scripts on one connection.
using System;
using System.Collections.Generic;
using System.Data;

namespace Quest.Toad.Db
{
	public enum AutoCommitEnum { None, On, Never, Disabled, Commit, Always }

	/// <summary>The result of one statement a script engine ran.</summary>
	public class ScriptEngineEventArgs : EventArgs
	{
		public ScriptEngineEventArgs(CommandResult result) { Result = result; }
		public CommandResult Result { get; private set; }
	}

	public class ScriptEngineDoneArgs : EventArgs
	{
		public ScriptEngineDoneArgs(IList<CommandResult> results, Exception exception) { Results = results; Exception = exception; }
		public IList<CommandResult> Results { get; private set; }
		public Exception Exception { get; private set; }
	}

	/// <summary>
	/// Runs statements and scripts on one IDbConnection of a connection, committing after each
	/// statement when AutoCommit says so.
	/// </summary>
	public class ScriptEngine : IDisposable
	{
		public ScriptEngine(IConnection connection, IDbConnection dbConnection)
		{
			Connection = connection;
			DbConnection = dbConnection;
			AutoCommit = AutoCommitEnum.None;
		}

		public IConnection Connection { get; private set; }
		public IDbConnection DbConnection { get; private set; }
		public AutoCommitEnum AutoCommit { get; set; }
		/// <summary>Raised when the engine's work is cancelled.</summary>
		public event EventHandler Cancelled;
		public bool IsCancelled { get; private set; }
		public string DefaultSchema { get; set; }
		/// <summary>Rows to read from each result; negative reads all.</summary>
		public int ReadRows { get; set; } = -1;

		public void Cancel()
		{
			IsCancelled = true;
			((Connection)Connection).Cancel();
			Cancelled?.Invoke(this, EventArgs.Empty);
		}

		public CommandResult ExecuteStatement(string sql, params object[] parameters)
		{
			if (!string.IsNullOrEmpty(DefaultSchema)) Connection.ChangeSchema(DbConnection, DefaultSchema);
			CommandResult result = new CommandResult(Connection) { Sql = sql, Command = sql };
			result.RowsAffected = ((Connection)Connection).Execute(DbConnection, sql, parameters);
			if (AutoCommit == AutoCommitEnum.Always || AutoCommit == AutoCommitEnum.Commit || (AutoCommit == AutoCommitEnum.None && Connection.AutoCommitEnabled(DbConnection)))
				Connection.CommitConnection(DbConnection);
			return result;
		}

		/// <summary>Runs each batch of the script (batches end at the connection's batch terminator line).</summary>
		public IList<CommandResult> ExecuteScript(string script)
		{
			List<CommandResult> results = new List<CommandResult>();
			foreach (string batch in Batches(script, ((Connection)Connection).BatchTerminator))
			{
				if (IsCancelled) break;
				results.Add(ExecuteStatement(batch));
			}
			return results;
		}

		/// <summary>
		/// The script's batches, which end at the terminator line (the whole script without one); blank ones are left out. A
		/// terminator line inside a string literal or a block comment (a job step's command of several batches) ends none.
		/// </summary>
		public static List<string> Batches(string script, string terminator)
		{
			List<string> batches = new List<string>();
			if (string.IsNullOrEmpty(terminator)) batches.Add(script ?? string.Empty);
			else
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				List<Quest.QP5.LexToken> tokens = Quest.QP5.Lexer.Tokenize(script ?? string.Empty);
				int offset = 0;
				foreach (string line in (script ?? string.Empty).Split('\n'))
				{
					if (string.Equals(line.Trim(), terminator, StringComparison.OrdinalIgnoreCase) && !tokens.Exists(t => (t.Kind == Quest.QP5.LexTokenKind.String || t.Kind == Quest.QP5.LexTokenKind.BlockComment) && t.Offset < offset && offset < t.Offset + t.Size)) { batches.Add(sb.ToString()); sb.Clear(); }
					else sb.Append(line).Append('\n');
					offset += line.Length + 1;
				}
				batches.Add(sb.ToString());
			}
			batches.RemoveAll(b => b.Trim().Length == 0);
			return batches;
		}

		public void Dispose() { }
	}

}
