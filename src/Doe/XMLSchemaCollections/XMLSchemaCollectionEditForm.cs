/*
 * Edits an XML schema collection in a one-page object editor that holds a name control and an XML
 * text editor. Initialize builds the properties object, loading it through a properties TRL for
 * Alter and CreateLike or starting empty for Create. Two event handlers then copy every edit into
 * that object. GetScript validates the properties and wraps a create or alter statement in a
 * NotificationInfo, and after a successful run every non-create action invalidates the cached
 * object. The handlers write into properties, so they rely on Initialize having created it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Editor;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.XMLSchemaCollections
{
    #region Class XMLSchemaCollectionEditForm

    public sealed class XMLSchemaCollectionEditForm : SqlServerDoeForm
    {
        #region Fields

        private IContainer components;
        private DoePageControl GeneralPage;
        private ObjectNameControl NameControl;
        private EditorControl XMLEditorControl;
        private LabelControl XmlLabel;
        private ErrorProvider errorProvider;
        private Panel panelBody;
        private ToadLabel toadLabelTopBodyText;
        /// <summary>
        /// Holds the current name, database, schema and XML text. For Alter and CreateLike,
        /// OriginalProperties keeps the loaded values, and CheckForErrors compares the name against
        /// them.
        /// </summary>
        private XMLSchemaCollectionProperties properties;

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(XMLSchemaCollectionEditForm));
            GeneralPage = new DoePageControl();
            panelBody = new Panel();
            toadLabelTopBodyText = new ToadLabel();
            XMLEditorControl = new EditorControl();
            NameControl = new ObjectNameControl();
            errorProvider = new ErrorProvider(components);
            XmlLabel = new LabelControl();
            GeneralPage.SuspendLayout();
            panelBody.SuspendLayout();
            ((ISupportInitialize)errorProvider).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // toolTip
            // 
            globalImageListManager.SetGlobalImages(toolTip, null);
            // 
            // GeneralPage
            // 
            GeneralPage.Controls.Add(panelBody);
            GeneralPage.Controls.Add(NameControl);
            GeneralPage.Description = null;
            helpTopicProvider.SetHelpFile(GeneralPage, "");
            helpTopicProvider.SetHelpTopic(GeneralPage, "");
            GeneralPage.ImageIndex = 44;
            resources.ApplyResources(GeneralPage, "GeneralPage");
            GeneralPage.Name = "GeneralPage";
            GeneralPage.ShowLabel = false;
            GeneralPage.ShowPage = true;
            // 
            // panelBody
            // 
            panelBody.BackColor = Color.Transparent;
            panelBody.Controls.Add(toadLabelTopBodyText);
            panelBody.Controls.Add(XMLEditorControl);
            resources.ApplyResources(panelBody, "panelBody");
            helpTopicProvider.SetHelpFile(panelBody, "");
            helpTopicProvider.SetHelpTopic(panelBody, "");
            panelBody.Name = "panelBody";
            // 
            // toadLabelTopBodyText
            // 
            globalImageListManager.SetGlobalImages(toadLabelTopBodyText, null);
            helpTopicProvider.SetHelpFile(toadLabelTopBodyText, "");
            helpTopicProvider.SetHelpTopic(toadLabelTopBodyText, "");
            resources.ApplyResources(toadLabelTopBodyText, "toadLabelTopBodyText");
            toadLabelTopBodyText.Name = "toadLabelTopBodyText";
            // 
            // XMLEditorControl
            // 
            XMLEditorControl.AllowDrop = true;
            resources.ApplyResources(XMLEditorControl, "XMLEditorControl");
            XMLEditorControl.EditorForm = null;
            XMLEditorControl.Encoding = null;
            helpTopicProvider.SetHelpFile(XMLEditorControl, "");
            helpTopicProvider.SetHelpTopic(XMLEditorControl, "");
            XMLEditorControl.HighPerformanceMode = false;
            XMLEditorControl.Name = "XMLEditorControl";
            XMLEditorControl.ReadOnly = false;
            // 
            // NameControl
            // 
            NameControl.Appearance.Options.UseFont = true;
            NameControl.CanGiveFocus = false;
            NameControl.DatabaseName = "";
            resources.ApplyResources(NameControl, "NameControl");
            helpTopicProvider.SetHelpFile(NameControl, "");
            helpTopicProvider.SetHelpTopic(NameControl, "");
            NameControl.Name = "NameControl";
            NameControl.ObjectName = "";
            NameControl.SchemaName = "";
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // XmlLabel
            // 
            helpTopicProvider.SetHelpFile(XmlLabel, "");
            helpTopicProvider.SetHelpTopic(XmlLabel, "");
            resources.ApplyResources(XmlLabel, "XmlLabel");
            XmlLabel.Name = "XmlLabel";
            // 
            // XMLSchemaCollectionEditForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(GeneralPage);
            Controls.Add(XmlLabel);
            helpTopicProvider.SetHelpFile(this, "toad.chm");
            helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            Name = "XMLSchemaCollectionEditForm";
            Pages.AddRange(new DoePageControl[] { GeneralPage });
            ShowRefresh = true;
            ShowSqlPage = true;
            Controls.SetChildIndex(XmlLabel, 0);
            Controls.SetChildIndex(GeneralPage, 0);
            GeneralPage.ResumeLayout(false);
            panelBody.ResumeLayout(false);
            ((ISupportInitialize)errorProvider).EndInit();
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The handlers are attached only after InitializeComponent, so the values the designer
        /// code sets on the name control and editor do not reach them.
        /// </summary>
        public XMLSchemaCollectionEditForm()
        {
            InitializeComponent();
            XMLEditorControl.Editor.HasHorizontalSplit = false;
            XMLEditorControl.Editor.HasVerticalSplit = false;
            NameControl.TextAnyDataChanged += NameControl_TextAnyDataChanged;
            XMLEditorControl.Editor.TextChanged += Editor_TextChanged;
        }

        #endregion

        #region Overrides

        protected override void Initialize()
        {
            base.Initialize();
            DatabaseType = "XML Schema Collection";

            // Alter and CreateLike load the existing object's properties from a child TRL at
            // Trl.Location + "/PROPERTIES" on the form's connection.
            if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
            {
                XMLSchemaCollectionPropertiesTrl schemaCollectionPropertiesTrl = new XMLSchemaCollectionPropertiesTrl(Trl.Location + "/PROPERTIES", Connection);
                // properties must exist before the editor text is assigned below, because that
                // assignment runs Editor_TextChanged, which writes into it.
                properties = new XMLSchemaCollectionProperties(schemaCollectionPropertiesTrl);
                NameControl.ActivateControl(properties.Database, properties.Schema, properties.Name, Trl, ActionType, true);
                // Assigning the editor text raises Editor_TextChanged, which stores the formatted
                // XML back into properties.XML; the original takes it too, so an unchanged text alters nothing.
                XMLEditorControl.Editor.Text = Global.FormatXml(properties.XML);
                properties.OriginalProperties.XML = properties.XML;
            }

            if (ActionType == EnumActionType.Create)
            {
                // For Create, properties start empty and take their database and schema from the
                // name control after ActivateControl has run.
                NameControl.ActivateControl(Trl);
                properties = new XMLSchemaCollectionProperties();
                properties.Database = NameControl.DatabaseName;
                properties.Schema = NameControl.SchemaName;
            }
            XMLEditorControl.Connection = Connection;
            XMLEditorControl.Editor.Document.Language = EditorLanguages.LanguageForKey("XML");
            XMLEditorControl.Editor.WordWrap = ActiproSoftware.SyntaxEditor.WordWrapType.AnyCharacter;
            // The editor's database follows properties.Database here and again whenever the name
            // control changes.
            XMLEditorControl.SelectedDatabase = properties.Database;
        }

        /// <summary>
        /// The form handles only TRLs that are on its own connection and are XML schema collection
        /// TRLs.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection && trl is XMLSchemaCollectionTrl;
        }

        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new XMLSchemaCollectionPropertiesTrl(propertiesTrlLocation, connection);
        }

        public override ScriptInfo GetScript()
        {
            var scriptInfo = new ScriptInfo();
            // On a validation failure the ScriptInfo is returned carrying its errors and no
            // notification.
            if (!CheckForErrors(scriptInfo))
            {
                return scriptInfo;
            }
            string script;
            ObjectActivity activity;
            XMLSchemaCollectionTrl trl;
            if (IsCreate || IsCreateLike)
            {
                activity = ObjectActivity.Create;
                script = properties.GetCreateScript();
                // For Create and CreateLike a new TRL is built from the current one: the parser's
                // Schema slot takes properties.Database, and the schema name goes in the second
                // Extra element after an empty first one.
                trl = new XMLSchemaCollectionTrl(new TrlParser(Trl) { Type = "XMLSCHEMACOLLECTION", DatabaseObject = properties.Name, Schema = properties.Database, Extra = new[] { string.Empty, properties.Schema } }.Trl, Connection);
            }
            else
            {
                activity = ObjectActivity.Alter;
                script = properties.GetAlterScript();
                // Alter reuses the form's own TRL for the notification.
                trl = (XMLSchemaCollectionTrl)Trl;
            }

            NotificationInfo ni = new NotificationInfo(activity, trl);
            ni.Statement.Append(script);
            scriptInfo.NotificationInfo.Add(ni);

            return scriptInfo;
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Both checks always run and each may add an error; the method returns true only when
        /// script.Errors ends up empty.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            errorProvider.Clear();
            ScriptError error;

            if (string.IsNullOrEmpty(properties.Name))
            {
                error = new ScriptError(Global.GetString(typeof(XMLSchemaCollectionEditForm), "Missing Name"), Global.GetString(typeof(XMLSchemaCollectionEditForm), "You must specify a name"), GeneralPage, NameControl.MissingNameExceptionPlace);
                errorProvider.SetError(NameControl.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }

            // A CreateLike whose name still equals the loaded original name is rejected as a clash
            // with the existing collection.
            if (ActionType == EnumActionType.CreateLike && properties.Name == properties.OriginalProperties.Name)
            {
                error = new ScriptError(Global.GetString(typeof(XMLSchemaCollectionEditForm), "Invalid Name"), 
                    Global.GetString(typeof(XMLSchemaCollectionEditForm), "This xml schema collection already exists. Please specify a different name."), 
                    GeneralPage, NameControl.MissingNameExceptionPlace);
                errorProvider.SetError(NameControl.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }
            return script.Errors.Count <= 0;
        }

        /// <summary>
        /// Copies all three name parts on any change and also sets DatabaseObject to the new name.
        /// </summary>
        private void NameControl_TextAnyDataChanged(object sender, EventArgs e)
        {
            properties.Database = NameControl.DatabaseName;
            properties.Schema = NameControl.SchemaName;
            properties.Name = NameControl.ObjectName;
            DatabaseObject = properties.Name;
            XMLEditorControl.SelectedDatabase = properties.Database;
        }

        private void Editor_TextChanged(object sender, EventArgs e)
        {
            // properties.XML always mirrors the raw editor text, including the formatted text
            // assigned during Initialize.
            properties.XML = XMLEditorControl.Editor.Text;
        }

        private void SetOptionsEditor()
        {
            // Set EditorControl Properties
            XMLEditorControl.Connection = Connection;
            XMLEditorControl.SelectedDatabase = properties.Database;
        }
        #endregion

        #region Events

        /// <summary>
        /// For any action except Create, CreateLike included, the cache entry at the form's TRL
        /// location is invalidated after the base notification.
        /// </summary>
        protected override void NotifySuccess()
        {
            base.NotifySuccess();

            if (ActionType != EnumActionType.Create)
            {
                Cache.LiveCache.InvalidateCache(Trl.Location, true);
            }
        }

        #endregion
    }
        #endregion  

}
