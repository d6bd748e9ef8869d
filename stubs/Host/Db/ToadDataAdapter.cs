// Stand-in for the host's data adapter: runs a connection's select command into FastTables.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Quest.FastData;

namespace Quest.Toad.Db
{
	/// <summary>A source of rows that says which of its columns can't be updated.</summary>
	public interface IUpdatableColumnsSql
	{
		List<string> GetReadonlyColumns(List<string> additionalColumnsForExclude);
		/// <summary>The select statement limited to the columns that can be written back.</summary>
		string GetOnlyUpdatableColumnsSql(List<string> additionalColumnsForExclude);
	}

	/// <summary>
	/// Wraps the platform's IDbDataAdapter. Fill runs the select command and reads the result sets
	/// through the connection (CreateTableColumn / ReadRow), so the plug-in's reading rules apply.
	/// </summary>
	public class ToadDataAdapter : RowReaderBase, IDisposable
	{
		private Thread worker;
		private volatile bool cancelled;
		private IDbCommand running;

		public ToadDataAdapter(Connection connection, IDbDataAdapter adapter, string sql)
		{
			Connection = connection;
			DbDataAdapter = adapter;
			OriginalSql = sql;
			ReadRows = -1;
		}

		public Connection Connection { get; private set; }
		public IDbDataAdapter DbDataAdapter { get; private set; }
		public IDbCommand SelectCommand { get { return DbDataAdapter.SelectCommand; } }
		/// <summary>The statement text before the host prepared it; null when the adapter runs user SQL as it is.</summary>
		public string OriginalSql { get; set; }
		/// <summary>Rows to read; negative reads all.</summary>
		public int ReadRows { get; set; }
		public bool SpoolResults { get; set; }
		/// <summary>The Trl that tells which result columns can't be written back.</summary>
		public IUpdatableColumnsSql UpdatableColumnsSql { get; set; }
		public FastReadOptions Options { get; set; } = new FastReadOptions();
		public PrePostProcessHandler PrePostProcess { get; set; }
		public bool IsAlive { get { Thread t = worker; return t != null && t.IsAlive; } }
		public bool Cancelled { get { return cancelled; } }
		public Exception Exception { get; private set; }

		public event EventHandler BeforeExecutionSetup;
		public event EventHandler AfterExecutionSetup;
		public event FastTableHandler SchemaReady;
		public event EventHandler Done;

		private IDataReader Execute()
		{
			BeforeExecutionSetup?.Invoke(this, EventArgs.Empty);
			running = DbDataAdapter.SelectCommand;
			IDataReader reader = running.ExecuteReader();
			AfterExecutionSetup?.Invoke(this, EventArgs.Empty);
			return reader;
		}

		private void ReadInto(IDataReader reader, FastTable table)
		{
			if (table.Columns.Count == 0) Connection.ReadSchema(reader, table, Options);
			SchemaReady?.Invoke(this, new FastTableArgs(table));
			table.BeginLoadData();
			int count = 0;
			while (!cancelled && (ReadRows < 0 || count < ReadRows) && reader.Read())
			{
				Connection.ReadRow(reader, table, Options, PrePostProcess);
				count++;
			}
			Connection.RowsReadingFinished(reader, table, Options, PrePostProcess);
			table.EndLoadData();
		}

