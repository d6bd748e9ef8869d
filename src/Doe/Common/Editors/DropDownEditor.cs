using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// Drop-down list editor for the property grid. It takes and returns TEditorData, and after
    /// each edit DialogResult tells whether a value was picked.
    /// </summary>
    public class DropDownEditor<TEditorData> : UITypeEditor, IDisposable where TEditorData : EditorData, new()
    {
        #region Members

        /// <summary>
        /// Sizes are in pixels. Height is the item count times the list's item height, clamped to
        /// one item..300. For example, with items 13 high, 5 items give 65, and 30 items give 390,
        /// which is cut to 300.
        /// </summary>
        private const int _maxHeight = 300;
        private const int _width = 80;

        IWindowsFormsEditorService wfes;
        private Object _oldValue;
        protected ListBox listBox;
        bool _clicked = false;
        private bool _returnAsIs = false;
        private bool zeroIndexIsCancel;
        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }
        DialogResult _dialogResult = System.Windows.Forms.DialogResult.Cancel;

        #endregion Members

        #region UITypeEditor overrides

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // These fields carry state between calls, so they are reset at the start of each edit.
            _returnAsIs = false;
            TEditorData editorData = value as TEditorData;
            // A value that is not a TEditorData cannot be edited. The list then shows a single
            // empty entry and the original value is returned unchanged.
            if (editorData == null)
            {
                _returnAsIs = true;
                editorData = new TEditorData();
            }

            // An empty values list combined with a blank current value also falls back to
            // returning the value unchanged.
            if (editorData.ValuesList == null || editorData.ValuesList.Count < 1)
            {
                if (editorData.ObjectValue == null || editorData.ObjectValue.ToString().Trim() == "")
                {
                    _returnAsIs = true;
                }
            }

            _oldValue = editorData.ObjectValue;

            if (_oldValue == null)
            {
                // A null old value is treated as an empty string so the ToString calls below never
                // see null.
                _oldValue = "";
            }

            wfes = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            _clicked = false;
            listBox = new ListBox();

            if (!_returnAsIs)
            {
                if (editorData.ValuesList == null || editorData.ValuesList.Count < 1)
                {
                    // With no list of values, the current value itself becomes the only entry.
                    listBox.Items.Add(_oldValue);
                }
                else
                {
                    for (int i = 0; i < editorData.ValuesList.Count; i++)
                    {
                        listBox.Items.Add(editorData.ValuesList[i]);
                    }
                }

                // FindString matches the start of an item, ignoring case. It returns -1 when
                // nothing matches, which leaves no row selected.
                listBox.SelectedIndex = listBox.FindString(_oldValue.ToString());
            }
            else
            {
                listBox.Items.Add("");
                listBox.SelectedIndex = 0;
            }

            // special handling for inputs when the user has toggled to ADD
            // if the user has clicked EDIT to change the value to something
            // that has per chance been applied to the object, we want to
            // continue to show it in the edit box.
            // This bit is not true for the EDIT case because in that mode we
            // want to ignore anything previously applied in case the user tries again
            bool itemAlreadyAdded = false;
            // The current value counts as already listed when an item equals it after trimming,
            // ignoring case.
            if (_oldValue != null && _oldValue.ToString().Trim() != "")
            {
                foreach (Object obj in listBox.Items)
                {
                    string val = "";
                    if (obj != null)
                    {
                        val = obj.ToString().ToUpper().Trim();
                    }
                    if (_oldValue.ToString().ToUpper().Trim() == val)
                    {
                        itemAlreadyAdded = true;
                    }
                }
            }
            if (!itemAlreadyAdded && _oldValue != null && _oldValue.ToString().Trim() != "")
            {
                // The old value goes first, so the FindString that follows selects index 0.
                listBox.Items.Insert(0, _oldValue);
                listBox.SelectedIndex = listBox.FindString(_oldValue.ToString());

                // in the not already there and we inserted an item case
                // we want the user to be able to click something to 'return'
                // the original value so that in the ADD case, the user can change his
                // method of entry from ADD to EDIT and back
                // if the user picks the first item we want to trigger the Cancel path
                // that will return the original value
                // in the other case where a previous value was never applied, they
                // choose Cancel and it returns the original value ( empty ) as expected
                zeroIndexIsCancel = true;
            }
            else
            {
                // The old value is already in the list, so index 0 is an ordinary choice.
                zeroIndexIsCancel = false;
            }

            // determine height & width
            int h = listBox.Items.Count * listBox.ItemHeight;
            if (h > _maxHeight)
            {
                h = _maxHeight;
            }
            if (h < listBox.ItemHeight)	// min height
            {
                h = listBox.ItemHeight;
            }

            listBox.Size = new Size(_width, h);

            listBox.BorderStyle = BorderStyle.None;
            // setup events
            listBox.Click += new EventHandler(tbText_Click);
            listBox.KeyDown += new KeyEventHandler(listBox_KeyDown);
            listBox.PreviewKeyDown += new PreviewKeyDownEventHandler(listBox_PreviewKeyDown);


            // go
            wfes.DropDownControl(listBox);


            // return
            if (_returnAsIs)
            {
                // In fallback mode any pick is ignored.
                _dialogResult = DialogResult.Cancel;
                return value;
            }

            int nIndex = -1;
            bool bIndexGet = false;

            // if we were triggered by a mouse up pick, we need to get the value
            if (_clicked)
            {
                // Only a click, Enter or Space marks a choice. Closing the list any other way
                // returns the original value.
                try
                {
                    nIndex = listBox.SelectedIndex;
                    bIndexGet = true;
                }
                catch
                {
                }
            }

            if (bIndexGet && nIndex >= 0)
            {
                // Index 0 holds the inserted old value, so picking it counts as cancelling and
                // returns the original object.
                if (zeroIndexIsCancel && nIndex == 0)
                {
                    _dialogResult = DialogResult.Cancel;
                    return value;
                }
                // The incoming data object also receives the pick. The returned value is a new
                // instance holding both the picked object and its string form.
                editorData.ObjectValue = listBox.Items[nIndex];
                TEditorData nvp = new TEditorData();

                nvp.ToStringValue = listBox.Items[nIndex].ToString();
                nvp.ObjectValue = listBox.Items[nIndex];
                _dialogResult = DialogResult.OK;
                return nvp;
            }
            else // otherwise, we assume we are escaping without choice so return the default
            {
                _dialogResult = DialogResult.Cancel;
                return value;
            }
        }

        // support ENTER closing the list box, like a combo box, and setting the value
        void listBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Enter only marks the choice here; closing the list is left to the editor service.
            if (e.KeyCode == Keys.Return)
            {
                _clicked = true;
            }
        }

        // support SPACE closing the list box, like a combo box, and setting the value
        void listBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Space marks the choice and closes the list itself.
            if (e.KeyCode == Keys.Space)
            {
                _clicked = true;
                wfes.CloseDropDown();
            }
        }

        // EVENT to set the value based on user selction of the row
        void tbText_Click(object sender, EventArgs e)
        {
            // Guards against a click arriving when no editor service was obtained.
            if (wfes != null)
            {
                _clicked = true;
                wfes.CloseDropDown();
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Makes the grid show a drop-down arrow for this property.
            return UITypeEditorEditStyle.DropDown;
        }

        #endregion UITypeEditor methods

        /// <summary>
        /// Releases the list of the last edit.
        /// </summary>
        public void Dispose()
        {
            if (listBox != null)
            {
                listBox.Dispose();
                listBox = null;
            }
            wfes = null;
        }
    }
}
