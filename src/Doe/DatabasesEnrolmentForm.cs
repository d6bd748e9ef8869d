/*
 * Lets the user tick databases in a list of records that the caller owns, and rolls the ticks back
 * unless the dialog ends with OK. Enrolment builds the form, shows it modally and returns it. The
 * grid is bound straight to the records, so each tick is written into the record's Checked
 * property at once. The snapshot taken in the constructor is therefore the only way to undo a
 * tick. Checked is read and written by reflection, so any record type with a bool Checked property
 * works; other records read as false and are never changed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe
{
    /// <summary>
    /// The dialog that picks databases from a list of records (with Checked, ObjectName and
    /// ObjectOwner): each record is ticked in the grid, and the ticks are written to the records
    /// themselves. Enrolment shows the dialog and returns it, with its DialogResult.
    /// </summary>
    public class DatabasesEnrolmentForm : BaseFormModal
    {
        private readonly DataGridView _grid;
        private readonly IList _records;
        /// <summary>
        /// Holds one entry per record, in the same order as the records, taken at construction. Its
        /// length is 0 when records is null.
        /// </summary>
        private readonly bool[] _originalChecks;

        /// <summary>
        /// The constructor is private, so every form is created through Enrolment, which always
        /// does the rollback on a non-OK close.
        /// </summary>
        private DatabasesEnrolmentForm(IList records)
        {
            _records = records;
            Text = Global.GetString(typeof(DatabasesEnrolmentForm), "Select Databases");
            ClientSize = new Size(420, 360);
            StartPosition = FormStartPosition.CenterParent;

            _grid = new DataGridView();
            _grid.Location = new Point(8, 8);
            _grid.Size = new Size(404, 308);
            _grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Only the three columns below are shown, whatever other properties the records have.
            _grid.AutoGenerateColumns = false;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            DataGridViewCheckBoxColumn checkColumn = new DataGridViewCheckBoxColumn();
            checkColumn.DataPropertyName = "Checked";
            checkColumn.HeaderText = string.Empty;
            checkColumn.Width = 30;
            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.DataPropertyName = "ObjectName";
            nameColumn.HeaderText = Global.GetString(typeof(DatabasesEnrolmentForm), "Database");
            nameColumn.ReadOnly = true;
            nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            DataGridViewTextBoxColumn ownerColumn = new DataGridViewTextBoxColumn();
            ownerColumn.DataPropertyName = "ObjectOwner";
            ownerColumn.HeaderText = Global.GetString(typeof(DatabasesEnrolmentForm), "Owner");
            ownerColumn.ReadOnly = true;
            ownerColumn.Width = 120;
            _grid.Columns.AddRange(new DataGridViewColumn[] { checkColumn, nameColumn, ownerColumn });
            // A checkbox cell otherwise stays in edit until focus leaves it. Committing on the
            // dirty state pushes each click into the record immediately, so the records always
            // match what the grid shows.
            _grid.CurrentCellDirtyStateChanged += delegate(object sender, EventArgs e)
            {
                if (_grid.IsCurrentCellDirty)
                {
                    _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            _grid.DataSource = records;

            // The ticks are written to the records as they change; Cancel puts them back.
            _originalChecks = new bool[records == null ? 0 : records.Count];
            // When records is null the length is 0, so nothing is read from the list.
            for (int i = 0; i < _originalChecks.Length; i++)
            {
                // For example, records ticked true, false, true give the snapshot {true, false,
                // true}.
                _originalChecks[i] = GetChecked(records[i]);
            }

            Button buttonOk = new Button();
            buttonOk.Text = Global.GetString(typeof(DatabasesEnrolmentForm), "OK");
            buttonOk.Size = new Size(86, 26);
            buttonOk.Location = new Point(232, 326);
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOk.DialogResult = DialogResult.OK;
            Button buttonCancel = new Button();
            buttonCancel.Text = Global.GetString(typeof(DatabasesEnrolmentForm), "Cancel");
            buttonCancel.Size = new Size(86, 26);
            buttonCancel.Location = new Point(326, 326);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(_grid);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Shows the dialog over the records and returns it once closed.
        /// </summary>
        public static DatabasesEnrolmentForm Enrolment(IList records)
        {
            DatabasesEnrolmentForm form = new DatabasesEnrolmentForm(records);
            form.ShowDialog();
            // Any close but OK counts here: the Cancel button, Escape through CancelButton, and
            // the close box all leave a non-OK result and roll the ticks back.
            if (form.DialogResult != DialogResult.OK)
            {
                form.RestoreChecks();
            }
            // ShowDialog does not dispose the form, so the caller can still read DialogResult and
            // is responsible for disposing it.
            return form;
        }

        private void RestoreChecks()
        {
            // Both bounds are checked, and Length is tested first. With null records it is 0, so
            // the loop stops before _records.Count is read; with 3 snapshots and 2 records, only
            // the first two are restored.
            for (int i = 0; i < _originalChecks.Length && i < _records.Count; i++)
            {
                SetChecked(_records[i], _originalChecks[i]);
            }
        }

        private static bool GetChecked(object record)
        {
            // A null record, or a record with no Checked property, reads as false.
            System.Reflection.PropertyInfo property = record == null ? null : record.GetType().GetProperty("Checked");
            object value = property == null ? null : property.GetValue(record, null);
            // A null or non-bool value also counts as false.
            return value is bool && (bool)value;
        }

        private static void SetChecked(object record, bool value)
        {
            System.Reflection.PropertyInfo property = record == null ? null : record.GetType().GetProperty("Checked");
            // A read-only Checked property is skipped silently.
            if (property != null && property.CanWrite)
            {
                property.SetValue(record, value, null);
            }
        }
    }
}
