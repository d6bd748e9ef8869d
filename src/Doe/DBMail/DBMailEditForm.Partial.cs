/*
 * Drives a multi-page editor for SQL Server Database Mail settings and loads each page's data only
 * the first time the user switches to it. Page switches go through ActivatePage, which enables
 * only the chosen page and uses a bit vector so each page's activation handler runs once. The
 * General page creates the shared DBMailProperties object that every later load, validation, event
 * handler and script step reads, so General must be activated before any other page, GetScript or
 * Execute. Pages stay in sync through events wired when they are activated. GetScript validates,
 * loads any sections not yet loaded, then builds the script from the shared object.
 */
#region Using Directives

using DevExpress.XtraEditors;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;

#endregion Using Directives
 
namespace Quest.Toad.SqlServer.Doe.DBMail
{
     public sealed partial class DBMailEditForm : SqlServerDoeForm
     {
          #region Constructor and Data Members

          /// <summary>
          /// Base constructor
          /// </summary>
          public DBMailEditForm()
          {
               // Windows Form Designer support
               InitializeComponent();

               InitializeComponentOwn();
          }

          /// <summary>
          /// Runs after InitializeComponent has built the pages; it sets the SQL page's help topic
          /// and a localized type name, clears the operation text and marks the object name as
          /// empty.
          /// </summary>
          private void InitializeComponentOwn()
          {
               helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
               helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");

               DatabaseType = Global.GetString(typeof (DBMailEditForm), "Database Mail Properties");
               Operation = String.Empty;
               IsDatabaseObjectNameEmpty = true;
          }

          /// <summary>
          /// One bit per PageIndexIDFlags value records which pages have already run their
          /// activation handler; the flag value itself is the BitVector32 mask, so each flag must
          /// be a single bit.
          /// </summary>
          private BitVector32 _bv32PagesActivated = new BitVector32();

          /// <summary>
          /// Shared model created in OnGeneralActivated; it stays null until the General page has
          /// been activated, and the loaders, validation, page handlers and Execute all dereference
          /// it.
          /// </summary>
          private DBMailProperties dbMailProperties;
          /// <summary>
          /// Each flag is set once its section of dbMailProperties has loaded, so the loader for
          /// that section runs at most once per form even when several pages and GetScript ask for
          /// the same data.
          /// </summary>
          private bool bProfilesLoaded;
          private bool bAccountsLoaded;
          private bool bSecurityLoaded;

          #endregion Constructor and Data Members


          #region Events Overrides

          /// <summary>
          /// OnLoad event
          /// </summary>
          /// <param name="e"></param>
          protected override void OnLoad(EventArgs e)
          {
               base.OnLoad(e);
          }

          /// <summary>
          /// Assembles the SQL script for modification of the database mail settings.
          /// </summary>
          /// <returns> The SQL script and any error messages.</returns>
          public override ScriptInfo GetScript()
          {
               ScriptInfo scriptInfo = new ScriptInfo();

               // Validation runs first; when it fails, scriptInfo carries only the errors and no
               // script is generated.
               if (CheckForErrors(scriptInfo))
               {
                    // Initializing Profiles and Accounts for checking duplicates on creating scripts
                    LoadProfiles();
                    // Each loader does nothing if its page already loaded the data, so this fills
                    // in only the sections the user never opened.
                    LoadAccounts();
                    LoadSecurity();

                    // Builds the script from the shared model; the text reaches the caller only by
                    // being appended to each notification collected during this scripting pass.
                    string generatedScript = this.dbMailProperties.GetScript(null);
                    NotificationInfoCollection notificationInfoCollection =
                         this.dbMailProperties.GetLastScriptingNotifications();

                    foreach (NotificationInfo notificationInfo in notificationInfoCollection)
                    {
                         notificationInfo.Append(generatedScript);
                    }

                    scriptInfo.NotificationInfo.AddRange(notificationInfoCollection);
               }

               return scriptInfo;
          }

          #endregion Events Overrides


          #region Initialize

