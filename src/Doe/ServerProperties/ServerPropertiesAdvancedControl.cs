/*
 * A control that hosts a categorized property grid and a configured-or-running choice control
 * inside one panel. SelectedObject and EditValue forward to these two children and write only when
 * the value differs. Changes of the choice control are passed on to whatever is attached to the
 * TextAnyDataChanged delegate field.
 */
using System;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    public sealed class ServerPropertiesAdvancedControl : BaseControl
    {
        private System.ComponentModel.IContainer components;
        private Panel _panelProperties;
        private BasePropertyGrid _basePropertyGridProperties;
        private Quest.Toad.SqlServer.Doe.ServerProperties.ServerConfiguredOrRunningControl _serverConfiguredOrRunningControl;

        /// <summary>
        /// A public delegate field rather than an event, so outside code may assign or combine it
        /// directly; it is invoked with the choice control as sender.
        /// </summary>
        public EventHandler TextAnyDataChanged;

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on explicit disposal, and only when one was
            // created.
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
            System.ComponentModel.ComponentResourceManager resources =
            new System.ComponentModel.ComponentResourceManager(typeof(ServerPropertiesAdvancedControl));
            this._panelProperties = new System.Windows.Forms.Panel();
            this._serverConfiguredOrRunningControl = new Quest.Toad.SqlServer.Doe.ServerProperties.ServerConfiguredOrRunningControl();
            this._basePropertyGridProperties = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._panelProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelProperties
            // 
            resources.ApplyResources(this._panelProperties, "_panelProperties");
            this._panelProperties.Controls.Add(this._serverConfiguredOrRunningControl);
            this._panelProperties.Controls.Add(this._basePropertyGridProperties);
            this.helpTopicProvider.SetHelpFile(this._panelProperties, "");
            this.helpTopicProvider.SetHelpTopic(this._panelProperties, "");
            this._panelProperties.Name = "_panelProperties";
            this.toolTip.SetSuperTip(this._panelProperties, null);
            // 
            // _serverConfiguredOrRunningControl
            // 
            resources.ApplyResources(this._serverConfiguredOrRunningControl, "_serverConfiguredOrRunningControl");
            this._serverConfiguredOrRunningControl.CanGiveFocus = false;
            this._serverConfiguredOrRunningControl.ControlToFocus = null;
            this._serverConfiguredOrRunningControl.EditValue = Quest.Toad.SqlServer.Doe.Common.Controls.ConfiguredOrRunningControl.Choices.Configured;
            this.helpTopicProvider.SetHelpFile(this._serverConfiguredOrRunningControl, "");
            this.helpTopicProvider.SetHelpTopic(this._serverConfiguredOrRunningControl, "");
            this._serverConfiguredOrRunningControl.Name = "_serverConfiguredOrRunningControl";
            this.toolTip.SetSuperTip(this._serverConfiguredOrRunningControl, null);
            // 
            // _basePropertyGridProperties
            // 
            resources.ApplyResources(this._basePropertyGridProperties, "_basePropertyGridProperties");
            this.helpTopicProvider.SetHelpFile(this._basePropertyGridProperties, "");
            this.helpTopicProvider.SetHelpTopic(this._basePropertyGridProperties, "");
            this._basePropertyGridProperties.Name = "_basePropertyGridProperties";
            this._basePropertyGridProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this._basePropertyGridProperties, null);
            this._basePropertyGridProperties.HelpVisible = true;
            this._basePropertyGridProperties.ToolbarVisible = false;
            // 
            // ServerPropertiesAdvancedControl
            // 
            this.Controls.Add(this._panelProperties);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.MinimumSize = new System.Drawing.Size(498, 435);
            this.Name = "ServerPropertiesAdvancedControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            this._panelProperties.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Hidden from the designer; the setter compares references, so assigning the object
        /// already shown does not reassign the grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public object SelectedObject
        {
            get
            {
                return _basePropertyGridProperties.SelectedObject;
            }
            set
            {
                if (_basePropertyGridProperties.SelectedObject != value)
                    _basePropertyGridProperties.SelectedObject = value;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the choice control, whose value InitializeComponent sets
        /// to Configured.
        /// </summary>
        [System.ComponentModel.Category("Choise")]
        [System.ComponentModel.Description("Radio group choise")]
        [System.ComponentModel.DefaultValue(Quest.Toad.SqlServer.Doe.Common.Controls.ConfiguredOrRunningControl.Choices.None)]
        public Quest.Toad.SqlServer.Doe.Common.Controls.ConfiguredOrRunningControl.Choices EditValue
        {
            get
            {
                return _serverConfiguredOrRunningControl.EditValue;
            }
            set
            {
                if (_serverConfiguredOrRunningControl.EditValue != value)
                    _serverConfiguredOrRunningControl.EditValue = value;
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first so the choice control exists before
        /// InitializeComponentOwn subscribes to its EditValueChanged.
        /// </summary>
        public ServerPropertiesAdvancedControl()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
            // The null check skips the call when nothing is attached, so changing the choice
            // without a subscriber does not throw.
            _serverConfiguredOrRunningControl.EditValueChanged += (sender, e) =>
            {
                if (TextAnyDataChanged != null)
                    TextAnyDataChanged(sender, e);
            };
        }
    }
}
