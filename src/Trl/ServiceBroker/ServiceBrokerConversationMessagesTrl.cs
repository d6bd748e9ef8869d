/*
 * Lists the messages of one conversation in a Service Broker queue by running a shared query with
 * four parameters. The constructor is private, so instances come only from GetTrl. GetTrl packs
 * the database, owner, queue and conversation handle into the location, and the constructor reads
 * them back. Init must run first to build the query, which is registered for version 9.0.
 */
using System;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerConversationMessagesTrl : SSSqlTrl
    {
        private static Sql sql;

        /// <summary>
        /// The parser slots must match GetTrl: Schema is the database, Extra[1] the owner,
        /// DatabaseObject the queue and Extra[2] the conversation handle.
        /// </summary>
        private ServiceBrokerConversationMessagesTrl(string trl, IConnection connection)
            : base(trl, connection)
        {
            Sql = sql;

            SqlParameter databaseParameter = new SqlParameter("@DatabaseName", Parser.Schema);
            SqlParameter schemaParameter = new SqlParameter("@SchemaName", Parser.Extra[1]);
            SqlParameter queueParameter = new SqlParameter("@QueueName", Parser.DatabaseObject);
            SqlParameter conversationHandleParameter = new SqlParameter("@ConversationHandle", Parser.Extra[2]);

            Parameters = new SqlParameter[] { databaseParameter, schemaParameter, queueParameter, conversationHandleParameter };
        }

        public static ServiceBrokerConversationMessagesTrl GetTrl(string databaseName, string ownerName, string queueName, string conversationHandle, IConnection connection)
        {
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "SERVICEBROKERCONVERSATIONMESSAGES";
            parser.Schema = databaseName;
            parser.DatabaseObject = queueName;
            // Extra[0] stays empty so that owner and handle land at indexes 1 and 2.
            parser.Extra = new string[] { string.Empty, ownerName, conversationHandle };
            return new ServiceBrokerConversationMessagesTrl(parser.Trl, connection);
        }

        public static void Init()
        {
            sql = new Sql(typeof(ServiceBrokerConversationMessagesTrl), "ServiceBrokerConversationMessagesTrl",
                "Gets message list from queue", Quest.Toad.SqlServer.Query.ServiceBroker.ServiceBrokerConversationMessages, "SqlServer", "9.0");
        }
    }
}
