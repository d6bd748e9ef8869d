// Stand-in for DevExpress.XtraEditors.Controls: editor buttons, list items, styles and editor event args.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
	public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, OK, Plus, Minus, Redo, Undo, Delete, Ellipsis, Combo, DropDown, Search, Clear, SpinUp, SpinDown, SpinLeft, SpinRight }
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
	public enum CheckStyles { Standard, Radio, UserDefined, Style1, Style2, Style3, Style4, Style5, Style6, Style7, Style8, Style9, Style10, Style11, Style12, Style13, Style14, Style15, Style16, Default }
	public enum StyleIndeterminate { Grayed, Unchecked, Checked, Inactive, InactiveChecked }
	public enum ShowDropDown { Never, SingleClick, DoubleClick }
	public enum PopupCloseMode { Normal, Cancel, Immediate, ButtonClick, CloseUpKey }

	/// <summary>A button shown in a button editor.</summary>
	/// <summary>Reads an editor button from the name of its kind (e.g. "Combo"), as form resources store it.</summary>
	public class EditorButtonConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null) return base.ConvertFrom(context, culture, value);
			text = text.Trim();
			if (text.Length == 0) return new EditorButton();
			return new EditorButton((ButtonPredefines)Enum.Parse(typeof(ButtonPredefines), text, true));
		}
	}

	[TypeConverter(typeof(EditorButtonConverter))]
	public class EditorButton
	{
		ButtonPredefines kind = ButtonPredefines.Ellipsis;
		string caption = "";
		bool enabled = true, visible = true;
		Image image;
		int width = -1;
		public event EventHandler Changed;
		public EditorButton() { }
		public EditorButton(ButtonPredefines kind) { this.kind = kind; }
		public EditorButton(ButtonPredefines kind, string toolTip) { this.kind = kind; ToolTip = toolTip; }
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image)
		{ this.kind = kind; this.caption = caption ?? ""; this.width = width; this.enabled = enabled; this.visible = visible; IsLeft = isLeft; ImageLocation = imageLocation; this.image = image; }
		public ButtonPredefines Kind { get { return kind; } set { kind = value; OnChanged(); } }
		public string Caption { get { return caption; } set { caption = value ?? ""; OnChanged(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
		public bool Visible { get { return visible; } set { visible = value; OnChanged(); } }
		public Image Image { get { return image; } set { image = value; OnChanged(); } }
		public int Width { get { return width; } set { width = value; OnChanged(); } }
		public bool IsLeft { get; set; }
		public ImageLocation ImageLocation { get; set; }
		public string ToolTip { get; set; }
		public object Tag { get; set; }
		public KeyShortcut Shortcut { get; set; } = KeyShortcut.Empty;
		public int Index { get { return Collection == null ? -1 : Collection.IndexOf(this); } }
		internal EditorButtonCollection Collection { get; set; }
		/// <summary>The text the button shows: its caption, or a sign for its kind.</summary>
		public string DisplayText
		{
			get
			{
				if (caption.Length > 0 || kind == ButtonPredefines.Glyph) return caption;
				switch (kind)
				{
					case ButtonPredefines.Combo: case ButtonPredefines.DropDown: case ButtonPredefines.Down: case ButtonPredefines.SpinDown: return "\u25BE";
					case ButtonPredefines.Up: case ButtonPredefines.SpinUp: return "\u25B4";
					case ButtonPredefines.Left: case ButtonPredefines.SpinLeft: return "\u25C2";
					case ButtonPredefines.Right: case ButtonPredefines.SpinRight: return "\u25B8";
					case ButtonPredefines.Close: case ButtonPredefines.Delete: case ButtonPredefines.Clear: return "\u00D7";
					case ButtonPredefines.Plus: return "+";
					case ButtonPredefines.Minus: return "-";
					case ButtonPredefines.OK: return "OK";
					case ButtonPredefines.Search: return "?";
					default: return "...";
				}
			}
		}
		protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
	}

	/// <summary>The buttons of a button editor.</summary>
	public class EditorButtonCollection : CollectionBase
	{
		public event CollectionChangeEventHandler CollectionChanged;
		public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
		public int Add(EditorButton button) { return List.Add(button); }
		public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) List.Add(b); }
		public void Insert(int index, EditorButton button) { List.Insert(index, button); }
		public void Remove(EditorButton button) { List.Remove(button); }
		public int IndexOf(EditorButton button) { return List.IndexOf(button); }
		public bool Contains(EditorButton button) { return List.Contains(button); }
		protected override void OnInsertComplete(int index, object value) { ((EditorButton)value).Collection = this; ((EditorButton)value).Changed += ButtonChanged; Raise(CollectionChangeAction.Add, value); }
		protected override void OnRemoveComplete(int index, object value) { ((EditorButton)value).Changed -= ButtonChanged; Raise(CollectionChangeAction.Remove, value); }
		protected override void OnClearComplete() { Raise(CollectionChangeAction.Refresh, null); }
		void ButtonChanged(object sender, EventArgs e) { Raise(CollectionChangeAction.Refresh, sender); }
		void Raise(CollectionChangeAction action, object element) { CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(action, element)); }
	}

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button) { Button = button; }
		public EditorButton Button { get; }
	}
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	/// <summary>Raised before an editor's value changes; Cancel keeps the old value.</summary>
	public class ChangingEventArgs : CancelEventArgs
	{
		public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
		public ChangingEventArgs(object oldValue, object newValue, bool cancel) : base(cancel) { OldValue = oldValue; NewValue = newValue; }
		public object OldValue { get; }
		public object NewValue { get; set; }
	}
	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class ClosedEventArgs : EventArgs
	{
		public ClosedEventArgs(PopupCloseMode closeMode) { CloseMode = closeMode; }
		public PopupCloseMode CloseMode { get; }
	}
	public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

	public class CloseUpEventArgs : EventArgs
	{
		public CloseUpEventArgs(object value) : this(value, true) { }
		public CloseUpEventArgs(object value, bool acceptValue) { Value = value; AcceptValue = acceptValue; }
		public CloseUpEventArgs(object value, bool acceptValue, PopupCloseMode closeMode) { Value = value; AcceptValue = acceptValue; CloseMode = closeMode; }
		public object Value { get; set; }
		public bool AcceptValue { get; set; }
		public PopupCloseMode CloseMode { get; }
	}
	public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

	/// <summary>Lets the handler convert a value between the editor and its data.</summary>
	public class ConvertEditValueEventArgs : EventArgs
	{
		public ConvertEditValueEventArgs(object value) { Value = value; }
		public object Value { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

	/// <summary>Validation of the value typed into an in-place editor.</summary>
	public class BaseContainerValidateEditorEventArgs : CancelEventArgs
	{
		public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
		public object Value { get; set; }
		public bool Valid { get { return !Cancel; } set { Cancel = !value; } }
		public string ErrorText { get; set; }
	}
	public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);

	/// <summary>An item of a combo box: a value and its display text.</summary>
	public class ComboBoxItem
	{
		public ComboBoxItem() { }
		public ComboBoxItem(object value) { Value = value; }
		public object Value { get; set; }
		public override string ToString() { return Value == null ? "" : Value.ToString(); }
	}

	/// <summary>Items of a combo box.</summary>
	public class ComboBoxItemCollection : CollectionBase
	{
		int lockCount;
		public event CollectionChangeEventHandler CollectionChanged;
		public object this[int index] { get { return List[index]; } set { List[index] = value; } }
		public int Add(object item) { return List.Add(item); }
		public void AddRange(ICollection items) { BeginUpdate(); try { foreach (var i in items) List.Add(i); } finally { EndUpdate(); } }
		public void AddRange(object[] items) { AddRange((ICollection)items); }
		public void Insert(int index, object item) { List.Insert(index, item); }
		public void Remove(object item) { List.Remove(item); }
		public int IndexOf(object item) { return List.IndexOf(item); }
		public bool Contains(object item) { return List.Contains(item); }
		public void BeginUpdate() { lockCount++; }
		public void EndUpdate() { if (--lockCount == 0) Raise(CollectionChangeAction.Refresh, null); }
		protected override void OnInsertComplete(int index, object value) { Raise(CollectionChangeAction.Add, value); }
		protected override void OnRemoveComplete(int index, object value) { Raise(CollectionChangeAction.Remove, value); }
		protected override void OnSetComplete(int index, object oldValue, object newValue) { Raise(CollectionChangeAction.Refresh, newValue); }
		protected override void OnClearComplete() { Raise(CollectionChangeAction.Refresh, null); }
		void Raise(CollectionChangeAction action, object element) { if (lockCount == 0) CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(action, element)); }
	}

	/// <summary>An item of an image combo box: a description, a value and an image index.</summary>
	public class ImageComboBoxItem : ComboBoxItem
	{
		string description;
		public ImageComboBoxItem() : this(null, null, -1) { }
		public ImageComboBoxItem(string description, object value, int imageIndex) { this.description = description; Value = value; ImageIndex = imageIndex; }
		public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }
		public ImageComboBoxItem(object value, int imageIndex) : this(null, value, imageIndex) { }
		public ImageComboBoxItem(string description, int imageIndex) : this(description, description, imageIndex) { }
		public ImageComboBoxItem(int imageIndex) : this(null, null, imageIndex) { }
		public ImageComboBoxItem(object value) : this(null, value, -1) { }
		public ImageComboBoxItem(string description) : this(description, description, -1) { }
		/// <summary>The text shown; the value's text when no description was given.</summary>
		public string Description { get { return description ?? (Value == null ? "" : Value.ToString()); } set { description = value; } }
		public int ImageIndex { get; set; }
		public override string ToString() { return Description; }
	}

	/// <summary>Items of an image combo box, found by value.</summary>
	public class ImageComboBoxItemCollection : ComboBoxItemCollection
	{
		public new ImageComboBoxItem this[int index] { get { return (ImageComboBoxItem)List[index]; } set { List[index] = value; } }
		public int Add(ImageComboBoxItem item) { return base.Add(item); }
		/// <summary>The item whose value equals the given value (or that is the value).</summary>
		public ImageComboBoxItem GetItem(object value)
		{
			foreach (object o in List)
			{
				var item = o as ImageComboBoxItem;
				if (item == null) continue;
				if (ReferenceEquals(item, value) || Equals(item.Value, value)) return item;
			}
			return null;
		}
		public string GetItemDescription(object item)
		{
			var imageItem = item as ImageComboBoxItem ?? GetItem(item);
			return imageItem != null ? imageItem.Description : (item == null ? "" : item.ToString());
		}
	}

	/// <summary>An item of a radio group: a value and its caption.</summary>
	public class RadioGroupItem
	{
		public RadioGroupItem() { }
		public RadioGroupItem(object value, string description) { Value = value; Description = description; }
		public object Value { get; set; }
		public string Description { get; set; }
		public bool Enabled { get; set; } = true;
		public object Tag { get; set; }
		public override string ToString() { return Description ?? ""; }
	}

	/// <summary>Items of a radio group.</summary>
	public class RadioGroupItemCollection : CollectionBase
	{
		public event CollectionChangeEventHandler CollectionChanged;
		public RadioGroupItem this[int index] { get { return (RadioGroupItem)List[index]; } }
		public int Add(RadioGroupItem item) { return List.Add(item); }
		public void AddRange(RadioGroupItem[] items) { foreach (var i in items) List.Add(i); }
		public void Remove(RadioGroupItem item) { List.Remove(item); }
		public int IndexOf(RadioGroupItem item) { return List.IndexOf(item); }
		public int GetItemIndexByValue(object value)
		{
			for (int i = 0; i < List.Count; i++) if (Equals(this[i].Value, value)) return i;
			return -1;
		}
		protected override void OnInsertComplete(int index, object value) { CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, value)); }
		protected override void OnRemoveComplete(int index, object value) { CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, value)); }
		protected override void OnClearComplete() { CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null)); }
	}

	/// <summary>An item of a list box.</summary>
	public class ListBoxItem
	{
		public ListBoxItem() { }
		public ListBoxItem(object value) { Value = value; }
		public virtual object Value { get; set; }
		public object Tag { get; set; }
		public override string ToString() { return Value == null ? "" : Value.ToString(); }
	}

	/// <summary>An item of an image list box: a value and an image index.</summary>
	public class ImageListBoxItem : ListBoxItem
	{
		public ImageListBoxItem() : this(null, -1) { }
		public ImageListBoxItem(object value) : this(value, -1) { }
		public ImageListBoxItem(object value, int imageIndex) : base(value) { ImageIndex = imageIndex; }
		public virtual int ImageIndex { get; set; }
	}
}
