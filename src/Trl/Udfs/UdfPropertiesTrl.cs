/*
 * Shows the properties of a user-defined function as a single-row property grid. Init registers
 * the SQL Server 2000, SQL Server 2005 and Azure queries, and it must run before the constructor
 * reads udfPropertiesSql. The constructor binds the database, function name and owner taken from
 * the locator. When the query finishes, QueryDone_EventHandler renames and hides columns for the
 * server version, adds an IsCLRObject column, and turns the raw "1"/other flags into localized
 * true, false, N/A or reading-error strings. The public properties then load the row on first
 * access and decode those localized strings back into typed values.
 */
using System;
using System.Data;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.FastData;
using Quest.Toad.Norlera;
using System.ComponentModel;
using System.Text;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
  /// <summary>
  /// User Defined Funnction properties.
  /// </summary>
  internal sealed class UdfPropertiesTrl: BaseObjPropertiesTrl
  {
    #region Fields

    /// <summary>
    /// Shown in place of the assembly, class and method names of a system CLR function on version 9
    /// and later.
    /// </summary>
    private static string localizedNotAvailable = Global.GetString(typeof(UdfPropertiesTrl), "Unavailable");

    #endregion

    #region Initialization

    /// <summary>
    /// Built once by Init and shared by every instance.
    /// </summary>
    private static Sql udfPropertiesSql;
    public UdfPropertiesTrl(string trl, IConnection conn):
      base(trl, conn, new ShowTrlCallback(CreateControl))
    {
      HelpFile = "TS20.chm"; HelpTopic = "UDFs\\UDFs.htm";
      Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");

      // Parameter order follows the locator: @DatabaseName comes from Parser.Schema, @Name from
      // Parser.DatabaseObject and @Owner from Parser.Extra[1].
      Sql = udfPropertiesSql;
      Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
        new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject), 
        new System.Data.SqlClient.SqlParameter("@Owner", Parser.Extra[1])};
    }
    #endregion

    protected override void QueryDone_EventHandler(object sender, EventArgs e)
    {
      FastTable t = FastTable;
      // With no columns or no rows the table is left untouched and the base handler is not called.
      if ((t != null) && (t.Columns.Count > 0) && (t.Rows.Count > 0))
      {
        t.BeginLoadData();
        FastUtil.RenameCaption(t, "UdfID", Global.GetString(typeof(UdfPropertiesTrl), "ID"));
        FastUtil.RenameCaption(t, "Name", Global.GetString(typeof(UdfPropertiesTrl), "Name"));
        FastUtil.RenameCaption(t, "DateCreated", Global.GetString(typeof(UdfPropertiesTrl), "Creation date"));
        FastUtil.RenameCaption(t, "IsSystemObject", Global.GetString(typeof(UdfPropertiesTrl), "System function"));

        int nextPos = t.Columns.IndexOf("IsSystemObject");
        // Added right after IsSystemObject so that it sits next to it in the grid; it is filled
        // from FunctionType further down.
        t.Columns.Insert(++nextPos, new FastColumn("IsCLRObject", typeof(string)));
        if (Connection.Version.Major >= 9) {
          FastUtil.RenameCaption(t, "IsCLRObject", Global.GetString(typeof(UdfPropertiesTrl), "CLR function"));
        } else {
          FastUtil.HideColumn(t, "IsCLRObject");
        }
        FastUtil.RenameCaption(t, "AnsiNullsStatus", Global.GetString(typeof(UdfPropertiesTrl), "Setting of ANSI_NULLS at creation time"));
        FastUtil.RenameCaption(t, "QuotedIdentifierStatus", Global.GetString(typeof(UdfPropertiesTrl), "Setting of QUOTED_IDENTIFIER at creation time"));
        FastUtil.RenameCaption(t, "IsSchemaBound", Global.GetString(typeof(UdfPropertiesTrl), "Schema bound"));
        FastUtil.RenameCaption(t, "IsEncrypted", Global.GetString(typeof(UdfPropertiesTrl), "Encrypted"));
        FastUtil.RenameCaption(t, "IsDeterministic", Global.GetString(typeof(UdfPropertiesTrl), "Deterministic"));

        FastUtil.HideColumn(t, "FunctionType");
        FastUtil.HideColumn(t, "Definition");

        if (Connection.Version.Major >= 9)
        {
          FastUtil.RenameCaption(t, "Schema", Global.GetString(typeof(UdfPropertiesTrl), "Schema"));
          if (Connection.Type == "SqlServer") {
            FastUtil.RenameCaption(t, "AssemblyName", Global.GetString(typeof(UdfPropertiesTrl), "Assembly name"));
            FastUtil.RenameCaption(t, "ClassName", Global.GetString(typeof(UdfPropertiesTrl), "Assembly class"));
            FastUtil.RenameCaption(t, "MethodName", Global.GetString(typeof(UdfPropertiesTrl), "Method name"));
          }
          FastUtil.RenameCaption(t, "NullOnNullInput", Global.GetString(typeof(UdfPropertiesTrl), "Null on null input"));
          FastUtil.HideColumn(t, "ExecutionContext");
          FastUtil.RenameCaption(t, "ExecutionContextPrincipal", Global.GetString(typeof(UdfPropertiesTrl), "Execution context"));
        }
        else
        {
          FastUtil.RenameCaption(t, "Schema", Global.GetString(typeof(UdfPropertiesTrl), "Owner"));
          FastUtil.HideColumn(t, "SortColumn");
          FastUtil.HideColumn(t, "Number");
          FastUtil.HideColumn(t, "Status");
        }

        // Only the first row is rewritten; before version 9 any further rows carry pieces of the
        // function text.
        FastRow r = t.Rows[0] as FastRow;
        // Flags arrive as strings: "1" becomes localizedTrue and any other text becomes
        // localizedFalse, so "0" shows as false.
        bool isSystem = ((string)r["IsSystemObject"]).Equals("1");
        r["IsSystemObject"] = (isSystem ? localizedTrue : localizedFalse);
        bool isClr = Utils.CheckIfCLRType((string)r["FunctionType"]);
        r["IsCLRObject"] = isClr ? localizedTrue : localizedFalse;
        // CLR functions have no ANSI_NULLS, QUOTED_IDENTIFIER, schema-binding or encryption
        // settings, so those four cells are set to localizedNA, which the typed properties later
        // read as false.
        if (!isClr)
        {
          // A DBNull here becomes propertyReadingError, which the bool? properties return as null
          // rather than false.
          if (!r["AnsiNullsStatus"].Equals(DBNull.Value))
          {
            r["AnsiNullsStatus"] = (((string)r["AnsiNullsStatus"]).Equals("1") ? localizedTrue : localizedFalse);
          }
          else
          {
            r["AnsiNullsStatus"] = propertyReadingError;
          }
          if (!r["QuotedIdentifierStatus"].Equals(DBNull.Value))
          {
            r["QuotedIdentifierStatus"] = (((string)r["QuotedIdentifierStatus"]).Equals("1") ? localizedTrue : localizedFalse);
          }
          else
          {
            r["QuotedIdentifierStatus"] = propertyReadingError;
          }
          if (!r["IsSchemaBound"].Equals(DBNull.Value))
          {
            r["IsSchemaBound"] = (((string)r["IsSchemaBound"]).Equals("1") ? localizedTrue : localizedFalse);
          }
          else
          {
            r["IsSchemaBound"] = propertyReadingError;
          }
          // IsEncrypted gets no DBNull check and is cast straight to string.
          r["IsEncrypted"] = (((string)r["IsEncrypted"]).Equals("1") ? localizedTrue : localizedFalse);
        }
        else
        {
          r["AnsiNullsStatus"] = r["QuotedIdentifierStatus"]
            = r["IsSchemaBound"] = r["IsEncrypted"] = localizedNA;
        }
        if (!r["IsDeterministic"].Equals(DBNull.Value))
        {
          r["IsDeterministic"] = (((string)r["IsDeterministic"]).Equals("1") ? localizedTrue : localizedFalse);
        }
        else
        {
          r["IsDeterministic"] = propertyReadingError;
        }
        if (Connection.Version.Major >= 9)
        {
          // On SQL Server the assembly fields apply only to CLR functions. A system CLR function
          // shows localizedNotAvailable instead, and on Azure the values stay as queried.
          if (Connection.Type == "SqlServer" && !isClr) {
            r["AssemblyName"] = r["ClassName"] = r["MethodName"] = localizedNA;
          } else if (isSystem) {
            if (isClr) {
              r["AssemblyName"] = r["ClassName"] = r["MethodName"] = localizedNotAvailable;
            }
          }

          r["NullOnNullInput"] = (((string)r["NullOnNullInput"]).Equals("1") ? localizedTrue : localizedFalse);
          // A missing ExecutionContext reads as 0. Only 1 (CALLER) and 2 (OWNER) replace the
          // principal text; any other value leaves ExecutionContextPrincipal as the query returned
          // it.
          int execContext = DoeUtils.ReadIntField(r, "ExecutionContext", 0);
          switch(execContext)
          {
            case 1:
              r["ExecutionContextPrincipal"] = "CALLER";
              break;
            case 2:
              r["ExecutionContextPrincipal"] = "OWNER";
              break;
          }
        }
        else
        {
          // Before version 9 this runs after the block above, so the value is already localized
          // and is compared against localizedTrue. A DBNull value here shows as N/A instead of
          // a reading error.
          if (!r["AnsiNullsStatus"].Equals(DBNull.Value))
          {
            r["AnsiNullsStatus"] = (((string)r["AnsiNullsStatus"]).Equals(localizedTrue) ? localizedTrue : localizedFalse);
          }
          else
          {
            r["AnsiNullsStatus"] = localizedNA;
          }
          if (((string)r["IsEncrypted"]).Equals(localizedTrue))
          {//if the source code is encrypted replace it with the empty string
            r["Definition"] = string.Empty;
          }
          else
          {
            // Before version 9 the text of a function can span several rows. The table is sorted
            // descending by SortColumn, the pieces are joined in that order, and the previous sort
            // direction is restored afterwards.
            ListSortDirection saveSortDirection = t.SortDirection;
            t.SortDirection = ListSortDirection.Descending;
            t.SortColumn = t.Columns["SortColumn"];
            StringBuilder sb = new StringBuilder();
            foreach (FastRow row in t)
            {//concatenate the column 'Definition' to read the full definition
              // A row is appended when Number is 0 or less (missing counts as 0) or when Status is
              // anything but 0 (missing counts as -1). For example, Number 1 with Status 0 is
              // skipped.
              if ((DoeUtils.ReadIntField(row, "Number", 0) <= 0)
                  || (DoeUtils.ReadIntField(row, "Status", -1) != 0))
              {
                sb.Append((string)row["Definition"]);
              }
            }
            t.SortDirection = saveSortDirection;
            r["Definition"] = sb.ToString();
          }
        }
        // The base handler runs before EndLoadData, so it sees the rewritten localized values.
        base.QueryDone_EventHandler(sender, e);
        t.EndLoadData();
      }
    }

