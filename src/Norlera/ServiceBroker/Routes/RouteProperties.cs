/*
 * Holds the settings of a Service Broker route and turns them into a T-SQL script. When asked to
 * alter an existing route, the constructor loads the current values from a ServiceBrokerRouteTrl
 * and keeps a memberwise snapshot of them. GetScript then writes an ALTER ROUTE holding only the
 * clauses whose values differ from that snapshot, or returns an empty string when Equals finds no
 * change. Without a snapshot it writes a full CREATE ROUTE. Every script begins with a USE of the
 * database taken from the trl parser.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Routes
{
    public class RouteProperties : ICloneable, IEquatable<RouteProperties>
    {
        private string _routeName;
        private string _ownerName;
        private string _databaseName;
        private string _address;
        private string _mirrorAddress;
        private string _serviceName;
        private string _brokerInstance;
        /// <summary>
        /// Snapshot of the values as loaded. When it is null, GetScript writes CREATE, and when it
        /// is set, GetScript writes ALTER.
        /// </summary>
        private RouteProperties _origProperties;
        private ITrl _trl;
        /// <summary>
        /// MaxValue stands for no expiration, and the CREATE script then leaves out LIFETIME.
        /// </summary>
        private DateTime _expirationDate = DateTime.MaxValue;
        public RouteProperties(ITrl trl, bool isAlter)
        {
            _trl = trl;
            _databaseName = trl.Parser.Schema;

            if (isAlter)
            {
                ServiceBrokerRouteTrl routeTrl = trl as ServiceBrokerRouteTrl;
                // If isAlter is true but the trl is some other type, no snapshot is taken, and
                // GetScript falls back to CREATE.
                if (routeTrl != null)
                {
                    _routeName = routeTrl.Parser.DatabaseObject;

                    _ownerName = routeTrl.Parser.Extra[1];

                    _address = routeTrl.Address;
                    _mirrorAddress = routeTrl.MirrorAddress;
                    _serviceName = routeTrl.ServiceName;
                    _brokerInstance = routeTrl.BrokerInstance;
                    _expirationDate = routeTrl.ExpirationDate;

                    // The snapshot is taken after every field is loaded and before _origProperties
                    // is set, so the clone's own _origProperties is null. Strings and DateTime are
                    // immutable, so later setter calls never change the snapshot.
                    _origProperties = (RouteProperties)Clone();
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public string BrokerInstance
        {
            get { return _brokerInstance; }
            set { _brokerInstance = value; }
        }

        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }

        public string MirrorAddress
        {
            get { return _mirrorAddress; }
            set { _mirrorAddress = value; }
        }

        public string OwnerName
        {
            get { return _ownerName; }
            set { _ownerName = value; }
        }

        public string RouteName
        {
            get { return _routeName; }
            set { _routeName = value; }
        }

        public string ServiceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        public object Clone()
        {
            // Shallow copy, so the clone shares _trl and _origProperties with this instance.
            return this.MemberwiseClone();
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes for T-SQL literals, so ab'c becomes ab''c. A null value stays
            // null and is formatted as empty text, giving ''.
            return value == null ? null : value.Replace("'", "''");
        }

        public string GetScript()
        {
            StringBuilder sb = new StringBuilder();

            // With no change since loading, nothing is scripted, not even the USE statement.
            if (_origProperties != null && _origProperties.Equals(this))
                return String.Empty;

            ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);

            sb.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_databaseName));
            ScriptUtils.AppendSemicolumnAndGo(sb, scriptOptions);
            sb.Append(Environment.NewLine);

            if (_origProperties == null)
            {
                sb.AppendFormat("CREATE ROUTE {0}", DoeUtils.EncloseInSquareBrackets(RouteName));
                sb.Append(Environment.NewLine);

                sb.AppendFormat("AUTHORIZATION {0}", DoeUtils.EncloseInSquareBrackets(OwnerName));
                sb.Append(Environment.NewLine);

                sb.Append("WITH");
                sb.Append(Environment.NewLine);

                if (!String.IsNullOrEmpty(ServiceName))
                {
                    sb.AppendFormat("SERVICE_NAME = '{0}',", EscapeLiteral(ServiceName));
                    sb.Append(Environment.NewLine);
                }

                if (!String.IsNullOrEmpty(BrokerInstance))
                {
                    sb.AppendFormat("BROKER_INSTANCE = '{0}',", EscapeLiteral(BrokerInstance));
                    sb.Append(Environment.NewLine);
                }

                // LIFETIME is the number of whole seconds from now until ExpirationDate. Integer
                // division truncates, so a date 90.7 seconds ahead gives 90. A date in the past or
                // less than a second away gives 0, and the clause is skipped.
                if (ExpirationDate != DateTime.MaxValue)
                {
                    long expiration = 0;
                    if (ExpirationDate > DateTime.Now)
                        expiration = (ExpirationDate.Ticks - DateTime.Now.Ticks) / TimeSpan.TicksPerSecond;

                    if (expiration > 0)
                    {
                        sb.AppendFormat("LIFETIME = {0},", expiration);
                        sb.Append(Environment.NewLine);
                    }
                }

                // A null Address still produces ADDRESS = '' here.
                sb.AppendFormat("ADDRESS = '{0}',", EscapeLiteral(Address));
                sb.Append(Environment.NewLine);

                if (!String.IsNullOrEmpty(MirrorAddress))
                {
                    sb.AppendFormat("MIRROR_ADDRESS = '{0}',", EscapeLiteral(MirrorAddress));
                    sb.Append(Environment.NewLine);
                }

                // Removes the trailing comma and the newline from the last clause. ADDRESS is always
                // scripted, so a clause is always there to trim.
                sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);
            }
            else
            {
                sb.AppendFormat("ALTER ROUTE {0}", DoeUtils.EncloseInSquareBrackets(RouteName));
                sb.Append(Environment.NewLine);

                sb.Append("WITH");
                sb.Append(Environment.NewLine);

                // Each property is compared with the snapshot using string inequality, so a change
                // from null to empty counts as a change and scripts ''.
                if (ServiceName != _origProperties.ServiceName)
                {
                    sb.AppendFormat("SERVICE_NAME = '{0}',", EscapeLiteral(ServiceName));
                    sb.Append(Environment.NewLine);
                }

                if (_origProperties.BrokerInstance != BrokerInstance)
                {
                    sb.AppendFormat("BROKER_INSTANCE = '{0}',", EscapeLiteral(BrokerInstance));
                    sb.Append(Environment.NewLine);
                }

                // A new date that is not in the future differs from the snapshot but still yields
                // no LIFETIME clause, because the computed seconds are 0.
                if (ExpirationDate != _origProperties.ExpirationDate)
                {
                    long expiration = 0;
                    if (ExpirationDate > DateTime.Now)
                        expiration = (ExpirationDate.Ticks - DateTime.Now.Ticks) / TimeSpan.TicksPerSecond;

                    if (expiration > 0)
                    {
                        sb.AppendFormat("LIFETIME = {0},", expiration);
                        sb.Append(Environment.NewLine);
                    }
                }

                if (Address != _origProperties.Address)
                {
                    sb.AppendFormat("ADDRESS = '{0}',", EscapeLiteral(Address));
                    sb.Append(Environment.NewLine);
                }

                if (_origProperties.MirrorAddress != MirrorAddress)
                {
                    sb.AppendFormat("MIRROR_ADDRESS = '{0}',", EscapeLiteral(MirrorAddress));
                    sb.Append(Environment.NewLine);
                }

                // If nothing but unrelated properties changed, no clause was added, and the
                // removed characters come from "WITH" and its newline instead.
                sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);
            }

            return sb.ToString();
        }

        public bool Equals(RouteProperties other)
        {
            // Equality compares the properties through DoeUtils.EqualsByProperties, skipping the
            // names that AttributesUtils reports as ignored for RouteProperties. GetScript relies
            // on this to detect that nothing changed.
            return DoeUtils.EqualsByProperties(this, other,
                AttributesUtils.GetIgnoredPropertyNames(typeof(RouteProperties)));

        }
    }
}
