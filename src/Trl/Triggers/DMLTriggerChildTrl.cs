/*
 * Holds a DML trigger's properties in settable fields and supplies its drop statement, its source
 * script and its tree images. The CLR-related values (IsCLR, AssemblyName, ClassName, MethodName)
 * return their stored value only on SQL Server connections at major version 9 or above; otherwise
 * they return false or empty. Source and RecreateSource delegate to a table or view trigger script
 * object chosen by ParentType. GetTrlLocation puts the database in Schema, the trigger in
 * DatabaseObject, the owner in Extra[1] and Extra[2], and the table in Extra[3]; GetDropSql reads
 * those same positions back.
 */
using System;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Norlera;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.Common;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Cache;
using Quest.Toad.Util;
using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Trl.Triggers
{
  public sealed class DMLTriggerChildTrl : BaseSqlTrl, ITrlType, ITrlObject, ITrlDrop, ITrlSource, ITrlImages
  {
    private string triggerName;
    private string assemblyName = string.Empty;
    private string className = string.Empty;
    private string methodName = string.Empty;
    private bool enabled;
    private string type;
    private ToadObjectType parentType;
    private bool insert;
    private bool update;
    private bool delete;
    private string script;
    private bool isEncrypted;
    private bool isCLR;
    private bool notForReplication;
    private int? executeAsPrincipalID;
    private string executeName;
    private bool ansiNull;
    private bool quotedIdentifier;

    /// <summary>
    /// TriggerName and the Name override read and write the same triggerName field.
    /// </summary>
    public string TriggerName { get { return triggerName; } set { triggerName = value; } }
    public bool Enabled { get { return enabled; } set { enabled = value; } }
    public string Type { get { return type; } set { type = value; } }
    public ToadObjectType ParentType { get { return parentType; } set { parentType = value; } }
    public bool Insert { get { return insert; } set { insert = value; } }
    public bool Update { get { return update; } set { update = value; } }
    public bool Delete { get { return delete; } set { delete = value; } }
    public string Script { get { return script; } set { script = value; } }
    public bool IsEncrypted { get { return isEncrypted; } set { isEncrypted = value; } }
    /// <summary>
    /// On Azure or on SQL Server before version 9, this reads false whatever was stored.
    /// </summary>
    public bool IsCLR { get { return this.Connection.Type == SQLServerConstants.STR_SqlServer && this.Connection.Version.Major >= 9 ? isCLR : false; } set { isCLR = value; } }
    public bool NotForReplication { get { return notForReplication; } set { notForReplication = value; } }
    public int? ExecuteAsPrincipalID { get { return executeAsPrincipalID; } set { executeAsPrincipalID = value; } }
    public string ExecuteName { get { return executeName; } set { executeName = value; } }
    public bool AnsiNull { get { return ansiNull; } set { ansiNull = value; } }
    public bool QuotedIdentifier { get { return quotedIdentifier; } set { quotedIdentifier = value; } }

    /// <summary>
    /// The stored CLR names are kept, but they are hidden behind an empty string unless the
    /// connection is SQL Server 9 or later.
    /// </summary>
    public string AssemblyName { get { return this.Connection.Type == SQLServerConstants.STR_SqlServer && this.Connection.Version.Major >= 9 ? assemblyName : string.Empty; } set { assemblyName = value; } }
    public string ClassName { get { return this.Connection.Type == SQLServerConstants.STR_SqlServer && this.Connection.Version.Major >= 9 ? className : string.Empty; } set { className = value; } }
    public string MethodName { get { return this.Connection.Type == SQLServerConstants.STR_SqlServer && this.Connection.Version.Major >= 9 ? methodName : string.Empty; } set { methodName = value; } }

    public override String Name { get { return triggerName; }
      set { triggerName = value; }
    }

    public DMLTriggerChildTrl(string trl, IConnection conn)
      : base(trl, conn)
    {
    }

    string ITrlDrop.GetDropSql(Object options)
    {
      // Each identifier is bracket-quoted with every ']' doubled; for example, owner "a]b" becomes
      // [a]]b].
      string dropSql = string.Format("DROP TRIGGER [{0}].[{1}];", Parser.Extra[1].Replace("]", "]]"), Parser.DatabaseObject.Replace("]", "]]"));
      // A USE prefix is produced only on SQL Server connections. There it defaults to on, and
      // options of type ScriptOptions may turn it off; options of any other type are ignored.
      Boolean useStatementEnabled = this.Connection.Type == SQLServerConstants.STR_SqlServer;
      SqlServer.Doe.Base.ScriptOptions scriptOptions = options as SqlServer.Doe.Base.ScriptOptions;
      if (useStatementEnabled && scriptOptions != null) { useStatementEnabled = scriptOptions.UseStatementEnabled; }

      string useString = null;
      if (useStatementEnabled)
      {
        // For example, database "Sales" gives "USE [Sales];\n" followed by the DROP TRIGGER
        // statement.
        useString = string.Format("USE [{0}];\n", Parser.Schema.Replace("]", "]]"));
        useString = useString + dropSql;
      }
      else
      {
        useString = dropSql;
      }

      return useString;
    }


		#region ITrlDrop Members

		public ITrl[] GetDropExtraTrls(Object options)
		{
			// No further objects need dropping with a trigger, so null is returned.
			return null;
		}

		#endregion

		#region ITrlSource Members

    public bool InSchema
    {
      get { return true; }
    }

    public string ParentDescription
    {
      get { return null; }
    }

    public string SubFolder
    {
      get { return null; }
    }

    public bool SystemObject
    {
      get { return false; }
    }

    public string FilterName
    {
      get { return this.Name; }
    }

    public string DisplayName
    {
      get { return this.Name; }
    }

    public string Source
    {
      get
      {
        // Source uses options derived from this object, while RecreateSource uses the shared
        // recreate option set; both go through GetScript.
        return GetScript(SqlServer.Doe.Base.ScriptOptions.GetScriptOptionsForSource(this));
      }
    }

    public string RecreateSource
    {
      get
      {
        return GetScript(SqlServer.Doe.Base.ScriptOptions.ScriptOptionsForRecreateSource);
      }
    }

    private string GetScript(SqlServer.Doe.Base.ScriptOptions scriptOptions)
    {
      BaseObjectScriptTrl objectScriptTrl = null;
      // Only Table and View parents have a script source; any other ParentType leaves
      // objectScriptTrl null, and the script comes back null.
      switch (this.ParentType)
      {
        case ToadObjectType.Table: objectScriptTrl = TableTriggerObjectScriptTrl.GetTableTriggerObjectScriptTrl(this.Location, this.Connection); break;
        case ToadObjectType.View: objectScriptTrl = Views.ViewTriggerObjectScriptTrl.GetViewTriggerObjectScriptTrl(this.Location, this.Connection); break;
      }
      string script = null;
      if (objectScriptTrl != null)
      script = objectScriptTrl.GetScript(scriptOptions);
      return script;
    }



		#endregion

		#region ITrlImages Members

    public int ImageIndex
    {
      // The selected image uses this same index, and StateImageIndex returns -1.
      get { return 113; }
    }

    public int SelectedImageIndex
    {
      get { return this.ImageIndex; }
    }

    public int StateImageIndex
    {
      get { return -1; }
    }

		#endregion

    public static string GetTrlLocation(IConnection iconnection, string databaseName, string owner, string tableName, string triggerName)
    {
      TrlParser trlParser = new TrlParser(iconnection.TypeTrl);
      trlParser.Type = "TRIGGER";
      trlParser.Schema = databaseName;
      trlParser.DatabaseObject = triggerName;
      // The owner fills both slot 1 and slot 2, which matches what GetDropSql reads from Extra[1].
      trlParser.Extra = new String[] { string.Empty, owner, owner, tableName };
      return trlParser.Trl;
    }

    public static DMLTriggerChildTrl GetTrl(IConnection iconnection, string databaseName, string owner, string tableName, string triggerName)
    {
        string location = GetTrlLocation(iconnection, databaseName, owner, tableName, triggerName);
        // The new object carries only its locator. Its property fields keep their defaults, such
        // as a null script and false flags, until a caller sets them.
        DMLTriggerChildTrl trl = new DMLTriggerChildTrl(location, iconnection);
        return trl;
    }
  }
}
