/*
 * Lists the Service Broker conversations of one database and turns each result row into a
 * per-conversation object. Init must run before any instance is built, because the constructor
 * copies the shared sqlQuery into the instance. GetTrlLocator and GetTrl build the locator string,
 * and its schema part becomes the @DatabaseName parameter. Done post-processes the loaded
 * FastTable: it relabels and hides columns, prepends an icon column chosen from each row's state,
 * then calls CompletelyDone. CreateTrl maps row fields onto a ServiceBrokerConversationTrl, and
 * GetListConversationGroups collects the distinct group ids of the objects GetTrls returns.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Controls;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations;
using System.Resources;
using Quest.Toad.Exceptions;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
  public class ServiceBrokerConversationListTrl : SSFilteredSqlTrl, ITrlImages
  {
    /// <summary>
    /// Shared by all instances and assigned only by Init; until Init runs it is null, and the
    /// constructor copies that null into Sql.
    /// </summary>
    private static Sql sqlQuery;

    public ServiceBrokerConversationListTrl(string trl, IConnection conn)
      : base(trl, conn)
    {
      this.Sql = sqlQuery;
      // The database name reaches the query through Parser.Schema, which GetTrlLocator filled from
      // its databaseName argument.
      this.Parameters = new object[]
      {
        new System.Data.SqlClient.SqlParameter("@DatabaseName", this.Parser.Schema)
      };
      Description = DoeUtils.GetGlobalizedName(Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(this));
    }

    protected override void Done(object sender, EventArgs args)
    {
      FastUtil.RenameCaption(this.FastTable, "conversation_handle", "Handle");
      FastUtil.RenameCaption(this.FastTable, "conversation_id", "Id");
      FastUtil.RenameCaption(this.FastTable, "state_desc", "State");
      FastUtil.RenameCaption(this.FastTable, "Service", "Initiating service");
      FastUtil.RenameCaption(this.FastTable, "Queue", "Queue Name");
      FastUtil.RenameCaption(this.FastTable, "far_service", "Target Service");
      FastUtil.RenameCaption(this.FastTable, "Contract", "Contract Name");
      FastUtil.RenameCaption(this.FastTable, "is_initiator", "Initiator");
      FastUtil.HideColumn(this.FastTable, "conversation_group_id");
      FastUtil.HideColumn(this.FastTable, "OwnerContract");
      FastUtil.HideColumn(this.FastTable, "far_broker_instance");
      FastUtil.HideColumn(this.FastTable, "lifetime");
      FastUtil.HideColumn(this.FastTable, "dialog_timer");

      // Index 0 makes the icon column the first column; the blank caption set below leaves its
      // header empty.
      this.FastTable.Columns.Insert(0, new FastColumn("SpecialImageIndexColumn", typeof(int)));
      this.FastTable.AcceptChanges();
      FastUtil.RenameCaption(this.FastTable, "SpecialImageIndexColumn", " ");

      // BeginLoadData and EndLoadData bracket the per-row icon writes, and AcceptChanges
      // afterwards commits them.
      this.FastTable.BeginLoadData();
      EnumConversationState state;
      //Set icons
      foreach (FastRow row in this.FastTable.Rows)
      {
        // An unrecognised state_desc comes back as CONVERSING from GetStateByString, so it gets
        // the plain 833 image, the same as the default branch.
        state = GetStateByString(DoeUtils.ReadSqlStringField(row, "state_desc"));
        switch (state)
        {
          case EnumConversationState.CLOSED:
            // Non-conversing states combine a second index with the base 833 image through
            // CompositeImageManager, and paired inbound/outbound states share one result.
            row["SpecialImageIndexColumn"] = CompositeImageManager.CompositeImageIndex(444, 833);
          break;
          case EnumConversationState.CONVERSING:
            row["SpecialImageIndexColumn"] = 833;
          break;
          case EnumConversationState.DISCONNECTED_INBOUND:
          case EnumConversationState.DISCONNECTED_OUTBOUND:
            row["SpecialImageIndexColumn"] = CompositeImageManager.CompositeImageIndex(445, 833);
          break;
          case EnumConversationState.STARTED_OUTBOUND:
          case EnumConversationState.STARTED_INBOUND:          
            row["SpecialImageIndexColumn"] = CompositeImageManager.CompositeImageIndex(443, 833);
          break;
          case EnumConversationState.ERROR:
            row["SpecialImageIndexColumn"] = CompositeImageManager.CompositeImageIndex(355, 833);
          break;
          default:
            row["SpecialImageIndexColumn"] = 833;
          break;          
        }
      }
      this.FastTable.EndLoadData();
      this.FastTable.AcceptChanges();
      CompletelyDone();
    }

    /// <summary>
    /// Parsing ignores case, so "closed" yields CLOSED; null or unmatched text throws, the
    /// exception is swallowed, and CONVERSING is returned instead.
    /// </summary>
    private EnumConversationState GetStateByString(string state)
    {
      EnumConversationState enmState = EnumConversationState.CONVERSING; 
      try
      { 
        enmState  = (EnumConversationState)Enum.Parse(typeof(EnumConversationState), state, true);
      }
      catch {}
      return enmState;
    }

    /// <summary>
    /// The type name and database name are set on a parser built from the connection's TypeTrl, and
    /// its Trl property yields the locator string that the constructor later parses back.
    /// </summary>
    public static string GetTrlLocator(IConnection iconnection, string databaseName)
    {
      TrlParser parser =
        new TrlParser(iconnection.TypeTrl)
        {
          Type = "SERVICEBROKERCONVERSATIONS",
          Schema = databaseName
        };

      return parser.Trl;
    }

    public static ServiceBrokerConversationListTrl GetTrl(IConnection iconnection, string databaseName)
    {
      string strTrl = GetTrlLocator(iconnection, databaseName);

      ServiceBrokerConversationListTrl trl = new ServiceBrokerConversationListTrl(strTrl, iconnection);
      
      return trl;
    }

    /// <summary>
    /// Keeps the first occurrence of each group id in encounter order; the List.Contains check is
    /// linear, so the cost grows with the square of the conversation count.
    /// </summary>
    public List<string> GetListConversationGroups()
    {
        List<string> l = new List<string>();
        foreach(ServiceBrokerConversationTrl trl in GetTrls())
        {
            if (!l.Contains(trl.RelatedConversationGroupId))
            {
                l.Add(trl.RelatedConversationGroupId);
            }
        }

        return l;
    }

    protected override ITrl CreateTrl(FastRow row)
    {
      string conversationName;
      ServiceBrokerConversationTrl conversationTrl;
      // The conversation GUID, in its default string form, serves as the name that
      // ServiceBrokerConversationTrl.GetTrl looks up within the same database.
      Guid conversationId = DoeUtils.ReadSqlGuidField(row, "conversation_id");
      conversationName = conversationId.ToString();

      conversationTrl = ServiceBrokerConversationTrl.GetTrl(this.Connection, this.Parser.Schema, conversationName);
      conversationTrl.RelatedConversationGroupId = DoeUtils.ReadSqlGuidField(row, "conversation_group_id").ToString();
      conversationTrl.ContractName = DoeUtils.ReadSqlStringField(row, "Contract");
      conversationTrl.ContractOwner = DoeUtils.ReadSqlStringField(row, "OwnerContract");
      conversationTrl.InitiatorServiceName = DoeUtils.ReadSqlStringField(row, "Service");
      conversationTrl.LifeTime = DoeUtils.ReadSqlDateTimeField(row, "lifetime");
      conversationTrl.RelatedConversationHandle = DoeUtils.ReadSqlGuidField(row, "conversation_handle").ToString();
      conversationTrl.TargetServiceName = DoeUtils.ReadSqlStringField(row, "far_service");
      conversationTrl.ServiceBrokerInstance = DoeUtils.ReadSqlStringField(row, "far_broker_instance");
      conversationTrl.Queue = DoeUtils.ReadSqlStringField(row, "Queue");
      // The queue owner comes from the Schema column, not from a column named after the owner.
      conversationTrl.QueueOwner = DoeUtils.ReadSqlStringField(row, "Schema");

      return conversationTrl;
    }

    /// <summary>
    /// Must be called before any constructor runs, because it creates the query object that every
    /// instance shares.
    /// </summary>
    public static void Init()
    {
      sqlQuery = new Sql(typeof(ServiceBrokerConversationListTrl), "ServiceBrokerConversationListTrl",
        "Conversations", ServiceBrokerConversations.SERVICEBROKERCONVERSATIONS, "SqlServer", "9.0");
    }

    #region ITrlImages Members

    /// <summary>
    /// Returns 833, the same base image the rows use; SelectedImageIndex and StateImageIndex reuse
    /// it, so the list icon never changes.
    /// </summary>
    public int ImageIndex
    {
      get { return 833; }
    }

    public int SelectedImageIndex
    {
      get { return ImageIndex; }
    }

    public int StateImageIndex
    {
      get { return ImageIndex; }
    }

    #endregion

  }
}
