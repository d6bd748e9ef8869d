/*
 * Dialog for creating, creating-like or altering a server or database trigger, plus a static
 * action that loads ALTER scripts for the selected triggers into an editor. Initialize picks the
 * action type and builds a ServerTriggerProperties bound to the form's TRL. It hands that object
 * to serverTriggerControl, whose TriggerNameChanged event keeps the properties and DatabaseObject
 * in step with the name. GetScript validates the shared properties object, then joins its script
 * with any extended-properties script into one NotificationInfo. AlterInEditor builds one
 * properties object per selected TRL, appends each script to a shared builder as its load
 * finishes, and opens the editor once after the last load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Quest.Toad.ActionManagement;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.DatabaseTriggers;
using Quest.Toad.SqlServer.Trl.ServerTriggers;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
   /// <summary>
   /// Add/edit dialog for server and database triggers.
   /// </summary>
   public sealed class ServerTriggerEditForm : SqlServerDoeForm
   {
      /// <summary>
      /// ServerTriggerProperties object.
      /// </summary>
      ServerTriggerProperties _serverTriggerProperties;

      /// <summary>
      /// Extended-properties page. It is created only for database triggers when not on Azure, so
      /// it stays null for server triggers and on Azure, which is why GetScript checks it before
      /// use.
      /// </summary>
      ExtendedPropertiesPage pageExtended;

      #region Constructor

      /// <summary>
      /// Constructor
      /// </summary>
      public ServerTriggerEditForm()
         : base()
      {
         // Required for Windows Form Designer support
         InitializeComponent();

         // Default caption for server triggers; Initialize replaces it with the DDL trigger name
         // when the properties report a database trigger.
         this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.ServerTrigger);
      }

      /// <summary>
      /// Initialize the dialog.
      /// </summary>
      protected override void Initialize()
      {
         // Base initialization runs first so IsAlter, IsCreate, IsCreateLike, Trl and Connection
         // are ready for the code below.
         base.Initialize();
         
         // The checks run in sequence and each later match overrides an earlier one, so CreateLike
         // wins over Create and Create wins over Alter; with no flag set the type stays Create.
         EnumActionType actionType = EnumActionType.Create;
         if (IsAlter)
         {
            actionType = EnumActionType.Alter;
         }

         if (IsCreate)
         {
            actionType = EnumActionType.Create;
         }

         if (IsCreateLike)
         {
            actionType = EnumActionType.CreateLike;
         }

         _serverTriggerProperties = new ServerTriggerProperties(this.Trl, actionType);
         this.serverTriggerControl.ActivateControl(_serverTriggerProperties);
         // DatabaseObject starts from the loaded name; the handler attached next keeps the
         // properties and DatabaseObject in step with later edits.
         this.DatabaseObject = _serverTriggerProperties.TriggerName;
         this.serverTriggerControl.TriggerNameChanged += new System.EventHandler(this.TriggerNameControl_TextChanged);
         if (_serverTriggerProperties.IsDatabaseTrigger)
         {
            this.DatabaseType = DoeUtils.GetGlobalizedName(EnumServerTriggerType.DdlTrigger);
            if (!SSPlatforms.IsAzure)
            {
               pageExtended = new ExtendedPropertiesPage();
               this.Controls.Add(pageExtended);
               this.Pages.Add(pageExtended);
               // Only Create and CreateLike initialize the page here, using the database and
               // trigger names; for Alter the page is added but not initialized in this method.
               if (_serverTriggerProperties.ActionType == EnumActionType.Create ||
                  _serverTriggerProperties.ActionType == EnumActionType.CreateLike)
               {
                  // Create and initialize.
                  pageExtended.Initialize(this.Trl.Location, ActionType,
                                          ExtendedPropsObjectInfo.GetDatabaseTriggerObjectInfo(_serverTriggerProperties.DatabaseName,
                                          _serverTriggerProperties.TriggerName), this.Connection);
               }
            }
         }
      }

      private void TriggerNameControl_TextChanged(object sender, System.EventArgs e)
      {
         // The name is copied into the properties first, because GetScript and DatabaseObject read
         // it from there.
         _serverTriggerProperties.TriggerName = serverTriggerControl.TriggerName;
         this.DatabaseObject = _serverTriggerProperties.TriggerName;
      }
      
      #endregion

      #region Overrides

      /// <summary>
      /// Check if this is the right Trl type.
      /// </summary>
      /// <param name="trl">Input Trl to check.</param>
      /// <returns>Boolean result</returns>
      protected override bool HandleType(ITrl trl)
      {
         // A TRL is accepted only if it uses this form's connection and is one of the four server
         // or database trigger item or list TRL types.
         return ((trl.Connection == Connection) && ((trl is ServerTriggerTrl) || 
                                                    (trl is DatabaseTriggerTrl) ||
                                                    (trl is ServerTriggerListTrl) || 
                                                    (trl is DatabaseTriggerListTrl)));
      }

      /// <summary>
      /// On load activate the right control
      /// </summary>
      /// <param name="e">EventArgs</param>
      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);

         // New triggers get focus in the trigger control on load; Alter leaves focus where the
         // base form puts it.
         if (this.ActionType == EnumActionType.CreateLike || this.ActionType== EnumActionType.Create)
         {
            serverTriggerControl.SetFocus();
         }

      }
      #endregion

      #region Overrides for DOE

      /// <summary>
      /// Get the DOE script.
      /// </summary>
      /// <returns>ScriptInfo</returns>
      public override ScriptInfo GetScript()
      {
         // Clears error marks from a previous run so only current errors are shown.
         errorProvider.Clear();

         ScriptInfo scriptInfo = new ScriptInfo();
         // Validation is skipped for an untouched Create, so a new dialog with no changes yields
         // no errors; any other action type, or any change, runs all four checks.
         if ((this.ActionType != EnumActionType.Create) ||
             _serverTriggerProperties.Changed ||
             _serverTriggerProperties.ChangedNameTrigger)
         {
            //Check that trigger name is not empty.
            if (string.IsNullOrEmpty(_serverTriggerProperties.TriggerName))
            {
               string heading = Global.GetString(this.GetType(), "Missing Name");
               string desc = Global.GetString(this.GetType(), "You must specify a trigger name");
               ScriptError scriptError = new ScriptError(heading, desc, GeneralPage, serverTriggerControl.MissingNameExceptionPlace);
               errorProvider.SetError(serverTriggerControl.MissingNameExceptionPlace, scriptError.Description);
               scriptInfo.Errors.Add(scriptError);
            }
            // A CreateLike whose name was not changed and whose database matches the source's
            // would repeat the source trigger's name. If OriginalProperties is null, this check is
            // skipped.
            if ((this.ActionType == EnumActionType.CreateLike) &&
                !_serverTriggerProperties.ChangedNameTrigger &&
                (_serverTriggerProperties.OriginalProperties != null) &&
                (_serverTriggerProperties.OriginalProperties.DatabaseName == _serverTriggerProperties.DatabaseName))
            {
               string heading = Global.GetString(this.GetType(), "Invalid Name");
               string desc = Global.GetString(this.GetType(), "This trigger already exists. Please specify a different trigger name.");
               ScriptError scriptError = new ScriptError(heading, desc, GeneralPage, serverTriggerControl.MissingNameExceptionPlace);
               errorProvider.SetError(serverTriggerControl.MissingNameExceptionPlace, scriptError.Description);
               scriptInfo.Errors.Add(scriptError);
            }

            // An empty event clause means no firing event was selected. The clause is built from
            // the logon/DDL choice, the events tree and the database-trigger flag.
            if (string.IsNullOrEmpty(ServerTriggerProperties.GetEventListClause(_serverTriggerProperties.LogonOrDdlTrigger,
                                                                               _serverTriggerProperties.EventsTree,
                                                                               _serverTriggerProperties.IsDatabaseTrigger)))
            {
               string title = Global.GetString(this.GetType(), "Empty Events List");
               string desc = Global.GetString(this.GetType(), "You must specify a Transact-SQL language event that, after execution, causes a DDL trigger to fire");
               ScriptError errorScript = new ScriptError(title, desc, GeneralPage, serverTriggerControl.EventListTitle);
               errorProvider.SetError(serverTriggerControl.EventListTitle, errorScript.Description);
               scriptInfo.Errors.Add(errorScript);
            }
            // A body equal to EncryptedText counts as empty, the same as a null or empty body.
            if (string.IsNullOrEmpty(_serverTriggerProperties.Body) || (_serverTriggerProperties.Body == _serverTriggerProperties.EncryptedText))
            {
               string title = Global.GetString(this.GetType(), "Empty Trigger Body");
               string desc = Global.GetString(this.GetType(), "You must specify a trigger body");
               ScriptError errorScript = new ScriptError(title, desc, GeneralPage, serverTriggerControl.TriggerBodyTitle);
               errorProvider.SetError(serverTriggerControl.TriggerBodyTitle, errorScript.Description);
               scriptInfo.Errors.Add(errorScript);
            }
         }
         // Every check runs before this point, so all errors are reported together; any error
         // stops script generation.
         if (scriptInfo.Errors.Count > 0)
         {
            return scriptInfo;
         }

         // Records the trigger's database as the Azure context database before any script is
         // built.
         ContextDatabaseForAzure = _serverTriggerProperties.DatabaseName;
         
         ObjectActivity activity = ObjectActivity.None;
         if (_serverTriggerProperties.ActionType == EnumActionType.Create)
         {
            activity = ObjectActivity.Create;
         }

         // For any action other than Create, the extended page is pointed at the current database
         // and trigger name, so its script follows a renamed trigger.
         if (activity == ObjectActivity.None)
         {
            if (pageExtended != null)
            {
               pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetDatabaseTriggerObjectInfo(_serverTriggerProperties.DatabaseName, _serverTriggerProperties.TriggerName));
            }
         }

         string script = _serverTriggerProperties.GetScript();
         
         string extended = string.Empty;
         if (_serverTriggerProperties.IsDatabaseTrigger && pageExtended != null)
         {
            extended = pageExtended.GenerateScript(false);
         }

         // When only extended properties changed, the trigger script is empty. Off Azure, a USE
         // line for the trigger's database plus a batch separator is substituted, so the
         // extended-property statements run in that database.
         if (string.IsNullOrEmpty(script) && !string.IsNullOrEmpty(extended))
         {
            if(!SSPlatforms.IsAzure)
            {
               StringBuilder sb_ = new StringBuilder();
               sb_.AppendFormat("USE {0};", ScriptUtils.EncloseInSquareBrackets(_serverTriggerProperties.DatabaseName));
               sb_.AppendLine();
               ScriptUtils.AppendGo(sb_, new ScriptOptions());
               script = sb_.ToString();
            }
         }

         // One notification carries the trigger script, then a newline and the extended script
         // when present. Its activity is Create only for Create and None otherwise.
         NotificationInfo notificationInfo = new NotificationInfo(activity, this.Trl);
         notificationInfo.Append(script);
         if (!string.IsNullOrEmpty(extended))
         {
            notificationInfo.Append(Environment.NewLine);
            notificationInfo.Append(extended);
         }
         scriptInfo.NotificationInfo.Add(notificationInfo);
         
         return scriptInfo;
      }

      #endregion

      #region Actions

      /// <summary>
      /// Opens the ALTER script of the selected triggers in the editor.
      /// </summary>
      /// <param name="sender">event sender</param>
      /// <param name="barItemClickEventArgsPar">event args</param>
      public static void AlterInEditor(Object sender, ItemClickEventArgs barItemClickEventArgsPar)
      {
         // Resolves the clicked bar item to its action entry and the TRLs selected at its
         // invocation point; a null array ends the action.
         UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(barItemClickEventArgsPar.Item);
         ITrl[] realTrls = uiActionEntry.UIInvocationPoint.GetDataTrls();
         if (realTrls == null)
         {
            return;
         }
         StringBuilder sb = new StringBuilder();
         if (realTrls.Length > 0)
         {
            // The last selected TRL supplies the connection for the script options and is the TRL
            // handed to the editor.
            ITrl itrlOpenInEditor = (realTrls[realTrls.Length - 1]);
            ScriptOptions scriptOptions_ = ScriptOptions.GetScriptOptionsAlterInEditor(itrlOpenInEditor.Connection);
            // Headers separate the scripts only when more than one trigger is selected.
            scriptOptions_.HeadersEnabled = ((realTrls.Length > 1));

            // Counts outstanding loads. Each completion decrements it, and only the one that
            // brings it to zero passes the TRL on, so the editor opens once. Example: with three
            // triggers the counter goes 2, 1, 0, and the third call opens the editor with all
            // three scripts in sb.
            int nTrlsLoadedWaitCounter = realTrls.Length;
            Action<System.Windows.RoutedEventArgs, StringBuilder, ScriptOptions , ITrl> LoadDoneHandler = null;
            LoadDoneHandler = (ePar, sbPar, scriptOptionsPar, itrlPar) =>
            {
               bool isLast = (--nTrlsLoadedWaitCounter <= 0);
               Properties_LoadDoneHandler(ePar, sbPar, scriptOptionsPar, isLast ? itrlPar : null);
            };

            for (int i = 0; i < realTrls.Length; i++)
            {
               // Each TRL is cast to LhsObjectTrl; any other type throws InvalidCastException.
               LhsObjectTrl obj = (LhsObjectTrl)(realTrls[i]);
               if (obj.IsCLRType)
               {
                  // CLR triggers are flagged as database triggers when the parser type is
                  // "DATABASE-TRIGGER". Ready properties are handled at once, others on LoadDone,
                  // so scripts are appended in completion order, which can differ from selection
                  // order.
                  ServerTriggerCLRProperties properties = new ServerTriggerCLRProperties(obj.Location, 
                                                                                   EnumActionType.Alter, 
                                                                                   obj.Connection, 
                                                                                   true,
                                                                                   obj.Parser.Type == "DATABASE-TRIGGER");
                  if (properties.IsReady)
                  {
                     LoadDoneHandler(new RoutedEventArgs(BaseSqlObject<ServerTriggerProperties>.LoadDoneEvent, properties), sb, scriptOptions_, itrlOpenInEditor);
                  }
                  else
                  {
                     properties.LoadDone += new RoutedEventHandler((senderParam, eParam) => 
                     { 
                        LoadDoneHandler(eParam, sb, scriptOptions_, itrlOpenInEditor); 
                     });
                  }
               }
               else
               {
                  // T-SQL triggers are handled synchronously, right after construction.
                  ServerTriggerProperties properties = new ServerTriggerProperties(obj, EnumActionType.Alter);
                  LoadDoneHandler(new RoutedEventArgs( BaseSqlObject<ServerTriggerProperties>.LoadDoneEvent, properties), sb, scriptOptions_, itrlOpenInEditor );
               }
            }
         }
      }

      private static void Properties_LoadDoneHandler(RoutedEventArgs e, StringBuilder sb, ScriptOptions scriptOptions_, ITrl itrl)
      {
         // Dispatches on the event source, T-SQL properties first and then CLR properties; any
         // other source adds nothing to sb.
         ServerTriggerProperties properties = e.Source as ServerTriggerProperties;

         // Set on every call because one options object is shared by all selected triggers.
         scriptOptions_.AlterBodyScript = true;
         if (properties != null)
         {
            if (scriptOptions_.HeadersEnabled)
            {
               sb.AppendLine().AppendLine(ScriptUtils.GetScriptHeader(string.Empty, properties.TriggerName, null, properties.IsDatabaseTrigger ? ToadObjectType.DatabaseTrigger : ToadObjectType.ServerTrigger, scriptOptions_));
            }
            properties.GetScript(sb, scriptOptions_);
         }
         else
         {
            ServerTriggerCLRProperties properties_ = e.Source as ServerTriggerCLRProperties;
            if (properties_ != null)
            {
               if (scriptOptions_.HeadersEnabled)
               {
                  // CLR headers take the schema, name and type from the data target's object ID
                  // rather than from the properties.
                  DBObjectIDStruct objectID = properties_.ServerTriggerCLRPropertiesDataTarget.ObjectID;
                  sb.AppendLine();
                  sb.AppendLine(ScriptUtils.GetScriptHeader(objectID.SchemaName, objectID.ObjectName, null, (objectID.ObjectType == ToadObjectType.DatabaseTrigger) ? ToadObjectType.DatabaseTrigger : ToadObjectType.ServerTrigger, scriptOptions_));
               }
               properties_.GetScript(sb, scriptOptions_, null);
            }
         }
         
         // Only the last completion receives a non-null TRL; the editor is opened through
         // Global.BeginInvoke with the shared builder.
         if (itrl != null)
         {
            Global.BeginInvoke((Action<StringBuilder, ScriptOptions, ITrl>)((StringBuilder sbParam, ScriptOptions scriptOptionsParam, ITrl itrlParam) =>
            {
               ScriptUtils.OpenScriptInEditor(sbParam, scriptOptionsParam, itrlParam);
            }), sb, scriptOptions_, itrl);
         }
      }

      #endregion

      #region Dispose

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // Designer components are disposed only on an explicit Dispose, not during finalization.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #endregion

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerTriggerEditForm));
         this.GeneralPage = new Quest.Toad.Doe.Base.DoePageControl();
         this.serverTriggerControl = new Quest.Toad.SqlServer.Doe.ServerTriggers.ServerTriggerControl();
         this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
         this.GeneralPage.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
         this.SuspendLayout();
         // 
         // GeneralPage
         // 
         this.GeneralPage.Controls.Add(this.serverTriggerControl);
         this.GeneralPage.Description = null;
         this.helpTopicProvider.SetHelpFile(this.GeneralPage, "Toad.chm");
         this.helpTopicProvider.SetHelpTopic(this.GeneralPage, "Database_Browser\\Navigate_Object_Editors.htm");
         this.GeneralPage.ImageIndex = 44;
         resources.ApplyResources(this.GeneralPage, "GeneralPage");
         this.GeneralPage.Name = "GeneralPage";
         this.GeneralPage.ShowLabel = false;
         this.GeneralPage.ShowPage = true;
         this.toolTip.SetSuperTip(this.GeneralPage, null);
         // 
         // serverTriggerControl
         // 
         resources.ApplyResources(this.serverTriggerControl, "serverTriggerControl");
         this.helpTopicProvider.SetHelpFile(this.serverTriggerControl, "");
         this.helpTopicProvider.SetHelpTopic(this.serverTriggerControl, "");
         this.serverTriggerControl.MinimumSize = new System.Drawing.Size(400, 400);
         this.serverTriggerControl.Name = "serverTriggerControl";
         this.toolTip.SetSuperTip(this.serverTriggerControl, null);
         // 
         // errorProvider
         // 
         this.errorProvider.ContainerControl = this;
         // 
         // $this
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.GeneralPage);
         this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
         this.helpTopicProvider.SetHelpTopic(this, "Schemas\\Define_Schema_Properties.htm");
         this.Name = "ServerTriggerEditForm";
         this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.GeneralPage});
         this.ShowSqlPage = true;
         this.toolTip.SetSuperTip(this, null);
         this.Controls.SetChildIndex(this.GeneralPage, 0);
         this.GeneralPage.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
         this.ResumeLayout(false);

      }

      #endregion

      /// <summary>
      /// Design-time support
      /// </summary>
      private System.ComponentModel.IContainer components;
      private DoePageControl GeneralPage;
      /// <summary>
      /// Hosts the name, event and body editors; its MissingNameExceptionPlace, EventListTitle and
      /// TriggerBodyTitle serve as anchors for validation errors.
      /// </summary>
      private ServerTriggerControl serverTriggerControl;
      private ErrorProvider errorProvider;
   }

}
