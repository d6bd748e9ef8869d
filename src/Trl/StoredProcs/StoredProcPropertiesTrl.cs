/*
 * Loads one stored procedure's properties through a parameterized query. When the query is done,
 * the handler reshapes the first result row for display: it renames captions, hides helper
 * columns, inserts a computed CLR column and replaces raw flags with localized text. The typed
 * properties load that row lazily and map the localized text back to values, so they depend on the
 * rewriting done in the handler. On servers before version 9, the definition arrives in several
 * rows and the handler joins them into the first row. CreateControl lays out the grid in
 * categories for Azure and for SqlServer 9 and later.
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

namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
  /// <summary>
  /// Properties of one stored procedure: its flags, its SET options at creation time, its
  /// execution context and, for a CLR procedure, the assembly method it runs. The editor reads the
  /// definition from here as well. Parser.Schema is the database, Parser.Extra[1] the owner and
  /// Parser.DatabaseObject the procedure name.
  /// </summary>
  public sealed class StoredProcPropertiesTrl: BaseObjPropertiesTrl
  {
    #region Fields

    /// <summary>
    /// Shown for the assembly fields of system CLR procedures, where the values cannot be read.
    /// </summary>
    private static string localizedNotAvailable = Global.GetString(typeof(StoredProcPropertiesTrl), "Unavailable");

    #endregion

    #region Initialization

    /// <summary>
    /// Shared by all instances and set in Init; the constructor fails to get a query if Init has
    /// not run.
    /// </summary>
    private static Sql storedProcPropertiesSql;
    public StoredProcPropertiesTrl(string trl, IConnection conn):
      base(trl, conn, new ShowTrlCallback(CreateControl))
    {
      HelpFile = "TS20.chm"; HelpTopic = @"Stored_Procedures\Stored_Procs.htm";
      Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");

      Sql = storedProcPropertiesSql;
      // The three parameters come from the path: the database from Schema, the name from
      // DatabaseObject and the owner from Extra[1], which must be present.
      Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
        new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject), 
        new System.Data.SqlClient.SqlParameter("@Owner", Parser.Extra[1])};
    }
    #endregion

    protected override void QueryDone_EventHandler(object sender, EventArgs e)
    {
      FastTable table = FastTable;
      // Nothing is reshaped unless at least one row came back. All properties come from the first
      // row; the other rows only matter for the pre-9 definition.
      if ((table != null) && (table.Columns.Count > 0) && (table.Rows.Count > 0))
      {
        table.BeginLoadData();
        FastUtil.RenameCaption(table, "ProcID", Global.GetString(typeof(StoredProcPropertiesTrl), "ID"));
        FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(StoredProcPropertiesTrl), "Name"));
        FastUtil.RenameCaption(table, "DateCreated", Global.GetString(typeof(StoredProcPropertiesTrl), "Creation date"));
        FastUtil.RenameCaption(table, "IsSystemObject", Global.GetString(typeof(StoredProcPropertiesTrl), "System stored procedure"));

        // Example: if IsSystemObject sits at index 3, ++nextPos gives 4, so the new column lands
        // right after it.
        int nextPos = table.Columns.IndexOf("IsSystemObject");
        // IsCLRObject is a computed column that is inserted just after IsSystemObject. Servers
        // before version 9 have no CLR procedures, so it is hidden there.
        table.Columns.Insert(++nextPos, new FastColumn("IsCLRObject", typeof(string)));
        if (Connection.Version.Major >= 9) {
          FastUtil.RenameCaption(table, "IsCLRObject", Global.GetString(typeof(StoredProcPropertiesTrl), "CLR stored procedure"));
        } else {
          FastUtil.HideColumn(table, "IsCLRObject");
        }
        FastUtil.RenameCaption(table, "AnsiNullsStatus", Global.GetString(typeof(StoredProcPropertiesTrl), "Setting of ANSI_NULLS at creation time"));
        FastUtil.RenameCaption(table, "QuotedIdentifierStatus", Global.GetString(typeof(StoredProcPropertiesTrl), "Setting of QUOTED_IDENTIFIER at creation time"));
        FastUtil.RenameCaption(table, "IsEncrypted", Global.GetString(typeof(StoredProcPropertiesTrl), "Encrypted"));
        FastUtil.RenameCaption(table, "ForReplication", Global.GetString(typeof(StoredProcPropertiesTrl), "For replication"));
        FastUtil.RenameCaption(table, "Recompile", Global.GetString(typeof(StoredProcPropertiesTrl), "Recompile"));

        // ProcType and Definition are hidden but kept, because ProcType is read below and the
        // Definition property reads Definition.
        FastUtil.HideColumn(table, "ProcType");
        FastUtil.HideColumn(table, "Definition");

        if (Connection.Version.Major >= 9)
        {
          FastUtil.RenameCaption(table, "Schema", Global.GetString(typeof(StoredProcPropertiesTrl), "Schema"));
          FastUtil.RenameCaption(table, "DateModified", Global.GetString(typeof(StoredProcPropertiesTrl), "Modification date"));
          if (Connection.Type == "SqlServer") {
            FastUtil.RenameCaption(table, "AssemblyName", Global.GetString(typeof(StoredProcPropertiesTrl), "Assembly name"));
            FastUtil.RenameCaption(table, "ClassName", Global.GetString(typeof(StoredProcPropertiesTrl), "Assembly class"));
            FastUtil.RenameCaption(table, "MethodName", Global.GetString(typeof(StoredProcPropertiesTrl), "Method name"));
          }
          FastUtil.HideColumn(table, "ExecutionContext");
          FastUtil.RenameCaption(table, "ExecutionContextPrincipal", Global.GetString(typeof(StoredProcPropertiesTrl), "Execution context"));
        }
        else
        {
          FastUtil.RenameCaption(table, "Schema", Global.GetString(typeof(StoredProcPropertiesTrl), "Owner"));
          // These three columns exist only in the pre-9 result, where they drive the assembly of
          // the definition below.
          FastUtil.HideColumn(table, "SortColumn");
          FastUtil.HideColumn(table, "Number");
          FastUtil.HideColumn(table, "Status");
        }

        FastRow firstRow = table.Rows[0];
        // The raw value is the string "1" for a system procedure. After this line the cell holds
        // localized text, which the IsSystemObject property compares to localizedTrue.
        bool isSystem = ((string)firstRow["IsSystemObject"]).Equals("1");
        firstRow["IsSystemObject"] = (isSystem ? localizedTrue : localizedFalse);
        // ProcType is trimmed so that padding around the type code does not affect the CLR check.
        bool isClr = Utils.CheckIfCLRType(((string)firstRow["ProcType"]).Trim());
        firstRow["IsCLRObject"] = isClr ? localizedTrue : localizedFalse;
        // The T-SQL settings do not apply to CLR procedures, so for those rows they are all set
        // to localizedNA.
        if (!isClr)
        {
          firstRow["AnsiNullsStatus"] = ToLocalizedFlag(firstRow["AnsiNullsStatus"]);
          firstRow["QuotedIdentifierStatus"] = ToLocalizedFlag(firstRow["QuotedIdentifierStatus"]);
          firstRow["IsEncrypted"] = ToLocalizedFlag(firstRow["IsEncrypted"]);
          firstRow["ForReplication"] = ToLocalizedFlag(firstRow["ForReplication"]);
          firstRow["Recompile"] = ToLocalizedFlag(firstRow["Recompile"]);
        }
        else
        {
          // The chained assignment gives all five cells localizedNA, which ReadNullableFlag later
          // reads as false.
          firstRow["AnsiNullsStatus"] = firstRow["QuotedIdentifierStatus"]
            = firstRow["IsEncrypted"] = firstRow["ForReplication"] = firstRow["Recompile"] = localizedNA;
        }
        if (Connection.Version.Major >= 9)
        {
          // On SqlServer, the assembly fields of a non-CLR procedure become N/A. For a system CLR
          // procedure they become "Unavailable".
          if (Connection.Type == "SqlServer" && !isClr) {
            // In any other case the queried values stay as they are; for example, a user CLR
            // procedure on SqlServer keeps its real assembly, class and method.
            firstRow["AssemblyName"] = firstRow["ClassName"] = firstRow["MethodName"] = localizedNA;
          } else if (isSystem && isClr) {
            firstRow["AssemblyName"] = firstRow["ClassName"] = firstRow["MethodName"] = localizedNotAvailable;
          }

          // A missing value reads as 0. Codes 1 and 2 replace the principal text with CALLER or
          // OWNER, and any other code leaves the queried principal as it is.
          int execContext = DoeUtils.ReadIntField(firstRow, "ExecutionContext", 0);
          switch(execContext)
          {
            case 1:
              firstRow["ExecutionContextPrincipal"] = "CALLER";
              break;
            case 2:
              firstRow["ExecutionContextPrincipal"] = "OWNER";
              break;
          }
        }
        else
        {
          // The encryption flag is localized above, so the comparison is against localizedTrue.
          if (((string)firstRow["IsEncrypted"]).Equals(localizedTrue))
          {//if the source code is encrypted replace it with the empty string
            firstRow["Definition"] = string.Empty;
          }
          else
          {
            // The text chunks are joined in descending SortColumn order, and the old direction is
            // put back afterwards.
            ListSortDirection saveSortDirection = table.SortDirection;
            table.SortDirection = ListSortDirection.Descending;
            table.SortColumn = table.Columns["SortColumn"];
            StringBuilder sb = new StringBuilder();
            foreach (FastRow row in table)
            {//concatenate the column 'Definition' to read the full definition
              // A row's chunk is joined when Number is 0 or less (missing counts as 0) or Status
              // is not 0 (missing counts as -1). Example: Number 1 with Status 0 is skipped, while
              // Number 0 is always kept.
              if ((DoeUtils.ReadIntField(row, "Number", 0) <= 0)
                  || (DoeUtils.ReadIntField(row, "Status", -1) != 0))
              {
                sb.Append((string)row["Definition"]);
              }
            }
            table.SortDirection = saveSortDirection;
            // The joined text goes into the first row, which is where the Definition property
            // reads it.
            firstRow["Definition"] = sb.ToString();
          }
        }
        // The base handler runs after the first row has been rewritten, and before load-data mode
        // ends.
        base.QueryDone_EventHandler(sender, e);
        table.EndLoadData();
      }
    }

    /// <summary>
    /// "1" becomes the localized true text and any other value the localized false text; a
    /// DBNull value becomes propertyReadingError, which the nullable properties turn into null.
    /// </summary>
    private object ToLocalizedFlag(object value)
    {
      // A null value is treated like DBNull.
      if (value == null || value.Equals(DBNull.Value))
      {
        return propertyReadingError;
      }
      return value.ToString().Equals("1") ? localizedTrue : localizedFalse;
    }

#region Properties

    /// <summary>
    /// Like the other getters, it loads properties on first use. ProcID is read as a SqlInt32 and
    /// returned as its Value.
    /// </summary>
    public int ID {
      get {
        if (properties == null) getProperties();
        return ((System.Data.SqlTypes.SqlInt32)properties["ProcID"]).Value;
      }
    }

    public bool IsSystemObject {
      get {
        if (properties == null) getProperties();
        return ((string)properties["IsSystemObject"]).Equals(localizedTrue);
      }
    }

    public bool IsCLR {
      get {
        if (properties == null) getProperties();
        return ((string)properties["IsCLRObject"]).Equals(localizedTrue);
      }
    }

    public string AssemblyName {
      get {
        // Assembly details are read only on SqlServer 9 and later. Azure and older servers get an
        // empty string without loading anything.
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
    /// Returns null for propertyReadingError and false for N/A, so CLR procedures report false
    /// instead of null.
    /// </summary>
    public bool? AnsiNullsStatus
    {
      get { return ReadNullableFlag("AnsiNullsStatus"); }
    }

    public bool? QuotedIdentifierStatus
    {
      get { return ReadNullableFlag("QuotedIdentifierStatus"); }
    }

    public bool IsEncrypted {
      // True only when the flag is localizedTrue; a read error and N/A both give false.
      get { return ReadNullableFlag("IsEncrypted") == true; }
    }

    public bool ForReplication {
      get { return ReadNullableFlag("ForReplication") == true; }
    }

    public bool Recompile {
      get { return ReadNullableFlag("Recompile") == true; }
    }

    public int ExecutionContext {
      get {
        if (Connection.Version.Major >= 9)
        {
          if (properties == null) getProperties();
          // A missing or unconvertible value gives 0, the same default the handler used.
          return DoeUtils.ConvertToInt(properties["ExecutionContext"], 0);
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
          object value = properties["ExecutionContextPrincipal"];
          // Values that are not strings, such as DBNull, come back as an empty string.
          return value is string ? (string)value : string.Empty;
        }
        else
        {
          return string.Empty;
        }
      }
    }

    public string Definition {
      get {
        if (properties == null) getProperties();
        object value = properties["Definition"];
        return value is string ? (string)value : string.Empty;
      }
    }

    private bool? ReadNullableFlag(string column)
    {
      if (properties == null) getProperties();
      string val = (string)properties[column];
      // The read-error marker is checked before localizedNA. Anything that is neither localizedNA
      // nor localizedTrue, such as localizedFalse, gives false.
      if (val.Equals(propertyReadingError))
      {
        return null;
      }
      if (val.Equals(localizedNA))
      {
        return false;
      }
      return val.Equals(localizedTrue);
    }
#endregion

    public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
    {
      BasePropertyViewControl norlera = BasePropertyViewControl.CheckControl(trl, oldControl);
      // Both lists are cleared before the layout is built, so the control that is returned keeps
      // no earlier categories or fields.
      norlera.Categories.Clear();
      norlera.Fields.Clear();
      // Older SqlServer versions get no categories, only the emptied field list.
      if ((trl.Connection.Type == "SqlAzure") || (trl.Connection.Type == "SqlServer" && trl.Connection.Version.Major >= 9))
      {
        Quest.Toad.Grid.Vertical.VerticalGridCategory generalCategory = norlera.Categories.Add(Global.GetString(typeof(StoredProcPropertiesTrl), "General"));
        Quest.Toad.Grid.Vertical.VerticalGridCategory nonClrCategory = norlera.Categories.Add(Global.GetString(typeof(StoredProcPropertiesTrl), "Non-CLR"));
        Quest.Toad.Grid.Vertical.VerticalGridCategory clrCategory = norlera.Categories.Add(Global.GetString(typeof(StoredProcPropertiesTrl), "CLR specific"));

        // Fields not added below fall into General.
        norlera.DefaultCategory = generalCategory;
        norlera.Fields.Add("AnsiNullsStatus", nonClrCategory);
        norlera.Fields.Add("QuotedIdentifierStatus", nonClrCategory);
        norlera.Fields.Add("IsEncrypted", nonClrCategory);
        norlera.Fields.Add("ForReplication", nonClrCategory);
        norlera.Fields.Add("Recompile", nonClrCategory);
        norlera.Fields.Add("AssemblyName", clrCategory);
        norlera.Fields.Add("ClassName", clrCategory);
        norlera.Fields.Add("MethodName", clrCategory);
      }
      norlera.Trl = trl;
      return norlera;
    }

    public static void Init()
    {
      // The 9.0 query is given to the constructor, then the 8.0 query and the Azure 10.25 query
      // are added to the same Sql.
      storedProcPropertiesSql = new Sql(typeof(StoredProcPropertiesTrl), "StoredProcProperties", "Display Stored Procedure Properties",
        Query.StoredProcs.StoredProcProperties2005, "SqlServer", "9.0" );
      storedProcPropertiesSql.Add(Query.StoredProcs.StoredProcProperties2K, "SqlServer", "8.0");
      storedProcPropertiesSql.Add(Query.StoredProcs.AzureStoredProcProperties1_0, "SqlAzure", "10.25");
    }
  }
}
