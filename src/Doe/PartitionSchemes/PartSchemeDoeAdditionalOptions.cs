/*
 * Plain data holder for extra partition scheme settings: the function and database to use, the
 * connection, whether filestream applies, and flags that lock the function and filestream choices.
 * Each property reads and writes its field directly, with no validation or change notification.
 */
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.PartitionSchemes
{
  public class PartSchemeDoeAdditionalOptions
  {
    /// <summary>
    /// Both strings start empty rather than null, but their setters also accept null.
    /// </summary>
    string _partitionFunction = string.Empty;
    string _databaseName = string.Empty;
    bool _isFilestream;
    bool _partFunctionReadonly;
    bool _isFilestreamReadonly;
    IConnection _iconnection;

    public string PartitionFunction
    {
      get { return _partitionFunction; }
      set { _partitionFunction = value; }
    }

    public bool IsFilestream
    {
      get { return _isFilestream; }
      set { _isFilestream = value; }
    }

    public bool PartFunctionReadonly
    {
      get { return _partFunctionReadonly; }
      set { _partFunctionReadonly = value; }
    }
    public bool IsFilestreamReadonly
    {
      get { return _isFilestreamReadonly; }
      set { _isFilestreamReadonly = value; }
    }

    public IConnection Connection
    {
      get { return _iconnection; }
      set { _iconnection = value; }
    }

    public string Database
    {
      get { return _databaseName; }
      set { _databaseName = value; }
    }

  }
}
