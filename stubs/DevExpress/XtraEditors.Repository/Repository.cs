// Stand-in for DevExpress.XtraEditors.Repository: the settings objects ("repository items") behind each editor.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>The settings of an editor. An editor owns one; a grid column can hold one to make in-place editors.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		int lockCount;
		bool readOnly, autoHeight = true, allowFocused = true;
		BorderStyles borderStyle;
		public RepositoryItem() { Appearance.Changed += (s, e) => OnPropertiesChanged(); }
		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;
		public event CancelEventHandler Validating;
		public event EventHandler PropertiesChanged;
		public event EventHandler Modified;
		public event ConvertEditValueEventHandler FormatEditValue;
		public event ConvertEditValueEventHandler ParseEditValue;
		public event EventHandler Click;
		public event EventHandler DoubleClick;
		public event KeyEventHandler KeyDown;
		public event KeyPressEventHandler KeyPress;
		public event EventHandler Leave;
		public event EventHandler Enter;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseUp;
		/// <summary>The editor that owns these settings, if any.</summary>
		public BaseEdit OwnerEdit { get; internal set; }
		public virtual string EditorTypeName { get { return ""; } }
		public string Name { get; set; }
		public object Tag { get; set; }
		public bool IsLoading { get { return lockCount > 0; } }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
		public bool ReadOnly { get { return readOnly; } set { if (readOnly != value) { readOnly = value; OnPropertiesChanged(); } } }
		public bool AutoHeight { get { return autoHeight; } set { autoHeight = value; OnPropertiesChanged(); } }
		public bool AllowFocused { get { return allowFocused; } set { allowFocused = value; OnPropertiesChanged(); } }
		public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; OnPropertiesChanged(); } }
		public string NullText { get; set; } = "";
		public virtual void BeginInit() { lockCount++; }
		public virtual void EndInit() { if (lockCount > 0 && --lockCount == 0) { OnLoaded(); OnPropertiesChanged(); } }
		/// <summary>Called when initialisation ends.</summary>
		protected virtual void OnLoaded() { }
		protected internal void RaiseModified(object sender, EventArgs e) { Modified?.Invoke(sender, e); }
		public void BeginUpdate() { BeginInit(); }
		public void EndUpdate() { EndInit(); }
		/// <summary>Makes an editor of this item's kind; the caller copies the settings in with Properties.Assign.</summary>
		public virtual BaseEdit CreateEditor()
		{
			var info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
			return info != null ? (BaseEdit)Activator.CreateInstance(info.EditorType) : new TextEdit();
		}
		/// <summary>Makes the object that turns a value into display text for this item.</summary>
		public virtual BaseEditViewInfo CreateViewInfo()
		{
			var info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
			if (info != null && info.ViewInfoType != null)
			{
				var ctor = info.ViewInfoType.GetConstructor(new[] { typeof(RepositoryItem) });
				if (ctor != null) return (BaseEditViewInfo)ctor.Invoke(new object[] { this });
			}
			return new BaseEditViewInfo(this);
		}
		/// <summary>The text this item shows for a value.</summary>
		public virtual string GetDisplayText(object editValue)
		{
			// This stub returns the value's ToString(), or NullText for null and DBNull.
			// DevExpress formats the value with the item's DisplayFormat and lets a
			// CustomDisplayText handler change the text; neither exists in this stub.
			if (editValue == null || editValue == DBNull.Value) return NullText ?? "";
			return editValue.ToString();
		}
		/// <summary>Copies the settings of another item of the same kind.</summary>
		public virtual void Assign(RepositoryItem item)
		{
			if (item == null || item == this) return;
			BeginUpdate();
			try
			{
				readOnly = item.readOnly; autoHeight = item.autoHeight; allowFocused = item.allowFocused; borderStyle = item.borderStyle;
				NullText = item.NullText; Name = item.Name; Tag = item.Tag;
				Appearance.Assign(item.Appearance); AppearanceDisabled.Assign(item.AppearanceDisabled);
				EditValueChanged += (s, e) => item.RaiseEditValueChanged(s, e);
				EditValueChanging += (s, e) => item.RaiseEditValueChanging(s, e);
				Validating += (s, e) => item.Validating?.Invoke(s, e);
				FormatEditValue += (s, e) => item.FormatEditValue?.Invoke(s, e);
				ParseEditValue += (s, e) => item.ParseEditValue?.Invoke(s, e);
				Click += (s, e) => item.Click?.Invoke(s, e);
				DoubleClick += (s, e) => item.DoubleClick?.Invoke(s, e);
				KeyDown += (s, e) => item.KeyDown?.Invoke(s, e);
				KeyPress += (s, e) => item.KeyPress?.Invoke(s, e);
				Leave += (s, e) => item.Leave?.Invoke(s, e);
				Enter += (s, e) => item.Enter?.Invoke(s, e);
				MouseDown += (s, e) => item.MouseDown?.Invoke(s, e);
				MouseUp += (s, e) => item.MouseUp?.Invoke(s, e);
				AssignCore(item);
			}
			finally { EndUpdate(); }
		}
		/// <summary>Copies the settings a derived item adds.</summary>
		protected virtual void AssignCore(RepositoryItem item) { }
		protected virtual void OnPropertiesChanged() { if (!IsLoading) PropertiesChanged?.Invoke(this, EventArgs.Empty); }
		protected internal virtual void RaiseEditValueChanged(object sender, EventArgs e) { EditValueChanged?.Invoke(sender, e); }
		protected internal virtual void RaiseEditValueChanging(object sender, ChangingEventArgs e) { EditValueChanging?.Invoke(sender, e); }
		protected internal void RaiseValidating(object sender, CancelEventArgs e) { Validating?.Invoke(sender, e); }
		protected internal void RaiseFormatEditValue(object sender, ConvertEditValueEventArgs e) { FormatEditValue?.Invoke(sender, e); }
		protected internal void RaiseParseEditValue(object sender, ConvertEditValueEventArgs e) { ParseEditValue?.Invoke(sender, e); }
		protected internal void RaiseClick(object sender, EventArgs e) { Click?.Invoke(sender, e); }
		protected internal void RaiseDoubleClick(object sender, EventArgs e) { DoubleClick?.Invoke(sender, e); }
		protected internal void RaiseKeyDown(object sender, KeyEventArgs e) { KeyDown?.Invoke(sender, e); }
		protected internal void RaiseKeyPress(object sender, KeyPressEventArgs e) { KeyPress?.Invoke(sender, e); }
		protected internal void RaiseEnter(object sender, EventArgs e) { Enter?.Invoke(sender, e); }
		protected internal void RaiseLeave(object sender, EventArgs e) { Leave?.Invoke(sender, e); }
		protected internal void RaiseMouseDown(object sender, MouseEventArgs e) { MouseDown?.Invoke(sender, e); }
		protected internal void RaiseMouseUp(object sender, MouseEventArgs e) { MouseUp?.Invoke(sender, e); }
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		int maxLength;
		char passwordChar;
		bool useSystemPasswordChar;
		public override string EditorTypeName { get { return "TextEdit"; } }
		public MaskProperties Mask { get; } = new MaskProperties();
		public int MaxLength { get { return maxLength; } set { maxLength = value; OnPropertiesChanged(); } }
		public char PasswordChar { get { return passwordChar; } set { passwordChar = value; OnPropertiesChanged(); } }
		public bool UseSystemPasswordChar { get { return useSystemPasswordChar; } set { useSystemPasswordChar = value; OnPropertiesChanged(); } }
		public CharacterCasing CharacterCasing { get; set; }
		public bool ValidateOnEnterKey { get; set; }
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemTextEdit;
			if (source == null) return;
			maxLength = source.maxLength; passwordChar = source.passwordChar; useSystemPasswordChar = source.useSystemPasswordChar; CharacterCasing = source.CharacterCasing;
			Mask.MaskType = source.Mask.MaskType; Mask.EditMask = source.Mask.EditMask; Mask.UseMaskAsDisplayFormat = source.Mask.UseMaskAsDisplayFormat;
		}
	}

	public class RepositoryItemMemoEdit : RepositoryItemTextEdit
	{
		public override string EditorTypeName { get { return "MemoEdit"; } }
		public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
		public bool WordWrap { get; set; } = true;
		public bool AcceptsReturn { get; set; } = true;
		public bool AcceptsTab { get; set; }
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemMemoEdit;
			if (source != null) { ScrollBars = source.ScrollBars; WordWrap = source.WordWrap; AcceptsReturn = source.AcceptsReturn; AcceptsTab = source.AcceptsTab; }
		}
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		protected TextEditStyles fTextEditStyle = TextEditStyles.Standard;
		bool defaultButtons = true;
		public RepositoryItemButtonEdit()
		{
			Buttons.Add(new EditorButton());
			Buttons.CollectionChanged += (s, e) => { ReplaceDefaultButtons(e); OnPropertiesChanged(); };
		}
		/// <summary>The first button added while the item loads (a designer's buttons) takes the place of the default ones the item was made with.</summary>
		void ReplaceDefaultButtons(CollectionChangeEventArgs e)
		{
			if (e.Action != CollectionChangeAction.Add || !defaultButtons) return;
			defaultButtons = false;
			if (IsLoading) while (Buttons.Count > 1) Buttons.RemoveAt(0);
		}
		public override string EditorTypeName { get { return "ButtonEdit"; } }
		public event ButtonPressedEventHandler ButtonClick;
		public event ButtonPressedEventHandler ButtonPressed;
		public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
		public BorderStyles ButtonsStyle { get; set; }
		public virtual TextEditStyles TextEditStyle
		{
			get { return fTextEditStyle; }
			set { if (fTextEditStyle != value) { fTextEditStyle = value; OnTextEditStyleChanged(); OnPropertiesChanged(); } }
		}
		protected virtual void OnTextEditStyleChanged() { }
		protected internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) { ButtonClick?.Invoke(sender, e); }
		protected internal void RaiseButtonPressed(object sender, ButtonPressedEventArgs e) { ButtonPressed?.Invoke(sender, e); }
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemButtonEdit;
			if (source == null) return;
			fTextEditStyle = source.fTextEditStyle;
			Buttons.Clear();
			foreach (EditorButton b in source.Buttons) Buttons.Add(b);
			ButtonClick += (o, e) => source.RaiseButtonClick(o, e);
			ButtonPressed += (o, e) => source.RaiseButtonPressed(o, e);
		}
	}

	public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
	{
		public RepositoryItemHyperLinkEdit() { Buttons.Clear(); }
		public override string EditorTypeName { get { return "HyperLinkEdit"; } }
		public string Caption { get; set; }
		public bool SingleClick { get; set; }
		public Color LinkColor { get; set; } = Color.Blue;
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemHyperLinkEdit;
			if (source == null) return;
			Caption = source.Caption; SingleClick = source.SingleClick; LinkColor = source.LinkColor;
		}
	}

	public class RepositoryItemPopupBase : RepositoryItemButtonEdit
	{
		public RepositoryItemPopupBase() { Buttons[0].Kind = ButtonPredefines.Combo; }
		public override string EditorTypeName { get { return "PopupBaseEdit"; } }
		public event CancelEventHandler QueryPopUp;
		public event EventHandler Popup;
		public event CloseUpEventHandler CloseUp;
		public event ClosedEventHandler Closed;
		public ShowDropDown ShowDropDown { get; set; } = ShowDropDown.SingleClick;
		protected internal void RaiseQueryPopUp(object sender, CancelEventArgs e) { QueryPopUp?.Invoke(sender, e); }
		protected internal void RaisePopup(object sender, EventArgs e) { Popup?.Invoke(sender, e); }
		protected internal void RaiseCloseUp(object sender, CloseUpEventArgs e) { CloseUp?.Invoke(sender, e); }
		protected internal void RaiseClosed(object sender, ClosedEventArgs e) { Closed?.Invoke(sender, e); }
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemPopupBase;
			if (source == null) return;
			ShowDropDown = source.ShowDropDown;
			QueryPopUp += (o, e) => source.RaiseQueryPopUp(o, e);
			Popup += (o, e) => source.RaisePopup(o, e);
			CloseUp += (o, e) => source.RaiseCloseUp(o, e);
			Closed += (o, e) => source.RaiseClosed(o, e);
		}
	}

	public class RepositoryItemComboBox : RepositoryItemPopupBase
	{
		ComboBoxItemCollection items;
		public RepositoryItemComboBox() { items = CreateItemCollection(); items.CollectionChanged += (s, e) => OnPropertiesChanged(); }
		public override string EditorTypeName { get { return "ComboBoxEdit"; } }
		public event ListBoxDrawItemEventHandler DrawItem;
		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		protected virtual ComboBoxItemCollection CreateItemCollection() { return new ComboBoxItemCollection(); }
		public ComboBoxItemCollection Items { get { return items; } }
		public int DropDownRows { get; set; } = 7;
		public bool AutoComplete { get; set; } = true;
		public bool Sorted { get; set; }
		public bool CaseSensitiveSearch { get; set; }
		/// <summary>The list item that stands for a value, or null.</summary>
		public virtual object GetItemByValue(object value)
		{
			foreach (object o in items) if (Equals(o, value) || (o is ComboBoxItem ci && Equals(ci.Value, value))) return o;
			return null;
		}
		/// <summary>The value an editor takes when a list item is picked: a combo box item's value, else the item.</summary>
		public virtual object GetValueOfItem(object item) { return item is ComboBoxItem i ? i.Value : item; }
		public virtual string GetItemText(object item) { return item == null ? "" : item.ToString(); }
		protected internal bool HasDrawItem { get { return DrawItem != null; } }
		protected internal void RaiseDrawItem(object sender, ListBoxDrawItemEventArgs e) { DrawItem?.Invoke(sender, e); }
		protected internal void RaiseSelectedIndexChanged(object sender, EventArgs e) { SelectedIndexChanged?.Invoke(sender, e); }
		protected internal void RaiseSelectedValueChanged(object sender, EventArgs e) { SelectedValueChanged?.Invoke(sender, e); }
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemComboBox;
			if (source == null) return;
			DropDownRows = source.DropDownRows; AutoComplete = source.AutoComplete; Sorted = source.Sorted; CaseSensitiveSearch = source.CaseSensitiveSearch;
			items.BeginUpdate(); items.Clear(); foreach (var o in source.Items) items.Add(o); items.EndUpdate();
			DrawItem += (o, e) => source.RaiseDrawItem(o, e);
			SelectedIndexChanged += (o, e) => source.RaiseSelectedIndexChanged(o, e);
			SelectedValueChanged += (o, e) => source.RaiseSelectedValueChanged(o, e);
		}
	}

	public class RepositoryItemImageComboBox : RepositoryItemComboBox
	{
		public override string EditorTypeName { get { return "ImageComboBoxEdit"; } }
		protected override ComboBoxItemCollection CreateItemCollection() { return new ImageComboBoxItemCollection(); }
		public new ImageComboBoxItemCollection Items { get { return (ImageComboBoxItemCollection)base.Items; } }
		public object SmallImages { get; set; }
		public object LargeImages { get; set; }
		public HorzAlignment GlyphAlignment { get; set; } = HorzAlignment.Near;
		public override object GetItemByValue(object value) { return Items.GetItem(value); }
		public override string GetItemText(object item) { return Items.GetItemDescription(item); }
		public override string GetDisplayText(object editValue)
		{
			if (editValue == null || editValue == DBNull.Value) return NullText ?? "";
			var item = Items.GetItem(editValue);
			return item != null ? item.Description : editValue.ToString();
		}
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemImageComboBox;
			if (source != null) { SmallImages = source.SmallImages; LargeImages = source.LargeImages; GlyphAlignment = source.GlyphAlignment; }
		}
	}

	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
	{
		public RepositoryItemSpinEdit() { Buttons.Clear(); }
		public override string EditorTypeName { get { return "SpinEdit"; } }
		public decimal MinValue { get; set; }
		public decimal MaxValue { get; set; }
		public bool IsFloatValue { get; set; } = true;
		public decimal Increment { get; set; } = 1;
		/// <summary>Clamps a value to MinValue..MaxValue (when a range is set) and drops the fraction unless IsFloatValue.</summary>
		public decimal Normalize(decimal v)
		{
			if (!IsFloatValue) v = decimal.Truncate(v);
			if (MaxValue > MinValue || (MaxValue == MinValue && MaxValue != 0)) { if (v < MinValue) v = MinValue; if (v > MaxValue) v = MaxValue; }
			return v;
		}
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemSpinEdit;
			if (source != null) { MinValue = source.MinValue; MaxValue = source.MaxValue; IsFloatValue = source.IsFloatValue; Increment = source.Increment; }
		}
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		string caption = "";
		CheckStyles checkStyle = CheckStyles.Standard;
		public override string EditorTypeName { get { return "CheckEdit"; } }
		public event EventHandler CheckedChanged;
		public event EventHandler CheckStateChanged;
		public string Caption { get { return caption; } set { caption = value ?? ""; OnPropertiesChanged(); } }
		public CheckStyles CheckStyle { get { return checkStyle; } set { checkStyle = value; OnPropertiesChanged(); } }
		public int RadioGroupIndex { get; set; } = -1;
		public bool AllowGrayed { get; set; }
		public object ValueChecked { get; set; } = true;
		public object ValueUnchecked { get; set; } = false;
		public object ValueGrayed { get; set; }
		public StyleIndeterminate NullStyle { get; set; }
		public HorzAlignment GlyphAlignment { get; set; }
		public bool AutoWidth { get; set; }
		public Image PictureChecked { get; set; }
		/// <summary>
		/// This stub uses fixed English words, and any value other than the checked or unchecked
		/// value gives an empty string. DevExpress takes these words from its localizer.
		/// </summary>
		public override string GetDisplayText(object editValue) { return Equals(editValue, ValueChecked) ? "Checked" : Equals(editValue, ValueUnchecked) ? "Unchecked" : ""; }
		protected internal void RaiseCheckedChanged(object sender, EventArgs e) { CheckedChanged?.Invoke(sender, e); }
		protected internal void RaiseCheckStateChanged(object sender, EventArgs e) { CheckStateChanged?.Invoke(sender, e); }
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemCheckEdit;
			if (source == null) return;
			caption = source.caption; checkStyle = source.checkStyle; RadioGroupIndex = source.RadioGroupIndex; AllowGrayed = source.AllowGrayed;
			ValueChecked = source.ValueChecked; ValueUnchecked = source.ValueUnchecked; ValueGrayed = source.ValueGrayed; NullStyle = source.NullStyle; GlyphAlignment = source.GlyphAlignment;
			CheckedChanged += (o, e) => source.RaiseCheckedChanged(o, e);
			CheckStateChanged += (o, e) => source.RaiseCheckStateChanged(o, e);
		}
	}

	public class RepositoryItemRadioGroup : RepositoryItem
	{
		public RepositoryItemRadioGroup() { Items.CollectionChanged += (s, e) => OnPropertiesChanged(); }
		public override string EditorTypeName { get { return "RadioGroup"; } }
		public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
		public int Columns { get; set; }
		public override string GetDisplayText(object editValue)
		{
			int i = Items.GetItemIndexByValue(editValue);
			return i >= 0 ? Items[i].Description : base.GetDisplayText(editValue);
		}
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemRadioGroup;
			if (source == null) return;
			Columns = source.Columns;
			Items.Clear(); foreach (RadioGroupItem i in source.Items) Items.Add(i);
		}
	}

	public enum PictureSizeMode { Clip, Stretch, Zoom, Squeeze, StretchHorizontal, StretchVertical }

	public class RepositoryItemPictureEdit : RepositoryItem
	{
		public override string EditorTypeName { get { return "PictureEdit"; } }
		public PictureSizeMode SizeMode { get; set; }
		public bool ShowMenu { get; set; } = true;
		public Image InitialImage { get; set; }
		public ContentAlignment PictureAlignment { get; set; } = ContentAlignment.MiddleCenter;
		public bool AllowScrollViaMouseDrag { get; set; }
		public override string GetDisplayText(object editValue) { return ""; }
		protected override void AssignCore(RepositoryItem item)
		{
			base.AssignCore(item);
			var source = item as RepositoryItemPictureEdit;
			if (source != null) { SizeMode = source.SizeMode; ShowMenu = source.ShowMenu; InitialImage = source.InitialImage; PictureAlignment = source.PictureAlignment; }
		}
	}

	public class RepositoryItemProgressBar : RepositoryItem
	{
		public override string EditorTypeName { get { return "ProgressBarEdit"; } }
		public int Minimum { get; set; }
		public int Maximum { get; set; } = 100;
		public int Step { get; set; } = 10;
		public bool ShowTitle { get; set; }
	}

	public class RepositoryItemMarqueeProgressBar : RepositoryItem
	{
		bool stopped;
		public override string EditorTypeName { get { return "MarqueeProgressBarControl"; } }
		public bool Stopped { get { return stopped; } set { if (stopped != value) { stopped = value; OnPropertiesChanged(); } } }
		public Utils.Drawing.ProgressAnimationMode ProgressAnimationMode { get; set; }
		public int MarqueeAnimationSpeed { get; set; } = 100;
		public bool ShowTitle { get; set; }
	}

	public class RepositoryItemTrackBar : RepositoryItem
	{
		int minimum, maximum = 10;
		public override string EditorTypeName { get { return "TrackBarControl"; } }
		public int Minimum { get { return minimum; } set { minimum = value; OnPropertiesChanged(); } }
		public int Maximum { get { return maximum; } set { maximum = value; OnPropertiesChanged(); } }
		public TickStyle TickStyle { get; set; } = TickStyle.BottomRight;
		public int TickFrequency { get; set; } = 1;
		public int SmallChange { get; set; } = 1;
		public int LargeChange { get; set; } = 5;
		public bool ShowValueToolTip { get; set; }
		public bool UseParentBackground { get; set; }
	}

	public class RepositoryItemRangeTrackBar : RepositoryItemTrackBar
	{
		public override string EditorTypeName { get { return "RangeTrackBarControl"; } }
	}

	/// <summary>The two ends of a range track bar.</summary>
	public struct TrackBarRange
	{
		public TrackBarRange(int minimum, int maximum) { Minimum = minimum; Maximum = maximum; }
		public int Minimum { get; set; }
		public int Maximum { get; set; }
	}

	/// <summary>Repository items kept by a control or a shared repository.</summary>
	public class RepositoryItemCollection : CollectionBase
	{
		public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
		public RepositoryItem this[string name] { get { foreach (RepositoryItem r in List) if (r.Name == name) return r; return null; } }
		public int Add(RepositoryItem item) { return List.Contains(item) ? List.IndexOf(item) : List.Add(item); }
		public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
		public void Remove(RepositoryItem item) { List.Remove(item); }
		public bool Contains(RepositoryItem item) { return List.Contains(item); }
		public int IndexOf(RepositoryItem item) { return List.IndexOf(item); }
	}

	/// <summary>A repository shared by several controls.</summary>
	public class PersistentRepository : Component
	{
		public PersistentRepository() { }
		public PersistentRepository(IContainer container) { container?.Add(this); }
		public RepositoryItemCollection Items { get; } = new RepositoryItemCollection();
	}
}
