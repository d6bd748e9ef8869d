/*
 * Shows the Database Mail system parameters in a property grid and passes a reset request on to
 * the host. The host calls Activate, which stores the action type and binds the grid to the
 * DbMailDataTarget of the given properties through RefreshControl. The reset button changes no
 * values itself; it only raises PropertiesReset. Whoever handles that event does the reset and can
 * call RefreshControl so the grid shows the new values.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.DBMail
{
    /// <summary>
    /// General page of the Database Mail editor: the system parameters of Database Mail in a
    /// property grid, and a button that puts the recommended values back.
    /// </summary>
    public sealed class DBMailPropertiesEditorControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl _labelParameters;
        private BasePropertyGrid _basePropertyGrid;
        private DevExpress.XtraEditors.PanelControl _panelButtons;
        private DevExpress.XtraEditors.SimpleButton _btnReset;

        /// <summary>
        /// Stays Alter until Activate is called.
        /// </summary>
        private EnumActionType _actionType = EnumActionType.Alter;

        /// <summary>
        /// Raised when the user asks for the recommended values.
        /// </summary>
        public event EventHandler PropertiesReset;

        public DBMailPropertiesEditorControl()
        {
            InitializeComponent();

            _labelParameters.Text = Global.GetString(typeof(DBMailPropertiesEditorControl), "System parameters:");
            _btnReset.Text = Global.GetString(typeof(DBMailPropertiesEditorControl), "&Reset to defaults");
        }

        #region Public members

        /// <summary>
        /// Shows the mail system parameters of the given properties.
        /// </summary>
        public void Activate(DBMailProperties dbMailProperties, EnumActionType actionType)
        {
            // The action type is stored before the grid is bound.
            _actionType = actionType;
            RefreshControl(dbMailProperties);
        }

        /// <summary>
        /// Shows the parameters again, for example after they were reset.
        /// </summary>
        public void RefreshControl(DBMailProperties dbMailProperties)
        {
            // Clearing first forces a rebind. The setter skips an assignment of the same
            // reference, so if the same DbMailDataTarget comes back with its values changed in
            // place, assigning it directly would do nothing and the grid would keep the old
            // values.
            SelectedObject = null;
            // Null properties leave the grid empty.
            SelectedObject = dbMailProperties != null ? dbMailProperties.DbMailDataTarget : null;
        }

        [Browsable(false)]
        public object SelectedObject
        {
            get { return _basePropertyGrid.SelectedObject; }
            set
            {
                // The test compares references, not Equals, so a distinct instance is always bound
                // even when it compares equal.
                if (!ReferenceEquals(_basePropertyGrid.SelectedObject, value))
                    _basePropertyGrid.SelectedObject = value;
            }
        }

        [Browsable(false)]
        public BasePropertyGrid PropertyGrid
        {
            get { return _basePropertyGrid; }
        }

        #endregion

        private void _btnReset_Click(object sender, EventArgs e)
        {
            // With no subscribers a click does nothing.
            if (PropertiesReset != null)
                PropertiesReset(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The controls are added grid, label, panel. WinForms docks the last-added control first,
        /// so the panel takes the bottom, the label the top, and the Fill grid gets what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this._labelParameters = new DevExpress.XtraEditors.LabelControl();
            this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._panelButtons = new DevExpress.XtraEditors.PanelControl();
            this._btnReset = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // _labelParameters
            // 
            this._labelParameters.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelParameters.Name = "_labelParameters";
            this._labelParameters.Size = new System.Drawing.Size(498, 18);
            // 
            // _basePropertyGrid
            // 
            this._basePropertyGrid.BackColor = System.Drawing.Color.Transparent;
            this._basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._basePropertyGrid.HelpVisible = true;
            this._basePropertyGrid.Name = "_basePropertyGrid";
            this._basePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGrid.ToolbarVisible = false;
            // 
            // _panelButtons
            // 
            this._panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelButtons.Controls.Add(this._btnReset);
            this._panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._panelButtons.Name = "_panelButtons";
            this._panelButtons.Size = new System.Drawing.Size(498, 34);
            // 
            // _btnReset
            // 
            this._btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnReset.Location = new System.Drawing.Point(370, 6);
            this._btnReset.Name = "_btnReset";
            this._btnReset.Size = new System.Drawing.Size(124, 23);
            this._btnReset.Click += new System.EventHandler(this._btnReset_Click);
            // 
            // DBMailPropertiesEditorControl
            // 
            this.Controls.Add(this._basePropertyGrid);
            this.Controls.Add(this._labelParameters);
            this.Controls.Add(this._panelButtons);
            this.Name = "DBMailPropertiesEditorControl";
            this.Size = new System.Drawing.Size(498, 538);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
