/*
 * Builds the parameter list and the runnable T-SQL text for a stored procedure, user-defined
 * function or extended stored procedure on a SQL Server connection. GetRunParameters asks the
 * server to derive a procedure's parameters and falls back to building them by hand. It passes
 * them through SetObjectTypeParameters, which sets the UDT name or SQL type of geometry,
 * geography, hierarchyid, table-type, image and timestamp parameters from the object's parameter
 * metadata. GetRunBlock applies the same type fixing to the parameters it is given, then turns
 * each one into DECLARE, SET and call-argument text, using the null, binary and date helpers at
 * the end of the file to render values. The result is an EXEC statement for procedures or a SELECT
 * for functions, preceded by the declared variables and their SET statements.
 */
namespace Quest.Toad.SqlServer
{
    #region Namespace Imports

    using Quest.Toad.Common.Debugger;
    using Quest.Toad.Debugger;
    using Quest.Toad.Notification;
    using Quest.Toad.Parser;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.SqlServer.Trl.StoredProcs;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    using System.Linq;
    using System.Text;
    using Debugger;
    using Toad.Db;
    using SqlServer.Trl.Udfs;
    using Quest.FastData;

    using Db;
    using Trl;

    #endregion

    /// <summary>
    /// This is a wrapper class for SqlConnection.
    /// </summary>
    public sealed partial class SqlServerConnection : Connection
    {
        #region Methods

        // Public Methods

        public override RunParameterInfo[] GetRunParameters(ITrl trlLocation)
        {
            // Extended stored procedures are not derived from the server; they get the empty list
            // from GetExtendedRunParameters.
            ITrlParser parser = trlLocation.Parser;
            if (parser.Type == "EXSTOREDPROC")
            {
                return GetExtendedRunParameters(trlLocation);
            }
            IConnection connection = trlLocation.Connection;
            // Takes a command connection from the owning connection; every path out of the try,
            // including a rethrow, returns it through Release in the finally block.
            var conn = (SqlConnection)connection.Db(ConnectionType.Command);
            try
            {
                // With CommandType.StoredProcedure, DeriveParameters asks the server for the
                // parameter list of the object named by TrlScheme.ObjectName and fills
                // command.Parameters, throwing if the procedure cannot be resolved.
                using (var command = new SqlCommand(TrlScheme.ObjectName(trlLocation), conn))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    SqlCommandBuilder.DeriveParameters(command);

                    // Keeps only the real arguments, so a derived list holding a return value and
                    // two inputs yields just the two inputs.
                    var parameters = new List<IDataParameter>();
                    // Filter out the ReturnValue parameter.
                    for (int i = 0; i < command.Parameters.Count; i++)
                    {
                        if (command.Parameters[i].Direction != ParameterDirection.ReturnValue)
                        {
                            parameters.Add(command.Parameters[i]);
                        }
                    }
                    command.Dispose();

                    // Fixes UDT names and SQL types from the object's metadata before the
                    // parameters are wrapped, so GetParameterInfo sees the corrected UdtTypeName.
                    SetObjectTypeParameters(trlLocation, parameters.ToArray());

                    return parameters.Select(p => GetParameterInfo(p)).ToArray();
                }
            }
            catch (Exception)
            {
                // Any failure in the derivation path falls back to parameters built by
                // Utils.BuildManualParameters; that result goes straight to GetParameterInfo
                // without the type fixing above.
                try
                {
                    IDataParameter[] manualParams = Utils.BuildManualParameters(trlLocation, conn);
                    return manualParams.Select(p => GetParameterInfo(p)).ToArray();

                }
                catch (Exception e)
                {
                    // If the fallback also fails, its exception is only handed to the notification
                    // manager, and the exception from the derivation path is the one rethrown
                    // below.
                    NotificationManager.PreProcessException(e);
                }


                // If it got to here, the original exception needs to be thrown
                throw;
            }
            finally
            {
                connection.Release(conn);
            }
        }

        /// <summary>
        /// Copies a SqlParameter's UDT name into the result only when it is non-empty and differs,
        /// ignoring case, from the geometry, geography and hierarchyid constants, so those three
        /// types carry no UDT name in the returned info.
        /// </summary>
        private static RunParameterInfo GetParameterInfo(IDataParameter parameter)
        {
            var rpi = new RunParameterInfo(parameter);
            var sqlParameter = parameter as SqlParameter;
            if (sqlParameter != null)
            {
                string udt = sqlParameter.UdtTypeName;
                if (!string.IsNullOrEmpty(udt) 
                    && udt.ToUpperInvariant() != SqlGeometryTypeName.ToUpperInvariant() 
                    && udt.ToUpperInvariant() != SqlGeographyTypeName.ToUpperInvariant() 
                    && udt.ToUpperInvariant() != SqlHierarchyIdTypeName.ToUpperInvariant()) // for sql2008 spatial types
                {
                    rpi.UserDefinedTypeName = sqlParameter.UdtTypeName;
                }
            }
            return rpi;
        }

        /// <summary>
        /// Returns an empty array whatever object is passed, so extended procedures are shown with
        /// no parameters.
        /// </summary>
        private static RunParameterInfo[] GetExtendedRunParameters(ITrl trlLocation)
        {
            return new RunParameterInfo[0];
        }

