/*
 * Encryption modes; Disabled is an alias with the same value 0 as DISABLED.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public enum EndpointEncryption
    {
        DISABLED,
        SUPPORTED,
        REQUIRED,
        Disabled = DISABLED
    }
}
