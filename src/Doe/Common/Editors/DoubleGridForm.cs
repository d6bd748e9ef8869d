/*
 * Lets the user pick and order values in a modal dialog with two list boxes. The constructor fills
 * the right box with chosenValues in order and the left box with every other entry of values.
 * After that, Move, MoveAll and MoveSelected shift entries between and within the boxes, and
 * UpdateOk keeps OK enabled only while it may be pressed. Only the OK click copies the right box
 * into Result, so Result stays empty after Cancel unless an earlier OK filled it.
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
    /// The dialog that picks several values, in order, from a list: the values not chosen on the
    /// left, the chosen ones on the right, with buttons that move them across and reorder the
    /// chosen ones. Result is the chosen values; unless zero rows are accepted, OK needs one.
    /// </summary>
    public class DoubleGridForm : BaseFormModal
    {
        private readonly Label _labelLeft;
        private readonly Label _labelRight;
        private readonly ListBox _listLeft;
        private readonly ListBox _listRight;
        private readonly Button _buttonOk;
        /// <summary>
        /// Set once; when false, OK is enabled only while at least one value is chosen.
        /// </summary>
        private readonly bool _acceptZeroRows;
        /// <summary>
        /// Filled only by the OK click; Result returns this same list object each time.
        /// </summary>
        private readonly ArrayList _result = new ArrayList();

        /// <summary>
        /// values are all the values; chosenValues the ones chosen so far, in order.
        /// </summary>
        public DoubleGridForm(string commonTitle, string title1, string title2, ArrayList values, ArrayList chosenValues, bool acceptZeroRows)
        {
            _acceptZeroRows = acceptZeroRows;
            Text = commonTitle ?? string.Empty;
            ClientSize = new Size(560, 340);
            StartPosition = FormStartPosition.CenterParent;

            Label labelLeft = _labelLeft = new Label();
            labelLeft.AutoSize = true;
            labelLeft.Location = new Point(8, 8);
            labelLeft.Text = title1 ?? string.Empty;
            Label labelRight = _labelRight = new Label();
            labelRight.AutoSize = true;
            labelRight.Location = new Point(300, 8);
            labelRight.Text = title2 ?? Global.GetString(typeof(DoubleGridForm), "Selected:");

            _listLeft = new ListBox();
            _listLeft.Location = new Point(8, 28);
            _listLeft.Size = new Size(220, 264);
            _listLeft.SelectionMode = SelectionMode.MultiExtended;
            _listLeft.IntegralHeight = false;
            // A double-click moves the selected entries, just as the arrow buttons do.
            _listLeft.DoubleClick += delegate(object sender, EventArgs e) { Move(_listLeft, _listRight); };

            _listRight = new ListBox();
            _listRight.Location = new Point(300, 28);
            _listRight.Size = new Size(210, 264);
            _listRight.SelectionMode = SelectionMode.MultiExtended;
            _listRight.IntegralHeight = false;
            _listRight.DoubleClick += delegate(object sender, EventArgs e) { Move(_listRight, _listLeft); };

            Button buttonAdd = CreateButton(">", new Point(240, 60));
            buttonAdd.Click += delegate(object sender, EventArgs e) { Move(_listLeft, _listRight); };
            Button buttonAddAll = CreateButton(">>", new Point(240, 92));
            buttonAddAll.Click += delegate(object sender, EventArgs e) { MoveAll(_listLeft, _listRight); };
            Button buttonRemove = CreateButton("<", new Point(240, 140));
            buttonRemove.Click += delegate(object sender, EventArgs e) { Move(_listRight, _listLeft); };
            Button buttonRemoveAll = CreateButton("<<", new Point(240, 172));
            buttonRemoveAll.Click += delegate(object sender, EventArgs e) { MoveAll(_listRight, _listLeft); };
            Button buttonUp = CreateButton("\u2191", new Point(518, 60));
            buttonUp.Click += delegate(object sender, EventArgs e) { MoveSelected(-1); };
            Button buttonDown = CreateButton("\u2193", new Point(518, 92));
            buttonDown.Click += delegate(object sender, EventArgs e) { MoveSelected(1); };

            _buttonOk = new Button();
            _buttonOk.Text = Global.GetString(typeof(DoubleGridForm), "OK");
            _buttonOk.Size = new Size(86, 26);
            _buttonOk.Location = new Point(372, 304);
            _buttonOk.DialogResult = DialogResult.OK;
            // Runs before the dialog closes with OK, so Result is ready when the dialog returns.
            // It is cleared first so that an earlier OK leaves nothing behind.
            _buttonOk.Click += delegate(object sender, EventArgs e)
            {
                _result.Clear();
                foreach (object item in _listRight.Items)
                {
                    _result.Add(item);
                }
            };
            Button buttonCancel = new Button();
            buttonCancel.Text = Global.GetString(typeof(DoubleGridForm), "Cancel");
            buttonCancel.Size = new Size(86, 26);
            buttonCancel.Location = new Point(466, 304);
            buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { labelLeft, labelRight, _listLeft, _listRight, buttonAdd, buttonAddAll,
                buttonRemove, buttonRemoveAll, buttonUp, buttonDown, _buttonOk, buttonCancel });
            AcceptButton = _buttonOk;
            CancelButton = buttonCancel;

            // Chosen values are added first, so the left box can be filled with only the values
            // not among them.
            if (chosenValues != null)
            {
                foreach (object item in chosenValues)
                {
                    _listRight.Items.Add(item);
                }
            }
            if (values != null)
            {
                foreach (object item in values)
                {
                    // A value that matches a chosen one, even only by its text, is left out of the
                    // left box.
                    if (!Contains(_listRight, item))
                    {
                        _listLeft.Items.Add(item);
                    }
                }
            }
            // With no chosen values and zero rows not accepted, OK starts disabled.
            UpdateOk();
        }

        /// <summary>
        /// The chosen values, in order, once the dialog ended with OK.
        /// </summary>
        public ArrayList Result
        {
            get { return _result; }
        }

        /// <summary>
        /// The caption of the list of the values not chosen.
        /// </summary>
        protected Label LabelLeft
        {
            get { return _labelLeft; }
        }

        /// <summary>
        /// The caption of the list of the chosen values.
        /// </summary>
        protected Label LabelRight
        {
            get { return _labelRight; }
        }

        private static Button CreateButton(string text, Point location)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(40, 26);
            button.Location = location;
            return button;
        }

        private static bool Contains(ListBox list, object item)
        {
            foreach (object entry in list.Items)
            {
                // Two entries match when they are equal or their texts differ only in case: "Name"
                // matches "NAME", and the number 5 matches the text "5".
                if (Equals(entry, item) || string.Equals(Convert.ToString(entry), Convert.ToString(item), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private void Move(ListBox source, ListBox target)
        {
            // The selection is copied to an array first, since removing entries from the box
            // changes SelectedItems while it is being walked.
            object[] items = new object[source.SelectedItems.Count];
            source.SelectedItems.CopyTo(items, 0);
            foreach (object item in items)
            {
                source.Items.Remove(item);
                // Moved entries go to the end of the target box in their order, so a value put
                // back on the left does not return to its first place.
                target.Items.Add(item);
            }
            UpdateOk();
        }

        private void MoveAll(ListBox source, ListBox target)
        {
            // Copied before Clear so the entries survive the clear and keep their order in the
            // target.
            object[] items = new object[source.Items.Count];
            source.Items.CopyTo(items, 0);
            source.Items.Clear();
            target.Items.AddRange(items);
            UpdateOk();
        }

        private void MoveSelected(int step)
        {
            int index = _listRight.SelectedIndex;
            int target = index + step;
            // Only the right box can be reordered, one step at a time; nothing happens at either
            // end or with no selection.
            if (index < 0 || target < 0 || target >= _listRight.Items.Count)
            {
                return;
            }
            object item = _listRight.Items[index];
            _listRight.Items.RemoveAt(index);
            _listRight.Items.Insert(target, item);
            // The moved entry stays selected, so repeated clicks keep moving it.
            _listRight.SelectedIndex = target;
        }

        private void UpdateOk()
        {
            // OK follows the count of chosen values after every move across; reordering leaves the
            // count, and so OK, unchanged.
            _buttonOk.Enabled = _acceptZeroRows || _listRight.Items.Count > 0;
        }
    }
}
