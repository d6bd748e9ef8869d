/*
 * Sends a one-off test message to a network name through the Win32 NetMessageBufferSend call and
 * reports whether the call succeeded.
 */
using System.Runtime.InteropServices;
using Quest.Toad.Processing;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    /// <summary>
    /// Sends network messages.
    /// </summary>
    public sealed class NetSend
    {
        [DllImport( "netapi32.dll" )]
        private static extern NET_API_STATUS NetMessageBufferSend( [MarshalAs( UnmanagedType.LPWStr )]string servername,
                                    [MarshalAs( UnmanagedType.LPWStr )]string msgname, [MarshalAs( UnmanagedType.LPWStr )]string fromname,
                                    [MarshalAs( UnmanagedType.LPWStr )]string buf, int buflen );

        private enum NET_API_STATUS
        {
            NERR_Success = 0,
            ERROR_ACCESS_DENIED = 5,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_NOT_SUPPORTED = 50,
            NERR_NetworkError = 2136,
            NERR_NameNotFound = 2273
        }

        public static bool SendTestNetSend( string sAddress )
        {
            string theMessage = Global.ApplicationTitle;

            theMessage += Global.GetString( typeof( NetSend ), " net send test notification - please ignore." );

            NET_API_STATUS theSendStatus;

            using ( new Busy() )
            {
                // The buffer length is in bytes: the string is marshalled as UTF-16 at two bytes
                // per character, so a 40-character message passes 80. The call runs inside a Busy
                // scope that is disposed as soon as the call returns.
                theSendStatus = NetMessageBufferSend( null, sAddress, null, theMessage, theMessage.Length * 2 );
            }
            // Any status other than NERR_Success, whether it is listed in the enum or not, yields
            // false.
            return ( theSendStatus == NET_API_STATUS.NERR_Success );
        }
    }
}
