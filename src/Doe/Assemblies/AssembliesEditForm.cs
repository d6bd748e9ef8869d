/*
 * Edits a SQL Server assembly through a tabbed form, either creating a new one or altering an
 * existing one. The form has a General page, with a name control, a property grid and a
 * save-to-file button, and an Extended Properties page. The TRL-based constructor stores the TRL,
 * connection and action type and then runs Initialize, which picks the alter path or the new path.
 * Both paths create the AssembliesProperties object that the property grid edits. GetScript copies
 * the name control's values into that object and validates them, and on success bundles the
 * assembly script and the extended-property script into one notification. A static menu handler
 * reuses alter-mode instances of the form to save selected assemblies to .dll files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.Notification;
using Quest.Toad.Doe;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Assemblies
{

    public sealed class AssembliesEditForm : Quest.Toad.SqlServer.Doe.Base.SqlServerDoeForm
    {

        #region Fields

        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl General;

        private Quest.Toad.Doe.Base.DoePageControl ExtendedProperties;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid PropertyGridAssembly;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPage AssemblyExtendedProperties;
        private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl objecAssemblyControl;
        /// <summary>
        /// Model edited on the General page. It is created by InitializeAlterAssemblyDialog from
        /// the TRL or by InitializeNewAssemblyDialog from the connection, and Initialize binds it
        /// to the property grid. Each GetScript call copies the name, schema and database from the
        /// name control into it.
        /// </summary>
        private AssembliesProperties _assembliesproperties;
        /// <summary>
        /// Collation comparison style handed to the extended properties page; None means it has not
        /// been looked up yet, and the alter path queries the database only while it is still None.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Common.Enums.EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;
        private DevExpress.XtraEditors.SimpleButton SaveLocaly;
        private System.Windows.Forms.SaveFileDialog saveFileAssembly;

        #endregion

        #region Constructor and Initialize

        /// <summary>
        /// Parameterless constructor: builds the controls, routes name changes to DatabaseObject
        /// and sets help topics, but neither sets Trl, Connection and ActionType nor calls
        /// Initialize.
        /// </summary>
        public AssembliesEditForm()
        {
            InitializeComponent();

            objecAssemblyControl.ObjectNameChanged += new EventHandler(this.objecAssemblyControl_AssemblyNameChanged);

            this.helpTopicProvider.SetHelpFile(this.AssemblyExtendedProperties, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.AssemblyExtendedProperties, "Define_Extended_Properties.htm");
            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        /// <summary>
        /// Trl, Connection and ActionType are assigned before Initialize because Initialize reads
        /// all three to choose and build the dialog.
        /// </summary>
        public AssembliesEditForm(ITrl trl, IConnection connection, EnumActionType actionType)
        {
            InitializeComponent();
            this.Trl = trl;
            this.Connection = connection;
            this.ActionType = actionType;

            this.Initialize();
        }

        /// <summary>
        /// Claims a TRL only if it uses the very same connection object as this form (a reference
        /// comparison, not equality) and is an AssemblyTrl.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return (ReferenceEquals(trl.Connection, this.Connection) &&
                    trl is AssemblyTrl);
        }

        protected override void Initialize()
        {
            base.Initialize();
            this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Assembly);

            // Alter builds the model from the existing assembly's TRL; every other action type
            // takes the new-assembly path.
            if (this.ActionType == EnumActionType.Alter)
            {
                this.InitializeAlterAssemblyDialog();
            }
            else
            {
                this.InitializeNewAssemblyDialog();
            }
             
            
            // Must come after the branch above, because that branch is where _assembliesproperties
            // is created; before it the field is null.
            this.PropertyGridAssembly.SelectedObject = this._assembliesproperties;
            

            this.FormClosingBefore += this.AssemblyExtendedProperties.OnFormClosingBeforeHandler;
        }
       
        private void InitializeAlterAssemblyDialog()
        {
            
            // The TRL is cast with as, so a TRL that is not an AssemblyTrl reaches the constructor
            // as null.
            this._assembliesproperties = new AssembliesProperties(this.Trl as AssemblyTrl, this.ActionType);
           

            // Fills the name control with the database, owner and name read from the existing
            // assembly.
            this.objecAssemblyControl.ActivateControl(this._assembliesproperties.DataBaseName, this._assembliesproperties.NameOwnerassembly, this._assembliesproperties.NameAssembly, this.Trl, this.ActionType, true);

            if (this._enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
            {
                this._enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(this.Trl.Location, this.Connection);
            }

            this.AssemblyExtendedProperties.ComparisonStyle = this._enumCollationComparisonStyle;

            // The extended properties TRL is this TRL's location with "/EXTENDEDPROPERTIES"
            // appended, e.g. location L becomes L/EXTENDEDPROPERTIES, and it uses the same
            // connection.
            this.AssemblyExtendedProperties.Initialize(this.ActionType,
                                                              ExtendedPropsObjectInfo.GetAssemblyInfo(this._assembliesproperties.DataBaseName,
                                                                                                                this._assembliesproperties.NameAssembly),
                                                              new AssemblyExtendedPropertiesTrl(this.Trl.Location + "/EXTENDEDPROPERTIES",
                                                                                                   this.Connection));
            
        }
       
        private void InitializeNewAssemblyDialog()
        {
            // A new assembly gets no save-to-file button, and the property grid fills the page
            // instead.
            this.HideSaveLocaly();
            this.objecAssemblyControl.ActivateControl(this.Trl);
            this._assembliesproperties = new AssembliesProperties(this.Connection); 
        }
        
        /// <summary>
        /// Keeps the form's DatabaseObject in step with the name typed into the name control.
        /// </summary>
        private void objecAssemblyControl_AssemblyNameChanged(object sender, EventArgs e)
        {
            this.DatabaseObject = this.objecAssemblyControl.ObjectName;
        }

        /// <summary>
        /// Copies the database, name and schema from the name control into the model. GetScript
        /// calls this first so that validation and the script see what the user typed, not the
        /// values loaded at start.
        /// </summary>
        private void UpdateassemblyProperties()
        {
            
            this._assembliesproperties.DataBaseName = this.objecAssemblyControl.DatabaseName;
            this._assembliesproperties.NameAssembly = this.objecAssemblyControl.ObjectName;
            this._assembliesproperties.NameOwnerassembly = this.objecAssemblyControl.SchemaName;


        }
        
        /// <summary>
        /// Returns a ScriptInfo holding either validation errors and no notification, or one
        /// notification with the assembly script followed by the extended-property script.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            ScriptInfo script = new ScriptInfo();

            this.UpdateassemblyProperties();
            
            // On any validation error the script is returned with only its Errors filled, so no
            // SQL is produced.
            if (CheckForErrors(script) == false)
            {
                return script;
            }

            AssemblyTrl newTrl;
            ObjectActivity currentActivity;

            // For a create, the new object's TRL is the form's TRL with DatabaseObject replaced by
            // the chosen name. The extended properties page is pointed at that name so that its
            // script targets the new assembly.
            if (this.IsCreate)
            {
                
                currentActivity = ObjectActivity.Created;
                newTrl = new AssemblyTrl(new TrlParser(this.Trl) { DatabaseObject = this._assembliesproperties.NameAssembly }.ToString(), this.Connection);
                this.AssemblyExtendedProperties.SetObjectInfo(ExtendedPropsObjectInfo.GetAssemblyInfo(this._assembliesproperties.DataBaseName,
                                                                                                             this._assembliesproperties.NameAssembly));
            }
            else 
            {
                currentActivity = ObjectActivity.Changed;
                // For an alter, the existing TRL is reused as the notification target.
                newTrl = this.Trl as AssemblyTrl;
            }

            NotificationInfo notificationInfo = new NotificationInfo(currentActivity, newTrl);

            // The assembly statements are appended before the extended-property statements, so
            // they come first in the notification.
            notificationInfo.Append(this._assembliesproperties.GetScript());
            notificationInfo.Append(this.AssemblyExtendedProperties.GenerateScript());
            script.NotificationInfo.Add(notificationInfo);

            return script;
        }

        /// <summary>
        /// Returns an AssemblyPropertiesTrl for the given location and connection.
        /// </summary>
        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new AssemblyPropertiesTrl(propertiesTrlLocation, connection);
        }
        
        /// <summary>
        /// Runs both checks independently, so a missing name and a missing path can be reported
        /// together, and returns true only when no errors were collected. Error-provider marks from
        /// an earlier run are cleared first.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            this.errorProvider.Clear();

            if (string.IsNullOrEmpty(this._assembliesproperties.NameAssembly))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(AssembliesEditForm), "Missing Name"),
                                                                           Global.GetString(typeof(AssembliesEditForm), "You must specify a assembly name"),
                                                                           this.General,
                                                                           this.objecAssemblyControl.MissingNameExceptionPlace,
                                                                           null);

                // Only the name error also gets an error-provider icon; the path error just points
                // at the property grid's PathAssemblyEditor entry.
                this.errorProvider.SetError(this.objecAssemblyControl.MissingNameExceptionPlace, scriptError.Description);

                script.Errors.Add(scriptError);
            }
            // The file path is required for every action type except Alter.
            if (string.IsNullOrEmpty(this._assembliesproperties.PathAssembly) && this.ActionType !=EnumActionType.Alter )
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(AssembliesEditForm), "Invalid Path"),
                                                                           Global.GetString(typeof(AssembliesEditForm), "Assembly to path is empty"),
                                                                           this.General,
                                                                           this.PropertyGridAssembly,
                                                                           "PathAssemblyEditor");
                script.Errors.Add(scriptError);

            }

            return script.Errors.Count <= 0;
        }
       
        #endregion

        #region Properties

        
       
        
        public BasePropertyGrid ObjectNameGrid
        {
            get
            {
                return this.PropertyGridAssembly;
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// After the base refresh, also reloads the name control's own data.
        /// </summary>
        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();

            this.objecAssemblyControl.RefreshData();
        }

        #endregion

        /// <summary>
        /// Proposes "&lt;name&gt;.dll" as the file name, e.g. assembly MyLib gives MyLib.dll, and
        /// writes the file only when the user confirms with OK.
        /// </summary>
        private void SaveLocaly_Click(object sender, EventArgs e)
        {
            this.saveFileAssembly.FileName = string.Format("{0}.dll", _assembliesproperties.NameAssembly);

            DialogResult dr = this.saveFileAssembly.ShowDialog();

            if (dr == DialogResult.OK && saveFileAssembly.FileName != null)
            {

                this._assembliesproperties.SaveLocally(saveFileAssembly.FileName);


            }
        }
        /// <summary>
        /// Hides the save button and docks the property grid so that it fills the General page,
        /// including the space the button used.
        /// </summary>
        public void HideSaveLocaly()
        {
            this.PropertyGridAssembly.Dock = DockStyle.Fill;
            this.SaveLocaly.Hide();
        }
        /// <summary>
        /// Menu handler that does nothing unless the global current connection is a
        /// SqlServerConnection and the clicked item maps to a UI action entry. For each selected
        /// TRL it builds an alter-mode form on that TRL's own connection and runs the form's save
        /// click, so the user gets one save dialog per selected assembly.
        /// </summary>
        public static void SaveAssemblyLocally(object sender, ItemClickEventArgs e)
        {
            SqlServerConnection currentConnection = Quest.Toad.Util.Global.CurrentConnection as SqlServerConnection;

            if (currentConnection != null)
            {
                UIActionEntry currentEntry = UIActionEntry.GetUIActionEntry(e.Item);

                if (currentEntry != null)
                {
                    ITrl[] trls = currentEntry.UIInvocationPoint.GetDataTrls();
                    AssembliesEditForm CurrentAssembliesFormsave;
                    foreach (ITrl trl in trls)
                    {
                        CurrentAssembliesFormsave = new AssembliesEditForm(trl, trl.Connection, Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter);
                        CurrentAssembliesFormsave.SaveLocaly_Click(null, new EventArgs());
                    }
                    

                }
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool  disposing)
        {
            // Disposing the designer container also disposes the error provider, which was created
            // with it.
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssembliesEditForm));
            this.General = new Quest.Toad.Doe.Base.DoePageControl();
            this.SaveLocaly = new DevExpress.XtraEditors.SimpleButton();
            this.PropertyGridAssembly = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.objecAssemblyControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
            this.ExtendedProperties = new Quest.Toad.Doe.Base.DoePageControl();
            this.AssemblyExtendedProperties = new Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPage();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.saveFileAssembly = new System.Windows.Forms.SaveFileDialog();
            this.General.SuspendLayout();
            this.ExtendedProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // General
            // 
            resources.ApplyResources(this.General, "General");
            this.General.Controls.Add(this.SaveLocaly);
            this.General.Controls.Add(this.PropertyGridAssembly);
            this.General.Controls.Add(this.objecAssemblyControl);
            this.General.Description = null;
            this.helpTopicProvider.SetHelpFile(this.General, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.General, "Assemblies\\Assemblies.htm");
            this.General.ImageIndex = 44;
            this.General.Name = "General";
            this.General.ShowLabel = false;
            this.General.ShowPage = true;
            // 
            // SaveLocaly
            // 
            resources.ApplyResources(this.SaveLocaly, "SaveLocaly");
            this.globalImageListManager.SetGlobalImages(this.SaveLocaly, null);
            this.helpTopicProvider.SetHelpFile(this.SaveLocaly, "");
            this.helpTopicProvider.SetHelpTopic(this.SaveLocaly, "");
            this.SaveLocaly.Name = "SaveLocaly";
            this.SaveLocaly.Click += new System.EventHandler(this.SaveLocaly_Click);
            // 
            // PropertyGridAssembly
            // 
            this.PropertyGridAssembly.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.PropertyGridAssembly, "PropertyGridAssembly");
            this.helpTopicProvider.SetHelpFile(this.PropertyGridAssembly, "");
            this.helpTopicProvider.SetHelpTopic(this.PropertyGridAssembly, "");
            this.PropertyGridAssembly.Name = "PropertyGridAssembly";
            this.PropertyGridAssembly.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.PropertyGridAssembly.ToolbarVisible = false;
            // 
            // objecAssemblyControl
            // 
            this.objecAssemblyControl.Appearance.Options.UseFont = true;
            this.objecAssemblyControl.CanGiveFocus = false;
            this.objecAssemblyControl.DatabaseName = "";
            resources.ApplyResources(this.objecAssemblyControl, "objecAssemblyControl");
            this.helpTopicProvider.SetHelpFile(this.objecAssemblyControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objecAssemblyControl, "");
            this.objecAssemblyControl.Name = "objecAssemblyControl";
            this.objecAssemblyControl.ObjectName = "";
            this.objecAssemblyControl.SchemaName = "";
            // 
            // ExtendedProperties
            // 
            this.ExtendedProperties.Controls.Add(this.AssemblyExtendedProperties);
            this.ExtendedProperties.Description = null;
            this.helpTopicProvider.SetHelpFile(this.ExtendedProperties, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.ExtendedProperties, "Define_Extended_Properties.htm");
            this.ExtendedProperties.ImageIndex = 44;
            resources.ApplyResources(this.ExtendedProperties, "ExtendedProperties");
            this.ExtendedProperties.Name = "ExtendedProperties";
            this.ExtendedProperties.ShowLabel = false;
            this.ExtendedProperties.ShowPage = true;
            // 
            // AssemblyExtendedProperties
            // 
            resources.ApplyResources(this.AssemblyExtendedProperties, "AssemblyExtendedProperties");
            this.AssemblyExtendedProperties.Description = null;
            this.AssemblyExtendedProperties.DoesExcludeMSDescriptonProperty = false;
            this.helpTopicProvider.SetHelpFile(this.AssemblyExtendedProperties, "");
            this.helpTopicProvider.SetHelpTopic(this.AssemblyExtendedProperties, "");
            this.AssemblyExtendedProperties.ImageIndex = 44;
            this.AssemblyExtendedProperties.Name = "AssemblyExtendedProperties";
            this.AssemblyExtendedProperties.ShowLabel = false;
            this.AssemblyExtendedProperties.ShowPage = true;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // saveFileAssembly
            // 
            resources.ApplyResources(this.saveFileAssembly, "saveFileAssembly");
            // 
            // AssembliesEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ExtendedProperties);
            this.Controls.Add(this.General);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "AssembliesEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.General,
            this.ExtendedProperties});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this.ExtendedProperties, 0);
            this.General.ResumeLayout(false);
            this.ExtendedProperties.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }

}
