using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.Toad.Controls;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera
{
    /// <summary>
    /// Base of the plain object views that show one Trl without following its updates; a view
    /// reads the Trl when it fills itself. The host reads the view's bars, menu and main control
    /// from it; all are kept as given.
    /// </summary>
    public class BaseNorleraControl : BaseUserControl
    {
        private ITrl _trl;

        #region Components

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            // The Trl is dropped so the disposed view holds no reference to it.
            _trl = null;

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
            // BaseNorleraControl
            // 
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BaseNorleraControl";
            this.ResumeLayout(false);
        }
        #endregion

        public BaseNorleraControl() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Trl the view shows.
        /// </summary>
        [DefaultValue(null)]
        public ITrl Trl
        {
            get { return _trl; }
            set { _trl = value; }
        }

        /// <summary>
        /// Creates the child Trl of a row the view shows.
        /// </summary>
        [DefaultValue(null)]
        public CreateTrlCallback CreateChildTrl { get; set; }

        /// <summary>
        /// Where the view's actions are invoked from.
        /// </summary>
        [DefaultValue(null)]
        public string InvocationPoint { get; set; }

        /// <summary>
        /// The control that has the view's data, for focus and printing.
        /// </summary>
        [DefaultValue(null)]
        public Control MainControl { get; set; }

        /// <summary>
        /// The view's toolbar, context menu and bar manager.
        /// </summary>
        [DefaultValue(null)]
        public Bar Toolbar { get; set; }

        [DefaultValue(null)]
        public PopupMenu PopupMenu { get; set; }

        [DefaultValue(null)]
        public BarManager BarManager { get; set; }
    }
}
