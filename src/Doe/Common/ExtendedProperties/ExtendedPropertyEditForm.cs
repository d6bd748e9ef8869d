/*
 * Lets the user edit the name and value of one ExtendedProperty in a modal dialog. The text boxes
 * start with copies of the property's Name and Value, so nothing reaches the property until OK is
 * handled. buttonOk_Click then writes both back, or, when the name is blank, keeps the dialog open
 * instead. Cancel and Escape close the dialog without touching the property.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
    /// <summary>
    /// The dialog that edits one extended property: its name and, in a multi-line box, its value.
    /// OK writes both into the property it was opened on; Cancel leaves it as it was.
    /// </summary>
    internal sealed class ExtendedPropertyEditForm : Doe.Base.BaseFormModal
    {
        private readonly ExtendedProperty _property;
        private readonly TextBox _textName;
        private readonly TextBox _textValue;

        public ExtendedPropertyEditForm(ExtendedProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            _property = property;

            Text = Global.GetString(typeof(ExtendedPropertyEditForm), "Extended Property");
            ClientSize = new Size(440, 300);
            StartPosition = FormStartPosition.CenterParent;

            Label labelName = new Label();
            labelName.AutoSize = true;
            labelName.Location = new Point(8, 12);
            labelName.Text = Global.GetString(typeof(ExtendedPropertyEditForm), "Name:");

            _textName = new TextBox();
            _textName.Location = new Point(70, 8);
            _textName.Size = new Size(362, 22);
            _textName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // A null Name shows as blank and has to be filled in before OK will close.
            _textName.Text = property.Name ?? string.Empty;

            Label labelValue = new Label();
            labelValue.AutoSize = true;
            labelValue.Location = new Point(8, 40);
            labelValue.Text = Global.GetString(typeof(ExtendedPropertyEditForm), "Value:");

            _textValue = new TextBox();
            _textValue.Location = new Point(8, 58);
            _textValue.Size = new Size(424, 196);
            _textValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _textValue.Multiline = true;
            // With AcceptsReturn on, Enter inside the value box adds a line break instead of
            // pressing the form's AcceptButton. With WordWrap off, long lines scroll sideways.
            _textValue.AcceptsReturn = true;
            _textValue.ScrollBars = ScrollBars.Both;
            _textValue.WordWrap = false;
            // A null Value shows as empty text and is written back as an empty string after OK, so
            // the null is not kept.
            _textValue.Text = property.Value ?? string.Empty;

            Button buttonOk = new Button();
            buttonOk.Text = Global.GetString(typeof(ExtendedPropertyEditForm), "OK");
            buttonOk.Size = new Size(86, 26);
            buttonOk.Location = new Point(254, 266);
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // The button sets the form's result to OK before its Click handlers run, so
            // buttonOk_Click can still cancel the close by resetting the result.
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Click += buttonOk_Click;

            Button buttonCancel = new Button();
            buttonCancel.Text = Global.GetString(typeof(ExtendedPropertyEditForm), "Cancel");
            buttonCancel.Size = new Size(86, 26);
            buttonCancel.Location = new Point(346, 266);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { labelName, _textName, labelValue, _textValue, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The name is trimmed before it is checked and stored: "  Note " is saved as "Note",
            // and "   " counts as empty. The value is stored exactly as typed.
            string name = _textName.Text.Trim();
            if (name.Length == 0)
            {
                // A property needs a name; the dialog stays open.
                DialogResult = DialogResult.None;
                _textName.Focus();
                return;
            }
            // Only reached with a non-empty trimmed name, so this path never gives the property a
            // blank name.
            _property.Name = name;
            _property.Value = _textValue.Text;
        }
    }
}
