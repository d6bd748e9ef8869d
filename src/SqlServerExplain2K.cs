/*
 * Produces SQL Server explain plans and turns their row sets into plan XML. Explain switches the
 * connection into showplan_all mode, runs the statement (prefixed with declare and set lines when
 * parameters are given), stores the returned tables in a shared dataset and always switches
 * showplan off again. ConvertToXml, reached through DataSetAsExplainXML, builds a PlanElement tree
 * from the first table, records the total cost and writes the XML; failures are turned into a
 * one-element error document by FormatError. A separate path wraps SQL in STATISTICS PROFILE,
 * recognises the resulting table and stores an ActualPlanData on the connection. Column
 * definitions and metadata are read from plugin files and cached statically.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Data.SqlClient;
using Quest.Toad;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.ExplainPlan;
using Quest.Toad.QueryBuilder;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer
{
	public sealed class SqlServerExplain2K : IDisposable
	{
		public SqlServerExplain2K()
		{
		}

        /// <summary>
        /// Trimmed text of the last explain request; Explain overwrites it, as does the Sql setter.
        /// </summary>
        private string sqlText = "";
        /// <summary>
        /// Output of the last ConvertToXml or FormatError call; the failure branch of ConvertToXml
        /// returns it unchanged and reads the error_h attribute back from it.
        /// </summary>
        private string planAsXml = "";

        private XmlDocument xmlDocument;
        /// <summary>
        /// Chooses between the plan-building and error branches of ConvertToXml; set by Explain,
        /// GenerateActualExecutionXml and the catch in ConvertToXml.
        /// </summary>
        private bool lastRequestSuccessful;
        /// <summary>
        /// Holds the plan tables of the last request; replaced, not cleared, by each Explain or
        /// actual-plan call, and disposed by Dispose.
        /// </summary>
        private DataSet dataset;

        /// <summary>
        /// Static caches shared by all instances; an empty string means not loaded yet, so an empty
        /// file is read again on every access.
        /// </summary>
        private static string columnsdefStr = "";
        private static string metadataStr = "";

        /// <summary>
        /// Set only when ConvertToXml builds a plan; stays 0 until then and keeps its last value
        /// after a failed request.
        /// </summary>
        private double totalCost = 0.00;

        /// <summary>Returns an xml string of the metadata.</summary>
        public static string ExplainPlanMetaData
        {
            get
            { return LoadMetaDataFile(); }
        }

        /// <summary>Returns the defined column mappings.</summary>
        public static string ExplainPlanColDefs
        {
            get
            { return LoadPlanColDefFile(); }
        }

        /// <summary>Sql string.</summary>
        public string Sql 
        {
            get { return sqlText; }
            set { sqlText = value; }
        }

        /// <summary>Returns the last generated explain request as a DataTable.</summary>
        public DataTable RawDataTable
        {
            // Null when nothing has been explained yet or the request filled no tables.
            get {
                if(dataset != null && dataset.Tables.Count > 0) 
                    return dataset.Tables[0];
                return null;
            }
        }
        /// <summary>Returns the last generated explain request as an xml string.</summary>
        public string DataSetAsExplainXML 
        {
            // The XML is rebuilt on every read, so each read also refreshes TotalCost and
            // planAsXml.
            get { return ConvertToXml(); }
        }

        public double TotalCost
        {
            get { return totalCost; }
        }

        /// <summary>
        /// Uses the connection to create an explain plan based upon a sql string.
        /// </summary>
        /// <param name="connection">An active connection.</param>
        /// <param name="text">The sql text to explain.</param>
        /// <param name="currentSchema">Current schema in effect for the connection </param>
        public void Explain(Connection connection, string text, string currentSchema, object[] parameters)
        {
            try
            {
                // These checks sit inside the try, so they do not reach the caller: the catch
                // below reports them as error XML.
                if(connection == null) {
                    throw new ArgumentNullException("connection");
                }
                if(text == null) {
                    throw new ArgumentNullException("text");
                }

                // An all-whitespace statement trims to empty and is rejected the same way.
                sqlText = text.Trim();
                if(sqlText.Length == 0) {
                    throw new ArgumentException("SQL statement was empty for explain request. Please high light sql statement.");
                }

                // The dataset exists before showplan is switched on, so a failure before Fill
                // leaves it empty, and ConvertToXml then adds an Error table to it.
                dataset = new DataSet("Explain Plan");
                // With showplan_all on, SQL Server returns plan rows for later statements on this
                // connection instead of running them; the adapter's select command is reused for
                // the statement itself.
                ToadDataAdapter adapter = connection.Adapter(ConnectionType.Read, "Set showplan_all on ", null);
                adapter.DbDataAdapter.SelectCommand.ExecuteNonQuery();

                // This evaluated text is the command unless parameters are given below.
                String evalSql = SqlBuilder.EvaluateSql(connection, sqlText);

                adapter.DbDataAdapter.SelectCommand.CommandText = evalSql;

                if (parameters != null)
                {
                    // With parameters, the command is rebuilt from the trimmed text, not the
                    // evaluated text. Each parameter inserts its set line and then its declare
                    // line at the front, so every declare precedes its set; for parameters @a then
                    // @b the prefix reads declare @b, set @b, declare @a, set @a.
                    StringBuilder sqlCommand = new StringBuilder(sqlText);
                    // Every element must be a SqlParameter; any other object makes the cast throw,
                    // which the catch reports as error XML.
                    foreach (SqlParameter param in parameters)
                    {
                        sqlCommand.Insert(0, SetStatement(param));
                        sqlCommand.Insert(0, string.Format(CultureInfo.InvariantCulture, "declare {0} {1}\n", param.ParameterName, param.SqlDbType));
                    }
                    adapter.DbDataAdapter.SelectCommand.CommandText = Global.SubstituteParameters(sqlCommand.ToString(), (IDataParameter[])parameters);
                }
                adapter.DbDataAdapter.SelectCommand.ExecuteNonQuery();

                // Each FastTable from Fill is converted against the adapter's connection;
                // ConvertToXml later reads only the first table.
                foreach (FastTable tbl in adapter.Fill())
                    dataset.Tables.Add(tbl.GetDataTable(adapter.Connection));

                lastRequestSuccessful = true;
            }
            catch(Exception x)
            {
                // Any exception, including the argument checks above, leaves the error document in
                // planAsXml instead of being rethrown.
                lastRequestSuccessful = false;
                FormatError(x.Message);
            }
            finally
            {
                // Runs on success and on failure, so the connection does not stay in showplan
                // mode; the null check covers a null connection argument.
                connection?.Execute(ConnectionType.Read, "Set showplan_all off ");
            }
        }

        /// <summary>
        /// The set line of a parameter declared ahead of the explained statement. String and
        /// date/time values are quoted and embedded single quotes doubled, so a value like O'Brien
        /// becomes 'O''Brien'; dates are written as the server reads them in any language. No
        /// value gives null. Other types are formatted with the invariant culture and inserted
        /// unquoted.
        /// </summary>
        internal static string SetStatement(SqlParameter param)
        {
            object value = param.Value;
            string setString = "set {0} = {1}\n";
            if (value == null || value == DBNull.Value)
            {
                value = "null";
            }
            else if (Global.IsDbTypeStringType(param.DbType) || IsDateTimeDbType(param.DbType))
            {
                // Quoting is chosen by DbType, while the ISO formats below are chosen by the
                // runtime value type, so a DateTime held in a string-typed parameter is still
                // written in ISO form.
                setString = "set {0} = '{1}'\n";
                if (value is DateTime)
                    value = ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                else if (value is DateTimeOffset)
                    value = ((DateTimeOffset)value).ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture);
                // Doubling runs after formatting, so quotes are doubled in any value converted to
                // text here.
                value = Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''");
            }
            return string.Format(CultureInfo.InvariantCulture, setString, param.ParameterName, value);
        }

        private static bool IsDateTimeDbType(DbType type)
        {
            // Time is included, so Time parameters are quoted as well; a TimeSpan value has no ISO
            // branch above and is written by Convert.ToString.
            return type == DbType.Date || type == DbType.DateTime || type == DbType.DateTime2
                || type == DbType.DateTimeOffset || type == DbType.Time;
        }

        public string IncludeActualExecutionPlan(Connection connection, string sql)
        {

            // For select 1 this returns SET STATISTICS PROFILE ON; with a trailing space and a
            // CRLF, then select 1, then a CRLF and SET STATISTICS PROFILE OFF; with spaces around
            // it; GenerateActualExecutionXml strips these two markers again.
            return string.Format("SET STATISTICS PROFILE {0}; \r\n", "ON")
                    + sql 
                    + string.Format("\r\n SET STATISTICS PROFILE {0}; ", "OFF");
        }

        public bool AddActualExecutionPlan(CommandResult result, bool checkOnly)
        {
            bool foundActualExplainPLan = false;
            // Results that are not FastTables are never treated as actual plans.
            FastTable ft = result.Result as FastTable;
            if (ft != null)
            {
                // The STATISTICS PROFILE table is recognised by its first three column names; at
                // least three columns are required before they are indexed.
                if (ft.Columns.Count >= 3 &&
                    ft.Columns[0].ColumnName == "Rows" &&
                    ft.Columns[1].ColumnName == "Executes" &&
                    ft.Columns[2].ColumnName == "StmtText")
                {
                    foundActualExplainPLan = true;
                }

                // With checkOnly the caller only learns whether the result is an actual plan, and
                // nothing is stored.
                if (!checkOnly)
                {
                    if (foundActualExplainPLan)
                    {
                        GenerateActualExecutionXml(result);
                    }
                }
            }

            return foundActualExplainPLan;
        }


        /// <summary>
        /// The result's connection must be a Connection. The stored ActualPlanData gets the XML,
        /// the table, the stripped SQL and the total cost; ConvertToXml runs first as an argument,
        /// so TotalCost already holds this plan's value when read.
        /// </summary>
        private void GenerateActualExecutionXml(CommandResult result)
        {
            // Set before conversion so ConvertToXml takes the plan-building branch for this table.
            lastRequestSuccessful = true;
            dataset = new DataSet("Explain Plan");
            DataTable dt = (result.Result as FastTable).GetDataTable(null);
            dataset.Tables.Add(dt);

            // Removing the markers added by IncludeActualExecutionPlan and trimming the leftover
            // spaces and line breaks recovers the submitted statement.
            string sql = result.Command.Replace("SET STATISTICS PROFILE ON;", string.Empty);
            sql = sql.Replace("SET STATISTICS PROFILE OFF;", string.Empty).Trim();
            
            
            ((result.Connection as Connection).PlanDataList).Add(new ActualPlanData(ConvertToXml(), dt, sql, this.TotalCost));
        }
        private string ConvertToXml()
        {
            try
            {
                if(lastRequestSuccessful == false) {
                    if(dataset != null) {
                        // Worked case: if Explain failed before Fill, the new Error table becomes
                        // Tables[0], gains an Error column and receives one row with the message
                        // read back from the error document.
                        if(!dataset.Tables.Contains("Error")) {
                            dataset.Tables.Add("Error");
                        }
                        if(!dataset.Tables[0].Columns.Contains("Error")) {
                            dataset.Tables[0].Columns.Add("Error");
                        }
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(planAsXml);
                        // FormatError writes a PlanElement carrying error_h, which this query
                        // finds.
                        XmlNode elem = doc.SelectSingleNode("//PlanElement[@error_h]");
                        if(elem != null && elem.Attributes["error_h"] != null) {
                            dataset.Tables[0].Rows.Add(new Object[] {elem.Attributes["error_h"].Value});
                        }
                    }
                    return planAsXml;
                }

                if(dataset != null) {
                    if(dataset.Tables.Count == 0) {
                        // Caught below and turned into error XML.
                        throw new SqlServerExplainException("Selected statement did not successfully explain.");
                    }
                    DataTable dt = dataset.Tables[0];
                    ExplainPlanList pe = new ExplainPlanList();
                    for(int i = 0; i < dt.Rows.Count; i++) {
                        DataRow dr = dt.Rows[i];
                        
                        PlanElement p = new PlanElement();
                        p.LoadRowData(dr);

                        // Find out if this is the last row
                        DataRow drNext = null;
                        // The following row lets AddStatement decide whether a top-level row is
                        // kept; the last row has none and is always kept.
                        int nextI = i + 1;
                        if(nextI < dt.Rows.Count) {
                            drNext = dt.Rows[nextI];
                        }

                        if(AddStatement(p, drNext)) {
                            // Elements are keyed by NodeId; elements with ParentId 0 get no parent
                            // link.
                            pe.Add(p.NodeId, p);
                            if(p.ParentId != 0) {
                                pe.AddChild(p, p.ParentId);
                            }
                        }
                    }
                    // The first element returned after First() is taken as the top node; only it
                    // gets the physical-operator fallback and the cost calculation, and its
                    // TotalSubtreeCost becomes TotalCost.
                    pe.First();
                    PlanElement p2 = new PlanElement();
                    if(pe.Count > 0) {
                        p2 = pe.Next();
                        CheckPhysicalOperator(p2);
                        p2.CalculateCost(p2.GetTotalSubCost(), p2.TotalSubtreeCost);
                        totalCost = p2.TotalSubtreeCost;
                        planAsXml = "<ExplainPlan>\r\n" + p2.ToXml() + "</ExplainPlan>";
                    }
                    else {
                        // When no rows are kept, the error document is produced while
                        // lastRequestSuccessful stays true.
                        FormatError("Explain plan was not available for this statement.");
                    }
                }
            }
            catch(SqlServerExplainException x)
            {
                lastRequestSuccessful = false;
                FormatError(x.Message);
            }
            return planAsXml;
        }
        private void FormatError(string msg)
        {
            // Replaces any earlier document with an ExplainPlan root holding one PlanElement that
            // has StatementId 1 and the HTML-encoded message in error_h.
            xmlDocument = new XmlDocument();

            // create a root node
            XmlElement root = xmlDocument.CreateElement("ExplainPlan");
            xmlDocument.AppendChild(root);

            // create a PlanElement node carrying the statement id and the error text.
            XmlElement node1 = xmlDocument.CreateElement("PlanElement");
            node1.SetAttribute("StatementId", "1");
            node1.SetAttribute("error_h", System.Web.HttpUtility.HtmlEncode(msg));
            root.AppendChild(node1);

            planAsXml = xmlDocument.OuterXml;
        }

        private static string LoadPlanColDefFile()
        {
            // Returns the cached text when present; file lines are joined without separators.
            if (columnsdefStr.Length > 0)
                return columnsdefStr;

            string filename = Global.ApplicationDirectory + "\\Plugins\\SqlServer\\columndefsMS.xml";
            if (File.Exists(filename))
            {
                string line;
                using (StreamReader sr = new StreamReader(filename))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        columnsdefStr = columnsdefStr + line;
                    }
                }
            }
            else
            {
                // A missing file throws to the caller, since this method has no catch.
                throw new SqlServerExplainException(Global.GetString(typeof(SqlServerExplain2K), "File {0} not found.", filename));
            }

            return columnsdefStr;
        }
        
        private static string LoadMetaDataFile()
        {
            if (metadataStr.Length > 0)
                return metadataStr;

            string filename = Global.ApplicationDirectory + "\\Plugins\\SqlServer\\MSExplainMetaData.xml";
            if (File.Exists(filename))
            {
                string line;
                string resourceDllPath = Global.ApplicationDirectory + "\\Plugins\\SqlServer\\SqlServerResources.dll";
                using (StreamReader sr = new StreamReader(filename))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Each occurrence of the bare resource DLL name becomes its full path
                        // under the plugin folder, so the cached metadata points at that location.
                        line = line.Replace("SqlServerResources.dll", resourceDllPath);
                        metadataStr = metadataStr + line;
                    }
                }
            }
            else
            {
                throw new SqlServerExplainException(Global.GetString(typeof(SqlServerExplain2K), "File {0} not found.", filename));
            }

            return metadataStr;
        }

	    /// <summary>
	    /// Explicit implementation, reached through IDisposable; nulling the dataset makes later
	    /// RawDataTable reads return null.
	    /// </summary>
	    void IDisposable.Dispose()
		{
            if (dataset != null)
            {
                dataset.Dispose();
                dataset = null;
            }
		}

	    private static void CheckPhysicalOperator(PlanElement planElement)
		{
			// If the physical operator is empty fill it with the logical operator.
			if(planElement.PhysicalOperator.Length == 0) {
				planElement.PhysicalOperator = planElement.Type;
			}
		}
		/// <summary>
		/// Drops an element whose ParentId is 0 when the next row's Parent column, read as
		/// SqlInt32, is also 0. Example: an element with ParentId 0 followed by a row with Parent 0
		/// is dropped, while one followed by a row with Parent 1 is kept; elements with other
		/// ParentIds are always kept.
		/// </summary>
		private static bool AddStatement(PlanElement planElement, DataRow nextRow)
		{
			if(nextRow == null) {
				return true;
			}
			if(planElement.ParentId == 0) {
				return ! ((SqlInt32)nextRow["Parent"]).Value.Equals(0);
			}

			return true;
		}
	}
}