          /// <summary>
          /// Initialize the form contents.
          /// </summary>
          protected override void Initialize()
          {
               base.Initialize();

               // Without a TRL the page-change handler is never attached, so no page runs its
               // activation handler or loads data.
               if (Trl == null)
                    return;

               ScriptCashing = false;
               // This handler is the only route to ActivatePage, so each page's data loads on the
               // first switch to that page.
               this.ActivePageChanged += new EventHandler(OnActivePageChanged_NotInherited);
          }

          #endregion Initialize


          #region TRL

          /// <summary>
          /// Returns TRL type.
          /// </summary>
          protected override System.Type TrlType
          {
               // The General page does not read from this TRL; it reads from a separate
               // server-properties TRL for the same connection.
               get { return typeof(Trl.DBMail.DBMailListTrl); }
          }

          #endregion TRL


          #region Enumerations

          /// <summary>
          /// In our case helper of "PageIndexIDFlags" Enum
          /// </summary>
          /// <param name="pageIndexID"> value from "PageIndexID" </param>
          /// <returns> composit value from "PageIndexIDFlags" we will substitute into bit vector </returns>
          private static PageIndexIDFlags ConvertFrom(PageIndexID pageIndexID)
          {
               // A switch is needed because the two enums order Accounts and Profiles differently:
               // Accounts is index 1 but flag 4, whereas shifting 1 by the index would give 2,
               // which is the Profiles flag. Values not listed, including None, map to None.
               PageIndexIDFlags pageIndexIDFlags = PageIndexIDFlags.None;
               switch (pageIndexID)
               {
               case PageIndexID.General:
                    pageIndexIDFlags = PageIndexIDFlags.General;
                    break;
               case PageIndexID.Profiles:
                    pageIndexIDFlags = PageIndexIDFlags.Profiles;
                    break;
               case PageIndexID.Accounts:
                    pageIndexIDFlags = PageIndexIDFlags.Accounts;
                    break;
               case PageIndexID.Security:
                    pageIndexIDFlags = PageIndexIDFlags.Security;
                    break;
               case PageIndexID.Script:
                    pageIndexIDFlags = PageIndexIDFlags.Script;
                    break;
               }

               return pageIndexIDFlags;
          }

          /// <summary>
          /// ID pages
          /// </summary>
          private enum PageIndexID
          {
               /// <summary>
               /// The first four values must match the order in which the designer adds the pages
               /// (General, Accounts, Profiles, Security), because OnActivePageChanged_NotInherited
               /// casts PageIndex straight to this enum and ActivatePage uses it as a list
               /// position.
               /// </summary>
               None = -1,
               General = 0,
               Accounts = 1,
               Profiles = 2,
               Security = 3,
               Script = 4
          }

          /// <summary>
          /// Flag to remember active page
          /// </summary>
          [Flags]
          private enum PageIndexIDFlags
          {
               /// <summary>
               /// Each member is a distinct bit so it can serve directly as a BitVector32 mask.
               /// </summary>
               None = 0,
               General = 1,
               Profiles = 2,
               Accounts = 4,
               Security = 8,
               Script = 16
          }

          #endregion Enumerations


          #region Activated Pages

          private void OnGeneralActivated(object sender, EventArgs e)
          {
               TrlParser trlParser = new TrlParser(Trl.Location);
               // The settings come from the server-properties TRL for the current connection, not
               // from this form's own Trl.
               ITrl trlServerProperties = Quest.Toad.SqlServer.Trl.ServerProperties.ServerTrl.GetTrl(Connection);

               this.dbMailProperties = new DBMailProperties(trlServerProperties);
               // The reset handler below is attached only once, because OnPageActivated calls this
               // method only on the first visit; a second call would replace dbMailProperties and
               // add a second handler.
               this.dbMailPropertiesEditControl.Activate(this.dbMailProperties, ActionType);

               // Handle events
               this.dbMailPropertiesEditControl.PropertiesReset += delegate(object oSenderPar, EventArgs eventArgsUnusedPar)
                    {
                         // Restores the default values in the model, then pushes them back into
                         // the editor control.
                         this.dbMailProperties.DbMailDataTarget.ResetToToadDefaultValues();
                         this.dbMailPropertiesEditControl.RefreshControl(this.dbMailProperties);
                    };
          }

