/*
 * Loads a server's Database Mail setup (global parameters, profiles with their ordered accounts,
 * accounts with SMTP settings, and principal-to-profile grants) from Trl row sources into
 * DataTables and dictionaries, and turns edits into T-SQL calls to the msdb sysmail procedures. A
 * target DBMailData edited by the UI is scripted against an original snapshot, and inside the
 * tables against row states and Original versions fixed by AcceptChanges in each loader. The
 * constructor runs only LoadProperties; LoadProfiles, LoadAccounts and LoadSecurity must run
 * before GetScript. Each scripting step sets a bit, which GetLastScriptingNotifications turns into
 * refresh notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using Quest.FastData;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.DBMail;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.DBMail
{
  /// <summary>
  /// Содержит текущие значения свойств Database Mail Service
  /// </summary>
  public sealed class DBMailProperties : BaseGlobalizedObject
  {
    /// <summary>
    /// Starting capacity of every StringBuilder that a scripting method creates when the caller
    /// passes none.
    /// </summary>
    public const int InitialScriptLength = 1024;

    /// <summary>
    /// One bit per Trl source whose objects a generated script touches. GetScript clears all bits,
    /// the scripting methods set them, and GetLastScriptingNotifications reads them to choose which
    /// sources to refresh.
    /// </summary>
    [Flags]
    private enum NotificationState
    {
      None = 0,
      DBMailProperties = 0x1,
      DBMailProfilesAccounts = 0x2,
      DBMailAccounts = 0x4,
      DBMailUsers = 0x8,
    }


    //Source
    DBMailData dbMailData = DBMailData.Default;
    /// <summary>
    /// Snapshot taken at load time. It is compared field by field with the target when configure
    /// calls are scripted, and it supplies the original account settings when accounts are
    /// scripted.
    /// </summary>
    DBMailData dbMailDataOriginal = DBMailData.Default;
    //Cached values
    ITrl _itrl;
    /// <summary>
    /// Lazy cache behind AccountsList. It is rebuilt only when null, so RefreshAccountsList has to
    /// be called after the Accounts rows change.
    /// </summary>
    List<DBObjectIDStruct> lstdbObjectIDStructAccounts;
    /// <summary>
    /// Lazy cache behind ProfilesList, cleared by RefreshProfilesList.
    /// </summary>
    DataTable dtProfilesList;
    /// <summary>
    /// Holds NotificationState bits. It is reset at the start of the static GetScript, so it
    /// describes only the most recent script.
    /// </summary>
    BitVector32 _bv32NotificationState = new BitVector32((int)NotificationState.None);

    // UI constants
    public static readonly SqlBinary PublicDBMailAccessSIDValue = new SqlBinary(new byte[] { 0 });
    /// <summary>
    /// Localized display name given to the principal whose SID equals PublicDBMailAccessSIDValue.
    /// LoadSecurity puts that user row first in Users, and the scripting code writes the public
    /// principal name instead of this text.
    /// </summary>
    public static readonly string PublicDBMailAccessText =
      Global.GetString (typeof(DBMailProperties), "(Public access)");

    /// <summary>
    /// Констуктор - загружает текущие значения свойств
    /// </summary> 
    public DBMailProperties(ITrl itrl)
    {
      // The Trl whose Location and Connection are reused to build every child Trl in the Load
      // methods and in GetLastScriptingNotifications.
      _itrl = itrl;

      // Only the global parameters are loaded here. LoadProperties replaces both DBMailData
      // objects, so LoadProfiles, LoadAccounts and LoadSecurity, which store their tables on those
      // objects, have to run after it.
      LoadProperties ();
    }

    #region Public Properties
    /// <summary>
    /// Properties in edit state minded by UI
    /// </summary>
    public DBMailData DbMailDataTarget
    {
      // Returns the live object, so every edit made through the properties below lands on the
      // target rather than on the original snapshot.
      get { return dbMailData; }
      set { dbMailData = value; }
    }

    /// <summary>
    /// Initial properties state, used to compare with DbMailDataTarget  to prepare a script
    /// </summary>
    public DBMailData DbMailDataOriginal
    {
      // The Load methods store copies here, so later edits to the target tables leave these values
      // unchanged.
      get { return dbMailDataOriginal; }
      set { dbMailDataOriginal = value; }
    }

    /// <summary>
    /// Database mail profiles list
    /// </summary>
    public DataTable Profiles
    {
      // Keyed by profile ID after LoadProfiles, and rows are Unchanged until edited.
      // GetScriptProfilesAndAccounts picks Added, Modified and Deleted rows from this table.
      get { return DbMailDataTarget.Profiles; }
      set { DbMailDataTarget.Profiles = value; }
    }

    /// <summary>
    /// Database mail profiles accounts. int.MinValue is a key for default table
    /// </summary>
    public Dictionary<int, DataTable> ProfilesAccounts
    {
      // Holds one account table per profile ID, plus the empty template table under int.MinValue.
      // Every table has AccountId as its primary key, so an account can appear only once per
      // profile.
      get { return DbMailDataTarget.ProfilesAccounts; }
      private set { DbMailDataTarget.ProfilesAccounts = value; }
    }

    /// <summary>
    /// Database mail accounts properties
    /// </summary>
    public Dictionary<int, DBMailAccountData> AccountsData
    {
      // Maps account ID to its SMTP settings. GetScriptProfilesAndAccounts expects an entry for
      // every account row that is not deleted, because it reads the entry with the indexer.
      get { return DbMailDataTarget.AccountsData; }
      private set { DbMailDataTarget.AccountsData = value; }
    }

    /// <summary>
    /// Database mail accounts list
    /// </summary>
    public DataTable Accounts
    {
      // Setting a new table does not clear the AccountsList cache; call RefreshAccountsList
      // afterwards.
      get { return DbMailDataTarget.Accounts; }
      set { DbMailDataTarget.Accounts = value; }
    }

    /// <remarks>
    /// List caching is based on "Accounts" must not be changed externally.
    /// </remarks>
    public List<DBObjectIDStruct> AccountsList
    {
      // Returns null while Accounts is null. Otherwise the list is built on the first call and
      // then reused.
      get
      {
        // Capacity is the full row count, including deleted rows that the loop below skips.
        if (lstdbObjectIDStructAccounts == null && Accounts != null)
        {
          lstdbObjectIDStructAccounts = new List<DBObjectIDStruct>(Accounts.Rows.Count);

          int nColordIdAccountID = Accounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
          int nColordIdAccountName = Accounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);

          foreach (DataRow dataRow in Accounts.Rows)
          {
            // A deleted row is skipped because reading its current values would throw
            // DeletedRowInaccessibleException.
            if ((DataRowState.Deleted & dataRow.RowState) != DataRowState.Deleted)
            {
              // The ID cell may hold a SqlInt32 or a plain int, so the INullable test picks the
              // matching unboxing.
              int nID = (dataRow[nColordIdAccountID] is INullable)
                          ? ((SqlInt32)dataRow[nColordIdAccountID]).Value
                          : (int) dataRow[nColordIdAccountID];

              lstdbObjectIDStructAccounts.Add (new DBObjectIDStruct ((string)dataRow[nColordIdAccountName], nID));
            }
          }
        }
        return lstdbObjectIDStructAccounts;
      }
    }

    /// <summary>
    /// One row per principal keyed by SID, filled by LoadSecurity. The public principal, when
    /// present, is the first row.
    /// </summary>
    public DataTable Users
    {
      get { return DbMailDataTarget.Users; }
      set { DbMailDataTarget.Users = value; }
    }

    /// <summary>
    /// key - User SID, value - User profiles
    /// record - ProfileName, is DefaultProfile, HasAccess
    /// </summary>
    public Dictionary<SqlBinary, DataTable> UsersProfiles
    {
      // Maps a principal SID to that principal's profile grants.
      // DBMailSecurityControl.TemplateDataSourceID keys the empty template table that ProfilesList
      // clones.
      get { return DbMailDataTarget.UsersProfiles; }
      private set { DbMailDataTarget.UsersProfiles = value; }
    }

    /// <summary>
    /// UI template in record - ProfileName, is DefaultProfile - bool, HasAccess - bool 
    /// </summary>
    public DataTable ProfilesList
    {
      get
      {
        // Needs both LoadProfiles and LoadSecurity to have run. If UsersProfiles has no template
        // entry, the indexer below throws KeyNotFoundException.
        if (dtProfilesList == null && Profiles != null && UsersProfiles != null)
        {
          DataTable dtUsersProfiles = UsersProfiles[DBMailSecurityControl.TemplateDataSourceID];

          // Clone copies the template's columns and its ProfileName primary key, but none of its
          // rows.
          DataTable dtUsersProfilesUnbinded = dtUsersProfiles.Clone();

          // Notifications, index upkeep and constraint checks are suspended while rows load. The
          // finally block restores them even if a row fails.
          dtUsersProfilesUnbinded.BeginLoadData ();

          try
          {
            int nColIdProfileName = Profiles.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);

            int nColIdIsDefaultProfile = dtUsersProfilesUnbinded.Columns.IndexOf ("IsDefaultProfile");
            int nColIdHasAccess = dtUsersProfilesUnbinded.Columns.IndexOf ("HasAccess");

            foreach (DataRow dataRow in Profiles.Rows)
            {
              // RowState values are single bits, so the BitVector32 mask tests whether the Deleted
              // flag is set.
              BitVector32 bvDataRowState = new BitVector32((int)dataRow.RowState);
              if (!bvDataRowState[(int)DataRowState.Deleted])
              {
                // The one-element array fills the table's first column. With OverwriteChanges, a
                // row whose primary key already exists is updated rather than added, so duplicate
                // profile names give a single row.
                DataRow newRow = dtUsersProfilesUnbinded.LoadDataRow (new object[] {dataRow[nColIdProfileName]},
                                                                        System.Data.LoadOption.OverwriteChanges);

                // Each profile starts as neither the default nor accessible; the UI sets these per
                // user.
                newRow[nColIdIsDefaultProfile] = false;
                newRow[nColIdHasAccess] = false;
              }
            }
          }
          finally
          {
            dtUsersProfilesUnbinded.EndLoadData ();
          }

          // Cached until RefreshProfilesList; later edits to Profiles do not reach this table
          // until then.
          dtProfilesList = dtUsersProfilesUnbinded;
        }
        return dtProfilesList;
      }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Reads name/value rows from the DBMAILPROPERTIES source into a fresh DBMailData, then
    /// snapshots it. Unknown names are ignored, and values that fail to parse keep the defaults.
    /// </summary>
    public void LoadProperties()
    {
      string strLocation = _itrl.Location + "/DBMAILPROPERTIES";
      DBMailPropertiesTrl dbMailPropertiesTrl = new DBMailPropertiesTrl (strLocation, _itrl.Connection);

      FastTable fastTableDBMailPropertiesTrl = dbMailPropertiesTrl.FastTable;

      int nColIdName = fastTableDBMailPropertiesTrl.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nColIdValue = fastTableDBMailPropertiesTrl.Columns.IndexOf ("Value");

      // Starts from defaults so that a parameter absent from the server keeps its default value.
      DBMailData dbMailDataToFill = DBMailData.Default;

      foreach (FastRow fastRow in fastTableDBMailPropertiesTrl.Rows)
      {
        string strPropertyName = DoeUtils.ReadSqlStringField (fastRow, nColIdName);

        switch (strPropertyName)
        {
          case "AccountRetryAttempts":
            int nRetryAttemtsNumber = 0;
            // For example "AccountRetryAttempts" with value "3" sets RetryAttemptsNumber to 3; a
            // value such as "abc" fails TryParse and the default stays.
            if (int.TryParse (DoeUtils.ReadSqlStringField (fastRow, nColIdValue), out nRetryAttemtsNumber))
            {
              dbMailDataToFill.RetryAttemptsNumber = nRetryAttemtsNumber;
            }
            break;

          case "AccountRetryDelay":
            int nRetryDelay = 0;
            if (int.TryParse (DoeUtils.ReadSqlStringField (fastRow, nColIdValue), out nRetryDelay))
            {
              dbMailDataToFill.RetryDelay = nRetryDelay;
            }
            break;

          case "DatabaseMailExeMinimumLifeTime":
            int nMinExecuteLifetime = 0;
            if (int.TryParse (DoeUtils.ReadSqlStringField (fastRow, nColIdValue), out nMinExecuteLifetime))
            {
              dbMailDataToFill.MinExecuteLifetime = nMinExecuteLifetime;
            }
            break;

          case "LoggingLevel":
            int nLoggingLevel = 0;
            // The parsed number is cast to the enum without any range check, so an out-of-range
            // value is kept as it is.
            if (int.TryParse (DoeUtils.ReadSqlStringField (fastRow, nColIdValue), out nLoggingLevel))
            {
              dbMailDataToFill.LogginLevel = (EnumLoggingLevelDBMail)nLoggingLevel;
            }
            break;

          case "MaxFileSize":
            int nMaxFileSize = 0;
            if (int.TryParse (DoeUtils.ReadSqlStringField (fastRow, nColIdValue), out nMaxFileSize))
            {
              dbMailDataToFill.MaxFileSize = nMaxFileSize;
            }
            break;

          case "ProhibitedExtensions":
            // Stored as the raw string. GetScriptCreateOrAlter later compares it with string !=,
            // which compares values.
            dbMailDataToFill.ProhibitedFileExtentions = DoeUtils.ReadSqlStringField (fastRow, nColIdValue);
            break;
        }
      }

      DbMailDataTarget = dbMailDataToFill;
      // A deep clone, so later edits to the target leave the snapshot untouched;
      // GetScriptCreateOrAlter compares the two field by field.
      DbMailDataOriginal = (DBMailData) DbMailDataTarget.CloneDeep();
    }

    /// <summary>
    /// Reads flat profile/account rows, one per profile-account link (a profile with no accounts
    /// appears once with a blank account). It splits them into a profile table and one account
    /// table per profile ID, marks everything Unchanged, and stores copies as the original.
    /// </summary>
    public void LoadProfiles()
    {
      string strLocation = _itrl.Location + "/DBMAILPROFILES";
      DBMailProfilesAccountsTrl dbMailProfilesTrl = new DBMailProfilesAccountsTrl(strLocation, _itrl.Connection);

      // The loop below expects every row to have the same profile ID, name and description
      // wherever that profile repeats.
      FastTable fastTableDBMailProfilesAccounts = dbMailProfilesTrl.FastTable;

      // build a table of all profile names and IDs
      DataTable dtProfiles = fastTableDBMailProfilesAccounts.GetDataTable (null);
      // Only the schema of the returned table is kept; rows are added below, one per distinct
      // profile.
      dtProfiles.Rows.Clear ();

      // Cloned before any column is removed, so both tables start with the full column set and
      // each is then trimmed to its own list.
      DataTable dtProfilesAccounts = dtProfiles.Clone ();

      #region Remove unused columns
      String[] astrUsedProfileColumns =
                                      {
                                      ConstStrings.SqlTrlColumnName_Id,
                                      ConstStrings.SqlTrlColumnName_Name,
                                      ConstStrings.SqlTrlColumnName_Description
                                      };
      String[] astrUsedProfileAccountsColumns =
                                              {
                                              "AccountId",
                                              "AccountPriority",
                                              "AccountName",
                                              "AccountEmail",
                                              "AccountDescription"
                                              };


      // The loop walks the source columns, not the trimmed tables, so each name is removed from
      // every table whose list lacks it.
      foreach (FastColumn fastColumn in fastTableDBMailProfilesAccounts.Columns)
      {
        if (Array.IndexOf (astrUsedProfileColumns, fastColumn.ColumnName) < 0)
        {
          dtProfiles.Columns.Remove (fastColumn.ColumnName);
        }


        if (Array.IndexOf (astrUsedProfileAccountsColumns, fastColumn.ColumnName) < 0)
        {
          dtProfilesAccounts.Columns.Remove (fastColumn.ColumnName);
        }
      }

      int nColIdProfileID = dtProfiles.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nColIdProfileName = dtProfiles.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nColIdProfileDescription = dtProfiles.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Description);

      int nColIdAccountID = dtProfilesAccounts.Columns.IndexOf ("AccountId");
      int nColIdAccountPriority = dtProfilesAccounts.Columns.IndexOf ("AccountPriority");
      int nColIdAccountName = dtProfilesAccounts.Columns.IndexOf ("AccountName");
      int nColIdAccountEmail = dtProfilesAccounts.Columns.IndexOf ("AccountEmail");
      int nColIdAccountDescription = dtProfilesAccounts.Columns.IndexOf ("AccountDescription");


      dtProfiles.PrimaryKey = new DataColumn[] { dtProfiles.Columns[nColIdProfileID] };
      // The per-profile tables below are clones of this one and inherit this key. A profile
      // listing the same account twice would throw ConstraintException on Rows.Add.
      dtProfilesAccounts.PrimaryKey = new DataColumn[] { dtProfilesAccounts.Columns[nColIdAccountID] };
      #endregion
      #region Fill data


      int nProfileViewColIdProfileID = fastTableDBMailProfilesAccounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nProfileViewColIdProfileName = fastTableDBMailProfilesAccounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nProfileViewColIdProfileDescription = fastTableDBMailProfilesAccounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Description);

      int nProfileViewColIdAccountID = fastTableDBMailProfilesAccounts.Columns.IndexOf ("AccountId");
      int nProfileViewColIdAccountPriority = fastTableDBMailProfilesAccounts.Columns.IndexOf ("AccountPriority");
      int nProfileViewColIdAccountName = fastTableDBMailProfilesAccounts.Columns.IndexOf ("AccountName");
      int nProfileViewColIdAccountEmail = fastTableDBMailProfilesAccounts.Columns.IndexOf ("AccountEmail");
      int nProfileViewColIdAccountDescription = fastTableDBMailProfilesAccounts.Columns.IndexOf ("AccountDescription");

      // Keyed by profile ID. The first row seen for an ID creates both the profile row and its
      // account table; later rows only add accounts.
      Dictionary<int, DataTable> dictProfilesAccounts = new Dictionary<int, DataTable> (fastTableDBMailProfilesAccounts.Rows.Count);

      foreach (FastRow fastRow in fastTableDBMailProfilesAccounts.Rows)
      {
        int nProfileID = DoeUtils.ReadSqlInt32Field (fastRow, nProfileViewColIdProfileID);

        DataTable dataTableProfileAccounts;

        // For example, rows (1,'A',acct 5), (1,'A',acct 7) and (2,'B',blank) give profiles 1 and
        // 2, an account table for 1 holding 5 and 7, and an empty table for 2.
        if (!dictProfilesAccounts.TryGetValue (nProfileID, out dataTableProfileAccounts))
        {
          DataRow dataRowProfiles = dtProfiles.NewRow ();
          dataRowProfiles[nColIdProfileID] = nProfileID;
          dataRowProfiles[nColIdProfileName] =
            DoeUtils.ReadSqlStringField (fastRow, nProfileViewColIdProfileName);
          dataRowProfiles[nColIdProfileDescription] =
            DoeUtils.ReadSqlStringField (fastRow, nProfileViewColIdProfileDescription);

          dtProfiles.Rows.Add (dataRowProfiles);

          dataTableProfileAccounts = dtProfilesAccounts.Clone ();

          // The table is named after the profile, which makes it identifiable when bound in the
          // UI.
          dataTableProfileAccounts.TableName = (string) dataRowProfiles[nColIdProfileName];

          dictProfilesAccounts.Add (nProfileID, dataTableProfileAccounts);
        }

        object oAccountID = fastRow[nProfileViewColIdAccountID];
        // A blank AccountId marks a profile with no accounts, so no account row is added for it.
        if (!DoeUtils.IsBlankValue (oAccountID))
        {
          DataRow dataRowProfilesAccounts = dataTableProfileAccounts.NewRow ();

          dataRowProfilesAccounts[nColIdAccountID] = DoeUtils.ReadSqlInt32Field (fastRow, nProfileViewColIdAccountID);
          dataRowProfilesAccounts[nColIdAccountPriority] = DoeUtils.ReadSqlInt32Field (fastRow, nProfileViewColIdAccountPriority);
          dataRowProfilesAccounts[nColIdAccountName] = DoeUtils.ReadSqlStringField (fastRow, nProfileViewColIdAccountName);
          dataRowProfilesAccounts[nColIdAccountEmail] = DoeUtils.ReadSqlStringField (fastRow, nProfileViewColIdAccountEmail);
          dataRowProfilesAccounts[nColIdAccountDescription] = DoeUtils.ReadSqlStringField (fastRow, nProfileViewColIdAccountDescription);
          dataTableProfileAccounts.Rows.Add (dataRowProfilesAccounts);
        }
      }

      // Marks every row Unchanged, so later edits show up as Added, Modified or Deleted for the
      // scripting code.
      dtProfiles.AcceptChanges ();

      Profiles = dtProfiles;

      // Copy duplicates rows and schema, so the original stays independent of the target.
      DbMailDataOriginal.Profiles = Profiles.Copy ();

      // The empty template is added after the loop, so the loop never puts rows into it.
      // int.MinValue is assumed never to be a real profile ID.
      dictProfilesAccounts.Add (int.MinValue, dtProfilesAccounts);

      foreach (KeyValuePair<int, DataTable> keyValuePair in dictProfilesAccounts)
      {
        // Each table, including the template, is accepted so that its rows' Original versions
        // match what was loaded.
        keyValuePair.Value.AcceptChanges ();
      }
	  
      ProfilesAccounts = dictProfilesAccounts;
      
      // Each account table is copied into a new dictionary; sharing the target's tables would let
      // edits leak into the original.
      DbMailDataOriginal.ProfilesAccounts = new Dictionary<int, DataTable>(ProfilesAccounts.Count);
      foreach (var value in ProfilesAccounts)
      {
        DbMailDataOriginal.ProfilesAccounts.Add(value.Key, value.Value.Copy());
      }
      
      #endregion
    }

    /// <summary>
    /// Reads the DBMAILACCOUNTLIST source into an ID/name/description/email table and a per-account
    /// DBMailAccountData map, then stores copies of both as the original.
    /// </summary>
    public void LoadAccounts()
    {
      string strLocation = _itrl.Location + "/DBMAILACCOUNTLIST";
      DBMailAccountListTrl dbMailAccountListTrl = new DBMailAccountListTrl(strLocation, _itrl.Connection);

      FastTable fastTableDBMailAccountListTrl = dbMailAccountListTrl.FastTable;

      // build a table of all account names and IDs
      DataTable dataTable = fastTableDBMailAccountListTrl.GetDataTable (null);
      dataTable.Rows.Clear ();

      #region Remove unused columns

      // Only these four columns stay in the bound table; the SMTP settings go into
      // DBMailAccountData below.
      String[] astrUsedColumns = {
                                      ConstStrings.SqlTrlColumnName_Id,
                                      ConstStrings.SqlTrlColumnName_Name,
                                      "Email",
                                      ConstStrings.SqlTrlColumnName_Description
                                      };

      foreach (FastColumn fastColumn in fastTableDBMailAccountListTrl.Columns)
      {
        if (Array.IndexOf (astrUsedColumns, fastColumn.ColumnName) < 0)
        {
          dataTable.Columns.Remove (fastColumn.ColumnName);
        }
      }

      int nColIdID = dataTable.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nColIdName = dataTable.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nColIdDescription = dataTable.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Description);
      int nColIdEmail = dataTable.Columns.IndexOf("Email");

      // A duplicate account ID would throw ConstraintException on Rows.Add.
      dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns[nColIdID] };
      #endregion
      #region Fill data

      int nViewColIdID = fastTableDBMailAccountListTrl.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nViewColIdName = fastTableDBMailAccountListTrl.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nViewColIdDescription = fastTableDBMailAccountListTrl.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Description);
      int nViewColIdEmail = fastTableDBMailAccountListTrl.Columns.IndexOf("Email");
      int nViewColIdEmailReplyTo = fastTableDBMailAccountListTrl.Columns.IndexOf("ReplyToEmail");
      int nViewColIdDisplayName = fastTableDBMailAccountListTrl.Columns.IndexOf("DisplayName");
      int nViewColIdServerName = fastTableDBMailAccountListTrl.Columns.IndexOf("ServerName");
      int nViewColIdPort = fastTableDBMailAccountListTrl.Columns.IndexOf("Port");
      int nViewColIdEnableSSL = fastTableDBMailAccountListTrl.Columns.IndexOf("EnableSSL");
      int nViewColIdUsDefaultCredentials = fastTableDBMailAccountListTrl.Columns.IndexOf("UsDefaultCredentials");
      int nViewColIdUserName = fastTableDBMailAccountListTrl.Columns.IndexOf("UserName");

      // Dictionary.Add throws on a duplicate account ID, in step with the primary key above.
      Dictionary<int, DBMailAccountData> dictAccountsData = new Dictionary<int, DBMailAccountData>(fastTableDBMailAccountListTrl.Rows.Count);

      foreach (FastRow fastRow in fastTableDBMailAccountListTrl.Rows)
      {
        DataRow dataRow = dataTable.NewRow ();
        int nAccountID = DoeUtils.ReadSqlInt32Field (fastRow, nViewColIdID);
        dataRow[nColIdID] = nAccountID;
        dataRow[nColIdName] = DoeUtils.ReadSqlStringField (fastRow, nViewColIdName);
        dataRow[nColIdDescription] = DoeUtils.ReadSqlStringField (fastRow, nViewColIdDescription);
        dataRow[nColIdEmail] = DoeUtils.ReadSqlStringField (fastRow, nViewColIdEmail);

        dataTable.Rows.Add (dataRow);

        DBMailAccountData dbMailAccountData = DBMailAccountData.Default;
        dbMailAccountData.EmailReplyTo = DoeUtils.ReadSqlStringField(fastRow, nViewColIdEmailReplyTo);
        dbMailAccountData.DisplayName = DoeUtils.ReadSqlStringField(fastRow, nViewColIdDisplayName);
        dbMailAccountData.SMTPServerName = DoeUtils.ReadSqlStringField(fastRow, nViewColIdServerName);
        dbMailAccountData.SMTPPort = DoeUtils.ReadSqlInt32Field(fastRow, nViewColIdPort);
        dbMailAccountData.RequireSSL = DoeUtils.ReadSqlBooleanField(fastRow, nViewColIdEnableSSL);
        // The stored value is cast to EnumAuthenticationTypeSMTP as it is; a user name overrides
        // it below.
        dbMailAccountData.AuthenticationType = (EnumAuthenticationTypeSMTP)DoeUtils.ReadSqlInt32Field(fastRow, nViewColIdUsDefaultCredentials);
        dbMailAccountData.UserName = DoeUtils.ReadSqlStringField(fastRow, nViewColIdUserName);
        // A non-empty user name means basic authentication. The password is not read from the row:
        // both password fields get ConstStrings.PWD_FOR_UI. The deep clone below keeps that value
        // too, so GetScriptAccount writes @username and @password only when the password or user
        // name was changed.
        if (!string.IsNullOrEmpty(dbMailAccountData.UserName))
        {
          dbMailAccountData.AuthenticationType = EnumAuthenticationTypeSMTP.BasicAuth;
          dbMailAccountData.Password = ConstStrings.PWD_FOR_UI;
          dbMailAccountData.PasswordConfirmation = ConstStrings.PWD_FOR_UI;
        }

        dictAccountsData.Add(nAccountID, dbMailAccountData);        
      }

      // Marks every row Unchanged, so GetScriptProfilesAndAccounts can tell added, modified and
      // deleted accounts apart.
      dataTable.AcceptChanges ();

      Accounts = dataTable;

      DbMailDataOriginal.Accounts = Accounts.Copy();

      AccountsData = dictAccountsData;
      DbMailDataOriginal.AccountsData = new Dictionary<int, DBMailAccountData>(AccountsData.Count);
      foreach (var keyValuePair in AccountsData)
      {
        // CloneDeep per entry keeps the original settings separate from the ones the UI edits.
        DbMailDataOriginal.AccountsData.Add(keyValuePair.Key, (DBMailAccountData)keyValuePair.Value.CloneDeep());
      }
      #endregion
    }

    /// <summary>
    /// Reads one row per principal-profile grant (or one row with a null profile for a principal
    /// without grants). It builds a user table keyed by SID and, per SID, a profile table with an
    /// added HasAccess column set to true for every loaded grant.
    /// </summary>
    public void LoadSecurity()
    {
      DBMailUsersProfilesTrl dbMailUsersProfilesTrl = new DBMailUsersProfilesTrl (_itrl.Location + "/DBMAILUSERS", _itrl.Connection);
      FastTable fastTableDBMailUsers = dbMailUsersProfilesTrl.FastTable;

      // build a table of all profile names and IDs
      DataTable dtUsers = fastTableDBMailUsers.GetDataTable (null);
      dtUsers.Rows.Clear ();

      // Cloned before column removal, so both tables start with every source column.
      DataTable dtUsersProfiles = dtUsers.Clone ();

      // Remove unused columns

      String[] astrUsedUserColumns ={
                                           ConstStrings.SqlTrlColumnName_Id,
                                           ConstStrings.SqlTrlColumnName_Name
                                         };
      String[] astrUsedProfileColumns ={
                                           "ProfileName",
                                           "IsDefaultProfile"
                                         };


      foreach (FastColumn fastColumn in fastTableDBMailUsers.Columns)
      {
        if (Array.IndexOf (astrUsedUserColumns, fastColumn.ColumnName) < 0)
        {
          dtUsers.Columns.Remove (fastColumn.ColumnName);
        }


        if (Array.IndexOf (astrUsedProfileColumns, fastColumn.ColumnName) < 0)
        {
          dtUsersProfiles.Columns.Remove (fastColumn.ColumnName);
        }
      }

      int nColIdUserID = dtUsers.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nColIdUserName = dtUsers.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);

      int nColIdProfileName = dtUsersProfiles.Columns.IndexOf ("ProfileName");
      int nColIdIsDefaultProfile = dtUsersProfiles.Columns.IndexOf ("IsDefaultProfile");
      // HasAccess exists only in the profile tables. Its Current and Original values drive
      // GetScriptUserProfiles: false to true adds a grant, and true to false deletes one.
      DataColumn dataColumnHasAccess = new DataColumn("HasAccess", typeof(bool));

      dataColumnHasAccess.Caption = Global.GetString (typeof(DBMailProperties), "HasAccess");
      dtUsersProfiles.Columns.Add (dataColumnHasAccess);

      int nColIdHasAccess = dataColumnHasAccess.Ordinal;

      dtUsers.PrimaryKey = new DataColumn[] { dtUsers.Columns[nColIdUserID] };
      // Clones of this table inherit the ProfileName key, so a user can hold a given profile only
      // once.
      dtUsersProfiles.PrimaryKey = new DataColumn[] { dtUsersProfiles.Columns[nColIdProfileName] };


      // build a table of all Login SIDs and names

      int nViewColIdUserID = fastTableDBMailUsers.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nViewColIdUserName = fastTableDBMailUsers.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);

      int nViewColIdProfileName = fastTableDBMailUsers.Columns.IndexOf ("ProfileName");
      int nViewColIdIsDefaultProfile = fastTableDBMailUsers.Columns.IndexOf ("IsDefaultProfile");

      Dictionary<SqlBinary, DataTable> dictUsersProfiles = new Dictionary<SqlBinary, DataTable> (fastTableDBMailUsers.Rows.Count);

      foreach (FastRow fastRow in fastTableDBMailUsers.Rows)
      {
        // The Id column holds the SID as SqlBinary; an entry of another type would make this cast
        // throw.
        SqlBinary sqlBinaryUserID = (SqlBinary) fastRow[nViewColIdUserID];

        string strProfilename;
        // A principal with no grants still gets a user row and an empty profile table, but no
        // profile row.
        if (!DoeUtils.ValueIsNull (fastRow[nViewColIdProfileName]))
        {
          strProfilename = DoeUtils.ReadSqlStringField(fastRow, nViewColIdProfileName);
        }
        else
        {
          strProfilename = null;
        }

        DataTable dataTableProfiles;

        if (!dictUsersProfiles.TryGetValue (sqlBinaryUserID, out dataTableProfiles))
        {
          DataRow dataRowUsers = dtUsers.NewRow ();
          dataRowUsers[nColIdUserID] = sqlBinaryUserID;
          dataRowUsers[nColIdUserName] =
            DoeUtils.ReadSqlStringField (fastRow, nViewColIdUserName);

          // SqlBinary == returns a SqlBoolean that is Null when either side is Null. Comparing
          // with SqlBoolean.True treats Null as no match.
          if (SqlBoolean.True == (sqlBinaryUserID == PublicDBMailAccessSIDValue))
          {
            dataRowUsers[nColIdUserName] = PublicDBMailAccessText;
            // The public row goes to index 0 under its localized text, so it is shown first.
            dtUsers.Rows.InsertAt (dataRowUsers, 0);
          }
          else
          {
            dtUsers.Rows.Add (dataRowUsers);
          }

          dataTableProfiles = dtUsersProfiles.Clone ();

          // The table name is the display name, which is the localized public text for the public
          // principal.
          dataTableProfiles.TableName = (string) dataRowUsers[nColIdUserName];

          dictUsersProfiles.Add (sqlBinaryUserID, dataTableProfiles);
        }

        if (strProfilename != null)
        {
          DataRow dataRowUserProfiles = dataTableProfiles.NewRow ();
          dataRowUserProfiles[nColIdProfileName] = strProfilename;
          dataRowUserProfiles[nColIdIsDefaultProfile] =
            DoeUtils.ReadSqlBooleanField(fastRow, nViewColIdIsDefaultProfile);
          // Every loaded grant has access; after AcceptChanges this true becomes the Original
          // value that GetScriptUserProfiles compares against.
          dataRowUserProfiles[nColIdHasAccess] = true;

          dataTableProfiles.Rows.Add (dataRowUserProfiles);
        }
      }

      dtUsers.AcceptChanges ();

      Users = dtUsers;

      // Only the user table is copied into the original; grant changes are scripted from the row
      // versions inside the UsersProfiles tables.
      DbMailDataOriginal.Users = Users.Copy();

      // The template gets no rows; ProfilesList clones it to build a fresh list of profiles.
      dictUsersProfiles.Add (DBMailSecurityControl.TemplateDataSourceID, dtUsersProfiles);

      foreach (KeyValuePair<SqlBinary, DataTable> keyValuePair in dictUsersProfiles)
      {
        // Accepting fixes every grant row's Original version, without which GetScriptUserProfiles
        // could not read the Original HasAccess.
        keyValuePair.Value.AcceptChanges ();
      }

			UsersProfiles = dictUsersProfiles;
    }

    public void RefreshProfilesList()
    {
      // The next ProfilesList get rebuilds the list from the current Profiles.
      dtProfilesList = null;
    }

    public void RefreshAccountsList()
    {
      // The next AccountsList get rebuilds the list from the current Accounts.
      lstdbObjectIDStructAccounts = null;
    }

    /// <summary>
    /// Runs when a column of a profile-account row changes. Only an AccountName change acts: the
    /// first non-deleted account with a matching name supplies its ID, email and description. If no
    /// account matches, the row is left as it is.
    /// </summary>
    public void OnProfileAccountChanged(DataRow dataRow, DataColumn dataColumn)
    {
      if (dataColumn.ColumnName == "AccountName")
      {
        string strAccountName = (string) dataRow[dataColumn.Ordinal];

        int nColordIdName = DbMailDataTarget.Accounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);

        DataRow dataRowAccounts = null;

        foreach (DataRow dr in DbMailDataTarget.Accounts.Rows)
        {
          BitVector32 bvDataRowState = new BitVector32((int)dr.RowState);
          // Deleted account rows are skipped, since reading their current name would throw.
          if (!bvDataRowState[(int)DataRowState.Deleted])
          {
            if (DoeUtils.CompareOrdinalStrings (strAccountName, (string) dr[nColordIdName], true) == 0)
            {
              dataRowAccounts = dr;
              break;
            }
          }
        }

        if (dataRowAccounts != null)
        {
          // BeginEdit and EndEdit group the three assignments into one edit, and the finally block
          // closes the edit even if an assignment throws.
          dataRow.BeginEdit ();
          try
          {
            dataRow["AccountId"] = dataRowAccounts[ConstStrings.SqlTrlColumnName_Id];
            dataRow["AccountEmail"] = dataRowAccounts["Email"];
            dataRow["AccountDescription"] = dataRowAccounts[ConstStrings.SqlTrlColumnName_Description];
          }
          finally
          {
            dataRow.EndEdit ();
          }
        }
      }
    }

    /// <summary>
    /// Builds a single Execute notification for the main Trl, adding a new Trl for each source
    /// whose bit the last GetScript set. The locations match the ones the Load methods read.
    /// </summary>
    public NotificationInfoCollection GetLastScriptingNotifications ()
    {
      NotificationInfo notificationInfo = new NotificationInfo (Quest.Toad.Notification.ObjectActivity.Execute, _itrl);

      ITrl trl = null;
      if (_bv32NotificationState[(int)NotificationState.DBMailProperties])
      {
        trl = new DBMailPropertiesTrl(_itrl.Location + "/DBMAILPROPERTIES", _itrl.Connection);
        notificationInfo.ExtraTrls.Add (trl);
      }

      if (_bv32NotificationState[(int)NotificationState.DBMailProfilesAccounts])
      {
        trl = new DBMailProfilesAccountsTrl(_itrl.Location + "/DBMAILPROFILES", _itrl.Connection);
        notificationInfo.ExtraTrls.Add (trl);
      }

      if (_bv32NotificationState[(int)NotificationState.DBMailAccounts])
      {
        trl = new DBMailAccountListTrl(_itrl.Location + "/DBMAILACCOUNTLIST", _itrl.Connection);
        notificationInfo.ExtraTrls.Add (trl);
      }

      if (_bv32NotificationState[(int)NotificationState.DBMailUsers])
      {
        trl = new DBMailUsersProfilesTrl(_itrl.Location + "/DBMAILUSERS", _itrl.Connection);
        notificationInfo.ExtraTrls.Add (trl);
      }

      NotificationInfoCollection notificationInfoCollection = new NotificationInfoCollection (new NotificationInfo[]{notificationInfo});

      return notificationInfoCollection;
    }

    public string GetScript(StringBuilder sbScript)
    {
      // Same convention as every scripting method: with no builder passed, a local one is filled
      // and its text returned; with a builder, text is appended to it and null is returned.
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      // Default options are created once and kept, so later calls reuse them.
      if (ScriptOptions == null)
      {
        ScriptOptions = new ScriptOptions();
      }

      GetScript(this, sb, ScriptOptions);

      return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// Entry point for the whole script. It clears the notification bits, writes the configure
    /// calls and then the profile, account and grant calls, and ends the batch with the separator.
    /// </summary>
    public static string GetScript(DBMailProperties dbMailProperties, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      dbMailProperties._bv32NotificationState = new BitVector32 ((int)NotificationState.None);

      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      // When this returns false, nothing is written at all, not even the profile and account
      // calls.
      if (dbMailProperties.IsCreateOrAlterNeed())
      {
        GetScriptCreateOrAlter(dbMailProperties, sb, scriptOptions);
        GetScriptProfilesAndAccounts (dbMailProperties, sb, scriptOptions);

        // The test uses the builder's total length, so text the caller added before this call also
        // triggers the separator.
        if (sb.Length > 0 && scriptOptions.BatchSeparatorEnabled)
        {
          sb.Append (SqlServerSettings.Instance.BatchSeparator);
          sb.AppendLine ();
        }
      }

      return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// Emits one sysmail_configure_sp call for each of the six global parameters whose target value
    /// differs from the original. Each call is followed by a newline.
    /// </summary>
    public static string GetScriptCreateOrAlter(DBMailProperties dbMailProperties, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      DBMailData dbMailDataU = dbMailProperties.DbMailDataTarget;
      DBMailData dbMailDataOrg = dbMailProperties.DbMailDataOriginal;

      if (dbMailDataU.RetryAttemptsNumber != dbMailDataOrg.RetryAttemptsNumber)
      {
        // For example, RetryAttemptsNumber going from 1 to 3 writes a configure call for
        // AccountRetryAttempts with the script string made from 3.
        GetScriptConfigure(dbMailProperties, "AccountRetryAttempts", DoeUtils.IntToScriptString(dbMailDataU.RetryAttemptsNumber), sb, scriptOptions);
        sb.AppendLine ();
      }

      if (dbMailDataU.RetryDelay != dbMailDataOrg.RetryDelay)
      {
        GetScriptConfigure(dbMailProperties, "AccountRetryDelay", DoeUtils.IntToScriptString(dbMailDataU.RetryDelay), sb, scriptOptions);
        sb.AppendLine();
      }

      if (dbMailDataU.MinExecuteLifetime != dbMailDataOrg.MinExecuteLifetime)
      {
        GetScriptConfigure(dbMailProperties, "DatabaseMailExeMinimumLifeTime", DoeUtils.IntToScriptString(dbMailDataU.MinExecuteLifetime), sb, scriptOptions);
        sb.AppendLine();
      }

      if (dbMailDataU.LogginLevel != dbMailDataOrg.LogginLevel)
      {
        GetScriptConfigure(dbMailProperties, "LoggingLevel", DoeUtils.IntToScriptString((int) dbMailDataU.LogginLevel), sb, scriptOptions);
        sb.AppendLine();
      }

      if (dbMailDataU.MaxFileSize != dbMailDataOrg.MaxFileSize)
      {
        GetScriptConfigure(dbMailProperties, "MaxFileSize", DoeUtils.IntToScriptString(dbMailDataU.MaxFileSize), sb, scriptOptions);
        sb.AppendLine();
      }

      // Uses string !=, which compares values, so a null and an empty string count as different.
      if (dbMailDataU.ProhibitedFileExtentions != dbMailDataOrg.ProhibitedFileExtentions)
      {
        GetScriptConfigure(dbMailProperties, "ProhibitedExtensions", dbMailDataU.ProhibitedFileExtentions, sb, scriptOptions);
        sb.AppendLine();
      }

      return (sbScript == null) ? sb.ToString() : null;
    }


    /// <summary>
    /// The overload used by GetScriptCreateOrAlter: it writes the call and then sets the
    /// DBMailProperties notification bit.
    /// </summary>
    public static string GetScriptConfigure(DBMailProperties dbMailProperties, string sParameterName, string sParameterValue, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      string strRetVal = GetScriptConfigure (sParameterName, sParameterValue, sbScript, scriptOptions);
      dbMailProperties._bv32NotificationState[(int)NotificationState.DBMailProperties] = true;
      return strRetVal;
    }

    /// <summary>
    /// Writes EXEC on the msdb dbo sysmail_configure_sp with both values as script strings. No
    /// newline is added; the caller adds it.
    /// </summary>
    public static string GetScriptConfigure(string sParameterName, string sParameterValue, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder (InitialScriptLength);

      sb.Append (ConstStrings.SqlKeyWord_EXEC).Append (" ");
      sb.Append (DoeUtils.CompoundName (new string[] { "msdb", ConstStrings.SqlPrincipal_dbo, "sysmail_configure_sp" }));
      sb.Append (" ").Append ("@parameter_name = ").Append (DoeUtils.EncloseInScriptString (sParameterName));
      sb.Append (", ").Append ("@parameter_value = ").Append (DoeUtils.EncloseInScriptString (sParameterValue));

      return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// Writes the sysmail calls for profiles, accounts, profile-account links and principal grants
    /// in a fixed order of phases. The nested handlers share sbBuffer, and they read the captured
    /// enumActionType when called, so each phase sets that variable before calling them.
    /// </summary>
    public static string GetScriptProfilesAndAccounts(DBMailProperties dbMailProperties, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      DataTable dataTableProfiles = dbMailProperties.Profiles;
      int nFieldIDProfileID = dataTableProfiles.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nFieldIDProfileName = dataTableProfiles.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nFieldIDProfileDescription = dataTableProfiles.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Description);

      // Scratch buffer shared by the three handlers. Each handler clears it first and copies it to
      // sb only when something was written.
      StringBuilder sbBuffer = new StringBuilder(InitialScriptLength);
      EnumActionType enumActionType = EnumActionType.CreateLike;

      // Scripts one profile row. Deleted rows must be read through their Original version, and a
      // blank description becomes an empty string.
      EventHandler eventHandlerDBMPProfilesScript = delegate(object oDataRow, EventArgs eUnused)
                                                      {
                                                        DataRow dr = (DataRow) oDataRow;

                                                        sbBuffer.Length = 0;

                                                        string strProfileName = null;
                                                        string strDescription = null;
                                                        // A renamed profile is found by its id, as @profile_name carries the new name.
                                                        string strProfileId = dr.RowState == DataRowState.Modified && DoeUtils.CompareDatabaseNames((string) dr[nFieldIDProfileName], (string) dr[nFieldIDProfileName, DataRowVersion.Original]) != 0
                                                          ? dr[nFieldIDProfileID].ToString() : null;

                                                        // A deleted row's current values cannot be read, so
                                                        // the name comes from the Original version and no
                                                        // description is passed, since Drop does not write
                                                        // one.
                                                        if (dr.RowState == DataRowState.Deleted)
                                                        {
                                                          strProfileName =
                                                            (string)
                                                            dr[nFieldIDProfileName, DataRowVersion.Original];
                                                        }
                                                        else
                                                        {
                                                          strProfileName =
                                                            (string) dr[nFieldIDProfileName];
                                                          strDescription =
                                                            DoeUtils.IsBlankValue (dr[nFieldIDProfileDescription])
                                                              ? string.Empty
                                                              : (string) dr[nFieldIDProfileDescription];
                                                        }

                                                        GetScriptProfile(dbMailProperties, strProfileId, strProfileName, enumActionType, strDescription, sbBuffer, scriptOptions);

                                                        // Each profile statement gets its own line.
                                                        if (sbBuffer.Length > 0)
                                                        {
                                                          sb.AppendLine (sbBuffer.ToString());
                                                        }
                                                      };

      // Scripts the account links of one profile row under the current enumActionType, delegating
      // to GetScriptProfileAccounts, which already ends each statement with a newline.
      EventHandler eventHandlerDBMPProfileAccountsScript =
        delegate(object oDataRow, EventArgs eUnused)
          {
            DataRow dr = (DataRow) oDataRow;

            sbBuffer.Length = 0;

            string strProfileName = null;
            object oValue;
            int nProfileID = Int32.MinValue;

            if (dr.RowState == DataRowState.Deleted)
            {
              strProfileName =
                (string)
                dr[nFieldIDProfileName, DataRowVersion.Original];
            }
            else
            {
              // The removals run before the profile's rename, so they name it as the server knows it.
              strProfileName =
                (string) dr[nFieldIDProfileName, enumActionType == EnumActionType.Drop && dr.RowState == DataRowState.Modified ? DataRowVersion.Original : DataRowVersion.Current];
              oValue = dr[nFieldIDProfileID];
              // The profile ID may be stored as SqlInt32 or int; it selects the profile's table in
              // ProfilesAccounts.
              nProfileID = (oValue is INullable)
                             ? ((SqlInt32) oValue).Value
                             : (int) oValue;
            }

            GetScriptProfileAccounts(dbMailProperties, strProfileName, nProfileID, enumActionType, sbBuffer, scriptOptions);

            if (sbBuffer.Length > 0)
            {
              sb.Append (sbBuffer.ToString());
            }
          };

      DataTable dataTableAccounts = dbMailProperties.Accounts;
      int nFieldIDAccountID = dataTableAccounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);
      int nFieldIDAccountName = dataTableAccounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nFieldIDAccountEmail = dataTableAccounts.Columns.IndexOf("Email");
      int nFieldIDAccountDescription = dataTableAccounts.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Description);
      // Declared outside the handler and filled either by the handler or by the Unchanged-accounts
      // loop. Drop calls do not read them.
      DBMailAccountData dbMailAccountDataTarget = null;
      DBMailAccountData dbMailAccountDataOriginal = null;

      // Scripts one account row. It collects the original name for rename detection and, except
      // for deletes, the current values plus the target and original DBMailAccountData for that
      // ID.
      EventHandler eventHandlerDBMPAccountsScript = delegate(object oDataRow, EventArgs eUnused)
                                                      {
                                                        DataRow dr = (DataRow) oDataRow;

                                                        sbBuffer.Length = 0;

                                                        string strAccountName = null;
                                                        string strAccountNameOriginal = null;
                                                        string strDescription = null;
                                                        string strEmail = null;
                                                        int nAccoundId = Int32.MinValue;

                                                        // Added rows have no Original version, and reading
                                                        // one would throw, so they keep a null original
                                                        // name.
                                                        if (dr.RowState != DataRowState.Added)
                                                        {
                                                          strAccountNameOriginal =
                                                            (string)
                                                            dr[nFieldIDAccountName, DataRowVersion.Original];
                                                        }

                                                        if (dr.RowState == DataRowState.Deleted)
                                                        {
                                                          strAccountName =
                                                            (string)
                                                            dr[nFieldIDAccountName, DataRowVersion.Original];
                                                        }
                                                        else
                                                        {
                                                          strAccountName =
                                                            (string) dr[nFieldIDAccountName];
                                                          strEmail =
                                                            (string)dr[nFieldIDAccountEmail];
                                                          strDescription =
                                                            DoeUtils.IsBlankValue (dr[nFieldIDAccountDescription])
                                                              ? string.Empty
                                                              : (string) dr[nFieldIDAccountDescription];
                                                          object oValue = dr[nFieldIDAccountID];
                                                          nAccoundId = (oValue is INullable)
                                                                         ? ((SqlInt32) oValue).Value
                                                                         : (int) oValue;
                                                          // The indexer throws KeyNotFoundException when a
                                                          // non-deleted account row has no AccountsData entry.
                                                          dbMailAccountDataTarget = dbMailProperties.AccountsData[nAccoundId];
                                                          // A new account has no original entry, so the
                                                          // original stays null and GetScriptAccount writes
                                                          // every optional parameter.
                                                          dbMailProperties.DbMailDataOriginal.AccountsData.TryGetValue(nAccoundId, out dbMailAccountDataOriginal);
                                                        }

                                                        GetScriptAccount(dbMailProperties, nAccoundId, strAccountName, strAccountNameOriginal, 
                                                          enumActionType, strEmail, strDescription, dbMailAccountDataTarget, dbMailAccountDataOriginal,
                                                          sbBuffer, scriptOptions);

                                                        if (sbBuffer.Length > 0)
                                                        {
                                                          sb.AppendLine (sbBuffer.ToString());
                                                        }
                                                      };


      DataTable dataTableUsers = dbMailProperties.Users;

      int nFieldIDUserName = dataTableUsers.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Name);
      int nFieldIDUserID = dataTableUsers.Columns.IndexOf (ConstStrings.SqlTrlColumnName_Id);

      // Scripts one principal's grant changes. The public SID is written with the public principal
      // name instead of its display text.
      EventHandler eventHandlerDBMPUserProfilesScript = delegate(object oDataRow, EventArgs eUnused)
                                                          {
                                                            DataRow dr = (DataRow) oDataRow;

                                                            sbBuffer.Length = 0;

                                                            SqlBinary sqlBinSID = (SqlBinary) dr[nFieldIDUserID];

                                                            string strUserName = SqlBoolean.True == (sqlBinSID == PublicDBMailAccessSIDValue)
                                                                                   ? ConstStrings.SqlPrincipal_public 
                                                                                   : (string) dr[nFieldIDUserName];

                                                            GetScriptUserProfiles(dbMailProperties, strUserName, sqlBinSID, enumActionType, sbBuffer, scriptOptions);

                                                            if (sbBuffer.Length > 0)
                                                            {
                                                              sb.Append (sbBuffer.ToString());
                                                            }
                                                          };

      // Drop phases come first: grants are removed before the profiles they refer to are deleted.
      enumActionType = EnumActionType.Drop;
      foreach (DataRow dr in dataTableUsers.Rows)
      {
        eventHandlerDBMPUserProfilesScript (dr, null);
      }

      enumActionType = EnumActionType.Drop;
      // Deleted profiles are dropped before the link removals and account deletes below.
      foreach (DataRow dr in dataTableProfiles.Select (null, null, DataViewRowState.Deleted))
      {
        eventHandlerDBMPProfilesScript (dr, null);
      }

      enumActionType = EnumActionType.Drop;
      // For profiles that still exist, removed account links are dropped before any account is
      // deleted.
      foreach (DataRow dr in dataTableProfiles.Select (null, null, DataViewRowState.CurrentRows))
      {
        eventHandlerDBMPProfileAccountsScript (dr, null);
      }

      enumActionType = EnumActionType.Drop;
      // Accounts are deleted only after the link removals above have been written.
      foreach (DataRow dr in dataTableAccounts.Select (null, null, DataViewRowState.Deleted))
      {
        eventHandlerDBMPAccountsScript (dr, null);
      }


      // New accounts are created before any profile link that might name them.
      enumActionType = EnumActionType.Create;

      foreach (DataRow dr in dataTableAccounts.Select(null, null, DataViewRowState.Added))
      {
        eventHandlerDBMPAccountsScript(dr, null);
      }

      enumActionType = EnumActionType.Alter;
      // Modified account rows are altered, adding @account_id when the name changed.
      foreach (DataRow dr in dataTableAccounts.Select(null, null, DataViewRowState.ModifiedCurrent))
      {
        eventHandlerDBMPAccountsScript(dr, null);
      }
      // Unchanged rows can still carry SMTP edits held only in AccountsData. The two entries for
      // the account ID are compared with !=, and the row is scripted as an Alter when they differ.
      foreach (DataRow dr in dataTableAccounts.Select(null, null, DataViewRowState.Unchanged))
      {
        object oValue = dr[nFieldIDAccountID];
        int nProfileID = (oValue is INullable)
          ? ((SqlInt32)oValue).Value
          : (int)oValue;
        dbMailProperties.AccountsData.TryGetValue(nProfileID, out dbMailAccountDataTarget);
        dbMailProperties.DbMailDataOriginal.AccountsData.TryGetValue(nProfileID, out dbMailAccountDataOriginal);
        if (dbMailAccountDataTarget != dbMailAccountDataOriginal)
        {
          eventHandlerDBMPAccountsScript(dr, null);
        }
      }

      // script of new profile must come before script of what profile belongs to it!
      foreach (DataRow dr in dataTableProfiles.Select (null, null, DataViewRowState.Added))
      {
        // For each new profile: create it, add its account links, then update any modified links.
        // The profile has to exist before its links are added.
        enumActionType = EnumActionType.Create;
        eventHandlerDBMPProfilesScript (dr, null);
        eventHandlerDBMPProfileAccountsScript (dr, null);
        enumActionType = EnumActionType.Alter;
        eventHandlerDBMPProfileAccountsScript (dr, null);
      }

      // A modified profile is updated first, then its links are added and altered.
      foreach (DataRow dr in dataTableProfiles.Select(null, null, DataViewRowState.ModifiedCurrent))
      {
        enumActionType = EnumActionType.Alter;
        eventHandlerDBMPProfilesScript(dr, null);
        enumActionType = EnumActionType.Create;
        eventHandlerDBMPProfileAccountsScript(dr, null);
        enumActionType = EnumActionType.Alter;
        eventHandlerDBMPProfileAccountsScript(dr, null);
      }
      // Profiles that did not change may still have link changes of their own.
      foreach (DataRow dr in dataTableProfiles.Select(null, null, DataViewRowState.Unchanged))
      {
        enumActionType = EnumActionType.Create;
        eventHandlerDBMPProfileAccountsScript(dr, null);
        enumActionType = EnumActionType.Alter;
        eventHandlerDBMPProfileAccountsScript(dr, null);
      }

      // Grants are added and then updated last, after every profile they might reference exists.
      foreach (DataRow dr in dataTableUsers.Rows)
      {
        enumActionType = EnumActionType.Create;
        eventHandlerDBMPUserProfilesScript (dr, null);
        enumActionType = EnumActionType.Alter;
        eventHandlerDBMPUserProfilesScript (dr, null);
      }

      return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// One statement to add, update or delete a profile by name (a renamed one by its id). Any other action type writes
    /// nothing and sets no flag.
    /// </summary>
    public static string GetScriptProfile(DBMailProperties dbMailProperties, string sProfileId, string sProfileName, EnumActionType enumActionType, string sDescription, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      // Any other action value leaves this null, and nothing is written.
      string strStoredProcName = null;
      switch (enumActionType)
      {
        case EnumActionType.Create:
          strStoredProcName = "sysmail_add_profile_sp";
          break;

        case EnumActionType.Alter:
          strStoredProcName = "sysmail_update_profile_sp";
          break;

        case EnumActionType.Drop:
          strStoredProcName = "sysmail_delete_profile_sp";
          break;
      }

      if (strStoredProcName != null)
      {
        sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(" ");
        sb.Append(DoeUtils.CompoundName(new string[] { "msdb", ConstStrings.SqlPrincipal_dbo, strStoredProcName }));
        // Set only for a rename. For example, id "5" and new name N give "@profile_id = 5,
        // @profile_name = " followed by N, so the server finds the profile by ID and takes the new
        // name.
        if (sProfileId != null)
        {
          sb.Append(" ").Append("@profile_id = ").Append(sProfileId).Append(",");
        }
        sb.Append(" ").Append("@profile_name = ").Append(DoeUtils.EncloseInScriptString(sProfileName));
        // Delete needs only the name; add and update also carry the description.
        if (enumActionType != EnumActionType.Drop)
        {
          sb.Append(", ").Append("@description = ").Append(DoeUtils.EncloseInScriptString(sDescription));
        }

        // The bit is set only when a statement was written.
        dbMailProperties._bv32NotificationState[(int)NotificationState.DBMailProfilesAccounts] = true;
      }
      return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// Writes the link calls for one profile. The action type selects which rows are visited:
    /// Deleted for Drop, Added for Create, and ModifiedCurrent for Alter. A profile ID with no
    /// table writes nothing.
    /// </summary>
    public static  string GetScriptProfileAccounts(DBMailProperties dbMailProperties, string sProfileName, int nProfileID, EnumActionType enumActionType, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      DataTable dtAccounts = null;
      dbMailProperties.ProfilesAccounts.TryGetValue(nProfileID, out dtAccounts);

      if (dtAccounts != null)
      {
        int nColIdAccountPriority = dtAccounts.Columns.IndexOf("AccountPriority");
        int nColIdAccountName = dtAccounts.Columns.IndexOf("AccountName");

        StringBuilder sbBuffer = new StringBuilder(InitialScriptLength);
        EventHandler eventHandlerDBMPProfileAccountsScript = delegate(object oDataRow, EventArgs eUnused)
                                                               {
                                                                 DataRow dr = (DataRow) oDataRow;

                                                                 sbBuffer.Length = 0;

                                                                 string strAccountName = null;
                                                                 object oValue;
                                                                 // Stays Int32.MinValue for deleted rows, since
                                                                 // GetScriptProfileAccount omits the sequence number
                                                                 // on Drop.
                                                                 int nAccountSequenceOrder = Int32.MinValue;

                                                                 // A deleted link's current values cannot be read, so
                                                                 // its account name comes from the Original version.
                                                                 if (dr.RowState == DataRowState.Deleted)
                                                                 {
                                                                   strAccountName =
                                                                     (string)
                                                                     dr[nColIdAccountName, DataRowVersion.Original];
                                                                 }
                                                                 else
                                                                 {
                                                                   strAccountName =
                                                                     (string) dr[nColIdAccountName];
                                                                   oValue = dr[nColIdAccountPriority];
                                                                   // AccountPriority becomes the sequence number and
                                                                   // may be stored as SqlInt32 or int.
                                                                   nAccountSequenceOrder = (oValue is INullable)
                                                                                             ? ((SqlInt32) oValue).Value
                                                                                             : (int) oValue;
                                                                 }

                                                                 if (strAccountName != null)
                                                                 {
                                                                   GetScriptProfileAccount(sProfileName, strAccountName, 
                                                                     nAccountSequenceOrder, enumActionType, sbBuffer, scriptOptions);

                                                                   // The bit is set once for each link row visited.
                                                                   dbMailProperties._bv32NotificationState[(int)NotificationState.DBMailProfilesAccounts] = true;
                                                                 }

                                                                 if (sbBuffer.Length > 0)
                                                                 {
                                                                   // Each link statement ends with a newline.
                                                                   sb.AppendLine (sbBuffer.ToString());
                                                                 }
                                                               };

        if (enumActionType == EnumActionType.Drop)
        {
          foreach (DataRow dr in dtAccounts.Select(null, null, DataViewRowState.Deleted))
          {
            eventHandlerDBMPProfileAccountsScript(dr, null);
          }
        }
        else if (enumActionType == EnumActionType.Create)
        {
          foreach (DataRow dr in dtAccounts.Select(null, null, DataViewRowState.Added))
          {
            eventHandlerDBMPProfileAccountsScript(dr, null);
          }
        }
        else if (enumActionType == EnumActionType.Alter)
        {
          foreach (DataRow dr in dtAccounts.Select(null, null, DataViewRowState.ModifiedCurrent))
          {
            eventHandlerDBMPProfileAccountsScript(dr, null);
          }
        }
      }

      return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// Writes one add, update or delete call for a profile-account link. For example, profile P,
    /// account A, priority 2 and Create add A to P with sequence number 2. Any other action value
    /// writes nothing.
    /// </summary>
    public static string GetScriptProfileAccount(string sProfileName, string sAccountName, int nAccountSequenceOrder, EnumActionType enumActionType, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      string strStoredProcName = null;
      switch(enumActionType)
      {
        case EnumActionType.Create:
          strStoredProcName = "sysmail_add_profileaccount_sp";
          break;

        case EnumActionType.Alter:
          strStoredProcName = "sysmail_update_profileaccount_sp";
          break;

        case EnumActionType.Drop:
          strStoredProcName = "sysmail_delete_profileaccount_sp";
          break;
      }

      if (strStoredProcName != null)
      {
        sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(" ");
        sb.Append(DoeUtils.CompoundName(new string[] { "msdb", ConstStrings.SqlPrincipal_dbo, strStoredProcName }));
        sb.Append(" ").Append("@profile_name = ").Append(DoeUtils.EncloseInScriptString(sProfileName));
        sb.Append(", ").Append("@account_name = ").Append(DoeUtils.EncloseInScriptString(sAccountName));
        if (enumActionType != EnumActionType.Drop)
        {
          // Delete needs only the two names, so the sequence number is written only for add and
          // update.
          sb.Append(", ").Append("@sequence_number = ").Append(DoeUtils.IntToScriptString(nAccountSequenceOrder));
        }
      }

      return (sbScript == null) ? sb.ToString() : null;
    }


    /// <summary>
    /// Writes one add, update or delete call for an account. Optional SMTP parameters are written
    /// only when there is no original or the value differs from it, so a new account gets all of
    /// them and an altered account gets only its changes.
    /// </summary>
    public static string GetScriptAccount(DBMailProperties dbMailProperties, int nAccoundId, string sAccountName, string sAccountNameOriginal, EnumActionType enumActionType, string sEmail, string sDescription, DBMailAccountData dbMailAccountDataTarget, DBMailAccountData dbMailAccountDataOriginal, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      string strStoredProcName = null;
      switch (enumActionType)
      {
        case EnumActionType.Create:
          strStoredProcName = "sysmail_add_account_sp";
          break;

        case EnumActionType.Alter:
          strStoredProcName = "sysmail_update_account_sp";
          break;

        case EnumActionType.Drop:
          strStoredProcName = "sysmail_delete_account_sp";
          break;
      }

      if (strStoredProcName != null)
			{
				sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(" ");
				sb.Append(DoeUtils.CompoundName(new string[] {"msdb", ConstStrings.SqlPrincipal_dbo, strStoredProcName}));
        // On a rename, @account_id comes first so the server finds the account by ID while
        // @account_name carries the new name; for example, account 7 renamed gives "@account_id =
        // 7, " before the name.
        if ((EnumActionType.Alter == enumActionType) &&
            (DoeUtils.CompareDatabaseNames(sAccountName, sAccountNameOriginal) != 0))
        {
          sb.Append(" ").Append("@account_id = ").Append(nAccoundId.ToString()).Append(", ");
        }
				sb.Append(" ").Append("@account_name = ").Append(DoeUtils.EncloseInScriptString(sAccountName));
				// Delete carries only the account name.
				if (enumActionType != EnumActionType.Drop)
				{
					sb.Append(", ").Append("@email_address = ").Append(DoeUtils.EncloseInScriptString(sEmail));
					sb.Append(", ").Append("@description = ").Append(DoeUtils.EncloseInScriptString(sDescription));

          if (dbMailAccountDataOriginal == null || 
            dbMailAccountDataTarget.DisplayName != dbMailAccountDataOriginal.DisplayName)
          {
            sb.Append(", ").Append("@display_name = ").Append(
              DoeUtils.EncloseInScriptString(dbMailAccountDataTarget.DisplayName));
          }

          if (dbMailAccountDataOriginal == null ||
            dbMailAccountDataTarget.EmailReplyTo != dbMailAccountDataOriginal.EmailReplyTo)
          {
            sb.Append(", ").Append("@replyto_address = ").Append(
              DoeUtils.EncloseInScriptString(dbMailAccountDataTarget.EmailReplyTo));
          }

          if (dbMailAccountDataOriginal == null ||
            dbMailAccountDataTarget.SMTPServerName != dbMailAccountDataOriginal.SMTPServerName)
          {
            sb.Append(", ").Append("@mailserver_name = ").Append(
              DoeUtils.EncloseInScriptString(dbMailAccountDataTarget.SMTPServerName));
          }
          
          if (dbMailAccountDataOriginal == null ||
            dbMailAccountDataTarget.SMTPPort != dbMailAccountDataOriginal.SMTPPort)
          {
            sb.Append(", ").Append("@port = ").Append(
              DoeUtils.IntToScriptString(dbMailAccountDataTarget.SMTPPort));
          }

          // User name and password are always written together. With the loaded placeholder
          // password left in place and the user name unchanged, neither is written.
          if (dbMailAccountDataOriginal == null ||
            DoeUtils.CompareNetworkAccountNames(dbMailAccountDataTarget.UserName, dbMailAccountDataOriginal.UserName) != 0 ||
            DoeUtils.CompareOrdinalStrings(dbMailAccountDataTarget.Password, dbMailAccountDataOriginal.Password, false) != 0)
          {
            sb.Append(", ").Append("@username = ").Append(
              DoeUtils.EncloseInScriptString(dbMailAccountDataTarget.UserName));
            // The password text is produced by PasswordToScriptString under the script options.
            sb.Append(", ").Append("@password = ").Append(
              DoeUtils.PasswordToScriptString(dbMailAccountDataTarget.Password, scriptOptions));
          }
          
          if (dbMailAccountDataOriginal == null ||
            dbMailAccountDataTarget.AuthenticationType != dbMailAccountDataOriginal.AuthenticationType)
          {
            // Writes 1 only for WinAuthSQLServiceType; every other authentication type, including
            // basic, writes 0.
            sb.Append(", ").Append("@use_default_credentials = ").Append(
              DoeUtils.IntToScriptString((dbMailAccountDataTarget.AuthenticationType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumAuthenticationTypeSMTP.WinAuthSQLServiceType) ? 1 : 0 ));
          }

          if (dbMailAccountDataOriginal == null ||
            dbMailAccountDataTarget.RequireSSL != dbMailAccountDataOriginal.RequireSSL)
          {
            sb.Append(", ").Append("@enable_ssl = ").Append(
              DoeUtils.IntToScriptString(dbMailAccountDataTarget.RequireSSL ? 1 : 0));
          }
				}

        // The bit is set for add, update and delete alike.
        dbMailProperties._bv32NotificationState[(int)NotificationState.DBMailAccounts] = true;
			}

			return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// Scripts one principal's grant changes for one action type. Only ModifiedCurrent rows are
    /// visited, and each row's HasAccess change decides its own action. A statement is written only
    /// when that action matches the one passed in, so the Drop, Create and Alter passes each take
    /// their share.
    /// </summary>
    public static string GetScriptUserProfiles(DBMailProperties dbMailProperties, string sUserName, SqlBinary slqbinUserID, EnumActionType enumActionType, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      DataTable dataTableProfiles = null;
      // A SID with no profile table writes nothing.
      dbMailProperties.UsersProfiles.TryGetValue (slqbinUserID, out dataTableProfiles);

      if (dataTableProfiles != null)
      {
        int nColIdProfileName = dataTableProfiles.Columns.IndexOf ("ProfileName");
        int nColIdIsDefaultProfile = dataTableProfiles.Columns.IndexOf ("IsDefaultProfile");
        int nColIdHasAccess = dataTableProfiles.Columns.IndexOf ("HasAccess");

        StringBuilder sbBuffer = new StringBuilder(InitialScriptLength);
        EventHandler eventHandlerDBMPUserProfilesScript = delegate(object oDataRow, EventArgs eUnused)
                                                            {
                                                              sbBuffer.Length = 0;

                                                              DataRow dr = (DataRow) oDataRow;


                                                              string strProfileName = (string) dr[nColIdProfileName];

                                                              object oValue = dr[nColIdIsDefaultProfile];

                                                              bool bCurrentHasAccess = (bool) dr[nColIdHasAccess];
                                                              // The Original version exists because LoadSecurity
                                                              // accepted these rows, and only ModifiedCurrent rows
                                                              // reach this handler.
                                                              bool bOriginalHasAccess = (bool) dr[nColIdHasAccess, DataRowVersion.Original];

                                                              // Same value means an update (for example, only the
                                                              // default flag changed). False to true means an add,
                                                              // and true to false means a delete.
                                                              EnumActionType enumActionTypeInner =
                                                                bCurrentHasAccess == bOriginalHasAccess
                                                                  ? EnumActionType.Alter
                                                                  : bCurrentHasAccess
                                                                      ? EnumActionType.Create
                                                                      : EnumActionType.Drop;
 

                                                              if ((strProfileName != null) && (enumActionType == enumActionTypeInner))
                                                              {
                                                                // IsDefaultProfile may be stored as SqlBoolean or
                                                                // bool, and it is read only when a statement will be
                                                                // written.
                                                                bool bIsDefaultProfile = (oValue is INullable)
                                                                                           ? ((SqlBoolean) oValue).Value
                                                                                           : (bool) oValue;
                                                                GetScriptUserProfile(dbMailProperties, sUserName, strProfileName, bIsDefaultProfile, enumActionTypeInner, sbBuffer, scriptOptions);
                                                              }

                                                              if (sbBuffer.Length > 0)
                                                              {
                                                                sb.AppendLine(sbBuffer.ToString());
                                                              }
                                                            };

        foreach (DataRow dr in dataTableProfiles.Select (null, null, DataViewRowState.ModifiedCurrent))
        {
          eventHandlerDBMPUserProfilesScript (dr, null);
        }
      }

      return (sbScript == null) ? sb.ToString() : null;
    }

    /// <summary>
    /// Writes one add, update or delete call for a principal's grant on a profile; any other action
    /// value writes nothing.
    /// </summary>
    public static string GetScriptUserProfile(DBMailProperties dbMailProperties, string sUserName, string sProfileName, bool bIsDefaultProfile, EnumActionType enumActionType, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder sb = sbScript ?? new StringBuilder(InitialScriptLength);

      string strStoredProcName = null;
      switch(enumActionType)
      {
        case EnumActionType.Create:
          strStoredProcName = "sysmail_add_principalprofile_sp";
          break;

        case EnumActionType.Alter:
          strStoredProcName = "sysmail_update_principalprofile_sp";
          break;

        case EnumActionType.Drop:
          strStoredProcName = "sysmail_delete_principalprofile_sp";
          break;
      }

      if (strStoredProcName != null)
      {
        sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(" ");
        sb.Append(DoeUtils.CompoundName(new string[] { "msdb", ConstStrings.SqlPrincipal_dbo, strStoredProcName }));
        sb.Append(" ").Append("@principal_name = ").Append(DoeUtils.EncloseInScriptString(sUserName));
        sb.Append(", ").Append("@profile_name = ").Append(DoeUtils.EncloseInScriptString(sProfileName));
        // Delete needs only the principal and profile names, so @is_default is written only for
        // add and update.
        if (enumActionType != EnumActionType.Drop)
        {
          sb.Append(", ").Append("@is_default = ").Append(DoeUtils.IntToScriptString(bIsDefaultProfile ? 1 : 0));
        }

        // The bit is set only when a statement was written.
        dbMailProperties._bv32NotificationState[(int)NotificationState.DBMailUsers] = true;
      }
      return (sbScript == null) ? sb.ToString() : null;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Returns TRUE if creation script of DatabaseMail service is needed
    /// </summary>
    private bool IsCreateOrAlterNeed()
    {
      // Uses DBMailData's inequality operator; when it reports equal, GetScript writes nothing at
      // all.
      bool bRetVal = DbMailDataTarget != DbMailDataOriginal;
      return bRetVal;
    }
    #endregion
  }
}
