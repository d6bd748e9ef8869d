using System;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Trl.Firewall
{
    /// <summary>
    /// Windows Azure firewall rules list.
    /// </summary>
    public sealed class AzureFirewallListTrl : SSShowListTrl
    {
        static Sql sqlStatement = new Sql(typeof(AzureFirewallListTrl), "AzureFirewallRules", "Lists the firewall rules for SQL Azure.");
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">The trl for this object</param>
        /// <param name="connection">A connection to the database</param>
        public AzureFirewallListTrl(string trl, IConnection connection) :
            base(trl, connection, CreateControl, CreateChildTrl)
        {
            HelpFile = "TS20.chm";
            HelpTopic = "";
            Name = Strings.GetLocalizedName("Rules");
            Sql = sqlStatement;
        }

        /// <summary>
        /// Process the fast table, setting captions and hiding unnecessary columns
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="table">The table whose columns are processed</param>
        protected override void OnQueryDone(object sender, FastTable table)
        {
            // The base class is handed the FastTable property, not the table parameter, and the
            // captions below are then applied to the parameter.
            base.OnQueryDone(sender, FastTable);
            FastUtil.HideColumn(table, "id");
            FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(AzureFirewallListTrl), "Rule name"));
            FastUtil.RenameCaption(table, "start_ip_address", Global.GetString(typeof(AzureFirewallListTrl), "Start IP address"));
            FastUtil.RenameCaption(table, "end_ip_address", Global.GetString(typeof(AzureFirewallListTrl), "End IP address"));
            FastUtil.RenameCaption(table, "create_date", Global.GetString(typeof(AzureFirewallListTrl), "Create date"));
            FastUtil.RenameCaption(table, "modify_date", Global.GetString(typeof(AzureFirewallListTrl), "Last modified"));
        }
        /// <summary>
        /// Create a visual control to show this object.
        /// </summary>
        /// <param name="trl">The Trl that will populate the control.</param>
        /// <param name="oldControl">An existing control that may be reused.</param>
        /// <returns>A control to display this trl.</returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
            control.Trl = trl;
            return control;
        }


        /// <summary>
        /// Initialize the SQL
        /// </summary>
        public static void Init()
        {
            // Until Init runs, sqlStatement has no query text. This query is registered for
            // SqlAzure version 10.25.
            sqlStatement.Add(Query.Firewall.AzureFirewallRules_1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Builds the rule trl with its start and end IP addresses taken straight from the list
        /// row, so the rule does not need a query of its own for them.
        /// </summary>
        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser parser = new TrlParser(parent);
            parser.Type = "FIREWALL-RULE";
            parser.Schema = (string)row["Name"];
            AzureFirewallRuleTrl childTrl = new AzureFirewallRuleTrl(parser.Trl, parent.Connection);
            childTrl.StartIPAddress = (string)row["start_ip_address"];
            childTrl.EndIPAddress = (string)row["end_ip_address"];

            return childTrl;        
        }

        /// <summary>
        /// Get a specific Trl for this object type
        /// </summary>
        /// <param name="connection">Database connection</param>
        /// <returns>The trl</returns>
        public static string GetTrlLocation(IConnection connection)
        {
            // The path is the connection's type trl path followed by FIREWALL/RULE.
            return connection.TypeTrlPath + "FIREWALL" + "/" + "RULE";
              
        }

        /// <summary>
        /// Get a specific Trl for this object type
        /// </summary>
        /// <param name="connection">Database connection</param>
        /// <returns>The trl</returns>
        public static AzureFirewallListTrl GetTrl(IConnection connection)
        {
            string trlPath = GetTrlLocation(connection);

            AzureFirewallListTrl objTrl =
                new AzureFirewallListTrl(trlPath, connection);
            return objTrl;
        }

        /// <summary>
        /// Get the trl path of the child for the specified rule name.
        /// </summary>
        /// <param name="connection">Database connection</param>
        /// <param name="sRuleName">Name of the firewall rule</param>
        /// <returns>The trl path of the child</returns>
        public static string GetChildTrlLocation(IConnection connection, string sRuleName)
        {
            TrlParser parser = new TrlParser(GetTrlLocation(connection));
            parser.Type = "FIREWALL-RULE";
            parser.Schema = sRuleName;

            return parser.Path;
        }


        /// <summary>
        /// Get trl child for the specified rule name.
        /// </summary>
        /// <param name="connection">Database connection</param>
        /// <param name="sRuleName">Name of the firewall rule</param>
        /// <returns>The child trl, or null if no rule has that name</returns>
        public static ITrl GetChildTrl(IConnection connection, string sRuleName)
        {
            // This runs the list query every time it is called and compares the rule names with
            // the database name rules. It returns the first match, or null.
            AzureFirewallListTrl parentTrl = GetTrl(connection);

            foreach(ITrl childTrl in parentTrl.GetTrls() )
            {
                // The cast assumes every child was made by CreateChildTrl and so is an
                // AzureFirewallRuleTrl.
                AzureFirewallRuleTrl trl = (AzureFirewallRuleTrl)childTrl;

                if ( DoeUtils.CompareDBObjectsNames(trl.RuleName, sRuleName) == 0)
                    return childTrl;
            }

            return null;
        }


    }
}
