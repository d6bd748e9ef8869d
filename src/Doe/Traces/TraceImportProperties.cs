/*
 * Holds the settings for importing a trace file into a destination table, for editing in a
 * property grid. The table's server, database, schema and name all live in one TableId value, and
 * each setter copies it, changes one field and stores it back. The fields form a cascade: changing
 * the server clears the database and schema lists, changing the database clears the schema list
 * and checks the schema name, and changing the schema reloads the tables. The choice lists load
 * lazily through TraceImportSqlObject on first read. The SQL Profiler settings are shown only when
 * UseSqlProfiler is set, and their login fields are editable only under SQL Server authentication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;

using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Exceptions;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Util;

using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Traces
{
  /// <summary>
  /// Each RelatedPropertiesPair links a value property to its list property through the name
  /// constants below, so renaming a property means updating its constant as well.
  /// </summary>
  [RelatedPropertiesPair(AuthenticationTypeSqlProfiler_PropertyName, AuthenticationTypeSqlProfilerItems_PropertyName)]
  [RelatedPropertiesPair(NumberRolloverFiles_PropertyName, NumberRolloverFilesItems_PropertyName)]
  [RelatedPropertiesPair(TableServerName_PropertyName, TableServerNameItems_PropertyName)]
  [RelatedPropertiesPair(TableDatabaseName_PropertyName, TableDatabaseNameItems_PropertyName)]
  [RelatedPropertiesPair(TableName_PropertyName, TableNameItems_PropertyName)]
  public sealed class TraceImportProperties : BaseSqlObjectProperties, IValueEditing
  {
    public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

    /// <summary>
    /// The Trl is stored before anything else because the IsProcessedServer setter and the list
    /// loaders read Trl.Connection.
    /// </summary>
    public TraceImportProperties( ITrl itrl )
    {
      this.Trl = itrl;
      this.DefaultEditable = true;
      this.DefaultVisible = true;
    }

    [Browsable(false)]
    public EnumActionType ActionType
    {
      [DebuggerStepThrough]
      get { return _enumActionType; }
      [DebuggerStepThrough]
      set { _enumActionType = value; }
    }
    /// <summary>
    /// New instances start with the CreateLike action.
    /// </summary>
    EnumActionType _enumActionType = EnumActionType.CreateLike;

    [Browsable(false)]
    public DBObjectIDStruct TableId
    {
      [DebuggerStepThrough]
      get { return _tableId; }
      [DebuggerStepThrough]
      set { _tableId = value; }
    }
    /// <summary>
    /// Starts as DBObjectIDStruct.Empty. TableServerName, TableDatabaseName, TableSchemaName and
    /// TableName read from and write to this value.
    /// </summary>
    DBObjectIDStruct _tableId = DBObjectIDStruct.Empty;

    #region Trace file
    public const string FileName_PropertyName = "FileName";
    /// <summary>
    /// Path to SQL Trace File which shoud be opened
    /// </summary>
    [GlobalizedCategory(" General"), PropertyOrder(10), GlobalizedName("Trace file")]
    [ReadOnly(true)]
    public string FileName
    {
      [DebuggerStepThrough]
      get { return _sFileNameSqlProfiler; }
      [DebuggerStepThrough]
      set { _sFileNameSqlProfiler = value; }
    }
    private string _sFileNameSqlProfiler;
    #endregion Trace file

    #region Number of files
    /// <summary>
    /// ROLLOVER_FILE_COUNT
    /// </summary>
    public const string NumberRolloverFiles_PropertyName = "NumberRolloverFiles";
    public const string NumberRolloverFilesItems_PropertyName = "NumberRolloverFilesItems";
    /// <summary>
    /// Stays null until NumberRolloverFilesItems is first read.
    /// </summary>
    private IList<string> _ilstNumberRolloverFilesItems;

    [GlobalizedCategory(" General"), PropertyOrder(20), GlobalizedName("Number of files")]
    [TypeConverter(typeof(EditCollectionStringConverterWDefault))]
    public string NumberRolloverFiles
    {
      [DebuggerStepThrough]
      get { return _sNumberRolloverFiles; }
      [DebuggerStepThrough]
      set { _sNumberRolloverFiles = value; }
    }
    /// <summary>
    /// ConstStrings.Default is also the first entry in the list and a value the validator leaves
    /// unchanged.
    /// </summary>
    private string _sNumberRolloverFiles = ConstStrings.Default;

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable(false)]
    public IList<string> NumberRolloverFilesItems
    {
      get
      {
        // Built on first read as the default entry followed by "1" to "4". Setting the property to
        // null makes the next read build the list again.
        if (_ilstNumberRolloverFilesItems == null)
        {
          _ilstNumberRolloverFilesItems = new List<string>( new[] { ConstStrings.Default, "1", "2", "3", "4" } );
        }
        return _ilstNumberRolloverFilesItems;
      }
      [DebuggerStepThrough]
      set
      {
        _ilstNumberRolloverFilesItems = value;
      }
    }
    #endregion Number of files

    /// <summary>
    /// Is "(current server)" button checked
    /// </summary>
    [GlobalizedCategory(" Server"), PropertyOrder(23), GlobalizedName("Use Current Server")]
    public bool IsProcessedServer
    {
      [DebuggerStepThrough]
      get { return _bIsProcessedServer; }

      // Does nothing unless the value actually changes. On true, the server becomes the full
      // instance name of the current connection; the explicit cast throws if ConnectOptions is
      // some other type. On false, the server is cleared. Either way the server setter drops the
      // database and schema lists, so CoerceDatabaseName then checks against a freshly loaded
      // list.
      set
      {
        if (_bIsProcessedServer != value)
        {
          _bIsProcessedServer = value;
          if (_bIsProcessedServer)
          {
            this.TableServerName = ( ( SqlServerConnectMediator ) Trl.Connection.ConnectOptions ).FullInstanceName;
          }
          else
          {
            this.TableServerName = string.Empty;
          }
                    
          CoerceDatabaseName();
          OnPropertiesUpdated();
        }
      }
    }
    /// <summary>
    /// Starts true, so TableServerName is hidden until the user unchecks it.
    /// </summary>
    private bool _bIsProcessedServer = true;

    #region Server
    /// <summary>
    /// Name of Server where the TABLE is
    /// </summary>
    public const string TableServerName_PropertyName = "TableServerName";
    public const string TableServerNameItems_PropertyName = "TableServerNameItems";

    [GlobalizedCategory(" Server"), PropertyOrder(26), GlobalizedName("Server")]
    [TypeConverter( typeof( EditCollectionStringConverter ) )]
    public string TableServerName
    {
      get
      {
        return this.TableId.ServerName;
      }

      set
      {
        // The change and the list clearing happen only when the new name differs, which keeps
        // cached lists intact when the same server is assigned again.
        DBObjectIDStruct idStruct = this.TableId;
        if( idStruct.ServerName != value )
        {
          idStruct.ServerName = value;
          this.TableId = idStruct;

          // Clearing these lists makes their getters reload them on the next read, but only while
          // IsProcessedServer is true.
          this.TableDatabaseNameItems = null;
          this.TableSchemaNameItems = null;

          OnPropertiesUpdated();
        }
      }
    }

    /// <summary>
    /// The lazy load in the getter runs only when IsProcessedServer is false, the opposite of the
    /// database and schema lists.
    /// </summary>
    List<string> _lstTableServerNameItems;
    [Browsable( false )]
    public List<string> TableServerNameItems
    {
      get
      {
        if( ( _lstTableServerNameItems == null ) && ( !IsProcessedServer ) )
        {
          // Returns whatever the loader left in the field, so the result can still be null.
          TraceImportSqlObject.LoadTableServers( this, Trl.Connection );
        }

        return _lstTableServerNameItems;
      }
      [DebuggerStepThrough]
      set
      {
        _lstTableServerNameItems = value;
      }
    }
    #endregion Server

    #region Database
    /// <summary>
    /// Name of Database where the TABLE is
    /// </summary>
    public const string TableDatabaseName_PropertyName = "TableDatabaseName";
    public const string TableDatabaseNameItems_PropertyName = "TableDatabaseNameItems";

    [GlobalizedCategory(" Table"), PropertyOrder(30), GlobalizedName("Database")]
    [TypeConverter( typeof( EditCollectionStringConverter ) )]
    public string TableDatabaseName
    {
      get
      {
        return this.TableId.DatabaseName;
      }

      set
      {
        // After the database changes, the schema list is dropped and listeners are notified.
        // CoerceSchemaName then reads the schema list again, which reloads it, and either clears a
        // schema that no longer exists or loads the tables.
        DBObjectIDStruct idStruct = this.TableId;
        if( idStruct.DatabaseName != value )
        {
          idStruct.DatabaseName = value;
          this.TableId = idStruct;

          this.TableSchemaNameItems = null;

          OnPropertiesUpdated();

          CoerceSchemaName();
        }
      }
    }

    IList<string> _ilstTableDatabaseNameItems;
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public IList<string> TableDatabaseNameItems
    {
      get
      {
        // While IsProcessedServer is false, the list stays null. CoerceDatabaseName treats a null
        // list as nothing to check against.
        if( ( _ilstTableDatabaseNameItems == null ) && ( IsProcessedServer ) )
        {
          TraceImportSqlObject.LoadTableDatabases( this, Trl.Connection );
        }

        return _ilstTableDatabaseNameItems;
      }
      [DebuggerStepThrough]
      set
      {
        _ilstTableDatabaseNameItems = value;
      }
    }
    #endregion Database

    #region Schema
    /// <summary>
    /// Name of Database Schema where the TABLE is
    /// </summary>
    public const string TableSchemaName_PropertyName = "TableSchemaName";
    public const string TableSchemaNameItems_PropertyName = "TableSchemaNameItems";

    /// <summary>
    /// Read-only in the grid, so this value changes only through code such as CoerceSchemaName.
    /// </summary>
    [ReadOnly( true )]
    [GlobalizedCategory(" Table"), PropertyOrder(40), GlobalizedName("Schema or Owner")]
    public string TableSchemaName
    {
      get
      {
        return this.TableId.SchemaName;
      }

      set
      {
        DBObjectIDStruct idStruct = this.TableId;
        if( idStruct.SchemaName != value )
        {
          idStruct.SchemaName = value;
          this.TableId = idStruct;

          // The table list is reloaded right away on a schema change, not lazily. It happens
          // before the notification, so listeners see the new tables.
          TraceImportSqlObject.LoadTables( this, Trl.Connection );
          OnPropertiesUpdated();
        }
      }
    }

    IList<string> _ilstTableSchemaNameItems;
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public IList<string> TableSchemaNameItems
    {
      get
      {
        // Loads only for the current server, like TableDatabaseNameItems.
        if( ( _ilstTableSchemaNameItems == null ) && ( IsProcessedServer ) )
        {
          TraceImportSqlObject.LoadTableSchemas( this, Trl.Connection );
        }

        return _ilstTableSchemaNameItems;
      }
      [DebuggerStepThrough]
      set
      {
        _ilstTableSchemaNameItems = value;
      }
    }
    #endregion Schema

    #region TableName and Items
    /// <summary>
    /// Name of the destination TABLE
    /// </summary>
    public const string TableName_PropertyName = "TableName";
    public const string TableNameItems_PropertyName = "TableNameItems";
    IList<string> _ilstTableNameItems;

    [TypeConverter( typeof( EditCollectionStringConverter ) )]
    [GlobalizedCategory(" Table"), PropertyOrder(50), GlobalizedName("Table")]
    public string TableName
    {
      get
      {
        return this.TableId.ObjectName;
      }

      set
      {
        DBObjectIDStruct idStruct = this.TableId;
        if( idStruct.ObjectName != value )
        {
          idStruct.ObjectName = value;
          this.TableId = idStruct;

          OnPropertiesUpdated();
        }
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public IList<string> TableNameItems
    {
      get
      {
        // Unlike the other table lists, this one loads whenever it is null, whatever
        // IsProcessedServer is.
        if( _ilstTableNameItems == null )
        {
          TraceImportSqlObject.LoadTables( this, Trl.Connection );
        }

        return _ilstTableNameItems;
      }
      [DebuggerStepThrough]
      set
      {
        _ilstTableNameItems = value;
      }
    }

    [Browsable(false)]
    public bool IsTableExistent
    {
      [DebuggerStepThrough]
      get { return _bIsTableExistent; }
      [DebuggerStepThrough]
      set { _bIsTableExistent = value; }
    }
    /// <summary>
    /// CalculateEditable reads this flag: when the table already exists, the identity column and
    /// description cannot be edited.
    /// </summary>
    private bool _bIsTableExistent;
    #endregion TableName table destination

    public const string UseIdentityColumn_PropertyName = "UseIdentityColumn";

    [GlobalizedName("Generate identity column"), PropertyOrder(60), GlobalizedCategory(" Table")]
    public bool UseIdentityColumn
    {
      [DebuggerStepThrough]
      get { return _bUseIdentityColumn; }
      [DebuggerStepThrough]
      set { _bUseIdentityColumn = value; }
    }
    private bool _bUseIdentityColumn;

    public const string TableDescription_PropertyName = "TableDescription";

    [GlobalizedName("Description"), PropertyOrder(70), GlobalizedCategory(" Table")]
    public string TableDescription
    {
      [DebuggerStepThrough]
      get { return _sTableDescription; }
      [DebuggerStepThrough]
      set { _sTableDescription = value; }
    }
    private string _sTableDescription;

    [Browsable( false )]
    public string WhereClauseText
    {
      [DebuggerStepThrough]
      get { return _sWhereClauseText; }
      [DebuggerStepThrough]
      set { _sWhereClauseText = value; }
    }
    private string _sWhereClauseText;

    #region SQLProfiler

    public const string UseSqlProfiler_PropertyName = "UseSqlProfiler";

        [GlobalizedName( "Launch SQL Profiler on the table" ), GlobalizedCategory("SQL Profiler"), PropertyOrder(100)]
    public bool UseSqlProfiler
    {
      [DebuggerStepThrough]
      get { return _bUseSqlProfiler; }
      [DebuggerStepThrough]
      set
      {
        // Unlike the other notifying setters, this one has no equality check, so it notifies on
        // every assignment, even of the same value.
        _bUseSqlProfiler = value;
        OnPropertiesUpdated();
      }
    }
    private bool _bUseSqlProfiler;

    public const string ServerNameSqlProfiler_PropertyName = "ServerNameSqlProfiler";

    /// <summary>
    /// Name of server where the SQL is located
    /// </summary>
    [GlobalizedName("Server name"), PropertyOrder(110), GlobalizedCategory("SQL Profiler")]
    public string ServerNameSqlProfiler
    {
      [DebuggerStepThrough]
      get { return _sServerNameSqlProfiler; }
      [DebuggerStepThrough]
      set { _sServerNameSqlProfiler = value; }
    }
    private string _sServerNameSqlProfiler;

    public const string AuthenticationTypeSqlProfiler_PropertyName = "AuthenticationTypeSqlProfiler";
    public const string AuthenticationTypeSqlProfilerItems_PropertyName = "AuthenticationTypeSqlProfilerItems";
    /// <summary>
    /// Lazily filled with the two supported authentication types.
    /// </summary>
    private IList<EnumAuthenticationType> _ilstAuthenticationTypeSqlProfilerItems;
    /// <summary>
    /// Authentification type
    /// </summary>
            [GlobalizedCategory("SQL Profiler"), GlobalizedName("Authentication type"), PropertyOrder(120)]
    [TypeConverter( typeof( EnumCustomConverter ) )]
    public EnumAuthenticationType AuthenticationTypeSqlProfiler
    {
      [DebuggerStepThrough]
      get { return _enumAuthenticationTypeSqlProfiler; }
      set
      {
        if ( _enumAuthenticationTypeSqlProfiler != value )
        {
          _enumAuthenticationTypeSqlProfiler = value;
          // Notifies through the overload with a sender and null arguments, and only when the type
          // actually changes.
          OnPropertiesUpdated(this, null);
        }
      }
    }
    private EnumAuthenticationType _enumAuthenticationTypeSqlProfiler = EnumAuthenticationType.WinAuthType;

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable(false)]
    public IList<EnumAuthenticationType> AuthenticationTypeSqlProfilerItems
    {
      get
      {
        if (_ilstAuthenticationTypeSqlProfilerItems == null)
        {
          // A fixed-size array backs the list, so calling Add or Remove on it throws
          // NotSupportedException. There is no setter, so these two entries are the only choices.
          _ilstAuthenticationTypeSqlProfilerItems = new[] { EnumAuthenticationType.WinAuthType,
                                                     EnumAuthenticationType.SqlServerAuthType,
                                                   };
        }
        return _ilstAuthenticationTypeSqlProfilerItems;
      }
    }

    public const string LoginNameSqlProfiler_PropertyName = "LoginNameSqlProfiler";

    /// <summary>
    /// Name of sql server Login
    /// </summary>
        [PropertyOrder(130), GlobalizedName("Login name"), GlobalizedCategory("SQL Profiler")]
    public string LoginNameSqlProfiler
    {
      [DebuggerStepThrough]
      get { return _sLoginNameSqlProfiler; }
      [DebuggerStepThrough]
      set { _sLoginNameSqlProfiler = value; }
    }
    private string _sLoginNameSqlProfiler;

    public const string PasswordSqlProfiler_PropertyName = "PasswordSqlProfiler";

    /// <summary>
    /// Сurrent sql server password
    /// </summary>
        [PropertyOrder(140), GlobalizedName("Password"), PasswordPropertyText(true), GlobalizedCategory("SQL Profiler")]
    public string PasswordSqlProfiler
    {
      [DebuggerStepThrough]
      get { return _sPasswordSqlProfiler; }
      set
      {
        if ( _sPasswordSqlProfiler != value )
        {
          // The first change to either password field empties the other one. The shared flag is
          // cleared before the nested assignment, so the other setter skips this branch and does
          // not recurse. For example, typing "a" first sets the confirmation to "", then stores
          // "a".
          if ( _bIsFirstTimePwdChangingSqlProfiler )
          {
            _bIsFirstTimePwdChangingSqlProfiler = false;
            PasswordConfirmationSqlProfiler = string.Empty;
          }
          _sPasswordSqlProfiler = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }
    private string _sPasswordSqlProfiler;
    /// <summary>
    /// Shared by PasswordSqlProfiler and PasswordConfirmationSqlProfiler; once either changes, it
    /// stays false for the life of the instance.
    /// </summary>
    private bool _bIsFirstTimePwdChangingSqlProfiler = true;

    public const string PasswordConfirmationSqlProfiler_PropertyName = "PasswordConfirmationSqlProfiler";

    /// <summary>
    /// Confirm password
    /// </summary>
    [PropertyOrder(150), GlobalizedCategory("SQL Profiler"), GlobalizedName("Password confirmation"), PasswordPropertyText(true)]
    public string PasswordConfirmationSqlProfiler
    {
      [DebuggerStepThrough]
      get { return _sPasswordConfirmationSqlProfiler; }
      set
      {
        if ( _sPasswordConfirmationSqlProfiler != value )
        {
          if ( _bIsFirstTimePwdChangingSqlProfiler )
          {
            _bIsFirstTimePwdChangingSqlProfiler = false;
            PasswordSqlProfiler = string.Empty;
          }
          _sPasswordConfirmationSqlProfiler = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    private string _sPasswordConfirmationSqlProfiler;
    #endregion

    #region CheckPasswordAndConfirmation

    /// <summary>
    /// Checking passwords
    /// </summary>
    public bool CheckPasswordAndConfirmation(bool bForceCheck)
    {
      // Both password fields are marked with the same result, so the grid flags or unflags them
      // together.
      string[] ss = new[]  { PasswordSqlProfiler_PropertyName,
                                       PasswordConfirmationSqlProfiler_PropertyName,
                                     };

      // An ordinal comparison treats two nulls as equal, but a null and "" as different.
      bool b = 0 == string.CompareOrdinal(this.PasswordSqlProfiler, this.PasswordConfirmationSqlProfiler);
      // Without a forced check, an empty confirmation counts as a match. For example, password "x"
      // with confirmation "" passes here but fails when bForceCheck is true.
      if (!bForceCheck)
      {
        b |= string.IsNullOrEmpty(this.PasswordConfirmationSqlProfiler);
      }
      // Null is passed when the fields match and an IgnoredException with the mismatch message
      // when they do not, the same for each field.
      IgnoredException ex = b ? null : new IgnoredException(Global.GetString(typeof(TraceImportProperties), "The password and confirm password fields do not match."));

      foreach (string s in ss)
      {
        InvalidValue(s, ex);
      }
      return b;
    }
    #endregion CheckPasswordAndConfirmation

    protected override void CalculateEditable()
    {
      // An identity column can be chosen only for a table that does not exist yet. A description
      // also requires the current server.
      SetEditable(UseIdentityColumn_PropertyName, !this.IsTableExistent);
      SetEditable( TableDescription_PropertyName, this.IsProcessedServer && ( !this.IsTableExistent ) );

      // Login and both password fields are editable only under SQL Server authentication; Windows
      // authentication leaves them locked.
      bool bAuthenticationTypeSqlProfiler = ( this.AuthenticationTypeSqlProfiler == EnumAuthenticationType.SqlServerAuthType );
            SetEditable(LoginNameSqlProfiler_PropertyName, bAuthenticationTypeSqlProfiler);
      SetEditable( PasswordSqlProfiler_PropertyName, bAuthenticationTypeSqlProfiler );
      SetEditable( PasswordConfirmationSqlProfiler_PropertyName, bAuthenticationTypeSqlProfiler );
    }

    protected override void CalculateVisible()
    {
      // The server name shows only when the user opts out of the current server. The five profiler
      // fields show only while UseSqlProfiler is set.
      SetVisible( TableServerName_PropertyName, !this.IsProcessedServer );

      SetVisible( ServerNameSqlProfiler_PropertyName, this.UseSqlProfiler );
      SetVisible( AuthenticationTypeSqlProfiler_PropertyName, this.UseSqlProfiler );
      SetVisible( LoginNameSqlProfiler_PropertyName, this.UseSqlProfiler );
      SetVisible( PasswordSqlProfiler_PropertyName, this.UseSqlProfiler );
      SetVisible( PasswordConfirmationSqlProfiler_PropertyName, this.UseSqlProfiler );
    }

    /// <summary>
    /// Reading TableDatabaseNameItems may load the list. If a non-blank name is missing from a
    /// non-null list, for example "Sales" after switching to a server without it, the name is set
    /// to null through its setter and true is returned. Otherwise schemas are loaded, listeners are
    /// notified and false is returned.
    /// </summary>
    private bool CoerceDatabaseName()
    {
      bool bWasCoerced = false;

      if( ( !DoeUtils.IsBlankOrEmptyString( this.TableDatabaseName ) ) && ( this.TableDatabaseNameItems != null ) && ( !this.TableDatabaseNameItems.Contains( this.TableDatabaseName ) ) )
      {
        this.TableDatabaseName = null;
        bWasCoerced = true;
      }
      else
      {
        TraceImportSqlObject.LoadTableSchemas( this, Trl.Connection );
        OnPropertiesUpdated();
      }

      return bWasCoerced;
    }

    /// <summary>
    /// Same pattern one level down. A schema name missing from a non-null list is set to null, and
    /// that setter reloads the tables. Otherwise the tables are loaded directly and listeners are
    /// notified.
    /// </summary>
    private bool CoerceSchemaName()
    {
      bool bWasCoerced = false;

      if( ( !DoeUtils.IsBlankOrEmptyString( this.TableSchemaName ) ) && ( this.TableSchemaNameItems != null ) && ( !this.TableSchemaNameItems.Contains( this.TableSchemaName ) ) )
      {
        this.TableSchemaName = null;
        bWasCoerced = true;
      }
      else
      {
        TraceImportSqlObject.LoadTables( this, Trl.Connection );
        OnPropertiesUpdated();
      }

      return bWasCoerced;
    }

    #region ActivatePropertiesValidator
    /// <summary>
    /// Unsubscribing before subscribing keeps a single handler even if this method is called more
    /// than once.
    /// </summary>
    public override void ActivatePropertiesValidator()
    {
      this.ValueValidating -= OnValidateValue;
      this.ValueValidating += OnValidateValue;
    }

    /// <summary>
    /// Normalizes the rollover file count before it is stored. An empty value or the default entry is left untouched. A
    /// negative integer becomes the default entry, and any other integer is rewritten in canonical
    /// form, for example "-3" becomes the default and "007" becomes "7". Text that does not parse
    /// returns the message, which names the default entry as the only non-numeric choice.
    /// </summary>
    static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, System.ComponentModel.CancelEventArgs cancelEventArgs)
    {
      string strExceptionMessage = null;
      TraceImportProperties p = (TraceImportProperties)oSender;

            switch (propName)
      {
      case TraceImportProperties.NumberRolloverFiles_PropertyName:
        {
          string sValue = (string)oValueActual;
          // Null, empty and the default entry are accepted unchanged.
          if ( !string.IsNullOrEmpty( sValue ) && sValue != ConstStrings.Default )
          {
            int n;
            // int.TryParse allows surrounding whitespace and a sign, so " 5 " is stored as "5".
            // Text beyond the int range fails to parse and yields the message.
            if ( int.TryParse( sValue, out n ) )
            {
              oValueActual = ( n < 0 )
                              ? ConstStrings.Default
                              : n.ToString();
            }
            else
            {
              strExceptionMessage = Global.GetString(typeof(TraceImportProperties), "Value must be non negative value or ") + ConstStrings.Default.EncloseInScriptStringWithoutN();
            }
          }
        }
        break;
      default:
        break;
      }

      // Null means the value is accepted. Every property other than NumberRolloverFiles falls
      // through with null.
      return strExceptionMessage;
    }
    #endregion ActivatePropertiesValidator

    #region IValueEditing
    [Browsable(false)]
    public IsEditableValue IsEditableValueDelegate
    {
      // The delegate is created on first read and cached. Because the lambda captures this, it
      // reads IsProcessedServer each time it is called, not when it was created.
      get
      {
        if (_bIsEditableValueDelegate == null)
        {
          _bIsEditableValueDelegate = (IsEditableValue)((string propName) => 
          { 
            bool bIsEditableValue = true;
            switch (propName)
            {
              // The server and authentication type can only be picked from their lists, never
              // typed. Database and schema can be typed only when another server is used. Any
              // property not listed here returns true.
              case TraceImportProperties.TableServerName_PropertyName:
                bIsEditableValue = false;
               break;

               case TraceImportProperties.TableDatabaseName_PropertyName:
               case TraceImportProperties.TableSchemaName_PropertyName:
                 bIsEditableValue = !this.IsProcessedServer;
                 break;

              case TraceImportProperties.AuthenticationTypeSqlProfiler_PropertyName:
             bIsEditableValue = false;
              break;
            }

            return bIsEditableValue;
          }
          );
        }
        return _bIsEditableValueDelegate;
      }
    }

    private IsEditableValue _bIsEditableValueDelegate;
    #endregion
  }
}
