/*
 * Lists the Service Broker routes of one database and turns each result row into a
 * ServiceBrokerRouteTrl child node. The constructor binds the shared query that Init builds, with
 * @DatabaseName taken from the location. Done hides two columns once the data is loaded, and
 * CreateTrl copies the row's fields, including the hidden ones, onto each child node.
 */
using System;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Norlera;
using Quest.Toad.Filter;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	public class ServiceBrokerRouteListTrl : SSFilteredSqlTrl, ITrlImages
	{
        private static Sql sqlQuery;

        public ServiceBrokerRouteListTrl(string trl, IConnection conn)
			: base(trl,conn)
		{
            Sql = sqlQuery;
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
            Description = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.GetGlobalizedName(
                                Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(this));
		}

        /// <summary>
        /// Hiding only affects display: CreateTrl below still reads Lifetime and Mirror address
        /// from each row.
        /// </summary>
        protected override void Done(object sender, EventArgs args)
        {
            FastUtil.HideColumn(FastTable, "Lifetime");
            FastUtil.HideColumn(FastTable, "Mirror address");    

            // This should not be needed, but it marks the FastTable as not changed.
            FastTable.AcceptChanges();
        
            // Called last, after the table has been adjusted.
            CompletelyDone();
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            string owner = DoeUtils.ReadSqlStringField(row, "Owner");
            string routeName = DoeUtils.ReadSqlStringField(row, "Route Name");
            ServiceBrokerRouteTrl theTrl = ServiceBrokerRouteTrl.GetTrl(
                Connection, Parser.Schema, owner, routeName);
            theTrl.Address = DoeUtils.ReadSqlStringField(row, "Address");
            theTrl.ServiceName = DoeUtils.ReadSqlStringField(row, "Service Name");
            theTrl.BrokerInstance = DoeUtils.ReadSqlStringField(row, "Guid Service Broker");
            // A lifetime at or before the current local time is stored as DateTime.MaxValue. A
            // lifetime one hour in the past becomes MaxValue, while one a day ahead is kept as it
            // is.
            DateTime expirationTime = DoeUtils.ReadSqlDateTimeField(row, "Lifetime");
            if (expirationTime <= DateTime.Now)
                expirationTime = DateTime.MaxValue;
            theTrl.ExpirationDate = expirationTime;
            theTrl.MirrorAddress = DoeUtils.ReadSqlStringField(row, "Mirror address");
            return theTrl;
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            TrlParser parser = new TrlParser(iconnection.TypeTrl);
            parser.Type = "SERVICEBROKERROUTES";
            parser.Schema = databaseName;

            string trl = parser.Trl;

            return trl;
        }

        public static ServiceBrokerRouteListTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trl = GetTrlLocator(iconnection, databaseName);
            ServiceBrokerRouteListTrl routeTrl = new ServiceBrokerRouteListTrl(trl, iconnection);

            return routeTrl;
        }

		public static void Init()
		{
            sqlQuery = new Sql(typeof(ServiceBrokerRouteListTrl), "ServiceBrokerRoutesTrl", "Routes", Quest.Toad.SqlServer.Query.ServiceBroker.ServiceBrokerRoutes,
								"SqlServer", "9.0");
		}

		#region ITrlImages Members

		/// <summary>
		/// A fixed image index; the selected and state images reuse it.
		/// </summary>
		public int ImageIndex
		{
			get
			{
				return 837;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return ImageIndex;
			}
		}

		public int StateImageIndex
		{
			get
			{
				return ImageIndex;
			}
		}

		#endregion
	}
}
