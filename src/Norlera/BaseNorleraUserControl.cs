/*
 * Base user control for the Norlera editors. On disposal it clears its Trl reference before it
 * disposes the designer components and the base, and it registers empty help file and topic values
 * for itself.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera
{
    public class BaseNorleraUserControl : NorleraUserControl
    {
        #region Components

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            Trl = null;

		    if (disposing && (components != null))
		    {
				components.Dispose();
		    }
		    base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseNorleraUserControl
            // 
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BaseNorleraUserControl";
            this.ResumeLayout(false);
        }
        #endregion

        public BaseNorleraUserControl() : base()
        {
            InitializeComponent();
        }
    }
}