		/// <summary>Reads the first result set into the table.</summary>
		public void Fill(FastTable table)
		{
			using (IDataReader reader = Execute())
			{
				// A batch that returned no result set (no SELECT of it ran) leaves the table empty.
				if (reader.FieldCount > 0) ReadInto(reader, table);
			}
			Done?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Reads every result set, one table each.</summary>
		public List<FastTable> Fill()
		{
			List<FastTable> tables = new List<FastTable>();
			using (IDataReader reader = Execute())
			{
				do
				{
					if (reader.FieldCount == 0) continue;
					FastTable table = new FastTable();
					ReadInto(reader, table);
					tables.Add(table);
				}
				while (!cancelled && reader.NextResult());
			}
			Done?.Invoke(this, EventArgs.Empty);
			return tables;
		}

		public int Fill(DataTable table)
		{
			BeforeExecutionSetup?.Invoke(this, EventArgs.Empty);
			DataSet ds = new DataSet();
			int n = DbDataAdapter.Fill(ds);
			AfterExecutionSetup?.Invoke(this, EventArgs.Empty);
			if (ds.Tables.Count > 0)
			{
				table.Merge(ds.Tables[0]);
			}
			Done?.Invoke(this, EventArgs.Empty);
			return n;
		}

		public int Fill(DataSet dataSet)
		{
			BeforeExecutionSetup?.Invoke(this, EventArgs.Empty);
			int n = DbDataAdapter.Fill(dataSet);
			AfterExecutionSetup?.Invoke(this, EventArgs.Empty);
			Done?.Invoke(this, EventArgs.Empty);
			return n;
		}

		/// <summary>Reads into the table on a worker thread; Done fires when it ends.</summary>
		public void FillBackground(FastTable table)
		{
			worker = new Thread(() =>
			{
				try
				{
					using (IDataReader reader = Execute())
						ReadInto(reader, table);
				}
				catch (Exception ex)
				{
					Exception = ex;
				}
				finally
				{
					Done?.Invoke(this, EventArgs.Empty);
				}
			});
			worker.IsBackground = true;
			worker.Start();
		}

		public void Cancel()
		{
			cancelled = true;
			IDbCommand c = running;
			if (c != null)
			{
				try { c.Cancel(); } catch (Exception) { }
			}
		}

		public int Update(DataSet dataSet) { return DbDataAdapter.Update(dataSet); }

		/// <summary>Writes the table's added, changed and deleted rows back through the adapter's own commands, else the connection's.</summary>
		public int Update(FastTable table)
		{
			DataTable changes = table.GetChanges(Connection);
			if (changes == null) return 0;
			Lazy<object> builder = new Lazy<object>(() => Connection.CreateCommandBuilder(DbDataAdapter)); // made only for a command the adapter lacks
			int n = 0;
			foreach (DataRow row in changes.Rows)
			{
				IDbCommand cmd;
				switch (row.RowState)
				{
					case DataRowState.Added:
						string[] fields = changes.Columns.Cast<DataColumn>().Where(c => !(row[c] is DBNull)).Select(c => c.ColumnName).ToArray();
						cmd = DbDataAdapter.InsertCommand ?? Connection.GetInsertCommand(this, builder.Value, row, fields);
						break;
					case DataRowState.Modified:
						cmd = DbDataAdapter.UpdateCommand ?? Connection.GetUpdateCommand(this, changes, builder.Value);
						break;
					case DataRowState.Deleted:
						cmd = DbDataAdapter.DeleteCommand ?? Connection.GetDeleteCommand(changes, builder.Value);
						break;
					default:
						continue;
				}
				if (cmd == null) continue;
				DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
				foreach (IDataParameter p in cmd.Parameters)
				{
					if (!string.IsNullOrEmpty(p.SourceColumn) && changes.Columns.Contains(p.SourceColumn))
						Connection.AssignParameterValue(p, row[p.SourceColumn, p.SourceVersion == DataRowVersion.Original ? DataRowVersion.Original : version]);
				}
				if (cmd.Connection == null) cmd.Connection = DbDataAdapter.SelectCommand.Connection;
				n += cmd.ExecuteNonQuery();
			}
			return n;
		}

		/// <summary>Whether the adapter took its IDbConnection from the connection and gives it back when disposed.</summary>
		internal bool OwnsConnection { get; set; }

		public void Dispose()
		{
			IDbCommand c = DbDataAdapter.SelectCommand;
			if (c != null)
			{
				IDbConnection conn = c.Connection;
				c.Parameters.Clear(); // gives back the parameters the caller handed in, for its next query
				c.Dispose();
				if (conn != null && OwnsConnection) Connection.Release(conn);
			}
			IDisposable d = DbDataAdapter as IDisposable;
			if (d != null) d.Dispose();
		}
	}
}
