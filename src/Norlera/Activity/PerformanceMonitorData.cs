/*
 * Polls a SQL Server connection on a timer for activity counters and publishes each sample as a
 * name-to-value map through NewDataPoint. PrepareGetData must run first to create the SqlQuery,
 * and Resume then creates and starts the timer. Each tick starts a query built from the activity
 * script for the current TableMask. DataLoaded names the returned tables, reads the main chart row
 * and the wait categories into a DataPoint, and raises the event. A busy flag, set on a tick and
 * cleared in DataLoaded, keeps one query outstanding at a time, and generated scripts are cached
 * per mask in a static dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Timers;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.PerformanceMonitor;

namespace Quest.Toad.SqlServer.Norlera.Activity
{
	public class PerformanceMonitorData : IPerformanceData, IDisposable
	{
		private const string ParametersPlaceholder = "{{PARAMETERS_DECLARATION}}";

		private static Dictionary<TableNames, string> s_dicScripts = new Dictionary<TableNames, string>(Enum.GetValues(typeof(TableNames)).Length);

		private IConnection connection;
		private SqlQuery sqlQuery;
		private Timer timer;
		/// <summary>
		/// While set, ticks are skipped, so a slow query does not get a second one started behind
		/// it.
		/// </summary>
		private bool bIsTimerBusy;
		/// <summary>
		/// Milliseconds, as System.Timers.Timer uses.
		/// </summary>
		private int intervalTime = 2000;
		private TableNames _tableMask = TableNames.MaintCharts;

		public event Action<DateTime, Dictionary<string, double>> NewDataPoint;

		public PerformanceMonitorData(IConnection iconnection)
		{
			connection = iconnection;
			// Overrides the field default so both the main chart and the wait category result sets
			// are requested (mask value 17).
			TableMask = TableNames.MaintCharts | TableNames.WaitsCategories;
		}

		public void PrepareGetData()
		{
			sqlQuery = new SqlQuery(connection);
			sqlQuery.DataLoaded += new SqlQuery.DataLoadedEventHandler(args => DataLoaded(args));
		}

		public void Pause()
		{
			// A stopped timer also makes DataLoaded drop any result that arrives afterwards, since
			// it checks timer.Enabled.
			timer.Stop();
		}

		public void Resume()
		{
			StartTimer();
		}

		public int IntervalTime
		{
			get { return intervalTime; }
			set
			{
				if (intervalTime != value)
				{
					intervalTime = value;
					if (timer != null)
					{
						// A running timer takes the new interval at once; otherwise the value is
						// used when StartTimer next runs.
						timer.Interval = intervalTime;
					}
				}
			}
		}

		public TableNames TableMask
		{
			[DebuggerStepThrough]
			get { return _tableMask; }
			[DebuggerStepThrough]
			set { _tableMask = value; }
		}

		private void StartTimer()
		{
			timer = new Timer();
			timer.Interval = intervalTime;
			// The timer keeps firing every interval; overlap is prevented by bIsTimerBusy rather
			// than by stopping the timer.
			timer.AutoReset = true;
			timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
			timer.Start();
		}

		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (bIsTimerBusy)
			{
				return;
			}
			bIsTimerBusy = true;
			// The mask is copied into the event args, so DataLoaded names the tables by the mask
			// the query was built with, even if TableMask changes meanwhile.
			sqlQuery.StartQuery(GetScript_MainActivity(TableMask), new ActivityDataLoadedEventArgs(null) { TableMask = TableMask, Parameters = null });
		}

		private static string GetScript_MainActivity(TableNames tableMask)
		{
			string script = null;
			if (!s_dicScripts.TryGetValue(tableMask, out script))
			{
				string template = Quest.Toad.SqlServer.Query.Activity.MainActivity2008;
				StringBuilder builder = new StringBuilder(template.Length + 100);
				// The template is split at the placeholder, and the text on both sides is kept
				// around the inserted declaration.
				int position = template.IndexOf(ParametersPlaceholder);
				builder.Append(template.Substring(0, position));
				builder.AppendLine("DECLARE @TABLE_MASK int;");
				// The mask is written as a two-digit hex literal of its low byte. For MaintCharts
				// | WaitsCategories (1 + 16 = 17) this gives SET @TABLE_MASK = 0x11;.
				builder.Append("SET @TABLE_MASK = ").Append("0x").Append(string.Format("{0:x2}", (byte)(int)tableMask)).Append(";");
				builder.Append(template.Substring(position + ParametersPlaceholder.Length));
				script = builder.ToString();
				s_dicScripts[tableMask] = script;
			}
			return script;
		}

		private void DataLoaded(DataLoadedEventArgs dataLoadedEventArgs)
		{
			try
			{
				// A result arriving after Pause or Dispose is discarded; the finally block still
				// clears the busy flag.
				if (timer == null || !timer.Enabled)
				{
					return;
				}
				DataSet result = null;
				if (dataLoadedEventArgs != null)
				{
					result = dataLoadedEventArgs.Result;
				}
				if (result != null && result.Tables.Count > 0)
				{
					// Plain DataLoadedEventArgs carry no mask, so the tables are then named as if
					// only MaintCharts had been requested.
					TableNames tableMask = TableNames.MaintCharts;
					ActivityDataLoadedEventArgs activityArgs = dataLoadedEventArgs as ActivityDataLoadedEventArgs;
					if (activityArgs != null)
					{
						tableMask = activityArgs.TableMask;
					}
					SetTableNames(result, tableMask);

					DataPoint point = new DataPoint();
					DataTable mainTable = result.Tables[TableNames.MaintCharts.ToString()];
					DateTime collectionTime = DateTime.MinValue;
					// With no rows in the main table, the point keeps zero values and
					// collectionTime stays DateTime.MinValue.
					if (mainTable != null && mainTable.Columns.Count > 0 && mainTable.Rows.Count > 0)
					{
						DataRow row = mainTable.Rows[0];
						// These are unboxing casts, so the columns must arrive as exactly
						// DateTime, float (SQL real), int and long (SQL bigint); any other boxed
						// type throws InvalidCastException.
						collectionTime = (DateTime)row["collection_time"];
						point.CPU = (float)row["CPU"];
						point.IORead = (float)row["read_IO"];
						point.IOWrite = (float)row["write_IO"];
						point.WaitTasks = (float)row["Tasks"];
						point.BatchRequests = (float)row["BatchRequestsPerSec"];
						point.Compilations = (float)row["CompilationsPerSec"];
						point.Recompilations = (float)row["ReCompilationsPerSec"];
						point.PageSplits = (float)row["PageSplitsPerSec"];
						point.BufferCacheHitRatio = (float)row["BufferCacheHitRatio"];
						point.SessionsUser = (int)row["SessionCountUser"];
						point.SessionsSystem = (int)row["SessionCountSystem"];
						point.PageLifeExpectancy = (float)row["PageLifeExpectancy"];
						point.ProcessesBlocked = (long)row["ProcessesBlocked"];
						point.LazyWritesPerSec = (float)row["LazyWritesPerSec"];
						point.CheckPointsPagesPerSec = (float)row["CheckPointsPagesPerSec"];
					}

					DataTable waitsTable = result.Tables[TableNames.WaitsCategories.ToString()];
					if (waitsTable != null)
					{
						foreach (DataRow row in waitsTable.Rows)
						{
							// Categories other than the three mapped ones become None and are
							// ignored, leaving those waits at zero.
							switch (ConvertCategoryToEnumActivityCounterType((string)row["CategoryName"]))
							{
								case EnumActivityCounterType.ParallelismWaits:
									point.ParallelismWaits = (float)row["AverageWaiting"];
									break;
								case EnumActivityCounterType.BufferIOWaits:
									point.BufferIOWaits = (float)row["AverageWaiting"];
									break;
								case EnumActivityCounterType.NetworkIOWaits:
									point.NetworkIOWaits = (float)row["AverageWaiting"];
									break;
							}
						}
					}

					// Keys are EnumActivityCounterType names, and the int and long counters widen
					// to double.
					Dictionary<string, double> values = new Dictionary<string, double>();
					values.Add(EnumActivityCounterType.CPU.ToString(), point.CPU);
					values.Add(EnumActivityCounterType.BufferCacheHitRatio.ToString(), point.BufferCacheHitRatio);
					values.Add(EnumActivityCounterType.IORead.ToString(), point.IORead);
					values.Add(EnumActivityCounterType.IOWrite.ToString(), point.IOWrite);
					values.Add(EnumActivityCounterType.SessionsUser.ToString(), point.SessionsUser);
					values.Add(EnumActivityCounterType.SessionsSystem.ToString(), point.SessionsSystem);
					values.Add(EnumActivityCounterType.BatchRequests.ToString(), point.BatchRequests);
					values.Add(EnumActivityCounterType.PageSplits.ToString(), point.PageSplits);
					values.Add(EnumActivityCounterType.Recompilations.ToString(), point.Recompilations);
					values.Add(EnumActivityCounterType.Compilations.ToString(), point.Compilations);
					values.Add(EnumActivityCounterType.WaitsTasks.ToString(), point.WaitTasks);
					values.Add(EnumActivityCounterType.PageLifeExpectancy.ToString(), point.PageLifeExpectancy);
					values.Add(EnumActivityCounterType.ParallelismWaits.ToString(), point.ParallelismWaits);
					values.Add(EnumActivityCounterType.BufferIOWaits.ToString(), point.BufferIOWaits);
					values.Add(EnumActivityCounterType.NetworkIOWaits.ToString(), point.NetworkIOWaits);
					values.Add(EnumActivityCounterType.CheckpointPagesPerSec.ToString(), point.CheckPointsPagesPerSec);
					values.Add(EnumActivityCounterType.LazyWritesPerSec.ToString(), point.LazyWritesPerSec);
					values.Add(EnumActivityCounterType.ProcessesBlocked.ToString(), point.ProcessesBlocked);
					RaiseNewDataPoint(collectionTime, values);
				}
				else if (dataLoadedEventArgs.Exception != null)
				{
					timer.Stop();
					RaiseNewDataPoint(DateTime.MinValue, null);
					NotificationManager.Exception(this, dataLoadedEventArgs.Exception);
				}
			}
			finally
			{
				bIsTimerBusy = false;
			}
		}

		private static EnumActivityCounterType ConvertCategoryToEnumActivityCounterType(string sCategoryName)
		{
			EnumActivityCounterType type = EnumActivityCounterType.None;
			switch (sCategoryName)
			{
				case "Parallelism":
					type = EnumActivityCounterType.ParallelismWaits;
					break;
				case "Network I/O":
					type = EnumActivityCounterType.NetworkIOWaits;
					break;
				case "Buffer I/O":
					type = EnumActivityCounterType.BufferIOWaits;
					break;
			}
			return type;
		}

		private void SetTableNames(DataSet dataSet, TableNames tableMask)
		{
			// Result sets are named in a fixed order (IOFiles, Processes, Waits, WaitsCategories,
			// MaintCharts), skipping flags not in the mask, so the script must return them in that
			// order. For mask 17, table 0 becomes WaitsCategories and table 1 becomes MaintCharts.
			int index = 0;
			if ((tableMask & TableNames.IOFiles) == TableNames.IOFiles)
			{
				dataSet.Tables[index].TableName = TableNames.IOFiles.ToString();
				index++;
			}
			if ((tableMask & TableNames.Processes) == TableNames.Processes)
			{
				dataSet.Tables[index].TableName = TableNames.Processes.ToString();
				index++;
			}
			if ((tableMask & TableNames.Waits) == TableNames.Waits)
			{
				dataSet.Tables[index].TableName = TableNames.Waits.ToString();
				index++;
			}
			if ((tableMask & TableNames.WaitsCategories) == TableNames.WaitsCategories)
			{
				dataSet.Tables[index].TableName = TableNames.WaitsCategories.ToString();
				index++;
			}
			if ((tableMask & TableNames.MaintCharts) == TableNames.MaintCharts)
			{
				dataSet.Tables[index].TableName = TableNames.MaintCharts.ToString();
			}
		}

		private void RaiseNewDataPoint(DateTime dateTime, Dictionary<string, double> values)
		{
			// Copying the delegate before the null check means the handler invoked is the one that
			// was checked.
			Action<DateTime, Dictionary<string, double>> handler = NewDataPoint;
			if (handler != null)
			{
				handler(dateTime, values);
			}
		}

		public void Dispose()
		{
			// Exceptions from stopping the timer or disposing the query are swallowed, so Dispose
			// does not throw.
			try
			{
				if (timer != null)
				{
					timer.Stop();
				}
				timer = null;
				if (sqlQuery != null && !sqlQuery.IsDisposed)
				{
					sqlQuery.Dispose();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Distinct powers of two that combine into one mask; all five together make 31, which fits
		/// in the byte written into the script.
		/// </summary>
		[Flags]
		public enum TableNames
		{
			MaintCharts = 1,
			IOFiles = 2,
			Processes = 4,
			Waits = 8,
			WaitsCategories = 16,
		}
	}

	[Serializable]
	public sealed class DataPoint
	{
		private double _dCPU;
		private TimeSpan _tsTime;
		private double _dIORead;
		private double _dIOWrite;
		private double _dWaitTasks;
		private double _dParallelismWaits;
		private double _dNetworkIOWaits;
		private double _dBufferIOWaits;
		private double _dBatchRequests;
		private double _dCompilations;
		private double _dRecompilations;
		private double _dPageSplits;
		private double _dPageLifeExpectancy;
		private long _iProcessesBlocked;
		private double _dBufferCacheHitRatio;
		private int _nSessionsUser;
		private int _nSessionsSystem;
		private double _fLazyWritesPerSec;
		private double _fCheckPointsPagesPerSec;

		public double CPU
		{
			get { return _dCPU; }
			set { _dCPU = value; }
		}

		public TimeSpan Time
		{
			get { return _tsTime; }
			set { _tsTime = value; }
		}

		public double IORead
		{
			get { return _dIORead; }
			set { _dIORead = value; }
		}

		public double IOWrite
		{
			get { return _dIOWrite; }
			set { _dIOWrite = value; }
		}

		public double WaitTasks
		{
			get { return _dWaitTasks; }
			set { _dWaitTasks = value; }
		}

		public double ParallelismWaits
		{
			get { return _dParallelismWaits; }
			set { _dParallelismWaits = value; }
		}

		public double NetworkIOWaits
		{
			get { return _dNetworkIOWaits; }
			set { _dNetworkIOWaits = value; }
		}

		public double BufferIOWaits
		{
			get { return _dBufferIOWaits; }
			set { _dBufferIOWaits = value; }
		}

		public double BatchRequests
		{
			get { return _dBatchRequests; }
			set { _dBatchRequests = value; }
		}

		public double Compilations
		{
			get { return _dCompilations; }
			set { _dCompilations = value; }
		}

		public double Recompilations
		{
			get { return _dRecompilations; }
			set { _dRecompilations = value; }
		}

		public double PageSplits
		{
			get { return _dPageSplits; }
			set { _dPageSplits = value; }
		}

		public double PageLifeExpectancy
		{
			get { return _dPageLifeExpectancy; }
			set { _dPageLifeExpectancy = value; }
		}

		public long ProcessesBlocked
		{
			get { return _iProcessesBlocked; }
			set { _iProcessesBlocked = value; }
		}

		public double BufferCacheHitRatio
		{
			get { return _dBufferCacheHitRatio; }
			set { _dBufferCacheHitRatio = value; }
		}

		public int SessionsUser
		{
			get { return _nSessionsUser; }
			set { _nSessionsUser = value; }
		}

		public int SessionsSystem
		{
			get { return _nSessionsSystem; }
			set { _nSessionsSystem = value; }
		}

		public double LazyWritesPerSec
		{
			get { return _fLazyWritesPerSec; }
			set { _fLazyWritesPerSec = value; }
		}

		public double CheckPointsPagesPerSec
		{
			get { return _fCheckPointsPagesPerSec; }
			set { _fCheckPointsPagesPerSec = value; }
		}
	}

	/// <summary>
	/// Carries the mask a query was started with, so DataLoaded can name the returned tables to
	/// match.
	/// </summary>
	public sealed class ActivityDataLoadedEventArgs : DataLoadedEventArgs
	{
		public ActivityDataLoadedEventArgs(DataSet result) : base(result)
		{
		}

		public PerformanceMonitorData.TableNames TableMask { get; set; }
	}
}