        /// <summary>
        /// A plain cast: an int with no matching enum member still converts without error and keeps
        /// its numeric value.
        /// </summary>
        public static EnumEngineEdition ConvertToEngineEdition(int nSqlServerEditionConstant)
        {
            return (EnumEngineEdition)nSqlServerEditionConstant;
        }

        
        /// <summary>
        /// Renders a binary parameter as a T-SQL literal; bytes 1F A0 become 1F-A0 from
        /// BitConverter, then 1FA0 once the hyphens are removed, then 0x1FA0. A missing parameter,
        /// a null, DBNull or a null SqlBinary gives NULL, and a value of any other type gives the
        /// localized placeholder comment. An empty byte array yields an empty string, which the
        /// IsNullOrEmpty test leaves without the prefix.
        /// </summary>
        public static string ConvertSqlBinaryToString(SqlParameter param)
        {
            string val = "NULL";
            SqlBinary? sqlBinValue = null;

            // binary parameter adds to local variable
            if (param != null
                && param.Value != null
                && param.Value != DBNull.Value)
            {
                if (param.Value is SqlBinary)
                {
                    sqlBinValue = (SqlBinary)param.Value;
                    if (sqlBinValue.HasValue 
                        && !(sqlBinValue.Value).IsNull)
                    {
                        try
                        {
                            val = BitConverter.ToString(sqlBinValue.Value.Value).Replace("-", "");
                            if (!string.IsNullOrEmpty(val))
                            {
                                if (string.Compare(val, "NULL", true) != 0)
                                {
                                    val = "0x" + val;
                                }
                            }
                        }
                        catch
                        {
                            // A conversion failure gives the same placeholder comment as a wrong
                            // value type, and that comment ends up in the generated script in
                            // place of a value.
                            val = Global.GetString(typeof(SqlServerConnection), "/* Not valid parameter value, please specify parameter manually. */");
                        }
                    }
                }
                else
                {
                    val = Global.GetString(typeof(SqlServerConnection), "/* Not valid parameter value, please specify parameter manually. */");
                }

            }
            return val;
        }


        /// <summary>
        /// Dispatches on the parser type and changes the parameters in place; procedures and
        /// functions get their types fixed, while a null object or any other parser type leaves
        /// them untouched.
        /// </summary>
        public static void SetObjectTypeParameters(ITrl codeTrl, IList<IDataParameter> parameters)
        {
            if (codeTrl != null)
            {
                if (codeTrl.Parser.Type == "STOREDPROC")
                    SetProcedureObjectTypeParameters(codeTrl, parameters);
                else if (codeTrl.Parser.Type == "UDF")
                    SetFunctionObjectTypeParameters(codeTrl, parameters);
            }
        }

        // Private Methods

        private static void SetProcedureObjectTypeParameters(ITrl procedure, IList<IDataParameter> parameters)
        {
            StoredProcParametersTrl paramsTrl = null;
            // Keys parameters by name for the row lookup below; Dictionary.Add throws
            // ArgumentException if two parameters share a name.
            var dicParams = new Dictionary<string, IDataParameter>();

            foreach (IDataParameter param in parameters)
            {
                dicParams.Add(param.ParameterName, param);
            }

            // Reads the parameter metadata rows for the object at its location with /PARAMS
            // appended; rows whose Name matches no parameter are skipped.
            paramsTrl = new StoredProcParametersTrl(procedure.Location + "/PARAMS", procedure.Connection);
            FastTable fastTable = paramsTrl.FastTable;
            foreach (FastRow row in fastTable.Rows)
            {
                IDataParameter iDataParam;
                if (dicParams.TryGetValue(row["Name"].ToString(), out iDataParam))
                {
                    var param = iDataParam as SqlParameter;
                    if (param != null)
                    {
                        // BaseType takes precedence, and Type is used only when BaseType is empty.
                        var typeName = row["BaseType"].ToString();
                        if (string.IsNullOrEmpty(typeName))
                        {
                            typeName = row["Type"].ToString();
                        }
                        // The comparisons ignore case but assign the constant itself, so
                        // GetRunBlock's case-sensitive switches on UdtTypeName see exactly the
                        // constant's spelling.
                        if (string.Compare(typeName, SqlServerConnection.SqlGeometryTypeName, true) == 0)
                        {
                            param.UdtTypeName = SqlGeometryTypeName;
                        }
                        else if (string.Compare(typeName, SqlServerConnection.SqlGeographyTypeName, true) == 0)
                        {
                            param.UdtTypeName = SqlGeographyTypeName;
                        }
                        else if (string.Compare(typeName, SqlServerConnection.SqlHierarchyIdTypeName, true) == 0)
                        {
                            param.UdtTypeName = SqlHierarchyIdTypeName;
                        }
                        else
                        { // handle Image and Timestamp 
                            // istt is true only when the column holds the bit true (the connection
                            // reads a bit as bool), so DBNull counts as not a table type.
                            bool istt = row["IsTableType"] is bool && (bool)row["IsTableType"];
                            
                            if (istt)
                            {
                                param.UdtTypeName = SqlUdttTypeName;
                                // TypeName gets schema.type of the table type, for example
                                // dbo.OrderList, which GetRunBlock uses to declare the table
                                // variable.
                                param.TypeName = row["TypeSchema"] + "." + row["Type"];
                            }
                            else if (string.Compare(typeName, SqlImageTypeName, true) == 0)
                            {
                                // Image and timestamp parameters only get their SqlDbType
                                // corrected; no UDT name is set for them here.
                                param.SqlDbType = SqlDbType.Image;
                            }
                            else if (string.Compare(typeName, SqlTimestampTypeName, true) == 0)
                            {
                                param.SqlDbType = SqlDbType.Timestamp;
                            }
                        }
                        // This runs after the branches above, so for any type outside the sys
                        // schema other than a table type (whose marker GetRunBlock reads) it
                        // replaces whatever UdtTypeName they set with the form schema.type.
                        string typeSchema = row["Typeschema"].ToString();
                        // Example: a row with Typeschema dbo and Type Phone gives UdtTypeName
                        // dbo.Phone, while a sys-schema type keeps what the branches above set.
                        if (typeSchema != "sys" && param.UdtTypeName != SqlUdttTypeName)
                            param.UdtTypeName = typeSchema + "." + row["Type"];
                    }
                }
            }
        }


