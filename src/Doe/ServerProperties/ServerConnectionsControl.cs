/*
 * Combines a property grid and a configured-or-running choice control inside one panel, and
 * exposes the grid's selected object and the choice as properties. The setters forward a value to
 * the child control only when it differs from the current one. A change of the choice is passed on
 * to whoever has set the public TextAnyDataChanged delegate. The designer layout runs first, then
 * InitializeComponentOwn attaches the forwarding handler.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

using ConfiguredOrRunningControl_Choices = Quest.Toad.SqlServer.Doe.Common.Controls.ConfiguredOrRunningControl.Choices;
#endregion

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    public sealed class ServerConnectionsControl : BaseControl
    {
        #region Fields
        private IContainer components;
        private Panel _panelProperties;
        private BasePropertyGrid _basePropertyGridProperties;
        private ServerConfiguredOrRunningControl _serverConfiguredOrRunningControl;
        #endregion

        #region Properties
        [Browsable(false)]
        public object SelectedObject
        {
            get { return _basePropertyGridProperties.SelectedObject; }
            set
            {
                // Compares references: reassigning the same object does nothing, while a different
                // object with equal contents is still assigned.
                if (!ReferenceEquals(_basePropertyGridProperties.SelectedObject, value))
                {
                    _basePropertyGridProperties.SelectedObject = value;
                }
            }
        }

        [System.ComponentModel.Category("Choise"), System.ComponentModel.DefaultValue(ConfiguredOrRunningControl_Choices.None), System.ComponentModel.Description("Radio group choise")]
        public ConfiguredOrRunningControl_Choices EditValue
        {
            get { return _serverConfiguredOrRunningControl.EditValue; }
            set
            {
                // Skips the assignment when the choice is unchanged, so a no-op set never reaches
                // the child control or its change event.
                if (!Equals(_serverConfiguredOrRunningControl.EditValue, value))
                {
                    _serverConfiguredOrRunningControl.EditValue = value;
                }
            }
        }
        #endregion

        #region Constructors and Destructors
        public ServerConnectionsControl()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Events
        /// <summary>
        /// A public delegate field rather than an event, so callers assign or combine it directly;
        /// null means no listener.
        /// </summary>
        public EventHandler TextAnyDataChanged;
        #endregion

        #region Methods
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ServerConnectionsControl));
            this._panelProperties = new Panel();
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
            this._serverConfiguredOrRunningControl.EditValue = ConfiguredOrRunningControl_Choices.Configured;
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
            this._basePropertyGridProperties.PropertySort = PropertySort.Categorized;
            this.toolTip.SetSuperTip(this._basePropertyGridProperties, null);
            this._basePropertyGridProperties.HelpVisible = true;
            this._basePropertyGridProperties.ToolbarVisible = false;
            // 
            // ServerConnectionsControl
            // 
            this.Controls.Add(this._panelProperties);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.MinimumSize = new Size(498, 435);
            this.Name = "ServerConnectionsControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            this._panelProperties.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void InitializeComponentOwn()
        {
            _serverConfiguredOrRunningControl.EditValueChanged += delegate(Object sender, EventArgs e)
            {
                // The null check lets the control run with no listener attached. The sender passed
                // on is the choice control, not this control.
                if (TextAnyDataChanged != null)
                {
                    TextAnyDataChanged(sender, e);
                }
            };
        }
        #endregion
    }
}
