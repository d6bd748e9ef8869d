/*
 * Authentication choices with upper-case labels; for example, WinCert shows as WINDOWS OR
 * CERTIFICATE, and CertWin shows the reverse.
 */
using Quest.Toad.GlobalizedProperties;


namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public enum EndpointAutentication
    {
		[GlobalizedName("WINDOWS")]
        Windows,

		[GlobalizedName("CERTIFICATE")]
        Certificate,

		[GlobalizedName("WINDOWS OR CERTIFICATE")]
        WinCert,

		[GlobalizedName("CERTIFICATE OR WINDOWS")]
        CertWin
    }
}
