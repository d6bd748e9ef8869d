/*
 * Endpoint states; STARTED is 0 and therefore the default value.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public enum EndpointStates
    {
        STARTED,
        STOPPED,
        DISABLED
    }
}