          private void OnProfilesActivated(object sender, EventArgs e)
          {
               // Profiles must be loaded before Activate receives the profiles and their account
               // links, and accounts must be loaded before the control gets the account list.
               LoadProfiles();

               this.dbMailProfilesControl.Activate(this.dbMailProperties.Profiles, this.dbMailProperties.ProfilesAccounts);
               LoadAccounts();
               this.dbMailProfilesControl.AccountsList = this.dbMailProperties.AccountsList;

               // Handle events
               this.dbMailProfilesControl.ProfileAccountChanged += new DataTableCellChangedHandler(dbMailProperties.OnProfileAccountChanged);
               // Dispose unsubscribes the ProfileAccountChanged handler added just above. When the
               // profile list changes, the refreshed list goes to the Security control and its
               // built flags are reset, even if the Security page has not been opened yet.
               this.dbMailProfilesControl.ProfilesListChanged += delegate(object oSender, EventArgs eventArgs)
                    {
                         this.dbMailProperties.RefreshProfilesList();
                         this.dbMailSecurityControl.ProfilesList = this.dbMailProperties.ProfilesList;
                         this.dbMailSecurityControl.ResetBuiltFlagToAllProfiles();
                    };
          }

          private void OnAccountsActivated(object sender, EventArgs e)
          {
               LoadAccounts();
               this.dbMailAccountsControl.Activate(this.dbMailProperties.Accounts, this.dbMailProperties.AccountsData);

               // Handle events
               this.dbMailAccountsControl.AnyDataChanged += delegate(object oSender, EventArgs eventArgs)
                    {
                         // Account edits refresh the account list and push it to the Profiles
                         // control, whether or not that page has been opened.
                         this.dbMailProperties.RefreshAccountsList();
                         this.dbMailProfilesControl.AccountsList = this.dbMailProperties.AccountsList;
                    };
          }

          private void OnSecurityActivated(object sender, EventArgs e)
          {
               // The security control needs the profile list as well as the user data, and it
               // receives ProfilesList before Activate.
               LoadProfiles();
               LoadSecurity();
               this.dbMailSecurityControl.ProfilesList = this.dbMailProperties.ProfilesList;
               this.dbMailSecurityControl.Activate(this.dbMailProperties.Users, this.dbMailProperties.UsersProfiles);
          }

          private void OnScriptActivated(object sender, EventArgs e)
          {
          }

          private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
          {
               ActivatePage((PageIndexID)PageIndex);
          }

          private void ActivatePage(PageIndexID pageIndexID)
          {
               // The page is found by its position in SelectPageList, so pageIndexID must be a
               // valid position in that list.
               DoePageControl pageControl = (DoePageControl)this.SelectPageList.Items[(int)pageIndexID].Value;
               pageControl.Enabled = true; // disalbed some active pages when some asynch calls execute
               // The index is converted to its flag so it can be checked against the bit vector of
               // visited pages.
               PageIndexIDFlags pageIndexIDFlags = ConvertFrom(pageIndexID);
               this.OnPageActivated(pageIndexIDFlags);

               // Every other page is disabled, which leaves only the active page enabled.
               for (int i = 0; i < this.SelectPageList.Items.Count; ++i)
               {
                    if (i != (int)pageIndexID)
                         ((DoePageControl)this.SelectPageList.Items[i].Value).Enabled = false;
               }
          }

          private void OnPageActivated(PageIndexIDFlags pageIndexIDFlags)
          {
               // The activation handler runs only on the first visit to a page.
               if (!_bv32PagesActivated[(int)pageIndexIDFlags])
               {
                    switch (pageIndexIDFlags)
                    {
                    case PageIndexIDFlags.General:
                         this.OnGeneralActivated(this, new EventArgs());
                         break;
                    case PageIndexIDFlags.Profiles:
                         this.OnProfilesActivated(this, new EventArgs());
                         break;
                    case PageIndexIDFlags.Accounts:
                         this.OnAccountsActivated(this, new EventArgs());
                         break;
                    case PageIndexIDFlags.Security:
                         this.OnSecurityActivated(this, new EventArgs());
                         break;
                    case PageIndexIDFlags.Script:
                         this.OnScriptActivated(this, new EventArgs());
                         break;
                    }

                    // The bit is set only after the handler returns, so if the handler throws, the
                    // page is not marked and its handler runs again on the next visit.
                    _bv32PagesActivated[(int)pageIndexIDFlags] = true;
               }
          }