        /// <summary>
        /// Looks up only SqlParameters reported as DbType.Object or DbType.Binary, matching each
        /// one by scanning every metadata row for its name. The row's Type alone decides the
        /// result, checked in the order geometry, geography, hierarchyid, table type, image,
        /// timestamp.
        /// </summary>
        private static void SetFunctionObjectTypeParameters(ITrl function, IList<IDataParameter> parameters)
        {
            UdfParametersTrl paramsTrl = null;
            foreach (IDataParameter param in parameters)
            {
                var sqlParam = param as SqlParameter;
                if ((sqlParam != null && sqlParam.DbType == DbType.Object) ||
                    (sqlParam != null && sqlParam.DbType == DbType.Binary)) // some user-type image columns are reported as DbType.Binary
                {
                    // The metadata object is created for the first parameter that needs it and
                    // reused for the rest; if no parameter qualifies, it is never created.
                    if (paramsTrl == null)
                    {
                        paramsTrl = new UdfParametersTrl(function.Location + "/PARAMS", function.Connection);
                    }
                    var paramsTable = paramsTrl.FastTable;
                    foreach (FastRow row in paramsTable.Rows)
                    {
                        if (row["Name"].ToString() == sqlParam.ParameterName)
                        {
                            if (string.Compare(row["Type"].ToString(), SqlServerConnection.SqlGeometryTypeName, true) == 0)
                            {
                                sqlParam.UdtTypeName = SqlGeometryTypeName;
                            }
                            else if (string.Compare(row["Type"].ToString(), SqlServerConnection.SqlGeographyTypeName, true) == 0)
                            {
                                sqlParam.UdtTypeName = SqlGeographyTypeName;
                            }
                            else if (string.Compare(row["Type"].ToString(), SqlServerConnection.SqlHierarchyIdTypeName, true) == 0)
                            {
                                sqlParam.UdtTypeName = SqlHierarchyIdTypeName;
                            }
                            else if ((bool)row["IsTableType"])
                            {
                                sqlParam.UdtTypeName = SqlUdttTypeName;
                                // Table-valued parameters get schema.type in TypeName, which
                                // GetRunBlock's DECLARE uses.
                                sqlParam.TypeName = row["TypeSchema"] + "." + row["Type"];
                            }
                            else if (string.Compare(row["Type"].ToString(), SqlServerConnection.SqlImageTypeName, true) == 0)
                            {
                                sqlParam.SqlDbType = SqlDbType.Image;
                            }
                            else if (string.Compare(row["Type"].ToString(), SqlServerConnection.SqlTimestampTypeName, true) == 0)
                            {
                                sqlParam.SqlDbType = SqlDbType.Timestamp;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the script in four buffers: codeBlock collects DECLAREs, setvals the SET
        /// statements and sbParamCall the argument list, while declare starts as the object name.
        /// They are joined at the end as declarations, a blank line, the SETs, a blank line, then
        /// EXEC or SELECT with the arguments. The parameters are first changed in place by
        /// SetObjectTypeParameters, so their UdtTypeName, TypeName and SqlDbType may differ
        /// afterwards.
        /// </summary>
        public override string GetRunBlock(ITrl procedure, IDataParameter[] parameters)
        {
            // check if the sql object passed in is a Procedure, if it is 
            // then we will need the parameters portion for each parameter

            var codeBlock = new StringBuilder();
            var setvals = new StringBuilder();
            var declare = new StringBuilder(TrlScheme.ObjectName(procedure));
            var sbParamCall = new StringBuilder();
            bool isFirstParam = true;
            SqlParameter retval = null;

            // Must run before the loop, because the DbType.Object branch switches on the
            // UdtTypeName and TypeName set here.
            SetObjectTypeParameters(procedure, parameters);

            foreach (IDataParameter iparam in parameters)
            {
                // Input date and time parameters are passed through a variable. It is declared
                // here with the SqlDbType enum name, for example DECLARE @d DateTime;, and filled
                // by the SET written in the matching date case below.
                if (iparam.Direction == ParameterDirection.Input)
                {
                    if (iparam.DbType == DbType.Date || iparam.DbType == DbType.DateTime ||
                        iparam.DbType == DbType.DateTime2 || iparam.DbType == DbType.DateTimeOffset ||
                        iparam.DbType == DbType.Time)
                    {
                        var param = iparam as SqlParameter;
                        codeBlock.AppendFormat("DECLARE {0} {1};\r\n", param.ParameterName, param.SqlDbType.ToString());
                    }
                }

                if (iparam.Direction == ParameterDirection.ReturnValue)
                {
                    // Stored proc return value is always an int by design
                    retval = (SqlParameter)iparam;

                    codeBlock.AppendFormat("DECLARE {0} {1};\r\n",
                        retval.ParameterName,
                        retval.SqlDbType.ToString());
                }
                else if (iparam.Value != null || procedure.Parser.Type != "STOREDPROC")
                {
                    var param = iparam as SqlParameter;
                    // The first argument starts with a space and later ones with a comma; each
                    // then goes on its own line, indented four spaces.
                    if (isFirstParam)
                    {
                        isFirstParam = false;
                        sbParamCall.Append(" ");
                    }
                    else
                    {
                        sbParamCall.Append(",");
                    }
					sbParamCall.Append("\n    ");
                    // A function argument with no value becomes the keyword DEFAULT, and the rest
                    // of the loop body is skipped for it.
                    if (iparam.Value == null && procedure.Parser.Type == "UDF")
                    {
                        sbParamCall.Append("DEFAULT");
                        continue;
                    }

                    // Output and InputOutput parameters are passed as variables that the call
                    // writes back, so their values go into SET statements rather than into the
                    // argument list.
                    var paramIsReturnParam = param.Direction == ParameterDirection.Output ||
                                             param.Direction == ParameterDirection.InputOutput;
                    var nullVal = IsNullValue(iparam.Value);

                    if (paramIsReturnParam)
                    {
                        // Example: an output @total of NVarChar with size 50 yields the argument
                        // @total = @total out and DECLARE @total nvarchar(50);. DbType.Object
                        // parameters are declared in the UDT branch below instead.
                        sbParamCall.AppendFormat("{0} = {0} out", param.ParameterName);
                        if (iparam.DbType != DbType.Object)
                        {
                            string parameterSizeSpecification = GetParameterSizeSpecification(param);
                            // Variant is written as sql_variant because its enum name is not a
                            // T-SQL type; other names are lowercased, and text types get no size
                            // because the size helper returns null for them.
                            codeBlock.AppendFormat("DECLARE {0} {1}", param.ParameterName, param.SqlDbType == SqlDbType.Variant ? "sql_variant" : param.SqlDbType.ToString().ToLower());
                            if (!string.IsNullOrEmpty(parameterSizeSpecification))
                            {
                                codeBlock.AppendFormat("({0})", parameterSizeSpecification);
                            }
                            codeBlock.AppendLine(";");
                        }
                    }
                    else if (procedure.Parser.Type == "STOREDPROC")
                    {
                        // Stored procedure inputs are passed by name as @p = value, while function
                        // and extended procedure arguments stay positional.
                        sbParamCall.AppendFormat("{0} = ", param.ParameterName);
                    }

                    // Decides whether string literals get the N prefix.
                    bool isUnicode = param.SqlDbType == SqlDbType.NChar ||
                        param.SqlDbType == SqlDbType.NVarChar ||
                        param.SqlDbType == SqlDbType.NText;
                    
                    // Only the date and time cases read this, and it stays NULL when the value is
                    // null or an empty string.
                    string sqlVarInit = "NULL";
                    switch (iparam.DbType)
                    {
                            #region dbtype
						case DbType.AnsiString:
						case DbType.String:
						case DbType.AnsiStringFixedLength:
						case DbType.StringFixedLength:

							// Quotes are doubled so the value survives as a literal: O'Brien
							// becomes 'O''Brien', or N'O''Brien' for Unicode types.
							if (!paramIsReturnParam)
							{
								if (nullVal)
								{
									sbParamCall.Append("NULL");
								}
								else
								{
									if (isUnicode)
									{
										sbParamCall.Append("N");
									}
									sbParamCall.Append("'");
									sbParamCall.Append(iparam.Value.ToString().Replace("'", "''"));
									sbParamCall.Append("'");
								}
							}
							else
							{
								if (nullVal)
								{
									// Output strings get their starting value through a SET on the
									// variable declared for them.
									setvals.AppendFormat("\r\nSET {0} = NULL;", param.ParameterName);
								}
								else
								{
									if (isUnicode)
									{
										setvals.AppendFormat("\r\nSET {0} = N'{1}';", param.ParameterName, iparam.Value.ToString().Replace("'", "''"));
									}
									else
									{
										setvals.AppendFormat("\r\nSET {0} = '{1}';", param.ParameterName, iparam.Value.ToString().Replace("'", "''"));
									}
								}
							}
							break;
						case DbType.Binary:
							// Binary values go through ConvertSqlBinaryToString, so a null gives
							// NULL and bytes 1F A0 give 0x1FA0, written into a SET for outputs or
							// straight into the argument list for inputs.
							if (paramIsReturnParam)
							{
							    string newval = ConvertSqlBinaryToString(param);
								setvals.AppendFormat("SET {0} = {1};", param.ParameterName, newval);
							}
							else
							{
							    string newval = ConvertSqlBinaryToString(param);
								sbParamCall.Append(newval);
							}
							break;
						case DbType.Object:
							// For geometry, geography and hierarchyid inputs with a value, and for
							// every output parameter, a variable is declared here; the SET that
							// fills it and its use in the call are written further down.
							switch (param.UdtTypeName)
							{

								case SqlServerConnection.SqlGeometryTypeName:
									if (!paramIsReturnParam)
									{
										if (nullVal)
										{
											// A null input needs no variable; this break only
											// leaves the inner switch, and the null-input path
											// below passes the literal NULL.
											break;
										}
									}
									codeBlock.AppendFormat("DECLARE {0} {1};\n", param.ParameterName, SqlServerConnection.SqlGeometryTypeName.ToLower());
									break;
								case SqlServerConnection.SqlGeographyTypeName:
									if (!paramIsReturnParam)
									{
										if (nullVal)
										{
											break;
										}
									}
									codeBlock.AppendFormat("DECLARE {0} {1};\n", param.ParameterName, SqlServerConnection.SqlGeographyTypeName.ToLower());
									break;
								case SqlServerConnection.SqlHierarchyIdTypeName:
									// Same rule as the spatial cases: declare for outputs and for
									// inputs that have a value.
									if (paramIsReturnParam || !nullVal)
									{
										codeBlock.AppendFormat("DECLARE {0} {1};\n", param.ParameterName, SqlServerConnection.SqlHierarchyIdTypeName.ToLower());
									}
									break;
								case SqlServerConnection.SqlUdttTypeName:
									// Table-valued parameters are always declared from TypeName
									// and never get a SET; the call passes the variable name, so
									// the script declares the table variable without filling it.
									codeBlock.AppendFormat("DECLARE {0} {1};\n", param.ParameterName, param.TypeName);
									break;

								// An empty UdtTypeName means no UDT was set; only sql_variant
								// outputs get a declaration, and any other output gets a comment
								// asking for the type to be written manually.
								case "":
									if (param.SqlDbType == SqlDbType.Variant)
									{
										if (paramIsReturnParam)
										{
											codeBlock.AppendFormat("DECLARE {0} sql_variant;\n", param.ParameterName);
										}
									}
									else
									{
										if (paramIsReturnParam)
										{
											codeBlock.Append("/* ").Append(iparam.ParameterName).Append(" Unsupported datatype, must specify manually */\n");
										}
									}
									break;
								default:
									if (paramIsReturnParam)
									{
										codeBlock.Append("/* ").Append(iparam.ParameterName).Append(" Unsupported datatype, must specify manually */\n");

									}
									break;
							}

							if (paramIsReturnParam)
							{
								if (nullVal)
								{
									setvals.AppendFormat("\nSET {0} = NULL;", iparam.ParameterName);
								}
								else
								{
									switch (param.UdtTypeName)
									{
										case SqlServerConnection.SqlHierarchyIdTypeName:
										case SqlServerConnection.SqlGeographyTypeName:
										case SqlServerConnection.SqlGeometryTypeName:
											// The lowercased type name prefixes the static Parse
											// call, and the text value is quoted with its
											// apostrophes doubled.
											setvals.AppendFormat("\nSET {0} = {1}::Parse('{2}');", iparam.ParameterName, param.UdtTypeName.ToLower(), iparam.Value.ToString().Replace("'", "''"));
											break;
										case "":
											if (param.SqlDbType == SqlDbType.Variant)
											{
												// The variant value is written in its ToString form
												// with no quoting.
												setvals.AppendFormat("\nSET {0} = {1};", iparam.ParameterName, iparam.Value);
											}
											else
											{
												setvals.AppendFormat("\r\n/* {0} Unsupported datatype, must specify manually */\n", iparam.ParameterName);
												setvals.AppendFormat("\nSET {0} = NULL;", param.ParameterName);
											}
											break;	
										default:
											setvals.AppendFormat("\r\n/* {0} Unsupported datatype, must specify manually */\n", iparam.ParameterName);
											setvals.AppendFormat("\nSET {0} = NULL;", param.ParameterName);
											break;
									}
								}
							}
							else
							{
								if (nullVal)
								{
									// A null table-valued input still passes its declared
									// variable; every other null UDT input passes NULL.
									if (param.UdtTypeName == SqlServerConnection.SqlUdttTypeName)
									{
										sbParamCall.Append(param.ParameterName);
									}
									else
									{
										sbParamCall.Append("NULL");
									}
								}
								else
								{
									switch (param.UdtTypeName)
									{

										case SqlServerConnection.SqlGeometryTypeName:
											// Non-null spatial and hierarchyid inputs are parsed
											// into the variable declared above, and the call
											// passes that variable; for example SET @g =
											// geometry::Parse('POINT(1 2)'); followed by @g in the
											// argument list.
											setvals.AppendFormat("\nSET {0} = geometry::Parse('{1}');", param.ParameterName, param.Value.ToString().Replace("'", "''"));
											sbParamCall.Append(param.ParameterName);
											break;
										case SqlServerConnection.SqlGeographyTypeName:
											setvals.AppendFormat("\nSET {0} = geography::Parse('{1}');", param.ParameterName, param.Value.ToString().Replace("'", "''"));
											sbParamCall.Append(param.ParameterName);
											break;
										case SqlServerConnection.SqlHierarchyIdTypeName:
											setvals.AppendFormat("\nSET {0} = hierarchyid::Parse('{1}');", param.ParameterName, param.Value.ToString().Replace("'", "''"));
											sbParamCall.Append(param.ParameterName);
											break;
										case SqlServerConnection.SqlUdttTypeName:
											sbParamCall.Append(param.ParameterName);
											break;

										case "":
											if (param.SqlDbType == SqlDbType.Variant)
											{
												sbParamCall.Append(param.Value);
											}
											else
											{
												sbParamCall.Append("NULL");
											}
											break;
										default:
											sbParamCall.Append("NULL");
											break;
									}
								}
							}
							break;
							#endregion
						#region remaining DbType cases

						case DbType.Boolean:
							if (!paramIsReturnParam)
							{
								// An empty string counts as null here, in addition to null, DBNull
								// and INullable nulls.
								if (nullVal || (iparam.Value is string && ((string)iparam.Value).Length == 0))
								{
									sbParamCall.Append("NULL");
								}
								else
								{
									// A SqlBoolean is written as its byte value, 1 or 0; any other
									// value, such as a bool, goes in as its ToString text.
									if (iparam.Value is SqlBoolean)
									{
										var val = (SqlBoolean)iparam.Value;
										if (val.IsNull)
										{
											sbParamCall.Append("NULL");
										}
										else
										{
											sbParamCall.Append(val.ByteValue);
										}
									}
									else
									{
										sbParamCall.Append(iparam.Value);
									}
								}
							}
							else
							{
								if (nullVal || (iparam.Value is string && ((string)iparam.Value).Length == 0))
								{
									setvals.AppendFormat("\r\nSET {0} = NULL;", param.ParameterName);
								}
								else
								{
									if (iparam.Value is SqlBoolean)
									{
										var val = (SqlBoolean)iparam.Value;
										if (val.IsNull)
										{
                                            setvals.AppendFormat("\r\nSET {0} = '{1}';", param.ParameterName, "NULL");
										}
										else
										{
											setvals.AppendFormat("\r\nSET {0} = '{1}';", param.ParameterName, val.ByteValue);
										}
									}
									else
									{
										setvals.AppendFormat("\r\nSET {0} = '{1}';", param.ParameterName, iparam.Value);
									}
								}
							}
							break;

						case DbType.Byte:
						case DbType.Currency:
						case DbType.Decimal:
						case DbType.Double:
						case DbType.Int16:
						case DbType.Int32:
						case DbType.Int64:
						case DbType.SByte:
						case DbType.Single:
						case DbType.UInt16:
						case DbType.UInt32:
						case DbType.UInt64:
						case DbType.VarNumeric:
							// Numeric inputs are written unquoted through ToString, while the
							// output branch quotes the value in its SET.
							if (!paramIsReturnParam)
							{
								if (nullVal || (iparam.Value is string && ((string)iparam.Value).Length == 0))
								{
									sbParamCall.Append("NULL");
								}
								else
								{
									sbParamCall.Append(iparam.Value.ToString());
								}
							}
							else
							{
								if (nullVal || (iparam.Value is string && ((string)iparam.Value).Length == 0))
								{
									setvals.AppendFormat("\r\nSET {0} = NULL;", param.ParameterName);
								}
								else
								{
									//no local variable case, just use the value
									setvals.AppendFormat("\r\nSET {0} = '{1}';", param.ParameterName, iparam.Value);
								}
							}
							break;
						case DbType.Date:
							// Each date or time parameter that reaches this point gets a SET, even
							// when null, because it was declared as a variable at the top of the
							// loop for inputs or in the output branch; inputs then pass the
							// variable name in the call.
							if (!IsNullDateTime(iparam.Value))
							{
								// Style 121 is the ODBC canonical format that CONVERT reads, and
								// the text comes from dateToString.
								sqlVarInit = string.Format("CONVERT(DATE, '{0}', 121)", dateToString(iparam.Value));
							}

							// no DBNull case, just use the value
							setvals.AppendFormat("\r\nSET {0} = {1};", param.ParameterName, sqlVarInit);

							// if is not ReturnParam, then attach the param to the exec line
							if (!paramIsReturnParam)
							{
								sbParamCall.AppendFormat("{0}", param.ParameterName);
							}
							break;

						case DbType.DateTime:
							var sqlparam = iparam as SqlParameter;
							// SmallDateTime parameters are reported as DbType.DateTime, so
							// SqlDbType tells them apart and selects the SMALLDATETIME conversion.
							if (sqlparam != null && sqlparam.SqlDbType == SqlDbType.SmallDateTime)
							{
								if (!(IsNullDateTime(iparam.Value)))
								{
									sqlVarInit = string.Format("CONVERT(SMALLDATETIME, '{0}', 121)", smalldatetimeToString(iparam.Value));
								}
							}
							else if ( !(IsNullDateTime(iparam.Value)))
							{
								sqlVarInit = string.Format("CONVERT(DATETIME, '{0}', 121)", datetimeToString(iparam.Value));
							}

							// no local variable case, just use the value
							setvals.AppendFormat("\r\nSET {0} = {1};", param.ParameterName, sqlVarInit);

							// if is not ReturnParam, then attach the param to the exec line
							if (!paramIsReturnParam)
							{
								sbParamCall.AppendFormat("{0}", param.ParameterName);
							}
							break;

						case DbType.Time:
							if (!IsNullDateTime(iparam.Value))
							{
								// A TimeSpan value is accepted here because timeToString turns it
								// into a time of day.
								sqlVarInit = string.Format("CONVERT(TIME, '{0}', 121)", timeToString(iparam.Value));
							}

							// no DBNull case, just use the value
							setvals.AppendFormat("\r\nSET {0} = {1};", param.ParameterName, sqlVarInit);

							// if is not ReturnParam, then attach the param to the exec line
							if (!paramIsReturnParam)
							{
								sbParamCall.AppendFormat("{0}", param.ParameterName);
							}
							break;

						case DbType.DateTime2:
							if (!IsNullDateTime(iparam.Value))
							{
								sqlVarInit = string.Format("CONVERT(DATETIME2, '{0}', 121)", datetime2ToString(iparam.Value));
							}

							// no DBNull case, just use the value
							setvals.AppendFormat("\r\nSET {0} = {1};", param.ParameterName, sqlVarInit);

							// if is not ReturnParam, then attach the param to the exec line
							if (!paramIsReturnParam)
							{
								sbParamCall.AppendFormat("{0}", param.ParameterName);
							}
							break;

						case DbType.DateTimeOffset:
							if (!IsNullDateTime(iparam.Value))
							{
								sqlVarInit = string.Format("CONVERT(DATETIMEOFFSET, '{0}', 121)", datetimeoffsetToString(iparam.Value));
							}

							// no DBNull case, just use the value
							setvals.AppendFormat("\r\nSET {0} = {1};", param.ParameterName, sqlVarInit);

							// if is not ReturnParam, then attach the param to the exec line
							if (!paramIsReturnParam)
							{
								sbParamCall.AppendFormat("{0}", param.ParameterName);
							}
							break;

						case DbType.Guid:
							if (!paramIsReturnParam)
							{
								// GUIDs are passed as quoted text with apostrophes doubled,
								// leaving the conversion to uniqueidentifier to the server.
								if (nullVal || (iparam.Value is string && ((string)iparam.Value).Length == 0))
								{
									sbParamCall.Append("NULL");
								}
								else
								{
									sbParamCall.AppendFormat("'{0}'", iparam.Value.ToString().Replace("'", "''"));
								}
							}
							else
							{
								// no DBNull case, just use the value
								if (nullVal || (iparam.Value is string && ((string)iparam.Value).Length == 0))
								{
									setvals.AppendFormat("\r\nSET {0} = NULL;", param.ParameterName);
								}
								else
								{
									setvals.AppendFormat("\r\nSET {0} = '{1}';", param.ParameterName, iparam.Value.ToString().Replace("'", "''"));
								}
							}
							break;
							#endregion
					}
                }
            }
            if (codeBlock.Length > 0)
            {
                // Add blank line between the local variables and the values that may be dependent on them
                codeBlock.AppendLine();
            }
            // setvals is appended even when empty, which still adds a line break, so codeBlock is
            // never empty at the check below and the separator line is always written.
            codeBlock.AppendLine(setvals.ToString());

            if (codeBlock.Length > 0)
			{
				// We'll add a separator line between the set block and subsequent exec block.
				codeBlock.AppendLine();
			}

			// The parser type picks the final statement; for any type other than the three handled
			// here, the built text is discarded and an empty string returned.
			ITrlParser pp = procedure.Parser;
			{
				if (pp.Type == "UDF")
				{
					// Wraps the arguments in parentheses; a function with arguments 5 and DEFAULT
					// ends as dbo.f ( then a new line per argument and ), and one without
					// parameters as dbo.f ().
					if (parameters.Length == 0)
					{
						sbParamCall.Append(" ()");
					}
					else
					{
						sbParamCall.Insert(0, " (");
						sbParamCall.Append(")");
					}

					declare.Insert(0, "SELECT ");
					var udf = procedure as UdfTrl;

					// When the function kind is still unknown, SystemObject, IsCLRType and
					// SubFolder are copied from the matching entry in the function list at the
					// parent location before IsScalar is read below. Any failure is swallowed and
					// the object is left as it was, including a location with no slash, which
					// makes Substring throw.
					if (udf != null && udf.FunctionType == UdfType.Unknown)
					{
						try
						{
							var sp = new UdfListTrl(udf.Location.Substring(0, udf.Location.LastIndexOf('/')), udf.Connection);
							foreach (UdfTrl function in sp.GetTrls())
							{
								if (function.Location == udf.Location)
								{
									udf.SystemObject = function.SystemObject;
									udf.IsCLRType = function.IsCLRType;
									udf.SubFolder = function.SubFolder;
									break;
								}
							}
						}
						catch { }
					}

					if (udf != null && !udf.IsScalar)
					{
						// Index 7 is just after the seven characters of SELECT and its space, so a
						// non-scalar function gives SELECT * FROM dbo.f (...);.
						declare.Insert(7, "* FROM ");
					}

					return codeBlock + declare.ToString() + sbParamCall + ";";
				}
				if (pp.Type == "STOREDPROC")
				{
					// With a return value the statement captures it, giving EXEC @RETURN_VALUE =
					// dbo.p followed by the argument lines and a semicolon.
					if (retval != null)
					{
						codeBlock.AppendFormat("EXEC {0} = ", retval.ParameterName);
					}
					else
					{
						codeBlock.Append("EXEC ");
					}

					return codeBlock + declare.ToString() + sbParamCall + ";";
				}
				if (pp.Type == "EXSTOREDPROC")
				{
					// Extended procedures get a localized comment line before the EXEC, since
					// GetRunParameters lists no parameters for them.
					codeBlock.AppendFormat("/* {0} */", Strings.GetLocalizedName("Unable to determine parameters for an Extended Stored Procedure"));
					codeBlock.AppendLine();
					if (retval != null)
					{
						codeBlock.AppendFormat("EXEC {0} = ", retval.ParameterName);
					}
					else
					{
						codeBlock.Append("EXEC ");
					}

					return codeBlock + declare.ToString() + sbParamCall + ";";
				}
				return string.Empty;
			}
        }
        
        /// <summary>
        /// Returns the text for the parentheses after a type name. Character and binary lengths are
        /// capped at 8000 and Unicode lengths at 4000, a length of -1 gives max, and decimal gives
        /// "precision,scale", for example 18,2.
        /// Text types return null and all other types return an empty string, so neither gets
        /// parentheses.
        /// </summary>
        private static string GetParameterSizeSpecification(SqlParameter sqlParam)
        {
            string parameterSizeSpecification = null;
            // Sizes above these bounds are written as the bound, so VarChar of 9000 gives 8000 and
            // NVarChar of 5000 gives 4000.
            int maxSize = 8000;
			int maxNSize = 4000;
			switch (sqlParam.SqlDbType)
            {
                case SqlDbType.Text:
                case SqlDbType.NText:
                    break;
                case SqlDbType.VarChar:
                case SqlDbType.Char:
                case SqlDbType.VarBinary:
                case SqlDbType.Binary:
                    if (sqlParam.Size > maxSize)
                    {
                        parameterSizeSpecification = maxSize.ToString();
                    }
                    else
                    {
                        int paramSize = sqlParam.Size;
                        parameterSizeSpecification = paramSize == -1 ? "max" : paramSize.ToString();
                    }
                    break;
                case SqlDbType.NVarChar:
                case SqlDbType.NChar:
                    if (sqlParam.Size > maxNSize)
                    {
                        parameterSizeSpecification = maxNSize.ToString();
                    }
                    else
                    {
                        parameterSizeSpecification = sqlParam.Size == -1 ? "max" : sqlParam.Size.ToString();
                    }
                    break;
                case SqlDbType.Decimal:
                    parameterSizeSpecification = string.Format("{0},{1}", sqlParam.Precision, sqlParam.Scale);
                    break;
                default:
                    parameterSizeSpecification = string.Empty;
                    break;
            }

            return parameterSizeSpecification;
        }

        /// <summary>
        /// Treats an empty string as a null date in addition to everything IsNullValue accepts, so
        /// the date cases write NULL instead of converting it.
        /// </summary>
        internal static bool IsNullDateTime(object value)
        {
           
			if (IsNullValue(value))
			{
				return true;
			}
			return value is string && string.IsNullOrEmpty((string)value);
		}

		/// <summary>
		/// A value counts as null when it is a null reference, DBNull.Value, or an INullable whose
		/// IsNull is set, such as SqlInt32.Null or SqlBoolean.Null.
		/// </summary>
		internal static bool IsNullValue(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return true;
			}

			var nullable = value as INullable;
			if (nullable != null && nullable.IsNull)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// An unrecognized type gives DateTime.MinValue, and a DateTimeOffset contributes its clock
        /// time with the offset dropped.
        /// </summary>
        private DateTime datetimeToDateTime(object inputValue)
        {
            var val = DateTime.MinValue;
            if (inputValue is DateTimeOffset)
                val = ((DateTimeOffset)inputValue).DateTime;
            else if (inputValue is SqlDateTime)
                val = ((SqlDateTime)inputValue).Value;
            else if (inputValue is DateTime)
                val = (DateTime)inputValue;
            return val;
        }

        /// <summary>
        /// A DateTimeOffset is returned as is, SqlDateTime and DateTime values become offsets of
        /// zero, and any other type gives DateTimeOffset.MinValue.
        /// </summary>
        private DateTimeOffset datetimeoffsetToDateTimeOffset(object inputValue)
        {
            var val = DateTimeOffset.MinValue;
            if (inputValue is DateTimeOffset)
                val = (DateTimeOffset)inputValue;
            else if (inputValue is SqlDateTime)
                val = new DateTimeOffset(((SqlDateTime)inputValue).Value, TimeSpan.Zero);
            else if (inputValue is DateTime)
            {
                var dt = (DateTime)inputValue;
                // Time part uses datestamp of the current date
                val = new DateTimeOffset(dt, TimeSpan.Zero);
            }
            return val;
        }

        /// <summary>
        /// A TimeSpan is returned unchanged and a DateTimeOffset gives its offset. A string is
        /// parsed with TimeSpan.Parse, which throws FormatException on bad text, and anything else
        /// gives TimeSpan.MinValue.
        /// </summary>
        private TimeSpan timespanToTimeSpan(object inputValue)
        {
            var val = TimeSpan.MinValue;
            if (inputValue is TimeSpan)
                val = (TimeSpan)inputValue;
            else if (inputValue is DateTimeOffset)
                val = ((DateTimeOffset)inputValue).Offset;
            else if (inputValue is string)
                val = TimeSpan.Parse((string)inputValue);
            return val;
        }

        private string datetimeoffsetToString(object inputValue)
        {
            return datetimeoffsetToDateTimeOffset(inputValue).ToString(datetimeoffsetToStringFormat);
        }

        private string datetime2ToString(object inputValue)
        {
            return datetimeToDateTime(inputValue).ToString(datetime2ToStringFormat);
        }

        private string dateToString(object inputValue)
        {
            return datetimeToDateTime(inputValue).ToString(dateToStringFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string smalldatetimeToString(object inputValue)
        {
            return datetimeToDateTime(inputValue).ToString(smalldatetimeToStringFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A TimeSpan is written as that time of day; any other value as the time part of its date.
        /// </summary>
        private string timeToString(object inputValue)
        {
            // Example: a TimeSpan of 13:45:30 is added to the first day of the calendar, and only
            // the time part is formatted; a span over one day rolls into the next day, so 26 hours
            // formats as 02:00.
            DateTime val = (inputValue is TimeSpan)
                ? DateTime.MinValue.Add((TimeSpan)inputValue)
                : datetimeToDateTime(inputValue);
            return val.ToString(timeToStringFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string datetimeToString(object inputValue)
        {
            return datetimeToDateTime(inputValue).ToString(datetimeToStringFormat);
        }

        #endregion Methods
    }
}
