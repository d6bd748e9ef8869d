/*
 * Reads the settings of one Service Broker endpoint and exposes them as read-only properties. It
 * also builds the statement that drops the endpoint. Init must run before any instance is made,
 * because the constructor copies whatever the shared static query holds at that moment. When the
 * query finishes, Done copies the first result row into the private fields, and the Data getter
 * repeats that copy whenever base data exists. One encryption column supplies both the algorithm
 * and the encryption values, and one authentication column supplies both the authentication and
 * the protocol values.
 */
using System;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerEndpointTrl : SSFilteredSqlTrl, ITrlDrop, ITrlImages
    {
        /// <summary>
        /// Shared query object set by Init. An instance built before Init has run receives null
        /// here.
        /// </summary>
        static Sql sql;
        private string _name;
        private string _owner;
        private int _port;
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

        public ServiceBrokerEndpointTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = sql;
            Description = DoeUtils.GetGlobalizedName(Common.Utils.TrlTypeNameToToadObjectType(this));
        }

        protected override void Done(object sender, EventArgs args)
        {
            SetDataFromFastTableToProperties();           
            
            CompletelyDone();
        }
        private void SetDataFromFastTableToProperties()
        {
            // Only the first row is read, and any further rows are ignored. With no rows, only the
            // four string fields are reset to empty; the numeric, boolean and enum fields keep
            // their earlier values, which are zero or false on a fresh instance.
            if (FastTable.Rows.Count > 0)
            {
                FastRow r = FastTable.Rows[0];

                _name = DoeUtils.ReadSqlStringField(r, "PointName");
                _owner = DoeUtils.ReadSqlStringField(r, "PointOwner");
                _forwardedMessages = DoeUtils.ReadSqlBooleanField(r, "PointForward");
                _maxSize = DoeUtils.ReadSqlInt32Field(r, "PointForwardSize");
                _port = DoeUtils.ReadSqlInt32Field(r, "TcpPort");
                _ipAddress = DoeUtils.ReadSqlStringField(r, "ListnerIp");
                _certificate = DoeUtils.ReadSqlStringField(r, "PointCertificate");
                // The integer is turned into text and parsed. A numeric string that fits the
                // enum's underlying type always parses, so a number with no named member is kept
                // as that raw number. If parsing fails, _state becomes the enum's default.
                Enum.TryParse(DoeUtils.ReadSqlInt32Field(r, "PointState").ToString(), out _state);
                // True exactly when a listener address was read. A null or empty address gives
                // false.
                _listenIpAddress = !String.IsNullOrEmpty(_ipAddress);
                int pointEncrypt = DoeUtils.ReadSqlInt32Field(r, "PointEncrypt");
                int pointAuten = DoeUtils.ReadSqlInt32Field(r, "PointAutent");

                // pointEncrypt feeds both _algorithm and _encryption, and pointAuten feeds both
                // _autentication and _protocol. The helpers decide how each number splits.
                _algorithm = EndpointEnumeratorHelper.GetAlgorithm(pointEncrypt);

                _autentication = EndpointEnumeratorHelper.GetAutentication(pointAuten);

                _encryption = EndpointEnumeratorHelper.GetEncryption(pointEncrypt);

                _protocol = EndpointEnumeratorHelper.GetProtocol(pointAuten);                                        
            }
            else
            {
                _name = _owner = _ipAddress = _certificate = string.Empty;
            }
        }


        public override object Data
        {
            get
            {
                // Each read copies the row into the fields again whenever base data exists. This
                // lets callers such as GetDropSql get filled properties simply by reading Data.
                if (base.Data != null)
                {
                    SetDataFromFastTableToProperties();                                                                
                }
                return base.Data;
            }
        }

        public static ServiceBrokerEndpointTrl GetTrl(IConnection connection)
        {
            TrlParser p = TrlHelper.GetParser(connection);
            p.Type = "SERVICEBROKERENDPOINT";
            // The schema is always master, whatever the caller's connection points at, and no
            // database parameter is passed.
            p.Schema = "master";
            return new ServiceBrokerEndpointTrl(p.Trl, connection);
        }
        public override string Name
        {
            get
            {
                // Null until a row has been copied, and empty after a load that returned no rows.
                return _name;
            }
        }

        

        public static void Init()
        {
            // Registers the endpoint query for this type, with "SqlServer" and "9.0" passed as the
            // last two arguments.
            sql = new Sql(typeof(ServiceBrokerEndpointTrl), "ServiceBrokerEndpointTrl",
            "Gets endpoint configuration", Query.ServiceBroker.ServiceBrokerEndpoint, "SqlServer", "9.0");
        }

        

        public EndpointAlgorithm Algorithm
        {
            get { return _algorithm; }
        }
        

        public EndpointAutentication Autentication
        {
            get { return _autentication; }
        }
        

        public string Certificate
        {
            get { return _certificate; }
        }
        

        public EndpointEncryption Encryption
        {
            get { return _encryption; }
        }
        

        public bool ForwardedMessages
        {
            get { return _forwardedMessages; }
        }
        

        public string IpAddress
        {
            get { return _ipAddress; }
        }
        

        public bool ListenIpAddress
        {
            get { return _listenIpAddress; }
        }
        

        public int MaxSize
        {
            get { return _maxSize; }
        }
        

        public string EndpointName
        {
            get { return _name; }
        }
        

        public string Owner
        {
            get { return _owner; }
        }
        

        public int Port
        {
            get { return _port; }
        }
        

        public EndpointProtocol Protocol
        {
            get { return _protocol; }
        }
        

        public EndpointStates State
        {
            get { return _state; }
        }



        /// <summary>
        /// `new` hides the inherited members, so a caller holding this object as its base class
        /// type gets the base value instead.
        /// </summary>
        public new int ImageIndex
        {
            get { return (int)Resources16.DSM_AGENT_16; }
        }
        
        /// <summary>
        /// The selected and state images reuse the same icon as ImageIndex.
        /// </summary>
        public new int SelectedImageIndex
        {
            get { return ImageIndex; }
        }
        
        public new int StateImageIndex
        {
            get { return ImageIndex; }
        }

        #region ITrlDrop Members

        /// <summary>
        /// The name is put in square brackets so that names with spaces or reserved words still
        /// form a valid statement. The row is read first (Data fills the name), so a node dropped
        /// before it was read names its endpoint too; with no row the name is empty.
        /// </summary>
        public string GetDropSql(object options)
        {
            // The value is discarded; only the getter's side effect of filling EndpointName is
            // needed.
            object data = Data;
            return String.Format("DROP ENDPOINT {0};", DoeUtils.EncloseInSquareBrackets(EndpointName));
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // Returns null rather than an empty array, so callers must handle null.
            return null;
        }

        #endregion
    }
}