          #endregion Activated Pages

          #region Additional Loading of Source Data

          private bool LoadProfiles()
          {
               // Loads once and returns true from then on; if the loader throws, the flag stays
               // false and the next call tries again.
               if (!this.bProfilesLoaded)
               {
                    this.dbMailProperties.LoadProfiles();
                    this.bProfilesLoaded = true;
               }

               return this.bProfilesLoaded;
          }

          private bool LoadAccounts()
          {
               if (!this.bAccountsLoaded)
               {
                    this.dbMailProperties.LoadAccounts();
                    this.bAccountsLoaded = true;
               }

               return this.bAccountsLoaded;
          }

          private bool LoadSecurity()
          {
               if (!this.bSecurityLoaded)
               {
                    this.dbMailProperties.LoadSecurity();
                    this.bSecurityLoaded = true;
               }

               return this.bSecurityLoaded;
          }

          #endregion Additional Loading of Source Data

          #region Validation

          private bool CheckForErrors(ScriptInfo scriptInfo)
          {
               // Clears earlier markers so that only problems found in this pass are shown.
               this.errorProvider.Clear();

               if (this.dbMailProperties.ProfilesAccounts != null)
               {
                    // Profile without Account
                    foreach (KeyValuePair<int, DataTable> pair in this.dbMailProperties.ProfilesAccounts)
                    {
                         if (pair.Key != Int32.MinValue) // current profile
                         {
                              // A profile fails when its account table is missing or empty. Each
                              // such profile adds its own error, but they all point at the same
                              // profiles control, so the control shows a single message.
                              if (pair.Value == null || pair.Value.Rows.Count <= 0)
                              {
                                   ScriptError error =
                                        new ScriptError(Global.GetString(typeof (DBMailEditForm), "Database Mail Profile without Accounts"),
                                                       Global.GetString(typeof (DBMailEditForm), "Specify SMTP account for database mail profile."),
                                                       doePageControlProfiles,
                                                       dbMailProfilesControl,
                                                       null);
                                   scriptInfo.Errors.Add(error);
                                   this.errorProvider.SetError(dbMailProfilesControl, error.Description);
                              }
                         }
                    }
               }

               // Compare Account passwords
               if (this.dbMailProperties.AccountsData != null)
               {
                    foreach (KeyValuePair<int, DBMailAccountData> pair in this.dbMailProperties.AccountsData)
                    {
                         // Each account whose password and confirmation differ adds an error
                         // against the accounts control.
                         if (!pair.Value.CheckPasswordAndConfirmation(true))
                         {
                              ScriptError error =
                                   new ScriptError(Global.GetString(typeof (DBMailEditForm), "Wrong Confirm Password"),
                                                  Global.GetString(typeof (DBMailEditForm), "The password and confirm password fields do not match."),
                                                  doePageControlAccounts,
                                                  dbMailAccountsControl,
                                                  null);
                              scriptInfo.Errors.Add(error);
                              this.errorProvider.SetError(dbMailAccountsControl, error.Description);
                         }
                    }
               }

               // Counts every error in scriptInfo. For example, two profiles without accounts give
               // two errors and a false result, so GetScript skips scripting.
               return scriptInfo.Errors.Count <= 0;
          }

          #endregion Validation

          public override bool Execute()
          {
               bool result;

               try
               {
                    // Passwords are scripted openly only while base.Execute runs; the finally
                    // block turns this off again even if execution throws.
                    dbMailProperties.ScriptOptions.ShowPasswordOpenly = true;
                    result = base.Execute();
               }
               finally
               {
                    dbMailProperties.ScriptOptions.ShowPasswordOpenly = false;
               }

               return result;
          }
     }
}
