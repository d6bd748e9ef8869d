// Stand-in for DevExpress.XtraEditors.ViewInfo, .Drawing, .Registrator and .Popup: the editor registry and the objects that turn values into display text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
	/// <summary>Computed display state of a control.</summary>
	public class BaseControlViewInfo
	{
		public Rectangle Bounds { get; set; }
		protected virtual void Assign(BaseControlViewInfo info) { if (info != null) Bounds = info.Bounds; }
		public virtual void Reset() { }
	}

	/// <summary>Turns an editor value into its display text; editors ask it for the text they show.</summary>
	public class BaseEditViewInfo : BaseControlViewInfo
	{
		object editValue;
		protected string fDisplayText = "";
		public BaseEditViewInfo(RepositoryItem item) { Item = item; }
		public RepositoryItem Item { get; }
		public BaseEdit OwnerEdit { get { return Item == null ? null : Item.OwnerEdit; } }
		public virtual object EditValue { get { return editValue; } set { editValue = value; OnEditValueChanged(); } }
		public virtual string DisplayText { get { return fDisplayText; } }
		protected virtual void OnEditValueChanged() { fDisplayText = Item == null ? (editValue == null ? "" : editValue.ToString()) : Item.GetDisplayText(editValue); }
		/// <summary>Takes the current value of the owner editor.</summary>
		public virtual void UpdateEditValue() { if (OwnerEdit != null) EditValue = OwnerEdit.EditValue; }
		protected override void Assign(BaseControlViewInfo info)
		{
			base.Assign(info);
			var b = info as BaseEditViewInfo;
			if (b != null) { editValue = b.editValue; fDisplayText = b.fDisplayText; }
		}
		public override void Reset() { base.Reset(); editValue = null; fDisplayText = ""; }
	}

	public class TextEditViewInfo : BaseEditViewInfo { public TextEditViewInfo(RepositoryItem item) : base(item) { } }
	public class ButtonEditViewInfo : TextEditViewInfo { public ButtonEditViewInfo(RepositoryItem item) : base(item) { } }
	public class PopupBaseEditViewInfo : ButtonEditViewInfo { public PopupBaseEditViewInfo(RepositoryItem item) : base(item) { } }
	public class ComboBoxViewInfo : PopupBaseEditViewInfo { public ComboBoxViewInfo(RepositoryItem item) : base(item) { } }

	/// <summary>View info of an image combo box: the description and image of the item matching the value.</summary>
	public class ImageComboBoxEditViewInfo : ComboBoxViewInfo
	{
		public ImageComboBoxEditViewInfo(RepositoryItem item) : base(item) { }
		public new RepositoryItemImageComboBox Item { get { return (RepositoryItemImageComboBox)base.Item; } }
		public virtual int ImageIndex
		{
			get { var i = Item == null ? null : Item.Items.GetItem(EditValue); return i == null ? -1 : i.ImageIndex; }
		}
	}
}

namespace DevExpress.XtraEditors.Drawing
{
	/// <summary>Paints an editor from its view info.</summary>
	public class BaseEditPainter { }
	public class TextEditPainter : BaseEditPainter { }
	public class ButtonEditPainter : TextEditPainter { }
	public class ImageComboBoxEditPainter : ButtonEditPainter { }
}

