/*
 * Converts integer endpoint codes into the endpoint enums. One authentication code yields both an
 * authentication kind and a protocol, and one encryption code yields both an encryption mode and
 * an algorithm. Each method starts from a default and returns it for any code not listed in its
 * switch.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public static class EndpointEnumeratorHelper
    {
        /// <summary>
        /// Codes fall in groups: 1–3 give Windows, 4 gives Certificate, 5–7 give WinCert, and 8–10
        /// give CertWin. Any other value, including 0, keeps the Windows default.
        /// </summary>
        public static EndpointAutentication GetAutentication(int autentication)
        {
            EndpointAutentication convertedAutentication = EndpointAutentication.Windows;
            switch (autentication)
            {
                case 1:
                case 2:
                case 3:
                    convertedAutentication = EndpointAutentication.Windows;
                    break;
                case 4:
                    convertedAutentication = EndpointAutentication.Certificate;
                    break;
                case 5:
                case 6:
                case 7:
                    convertedAutentication = EndpointAutentication.WinCert;
                    break;
                case 8:
                case 9:
                case 10:
                    convertedAutentication = EndpointAutentication.CertWin;
                    break;
            }
            return convertedAutentication;
        }

        /// <summary>
        /// Reads the same code as GetAutentication, using its position within each group. The first
        /// in a group gives NTLM, the second KERBEROS, and the third NEGOTIATE. For example, 6
        /// means WinCert with KERBEROS. Code 4 and unlisted values return NEGOTIATE.
        /// </summary>
        public static EndpointProtocol GetProtocol(int authentication)
        {
            EndpointProtocol convertedAuthentication = EndpointProtocol.NEGOTIATE;
            switch (authentication)
            {
                case 1:
                case 5:
                case 8:
                    convertedAuthentication = EndpointProtocol.NTLM;
                    break;
                case 2:
                case 6:
                case 9:
                    convertedAuthentication = EndpointProtocol.KERBEROS;
                    break;
                case 3:
                case 7:
                case 10:
                    convertedAuthentication = EndpointProtocol.NEGOTIATE;
                    break;
            }
            return convertedAuthentication;
        }

        /// <summary>
        /// 0 means DISABLED; 1, 2, 5 and 6 mean REQUIRED; 3, 4, 7 and 8 mean SUPPORTED. Unlisted
        /// values keep the REQUIRED default.
        /// </summary>
        public static EndpointEncryption GetEncryption(int encryption)
        {
            EndpointEncryption convertedEncryption = EndpointEncryption.REQUIRED;
            switch (encryption)
            {
                case 0:
                    convertedEncryption = EndpointEncryption.DISABLED;
                    break;
                case 1:
                case 2:
                case 5:
                case 6:
                    convertedEncryption = EndpointEncryption.REQUIRED;
                    break;
                case 3:
                case 4:
                case 7:
                case 8:
                    convertedEncryption = EndpointEncryption.SUPPORTED;
                    break;
            }
            return convertedEncryption;
        }

        /// <summary>
        /// Pairs with GetEncryption on the same code: 1 and 3 give RC4, 2 and 4 give AES, 5 and 7
        /// give RC4_AES, 6 and 8 give AES_RC4. For example, 7 means SUPPORTED with RC4_AES. Code 0
        /// and unlisted values return RC4.
        /// </summary>
        public static EndpointAlgorithm GetAlgorithm(int encryption)
        {
            EndpointAlgorithm convertedEncryption = EndpointAlgorithm.RC4;
            switch (encryption)
            {
                case 1:
                case 3:
                    convertedEncryption = EndpointAlgorithm.RC4;
                    break;
                case 2:
                case 4:
                    convertedEncryption = EndpointAlgorithm.AES;
                    break;
                case 5:
                case 7:
                    convertedEncryption = EndpointAlgorithm.RC4_AES;
                    break;
                case 6:
                case 8:
                    convertedEncryption = EndpointAlgorithm.AES_RC4;
                    break;
            }
            return convertedEncryption;
        }
    }
}
