/*
 * Lists the messages in one Service Broker queue, passing the database, schema and queue name as
 * SQL parameters. Instances are built only through GetTrl, which packs those names into the
 * parser. Init must register the query before use. When loading ends, the message body column is
 * hidden before completion is signalled.
 */
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.FastData;
namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{	
	public class ServiceBrokerQueueMessagesTrl: SSSqlTrl
	{		
		static Sql sql;

		/// <summary>
		/// Parameter order matches the parser fields GetTrl sets: Schema holds the database,
		/// Extra[1] the schema owner and DatabaseObject the queue.
		/// </summary>
		private ServiceBrokerQueueMessagesTrl(string trl, IConnection connection): base(trl, connection)
		{
			this.Sql = sql;
			SqlParameter param1 = new SqlParameter("@DatabaseName", this.Parser.Schema); 
			SqlParameter param2 = new SqlParameter("@SchemaName",this.Parser.Extra[1]); 
			SqlParameter param3 = new SqlParameter("@QueueName",this.Parser.DatabaseObject); 
			this.Parameters = new object[] { param1, param2, param3 }; 					
		}

		protected override void Done(object sender, System.EventArgs args)
		{
			//hide the message body column
			FastUtil.HideColumn(this.FastTable, "Message Body");
			// Called after the column is hidden so that listeners see the table with the column
			// already hidden.
			this.CompletelyDone();
		}

		static public ServiceBrokerQueueMessagesTrl GetTrl(string databaseName, string ownerName, string queueName, IConnection connection)
		{
			TrlParser parser = TrlHelper.GetParser(connection);
			parser.Type = "SERVICEBROKERQUEUEMESSAGES";
			parser.Schema = databaseName;
			parser.DatabaseObject = queueName;			
			// Index 0 is left empty; the constructor reads the owner only from index 1.
			parser.Extra = new string[] { string.Empty, ownerName };
			return new ServiceBrokerQueueMessagesTrl(parser.Trl, connection);		
		}

		static public void Init()
		{
			// The query is registered for SqlServer from version "9.0".
			sql = new Sql(typeof(ServiceBrokerQueueMessagesTrl),
            "ServiceBrokerQueueMessagesTrl",
            "Gets message list from queue",
				Query.ServiceBroker.ServiceBrokerQueueMessages,
				"SqlServer","9.0"
			);
		}

	}	
}
