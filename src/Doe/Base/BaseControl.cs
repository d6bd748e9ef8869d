using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Controls;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// A base class for DoE UserControl.
    /// </summary>
    public class BaseControl : BaseUserControl
    {
        /// <summary>
        /// This event fires when ESCAPE key is pressed in any child control.
        /// </summary>
        public event EventHandler KeyEscapePressed;

        /// <summary>
        /// This event fires when CTRL+F is pressed in any child control.
        /// </summary>
        public event EventHandler KeyFindPressed;

        /// <summary>
        /// This event fires when ENTER key is pressed in any child control.
        /// </summary>
        public event EventHandler KeyEnterPressed;

        #region Constructors / destructor

        public BaseControl()
        {
        }

        #endregion

        #region Initialization
        
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BaseControl));
            this.SuspendLayout();
            // 
            // BaseControl
            // 
            resources.ApplyResources(this, "$this");
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BaseControl";
            this.ResumeLayout(false);

        }
        #endregion

        #region control event implementations

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // The base handles the key first, and its result is returned whatever the events do.
            bool result = base.ProcessKeyPreview(ref m);

            // 258 is WM_CHAR, so the values below are character codes, not virtual keys.
            if (m.Msg == 258)
            {
                // 27 is Escape, 6 is the Ctrl+F control character and 13 is Enter. Events get null
                // args, and only one fires per message.
                if (m.WParam.ToInt32() == 27 && KeyEscapePressed != null)
                {
                    KeyEscapePressed(this, null);
                }
                else if (m.WParam.ToInt32() == 6 && KeyFindPressed != null)
                {
                    KeyFindPressed(this, null);
                }
                else if (m.WParam.ToInt32() == 13 && KeyEnterPressed != null)
                {
                    KeyEnterPressed(this, null);
                }
            }

            return result;
        }

        #endregion
    }
}
