/*
 * Sender roles ANY, INITIATOR and TARGET, numbered 0 to 2.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts
{
    public enum MessageSendBy
    {
        ANY,
        INITIATOR,
        TARGET
    }
}
