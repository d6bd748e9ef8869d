/*
 * Message validation kinds, from NONE at 0 through VALID_XML at 3.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes
{
    public enum ValidationMessageTypes
    {
        NONE,
        EMPTY,
        WELL_FORMED_XML,
        VALID_XML
    }
}
