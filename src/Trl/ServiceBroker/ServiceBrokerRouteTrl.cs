/*
 * Describes one Service Broker route as a browsable object and produces the statement that drops
 * it. Static helpers build its TRL locator from a database, owner and route name and wrap that
 * locator in an instance; the drop statement later reads the route name back from the parsed
 * locator. The address, mirror address, broker instance, service name and expiration date are
 * plain settable values that other code fills in.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using System;
using System.Diagnostics;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker {
    public class ServiceBrokerRouteTrl : BaseTrl, ITrlImages, ITrlDrop {
        private string _serviceName;
        private string _brokerInstance;
        private string _address;
        private string _mirrorAddress;
        private DateTime _expirationDate = DateTime.MaxValue;

        public ServiceBrokerRouteTrl( string trl, IConnection conn )
            : base( trl, conn ) {
        }

        public string Address {
            [DebuggerStepThrough]
            get {
                return _address;
            }
            [DebuggerStepThrough]
            set {
                _address = value;
            }
        }

        public string BrokerInstance {
            [DebuggerStepThrough]
            get {
                return _brokerInstance;
            }
            [DebuggerStepThrough]
            set {
                _brokerInstance = value;
            }
        }

        public DateTime ExpirationDate {
            [DebuggerStepThrough]
            get {
                return _expirationDate;
            }
            [DebuggerStepThrough]
            set {
                _expirationDate = value;
            }
        }

        public string MirrorAddress {
            [DebuggerStepThrough]
            get {
                return _mirrorAddress;
            }
            [DebuggerStepThrough]
            set {
                _mirrorAddress = value;
            }
        }

        public string ServiceName {
            [DebuggerStepThrough]
            get {
                return _serviceName;
            }
            [DebuggerStepThrough]
            set {
                _serviceName = value;
            }
        }

        public static String GetTrlLocator( IConnection iconnection, String databaseName, String ownerName, String routeName ) {

            // The database name goes in the Schema slot and the owner in the second Extra entry,
            // with the first Extra entry left empty; GetDropSql reads the route name back from
            // DatabaseObject.
            TrlParser parser = new TrlParser( iconnection.TypeTrl ) {
                Type = "SERVICEBROKERROUTES",
                Schema = databaseName,
                DatabaseObject = routeName,
                Extra = new String[] { String.Empty, ownerName }
            };

            return parser.Trl;
        }

        public static ServiceBrokerRouteTrl GetTrl( IConnection iconnection, String databaseName, String ownerName, String routeName ) {
            String trl = GetTrlLocator( iconnection, databaseName, ownerName, routeName );
            ServiceBrokerRouteTrl trlObject = new ServiceBrokerRouteTrl( trl, iconnection );
            return trlObject;
        }

        #region ITrlImages Members

        public int ImageIndex {
            get {
                // The same index also serves as the selected and state image.
                return 837;
            }
        }

        public int SelectedImageIndex {
            get {
                return this.ImageIndex;
            }
        }

        public int StateImageIndex {
            get {
                return this.ImageIndex;
            }
        }
        #endregion

        #region ITrlDrop Members

        /// <summary>
        /// Ignores options and uses only the route name from the locator, passed through
        /// DoeUtils.EncloseInSquareBrackets; the database and owner in the locator are not part of
        /// the statement.
        /// </summary>
        public String GetDropSql( object options ) {
            return String.Format("DROP ROUTE {0}", DoeUtils.EncloseInSquareBrackets( this.Parser.DatabaseObject));
        }

        /// <summary>
        /// Returns null rather than an empty array, so callers get no extra objects to drop.
        /// </summary>
        public ITrl[] GetDropExtraTrls( object options ) { return null; }

        #endregion
    }
}
