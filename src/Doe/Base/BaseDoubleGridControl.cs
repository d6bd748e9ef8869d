using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// Two grids side by side with the buttons that move items between them: the left grid
    /// lists what can be chosen, the right one what is chosen, in order. The buttons call the
    /// virtual handlers (add, remove, add all, remove all, up, down); a derived control moves its
    /// items there. A warning line under the grids tells why an item could not be moved.
    /// </summary>
    public class BaseDoubleGridControl : BaseControl
    {
        #region Fields

        protected PanelControl pnlLeft;
        protected PanelControl pnlRight;
        protected PanelControl pnlUpDownBtns;
        protected PanelControl pnlMiddleBtns;

        protected SimpleButton simpleButtonAdd;
        protected SimpleButton simpleButtonRemove;
        protected SimpleButton simpleButtonAddAll;
        protected SimpleButton simpleButtonRemoveAll;
        protected SimpleButton simpleButtonMoveUp;
        protected SimpleButton simpleButtonMoveDown;

        protected BaseGridControl gridLeft;
        protected BaseGridControl gridRight;

        /// <summary>
        /// Whether items may be moved from the left grid to the right one.
        /// </summary>
        protected bool _leftToRightAddingEnabled = true;

        /// <summary>
        /// Whether items may be moved from the right grid back to the left one.
        /// </summary>
        protected bool _rightToLeftAddingEnabled = true;

        private readonly LabelControl _labelLeft;
        private readonly LabelControl _labelRight;
        private readonly LabelControl _labelWarning;
        private bool _upDownButtonsVisible = true;

        #endregion

        public BaseDoubleGridControl()
        {
            SuspendLayout();

            _labelLeft = new LabelControl();
            _labelLeft.Dock = DockStyle.Top;
            _labelLeft.Height = 18;
            gridLeft = new BaseGridControl();
            gridLeft.Name = "gridLeft";
            gridLeft.Dock = DockStyle.Fill;
            pnlLeft = new PanelControl();
            pnlLeft.Name = "pnlLeft";
            pnlLeft.Dock = DockStyle.Fill;
            pnlLeft.Controls.Add(gridLeft);
            pnlLeft.Controls.Add(_labelLeft);

            simpleButtonAdd = CreateButton("simpleButtonAdd", ">", Global.GetString(typeof(BaseDoubleGridControl), "Add the selected items"));
            simpleButtonAddAll = CreateButton("simpleButtonAddAll", ">>", Global.GetString(typeof(BaseDoubleGridControl), "Add all items"));
            simpleButtonRemove = CreateButton("simpleButtonRemove", "<", Global.GetString(typeof(BaseDoubleGridControl), "Remove the selected items"));
            simpleButtonRemoveAll = CreateButton("simpleButtonRemoveAll", "<<", Global.GetString(typeof(BaseDoubleGridControl), "Remove all items"));
            pnlMiddleBtns = new PanelControl();
            pnlMiddleBtns.Name = "pnlMiddleBtns";
            pnlMiddleBtns.Dock = DockStyle.Left;
            pnlMiddleBtns.Width = 44;
            PlaceButtons(pnlMiddleBtns, simpleButtonAdd, simpleButtonAddAll, simpleButtonRemove, simpleButtonRemoveAll);

            _labelRight = new LabelControl();
            _labelRight.Dock = DockStyle.Top;
            _labelRight.Height = 18;
            gridRight = new BaseGridControl();
            gridRight.Name = "gridRight";
            gridRight.Dock = DockStyle.Fill;
            simpleButtonMoveUp = CreateButton("simpleButtonMoveUp", "\u2191", Global.GetString(typeof(BaseDoubleGridControl), "Move up"));
            simpleButtonMoveDown = CreateButton("simpleButtonMoveDown", "\u2193", Global.GetString(typeof(BaseDoubleGridControl), "Move down"));
            pnlUpDownBtns = new PanelControl();
            pnlUpDownBtns.Name = "pnlUpDownBtns";
            pnlUpDownBtns.Dock = DockStyle.Right;
            pnlUpDownBtns.Width = 40;
            PlaceButtons(pnlUpDownBtns, simpleButtonMoveUp, simpleButtonMoveDown);
            pnlRight = new PanelControl();
            pnlRight.Name = "pnlRight";
            pnlRight.Dock = DockStyle.Right;
            pnlRight.Controls.Add(gridRight);
            pnlRight.Controls.Add(pnlUpDownBtns);
            pnlRight.Controls.Add(_labelRight);

            _labelWarning = new LabelControl();
            _labelWarning.Dock = DockStyle.Bottom;
            _labelWarning.Height = 18;
            _labelWarning.ForeColor = Color.DarkRed;
            _labelWarning.Visible = false;

            Controls.Add(pnlLeft);
            Controls.Add(pnlMiddleBtns);
            Controls.Add(pnlRight);
            Controls.Add(_labelWarning);

            simpleButtonAdd.Click += delegate(object sender, EventArgs e) { OnButtonAddIndexColumnClick(sender, e); };
            simpleButtonRemove.Click += delegate(object sender, EventArgs e) { OnButtonRemoveIndexColumnClick(sender, e); };
            simpleButtonAddAll.Click += delegate(object sender, EventArgs e) { OnButtonAddAllColumnsToIndex(sender, e); };
            simpleButtonRemoveAll.Click += delegate(object sender, EventArgs e) { OnButtonRemoveAllColumnsFromIndex(sender, e); };
            simpleButtonMoveUp.Click += delegate(object sender, EventArgs e) { OnButtonUpClick(sender, e); };
            simpleButtonMoveDown.Click += delegate(object sender, EventArgs e) { OnButtonDownClick(sender, e); };
            // The single-item buttons follow the moving flags once a row of their grid is focused.
            gridLeft.GridView.FocusedRowChanged += delegate { simpleButtonAdd.Enabled = _leftToRightAddingEnabled; };
            gridRight.GridView.FocusedRowChanged += delegate { simpleButtonRemove.Enabled = _rightToLeftAddingEnabled; };

            Size = new Size(520, 240);
            ResumeLayout(false);
        }

        private static SimpleButton CreateButton(string name, string text, string toolTip)
        {
            SimpleButton button = new SimpleButton();
            button.Name = name;
            button.Text = text;
            button.Size = new Size(32, 24);
            button.Tag = toolTip;
            return button;
        }

        private static void PlaceButtons(Control panel, params Control[] buttons)
        {
            int top = 24;
            foreach (Control button in buttons)
            {
                button.Location = new Point((panel.Width - button.Width) / 2, top);
                button.Anchor = AnchorStyles.Top;
                panel.Controls.Add(button);
                top += button.Height + 6;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // The two grids share the width left by the button columns.
            if (pnlRight != null && pnlMiddleBtns != null)
            {
                pnlRight.Width = Math.Max(0, (ClientSize.Width - pnlMiddleBtns.Width) / 2);
            }
            base.OnLayout(e);
        }

        #region Properties

        [Localizable(true)]
        public virtual string GridLeftCaption
        {
            get { return _labelLeft.Text; }
            set { _labelLeft.Text = value; }
        }

        [Localizable(true)]
        public virtual string GridRightCaption
        {
            get { return _labelRight.Text; }
            set { _labelRight.Text = value; }
        }

        /// <summary>
        /// Whether the buttons that reorder the right grid are shown.
        /// </summary>
        [DefaultValue(true)]
        public virtual bool UpDownButtonsVisible
        {
            get { return _upDownButtonsVisible; }
            set
            {
                _upDownButtonsVisible = value;
                pnlUpDownBtns.Visible = value;
            }
        }

        /// <summary>
        /// Whether items can be moved to the right grid.
        /// </summary>
        [DefaultValue(true)]
        public virtual bool AddingButtonsEnabled
        {
            get { return _leftToRightAddingEnabled; }
            set
            {
                _leftToRightAddingEnabled = value;
                simpleButtonAdd.Enabled = value;
                simpleButtonAddAll.Enabled = value;
            }
        }

        /// <summary>
        /// Whether items can be moved back to the left grid.
        /// </summary>
        [DefaultValue(true)]
        public virtual bool RemovingButtonsEnabled
        {
            get { return _rightToLeftAddingEnabled; }
            set
            {
                _rightToLeftAddingEnabled = value;
                simpleButtonRemove.Enabled = value;
                simpleButtonRemoveAll.Enabled = value;
            }
        }

        #endregion

        #region Button handlers

        /// <summary>
        /// The selected items of the left grid are to be moved to the right one.
        /// </summary>
        protected virtual void OnButtonAddIndexColumnClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The selected items of the right grid are to be moved back to the left one.
        /// </summary>
        protected virtual void OnButtonRemoveIndexColumnClick(object sender, EventArgs e)
        {
        }

        protected virtual void OnButtonAddAllColumnsToIndex(object sender, EventArgs e)
        {
        }

        protected virtual void OnButtonRemoveAllColumnsFromIndex(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The selected item of the right grid is to be moved one place up.
        /// </summary>
        protected virtual void OnButtonUpClick(object sender, EventArgs e)
        {
        }

        protected virtual void OnButtonDownClick(object sender, EventArgs e)
        {
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Makes a grid column read-only or editable, without filtering, grouping or merging.
        /// </summary>
        protected static void SetColumnOptions(GridColumn gridColumn, bool readOnly)
        {
            gridColumn.OptionsColumn.ReadOnly = readOnly;
            gridColumn.OptionsColumn.AllowEdit = !readOnly;
            gridColumn.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gridColumn.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gridColumn.OptionsFilter.AllowFilter = false;
        }

        /// <summary>
        /// Shows the warning line: why an item could not be moved.
        /// </summary>
        protected void SetWarningMessage(string title, string message)
        {
            _labelWarning.Text = string.IsNullOrEmpty(title) ? message : title + " " + message;
            _labelWarning.Visible = true;
        }

        protected void HideWarningMessage()
        {
            _labelWarning.Visible = false;
            _labelWarning.Text = string.Empty;
        }

        #endregion
    }
}