#region Properties

    /// <summary>
    /// Every property below calls getProperties on first use when properties is still null. The
    /// values it reads are the ones QueryDone_EventHandler rewrote, which is why flags are compared
    /// with localizedTrue.
    /// </summary>
    public int ID {
      get {
        if (properties == null) getProperties();
        // The ID column is read as SqlInt32, not as int.
        return ((System.Data.SqlTypes.SqlInt32)properties["UdfID"]).Value;
      }
    }

    public string FuncName {
      get {
        if (properties == null) getProperties();
        return (string)properties["Name"];
      }
    }

    public string Schema
    {
      get
      {
        if (properties == null) getProperties();
        return (string)properties["Schema"];
      }
    }

    public DateTime DateCreated{
      get {
    	 if (properties == null) getProperties();
        return (DateTime)properties["DateCreated"];
      }
    }

    public bool IsSystemObject {
      get {
        if (properties == null) getProperties();
        return ((string)properties["IsSystemObject"]).Equals(localizedTrue);
      }
    }

    /// <summary>
    /// Returns an empty string unless the connection is SQL Server version 9 or later, the only
    /// case where these columns are captioned and filled.
    /// </summary>
    public string AssemblyName {
      get {
        if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
        {
          if (properties == null) getProperties();
          return (string)properties["AssemblyName"];
        }
        return string.Empty;
      }
    }

    public string ClassName {
      get {
        if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
        {
          if (properties == null) getProperties();
          return (string)properties["ClassName"];
        }
        return string.Empty;
      }
    }

    public string MethodName {
      get {
        if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9) {
          if (properties == null) getProperties();
          return (string)properties["MethodName"];
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Tri-state: propertyReadingError gives null, localizedNA (a CLR function) gives false, and
    /// otherwise the result is whether the text equals localizedTrue.
    /// </summary>
    public bool? AnsiNullsStatus
    {
      get
      {
        if (properties == null) getProperties();
        string val = (string)properties["AnsiNullsStatus"];
        if (val.Equals(propertyReadingError))
        {
          return null;
        }
        if (val.Equals(localizedNA))
        {
          return false;
        }
        else
        {
          return (val.Equals(localizedTrue));
        }
      }
    }

    public bool? QuotedIdentifierStatus
    {
      get
      {
        if (properties == null) getProperties();
        string val = (string)properties["QuotedIdentifierStatus"];
        if (val.Equals(propertyReadingError))
        {
          return null;
        }
        if (val.Equals(localizedNA))
        {
          return false;
        }
        else
        {
          return (val.Equals(localizedTrue));
        }
      }
    }

    public bool? IsSchemaBound
    {
      get
      {
        if (properties == null) getProperties();
        string val = (string)properties["IsSchemaBound"];
        if (val.Equals(propertyReadingError))
        {
          return null;
        }
        if (val.Equals(localizedNA))
        {
          return false;
        }
        else
        {
          return (val.Equals(localizedTrue));
        }
      }
    }

    public bool IsEncrypted {
      get {
        if (properties == null) getProperties();
        return ((string)properties["IsEncrypted"]).Equals(localizedTrue);
      }
    }

    /// <summary>
    /// Returns false before version 9 without loading properties, because older queries have no
    /// NullOnNullInput column.
    /// </summary>
    public bool NullOnNullInput {
      get {
        if (Connection.Version.Major >= 9)
        {
          if (properties == null) getProperties();
          return ((string)properties["NullOnNullInput"]).Equals(localizedTrue);
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Reads the raw ExecutionContext column, which is hidden in the grid but left numeric by the
    /// handler. Before version 9 it returns 0.
    /// </summary>
    public int ExecutionContext {
      get {
        if (Connection.Version.Major >= 9)
        {
          if (properties == null) getProperties();
          return (int)properties["ExecutionContext"];
        }
        else
        {
          return 0;
        }
      }
    }

    public string ExecutionContextPrincipal {
      get {
        if (Connection.Version.Major >= 9)
        {
          if (properties == null) getProperties();
          return (string)properties["ExecutionContextPrincipal"];
        }
        else
        {
          return string.Empty;
        }
      }
    }

    public bool? IsDeterministic {
      get {
        if (properties == null) getProperties();
        string val = (string)properties["IsDeterministic"];
        if (val.Equals(propertyReadingError))
        {
          return null;
        }
        if (val.Equals(localizedNA))
        {
          return false;
        }
        else
        {
          return (val.Equals(localizedTrue));
        }
      }
    }

    public string FunctionType {
      get {
        if (properties == null) getProperties();
        return (string)properties["FunctionType"];
      }
    }

    public bool IsCLR {
      get {
        if (properties == null) getProperties();
        return ((string)properties["IsCLRObject"]).Equals(localizedTrue);
      }
    }

    /// <summary>
    /// True only when FunctionType is exactly "AF"; the comparison is case-sensitive.
    /// </summary>
    public bool IsAggregate {
      get {
        if (properties == null) getProperties();
        return string.Compare(FunctionType, "AF") == 0;
      }
    }

    public string Definition {
      get {
        if (properties == null) getProperties();
        return (string)properties["Definition"];
      }
    }
#endregion

    /// <summary>
    /// Reuses or creates the property view and clears its categories and fields each time. For
    /// Azure, or SQL Server version 9 and later, it sets General as the default category and groups
    /// the non-CLR and CLR-specific fields; on older servers no categories are added.
    /// </summary>
    public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
    {
      BasePropertyViewControl norlera = BasePropertyViewControl.CheckControl(trl, oldControl);
      norlera.Categories.Clear();
      norlera.Fields.Clear();
      if ((trl.Connection.Type == "SqlAzure") || (trl.Connection.Type == "SqlServer" && trl.Connection.Version.Major >= 9))
      {
        Quest.Toad.Grid.Vertical.VerticalGridCategory generalCategory = norlera.Categories.Add(Global.GetString(typeof(UdfPropertiesTrl), "General"));
        Quest.Toad.Grid.Vertical.VerticalGridCategory nonClrCategory = norlera.Categories.Add(Global.GetString(typeof(UdfPropertiesTrl), "Non-CLR"));
        Quest.Toad.Grid.Vertical.VerticalGridCategory clrCategory = norlera.Categories.Add(Global.GetString(typeof(UdfPropertiesTrl), "CLR specific"));


        norlera.DefaultCategory = generalCategory;
        norlera.Fields.Add("AnsiNullsStatus", nonClrCategory);
        norlera.Fields.Add("QuotedIdentifierStatus", nonClrCategory);
        norlera.Fields.Add("IsSchemaBound", nonClrCategory);
        norlera.Fields.Add("IsEncrypted", nonClrCategory);
        norlera.Fields.Add("AssemblyName", clrCategory);
        norlera.Fields.Add("ClassName", clrCategory);
        norlera.Fields.Add("MethodName", clrCategory);
      }
      norlera.Trl = trl;
      return norlera;
    }

    /// <summary>
    /// The 2005 query is registered for SqlServer "9.0", the 2000 query for "8.0" and the Azure
    /// query for SqlAzure "10.25"; the Sql object picks the text matching the connection.
    /// </summary>
    public static void Init()
    {
      udfPropertiesSql = new Sql(typeof(UdfPropertiesTrl), "UdfProperties", "Display Function Properties",
        Query.Udfs.UdfProperties2005, "SqlServer", "9.0" );
      udfPropertiesSql.Add(Query.Udfs.UdfProperties2K, "SqlServer", "8.0");
      udfPropertiesSql.Add(Query.Udfs.AzureUdfProperties1_0, "SqlAzure", "10.25");
    }
  }
}
