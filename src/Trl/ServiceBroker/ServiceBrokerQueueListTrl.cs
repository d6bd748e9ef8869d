/*
 * Lists the Service Broker queues of the database named in the locator's Schema slot. When the
 * load completes, Done adds three text columns showing "ON" or "OFF" for the enqueue, retention
 * and activation flags, and hides the raw flag columns and IsMsShipped. CreateTrl builds a
 * ServiceBrokerQueueTrl from each row, copying its flags, activation procedure and owner, reader
 * limit and filegroup. Init must run before construction so that sqlQuery is set.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
   public class ServiceBrokerQueueListTrl : SSFilteredSqlTrl, ITrlImages
   {
      private static Sql sqlQuery;

      public ServiceBrokerQueueListTrl(string trl, IConnection conn)
         : base(trl, conn)
      {
         Sql = sqlQuery;
         Parameters = new object[] { 
            new SqlParameter("@DatabaseName", Parser.Schema)
         };
         Description = Common.Utils.TrlTypeNameToToadObjectType(this).GetGlobalizedName();
      }

      protected override void Done(object sender, EventArgs args)
      {
         // QueueStatus and ActivationStatus get display captions; Retention is added without one.
         FastTable.Columns.Add("QueueStatus", typeof(string), "Queue Status");
         FastTable.Columns.Add("Retention", typeof(string));
         FastTable.Columns.Add("ActivationStatus", typeof(string), "Activation Status");

         // Calculate values
         FastTable.AcceptChanges();      
         // Each boolean flag becomes text, so a row with IsEnqueueEnabled true shows QueueStatus
         // "ON".
         foreach (FastRow row in FastTable.Rows)
         {
            bool isMessageFlow = row.ReadSqlBooleanField("IsEnqueueEnabled");
            bool isRetention = row.ReadSqlBooleanField("IsRetentionEnabled");
            bool isActivatedEnabled = row.ReadSqlBooleanField("IsActivationEnabled");
            row["QueueStatus"] = (isMessageFlow ? "ON" : "OFF");
            row["Retention"] = (isRetention ? "ON" : "OFF");
            row["ActivationStatus"] = (isActivatedEnabled ? "ON" : "OFF");
         }

         // Hide unnecessary columns:
         FastUtil.HideColumn(FastTable, "IsEnqueueEnabled");
         // CreateTrl still reads IsEnqueueEnabled, IsRetentionEnabled and IsActivationEnabled from
         // each row after these calls.
         FastUtil.HideColumn(FastTable, "IsRetentionEnabled");
         FastUtil.HideColumn(FastTable, "IsActivationEnabled");
         FastUtil.HideColumn(FastTable, "IsMsShipped");
         // The second AcceptChanges commits the computed ON/OFF values.
         FastTable.AcceptChanges();
         CompletelyDone();
      }

      protected override ITrl CreateTrl(FastRow row)
      {
         string schema = row.ReadSqlStringField("Schema");
         string queueName = row.ReadSqlStringField("Queue Name");
         
         // The database comes from this list's locator, and the queue's own schema comes from the
         // row.
         ServiceBrokerQueueTrl queueTrl = ServiceBrokerQueueTrl.GetTrl(Connection, Parser.Schema, schema, queueName);
         queueTrl.IsActivationEnabled = row.ReadSqlBooleanField("IsActivationEnabled");
         queueTrl.IsEnqueueEnabled = row.ReadSqlBooleanField("IsEnqueueEnabled");
         queueTrl.IsRetentionEnabled = row.ReadSqlBooleanField("IsRetentionEnabled");
         string activation = row.ReadSqlStringField("Procedure Name");
         queueTrl.ProcedureName = activation;
         queueTrl.OwnerProcedure = row.ReadSqlStringField("User");
         queueTrl.MaxReaders = row.ReadSqlInt32Field("Max Queue Readers");
         // A reader limit of 0 is stored as 1, while a limit of 5 stays 5.
         if (queueTrl.MaxReaders == 0)
         {
            queueTrl.MaxReaders = 1;
         }
         queueTrl.FileGroup = row.ReadSqlStringField("Filegroup Name");

         return queueTrl;
      }

      public static string GetTrlLocator(IConnection iconnection, string databaseName)
      {
         // The Type is "SERVICEBROKERQUEUES", and the database name goes into the Schema slot.
         TrlParser parser = new TrlParser(iconnection.TypeTrl)
         { Type = "SERVICEBROKERQUEUES", Schema = databaseName };
         return parser.Trl;
      }

      public static ServiceBrokerQueueListTrl GetTrl(IConnection iconnection, string databaseName)
      {
         string value = GetTrlLocator(iconnection, databaseName);
         var trl  = new ServiceBrokerQueueListTrl(value, iconnection);
         return trl;
      }

      #region ITrl Members
      public int ImageIndex
      {
         get { return 835; }
      }

      public int SelectedImageIndex { get { return ImageIndex; } }
      public int StateImageIndex { get { return ImageIndex; } }
      #endregion

      public static void Init()
      {
         // Registers only the SqlServer 9.0 query.
         sqlQuery = new Sql(typeof(ServiceBrokerQueueListTrl),
                            "ServiceBrokerQueuesTrl", 
                            "Queues", 
                            Query.ServiceBroker.ServiceBrokerQueues, 
                            "SqlServer",
                            "9.0");
      }
   }
}
