using System;
using System.Collections.Generic;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
  /// <summary>
  /// This describes one service broker contract. Id and MessageTypes are only held here and are
  /// never filled in by this class.
  /// </summary>
  public class ServiceBrokerContractTrl : BaseTrl, ITrlImages, ITrlDrop
  {
    #region Members
    private int _id;
    /// <summary>
    /// The list starts empty, not null, so callers can add to it straight away. The setter can
    /// still put in null.
    /// </summary>
    private List<MessageType> _messageTypes = new List<MessageType>();
    #endregion

    public ServiceBrokerContractTrl(string trl, IConnection conn)
      : base(trl, conn)
    {
    }

    public override string Name
    {
      get
      {
        return this.Parser.DatabaseObject;
      }
    }
    
    public List<MessageType> MessageTypes
    {
      get { return _messageTypes; }
      set { _messageTypes = value; }
    }

    #region Static methods
    /// <summary>
    /// Creates a trl-locator given the iconnection-object, the database and owner names,
    /// and the contract name.
    /// </summary>
    /// <returns>A string that refers to a service broker contract.</returns>
    public static string GetTrlLocator( IConnection iconnection, string databaseName, string ownerName, string contractName )
    {
      TrlParser parser = new TrlParser( iconnection.TypeTrl );
      parser.Type = "SERVICEBROKERCONTRACTS";
      parser.Schema = databaseName;
      parser.DatabaseObject = contractName;
      // This uses the same Extra layout as the queue locator: slot 0 empty and the owner in slot
      // 1.
      parser.Extra = new string[] { string.Empty, ownerName }; // we can encapsulate schema info like this but starting with the second element... first element is schema
      string trl = parser.Trl;
      return trl;
    }

    /// <summary>
    /// Factory returns a new instance of a ServiceBrokerContractTrl given a connection and a trl-locator.
    /// </summary>
    /// <returns>A trl that refers to a service broker contract.</returns>
    public static ServiceBrokerContractTrl GetTrl( IConnection iconnection, string databaseName, string ownerName, string contractName )
    {
      string trlLocator = ServiceBrokerContractTrl.GetTrlLocator( iconnection, databaseName, ownerName, contractName );
      ServiceBrokerContractTrl trl = new ServiceBrokerContractTrl( trlLocator, iconnection );
      return trl;
    }
    #endregion
 
    #region ITrlImages Members
    /// <summary>
    /// The selected and state images both reuse 832.
    /// </summary>
    public int ImageIndex
    {
      get
      {
        return 832;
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

    public int Id
    {
      get { return _id; }
      set { _id = value; }
    }

    #region ITrlDrop Members

    /// <summary>
    /// Only the contract name is bracketed, with no owner prefix. For example, "C1" gives DROP
    /// CONTRACT [C1].
    /// </summary>
    public string GetDropSql(object options)
    {
      return string.Format("DROP CONTRACT {0}", Quest.Toad.SqlServer.Doe.Utils.DoeUtils.EncloseInSquareBrackets(new string[] { this.Parser.DatabaseObject }));
    }

    public Quest.Toad.Trl.ITrl[] GetDropExtraTrls(object options)
    {
      return null;
    }

    #endregion
  }
}
