/*
 * Lets a control hand focus to a chosen child control. CanGiveFocus combines an opt-in flag with
 * the target's own state, and is true only when the flag is set, a target exists and that target
 * can currently take focus.
 */
namespace Quest.Toad.SqlServer.Doe.Base
{
    using System.ComponentModel;
    using System.Windows.Forms;

    using Quest.Toad.Doe;

    public class BaseContainerControl : BaseControl, IFocusableObject
    {
        private bool _bCanTakeFocus = false;
        private Control _controlToFocus = null;

        public BaseContainerControl()
        {
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseContainerControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BaseContainerControl";
            this.ResumeLayout(false);
        }

        #region Scope: Focus support

        [Browsable(true)] 
        [Description("Focus")]
        public virtual bool CanGiveFocus
        {
            // This reads the target's CanFocus live, so the result can change when the target is
            // hidden or disabled, with no setter being called.
            get { return (_bCanTakeFocus && !(ControlToFocus == null) && ControlToFocus.CanFocus); }
            set
            {
                if (_bCanTakeFocus != value) { _bCanTakeFocus = value; }
            }
        }

        [Browsable(true)] 
        [Description("Focus")]
        public virtual Control ControlToFocus 
        {
            get { return _controlToFocus; }
            set
            {
                if (!ReferenceEquals(_controlToFocus, value)) { _controlToFocus = value; }
            }
        }

        #endregion
    }
}