namespace DevExpress.XtraEditors.Registrator
{
	/// <summary>Describes an editor kind: its editor, settings and view-info classes.</summary>
	public class EditorClassInfo
	{
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, Drawing.BaseEditPainter painter, bool designTimeVisible)
			: this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible, null, null) { }
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, Drawing.BaseEditPainter painter, bool designTimeVisible, Image image, Type accessibleType)
		{
			Name = name; EditorType = editorType; PropertiesType = propertiesType; ViewInfoType = viewInfoType; Painter = painter;
			DesignTimeVisible = designTimeVisible; Image = image; AccessibleType = accessibleType;
		}
		public string Name { get; }
		public Type EditorType { get; }
		public Type PropertiesType { get; }
		public Type ViewInfoType { get; }
		public Drawing.BaseEditPainter Painter { get; }
		public bool DesignTimeVisible { get; }
		public Image Image { get; }
		public Type AccessibleType { get; }
	}

	/// <summary>Registered editor kinds, found by name.</summary>
	public class EditorClassInfoCollection : CollectionBase
	{
		public EditorClassInfo this[int index] { get { return (EditorClassInfo)List[index]; } }
		public EditorClassInfo this[string name]
		{
			get { if (string.IsNullOrEmpty(name)) return null; foreach (EditorClassInfo i in List) if (i.Name == name) return i; return null; }
		}
		/// <summary>Adds a kind; a kind registered again under the same name replaces the old one.</summary>
		public int Add(EditorClassInfo info)
		{
			var old = this[info.Name];
			if (old != null) List.Remove(old);
			return List.Add(info);
		}
		public bool Contains(string name) { return this[name] != null; }
	}

	/// <summary>The editor registry.</summary>
	public class EditorRegistrationInfo
	{
		static readonly EditorRegistrationInfo defaultInfo = new EditorRegistrationInfo();
		EditorRegistrationInfo()
		{
			Add("TextEdit", typeof(TextEdit), typeof(RepositoryItemTextEdit), typeof(ViewInfo.TextEditViewInfo));
			Add("MemoEdit", typeof(MemoEdit), typeof(RepositoryItemMemoEdit), typeof(ViewInfo.TextEditViewInfo));
			Add("ButtonEdit", typeof(ButtonEdit), typeof(RepositoryItemButtonEdit), typeof(ViewInfo.ButtonEditViewInfo));
			Add("HyperLinkEdit", typeof(HyperLinkEdit), typeof(RepositoryItemHyperLinkEdit), typeof(ViewInfo.ButtonEditViewInfo));
			Add("PopupBaseEdit", typeof(PopupBaseEdit), typeof(RepositoryItemPopupBase), typeof(ViewInfo.PopupBaseEditViewInfo));
			Add("ComboBoxEdit", typeof(ComboBoxEdit), typeof(RepositoryItemComboBox), typeof(ViewInfo.ComboBoxViewInfo));
			Add("ImageComboBoxEdit", typeof(ImageComboBoxEdit), typeof(RepositoryItemImageComboBox), typeof(ViewInfo.ImageComboBoxEditViewInfo));
			Add("SpinEdit", typeof(SpinEdit), typeof(RepositoryItemSpinEdit), typeof(ViewInfo.ButtonEditViewInfo));
			Add("CheckEdit", typeof(CheckEdit), typeof(RepositoryItemCheckEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("RadioGroup", typeof(RadioGroup), typeof(RepositoryItemRadioGroup), typeof(ViewInfo.BaseEditViewInfo));
			Add("PictureEdit", typeof(PictureEdit), typeof(RepositoryItemPictureEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("ProgressBarEdit", typeof(ProgressBarControl), typeof(RepositoryItemProgressBar), typeof(ViewInfo.BaseEditViewInfo));
			Add("MarqueeProgressBarControl", typeof(MarqueeProgressBarControl), typeof(RepositoryItemMarqueeProgressBar), typeof(ViewInfo.BaseEditViewInfo));
			Add("TrackBarControl", typeof(TrackBarControl), typeof(RepositoryItemTrackBar), typeof(ViewInfo.BaseEditViewInfo));
			Add("RangeTrackBarControl", typeof(RangeTrackBarControl), typeof(RepositoryItemRangeTrackBar), typeof(ViewInfo.BaseEditViewInfo));
		}
		void Add(string name, Type edit, Type props, Type viewInfo) { Editors.Add(new EditorClassInfo(name, edit, props, viewInfo, new Drawing.BaseEditPainter(), true)); }
		public static EditorRegistrationInfo Default { get { return defaultInfo; } }
		public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
	}
}

namespace DevExpress.XtraEditors.Popup
{
	/// <summary>The drop-down list of a combo box editor: a list box in a drop-down.</summary>
	public class PopupListBoxForm
	{
		readonly ToolStripDropDown dropDown;
		readonly ListBox listBox;
		bool accepted;
		public PopupListBoxForm(ComboBoxEdit owner)
		{
			OwnerEdit = owner;
			listBox = new ListBox { IntegralHeight = false, BorderStyle = BorderStyle.None };
			listBox.MouseClick += (s, e) => { if (listBox.IndexFromPoint(e.Location) >= 0) Accept(); };
			listBox.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Enter) { Accept(); e.Handled = true; }
				else if (e.KeyCode == Keys.Escape) { dropDown.Close(ToolStripDropDownCloseReason.Keyboard); e.Handled = true; }
			};
			listBox.DrawItem += OnDrawItem;
			var host = new ToolStripControlHost(listBox) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false };
			dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoSize = false };
			dropDown.Items.Add(host);
			dropDown.Closed += (s, e) => owner.OnPopupClosed(accepted);
		}
		public ComboBoxEdit OwnerEdit { get; }
		public ListBox ListBox { get { return listBox; } }
		/// <summary>The value picked in the list (the item's value).</summary>
		public object ResultValue
		{
			get
			{
				int i = listBox.SelectedIndex;
				if (i < 0 || i >= OwnerEdit.Properties.Items.Count) return OwnerEdit.EditValue;
				return OwnerEdit.Properties.GetValueOfItem(OwnerEdit.Properties.Items[i]);
			}
		}
		public bool Visible { get { return dropDown.Visible; } }
		internal void Show()
		{
			var p = OwnerEdit.Properties;
			accepted = false;
			listBox.BeginUpdate();
			listBox.Items.Clear();
			foreach (object item in p.Items) listBox.Items.Add(new Entry(item, p.GetItemText(item)));
			listBox.EndUpdate();
			listBox.DrawMode = p.HasDrawItem ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
			listBox.SelectedIndex = OwnerEdit.SelectedIndex < listBox.Items.Count ? OwnerEdit.SelectedIndex : -1;
			int rows = Math.Max(1, Math.Min(p.DropDownRows, Math.Max(1, listBox.Items.Count)));
			int h = rows * listBox.ItemHeight + 4;
			listBox.Size = new Size(Math.Max(OwnerEdit.Width, 60), h);
			((ToolStripControlHost)dropDown.Items[0]).Size = listBox.Size;
			dropDown.Size = listBox.Size;
			dropDown.Show(OwnerEdit, new Point(0, OwnerEdit.Height));
			listBox.Focus();
		}
		internal void Close(bool accept) { accepted = accept; if (dropDown.Visible) dropDown.Close(); }
		void Accept() { accepted = true; dropDown.Close(ToolStripDropDownCloseReason.ItemClicked); }
		void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0) return;
			var entry = (Entry)listBox.Items[e.Index];
			using (var cache = new Utils.Drawing.GraphicsCache(e.Graphics))
			{
				var args = new ListBoxDrawItemEventArgs(cache, OwnerEdit.Properties.Appearance, e.Bounds, entry.Item, e.Index, e.State);
				OwnerEdit.Properties.RaiseDrawItem(OwnerEdit, args);
				if (!args.Handled)
				{
					e.DrawBackground();
					TextRenderer.DrawText(e.Graphics, entry.Text, e.Font, e.Bounds, (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				}
			}
		}
		sealed class Entry
		{
			public Entry(object item, string text) { Item = item; Text = text; }
			public object Item { get; }
			public string Text { get; }
			public override string ToString() { return Text; }
		}
	}
}
