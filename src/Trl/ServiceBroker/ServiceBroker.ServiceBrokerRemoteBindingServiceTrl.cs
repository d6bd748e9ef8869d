/*
 * Represents one remote service binding as a tree node; its locator carries the database, the
 * binding name and, in Extra, the owner. Contract, IsAnonymous, RemoteServiceName and UserName are
 * plain fields that this class only stores, so callers set them after GetTrl. GetDropSql builds a
 * single statement from the locator's object name, and all three image indexes share one constant.
 */
using System;
using System.Diagnostics;
using System.Data.Common;

using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerRemoteBindingServiceTrl : BaseTrl, ITrlImages, ITrlDrop
    {
        private string _remoteServiceName;
        private bool _isAnonymous;
        private string _userName;
        private string _contract;

        /// <summary>
        /// Passes straight to the base; no data is loaded when the node is built.
        /// </summary>
        public ServiceBrokerRemoteBindingServiceTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
        }

        public string Contract
        {
            [DebuggerStepThrough]
            get
            {
                return _contract;
            }
            [DebuggerStepThrough]
            set
            {
                _contract = value;
            }
        }

        public bool IsAnonymous
        {
            [DebuggerStepThrough]
            get
            {
                return _isAnonymous;
            }
            [DebuggerStepThrough]
            set
            {
                _isAnonymous = value;
            }
        }

        public string RemoteServiceName
        {
            [DebuggerStepThrough]
            get
            {
                return _remoteServiceName;
            }
            [DebuggerStepThrough]
            set
            {
                _remoteServiceName = value;
            }
        }

        public string UserName
        {
            [DebuggerStepThrough]
            get
            {
                return _userName;
            }
            [DebuggerStepThrough]
            set
            {
                _userName = value;
            }
        }

        /// <summary>
        /// Static method for creating ISB Tree Trl object.
        /// </summary>
        /// <param name="iconnection">Connaction</param>
        /// <param name="databaseName">database name</param>
        /// <param name="ownerName">Name of contract owner</param>
        /// <param name="bindingName">Remote Service Binding name</param>

        public static string GetTrlLocator(IConnection iconnection,
           string databaseName, string ownerName, string bindingName)
        {
            TrlParser trlParser =
                new TrlParser(iconnection.TypeTrl);
            trlParser.Type = "SERVICEBROKERREMOTESERVUCEBINDINGS";
            trlParser.Schema = databaseName;
            trlParser.DatabaseObject = bindingName;
            // Extra holds an empty first entry and the owner second, so owner dbo gives Extra {"",
            // "dbo"}.
            trlParser.Extra = new string[] { string.Empty, ownerName };
            
            return trlParser.Trl;
        }

        /// <summary>
        /// Static method for creating ISB Tree Trl object.
        /// </summary>
        /// <param name="iconnection">Connaction</param>
        /// <param name="databaseName">database name</param>
        /// <param name="ownerName">Name of contract owner</param>
        /// <param name="bindingName">Remote Service Binding name</param>
        public static ServiceBrokerRemoteBindingServiceTrl GetTrl(IConnection iconnection,
                   string databaseName, string ownerName, string bindingName)
        {
            string trlLocator = GetTrlLocator(iconnection, databaseName, ownerName, bindingName);
            // Wraps the locator from GetTrlLocator in a new node on the same connection.
            ServiceBrokerRemoteBindingServiceTrl remoteSvcBinding = new ServiceBrokerRemoteBindingServiceTrl(trlLocator, iconnection);
            
            return remoteSvcBinding;
        }

        #region ITrlDrop Members

        public string GetDropSql(object options)
        {
            // Options are ignored. The binding name is bracket-quoted through
            // EncloseInSquareBrackets, and the statement carries no database switch.
            return string.Format("DROP REMOTE SERVICE BINDING {0}", Doe.Utils.DoeUtils.EncloseInSquareBrackets(Parser.DatabaseObject));
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // No extra objects are dropped along with the binding.
            return null;
        }

        #endregion

        #region ITrlImages Members

        public int ImageIndex
        {
            get
            {
                // The selected and state image indexes return this same value.
                int imageIndex = 836;
                return imageIndex;
            }
        }

        public int SelectedImageIndex
        {
            get { return this.ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return this.ImageIndex; }
        }

        #endregion
    }
}
