/*
 * Settings page with the same layout as the security page: a panel holding a configured-or-running
 * radio group over a categorized property grid, with the help pane shown and the toolbar hidden.
 * There is no bind method here. The caller puts the settings object in the grid through
 * SelectedObject and reads or sets the choice through EditValue. Radio group changes are passed on
 * through TextAnyDataChanged, and nothing in this class swaps the grid object itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    /// <summary>
    /// Settings page of the server properties: a configured-or-running choice over a property
    /// grid that shows the chosen copy of the server settings.
    /// </summary>
    public sealed class ServerSettingsControl : BaseControl
    {
        /// <summary>
        /// A plain delegate field rather than an event; while it is null, radio group changes are
        /// not passed on.
        /// </summary>
        public EventHandler TextAnyDataChanged;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel _panelProperties;
        private BasePropertyGrid _basePropertyGridProperties;
        private ServerConfiguredOrRunningControl _serverConfiguredOrRunningControl;

        [Browsable(false)]
        public object SelectedObject
        {
            get
            { return _basePropertyGridProperties.SelectedObject; }
            // Assigned only when the value changes, so the grid is not rebuilt for the same
            // object.
            set
            { if (_basePropertyGridProperties.SelectedObject != value) _basePropertyGridProperties.SelectedObject = value; }
        }

        [Browsable(false)]
        public BasePropertyGrid PropertyGrid
        { get { return _basePropertyGridProperties; } }

        [DefaultValue(ConfiguredOrRunningControl.Choices.None)]
        [Description("Radio group choise")]
        [Category("Choise")]
        public ConfiguredOrRunningControl.Choices EditValue
        {
            // Starts as Configured, which InitializeComponent assigns before the forwarding
            // handler exists, so that first value is never reported.
            get { return _serverConfiguredOrRunningControl.EditValue; }
            set
            {
                // Assigned only when the value changes, so EditValueChanged, and with it
                // TextAnyDataChanged, is not raised for no change.
                if (_serverConfiguredOrRunningControl.EditValue != value)
                    _serverConfiguredOrRunningControl.EditValue = value;
            }
        }


        public ServerSettingsControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the radio group that the handler is
            // attached to.
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
            // Passes the radio group's changes on to anyone listening on TextAnyDataChanged.
            _serverConfiguredOrRunningControl.EditValueChanged +=
                delegate(object sender, EventArgs e)
                {
                    if (TextAnyDataChanged != null)
                        TextAnyDataChanged(sender, e);
                };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerSettingsControl));
            this._panelProperties = new System.Windows.Forms.Panel();
            this._serverConfiguredOrRunningControl = new ServerConfiguredOrRunningControl();
            this._basePropertyGridProperties = new BasePropertyGrid();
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
            this._serverConfiguredOrRunningControl.EditValue = ConfiguredOrRunningControl.Choices.Configured;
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
            // ServerSettingsControl
            // 
            this.Controls.Add(this._panelProperties);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ServerSettingsControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            this._panelProperties.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
