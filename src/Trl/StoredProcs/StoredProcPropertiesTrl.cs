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
    /// Filled by Init, which has to run before the first instance is constructed.
    /// </summary>
    private static Sql storedProcPropertiesSql;
    public StoredProcPropertiesTrl(string trl, IConnection conn):
      base(trl, conn, new ShowTrlCallback(CreateControl))
    {
      HelpFile = "TS20.chm"; HelpTopic = @"Stored_Procedures\Stored_Procs.htm";
      Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");

      Sql = storedProcPropertiesSql;
      Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
        new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject), 
        new System.Data.SqlClient.SqlParameter("@Owner", Parser.Extra[1])};
    }
    #endregion

    protected override void QueryDone_EventHandler(object sender, EventArgs e)
    {
      FastTable t = FastTable;
      // All the values are taken from row 0, so an empty result skips the formatting entirely.
      if ((t != null) && (t.Columns.Count > 0) && (t.Rows.Count > 0))
      {
        t.BeginLoadData();
        FastUtil.RenameCaption(t, "ProcID", Global.GetString(typeof(StoredProcPropertiesTrl), "ID"));
        FastUtil.RenameCaption(t, "Name", Global.GetString(typeof(StoredProcPropertiesTrl), "Name"));
        FastUtil.RenameCaption(t, "DateCreated", Global.GetString(typeof(StoredProcPropertiesTrl), "Creation date"));
        FastUtil.RenameCaption(t, "IsSystemObject", Global.GetString(typeof(StoredProcPropertiesTrl), "System stored procedure"));

        int nextPos = t.Columns.IndexOf("IsSystemObject");
        // IsCLRObject is a computed column that is inserted just after IsSystemObject. Servers
        // before version 9 have no CLR procedures, so it is hidden there.
        t.Columns.Insert(++nextPos, new FastColumn("IsCLRObject", typeof(string)));
        if (Connection.Version.Major >= 9) {
          FastUtil.RenameCaption(t, "IsCLRObject", Global.GetString(typeof(StoredProcPropertiesTrl), "CLR stored procedure"));
        } else {
          FastUtil.HideColumn(t, "IsCLRObject");
        }
        FastUtil.RenameCaption(t, "AnsiNullsStatus", Global.GetString(typeof(StoredProcPropertiesTrl), "Setting of ANSI_NULLS at creation time"));
        FastUtil.RenameCaption(t, "QuotedIdentifierStatus", Global.GetString(typeof(StoredProcPropertiesTrl), "Setting of QUOTED_IDENTIFIER at creation time"));
        FastUtil.RenameCaption(t, "IsEncrypted", Global.GetString(typeof(StoredProcPropertiesTrl), "Encrypted"));
        FastUtil.RenameCaption(t, "ForReplication", Global.GetString(typeof(StoredProcPropertiesTrl), "For replication"));
        FastUtil.RenameCaption(t, "Recompile", Global.GetString(typeof(StoredProcPropertiesTrl), "Recompile"));

        FastUtil.HideColumn(t, "ProcType");
        FastUtil.HideColumn(t, "Definition");

        if (Connection.Version.Major >= 9)
        {
          FastUtil.RenameCaption(t, "Schema", Global.GetString(typeof(StoredProcPropertiesTrl), "Schema"));
          FastUtil.RenameCaption(t, "DateModified", Global.GetString(typeof(StoredProcPropertiesTrl), "Modification date"));
          if (Connection.Type == "SqlServer") {
            FastUtil.RenameCaption(t, "AssemblyName", Global.GetString(typeof(StoredProcPropertiesTrl), "Assembly name"));
            FastUtil.RenameCaption(t, "ClassName", Global.GetString(typeof(StoredProcPropertiesTrl), "Assembly class"));
            FastUtil.RenameCaption(t, "MethodName", Global.GetString(typeof(StoredProcPropertiesTrl), "Method name"));
          }
          FastUtil.HideColumn(t, "ExecutionContext");
          FastUtil.RenameCaption(t, "ExecutionContextPrincipal", Global.GetString(typeof(StoredProcPropertiesTrl), "Execution context"));
        }
        else
        {
          FastUtil.RenameCaption(t, "Schema", Global.GetString(typeof(StoredProcPropertiesTrl), "Owner"));
          FastUtil.HideColumn(t, "SortColumn");
          FastUtil.HideColumn(t, "Number");
          FastUtil.HideColumn(t, "Status");
        }

        FastRow r = t.Rows[0] as FastRow;
        // The bit flags come back as the strings "1" or "0". They are replaced in place by
        // localized text, and the properties below compare against that text.
        bool isSystem = ((string)r["IsSystemObject"]).Equals("1");
        r["IsSystemObject"] = (isSystem ? localizedTrue : localizedFalse);
        bool isClr = Utils.CheckIfCLRType(((string)r["ProcType"]).Trim());
        r["IsCLRObject"] = isClr ? localizedTrue : localizedFalse;
        // The T-SQL settings do not apply to CLR procedures, so for those rows they are all set
        // to localizedNA.
        if (!isClr)
        {
          r["AnsiNullsStatus"] = ToLocalizedFlag(r["AnsiNullsStatus"]);
          r["QuotedIdentifierStatus"] = ToLocalizedFlag(r["QuotedIdentifierStatus"]);
          r["IsEncrypted"] = ToLocalizedFlag(r["IsEncrypted"]);
          r["ForReplication"] = ToLocalizedFlag(r["ForReplication"]);
          r["Recompile"] = ToLocalizedFlag(r["Recompile"]);
        }
        else
        {
          r["AnsiNullsStatus"] = r["QuotedIdentifierStatus"]
            = r["IsEncrypted"] = r["ForReplication"] = r["Recompile"] = localizedNA;
        }
        if (Connection.Version.Major >= 9)
        {
          // On SqlServer, the assembly fields of a non-CLR procedure become N/A. For a system CLR
          // procedure they become "Unavailable".
          if (Connection.Type == "SqlServer" && !isClr) {
            r["AssemblyName"] = r["ClassName"] = r["MethodName"] = localizedNA;
          } else if (isSystem && isClr) {
            r["AssemblyName"] = r["ClassName"] = r["MethodName"] = localizedNotAvailable;
          }

          // A missing ExecutionContext reads as 0, and then the principal from the query is kept.
          // 1 maps to CALLER and 2 maps to OWNER.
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
          // The encryption flag is localized above, so the comparison is against localizedTrue.
          if (((string)r["IsEncrypted"]).Equals(localizedTrue))
          {//if the source code is encrypted replace it with the empty string
            r["Definition"] = string.Empty;
          }
          else
          {
            // Before version 9 the definition arrives split over several rows. They are joined in
            // descending SortColumn order, and the caller's sort direction is restored afterwards.
            // Only the first row keeps the joined text.
            ListSortDirection saveSortDirection = t.SortDirection;
            t.SortDirection = ListSortDirection.Descending;
            t.SortColumn = t.Columns["SortColumn"];
            StringBuilder sb = new StringBuilder();
            foreach (FastRow row in t)
            {//concatenate the column 'Definition' to read the full definition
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
        // The base handler runs after every value has been localized, inside the same
        // BeginLoadData/EndLoadData pair.
        base.QueryDone_EventHandler(sender, e);
        t.EndLoadData();
      }
    }

    /// <summary>
    /// "1" becomes the localized true text and any other value the localized false text; a
    /// DBNull value becomes propertyReadingError, which the nullable properties turn into null.
    /// </summary>
    private object ToLocalizedFlag(object value)
    {
      if (value == null || value.Equals(DBNull.Value))
      {
        return propertyReadingError;
      }
      return value.ToString().Equals("1") ? localizedTrue : localizedFalse;
    }

#region Properties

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
      norlera.Categories.Clear();
      norlera.Fields.Clear();
      // Categories are only added for Azure and for SqlServer from version 9. Older servers get a
      // flat list of fields.
      if ((trl.Connection.Type == "SqlAzure") || (trl.Connection.Type == "SqlServer" && trl.Connection.Version.Major >= 9))
      {
        Quest.Toad.Grid.Vertical.VerticalGridCategory generalCategory = norlera.Categories.Add(Global.GetString(typeof(StoredProcPropertiesTrl), "General"));
        Quest.Toad.Grid.Vertical.VerticalGridCategory nonClrCategory = norlera.Categories.Add(Global.GetString(typeof(StoredProcPropertiesTrl), "Non-CLR"));
        Quest.Toad.Grid.Vertical.VerticalGridCategory clrCategory = norlera.Categories.Add(Global.GetString(typeof(StoredProcPropertiesTrl), "CLR specific"));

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
      storedProcPropertiesSql = new Sql(typeof(StoredProcPropertiesTrl), "StoredProcProperties", "Display Stored Procedure Properties",
        Query.StoredProcs.StoredProcProperties2005, "SqlServer", "9.0" );
      storedProcPropertiesSql.Add(Query.StoredProcs.StoredProcProperties2K, "SqlServer", "8.0");
      storedProcPropertiesSql.Add(Query.StoredProcs.AzureStoredProcProperties1_0, "SqlAzure", "10.25");
    }
  }
}
