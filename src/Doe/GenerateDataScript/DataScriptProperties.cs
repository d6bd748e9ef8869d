/*
 * Collects the databases named by the objects the form was opened on, lists the user tables in
 * those databases with a checked flag that survives reloads, and turns the checked tables into a
 * T-SQL data script with one INSERT per row. The constructor must set the connection before it
 * builds the options and reads the tables, because IsAzure depends on that connection.
 * StartScriptTask copies the checked records and then builds and delivers the script on a worker
 * thread. That thread writes each table's RowCount back onto the shared TableRecord objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.ExecuteEngine;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.GenerateDataScript
{
  /// <summary>
  /// What the data script covers and how it is built: the databases and their tables (the
  /// checked ones are scripted) and the script options. The script holds one INSERT per row of
  /// each checked table; it is built in the background and sent where the options say.
  /// </summary>
  public sealed class DataScriptProperties : BaseGlobalizedObject
  {
    #region Fields

    /// <summary>
    /// Starting capacity, in characters, of the builder that holds the whole script; the builder
    /// grows beyond it as needed.
    /// </summary>
    public const int InitialScriptLength = 4096;

    /// <summary>
    /// Both this and _itrl come from the first non-null trl passed to the constructor; when there
    /// is none they stay null, and LoadTables then reads nothing.
    /// </summary>
    private readonly IConnection _connection;
    private readonly ITrl _itrl;
    private readonly DataScriptOptions _dataScriptOptions;
    /// <summary>
    /// Databases in the order they are first seen, without duplicates; List.Contains compares
    /// case-sensitively.
    /// </summary>
    private readonly List<string> _databasesList = new List<string>();
    /// <summary>
    /// LoadTables rebuilds this list; the form edits the Checked flags, and StartScriptTask reads
    /// them.
    /// </summary>
    private readonly List<TableRecord> _tablesList = new List<TableRecord>();
    /// <summary>
    /// One instance is reused; its display text is refreshed on every get of
    /// DatabasesListBrowsable.
    /// </summary>
    private readonly EditorData _edDatabases = new EditorData();
    /// <summary>
    /// Tables the form was opened on; they start checked.
    /// </summary>
    private readonly List<string> _preselectedTables = new List<string>();

    #endregion

    #region Events

    /// <summary>
    /// Raised before the table list is read and after it has been read, so the form can show
    /// that it is busy.
    /// </summary>
    public event EventHandler UILock;
    /// <summary>
    /// LoadTables raises this in a finally block, so it still fires when reading a table list
    /// throws.
    /// </summary>
    public event EventHandler UIUnlock;

    #endregion

    #region Constructors

    /// <summary>
    /// The databases come from the objects the form was opened on: a database, or the database
    /// of a table (that table starts checked).
    /// </summary>
    public DataScriptProperties(TrlCollection trls)
    {
      DefaultVisible = true;
      DefaultEditable = true;

      foreach (ITrl trl in trls)
      {
        if (trl == null)
          continue;
        // Only the first non-null trl sets _itrl and the connection; later trls add only their
        // database and, for tables, their key.
        if (_itrl == null)
        {
          _itrl = trl;
          _connection = trl.Connection;
        }
        string database = trl.Parser.Schema;
        if (!string.IsNullOrEmpty(database) && !_databasesList.Contains(database))
          _databasesList.Add(database);
        // The key goes through GetKey, as the keys LoadTables builds from rows do, so they match
        // regardless of case.
        if (trl is TableTrl)
          _preselectedTables.Add(GetKey(database, trl.Parser.Extra[1], trl.Parser.DatabaseObject));
      }

      // Must come after the loop: IsAzure reads _connection, which is set only there.
      _dataScriptOptions = new DataScriptOptions(IsAzure, _connection);
      LoadTables();
    }

    #endregion

    #region Properties

    [Browsable(false)]
    public IConnection IConnection
    {
      get { return _connection; }
    }

    [Browsable(false)]
    public Boolean IsAzure
    {
      get { return _connection != null && Quest.Toad.SqlServer.Common.Utils.IsAzure(_connection); }
    }

    [Browsable(false)]
    public DataScriptOptions DataScriptOptions
    {
      get { return _dataScriptOptions; }
    }

    [Browsable(false)]
    public List<string> DatabasesList
    {
      get { return _databasesList; }
    }

    [Browsable(false)]
    public List<TableRecord> TablesList
    {
      get { return _tablesList; }
    }

    [PropertyOrder(5)]
    [GlobalizedCategory(" Databases")]
    [GlobalizedName("Databases list")]
    [Editor(typeof(DatabasesEnrolmentEditor), typeof(UITypeEditor))]
    public EditorData DatabasesListBrowsable
    {
      // The list is edited through DatabasesEnrolmentEditor; assignments are ignored.
      get
      {
        // For example, databases "Sales" and "HR" show as "Sales, HR".
        _edDatabases.ToStringValue = string.Join(", ", _databasesList.ToArray());
        return _edDatabases;
      }
      set { }
    }

    #endregion

    #region Table list

    /// <summary>
    /// The key is lower-cased with invariant rules, so ("Sales", "dbo", "Orders") becomes
    /// "sales.dbo.orders" and lookups ignore case.
    /// </summary>
    private static string GetKey(string database, string owner, string name)
    {
      return string.Format("{0}.{1}.{2}", database, owner, name).ToLowerInvariant();
    }

    /// <summary>
    /// Called after the database list changed: tells the listeners and reads the tables again.
    /// </summary>
    public void NotifyAboutChanges()
    {
      // The tables are reloaded first, so listeners told of the change see the new list.
      LoadTables();
      OnPropertiesUpdated(this, null);
    }

    /// <summary>
    /// Reads the user tables of every listed database. Tables checked before stay checked.
    /// </summary>
    private void LoadTables()
    {
      // With no connection, the list stays as it is and neither UILock nor UIUnlock is raised.
      if (_connection == null)
        return;

      if (UILock != null)
        UILock(this, EventArgs.Empty);
      try
      {
        // Saves each table's checked state by key before the list is cleared; tables in databases
        // no longer listed simply drop out.
        Dictionary<string, bool> checkedBefore = new Dictionary<string, bool>();
        foreach (TableRecord record in _tablesList)
          checkedBefore[GetKey(record.ObjectDatabase, record.ObjectOwner, record.ObjectName)] = record.Checked;
        _tablesList.Clear();

        foreach (string database in _databasesList)
        {
          TableListTrl tableListTrl = TableListTrl.GetTableListTrl(_connection, database);
          foreach (FastData.FastRow row in tableListTrl.FastTable.Rows)
          {
            // Only user tables; an empty type counts as a user table.
            string type = Convert.ToString(row.ReadField("Type"));
            // Only the first letter is compared, ignoring case, so "U" and "USER_TABLE" are kept
            // and "V" is skipped.
            if (!string.IsNullOrEmpty(type) && string.Compare(type.Substring(0, 1), "U", StringComparison.OrdinalIgnoreCase) != 0)
              continue;

            string owner = Convert.ToString(row.ReadField("Owner"));
            string name = Convert.ToString(row.ReadField("Name"));
            string key = GetKey(database, owner, name);
            bool bChecked;
            // An earlier state wins over preselection, so a preselected table the user unchecked
            // stays unchecked after a reload.
            if (!checkedBefore.TryGetValue(key, out bChecked))
              bChecked = _preselectedTables.Contains(key);

            TableRecord record = new TableRecord(database, owner, name, bChecked);
            // Every row of one database gets the same image index, taken from that database's
            // table list trl.
            record.ImageIndex = tableListTrl.ImageIndex;
            _tablesList.Add(record);
          }
        }
      }
      finally
      {
        if (UIUnlock != null)
          UIUnlock(this, EventArgs.Empty);
      }
    }

    #endregion

    #region Script

    /// <summary>
    /// Builds the script in the background and then opens it in an editor, writes it to the
    /// file, or runs it, as ScriptAction says. Errors are reported on the UI thread.
    /// </summary>
    public void StartScriptTask()
    {
      // The checked records are copied into a new list on the calling thread, so later changes to
      // the check boxes do not affect this run.
      List<TableRecord> tables = _tablesList.FindAll(delegate(TableRecord record) { return record.Checked; });
      Thread thread = new Thread(delegate()
      {
        try
        {
          DeliverScript(GetScript(tables));
        }
        catch (Exception ex)
        {
          // Errors from building the script or delivering it, such as a failed file write, are
          // passed to the notification manager through Global.BeginInvoke.
          Global.BeginInvoke(new Action<Exception>(delegate(Exception exPar) { NotificationManager.Exception(this, exPar); }), ex);
        }
      });
      thread.Name = "Generate data script";
      thread.IsBackground = true;
      thread.Start();
    }

    private void DeliverScript(string script)
    {
      // The file write and the default case, which opens the editor, run on the worker thread;
      // only Execute is passed through Global.BeginInvoke.
      switch (_dataScriptOptions.ScriptAction)
      {
        case EnumScriptAction.WriteToFile:
          File.WriteAllText(_dataScriptOptions.FileName, script, _dataScriptOptions.ScriptFileEncodingForScript);
          break;
        case EnumScriptAction.Execute:
          Global.BeginInvoke(new Action<string>(delegate(string scriptPar)
          {
            ScriptInfo scriptInfo = new ScriptInfo();
            NotificationInfo notificationInfo = new NotificationInfo(ObjectActivity.None, _itrl);
            notificationInfo.Append(scriptPar);
            scriptInfo.NotificationInfo.Add(notificationInfo);
            // Runs the script on the connection of the first trl and shows the localized success
            // message.
            ExecuteEngineHelper.ExecuteScript(scriptInfo, _connection, Global.GetString(typeof(DataScriptProperties), "The data script has been executed successfully."));
          }), script);
          break;
        default:
          ScriptUtils.OpenScriptInEditor(script, _itrl);
          break;
      }
    }

    /// <summary>
    /// The whole data script for the given tables, grouped by database.
    /// </summary>
    public string GetScript(IList<TableRecord> tables)
    {
      StringBuilder sb = new StringBuilder(InitialScriptLength);
      // A USE line is written only when the database differs from the previous table's. The tables
      // arrive grouped by database, as LoadTables adds them, so a.t1, a.t2, b.t1 gives USE [a],
      // t1, t2, USE [b], t1. On Azure no USE line is written.
      string currentDatabase = null;
      foreach (TableRecord record in tables)
      {
        if (_dataScriptOptions.UseStatementEnabled && !IsAzure && record.ObjectDatabase != currentDatabase)
        {
          sb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(record.ObjectDatabase)).AppendLine();
          AppendBatchSeparator(sb);
          currentDatabase = record.ObjectDatabase;
        }
        GetScriptTable(record, sb);
      }
      return sb.ToString();
    }

    private void AppendBatchSeparator(StringBuilder sb)
    {
      if (_dataScriptOptions.BatchSeparatorEnabled)
        sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);
    }

    private string TableName(TableRecord record)
    {
      // The INSERT target has no database part: [dbo].[Orders] when qualified, [Orders] otherwise.
      // It therefore lands in the current database, which is the one the USE line chose.
      return _dataScriptOptions.SchemaQualifyEnabled
        ? DoeUtils.EncloseInSquareBrackets(record.ObjectOwner, record.ObjectName)
        : DoeUtils.EncloseInSquareBrackets(record.ObjectName);
    }

    /// <summary>
    /// Optionally the table's DDL, then the table's rows as INSERT statements, wrapped in the
    /// trigger, constraint, identity and transaction statements the options ask for.
    /// </summary>
    private void GetScriptTable(TableRecord record, StringBuilder sb)
    {
      string tableName = TableName(record);
      // The SELECT uses the three-part name, so reading works whatever database is current.
      string sourceName = DoeUtils.EncloseInSquareBrackets(record.ObjectDatabase, record.ObjectOwner, record.ObjectName);

      if (_dataScriptOptions.HeadersEnabled)
      {
        sb.AppendLine("-- ----------------------------------------------------------------");
        sb.AppendFormat("-- {0} {1}", Global.GetString(typeof(DataScriptProperties), "Data for table"), DoeUtils.EncloseInSquareBrackets(record.ObjectOwner, record.ObjectName)).AppendLine();
        sb.AppendLine("-- ----------------------------------------------------------------");
      }

      if (_dataScriptOptions.ScriptTables)
        sb.AppendLine(GetTableDdl(record));

      // The TOP count is formatted with the invariant culture, so its digits never carry group
      // separators.
      string select = _dataScriptOptions.LimitData
        ? string.Format(CultureInfo.InvariantCulture, "SELECT TOP ({0}) * FROM {1}", _dataScriptOptions.NumberRecordsScripted, sourceName)
        : string.Format("SELECT * FROM {0}", sourceName);

      StringBuilder sbRows = new StringBuilder();
      bool hasIdentity = false;
      long rowCount = 0;
      // The rows are built into sbRows first; the opening statements are written only after the
      // schema has shown whether an identity column is scripted.
      using (IDataReader reader = _connection.Query(select))
      {
        List<int> columns = new List<int>();
        StringBuilder sbColumns = new StringBuilder();
        DataTable schema = reader.GetSchemaTable();
        for (int i = 0; i < reader.FieldCount; i++)
        {
          DataRow column = schema != null ? schema.Rows[i] : null;
          // Each flag is false unless the schema table has the column and its value is a boolean
          // true.
          bool isIdentity = column != null && schema.Columns.Contains("IsIdentity") && column["IsIdentity"] is bool && (bool)column["IsIdentity"];
          bool isRowVersion = column != null && schema.Columns.Contains("IsRowVersion") && column["IsRowVersion"] is bool && (bool)column["IsRowVersion"];
          bool isReadOnly = column != null && schema.Columns.Contains("IsReadOnly") && column["IsReadOnly"] is bool && (bool)column["IsReadOnly"];
          // Row versions and computed columns take no values; identity values only when asked.
          if (isRowVersion || (isReadOnly && !isIdentity) || (isIdentity && !_dataScriptOptions.ScriptIdentity))
            continue;
          hasIdentity |= isIdentity;
          if (sbColumns.Length > 0)
            sbColumns.Append(", ");
          sbColumns.Append(DoeUtils.EncloseInSquareBrackets(reader.GetName(i)));
          columns.Add(i);
        }

        string insert = string.Format("INSERT INTO {0} ({1}) VALUES (", tableName, sbColumns);
        // Math.Max keeps the modulus at least 1, so a value of zero or less gives one row per
        // transaction. With 100, a COMMIT and BEGIN pair goes before rows 101, 201 and so on.
        int perTransaction = Math.Max(1, _dataScriptOptions.NumberRecordsPerTransaction);
        while (reader.Read())
        {
          // The rowCount > 0 test keeps an empty transaction from being committed before the first
          // row.
          if (_dataScriptOptions.UseTransactions && rowCount > 0 && rowCount % perTransaction == 0)
          {
            sbRows.AppendLine("COMMIT TRANSACTION;");
            sbRows.AppendLine("BEGIN TRANSACTION;");
          }
          sbRows.Append(insert);
          for (int i = 0; i < columns.Count; i++)
          {
            if (i > 0)
              sbRows.Append(", ");
            // columns maps each scripted position to the reader's ordinal, skipping the excluded
            // columns.
            sbRows.Append(GetLiteral(reader.GetValue(columns[i])));
          }
          sbRows.AppendLine(");");
          rowCount++;
        }
      }
      // This is set on the worker thread when the script is built by StartScriptTask.
      record.RowCount = rowCount;

      // The opening statements are triggers, constraints, identity insert, then the transaction;
      // the closing ones undo them in reverse order.
      if (_dataScriptOptions.DisableTriggers)
        sb.AppendFormat("ALTER TABLE {0} DISABLE TRIGGER ALL;", tableName).AppendLine();
      if (_dataScriptOptions.DisableConstraints)
        sb.AppendFormat("ALTER TABLE {0} NOCHECK CONSTRAINT ALL;", tableName).AppendLine();
      if (hasIdentity)
        sb.AppendFormat("SET IDENTITY_INSERT {0} ON;", tableName).AppendLine();
      if (_dataScriptOptions.UseTransactions)
        sb.AppendLine("BEGIN TRANSACTION;");

      sb.Append(sbRows.ToString());

      if (_dataScriptOptions.UseTransactions)
        sb.AppendLine("COMMIT TRANSACTION;");
      if (hasIdentity)
        sb.AppendFormat("SET IDENTITY_INSERT {0} OFF;", tableName).AppendLine();
      // WITH CHECK re-validates the rows already in the table when the constraints are enabled
      // again.
      if (_dataScriptOptions.DisableConstraints)
        sb.AppendFormat("ALTER TABLE {0} WITH CHECK CHECK CONSTRAINT ALL;", tableName).AppendLine();
      if (_dataScriptOptions.DisableTriggers)
        sb.AppendFormat("ALTER TABLE {0} ENABLE TRIGGER ALL;", tableName).AppendLine();
      // Each table's block ends with the batch separator when that option is on.
      AppendBatchSeparator(sb);
      sb.AppendLine();
    }

    /// <summary>
    /// The table's DDL script. Kept apart so the script classes are loaded only when tables are
    /// scripted (a runtime without their base assemblies then still scripts the data).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTableDdl(TableRecord record)
    {
      // The DDL comes from the table's object script trl; an asynchronous trl is loaded with the
      // options before GetScript is called.
      string location = TableTrl.GetTableTrlLocation(_connection, record.ObjectDatabase, record.ObjectOwner, record.ObjectName);
      BaseObjectScriptTrl osTrl = TableObjectScriptTrl.GetTableObjectScriptTrl(location, _connection);
      ScriptOptions scriptOptions = _dataScriptOptions.TableDDLScriptOptions.GetScriptOptions(osTrl);
      if (osTrl is ITrlSourceAsynchronous)
        osTrl.StartLoadObjects(false, scriptOptions, true);
      return osTrl.GetScript(scriptOptions);
    }

    /// <summary>
    /// The T-SQL literal of a column value.
    /// </summary>
    private static string GetLiteral(object value)
    {
      // A plain null and a database null both become NULL.
      if (value == null || value is DBNull)
        return "NULL";
      if (value is string)
        return DoeUtils.EncloseInScriptString((string)value);
      if (value is bool)
        return (bool)value ? "1" : "0";
      if (value is byte[])
      {
        byte[] bytes = (byte[])value;
        // Each byte becomes two hex digits, so {0x0A, 0xFF} gives 0x0AFF and an empty array gives
        // 0x.
        StringBuilder sb = new StringBuilder("0x", 2 + bytes.Length * 2);
        foreach (byte b in bytes)
          sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
        return sb.ToString();
      }
      if (value is DateTime)
        return "'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
      if (value is DateTimeOffset)
        return "'" + ((DateTimeOffset)value).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture) + "'";
      if (value is TimeSpan)
        return "'" + ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture) + "'";
      if (value is Guid)
        return "'" + value.ToString() + "'";
      // Numbers are formatted with the invariant culture, so 1234.5m gives 1234.5 whatever the UI
      // culture. DateTime, DateTimeOffset, TimeSpan and Guid also format this way, so they are
      // handled above.
      if (value is IFormattable)
        return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
      // Any other value becomes its ToString text as a quoted script string.
      return DoeUtils.EncloseInScriptString(value.ToString());
    }

    #endregion
  }
}
