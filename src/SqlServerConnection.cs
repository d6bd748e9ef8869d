/*
 * Connects to SQL Server and Azure SQL data sources and adapts the shared connection base to them.
 * Init registers SQL templates keyed by server type and version. The explain-plan members hand
 * work to ExplainProvider. AssignParameterValue maps values to SqlParameter types. Reading results
 * takes three steps: CreateTableColumn turns schema rows into FastColumns and marks special
 * columns through ExtendedProperties flags, ReadRow and RowsReadingFinished fill rows using those
 * flags, and CreateDataTable with LoadDataRow unwraps custom types when rows reach a DataTable.
 * Transaction and database-switch methods run server commands while holding the per-connection
 * sync object, and share per-connection dictionaries.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlTypes;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Quest.Toad;
using Quest.Toad.Debugger;
using Quest.Toad.Util;
using System.Xml;
using System.Reflection;
using Quest.Toad.Db;
using Quest.Toad.Exceptions;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Query;
using Quest.FastData;
using System.Text;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.JobManagement;
using System.Linq;
using System.Xml.Linq;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.ConnectionManager;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// Provides a class interface for connecting to Microsoft SQL Server data sources.
    /// </summary>
    
    [ComVisible(false)]
    public sealed partial class SqlServerConnection : Connection
    {
        public const string SqlGeographyTypeName = "Geography";
        public const string SqlGeometryTypeName = "Geometry";
        public const string SqlHierarchyIdTypeName = "HierarchyId";
        public const string SqlUdttTypeName = "UDTT"; //User Defined Table Type

        const string ODBC_SS2005 = "SQL Native Client";
        const string ODBC_SS2K = "SQL Server";
        const int INTERNAL_COMMAND_TIMEOUT = 15;        // In seconds

        /// <summary>
        /// Explain helper held by this connection; Dispose releases it and clears the field.
        /// </summary>
        SqlServerExplain _sqlServerExplain;

        /// <summary>
        /// Volatile so a value written on one thread is seen by readers on other threads without a
        /// lock; it stays Unknown until something assigns it.
        /// </summary>
        volatile EnumEngineEdition engineEdition = EnumEngineEdition.Unknown;

        /// <summary>
        /// Volatile for the same cross-thread visibility as engineEdition; as a reference, a reader
        /// sees either the old object or the new one.
        /// </summary>
        volatile DatabaseVersion databaseVersion;

        /// <summary>
        /// Each new connection queues the configured startup script only when the setting enables
        /// it, and replaces the single static JobManagementActionHandler instance with a fresh one.
        /// </summary>
        public SqlServerConnection(SqlServerProvider connectionProvider, SqlServerConnectMediator mediator)
            : base(connectionProvider, mediator)
        {

            if (SqlServerSettings.Instance.NewConnectionScriptEnabled)
                AddStartupScript(SqlServerSettings.Instance.NewConnectionScript);

            JobManagementActionHandler.Instance = new JobManagementActions();
        }

        private int nReenterabilityCount_FillConnectionDetails;

        /// <summary>
        /// Stays false until FillConnectionDetails sets it, so read it through HasMsdbAccess rather
        /// than directly.
        /// </summary>
        private bool hasMsdbAccess;
        
        private string defaultSchema;

        private ConnectionCapabilities capabilities;

        /// <summary>
        /// Starts true; HasMasterAccess uses it only for Azure servers.
        /// </summary>
        private bool hasMasterAccess = true;

        public bool HasMsdbAccess
        {
            get
            {
                // Loads the connection details before the field is read, so callers never see the
                // default false just because the details had not been fetched yet.
                FillConnectionDetails();
                return hasMsdbAccess;
            }
        }

        /// <summary>
        /// Registers SQL templates with CommonSql under a server type and a version string, such as
        /// "8.0", "9.0" or "10.25" for Azure. Search queries get separate entries under the 8.0 and
        /// 9.0 keys. For the histogram templates, with {0}=10, {1}=Col and {2}=T, the text becomes
        /// "SELECT TOP 10 count(Col) AS cnt, Col FROM T GROUP BY Col ORDER BY 1 DESC". ORDER BY 1
        /// sorts on the count column.
        /// </summary>
        public static void Init()
        {

            CommonSql.ChangeCurrentDatabase.Add("USE [{0}]", WellKnown.SqlServer, "8.0");
            CommonSql.ObjectExists.Add("select 1 Result, xtype Type from dbo.sysobjects where id = object_id(N'{0}')", WellKnown.SqlServer, "8.0");
            CommonSql.ObjectExists.Add("select 1 Result, xtype Type from dbo.sysobjects where id = object_id(N'{0}')", WellKnown.SqlAzure, "10.25");
            CommonSql.SearchObjectWithSource.Add(ObjectSearches.SourceQuery2K, WellKnown.SqlServer, "8.0");
            CommonSql.SearchObjectWithSource.Add(ObjectSearches.SourceQuery2005, WellKnown.SqlServer, "9.0");

            CommonSql.SearchObjectWithColumn.Add(ObjectSearches.ColumnSearch2k, WellKnown.SqlServer, "8.0");
            CommonSql.SearchObjectWithColumn.Add(ObjectSearches.ColumnSearch2005, WellKnown.SqlServer, "9.0");

            CommonSql.ColumnHistogramTop.Add("SELECT TOP {0} count({1}) AS cnt, {1} FROM {2} GROUP BY {1} ORDER BY 1 DESC", WellKnown.SqlServer, "8.0");
            CommonSql.ColumnHistogramBottom.Add("SELECT TOP {0} count({1}) AS cnt, {1} FROM {2} GROUP BY {1} ORDER BY 1", WellKnown.SqlServer, "8.0");
            CommonSql.ColumnHistogramTop.Add("SELECT TOP {0} count({1}) AS cnt, {1} FROM {2} GROUP BY {1} ORDER BY 1 DESC", WellKnown.SqlAzure, "10.25");
            CommonSql.ColumnHistogramBottom.Add("SELECT TOP {0} count({1}) AS cnt, {1} FROM {2} GROUP BY {1} ORDER BY 1", WellKnown.SqlAzure, "10.25");

            // CreateTableColumn queries this template with a schema and a type name, and reads the
            // assembly bytes from column 1 of the first row.
            FetchAssemblySql.Add(Assemblies.AssemblyContent2005, WellKnown.SqlServer, "9.0");
        }

        protected override void Dispose(bool inDispose)
        {
            if (inDispose)
            {
                // The using statement captures the current value before the field is nulled, so
                // the helper is still disposed; a null field is skipped without error.
                using (_sqlServerExplain)
                {
                    _sqlServerExplain = null;
                }
            }
            base.Dispose(inDispose);
        }

        public override bool CanExplain() // this function is obsolte we should use the capablities
        {            
           // Builds a new platform check on every call, and returns true only for servers that
           // check reports as 2005 or later.
           SSSqlPlatforms sSSqlPlatforms = new SSSqlPlatforms(this);
           return  sSSqlPlatforms.Is2005OrLater;
           
       }
       
          
        public bool HasMasterAccess
        {
            get
            { 
                // Non-Azure servers always report true, whatever was stored.
                if (Type == WellKnown.SqlAzure)
                {
                    return this.hasMasterAccess;
                }
                return true;
            }
            private set
            {
                // Only Azure servers can store false; any other type stores true.
                this.hasMasterAccess = Type == WellKnown.SqlAzure ? value : true;    // SqlAzure only
            }
        }

        #region Database Properties
        public override  string ExplainPlan
        {
            get
            {
                // Returns the XML from the most recent Explain call on the provider, not a newly
                // generated plan.
                return ExplainProvider.DataSetAsExplainXML;                
            }
        }

        public override string Hint
        {
            get
            {
                // The as-cast gives null when the options are of another type; then the plain base
                // hint is returned.
                var connectOptions = ConnectOptions as SqlServerConnectMediator;
                if (connectOptions != null && connectOptions.EncryptConnection)
                    return base.Hint + Environment.NewLine + Global.GetString(typeof(SqlServerConnection), "Connection encrypted");
                return base.Hint;
            }
        }

        public override DataTable ExplainPlanDataSet
        {
            get
            {
                // The raw table behind the last explain, as held by the provider.
                return ExplainProvider.RawDataTable;
            }
        }

        public override string ExplainPlanColDefs
        {
            get
            {
                // Column definitions come from the static explain class and do not depend on this
                // connection.
                return SqlServerExplain.ExplainPlanColDefs;
            }
        }

        public override double TotalCost
        {
            get
            {
                // Cost of the most recently explained statement.
                return ExplainProvider.TotalCost;
            }
        }

        public override string ExplainPlanMetaData
        {
            get
            {
                return SqlServerExplain.ExplainPlanMetaData;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Generates an Explain Plan for the given SQL statement and returns it as XML.
        /// </summary>
        /// <param name="aSql">The SQL statement to base the Explain Plan on.</param>
        /// <param name="currentSchema">The current database.</param>
        /// <param name="parameters">The statement parameters.</param>
        /// <returns>The Explain Plan as XML</returns>
        public override string GenerateExplainPlan(string aSql, string currentSchema, object[] parameters)
        {            
            
            // Explain must run first, because the property read next only reflects the latest
            // Explain call.
            ExplainProvider.Explain(this, aSql, currentSchema, parameters);            
            return ExplainProvider.DataSetAsExplainXML;
        }

        public override void SaveExplainPlan(string FileName)
        {
            // Writes a Save document with these children: connection options, Sql, Provider,
            // MetaData and ColDefs as CDATA sections, and the plan under XPLAN.
            XmlDocument xdoc = new XmlDocument();
            XmlElement root = xdoc.CreateElement("Save");
            xdoc.AppendChild(root);

            if (Global.CurrentConnection != null)
            {
                // Setting InnerXml replaces any children of root, so this must run before the
                // other elements are appended. The options come from the global current
                // connection, which may differ from this one; when it is null, nothing is added
                // here.
                xdoc.DocumentElement.InnerXml = Global.CurrentConnection.ConnectOptions.Xml;
            }

            XmlElement xmlsql = xdoc.CreateElement("Sql");
            root.AppendChild(xmlsql);
            XmlCDataSection cdata = xdoc.CreateCDataSection(ExplainProvider.Sql);
            xmlsql.AppendChild(cdata);

            XmlElement xmlprovider = xdoc.CreateElement("Provider");
            root.AppendChild(xmlprovider);
            cdata = xdoc.CreateCDataSection(this.Type);
            xmlprovider.AppendChild(cdata);

            XmlElement xmlmetadata = xdoc.CreateElement("MetaData");
            root.AppendChild(xmlmetadata);
            cdata = xdoc.CreateCDataSection(this.ExplainPlanMetaData);
            xmlmetadata.AppendChild(cdata);

            XmlElement xmlcoldefs = xdoc.CreateElement("ColDefs");
            root.AppendChild(xmlcoldefs);
            cdata = xdoc.CreateCDataSection(this.ExplainPlanColDefs);
            xmlcoldefs.AppendChild(cdata);

            XmlElement xmlplan = xdoc.CreateElement("XPLAN");
            XElement xplan = XElement.Parse(ExplainProvider.DataSetAsExplainXML);
            // Rebuilds the element from its name and child elements only, so the root's attributes
            // and any text directly under it are dropped.
            xplan = new XElement(xplan.Name, xplan.Elements());

            var missingIndexes = xplan.Element("MissingIndexes");
            if (missingIndexes != null)
                missingIndexes.Remove(); // otherwise string concat will throw or will inlude these nodes into other 

            XmlDocument tmp = new XmlDocument();
            // The XML goes through a temporary XmlDocument and then becomes the inner markup of
            // XPLAN in the saved document.
            tmp.InnerXml = xplan.ToString();
            xmlplan.InnerXml = tmp.OuterXml;
            
            root.AppendChild(xmlplan);

            xdoc.Save(FileName);
        }

        public override string IncludeActualExecutionPlan(string sql)
        {
            // Hands the statement and this connection to the provider, which returns the SQL to
            // run for an actual plan.
            return ExplainProvider.IncludeActualExecutionPlan(this, sql);
        }

        public override bool AddActualExecutionPlan(CommandResult result, bool checkOnly)
        {
            // Hands off to the provider; checkOnly is passed through unchanged.
            return ExplainProvider.AddActualExecutionPlan(result, checkOnly);
        }

        /// <summary>
        /// Gets the name of the current database for the current connection.
        /// </summary>
        public override string CurrentSchema(IDbConnection connection)
        {
            // TryEnter does not wait. If another thread holds this connection's sync object, the
            // method returns null at once instead of blocking. The try starts after the lock is
            // taken, so the finally block only releases a lock this thread holds.
            object syncRoot = SyncObject(connection);
            if (!Monitor.TryEnter(syncRoot))
            {
                return null;
            }

            try
            {
                return ((SqlConnection)connection).Database;
            }
            catch (InvalidOperationException)
            {
                // Treated as unknown: the method gives null instead of raising the error.
                return null;
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        
        #endregion

        #region Database Specific Implementation

        /// <summary>
        /// Does nothing for this provider; the plan text is ignored.
        /// </summary>
        public override void LoadExplainPlan(string plan)
        {
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds one DataColumn per FastColumn. The table gets a "HasCustom" flag when any column
        /// is a ClrObject wrapper or a date type; LoadDataRow checks that flag before converting
        /// values.
        /// </summary>
        public override DataTable CreateDataTable(FastTable table)
        {
            DataTable dataTable = new DataTable();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                FastColumn column = table.Columns[i];
                DataColumn datacolumn = column.GetDataColumn();
                Type t = datacolumn.DataType;
                // t still holds the original wrapper type here, because only datacolumn.DataType
                // is changed to the inner type, for example ClrObject<Point> becomes Point.
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ClrObject<>))
                {
                    datacolumn.DataType = t.GetGenericArguments()[0];
                    // Only the key matters: LoadDataRow tests ContainsKey, so a null value is
                    // enough to set the flag.
                    dataTable.ExtendedProperties["HasCustom"] = null;
                }

                // Date columns are flagged too, because FixCustomTypes turns SqlDateTime values
                // into DateTime or DBNull.
                if (t == typeof(SqlDateTime) || t == typeof(DateTime))
                    dataTable.ExtendedProperties["HasCustom"] = null;

                dataTable.Columns.Add(datacolumn);
            }
            return dataTable;
        }

        public override void AssignParameterValue(IDataParameter param, object val)
        {
            INullable nullable = val as INullable;
            // Null covers null, DBNull and any INullable reporting IsNull, such as SqlInt32.Null.
            bool nullValue = val == null || val is DBNull || (nullable != null && nullable.IsNull);
            
            SqlParameter parameter = (SqlParameter)param;

            // Null-mapping parameters always become Int32. A null value sets 1; any non-null value
            // sets DBNull.
            if(parameter.SourceColumnNullMapping) 
            {
                parameter.DbType = DbType.Int32;
                if (!nullValue) 
                    parameter.Value = DBNull.Value;
                else 
                    parameter.Value = 1;

                return;
            }

            if (nullValue) 
            {
                parameter.Value = DBNull.Value;
                return;
            }

            // Types are matched exactly, so the cases below only fire for these exact types.
            Type t = val.GetType();
            
            // Each Sql* wrapper sets the matching DbType, or SqlDbType for binary, and passes the
            // wrapper through SqlValue unchanged.
            if (t == typeof(SqlBinary)) 
            {
                parameter.SqlDbType = System.Data.SqlDbType.Binary;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlBoolean)) 
            {
                parameter.DbType = DbType.Boolean;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlByte)) 
            {
                parameter.DbType = DbType.Byte;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlDateTime)) 
            {
                parameter.DbType = DbType.DateTime;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlDecimal)) 
            {
                parameter.DbType = DbType.Decimal;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlDouble)) 
            {
                parameter.DbType = DbType.Double;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlGuid)) 
            {
                parameter.DbType = DbType.Guid;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlInt16))
            {
                parameter.DbType = DbType.Int16;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlInt32))
            {
                parameter.DbType = DbType.Int32;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlInt64))
            {
                parameter.DbType = DbType.Int64;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlMoney))
            {
                parameter.DbType = DbType.Currency;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlSingle))
            {
                parameter.DbType = DbType.Single;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlString))
            {
                parameter.DbType = DbType.String;
                parameter.SqlValue = val;
            }
            else if (t == typeof(SqlXml))
            {
                parameter.DbType = DbType.Xml;
                parameter.SqlValue = val;
            }
            else if (t == typeof(TimeSpan))
            {
                // TimeSpan goes out as its string form, for example 01:30:00 for ninety minutes,
                // typed as a string parameter.
                parameter.DbType = DbType.String;
                parameter.SqlValue = val.ToString();
            }
            else if (t == typeof(DateTimeOffset))
            {
                parameter.DbType = DbType.DateTimeOffset;
                parameter.SqlValue = val;
            }
            else if (t.FullName == "Microsoft.SqlServer.Types.SqlGeometry" ||
                     t.FullName == "Microsoft.SqlServer.Types.SqlHierarchyId" ||
                     t.FullName == "Microsoft.SqlServer.Types.SqlGeography")
            {
                GeometryTypeAssignParameter(param, val);
            }
            else 
            {
                // Any other non-null type uses the base class assignment.
                base.AssignParameterValue(param, val);
            }
        }

        /// <summary>
        /// Turns the value into a UDT parameter whose UdtTypeName is the server type name in lower
        /// case. Any other value type throws InvalidDataException from System.IO.
        /// </summary>
        private void GeometryTypeAssignParameter(IDataParameter parameter, object val)
        {
            var sqlParm = (SqlParameter)parameter;
            if (val.GetType() == typeof(Microsoft.SqlServer.Types.SqlGeometry))
            {
                sqlParm.SqlDbType = System.Data.SqlDbType.Udt;
                sqlParm.UdtTypeName = "geometry";
                sqlParm.SqlValue = val;
            }
            else if (val.GetType() == typeof(Microsoft.SqlServer.Types.SqlGeography))
            {
                sqlParm.SqlDbType = System.Data.SqlDbType.Udt;
                sqlParm.UdtTypeName = "geography";
                sqlParm.SqlValue = val;
            }
            else if (val.GetType() == typeof(Microsoft.SqlServer.Types.SqlHierarchyId))
            {
                sqlParm.SqlDbType = System.Data.SqlDbType.Udt;
                sqlParm.UdtTypeName = "hierarchyid";
                sqlParm.SqlValue = val;
            }
            else
            {
                throw new InvalidDataException();
            }
        }

        public override DataRow LoadDataRow(DataTable table, FastTable fastTable, object[] originalArray, object[] newArray)
        {
            // Conversion runs only for tables that CreateDataTable flagged; other tables pass the
            // arrays through unchanged.
            if (table.ExtendedProperties.ContainsKey("HasCustom"))
            {
                if (originalArray != null)
                    originalArray = FixCustomTypes(fastTable, originalArray);
                if (newArray != null)
                    newArray = FixCustomTypes(fastTable, newArray);
            }
            return base.LoadDataRow(table, fastTable, originalArray, newArray);
        }

        /// <summary>
        /// Works on a copy, so the caller's array is left as it was. Index i reads
        /// table.Columns[i], so the array must be no longer than the column list. ClrObject values
        /// are unwrapped through their Object property. A SqlDateTime becomes DBNull when IsNull,
        /// otherwise its DateTime value. Null entries stay null.
        /// </summary>
        private object[] FixCustomTypes(FastTable table, object[] array)
        {
            object[] ret = new object[array.Length];
            array.CopyTo(ret, 0);
            for (int i = 0; i < array.Length; i++)
            {
                var t = table.Columns[i].DataType;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ClrObject<>))
                {
                    if (ret[i] != null)
                        ret[i] = t.GetProperty("Object").GetValue(ret[i], null);
                }
                else if (ret[i] != null && ret[i].GetType() == typeof(SqlDateTime))
                {
                    SqlDateTime val = (SqlDateTime)ret[i];
                    if (val.IsNull)
                        ret[i] = DBNull.Value;
                    else
                        ret[i] = val.Value;
                }
            }
            return ret;
        }

        /// <summary>
        /// Picks a .NET type for one result column and records flags that ReadRow and the DataTable
        /// conversion rely on.
        /// </summary>
        protected override FastColumn CreateTableColumn(IDataReader reader, DataRow schemaRow, int columnIndex, FastReadOptions options)
        {
            //ProviderType will be DataType unless the datatype is a UDT - SQL SERVER will return string in that case .
            Type t = schemaRow.Table.Columns.Contains("ProviderSpecificDataType") ? schemaRow["ProviderSpecificDataType"] as Type : schemaRow["ProviderType"] as Type;
            string colName = (string)schemaRow["ColumnName"];

            // A non-null name here together with no usable type means the column is a user-defined
            // type.
            string udt = schemaRow.Table.Columns.Contains("UdtAssemblyQualifiedName") ? schemaRow["UdtAssemblyQualifiedName"] as string : null;

            // Check whether the UDT is installed, if it is, we can cast it to the .NET
            // type to extract better information for the grid control
            if (t == null && udt != null)
            {
                // The data type name must have at least three dot-separated parts: for "A.B.C" the
                // schema is "A" and the name is "C"; fewer parts throw IndexOutOfRangeException.
                string[] parts = reader.GetDataTypeName(columnIndex).Split('.');
                string schema = parts[0];
                string name = parts[2];
              
                using (ProxyDataReader udtReader = Query(ConnectionType.Default, FetchAssemblySql, schema, name))
                {
                    if (udtReader.Read())
                    {
                        // Loads the server-side assembly from the returned bytes. The qualified
                        // type name is cut at its first comma, so "Ns.Point, Asm, Version=..."
                        // becomes "Ns.Point" before the lookup.
                        Assembly a = Assembly.Load((byte[])udtReader.GetValue(1));
                        int comma = udt.IndexOf(',');
                        if (comma >= 0)
                            udt = udt.Substring(0, comma);
                        t = a.GetType(udt);
                        if (t == null)
                            return new FastColumn(colName, typeof(OpaqueType));

                        // Wraps the found type in ClrObject<T>; ReadRow later builds that wrapper
                        // through its single-argument constructor.
                        var fullType = typeof(ClrObject<>).MakeGenericType(t);
                        
                        FastColumn ret = new FastColumn(colName, fullType);
                        ret.ExtendedProperties["ServerType"] = true;
                        return ret;
                    }
                    else
                        t = typeof(OpaqueType);
                }
            }
            else if (t == null)
            {
                // Falls back to DataType only when the schema has ProviderType but not
                // ProviderSpecificDataType; a type that is still missing becomes OpaqueType.
                if (!schemaRow.Table.Columns.Contains("ProviderSpecificDataType") && schemaRow.Table.Columns.Contains("ProviderType"))
                    t = schemaRow["DataType"] as Type;

                if (t == null)
                    t = typeof(OpaqueType);
            }

            // Sql* types are replaced by their CLR counterparts, for example SqlInt32 by int, so
            // ReadRow reads those columns with GetValue.
            if(t == typeof(SqlDateTime)) 
            {
                t = typeof(DateTime);
            } 
            else if(t == typeof(SqlString))
            {
                t = typeof(string);
            } 
            else if(t == typeof(SqlInt32)) 
            {
                t = typeof(int);
            }
            else if(t == typeof(SqlInt16))
            {
                t = typeof(short);
            } 
            else if(t == typeof(SqlInt64)) 
            {
                t = typeof(long);
            }
            else if(t == typeof(SqlBoolean)) 
            {
                t = typeof(bool);
            }
            else if(t == typeof(SqlXml))
            {
                // XML columns return early as string columns flagged XML; they get no
                // NativeDataType entry.
                FastColumn ret = new FastColumn(colName, typeof(string));
                ret.ExtendedProperties["XML"] = true;
                return ret;
            }

            FastColumn xcol = new FastColumn(colName, t);

            // Stored upper-cased, for example "nvarchar" becomes "NVARCHAR", which is what the
            // switch and the unicode check compare against.
            string type = reader.GetDataTypeName(columnIndex).ToUpper();
            
            xcol.ExtendedProperties["NativeDataType"] = type;

            // A result with exactly one column of this exact name gets a StringBuilder. ReadRow
            // appends each row's value to it instead of adding rows, and RowsReadingFinished turns
            // the text into one row.
            if(reader.FieldCount == 1 && colName == "XML_F52E2B61-18A1-11d1-B105-00805F49916B")
                xcol.ExtendedProperties["EntireXML"] = new StringBuilder();
            else if (!options.ReadLobs)
                switch (type)
                {
                    case "TEXT":
                    case "NTEXT":
                    case "BINARY":
                    case "VARBINARY":
                    case "IMAGE":
                        // ReadRow skips columns flagged here when LOBs are not being read, so
                        // these cells stay null.
                        xcol.ExtendedProperties["ExcludeAdapter"] = true;
                        break;
                }

            // Compared against the lower-case DataTypeName from the schema row, not the
            // upper-cased native name.
            if (schemaRow["DataTypeName"].ToString() == "timestamp")
            {
                xcol.ExtendedProperties["skip"] = true;
            }

            // mark unicode columns so that they not show as binary
            if (type == "NVARCHAR" || type == "NTEXT" || type == "NCHAR")
            {
                xcol.ExtendedProperties["UNICODE"] = true;
            }
            
            return xcol;
        }

        protected override bool ReadDataColumn(FastColumn column, FastReadOptions options)
        {
            //don't need any customization for sql server
            return true;
        }

        public override void ReadRow(IDataReader reader, FastTable datatable, FastReadOptions options, ToadDataAdapter.PrePostProcessHandler prePostProcessHandler)
        {
            // The row array is sized by the table's columns, while the loop runs over the reader's
            // fields.
            object[] rowArray = new object[datatable.Columns.Count];

            // A proxy reader is unwrapped to reach the underlying SqlDataReader; if the wrapped
            // reader is another type, the cast throws InvalidCastException.
            SqlDataReader sqlReader = reader as SqlDataReader;
            if (sqlReader == null)
            {
                ProxyDataReader truReader = reader as ProxyDataReader;
                if (truReader != null)
                    sqlReader = (SqlDataReader)truReader.DataReader;
            }
             
            for (int i=0; i<reader.FieldCount; i++) 
            {
                FastColumn column = datatable.Columns[i];

                // Columns flagged ExcludeAdapter in CreateTableColumn are left null while LOBs are
                // off.
                if (!options.ReadLobs && column.ExtendedProperties.ContainsKey("ExcludeAdapter"))
                    continue;

                Type t = column.DataType;

                if (t == typeof(OpaqueType))
                {
                    // Only the server type name is kept for opaque columns; the value itself is
                    // not read.
                    rowArray[i] = new OpaqueType(reader.GetDataTypeName(i));
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ClrObject<>))
                {
                    var cons = t.GetConstructor(new Type[] { t.GetGenericArguments()[0] });
                    // Calls the wrapper's constructor that takes the inner type, passing the
                    // provider-specific value when a SqlDataReader is available.
                    rowArray[i] = cons.Invoke(new object[] { sqlReader != null ? sqlReader.GetSqlValue(i) : reader.GetValue(i) });
                }
                else
                {
                    if (sqlReader != null)
                    {
                        // For these types GetValue returns plain CLR values, for example an int
                        // column gives Int32 rather than SqlInt32.
                        if(t == typeof(DateTime) ||
                            t == typeof(string) ||
                            t == typeof(SqlInt32) ||
                            t == typeof(SqlInt16) ||
                            t == typeof(SqlInt64) ||
                            t == typeof(SqlBoolean) ||
                            t == typeof(SqlByte) ||

                            t == typeof(int) ||
                            t == typeof(byte) ||
                            t == typeof(short) ||
                            t == typeof(long) ||
                            t == typeof(bool))
                        {
                            rowArray[i] = sqlReader.GetValue(i);
                            continue;
                        }
                    }

                    // Every other type keeps the provider-specific value, for example SqlDecimal
                    // for a decimal column; without a SqlDataReader the plain value is used.
                    if(sqlReader != null)
                        rowArray[i] = sqlReader.GetSqlValue(i);
                    else
                        rowArray[i] = reader.GetValue(i);
                }

            }

            // When the first column carries the builder, the first value of each row is appended
            // to it and no row is added.
            StringBuilder sb = datatable.Columns[0].ExtendedProperties["EntireXML"] as StringBuilder;
            if (sb != null)
            {
                sb.Append(rowArray[0]);
            }
            else
                AddRow(rowArray, datatable, prePostProcessHandler);
        }

        public override void RowsReadingFinished(IDataReader reader, FastTable datatable, FastReadOptions options, PrePostProcessHandler prePostProcessHandler)
        {
            // Runs after the last row. It does nothing unless the first column still holds a
            // StringBuilder.
            var sb = datatable.Columns[0].ExtendedProperties["EntireXML"] as StringBuilder;
            if(sb == null)
                return;

            string s = sb.ToString();
            // The builder is replaced with its final string. A second call then finds no
            // StringBuilder and returns, so the row is never added twice.
            datatable.Columns[0].ExtendedProperties["EntireXML"] = s;
            
            // An empty result adds no row at all.
            if (sb.Length > 0) 
            {
                object[] rowArray = new object[] { s };
                AddRow(rowArray, datatable, prePostProcessHandler);
            }
        }

        /// <summary>
        /// The handler may replace the row data, or set Data to null to drop the row before it is
        /// accepted.
        /// </summary>
        private void AddRow(object[] rowArray, FastTable datatable, PrePostProcessHandler prePostProcessHandler)
        {
            if (prePostProcessHandler != null)
            {
                PrePostProcessArgs args = new PrePostProcessArgs(rowArray, datatable);
                prePostProcessHandler(datatable, args);

                if (args.Data == null)
                {
                    return;
                }

                rowArray = args.Data;
            }

            datatable.AddRowAccepted(rowArray);
        }

        protected override object BeginTransaction(IDbConnection connection)
        {
            return true; // no need as commit, rollback works with Sql Server.
        }

        public override bool HasExistingTransaction(IDbConnection connection)
        {
            // The server is asked only when the base class already reports a transaction;
            // otherwise the answer is false without a query.
            if (base.HasExistingTransaction(connection))
            {
                object sync = SyncObject(connection);
                Lock.Acquire(sync);
                try
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT @@TRANCOUNT";
                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // A positive @@TRANCOUNT means at least one transaction is still
                                // open on the session.
                                return reader.GetInt32(0) > 0;
                            }
                        }
                    }
                }
                catch
                {}
                finally
                {
                    Lock.Release(sync);
                }
                // Reached when the query throws or returns no row; the answer then stays true,
                // matching the base result.
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Decides whether to commit on the server. An explicit commit always does. An implicit one
        /// commits when auto-commit is off, unless implicitTransactions holds an entry for the
        /// connection; then that entry decides, and true means skip.
        /// </summary>
        protected override void CommitTransaction(IDbConnection connection, object transaction, bool explicitOrigin)
        {
            bool wrapUp;
            
            if(!explicitOrigin)
            {
                wrapUp = !AutoCommitEnabled(connection);
                
                lock(implicitTransactions)
                {
                    if(implicitTransactions.ContainsKey(connection))
                    {
                        wrapUp = !implicitTransactions[connection];
                    }
                }
            }
            else
            {
                wrapUp = explicitOrigin;
            }
            
            if(wrapUp)
            {
                object sync = SyncObject(connection);
                Lock.Acquire(sync);
                try
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        // note the @@TRANCOUNT nesting.
                        cmd.CommandText = "WHILE @@TRANCOUNT > 0 COMMIT"; 
                        // Each COMMIT lowers @@TRANCOUNT by one, so a count of 3 takes three
                        // passes before the loop stops.
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    Lock.Release(sync);
                }
            }
        }
        
        /// <summary>
        /// Uses the same decision as CommitTransaction, and also skips the server call when the
        /// connection is closed.
        /// </summary>
        protected override void RollbackTransaction(IDbConnection connection, object transaction, bool explicitOrigin)
        {
            bool wrapUp;
            
            if(!explicitOrigin)
            {
                wrapUp = !AutoCommitEnabled(connection);
                
                lock(implicitTransactions)
                {
                    if(implicitTransactions.ContainsKey(connection))
                    {
                        wrapUp = !implicitTransactions[connection];
                    }
                }
            }
            else
            {
                wrapUp = explicitOrigin;
            }
            
            if (wrapUp && connection.State != ConnectionState.Closed)
            {
                object sync = SyncObject(connection);
                Lock.Acquire(sync);
                try
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        // note the @@TRANCOUNT nesting.
                        cmd.CommandText = "WHILE @@TRANCOUNT > 0 ROLLBACK"; 
                        // A ROLLBACK without a name sets @@TRANCOUNT to zero, so the loop normally
                        // ends after one pass.
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    Lock.Release(sync);
                }
            }
        }

        private Dictionary<System.Data.IDbConnection, string> identifiers = new Dictionary<System.Data.IDbConnection, string>();
        /// <summary>
        /// Per-connection flag read by commit and rollback; access is guarded by locking the
        /// dictionary itself.
        /// </summary>
        private Dictionary<System.Data.IDbConnection, bool> implicitTransactions = new Dictionary<System.Data.IDbConnection, bool>();
        private Dictionary<System.Data.IDbConnection, List<Exception>> advancedErrors = new Dictionary<System.Data.IDbConnection, List<Exception>>();
        
        /// <summary>
        /// Switches the connection's current database while holding its sync object. The trace
        /// entry in the finally block is written whether or not the switch worked.
        /// </summary>
        public override void ChangeSchema(IDbConnection conn, string database)
        {
            SqlConnection sqlConn = (SqlConnection)conn;

            object sync = SyncObject(conn);
            Lock.Acquire(sync);

            try
            {
                // Azure connections switch database by closing, rewriting InitialCatalog and
                // reopening; they do nothing when the name already matches.
                if (EngineEdition == EnumEngineEdition.SQLAzure)
                {
                    // Unfortunately, in SQL Azure, these settings don't take effect until the database name is changed.  For this reason, the database will be closed and re-opened in order to take effect.
                    if (sqlConn.Database != database)
                    {
                        string connString = sqlConn.ConnectionString;

                        try
                        {
                            sqlConn.Close();

                            SqlConnectionStringBuilder nativeOptions = new SqlConnectionStringBuilder(sqlConn.ConnectionString);
                            nativeOptions.InitialCatalog = database;
                            // The decrypted password is set again, because the connection string
                            // read back from an opened SqlConnection may not include it.
                            nativeOptions.Password = ConnectOptions.Password.Decrypt();
                            sqlConn.ConnectionString = nativeOptions.ConnectionString;

                            sqlConn.Open();
                        }
                        catch (SqlException sqlExp)
                        {
                            // On failure the original connection string and password are put back,
                            // and the connection is left closed.
                            SqlConnectionStringBuilder nativeOptions = new SqlConnectionStringBuilder(connString);
                            nativeOptions.Password = ConnectOptions.Password.Decrypt();
                            sqlConn.ConnectionString = nativeOptions.ConnectionString;

                            if (sqlExp.Number == 4060) //The requested database is invalid, user has no rights to that database
                                throw new IgnoredException(sqlExp.Message, sqlExp);
                            else
                                throw;
                        }
                    }
                }
                else
                {
                    // The handler is detached so messages raised while switching do not reach
                    // conn_InfoMessage; the finally block attaches it again even when the switch
                    // fails.
                    sqlConn.InfoMessage -= conn_InfoMessage;
                    try
                    {
                        try
                        {
                            // The connection is made open first. If that or the switch throws,
                            // CheckRestartConnectionException decides whether one retry of
                            // ChangeDatabase is made; otherwise the error is rethrown.
                            EnsureOpenConnection(conn, false);
                            sqlConn.ChangeDatabase(database);
                        }
                        catch (Exception exception)
                        {
                            if (CheckRestartConnectionException(false, exception, conn))
                            {
                                sqlConn.ChangeDatabase(database);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    finally
                    {
                        sqlConn.InfoMessage += conn_InfoMessage;
                    }
                }
            }
            finally
            {
                ConnectionTrace.AddEntry(this, conn, Global.GetString(typeof(SqlServerConnection), "{0} {1} changed database to {2}", this.Provider.ConnectionIDName, ConnectionIdentifier(sqlConn), database), null);                
                Lock.Release(sync);
            }
        }

        private Hashtable parseSupport = new Hashtable();
        #endregion

        
    }
}
