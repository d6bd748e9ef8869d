/*
 * Runs one SQL query at a time on a thread-pool thread and hands the result back through the
 * DataLoaded delegate. StartQuery stores the text and queues ExecuteQuery. The _busy flag stays 1
 * until ExecuteQuery's finally block, so a second StartQuery in that window returns false. The
 * SqlConnection is opened on first use and kept for later queries until Dispose closes it on a
 * separate thread. DataLoadedEventArgs carries parameters in and the DataSet or exception out.
 */
namespace Quest.Toad.SqlServer.Norlera.Activity
{
  using System;
  using System.Data;
  using System.Data.SqlClient;
  using System.Diagnostics;
  using System.Threading;
  using Quest.Toad.Db;
  using Quest.Toad.Notification;
  using Quest.Toad.Plugin;

  public class SqlQuery : IDisposable
  {
    private IConnection iconnection = null;
    private SqlConnection _sqlConnection;
    private SqlCommand _sqlCommand;
    private bool _isDisposed;
    private int _busy = 0;
    private string _query = string.Empty;

    public SqlQuery(IConnection connection)
    {
      iconnection = connection;
    }

    public delegate void DataLoadedEventHandler(DataLoadedEventArgs dataTable);

    /// <summary>
    /// Invoked on the worker thread, not the caller's, so a handler that touches controls must
    /// marshal back itself. Calling StartQuery from inside the handler returns false, because _busy
    /// is cleared only afterwards.
    /// </summary>
    public DataLoadedEventHandler DataLoaded;

    public bool StartQuery(string query, DataLoadedEventArgs dataLoadedEventArgs)
    {
      if (IsDisposed || _busy != 0)
        return false;
      Interlocked.Exchange(ref _busy, 1);

      _query = query;
      ThreadPool.QueueUserWorkItem(ExecuteQuery, dataLoadedEventArgs);
      return true;
    }

    #region ExecuteQuery

    private void ExecuteQuery(object oDataLoadedEventArgs)
    {
      try
      {
        DataLoadedEventArgs result = null;
        try
        {
          result = (DataLoadedEventArgs)oDataLoadedEventArgs;
          // The cast requires iconnection to be a SqlServerConnection; otherwise the
          // InvalidCastException reaches the handler through Exception.
          if (_sqlConnection == null)
          {
            var connection = (SqlServerConnection)iconnection;
            SqlServerProvider provider = new SqlServerProvider();
            string connectStr = provider.ConnectString(connection.ConnectOptions);
            _sqlConnection = new SqlConnection(connectStr);
            _sqlConnection.Open();
          }
          SqlParameter[] asqlParameters = result.Parameters;
          DataSet dsResult = null;
          using (_sqlCommand = new SqlCommand(_query, _sqlConnection))
          {
            if (asqlParameters != null && asqlParameters.Length > 0)
              _sqlCommand.Parameters.AddRange(asqlParameters);
            dsResult = new DataSet();
            using (SqlDataAdapter adapter = new SqlDataAdapter(_sqlCommand))
            {
              // Clearing the field hides the command from DisposeMethod during Fill; the using
              // block still disposes the command it captured when it began.
              _sqlCommand = null;
              adapter.Fill(dsResult);
            }
            result.Result = dsResult;
          }
        }
        catch (Exception ex)
        {
          // If the cast at the top failed, result is null here, this line throws, and the outer
          // catch reports it.
          result.Result = null;
          // Failures are reported through the args rather than thrown, so the handler still runs,
          // with Result null and Exception set.
          result.Exception = ex;
        }
        RiseDataLoaded(result);
      }
      catch (Exception ex2)
      {
        // Exceptions thrown by DataLoaded handlers end here and are reported rather than left
        // unhandled on the pool thread, where they would end the process.
        NotificationManager.Exception(this, ex2);
      }
      finally
      {
        Interlocked.Exchange(ref _busy, 0);
      }
    }

    private void RiseDataLoaded(DataLoadedEventArgs dataLoadedEventArgs)
    {
      if (DataLoaded != null)
        DataLoaded(dataLoadedEventArgs);
    }

    #endregion ExecuteQuery

    #region IDisposable Members

    public bool IsDisposed
    {
      get { return _isDisposed; }
    }

    /// <summary>
    /// Returns at once; cancelling and closing happen on a thread from Plugin.CreateThread, so
    /// IsDisposed can still read false briefly after this returns.
    /// </summary>
    public void Dispose()
    {
      if (IsDisposed == false)
      {
        Thread disposeThread = Plugin.CreateThread(DisposeMethod);
        disposeThread.Start();
      }
    }

    private void DisposeMethod()
    {
      try
      {
        // Set first so that StartQuery refuses new work; errors from Cancel, Dispose and Close are
        // swallowed so teardown still reaches the nulling of both fields.
        _isDisposed = true;
        if (_sqlCommand != null)
        {
          try
          {
            _sqlCommand.Cancel();
            _sqlCommand.Dispose();
          }
          catch { }
        }
        if (_sqlConnection != null)
        {
          try { _sqlConnection.Close(); }
          catch { }
        }
        _sqlCommand = null;
        _sqlConnection = null;
      }
      catch {}
    }

    #endregion
  }

  /// <summary>
  /// Event args for the data loaded event of the query
  /// </summary>
  public class DataLoadedEventArgs : EventArgs
  {
    private DataSet _dsResult;
    private SqlParameter[] _asqlParameters;
    private Exception _exception;
    public DataLoadedEventArgs(DataSet result)
    {
      this.Result = result;
    }

    /// <summary>
    /// A handle to the resulting data.
    /// </summary>
    
    public DataSet Result { [DebuggerStepThrough] get { return _dsResult; } [DebuggerStepThrough] set { _dsResult = value; } }


    /// <summary>
    /// Parameters needed for the query if any
    /// </summary>
    public SqlParameter[] Parameters { [DebuggerStepThrough] get { return _asqlParameters; } [DebuggerStepThrough] set { _asqlParameters = value; } }

    public Exception Exception { [DebuggerStepThrough] get { return _exception; } [DebuggerStepThrough] set { _exception = value; } }
  
  }
}
