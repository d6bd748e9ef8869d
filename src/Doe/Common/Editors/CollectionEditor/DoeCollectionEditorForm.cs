/*
 * Runs a modal editor for any IList. The Collection setter copies the members into _items, and the
 * list box, property grid and buttons all follow _items and the list box's selected index. Add,
 * Remove and the arrows change only _items; FillList then rebuilds the list box, reselects a row
 * and refreshes the grid and buttons through OnSelectionChanged. OK writes _items back with
 * ApplyToCollection before the dialog closes, while Cancel leaves the collection's membership as
 * it was. New members come from the collection itself when it can make them, as
 * ColumnPropertiesCollection does, otherwise from CreateItemInstanceHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor
{
    /// <summary>
    /// Makes a new item for a collection editor; the object type is the kind of object whose
    /// collection is edited.
    /// </summary>
    public delegate object CreateItemInstanceDelegate(ToadObjectType objectType);

    /// <summary>
    /// The dialog of the collection editors: the members on the left (added, removed and, when
    /// ShowUpDownButtons, moved), the properties of the selected member on the right.
    /// The dialog works on its own list of the members (edited in place); which members the
    /// collection holds, and their order, change only when the dialog ends with OK. A form that
    /// is not Editable only shows.
    /// </summary>
    public class DoeCollectionEditorForm : BaseFormModal
    {
        #region Fields

        private readonly Label _labelMembers;
        private readonly Label _labelProperties;
        private readonly ListBox _listMembers;
        private readonly BasePropertyGrid _propertyGrid;
        private readonly Button _buttonAdd;
        private readonly Button _buttonRemove;
        private readonly Button _buttonUp;
        private readonly Button _buttonDown;
        private readonly Button _buttonOk;
        private readonly Button _buttonCancel;

        /// <summary>
        /// The working copy of the members in display order. Index i here is row i of the list box,
        /// which every handler relies on.
        /// </summary>
        private readonly List<object> _items = new List<object>();
        /// <summary>
        /// Read by AddItem and UpdateButtons and written only by ApplyToCollection.
        /// </summary>
        private IList _collection;
        private ToadObjectType _type = ToadObjectType.None;
        private bool _showUpDownButtons = true;

        #endregion

        public DoeCollectionEditorForm()
        {
            Text = Global.GetString(typeof(DoeCollectionEditorForm), "Collection Editor");
            ClientSize = new Size(560, 380);
            MinimumSize = new Size(420, 300);
            StartPosition = FormStartPosition.CenterParent;

            _labelMembers = new Label();
            _labelMembers.AutoSize = true;
            _labelMembers.Location = new Point(8, 8);
            _labelMembers.Text = Global.GetString(typeof(DoeCollectionEditorForm), "Members:");

            _labelProperties = new Label();
            _labelProperties.AutoSize = true;
            _labelProperties.Location = new Point(262, 8);
            _labelProperties.Text = Global.GetString(typeof(DoeCollectionEditorForm), "Properties:");

            _listMembers = new ListBox();
            _listMembers.Location = new Point(8, 26);
            _listMembers.Size = new Size(210, 268);
            _listMembers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            _listMembers.IntegralHeight = false;
            // Each selection change shows the chosen member in the grid and re-evaluates which
            // buttons are enabled.
            _listMembers.SelectedIndexChanged += delegate(object sender, EventArgs e) { OnSelectionChanged(); };

            _buttonUp = CreateButton("\u2191", new Point(222, 26), new Size(32, 26));
            _buttonUp.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            _buttonUp.Click += delegate(object sender, EventArgs e) { MoveSelected(-1); };
            _buttonDown = CreateButton("\u2193", new Point(222, 56), new Size(32, 26));
            _buttonDown.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            _buttonDown.Click += delegate(object sender, EventArgs e) { MoveSelected(1); };

            _buttonAdd = CreateButton(Global.GetString(typeof(DoeCollectionEditorForm), "&Add"), new Point(8, 302), new Size(100, 26));
            _buttonAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _buttonAdd.Click += delegate(object sender, EventArgs e) { AddItem(); };
            _buttonRemove = CreateButton(Global.GetString(typeof(DoeCollectionEditorForm), "&Remove"), new Point(118, 302), new Size(100, 26));
            _buttonRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _buttonRemove.Click += delegate(object sender, EventArgs e) { RemoveSelected(); };

            _propertyGrid = new BasePropertyGrid();
            _propertyGrid.Location = new Point(262, 26);
            _propertyGrid.Size = new Size(290, 302);
            _propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _propertyGrid.ToolbarVisibleWithoutFail = false;
            // The list shows each member's ToString, which an edit in the grid may change, so the
            // selected row's text is refreshed.
            _propertyGrid.PropertyValueChanged += delegate(object sender, PropertyValueChangedEventArgs e) { RefreshItemText(); };

            _buttonOk = CreateButton(Global.GetString(typeof(DoeCollectionEditorForm), "OK"), new Point(372, 344), new Size(86, 26));
            _buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _buttonOk.DialogResult = DialogResult.OK;
            // Because DialogResult is OK, the form closes after this click handler has written the
            // members back.
            _buttonOk.Click += delegate(object sender, EventArgs e) { ApplyToCollection(); };
            _buttonCancel = CreateButton(Global.GetString(typeof(DoeCollectionEditorForm), "Cancel"), new Point(466, 344), new Size(86, 26));
            _buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(_labelMembers);
            Controls.Add(_labelProperties);
            Controls.Add(_listMembers);
            Controls.Add(_buttonUp);
            Controls.Add(_buttonDown);
            Controls.Add(_buttonAdd);
            Controls.Add(_buttonRemove);
            Controls.Add(_propertyGrid);
            Controls.Add(_buttonOk);
            Controls.Add(_buttonCancel);
            AcceptButton = _buttonOk;
            CancelButton = _buttonCancel;

            // Nothing is selected yet, so Remove and the arrows start disabled.
            UpdateButtons();
        }

        private static Button CreateButton(string text, Point location, Size size)
        {
            Button button = new Button();
            button.Text = text;
            button.Location = location;
            button.Size = size;
            return button;
        }

        #region Properties

        /// <summary>
        /// The collection edited; it is changed when the dialog ends with OK.
        /// </summary>
        public IList Collection
        {
            get { return _collection; }
            set
            {
                // The collection is copied, not edited: later adds, removes and moves touch only
                // _items. The first member is selected when there is one; an empty or null
                // collection leaves nothing selected and the grid empty.
                _collection = value;
                _items.Clear();
                if (value != null)
                {
                    foreach (object item in value)
                    {
                        _items.Add(item);
                    }
                }
                FillList(_items.Count > 0 ? 0 : -1);
            }
        }

        /// <summary>
        /// The kind of object whose collection is edited, passed to CreateItemInstanceHandler.
        /// </summary>
        public ToadObjectType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Makes the item that Add puts in the list; without it nothing can be added.
        /// </summary>
        public CreateItemInstanceDelegate CreateItemInstanceHandler { get; set; }

        public bool ShowUpDownButtons
        {
            get { return _showUpDownButtons; }
            set
            {
                _showUpDownButtons = value;
                // The arrows' visibility is set in UpdateButtons, so it is called at once.
                UpdateButtons();
            }
        }

        public override bool Editable
        {
            get { return base.Editable; }
            set
            {
                // The buttons follow Editable at once; the grid's Enabled is set on the next
                // selection change.
                base.Editable = value;
                UpdateButtons();
            }
        }

        #endregion

        #region Methods

        public void SetMembersListText(string text)
        {
            _labelMembers.Text = text;
        }

        public void SetPropertiesText(string text)
        {
            _labelProperties.Text = text;
        }

        private void FillList(int selectedIndex)
        {
            // BeginUpdate and EndUpdate keep the box from redrawing once per added row.
            _listMembers.BeginUpdate();
            try
            {
                _listMembers.Items.Clear();
                foreach (object item in _items)
                {
                    _listMembers.Items.Add(GetItemText(item));
                }
                // An index out of range, such as -1 for an empty list, leaves nothing selected.
                if (selectedIndex >= 0 && selectedIndex < _listMembers.Items.Count)
                {
                    _listMembers.SelectedIndex = selectedIndex;
                }
            }
            finally
            {
                _listMembers.EndUpdate();
            }
            // Called directly so the grid and the buttons always match the new rows, whether or
            // not the list box raised SelectedIndexChanged.
            OnSelectionChanged();
        }

        private static string GetItemText(object item)
        {
            string text = item == null ? null : item.ToString();
            // A null member or an empty ToString shows as a localized "(unnamed)", so no row is
            // blank.
            return string.IsNullOrEmpty(text) ? Global.GetString(typeof(DoeCollectionEditorForm), "(unnamed)") : text;
        }

        private void RefreshItemText()
        {
            int index = _listMembers.SelectedIndex;
            if (index >= 0 && index < _items.Count)
            {
                // Assigning a new string replaces only that row's text; the member object itself
                // stays in _items.
                _listMembers.Items[index] = GetItemText(_items[index]);
            }
        }

        private void OnSelectionChanged()
        {
            int index = _listMembers.SelectedIndex;
            // An index outside _items shows no object.
            _propertyGrid.SelectedObject = index >= 0 && index < _items.Count ? _items[index] : null;
            _propertyGrid.Enabled = Editable;
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            if (_listMembers == null)
            {
                return;
            }
            int index = _listMembers.SelectedIndex;
            bool editable = Editable;
            // Add needs Editable and a source of new members: either the creation handler or a
            // bindable collection.
            _buttonAdd.Enabled = editable && (CreateItemInstanceHandler != null || _collection is IBindingList);
            _buttonRemove.Enabled = editable && index >= 0;
            _buttonUp.Visible = _showUpDownButtons;
            _buttonDown.Visible = _showUpDownButtons;
            // Up needs a member above and Down a member below. With 3 members and index 2
            // selected, Up is enabled and Down is not, because 2 < 2 is false.
            _buttonUp.Enabled = editable && index > 0;
            _buttonDown.Enabled = editable && index >= 0 && index < _items.Count - 1;
            // A form that is not Editable can only be closed with Cancel.
            _buttonOk.Enabled = editable;
        }

        private void AddItem()
        {
            object item = null;
            // A bindable collection that makes its own new members (with their context) is asked
            // for one; the member is taken back out of the collection until OK.
            IBindingList bindingList = _collection as IBindingList;
            ICancelAddNew cancelAddNew = _collection as ICancelAddNew;
            // All three are needed: AddNew makes the member with the collection's context,
            // CancelNew takes it out again, and AllowNew says the collection accepts AddNew.
            if (bindingList != null && cancelAddNew != null && bindingList.AllowNew)
            {
                item = bindingList.AddNew();
                // CancelNew takes the index of the pending new member. With 4 members, AddNew puts
                // the new one at index 4 and CancelNew(4) removes it, leaving the collection at 4.
                cancelAddNew.CancelNew(bindingList.IndexOf(item));
                BaseGlobalizedObject globalizedObject = item as BaseGlobalizedObject;
                if (globalizedObject != null)
                {
                    globalizedObject.ActivatePropertiesValidator();
                }
            }
            // When the collection made nothing, or cannot make members, the handler is asked with
            // the edited object type.
            if (item == null && CreateItemInstanceHandler != null)
            {
                item = CreateItemInstanceHandler(_type);
            }
            // Neither source gave a member, so the list stays as it was.
            if (item == null)
            {
                return;
            }
            _items.Add(item);
            // The new member is selected, so the grid shows it for editing at once.
            FillList(_items.Count - 1);
        }

        private void RemoveSelected()
        {
            int index = _listMembers.SelectedIndex;
            if (index < 0 || index >= _items.Count)
            {
                return;
            }
            _items.RemoveAt(index);
            // Selects the member now at the same position, or the new last one. Removing index 2
            // of 3 leaves 2 members and selects min(2, 1) = 1; removing the only member gives
            // min(0, -1) = -1, so nothing is selected.
            FillList(Math.Min(index, _items.Count - 1));
        }

        private void MoveSelected(int offset)
        {
            int index = _listMembers.SelectedIndex;
            int target = index + offset;
            // A move past either end is ignored: Up at index 0 gives target -1, and Down at the
            // last index gives a target equal to Count.
            if (index < 0 || target < 0 || target >= _items.Count)
            {
                return;
            }
            object item = _items[index];
            _items.RemoveAt(index);
            _items.Insert(target, item);
            // The moved member stays selected at its new place.
            FillList(target);
        }

        /// <summary>
        /// Puts the dialog's members, in their order, into the collection.
        /// </summary>
        private void ApplyToCollection()
        {
            // A null or read-only collection is left alone, though the dialog still closes with
            // OK.
            if (_collection == null || _collection.IsReadOnly)
            {
                return;
            }
            // Clearing and then re-adding makes the collection's membership and order match _items
            // exactly, including members added or removed in the dialog.
            _collection.Clear();
            foreach (object item in _items)
            {
                _collection.Add(item);
            }
        }

        #endregion
    }
}
