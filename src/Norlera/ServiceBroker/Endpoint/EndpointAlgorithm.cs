/*
 * Algorithm choices; only the two combined members carry display labels.
 */
using Quest.Toad.GlobalizedProperties;


namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public enum EndpointAlgorithm
    {
        RC4,
        AES,
	
		[GlobalizedName("AES RC4")]
        AES_RC4,

		[GlobalizedName("RC4 AES")]
        RC4_AES
    }
}
