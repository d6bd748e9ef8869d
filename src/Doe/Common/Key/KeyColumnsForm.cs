/*
 * Hosts a KeyColumnsGridControl in a modal dialog for choosing the key columns of a key or index.
 * The constructor hands the collection to the grid through Activate. Only the OK button calls the
 * grid's UpdateColletcion, just before the dialog closes with OK. Cancel and Escape never reach
 * that call. Turning Editable off disables both the grid and OK, which leaves Cancel as the only
 * way to close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    /// <summary>
    /// The dialog that picks the key columns of a key or index, and their sort order, from the
    /// columns of its table. The collection is changed when the dialog ends with OK; a form that
    /// is not Editable only shows.
    /// </summary>
    internal sealed class KeyColumnsForm : BaseFormModal
    {
        private readonly KeyColumnsGridControl _gridControl;
        private readonly Button _buttonOk;
        private readonly Button _buttonCancel;

        public KeyColumnsForm(KeyColumnPropertiesCollection collection)
        {
            Text = Global.GetString(typeof(KeyColumnsForm), "Key Columns");
            ClientSize = new Size(600, 360);
            StartPosition = FormStartPosition.CenterParent;

            _gridControl = new KeyColumnsGridControl();
            _gridControl.Location = new Point(8, 8);
            _gridControl.Size = new Size(584, 308);
            _gridControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The grid receives the collection here, at construction, before the grid is placed on
            // the form.
            _gridControl.Activate(collection);

            _buttonOk = new Button();
            _buttonOk.Text = Global.GetString(typeof(KeyColumnsForm), "OK");
            _buttonOk.Size = new Size(86, 26);
            _buttonOk.Location = new Point(412, 326);
            _buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _buttonOk.DialogResult = DialogResult.OK;
            // Runs only for the OK button, whether it is clicked or pressed through AcceptButton.
            // The button's OK result still closes the dialog after this handler returns.
            _buttonOk.Click += delegate(object sender, EventArgs e) { _gridControl.UpdateColletcion(); };

            _buttonCancel = new Button();
            _buttonCancel.Text = Global.GetString(typeof(KeyColumnsForm), "Cancel");
            _buttonCancel.Size = new Size(86, 26);
            _buttonCancel.Location = new Point(506, 326);
            _buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(_gridControl);
            Controls.Add(_buttonOk);
            Controls.Add(_buttonCancel);
            AcceptButton = _buttonOk;
            CancelButton = _buttonCancel;
        }

        public override bool Editable
        {
            get { return base.Editable; }
            set
            {
                base.Editable = value;
                // _gridControl is null only until the constructor assigns it. A value set before
                // then is kept by the base class without touching any controls, and a later set
                // reaches the grid and OK.
                if (_gridControl != null)
                {
                    _gridControl.Enabled = value;
                    _buttonOk.Enabled = value;
                }
            }
        }
    }
}
