/*
 * Wraps a radio group that offers the choices Configured and Running, and exposes the selection as
 * the Choices enum. None stands for no selection. The constructor runs the designer setup first
 * and then adds the two items and wires event forwarding, because both steps use the radio group
 * created by the designer setup. Changes in the radio group come out as this control's
 * EditValueChanged event, whose handlers are kept in the inherited Events list.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
    using System;
    using System.ComponentModel;

    using DevExpress.XtraEditors.Controls;

    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Utils;

    /// <summary>
    /// Summary description for ConfiguredOrRunningControl.
    /// </summary>
    public class ConfiguredOrRunningControl : BaseContainerControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.RadioGroup _radioGroupCnfgOrRun;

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfiguredOrRunningControl));
            this._radioGroupCnfgOrRun = new DevExpress.XtraEditors.RadioGroup();
            ((System.ComponentModel.ISupportInitialize)(this._radioGroupCnfgOrRun.Properties)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this._radioGroupCnfgOrRun, "_radioGroupCnfgOrRun");
            this.helpTopicProvider.SetHelpFile(this._radioGroupCnfgOrRun, "");
            this.helpTopicProvider.SetHelpTopic(this._radioGroupCnfgOrRun, "");
            this._radioGroupCnfgOrRun.Name = "_radioGroupCnfgOrRun";
            this.Controls.Add(this._radioGroupCnfgOrRun);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ConfiguredOrRunningControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this._radioGroupCnfgOrRun.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #region EVENTS /////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Key for the handler entry in Events. It is static, so every instance uses the same key,
        /// but each instance keeps its own handler list.
        /// </summary>
        private static readonly object editValueChangedEvent = new object();

        // EditValueChanged
        public event EventHandler EditValueChanged
        {
            add { Events.AddHandler(ConfiguredOrRunningControl.editValueChangedEvent, value); }
            remove { Events.RemoveHandler(ConfiguredOrRunningControl.editValueChangedEvent, value); }
        }

        #endregion /////////////////////////////////////////////////////////////////////////////////

        #region Enums
        public enum Choices
        {
            /// <summary>
            /// None is never added as a radio item (only Configured and Running are), so it can
            /// only appear as an edit value that matches no button.
            /// </summary>
            [GlobalizedName("(none)")] None = -1,
            [GlobalizedName("Configured Value")] Configured = 0,
            [GlobalizedName("Running Value")] Running = 1
        }
        #endregion

        #region Interface

        public ConfiguredOrRunningControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates _radioGroupCnfgOrRun. Reversing
            // the two calls would dereference a null field.
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
            _radioGroupCnfgOrRun.Properties.Items.AddRange(
                new RadioGroupItem[] 
                {
                    new RadioGroupItem(Choices.Configured, DoeUtils.GetGlobalizedName(Choices.Configured))
                    , new RadioGroupItem(Choices.Running, DoeUtils.GetGlobalizedName(Choices.Running))
                });

            // Forwards with the radio group as the sender, not this control. Events returns null
            // when nobody has subscribed, hence the null check.
            _radioGroupCnfgOrRun.EditValueChanged += 
                (sender, e) =>
                    {
                        // notify our EditValueChanged
                        EventHandler handler = (EventHandler)this.Events[editValueChangedEvent]; if (handler != null) handler(sender, e);
                    };
        }

        [Category("Choise")]
        [Description("Radio group choise")]
        [DefaultValue(Choices.None)]
        public Choices EditValue
        {
            get
            {
                // Reading normalizes the value. A null edit value, or one that is not a defined
                // Choices member, is written back as None, so the getter itself can change the
                // radio group's value.
                if (_radioGroupCnfgOrRun.EditValue == null || !Enum.IsDefined(typeof(Choices), _radioGroupCnfgOrRun.EditValue))
                {
                    _radioGroupCnfgOrRun.EditValue = Choices.None;
                }
                return (Choices)_radioGroupCnfgOrRun.EditValue;
            }
            set
            {
                // Assigns only when the current value is missing, undefined or different. Setting
                // the same choice twice leaves the radio group untouched.
                if (_radioGroupCnfgOrRun.EditValue == null || !Enum.IsDefined(typeof(Choices), _radioGroupCnfgOrRun.EditValue) || ((Choices)_radioGroupCnfgOrRun.EditValue) != value)
                {
                    _radioGroupCnfgOrRun.EditValue = value;
                }
            }
        }

        /// <summary>
        /// Returns the radio group's live item collection, so callers that add or remove items
        /// change the buttons shown.
        /// </summary>
        public RadioGroupItemCollection Items
        {
            get
            {
                return _radioGroupCnfgOrRun.Properties.Items;
            }
        }

        #endregion
    }
}
