/*
 * Provides the SQL Server synonym create/alter dialog. Initialize reads the object's TRL and fills
 * the synonym control, and on non-Azure connections it also adds an extended-properties page.
 * GetScript copies the edited names into a SynonymProperties object, validates them and builds the
 * DDL followed by the extended-property SQL. The SynonymProperties instance created in Initialize
 * is shared by the control, validation, the name-change handler and script generation, so
 * Initialize must run before the others. The USE statement is added once in front of the combined
 * script rather than inside the DDL.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using DevExpress.XtraEditors;
using Quest.Toad.Db;
using Quest.Toad.Processing.Callbacks;
using Quest.Toad.Util;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Synonyms;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Synonyms{
   /// <summary>
   /// Summary description for SynonymEditForm.
   /// </summary>
   public sealed class SynonymEditForm : SqlServerDoeForm{

      #region Variables

      /// <summary>
      /// Holds the synonym being edited. It is created in Initialize and bound to the control's
      /// property grid, so it is null until then.
      /// </summary>
      SynonymProperties _synonymProperties;
      /// <summary>
      /// None means not yet resolved. Initialize queries the database comparison style only while
      /// the value is still None, so a value set earlier is kept.
      /// </summary>
      EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;

      /// <summary>
      /// Required designer variable.
      /// </summary>
   	private IContainer components;

	/// <summary>
	/// Created in Initialize only when the connection is not Azure and null otherwise, which is why
	/// the uses in Initialize check for null.
	/// </summary>
	private Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPage pageExtended;
   private DoePageControl doePageControlGeneral;
   private SynonymControl synonymControl;
    private ErrorProvider errorProvider;

      #endregion

      #region Methods

      public SynonymEditForm():base(){

         InitializeComponent();
         // Sets the displayed object type to the localized synonym name.
         DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Synonym);
			helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
			helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
      }

      #region	private						methods

      /// <summary>
      /// Order matters here: the extended page must exist before the comparison style is pushed to
      /// it, and _synonymProperties is created only after the control has been activated.
      /// </summary>
      protected override void Initialize() {
			if( !SqlServer.Common.Utils.IsAzure(Connection) ) {
				pageExtended = new ExtendedPropertiesPage();
				this.Controls.Add(pageExtended);
				Pages.Add(pageExtended);
				helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
				helpTopicProvider.SetHelpTopic(pageExtended, "Define_Extended_Properties.htm");
			}
         if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None) {
            this._enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location, Connection);
         }
         if (pageExtended != null) {
            pageExtended.ComparisonStyle = this._enumCollationComparisonStyle;
         }

         //for performance reason, skip the logic of Trl parsing. 
         if (ActionType == EnumActionType.Create) {
            // For Create there is no existing object, so the control gets only the TRL and no
            // names.
            synonymControl.ActivateControl(Trl);
         } else {
            // For every other action the TRL is parsed to recover the database, schema and name of
            // the existing synonym, which name the form and target the extended properties.
            SynonymTrlParser objectTrlParser = new SynonymTrlParser(Trl, ActionType);
            DatabaseObject = objectTrlParser.ObjectName;

         synonymControl.ActivateControl(objectTrlParser.DatabaseName, objectTrlParser.SchemaName,objectTrlParser.ObjectName, Trl,ActionType);
            if (pageExtended != null) {
               // Extended properties are read from the EXTENDEDPROPERTIES child of the synonym's
               // TRL location.
               pageExtended.Initialize(ActionType,
                  ExtendedPropsObjectInfo.GetSynonymInfo(objectTrlParser.DatabaseName, objectTrlParser.SchemaName,objectTrlParser.ObjectName),
                  new SynonymExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Connection));
            }
         }
         // Assigning SelectedObject binds this instance to the control's property grid; it is
         // created after ActivateControl.
         _synonymProperties = new SynonymProperties(Trl,ActionType);
         synonymControl.SelectedObject = _synonymProperties;

         // Keeps the properties, the Azure context database and the form's object name in step
         // with each edit of the name.
         synonymControl.TextAnyDataChanged += new EventHandler(objectNameControl_TextAnyDataChanged);

         if (pageExtended != null) {
            // Lets the extended-properties page run its handler before the form closes.
            this.FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
         }
      }

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);

			// A create-like copy must get a different name, owner or database or CheckForErrors
			// rejects it, so the name is selected for immediate editing.
			if (ActionType == EnumActionType.CreateLike) {
				synonymControl.SelectAndFocusObjectName();
			}
		}

      /// <summary>
      /// After the base refresh, reloads the name control's data and then the synonym properties.
      /// </summary>
      protected override void RefreshButtonExecute() {
         base.RefreshButtonExecute();

         synonymControl.SynonymNameControl.RefreshData();
         _synonymProperties.RefreshData();
      }

      #endregion

      #region	public						methods

      /// <summary>
      /// Works in steps: copy the names from the control, validate, retarget the extended
      /// properties, generate the DDL and extended-property SQL, then prefix one USE. Errors go
      /// into scriptInfo, and when any exist no notification is added, so the result carries errors
      /// but no SQL.
      /// </summary>
      public override ScriptInfo GetScript() {
         RefreshSynonymProperties();

         ScriptInfo scriptInfo = new ScriptInfo();

         bool isSqlCorrect = CheckForErrors(scriptInfo);
         var scriptOptions = ScriptOptions.GetScriptOptionsForDOE(Connection);

         // The extended properties are targeted at the name, schema and database just copied from
         // the control: a new synonym's and a renamed one's. pageExtended is only created off
         // Azure, hence the same Azure check.
         {
            var platforms = scriptOptions.SSPlatforms;
            if (!platforms.IsAzure) {
               pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetSynonymInfo(
                  _synonymProperties.SynonymDatabaseName,
                  _synonymProperties.SynonymSchemaName,
                  _synonymProperties.SynonymName));
            }
         }

         if (isSqlCorrect) {
            // Create maps to OnCreate; every other action, create-like included, is reported as
            // OnModify.
            NotificationInfo notificationInfo = new NotificationInfo(ActionType == EnumActionType.Create ? ObjectActivity.OnCreate : ObjectActivity.OnModify, Trl);
            //do not add "USE <db>" to extended script
            bool oldValue = _synonymProperties.ScriptOptions.UseStatementEnabled;
            // The DDL must not carry its own USE because a single USE is prefixed to the combined
            // script below; the old value is put back afterwards.
            _synonymProperties.ScriptOptions.UseStatementEnabled = false;

            string synonymDDLScript = _synonymProperties.GetScript();

            StringBuilder sqlScriptBuilder = new StringBuilder(synonymDDLScript, synonymDDLScript.Length + 32);

            var platforms = scriptOptions.SSPlatforms;
            if (!platforms.IsAzure) {
               // A line break separates the DDL from the extended-property statements only when
               // there is DDL.
               if (!string.IsNullOrEmpty(synonymDDLScript)) sqlScriptBuilder.AppendLine();

               // Passes true only when the action is Create and DDL was produced.
               sqlScriptBuilder.Append(pageExtended.GenerateScript(ActionType == EnumActionType.Create && !string.IsNullOrEmpty(synonymDDLScript)));
            }

            _synonymProperties.ScriptOptions.UseStatementEnabled = oldValue;

            synonymDDLScript = sqlScriptBuilder.ToString();
            // An empty result gets no USE prefix.
            if (!string.IsNullOrEmpty(synonymDDLScript)) {
               if (!scriptOptions.SSPlatforms.IsAzure && scriptOptions.UseStatementEnabled) {
                  // The builder is cleared and reused so the USE for the synonym's database comes
                  // first and the combined script follows.
                  sqlScriptBuilder.Length = 0;
                  ScriptUtils.GetScriptChangeDB(_synonymProperties.SynonymDatabaseName, sqlScriptBuilder, scriptOptions);
                  synonymDDLScript = sqlScriptBuilder.Append(synonymDDLScript).ToString();
               }
            }
            notificationInfo.Append(synonymDDLScript);
            scriptInfo.NotificationInfo.Add(notificationInfo);
         }

         return scriptInfo;
      }

      #endregion

      protected override Type TrlType {
			get {
				return typeof(SynonymTrl);
			}
		}

      /// <summary>
      /// Gives the base class a properties TRL for the given location, used to check whether a
      /// synonym already exists there.
      /// </summary>
      protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation,
            IConnection connection) {
         return new SynonymPropertiesTrl(propertiesTrlLocation, connection);
      }

      /// <summary>
      /// Copies the synonym name, schema and database from the control
      /// </summary>
      private void RefreshSynonymProperties() {
         // Must run before CheckForErrors, which validates these copied values, and before the
         // extended properties are retargeted.
         _synonymProperties.SynonymName = synonymControl.SynonymName;
         _synonymProperties.SynonymSchemaName = synonymControl.SynonymSchemaName;
         _synonymProperties.SynonymDatabaseName = synonymControl.SynonymDatabaseName;
      }

   /// <summary>
   /// Check entered data
   /// </summary>
   private bool CheckForErrors(ScriptInfo scriptInfo) {
      // Clears marks from an earlier validation. Each check below adds to scriptInfo.Errors rather
      // than stopping, so all problems are reported together.
      errorProvider.Clear();
      if (String.IsNullOrEmpty(_synonymProperties.SynonymName)) {
         string title = Global.GetString(typeof(SynonymEditForm), "Missing Name");
         string desc = Global.GetString(typeof(SynonymEditForm), "You must specify a synonym name");

         ScriptError missingNameError = new ScriptError(title,
                                                        desc,
                                                        doePageControlGeneral, synonymControl.SynonymNameControl.MissingNameExceptionPlace);
            // The name error is marked next to the name control and is also added to the script
            // errors.
            errorProvider.SetError(synonymControl.SynonymNameControl.MissingNameExceptionPlace, missingNameError.Description);

         scriptInfo.Errors.Add(missingNameError);
      }
      if (ActionType == EnumActionType.CreateLike) {
         // A create-like copy with the same name, owner and database as its source would collide
         // with the existing synonym.
         if (!_synonymProperties.IsSynonymNameChanged && !_synonymProperties.IsSynonymOwnerChanged && !_synonymProperties.IsSynonymDatabaseNameChanged) {
				ScriptError noNameChange = new ScriptError(Global.GetString(typeof(SynonymEditForm), "Invalid Name"),
					Global.GetString(typeof(SynonymEditForm), "This synonym already exists. Please specify a different synonym name."),
					doePageControlGeneral, synonymControl.SynonymNameControl.MissingNameExceptionPlace);
				errorProvider.SetError(synonymControl.SynonymNameControl.MissingNameExceptionPlace, noNameChange.Description);

            scriptInfo.Errors.Add(noNameChange);
         }
      }

      if( String.IsNullOrEmpty(_synonymProperties.ObjectName) ) {
			string title = Global.GetString(typeof(SynonymEditForm), "Missing Object Name");
			string desc = Global.GetString(typeof(SynonymEditForm), "You must specify the object name for the synonym");

			// Object-level errors point at a property-grid row by property name and set no
			// error-provider mark.
			ScriptError missingObjectName = new ScriptError(title,
															desc,
															doePageControlGeneral,synonymControl.SynonymPropertyGrid,"ObjectName");
         scriptInfo.Errors.Add(missingObjectName);
      }

      if (string.IsNullOrEmpty(_synonymProperties.ObjectSchemaName)) {
         // The schema is required only when a server is used or a database is given; a bare object
         // name with neither passes.
         if (_synonymProperties.IsServerUsedForScript() || !DoeUtils.IsBlankOrEmptyString(_synonymProperties.ObjectDatabaseName)) {
            string title = Global.GetString(typeof(SynonymEditForm), "Missing Schema Name");
            string desc = Global.GetString(typeof(SynonymEditForm), "You must specify the object's schema for the synonym");

            ScriptError missingSchemaName = new ScriptError(title, desc, doePageControlGeneral, synonymControl.SynonymPropertyGrid, "ObjectSchemaName");
            scriptInfo.Errors.Add(missingSchemaName);
         }
      }

      // When the script uses a server, the object's database must also be given.
      if (DoeUtils.IsBlankOrEmptyString(_synonymProperties.ObjectDatabaseName) && _synonymProperties.IsServerUsedForScript()) {
         string title = Global.GetString(typeof(SynonymEditForm), "Missing Database Name");
         string desc = Global.GetString(typeof(SynonymEditForm), "You must specify the object's database for the synonym");

         ScriptError missingDatabaseName = new ScriptError(title,
                                                        desc,
                                                        doePageControlGeneral, synonymControl.SynonymPropertyGrid, "ObjectDatabaseName");
         scriptInfo.Errors.Add(missingDatabaseName);

      }

      // True only when no check added an error.
      return scriptInfo.Errors.Count > 0 ? false : true;
		}

      /// <summary>
      /// Runs on each data change in the synonym control. Besides the name, it updates the Azure
      /// context database and the form's displayed object name.
      /// </summary>
      private void objectNameControl_TextAnyDataChanged(object sender, EventArgs e) {
         _synonymProperties.SynonymName = synonymControl.SynonymName;
         this.ContextDatabaseForAzure = synonymControl.SynonymDatabaseName;
         DatabaseObject = _synonymProperties.SynonymName;
      }

	/// <summary>
	/// Disposing the designer container also disposes the error provider it owns.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		if( disposing ) {
			if( components != null ) {
				components.Dispose();
			}
		}

		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// </summary>
	private void InitializeComponent() {
       this.components = new System.ComponentModel.Container();
       System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SynonymEditForm));
       this.doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
       this.synonymControl = new Quest.Toad.SqlServer.Doe.Synonyms.SynonymControl();
       this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
       this.doePageControlGeneral.SuspendLayout();
       ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
       this.SuspendLayout();
       // 
       // doePageControlGeneral
       // 
       this.doePageControlGeneral.Controls.Add(this.synonymControl);
       this.doePageControlGeneral.Description = null;
       this.helpTopicProvider.SetHelpFile(this.doePageControlGeneral, "TS20.chm");
       this.helpTopicProvider.SetHelpTopic(this.doePageControlGeneral, "Synonyms\\Define_Synonym_Properties.htm");
       this.doePageControlGeneral.ImageIndex = 44;
       resources.ApplyResources(this.doePageControlGeneral, "doePageControlGeneral");
       this.doePageControlGeneral.Name = "doePageControlGeneral";
       this.doePageControlGeneral.ShowLabel = false;
       this.doePageControlGeneral.ShowPage = true;
       this.toolTip.SetSuperTip(this.doePageControlGeneral, null);
       // 
       // synonymControl
       // 
       this.synonymControl.Appearance.Options.UseFont = true;
       this.synonymControl.CanGiveFocus = false;
       this.synonymControl.ControlToFocus = null;
       resources.ApplyResources(this.synonymControl, "synonymControl");
       this.helpTopicProvider.SetHelpFile(this.synonymControl, "");
       this.helpTopicProvider.SetHelpTopic(this.synonymControl, "");
       this.synonymControl.Name = "synonymControl";
       this.synonymControl.SelectedObject = null;
       this.toolTip.SetSuperTip(this.synonymControl, null);
       this.synonymControl.SynonymDatabaseName = "";
       this.synonymControl.SynonymName = "";
       this.synonymControl.SynonymSchemaName = "";
       // 
       // errorProvider
       // 
       this.errorProvider.ContainerControl = this;
       // 
       // $this
       // 
       resources.ApplyResources(this, "$this");
       this.Controls.Add(this.doePageControlGeneral);
       this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
       this.helpTopicProvider.SetHelpTopic(this, "Synonyms\\Define_Synonym_Properties.htm");
       this.Name = "SynonymEditForm";
       this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageControlGeneral});
       this.ShowSqlPage = true;
       this.toolTip.SetSuperTip(this, null);
       this.Controls.SetChildIndex(this.doePageControlGeneral, 0);
       this.doePageControlGeneral.ResumeLayout(false);
       ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
       this.ResumeLayout(false);
   }
	#endregion

      }
#endregion
}
