/*
 * Protocol choices NTLM, KERBEROS and NEGOTIATE, numbered 0 to 2.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public enum EndpointProtocol
    {
        NTLM,
        KERBEROS,
        NEGOTIATE
    }
}
