using System;
using System.Text;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.FastData;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Firewall
{
    /// <summary>
    /// A firewall rule.
    /// </summary>
    public sealed class AzureFirewallRuleTrl : BaseTrl, ITrlDrop
    {
        private string _sStartIPAddress;
        private string _sEndIPAddress;

        /// <summary>
        /// Create the firewall rule trl
        /// </summary>
        /// <param name="trl">the trl file</param>
        /// <param name="conn">the connection</param>
        public AzureFirewallRuleTrl( string trl, IConnection conn )
            : base( trl, conn )
        {
            // The rule name is carried in the Schema part of the TRL.
            Description = Global.GetString( typeof( AzureFirewallRuleTrl ), "Firewall Rule {0}", Parser.Schema );
        }

        /// <summary>
        /// A rule is the server's, in no database (its Schema holds the rule's name).
        /// </summary>
        public override bool InSchema { get { return false; } }

        /// <summary>
        /// The firewall rule name.
        /// </summary>
        public string RuleName
        {
            get
            {
                return Parser.Schema;
            }
        }

        /// <summary>
        /// The starting ipaddress of the firewall rule.
        /// </summary>
        public string StartIPAddress
        {
            get
            {
                return _sStartIPAddress;
            }
            set
            {
                _sStartIPAddress = value;
            }
        }

        /// <summary>
        /// The ending ip address of the firewall rule.
        /// </summary>
        public string EndIPAddress
        {
            get
            {
                return _sEndIPAddress;
            }
            set
            {
                _sEndIPAddress = value;
            }
        }

        string ITrlDrop.GetDropSql( object options )
        {
            // Any closing bracket in the name is doubled, so a rule named a]b is written as
            // [a]]b].
            return "exec sp_delete_firewall_rule @name = [" + Parser.Schema.Replace( "]", "]]" ) + "];";
        }

        ITrl[] ITrlDrop.GetDropExtraTrls( object options )
        {
            // Dropping a rule drops no other objects.
            return null;
        }
    }
}
