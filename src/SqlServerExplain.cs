/*
 * Gets a SQL Server XML showplan, keeps it in a DataSet and turns it into the explain-plan XML
 * form with any missing-index data appended. Explain turns SHOWPLAN_XML on, runs the statement,
 * fills the dataset and turns showplan off again in its finally block. Errors are not thrown: they
 * are stored as error XML in _planAsXmlError. ConvertToQExplainXml reads that shared state and
 * returns the error if one is recorded; otherwise it converts the first cell of the first table
 * and records the root step's cost. Actual plans come from SQL wrapped by
 * IncludeActualExecutionPlan, and are then detected and stored by AddActualExecutionPlan.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;


using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.QueryBuilder;
using Quest.Toad.ExplainPlan;
using Microsoft.SqlServer.Server;
using System.Xml.Linq;
using System.Linq;

namespace Quest.Toad.SqlServer
{
  /// <summary>
  /// SqlServerExplain uses XML explain query plans to calculate cost.
  /// 
  /// References:
  /// XML Showplans In SQL Server 2005 and Beyone
  ///   http://msdn.microsoft.com/en-us/library/ms345122.aspx
  /// Using Statistics and Other Information to Tune Query Performance
  ///   http://www.microsoft.com/technet/prodtechnol/sql/2005/tsprfprd.mspx
  /// </summary>
  public sealed class SqlServerExplain : BaseExplainPlan, IDisposable
  {
    #region Public static methods

    /// <summary>
    /// Lazily yields one index info for each MissingIndex under each MissingIndexGroup child of the
    /// given element. The namespace is taken from the element's first child, so an element with no
    /// child nodes yields nothing.
    /// </summary>
    public override IEnumerable<ExplainIndexInfo> GetMissingIndexesFromXml(
        XElement xeMissingIndexes, Quest.Toad.Db.IConnection iconnection)
    {
      XElement xeFirstNode = (XElement)xeMissingIndexes.FirstNode;
      if(xeFirstNode != null)
      {
        XNamespace xnspDefault = xeFirstNode.GetDefaultNamespace();
        foreach(XElement xeMissingIndex in
            xeMissingIndexes.Elements(xnspDefault + "MissingIndexGroup").Elements(xnspDefault + "MissingIndex"))
        {
          ExplainIndexInfo oExplainIndexInfo = new SqlServerExplainIndexInfo();
          // Because this is a deferred iterator, enumerating the result twice creates new objects
          // with different IDs.
          oExplainIndexInfo.ID = Guid.NewGuid();
          string sDatabaseName, sSchemaName, sParentName;
          ScriptUtils.ParseNameInScript(xeMissingIndex.Attribute("Database").Value, out sDatabaseName);
          ScriptUtils.ParseNameInScript(xeMissingIndex.Attribute("Schema").Value, out sSchemaName);
          ScriptUtils.ParseNameInScript(xeMissingIndex.Attribute("Table").Value, out sParentName);
          ((SqlServerExplainIndexInfo)oExplainIndexInfo).DatabaseName = sDatabaseName;
          ((SqlServerExplainIndexInfo)oExplainIndexInfo).SchemaName = sSchemaName;
          ((SqlServerExplainIndexInfo)oExplainIndexInfo).ParentName = sParentName;
          ((SqlServerExplainIndexInfo)oExplainIndexInfo).ColumnNames = (
              from xeColumnGroup in xeMissingIndex.Elements(xnspDefault + "ColumnGroup")
              where xeColumnGroup.Attribute("Usage").Value == "EQUALITY"
              select xeColumnGroup
          ).Concat(
              from xeColumnGroup2 in xeMissingIndex.Elements(xnspDefault + "ColumnGroup")
              where xeColumnGroup2.Attribute("Usage").Value == "INEQUALITY"
              select xeColumnGroup2
          ).SelectMany(
              xeColumnGroup =>
                from xeColumn in xeColumnGroup.Elements(xnspDefault + "Column")
                select ParseColumnName(xeColumn)
          );
          ((SqlServerExplainIndexInfo)oExplainIndexInfo).IncludedColumnNames = (
              from xeColumnGroup in xeMissingIndex.Elements(xnspDefault + "ColumnGroup")
              where xeColumnGroup.Attribute("Usage").Value == "INCLUDE"
              select xeColumnGroup
          ).SelectMany(
              xeColumnGroup =>
                from xeColumn in xeColumnGroup.Elements(xnspDefault + "Column")
                select ParseColumnName(xeColumn)
          );

          yield return oExplainIndexInfo;
        }
      }
    }

    /// <summary>
    /// Fills the localized template with the Impact attribute of the first MissingIndexGroup, so
    /// Impact "87.5" gives a message ending in "87.5%". With no group it returns null, not the bare
    /// template.
    /// </summary>
    public override string GetMissingIndexesImpactMessageFromXml(
        XElement xeMissingIndexes, Quest.Toad.Db.IConnection iconnection)
    {
      string sResult = Global.GetString(typeof(SqlServerExplain),
        "Missing index implact is {0}%" );
      string sMissingIndexImpact = null;
      XElement xeFirstNode = (XElement)xeMissingIndexes.FirstNode;
      if(xeFirstNode != null)
      {
        XNamespace xnspDefault = xeFirstNode.GetDefaultNamespace();
        XElement xeMissingIndexGroup = xeMissingIndexes.Element(xnspDefault + "MissingIndexGroup");
        if(xeMissingIndexGroup != null)
        {
          sMissingIndexImpact = xeMissingIndexGroup.Attribute("Impact").Value;
        }
      }
      sResult = (sMissingIndexImpact != null) ? 
          string.Format(sResult, sMissingIndexImpact) : null;

      return sResult;
    }

    /// <summary>
    /// The first read loads the file and caches it in metadataStr, and later reads return the
    /// cached string. A missing file throws SqlServerExplainException.
    /// </summary>
    public static string ExplainPlanMetaData
    {
      get { return metadataStr ?? LoadMetaDataFile(); }
    }

    public static string ExplainPlanColDefs
    {
      get { return columnsdefStr ?? LoadPlanColDefFile(); }
    }

    #endregion

    #region Public properties

    public string Sql
    {
      get { return sqlText; }
      set { sqlText = value; }
    }

    /// <summary>
    /// Returns null before any plan is loaded and after Dispose.
    /// </summary>
    public DataTable RawDataTable
    {
      get
      {
        if(dataset != null && dataset.Tables.Count > 0)
        {
          return dataset.Tables[0];
        }
        return null;
      }
    }

    /// <summary>
    /// Each read converts again, updating TotalCost and possibly recording an error.
    /// </summary>
    public string DataSetAsExplainXML
    {
      get
      {
        string xmlExplainPlan = ConvertToQExplainXml();
        return xmlExplainPlan;
      }
    }

    /// <summary>
    /// Set only by ConvertToQExplainXml, so it stays zero until DataSetAsExplainXML is read or an
    /// actual plan is generated.
    /// </summary>
    public double TotalCost { get { return totalCost; } }

    #endregion

    #region Public methods

    /// <summary>
    /// Validation failures are caught by the same handler as execution failures, so callers see
    /// every problem as error XML through DataSetAsExplainXML.
    /// </summary>
    public void Explain(Quest.Toad.Db.Connection connection, string text, string currentSchema, object[] parameters)
    {
      try
	  {
	    #region Validate param arguments

	    if(connection == null)
	    {
	      throw new ArgumentNullException("connection");
	    }
	    if(text == null)
	    {
	      throw new ArgumentNullException("text");
	    }
	    
	    // The trimmed text is kept in Sql even when a later step fails.
	    sqlText = text.Trim();
	    if (sqlText.Length == 0)
	    {
                throw new ArgumentException("SQL statement was empty for explain request. Please high light sql statement.");
	    }
	    
	    #endregion

        // A new dataset each call means a failed call leaves an empty dataset alongside the
        // recorded error.
        dataset = new DataSet("Explain Plan");

        // While SHOWPLAN_XML is on, SQL Server returns the estimated plan as XML instead of
        // executing the statements.
        var ada = connection.Adapter(ConnectionType.Plan, ConstStrings.SET_SHOWPLAN_XML_ON + " ");
        ada.DbDataAdapter.SelectCommand.ExecuteNonQuery(); 

        string sTextPrivate = SqlBuilder.EvaluateSql(connection, sqlText);

	      ada.DbDataAdapter.SelectCommand.CommandText = sTextPrivate;
		  // With parameters the text is rebuilt from the raw sqlText, not the evaluated one. Each
		  // parameter puts its SET statement and then its declare line at the front, so for @a
		  // then @b the text reads: declare @b, set @b, declare @a, set @a, statement. A
		  // non-SqlParameter element throws an InvalidCastException, which the catch records.
		  if (parameters != null)
		  {
		    StringBuilder cand = new StringBuilder(sqlText);
		    foreach (SqlParameter param in parameters)
		    {
		      cand.Insert(0, SqlServerExplain2K.SetStatement(param));
		      cand.Insert(0, string.Format(CultureInfo.InvariantCulture, "declare {0} {1}\n", param.ParameterName, param.SqlDbType));
		    }
		    ada.DbDataAdapter.SelectCommand.CommandText = Global.SubstituteParameters(cand.ToString(), (IDataParameter[])parameters);
		  }

        
        ada.DbDataAdapter.SelectCommand.ExecuteNonQuery();
        // Each filled table becomes a DataTable. ConvertToQExplainXml expects the plan XML in the
        // first cell of the first table.
        foreach(FastTable datatable in ada.Fill())
        {
          dataset.Tables.Add(datatable.GetDataTable((IFastConversion)ada.Connection));
        }
        // Clears the error left by an earlier failed call.
        _planAsXmlError = null;
      }
      catch(Exception ex)
      {
        _planAsXmlError = FormatError(ex.Message);

      }
      finally
      {
        // Done in finally so the plan connection goes back to executing statements even after a
        // failure.
        if(connection!=null)
          connection.Execute(ConnectionType.Plan, ConstStrings.SET_SHOWPLAN_XML_OFF);
      }
    }


    /// <summary>
    /// Wraps the SQL in STATISTICS XML on and off statements joined by newlines.
    /// GenerateActualExecutionXml strips these same statements to recover the statement text.
    /// </summary>
    public string IncludeActualExecutionPlan(Quest.Toad.Db.Connection connection, string sql)
    {
      string IncludeActualExecutionPlanCommand = string.Join(Environment.NewLine,
        new string[] 
        {
          ConstStrings.SET_STATISTICS_XML_ON_STM,
          sql,
          ConstStrings.SET_STATISTICS_XML_OFF_STM
        }
      );
      
      return IncludeActualExecutionPlanCommand;
    }


    /// <summary>
    /// Treats a result as an actual plan when its first column has the SQL Server XML showplan
    /// column name. With checkOnly it only reports this; otherwise it also stores the plan.
    /// Non-FastTable results return false.
    /// </summary>
    public bool AddActualExecutionPlan(CommandResult result, bool checkOnly)
    {
      bool isExecutionPlan = false;
      FastTable table = result.Result as FastTable;
      if (table != null)
      {
        if (table.Columns[0].ColumnName == ConstStrings.SqlSysColumnName_Microsoft_SQL_Server_2005_XML_Showplan)
        {
          isExecutionPlan = true;
        }

        if(!checkOnly)
        {
          if (isExecutionPlan)
          {
            GenerateActualExecutionXml(result);
          }
        }
      }

      return isExecutionPlan;
    }


    #endregion

    #region Private methods/helpers

    /// <summary>
    /// Replaces the instance's dataset and clears its error, so later reads of the public
    /// properties reflect this actual plan.
    /// </summary>
    private void GenerateActualExecutionXml(CommandResult result)
    {
      _planAsXmlError = null;
      dataset = new DataSet("Explain Plan");
      DataTable table = (result.Result as FastTable).GetDataTable(null);
      dataset.Tables.Add(table);
      string sStatementText = result.Command.Replace(ConstStrings.SET_STATISTICS_XML_ON_STM, string.Empty);
      sStatementText = sStatementText.Replace(ConstStrings.SET_STATISTICS_XML_OFF_STM, 
          string.Empty ).Trim();
      ( result.Connection as Quest.Toad.Db.Connection ).PlanDataList.Add(
          new ActualPlanData(ConvertToQExplainXml(),
          table, sStatementText, TotalCost));
    }


    /// <summary>
    /// Returns "" when no dataset exists. When a SqlServerExplainException is caught before the
    /// plan cell is read, the result is still "", with the error recorded for the next read. Only
    /// that exception type is caught here.
    /// </summary>
    private string ConvertToQExplainXml()
    {
      string xmlExplainPlan = "";
      if(dataset != null)
      {
        try
        {
          // On the error path an "Error" table and a column on the first table are ensured, and
          // the decoded message is added as a row before the error XML is returned.
          if(_planAsXmlError != null)
          {
            if(!dataset.Tables.Contains("Error"))
            {
              dataset.Tables.Add("Error");
            }
            if(!dataset.Tables[0].Columns.Contains("Error"))
            {
              dataset.Tables[0].Columns.Add("Error");
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(_planAsXmlError);
            // Matches the shape built by FormatError.
            XmlNode node = xmlDoc.SelectSingleNode("//PlanElement[@error_h]");
            if(node != null && node.Attributes["error_h"] != null)
            {
              dataset.Tables[0].Rows.Add(new object[] {node.Attributes["error_h"].Value });
            }
            return _planAsXmlError;
          }
          

          if(dataset.Tables.Count <= 0)
          {
            throw new SqlServerExplainException("Statement(s) did not successfully explain.");
          }
          DataTable planTable = dataset.Tables[0];
          if(planTable.Columns.Count < 1 || planTable.Rows.Count < 1)
          {
            throw new SqlServerExplainException(
                     "Sstatement(s) did not successfully return explain data.");
          }
          xmlExplainPlan = (string)planTable.Rows[0][0];
          // Missing indexes are taken from the raw showplan before conversion and appended
          // afterwards to the root of the converted XML.
          XElement xeMissingIndexes = GetMissingIndexesXml(xmlExplainPlan);
          SqlServerPlanConverter converter = new SqlServerPlanConverter();
          converter.LoadXMLPlan(xmlExplainPlan);
          xmlExplainPlan = CommonExplainUtils.FormatXML(converter.ToPlanXML());
          if (xeMissingIndexes != null)
          {
            xmlExplainPlan = AddToRoot(xmlExplainPlan, xeMissingIndexes).ToString();
          }
          
          // Read after LoadXMLPlan; GenerateActualExecutionXml relies on this being set before it
          // reads TotalCost.
          totalCost = ((SqlServerPlanConverter.SQLServerPlanStepInfo)converter.RootStep).TotalSubtreeCost;
        }
        catch(SqlServerExplainException ex)
        {
          _planAsXmlError = FormatError(ex.Message);
        }
      }
      return xmlExplainPlan;
    }


    /// <summary>
    /// Collects MissingIndexes elements that are direct children of any QueryPlan, using the
    /// document's default namespace. They are wrapped in a new un-namespaced MissingIndexes
    /// element, or null is returned when there are none.
    /// </summary>
    private static XElement GetMissingIndexesXml(string sSSExplainXml)
    {
      XElement xeResult = null;
      XElement xElement = XElement.Parse(sSSExplainXml);
      XNamespace xnspDefault = xElement.GetDefaultNamespace();
      IEnumerable<XElement> xeMissingIndexes = 
          from xePlanElement in xElement.Descendants(xnspDefault + "QueryPlan").Elements(xnspDefault + "MissingIndexes") select xePlanElement;
      if(xeMissingIndexes.Any())
      {
        xeResult = new XElement("MissingIndexes");
        xeResult.Add(xeMissingIndexes);
      }

      return xeResult;
    }

    /// <summary>
    /// A missing Name attribute makes .Value throw a NullReferenceException.
    /// </summary>
    private static string ParseColumnName(XElement xeColumn)
    {
      string sColumnName;
      ScriptUtils.ParseNameInScript(xeColumn.Attribute("Name").Value, out sColumnName);
      return sColumnName;
    }

    /// <summary>
    /// Reparses the converted plan and appends the element as the root's last child.
    /// </summary>
    private static XElement AddToRoot(string sQExplainXml, XElement xeToAdd )
    {
      XElement xRoot = XElement.Parse(sQExplainXml);
      xRoot.Add(xeToAdd);

      return xRoot;
    }

    /// <summary>
    /// Builds an ExplainPlan root holding a single PlanElement with StatementId 1 and error_h. The
    /// message is HTML-encoded first, so "a&lt;b" is stored as "a&amp;lt;b".
    /// </summary>
    private string FormatError(string msg)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement root = doc.CreateElement("ExplainPlan");
      doc.AppendChild(root);

      XmlElement el = doc.CreateElement("PlanElement");
      el.SetAttribute("StatementId", "1");
      el.SetAttribute("error_h", System.Web.HttpUtility.HtmlEncode(msg));

      root.AppendChild(el);

      return doc.OuterXml;
    }

    /// <summary>
    /// Lines are concatenated without separators into the static cache, so line breaks are dropped.
    /// </summary>
    private static string LoadPlanColDefFile()
    {
      string fileName = Global.ApplicationDirectory + "\\Plugins\\SqlServer\\"+
          "columndefsMS.xml";
      if(File.Exists(fileName))
      {
        string line;
        StreamReader sr = new StreamReader(fileName);
        using(sr)
        {
          while((line = sr.ReadLine()) != null)
          {
            columnsdefStr += line;
          }
        }
      }
      else
      {
        throw new SqlServerExplainException(Global.GetString(typeof(SqlServerExplain),
            "File {0} not found.", fileName));
      }
      return columnsdefStr;
    }

    /// <summary>
    /// Each occurrence of the resource DLL name is replaced with its full path under the plugin
    /// folder before caching.
    /// </summary>
    private static string LoadMetaDataFile()
    {
      string fileName = Global.ApplicationDirectory + "\\Plugins\\SqlServer\\"+
          "MSExplainMetaData.xml";
      if(File.Exists(fileName))
      {
        string line;
        string assemblyPath = Global.ApplicationDirectory + "\\Plugins\\SqlServer\\"+
            "SqlServerResources.dll";
        StreamReader sr = new StreamReader(fileName);
        using(sr)
        {
          while((line = sr.ReadLine()) != null)
          {
            line = line.Replace("SqlServerResources.dll", assemblyPath);
            metadataStr += line;
          }
        }
      }
      else
      {
        throw new SqlServerExplainException(Global.GetString(typeof(SqlServerExplain),
            "File {0} not found.", fileName));
      }
      return metadataStr;
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// The using statement captured the original DataSet, so it is still disposed after the field
    /// is set to null. A null dataset is allowed.
    /// </summary>
    private void Dispose(bool bTrueAlways)
    {
      if(bTrueAlways)
      {
        sqlText = null;
        using(dataset)
        {
          dataset = null;
        }
      }
    }

    #endregion

    #region Fields

    private string sqlText = string.Empty;
    /// <summary>
    /// Static caches shared by all instances, loaded on first access and never reset.
    /// </summary>
    private static string columnsdefStr;
    private static string metadataStr;

    private DataSet dataset;

    /// <summary>
    /// Non-null means the last explain failed, and ConvertToQExplainXml returns this instead of
    /// converting.
    /// </summary>
    private string _planAsXmlError;

    private double totalCost; 

    #endregion

  }
}
