/*
 * Holds the settings of a Service Broker endpoint and builds the T-SQL that creates or changes it.
 * When it is built from an endpoint Trl with data and a name, every setting is copied and a
 * shallow clone is kept as the baseline. GetScript emits ALTER AUTHORIZATION when the owner
 * differs, and an ALTER ENDPOINT rewritten from the CREATE text when other compared settings
 * differ. Equality goes property by property and skips properties marked CompareIgnore. Without a
 * baseline, or when nothing changed, the full CREATE ENDPOINT script is returned.
 */
using System;
using System.Text;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public class EndpointProperties : ICloneable, IEquatable<EndpointProperties>
    {
        #region Properties

        private string _name;

        private string _owner;
        /// <summary>
        /// Defaults to 4022 until a Trl supplies a port.
        /// </summary>
        private int _port = 4022;
        private bool _listenIpAddress;
        private string _ipAddress;
        private EndpointStates _state;
        private EndpointAutentication _autentication;
        private string _certificate;
        private EndpointProtocol _protocol;
        private EndpointEncryption _encryption;
        private EndpointAlgorithm _algorithm;
        private bool _forwardedMessages;
        private int _maxSize;

        private EndpointProperties _origProperties;

        /// <summary>
        /// Marked CompareIgnore, so equality ignores the baseline itself.
        /// </summary>
        [CompareIgnore]
        public EndpointProperties OriginalProperties
        {
            get { return _origProperties; }
            set { _origProperties = value; }
        }

        public EndpointProperties()
        {
        }

        /// <summary>
        /// A baseline exists only when the Trl is an endpoint Trl with data and a non-empty
        /// endpoint name; otherwise every field keeps its default.
        /// </summary>
        public EndpointProperties(ITrl trl, bool isAlter)
        {
            ServiceBrokerEndpointTrl endpointTrl = trl as ServiceBrokerEndpointTrl;
            if (null != endpointTrl && endpointTrl.Data != null && !string.IsNullOrEmpty(endpointTrl.EndpointName))
            {
                _name = endpointTrl.EndpointName;
                _owner = endpointTrl.Owner;
                _port = endpointTrl.Port;
                _listenIpAddress = endpointTrl.ListenIpAddress;
                _ipAddress = endpointTrl.IpAddress;
                _state = endpointTrl.State;
                _autentication = endpointTrl.Autentication;
                _certificate = endpointTrl.Certificate;
                _protocol = endpointTrl.Protocol;
                _encryption = endpointTrl.Encryption;
                _algorithm = endpointTrl.Algorithm;
                _forwardedMessages = endpointTrl.ForwardedMessages;
                _maxSize = endpointTrl.MaxSize;

                // MemberwiseClone copies the field values; the baseline's own _origProperties is
                // still null here, because it is assigned only after the clone is taken.
                _origProperties = (EndpointProperties) Clone();
            }
        }

        public EndpointAlgorithm Algorithm
        {
            get { return _algorithm; }
            set { _algorithm = value; }
        }

        public EndpointAutentication Autentication
        {
            get { return _autentication; }
            set { _autentication = value; }
        }

        public string Certificate
        {
            get { return _certificate; }
            set { _certificate = value; }
        }

        public EndpointEncryption Encryption
        {
            get { return _encryption; }
            set { _encryption = value; }
        }

        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        public bool ListenIpAddress
        {
            get { return _listenIpAddress; }
            set { _listenIpAddress = value; }
        }

        public int MaxSize
        {
            get { return _maxSize; }
            set { _maxSize = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Ignored by Equals; GetScript scripts an owner change on its own as ALTER AUTHORIZATION.
        /// </summary>
        [CompareIgnore]
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public EndpointProtocol Protocol
        {
            get { return _protocol; }
            set { _protocol = value; }
        }

        public EndpointStates State
        {
            get { return _state; }
            set { _state = value; }
        }

        public bool ForwardedMessages
        {
            get { return _forwardedMessages; }
            set { _forwardedMessages = value; }
        }
        #endregion

        public string GetScript()
        {
            var script = new StringBuilder();
            // An owner change alone yields just this statement; the ALTER ENDPOINT below follows
            // only when compared settings differ too.
            if(_origProperties != null && _owner != _origProperties.Owner)
                script.AppendLine(string.Format("ALTER AUTHORIZATION ON ENDPOINT::{0} TO {1};", DoeUtils.EncloseInSquareBrackets(_name), DoeUtils.EncloseInSquareBrackets(_owner)));

            if (_origProperties != null && !Equals(_origProperties))
            {
                string creation = GetCreationScript();
                // Only the leading "CREATE" keyword is swapped, so names, owner and certificate
                // are left as they are.
                creation = "ALTER" + creation.Substring("CREATE".Length);
                // The AUTHORIZATION clause is cut from the ALTER text. The search starts after the
                // ALTER ENDPOINT name, and the end is the STATE line that follows the owner, so
                // the span from the CRLF before AUTHORIZATION up to the CRLF before STATE is
                // removed. The name line is then followed directly by the STATE line.
                if (Owner != string.Empty)
                {
                    int authi = creation.IndexOf("\r\nAUTHORIZATION ", ("ALTER ENDPOINT " + DoeUtils.EncloseInSquareBrackets(_name)).Length);
                    int statei = creation.IndexOf("\r\nSTATE = ", authi + ("\r\nAUTHORIZATION " + DoeUtils.EncloseInSquareBrackets(_owner)).Length);
                    creation = creation.Remove(authi, statei - authi);
                }
                script.AppendLine(creation);
            }


            // An empty builder means there is no baseline or no difference, and then the full
            // CREATE script is returned.
            if (script.Length > 0)
            {
                return script.ToString();
            }

            return GetCreationScript();
        }

        private string GetCreationScript()
        {
            // Each clause starts on a CRLF, which the AUTHORIZATION removal in GetScript relies
            // on. LISTENER_IP is ALL unless ListenIpAddress is set, ALGORITHM appears only when
            // encryption is not Disabled, and MESSAGE_FORWARD_SIZE only when MaxSize is positive;
            // with MaxSize 0 and forwarding off, the clause ends as MESSAGE_FORWARDING = DISABLED
            // followed by ")".
            string creationSript =
           String.Format(
           "CREATE ENDPOINT {0} " +
           "\r\nAUTHORIZATION {1} " +
           "\r\nSTATE = {2} " +
           "\r\nAS TCP " +
           "\r\n( LISTENER_PORT = {3}, LISTENER_IP = {4} ) " +
           "\r\nFOR SERVICE_BROKER " +
           "\r\n( AUTHENTICATION = {5} , " +
           "\r\nENCRYPTION = {6} {7}, " +
           "\r\nMESSAGE_FORWARDING = {8} {9}) " +
           "",

           DoeUtils.EncloseInSquareBrackets(_name),
           DoeUtils.EncloseInSquareBrackets(_owner),
           _state,
           _port,
           !ListenIpAddress ? "ALL" : String.Format("({0})", _ipAddress),
           GetAutentication(),
           _encryption,
           _encryption == EndpointEncryption.Disabled
           ? string.Empty
           : string.Format("ALGORITHM {0} ", _algorithm.GlobalizedName()),
           _forwardedMessages ? "ENABLED" : "DISABLED",
           MaxSize > 0 ? String.Format(", MESSAGE_FORWARD_SIZE = {0}", MaxSize.ToString()) : String.Empty);
            return creationSript;

        }

        /// <summary>
        /// Windows and WinCert include the protocol, Certificate and WinCert include the
        /// certificate in brackets, and any other value puts the certificate before the Windows
        /// protocol.
        /// </summary>
        private string GetAutentication()
        {
            string autentication = "";
            string protocol = _protocol.ToString();

            if (_autentication == EndpointAutentication.Windows)
            {
                autentication = String.Format("WINDOWS {0}", protocol);
            }
            else if (_autentication == EndpointAutentication.Certificate)
            {
                autentication = String.Format("CERTIFICATE [{0}]", Certificate);
            }
            else if (_autentication == EndpointAutentication.WinCert)
            {
                autentication = String.Format("WINDOWS {0} CERTIFICATE [{1}]", protocol, Certificate);
            }
            else
            {
                autentication = String.Format("CERTIFICATE [{0}] WINDOWS {1}", Certificate, protocol);
            }
            return autentication;
        }

        /// <summary>
        /// Shallow copy: every field, including _origProperties, is copied by value or by
        /// reference.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }


        /// <summary>
        /// Passes the ignored-property names of this type to the comparison; the members carrying
        /// CompareIgnore here are Owner and OriginalProperties.
        /// </summary>
        public bool Equals(EndpointProperties other)
        {
            return DoeUtils.EqualsByProperties(this, other, AttributesUtils.GetIgnoredPropertyNames(typeof(EndpointProperties)));
        }

    }
}
