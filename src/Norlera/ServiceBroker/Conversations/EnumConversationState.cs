/*
 * Conversation states numbered 0 to 6, from STARTED_OUTBOUND to ERROR; STARTED_OUTBOUND is the
 * default.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    public enum EnumConversationState
    {
        STARTED_OUTBOUND,
        STARTED_INBOUND,
        CONVERSING,
        DISCONNECTED_INBOUND,
        DISCONNECTED_OUTBOUND,
        CLOSED,
        ERROR
    }
}
