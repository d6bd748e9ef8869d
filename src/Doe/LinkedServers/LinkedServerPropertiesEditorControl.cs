/*
 * User control that places a name editor and a categorized property grid with its toolbar hidden
 * inside one panel, laid out from resources by the designer method. It exposes the grid's selected
 * object and the name editor's text as properties, and passes the name editor's TextAnyDataChanged
 * on through its own public TextAnyDataChanged so a host learns of name edits. Activate hands a
 * trl and action type to the name editor along with an empty string.
 */
namespace Quest.Toad.SqlServer.Doe.LinkedServers {
    using Base;

    using Common.Controls;
    using Common.Enums;

    using System;
    public sealed class LinkedServerPropertiesEditorControl : BaseControl {

        private System.ComponentModel.IContainer components;


        private System.Windows.Forms.Panel _panelProperties;


        private ObjectNameControl _objectNameEditControlName;
        private BasePropertyGrid _basePropertyGridProperties;



        /// <summary>
        /// A public delegate field rather than an event, so any code holding the control can assign
        /// or invoke it; OnLinkedServerName_Validated invokes it.
        /// </summary>
        public System.EventHandler TextAnyDataChanged;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedServerPropertiesEditorControl));
            this._panelProperties = new System.Windows.Forms.Panel();
            this._basePropertyGridProperties = new BasePropertyGrid();
            this._objectNameEditControlName = new ObjectNameControl();
            this._panelProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelProperties
            // 
            this._panelProperties.Controls.Add(this._basePropertyGridProperties);
            this._panelProperties.Controls.Add(this._objectNameEditControlName);
            resources.ApplyResources(this._panelProperties, "_panelProperties");
            this.helpTopicProvider.SetHelpFile(this._panelProperties, "");
            this.helpTopicProvider.SetHelpTopic(this._panelProperties, "");
            this._panelProperties.Name = "_panelProperties";
            // 
            // basePropertyGridProperties
            // 
            this._basePropertyGridProperties.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._basePropertyGridProperties, "_basePropertyGridProperties");
            this.helpTopicProvider.SetHelpFile(this._basePropertyGridProperties, "");
            this.helpTopicProvider.SetHelpTopic(this._basePropertyGridProperties, "");
            this._basePropertyGridProperties.Name = "_basePropertyGridProperties";
            this._basePropertyGridProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGridProperties.ToolbarVisible = false;
            // 
            // objectNameEditControlName
            // 
            resources.ApplyResources(this._objectNameEditControlName, "_objectNameEditControlName");
            this.helpTopicProvider.SetHelpFile(this._objectNameEditControlName, "");
            this.helpTopicProvider.SetHelpTopic(this._objectNameEditControlName, "");
            this._objectNameEditControlName.Name = "_objectNameEditControlName";
            // 
            // LinkedServerPropertiesEditorControl
            // 
            this.Controls.Add(this._panelProperties);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "LinkedServerPropertiesEditorControl";
            resources.ApplyResources(this, "$this");
            this._panelProperties.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        #endregion


        [System.ComponentModel.Browsable(false)]
        public object SelectedObject {
            get { return _basePropertyGridProperties.SelectedObject; }

            set {
                // Object comparison here is by reference, so setting the same instance again
                // leaves the grid untouched.
                if (_basePropertyGridProperties.SelectedObject != value) {
                    _basePropertyGridProperties.SelectedObject = value;
                }
            }
        }

        public string LinkedServerName {
            get { return _objectNameEditControlName.ObjectName; }

            set {
                // String comparison is by value, so setting the same text again does not touch the
                // name control.
                if( _objectNameEditControlName.ObjectName!= value ) {
                    _objectNameEditControlName.ObjectName = value;
                }
            }
        }

        internal ObjectNameControl LinkedServerNameControl {
            get {
                return _objectNameEditControlName;
            }
        }

        public LinkedServerPropertiesEditorControl() {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the name control that this subscribes
            // to.
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn() {
            _objectNameEditControlName.TextAnyDataChanged += new EventHandler(OnLinkedServerName_Validated);
        }

        public void Activate(Toad.Trl.ITrl trl, EnumActionType enumActionType) {
            _objectNameEditControlName.ActivateControl(string.Empty, trl, enumActionType);
        }


        /// <summary>
        /// Passes the name control's sender and arguments on unchanged, and does nothing when no
        /// handler is assigned.
        /// </summary>
        private void OnLinkedServerName_Validated(object sender, EventArgs e) {
            if (TextAnyDataChanged != null) {
                TextAnyDataChanged(sender, e);
            }
        }
    }
}
