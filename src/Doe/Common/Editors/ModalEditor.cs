/*
 * Shows a modal grid of rows taken from an EditorData value and reports which row the user picked.
 * ShowEditor builds the dialog, runs it modally and disposes it, then hands it back so the caller
 * can read SelectedRow and DialogResult; both live in fields and stay readable after disposal. A
 * double click on a row and the OK button both go through Accept, which maps the grid's current
 * row to an item of _rows and sets the result to OK. Every other way of closing leaves the result
 * Cancel and SelectedRow null.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// The dialog that picks one row from a list: the rows of the editor value's DataSource (or,
    /// without one, its ValuesList), one column per public property, titled with its CommonTitle.
    /// A double click or OK picks the selected row.
    /// </summary>
    public sealed class ModalEditor : BaseFormModal
    {
        private readonly DataGridView _grid;
        private readonly IList _rows;
        private object _selectedRow;
        /// <summary>
        /// Stays Cancel unless Accept runs. The Cancel button, Escape and the close box set only
        /// the base form's result, never this field, so the shadowing DialogResult property reads
        /// Cancel after any of them.
        /// </summary>
        private DialogResult _result = DialogResult.Cancel;

        private ModalEditor(EditorData editorData, int selectedRowIndex)
        {
            // DataSource wins when it is an IList. With neither source, the grid binds to an empty
            // list, so the dialog opens with no rows and Accept never picks anything.
            _rows = (editorData.DataSource as IList) ?? (IList)editorData.ValuesList ?? new ArrayList();

            Text = string.IsNullOrEmpty(editorData.CommonTitle) ? Global.GetString(typeof(ModalEditor), "Select") : editorData.CommonTitle;
            ClientSize = new Size(520, 380);
            StartPosition = FormStartPosition.CenterParent;

            _grid = new DataGridView();
            _grid.Location = new Point(8, 8);
            _grid.Size = new Size(504, 326);
            _grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.MultiSelect = false;
            _grid.RowHeadersVisible = false;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.AutoGenerateColumns = true;
            // Accept relies on a grid row index being an index into _rows.
            _grid.DataSource = _rows;
            _grid.CellDoubleClick += delegate(object sender, DataGridViewCellEventArgs e)
            {
                // RowIndex is -1 for a column header, so double clicking a header does not accept.
                if (e.RowIndex >= 0)
                {
                    Accept();
                }
            };

            Button buttonOk = new Button();
            buttonOk.Text = Global.GetString(typeof(ModalEditor), "OK");
            buttonOk.Size = new Size(86, 26);
            buttonOk.Location = new Point(334, 344);
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOk.Click += delegate(object sender, EventArgs e) { Accept(); };

            Button buttonCancel = new Button();
            buttonCancel.Text = Global.GetString(typeof(ModalEditor), "Cancel");
            buttonCancel.Size = new Size(86, 26);
            buttonCancel.Location = new Point(426, 344);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { _grid, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            int index = selectedRowIndex;
            // The selection is applied in Shown, after the grid has built its rows from _rows, so
            // the binding's own default selection does not override it. An index outside the rows,
            // such as -1, keeps that default.
            Shown += delegate(object sender, EventArgs e)
            {
                if (index >= 0 && index < _grid.Rows.Count)
                {
                    _grid.ClearSelection();
                    _grid.Rows[index].Selected = true;
                    // CurrentCell is set as well because Accept reads CurrentRow, not the
                    // highlighted selection.
                    _grid.CurrentCell = _grid.Rows[index].Cells.Count > 0 ? _grid.Rows[index].Cells[0] : null;
                }
            };
        }

        /// <summary>
        /// The row picked; null when the dialog was cancelled.
        /// </summary>
        public object SelectedRow
        {
            get { return _selectedRow; }
        }

        /// <summary>
        /// OK when a row was picked.
        /// </summary>
        public new DialogResult DialogResult
        {
            get { return _result; }
            private set { _result = value; base.DialogResult = value; }
        }

        /// <summary>
        /// Shows the rows of the editor value, with the row at selectedRowIndex selected, and
        /// returns the dialog once it is closed.
        /// </summary>
        public static ModalEditor ShowEditor(EditorData editorData, int selectedRowIndex)
        {
            if (editorData == null)
            {
                throw new ArgumentNullException("editorData");
            }
            // Dispose runs even when ShowDialog throws. The returned editor is already disposed,
            // so callers should read only SelectedRow and DialogResult, which come from fields.
            ModalEditor editor = new ModalEditor(editorData, selectedRowIndex);
            try
            {
                editor.ShowDialog();
            }
            finally
            {
                editor.Dispose();
            }
            return editor;
        }

        private void Accept()
        {
            // Example: with three rows and the second one current, row.Index is 1 and _rows[1] is
            // picked. A null CurrentRow, as in an empty grid, or an index past _rows leaves the
            // dialog open with nothing picked.
            DataGridViewRow row = _grid.CurrentRow;
            if (row == null || row.Index < 0 || row.Index >= _rows.Count)
            {
                return;
            }
            _selectedRow = _rows[row.Index];
            // Sets this field and the base form's result together; setting the base result to OK
            // is what closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
