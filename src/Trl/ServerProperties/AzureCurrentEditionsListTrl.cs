/*
 * Reads, for an Azure connection, how many databases use each edition and returns the counts keyed
 * by edition name. Instances come only from the two GetTrl overloads, which pass the private
 * CreateTrl factory to TrlHelperWTrlType as a property-type object. The query is registered only
 * for "SqlAzure" version "10.25".
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
    public class AzureCurrentEditionsListTrl : SSSqlTrl, IBaseTrlCreator<AzureCurrentEditionsListTrl>
    {
        private static Sql _azureCurrentEditionsListTrl;

        public IDictionary<string, int> Editions
        {
            get
            {
                var ft = FastTable;
                // DBNumber arrives as a SqlDecimal, and its Value is converted to int, dropping
                // any fraction. ToDictionary throws if two rows share an EditionName.
                var dictionary = (from row in ft.Rows.Cast<Quest.FastData.FastRow>()
                                  select new { EditionName = (string)row["EditionName"], DBCount = (int)((System.Data.SqlTypes.SqlDecimal)row["DBNumber"]).Value }).
                                    ToDictionary(editionData => editionData.EditionName, editionData => editionData.DBCount);
                return dictionary;
            }
        }

        #region IBaseTrlCreator Members
        public static AzureCurrentEditionsListTrl GetTrl(ObjectTrlParser objectTrlParser, IConnection iconnection)
        {
            // Both overloads resolve the trl through the same helper and factory; this one starts
            // from a parser and the other from an existing trl.
            return TrlHelperWTrlType<AzureCurrentEditionsListTrl>.GetIndependentObjectTrl(objectTrlParser, iconnection, ToadObjectType.Prop, CreateTrl);
        }
        public static AzureCurrentEditionsListTrl GetTrl(ITrl baseTrl)
        {
            return TrlHelperWTrlType<AzureCurrentEditionsListTrl>.GetIndependentObjectTrl(baseTrl, ToadObjectType.Prop, CreateTrl);
        }

        private static AzureCurrentEditionsListTrl CreateTrl(string sURI, IConnection iconnection)
        {
            return new AzureCurrentEditionsListTrl(sURI, iconnection);

        }

        #endregion

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="trl">trl string</param>
        /// <param name="conn">Connection object</param>
        private AzureCurrentEditionsListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // Init must have run first, or Sql is set to null.
            Sql = _azureCurrentEditionsListTrl;
        }
        #endregion

        #region Init
        public static void Init()
        {
            _azureCurrentEditionsListTrl = new Sql(typeof(AzureCurrentEditionsListTrl), "AzureEditions", "Azure Editions", Query.ServerProperties.AzureCurrentEditionsList1_0, "SqlAzure", "10.25");
        }
        #endregion
    }
}
