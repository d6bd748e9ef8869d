using System;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
  /// <summary>
  /// This describes one service broker queue. The queue settings are plain holders that this class
  /// never loads or checks.
  /// </summary>
  public class ServiceBrokerQueueTrl : BaseTrl, ITrlDrop, ITrlImages
  {
    #region Members
    private bool _isEnqueueEnabled;
    private bool _isRetentionEnabled;
    private bool _isActivationEnabled;
    private string _procedureName;
    private string _ownerProcedure;
    private string _fileGroup;
    private int _maxReaders; 
    #endregion

    public ServiceBrokerQueueTrl(string trl, IConnection conn)
      : base(trl, conn)
    {
    }

    /// <summary>
    /// The queue name is the DatabaseObject part of the locator.
    /// </summary>
    public override string Name
    {
      get
      {
        return this.Parser.DatabaseObject;
      }
    }

    public string FileGroup
    {
      get { return _fileGroup; }
      set { _fileGroup = value; }
    }

    public bool IsActivationEnabled
    {
      get { return _isActivationEnabled; }
      set { _isActivationEnabled = value; }
    }

    public bool IsEnqueueEnabled
    {
      get { return _isEnqueueEnabled; }
      set { _isEnqueueEnabled = value; }
    }

    public bool IsRetentionEnabled
    {
      get { return _isRetentionEnabled; }
      set { _isRetentionEnabled = value; }
    }

    public int MaxReaders
    {
      get { return _maxReaders; }
      set { _maxReaders = value; }
    }

    public string OwnerProcedure
    {
      get { return _ownerProcedure; }
      set { _ownerProcedure = value; }
    }

    public string ProcedureName
    {
      get { return _procedureName; }
      set { _procedureName = value; }
    }

    #region Static methods
    /// <summary>
    /// Creates a trl-locator given the iconnection-object, the database and owner names,
    /// and the queue name.
    /// </summary>
    /// <returns>A string that refers to a service broker queue.</returns>
    public static string GetTrlLocator(IConnection iconnection, string databaseName, string ownerName, string queueName)
    {
      TrlParser parser = new TrlParser(iconnection.TypeTrl);
      parser.Type = "SERVICEBROKERQUEUES";
      parser.Schema = databaseName;
      parser.DatabaseObject = queueName;
      // Slot 0 of Extra is left empty and slot 1 holds the owner. GetDropSql reads Extra[1], so
      // this order must be kept.
      parser.Extra = new string[] { string.Empty, ownerName }; // we can encapsulate schema info like this but starting with the second element... first element is schema
      string trl = parser.Trl;
      return trl;
    }

    /// <summary>
    /// Factory returns a new instance of a ServiceBrokerQueueTrl given a connection and a trl-locator.
    /// </summary>
    /// <returns>A trl that refers to a service broker queue.</returns>
    public static ServiceBrokerQueueTrl GetTrl(IConnection iconnection, string databaseName, string ownerName, string queueName)
    {
      // The database name goes into Schema, and the owner goes into Extra, not Schema.
      string trlLocator = ServiceBrokerQueueTrl.GetTrlLocator(iconnection, databaseName, ownerName, queueName);
      ServiceBrokerQueueTrl trl = new ServiceBrokerQueueTrl(trlLocator, iconnection);
      return trl;
    }
    #endregion

    #region ITrlDrop Members

    public string GetDropSql(object options)
    {
      // This produces a two-part name from owner and queue, for example owner "dbo" and queue "Q1"
      // give DROP QUEUE [dbo].[Q1]. The locator must have been made by GetTrlLocator so that
      // Extra[1] exists.
      return string.Format("DROP QUEUE {0}", Quest.Toad.SqlServer.Doe.Utils.DoeUtils.EncloseInSquareBrackets( new string[] { this.Parser.Extra[ 1 ], this.Parser.DatabaseObject } ));
    }

    /// <summary>
    /// Dropping a queue brings no other nodes along with it.
    /// </summary>
    public Quest.Toad.Trl.ITrl[] GetDropExtraTrls(object options)
    {
      return null;
    }

    #endregion

    #region ITrlImages Members
    /// <summary>
    /// All three image indexes are the same fixed value, 835.
    /// </summary>
    public int ImageIndex
    {
      get
      {
        return 835;
      }
    }

    public int SelectedImageIndex
    {
      get
      {
        return ImageIndex;
      }
    }

    public int StateImageIndex
    {
      get
      {
        return ImageIndex;
      }
    }

    #endregion
  }
}
