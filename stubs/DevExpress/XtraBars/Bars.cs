// Stand-in for DevExpress.XtraBars: bar manager, tool bars, bar items and popup menus, built on ToolStrips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
	public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }

	/// <summary>A key combination of a bar item.</summary>
	public class BarShortcut
	{
		public static readonly BarShortcut Empty = new BarShortcut(Keys.None);
		public BarShortcut(Keys key) { Key = key; }
		/// <summary>
		/// Joins both keys into one combination and leaves SecondKey as None, unlike DevExpress,
		/// where the second key is the second stroke of a two-keystroke shortcut.
		/// </summary>
		public BarShortcut(Keys key1, Keys key2) { Key = key1 | key2; SecondKey = Keys.None; }
		public BarShortcut(Shortcut shortcut) { Key = (Keys)shortcut; }
		public Keys Key { get; }
		public Keys SecondKey { get; }
		public bool IsExist { get { return Key != Keys.None; } }
		public override string ToString() { return IsExist ? new KeysConverter().ConvertToString(Key) : ""; }
	}

	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
		public BarItem Item { get; }
		public BarItemLink Link { get; }
	}
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	/// <summary>Raised before a bar manager shows a control's context menu; Cancel stops it.</summary>
	public class QueryShowPopupMenuEventArgs : CancelEventArgs
	{
		public QueryShowPopupMenuEventArgs(PopupMenu menu, Control control, Point position) { Menu = menu; Control = control; Position = position; }
		public PopupMenu Menu { get; }
		public Control Control { get; }
		public Point Position { get; }
	}
	public delegate void QueryShowPopupMenuEventHandler(object sender, QueryShowPopupMenuEventArgs e);

	/// <summary>A command shown on bars and menus; raises ItemClick.</summary>
	public class BarItem : Component
	{
		string caption = "", hint = "";
		bool enabled = true;
		BarItemVisibility visibility;
		int imageIndex = -1;
		Image glyph;
		BarManager manager;
		internal event EventHandler Changed;
		public event ItemClickEventHandler ItemClick;
		public event ItemClickEventHandler ItemPress;
		public BarItem() { }
		public BarManager Manager { get { return manager; } set { if (manager == value) return; manager = value; value?.Items.Add(this); } }
		public string Name { get; set; } = "";
		public int Id { get; set; } = -1;
		public string Caption { get { return caption; } set { caption = value ?? ""; OnChanged(); } }
		public string Hint { get { return hint; } set { hint = value ?? ""; OnChanged(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
		public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; OnChanged(); } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; OnChanged(); } }
		public Image Glyph { get { return glyph; } set { glyph = value; OnChanged(); } }
		public BarItemPaintStyle PaintStyle { get; set; }
		public BarShortcut ItemShortcut { get; set; } = BarShortcut.Empty;
		public object Tag { get; set; }
		public string Description { get; set; } = "";
		public BarManagerCategory Category { get; set; }
		/// <summary>The links that show this item.</summary>
		public List<BarItemLink> Links { get; } = new List<BarItemLink>();
		protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
		/// <summary>Clicks the item as the user would.</summary>
		public void PerformClick() { PerformClick(Links.FirstOrDefault()); }
		public virtual void PerformClick(BarItemLink link)
		{
			if (!enabled) return;
			var e = new ItemClickEventArgs(this, link);
			ItemPress?.Invoke(this, e);
			OnClick(link);
			ItemClick?.Invoke(this, e);
			manager?.RaiseItemClick(e);
		}
		protected virtual void OnClick(BarItemLink link) { }
		/// <summary>The image shown: Glyph, or the manager's image at ImageIndex.</summary>
		internal Image GetImage()
		{
			if (glyph != null) return glyph;
			var images = manager?.Images;
			if (images is ImageCollection || images is ImageList) return ImageCollection.GetImageListImage(images, imageIndex);
			return null;
		}
		/// <summary>Makes the tool strip item that shows a link of this item.</summary>
		protected internal virtual ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
		{
			var b = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			b.Click += (s, e) => PerformClick(link);
			return b;
		}
		/// <summary>Brings a tool strip item in line with this item's settings.</summary>
		protected internal virtual void UpdateToolStripItem(ToolStripItem t, BarItemLink link, bool inMenu)
		{
			t.Text = caption;
			t.ToolTipText = hint.Length > 0 ? hint : caption;
			t.Enabled = enabled;
			t.Visible = visibility != BarItemVisibility.Never && visibility != BarItemVisibility.OnlyInCustomizing && link.Visible;
			t.Image = GetImage();
			t.DisplayStyle = inMenu || PaintStyle == BarItemPaintStyle.Caption || PaintStyle == BarItemPaintStyle.CaptionGlyph || t.Image == null
				? (t.Image != null ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text) : ToolStripItemDisplayStyle.Image;
			if (t is ToolStripMenuItem mi && ItemShortcut.IsExist) mi.ShortcutKeyDisplayString = ItemShortcut.ToString();
		}
	}

	/// <summary>A button item; with a drop-down style it opens DropDownControl.</summary>
	public class BarButtonItem : BarItem
	{
		bool down;
		public BarButtonItem() { }
		public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; }
		public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageIndex = imageIndex; }
		public BarButtonStyle ButtonStyle { get; set; }
		public IPopupControl DropDownControl { get; set; }
		public bool ActAsDropDown { get; set; }
		public bool AllowAllUp { get; set; }
		public int GroupIndex { get; set; }
		public bool Down { get { return down; } set { down = value; OnChanged(); } }
		public event EventHandler DownChanged;
		protected override void OnClick(BarItemLink link)
		{
			// Only this button's Down flips; other buttons with the same GroupIndex aren't
			// released, unlike DevExpress, where a group acts as radio buttons.
			if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown) { Down = !down || !AllowAllUp && GroupIndex != 0; DownChanged?.Invoke(this, EventArgs.Empty); }
		}
		protected internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
		{
			if (DropDownControl is PopupControlContainer pc && (ButtonStyle == BarButtonStyle.DropDown || ActAsDropDown))
			{
				var t = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
				// The whole button opens the container and then clicks, for the DropDown style
				// too, unlike DevExpress, where that style splits the button into a clicking part
				// and a drop-down arrow.
				t.Click += (s, e) => { var owner = t.Owner; if (owner != null) pc.ShowPopup(owner.PointToScreen(new Point(t.Bounds.Left, t.Bounds.Bottom))); PerformClick(link); };
				return t;
			}
			var menu = DropDownControl as PopupMenu;
			if (menu != null && (ButtonStyle == BarButtonStyle.DropDown || ActAsDropDown))
			{
				ToolStripDropDownItem d = inMenu ? new ToolStripMenuItem() : ActAsDropDown ? new ToolStripDropDownButton() : new ToolStripSplitButton();
				d.DropDown = menu.BuildMenu();
				d.DropDownOpening += (s, e) => { d.DropDown = menu.BuildMenu(); };
				if (d is ToolStripSplitButton sb) sb.ButtonClick += (s, e) => PerformClick(link);
				return d;
			}
			return base.CreateToolStripItem(link, inMenu);
		}
		protected internal override void UpdateToolStripItem(ToolStripItem t, BarItemLink link, bool inMenu)
		{
			base.UpdateToolStripItem(t, link, inMenu);
			if (t is ToolStripButton b) b.Checked = down;
			if (t is ToolStripMenuItem m && (ButtonStyle == BarButtonStyle.Check)) m.Checked = down;
		}
	}

	/// <summary>A check item.</summary>
	public class BarCheckItem : BarItem
	{
		bool isChecked;
		public event ItemClickEventHandler CheckedChanged;
		public bool Checked { get { return isChecked; } set { if (isChecked == value) return; isChecked = value; OnChanged(); CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, Links.FirstOrDefault())); } }
		protected override void OnClick(BarItemLink link) { Checked = !isChecked; }
		protected internal override void UpdateToolStripItem(ToolStripItem t, BarItemLink link, bool inMenu)
		{
			base.UpdateToolStripItem(t, link, inMenu);
			if (t is ToolStripButton b) b.Checked = isChecked;
			if (t is ToolStripMenuItem m) m.Checked = isChecked;
		}
	}

	/// <summary>An item that hosts an editor made from a repository item.</summary>
	public class BarEditItem : BarItem
	{
		object editValue;
		public event EventHandler EditValueChanged;
		public RepositoryItem Edit { get; set; }
		public int Width { get; set; } = 100;
		public object EditValue
		{
			get { return editValue; }
			set { if (Equals(editValue, value)) return; editValue = value; OnChanged(); EditValueChanged?.Invoke(this, EventArgs.Empty); }
		}
		protected internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
		{
			var edit = Edit != null ? Edit.CreateEditor() : new XtraEditors.TextEdit();
			if (Edit != null) edit.Properties.Assign(Edit);
			edit.Width = Width;
			edit.EditValue = editValue;
			edit.EditValueChanged += (s, e) => EditValue = edit.EditValue;
			return new ToolStripControlHost(edit) { AutoSize = false, Width = Width };
		}
		protected internal override void UpdateToolStripItem(ToolStripItem t, BarItemLink link, bool inMenu)
		{
			t.Enabled = Enabled;
			t.Visible = Visibility != BarItemVisibility.Never && link.Visible;
			t.ToolTipText = Hint;
			if (t is ToolStripControlHost h && h.Control is XtraEditors.BaseEdit be && !Equals(be.EditValue, editValue)) be.EditValue = editValue;
		}
	}

	/// <summary>An item shown on a bar or menu.</summary>
	public class BarItemLink
	{
		readonly List<ToolStripItem> shown = new List<ToolStripItem>();
		bool beginGroup, visible = true;
		internal BarItemLink(BarItem item, LinksHolder holder) { Item = item; Holder = holder; item.Links.Add(this); item.Changed += (s, e) => Update(); }
		internal LinksHolder Holder { get; }
		public BarItem Item { get; }
		public bool BeginGroup { get { return beginGroup; } set { beginGroup = value; Holder.OnLinksChanged(); } }
		public bool Visible { get { return visible; } set { visible = value; Update(); } }
		public string Caption { get { return Item.Caption; } }
		internal ToolStripItem Show(bool inMenu)
		{
			var t = Item.CreateToolStripItem(this, inMenu);
			shown.Add(t);
			t.Disposed += (s, e) => shown.Remove(t);
			Item.UpdateToolStripItem(t, this, inMenu);
			return t;
		}
		void Update() { foreach (var t in shown.ToArray()) Item.UpdateToolStripItem(t, this, t.Owner is ToolStripDropDown); }
	}

	/// <summary>Links of a bar or menu.</summary>
	public class BarItemLinkCollection : IEnumerable
	{
		readonly LinksHolder holder;
		readonly List<BarItemLink> links = new List<BarItemLink>();
		internal BarItemLinkCollection(LinksHolder holder) { this.holder = holder; }
		public int Count { get { return links.Count; } }
		public BarItemLink this[int index] { get { return links[index]; } }
		public BarItemLink Add(BarItem item) { return Insert(links.Count, item); }
		public BarItemLink Add(BarItem item, bool beginGroup) { var l = Add(item); l.BeginGroup = beginGroup; return l; }
		public BarItemLink Insert(int index, BarItem item)
		{
			var l = new BarItemLink(item, holder);
			links.Insert(Math.Max(0, Math.Min(index, links.Count)), l);
			holder.OnLinksChanged();
			return l;
		}
		public BarItemLink Insert(BarItemLink before, BarItem item) { return Insert(before == null ? links.Count : links.IndexOf(before), item); }
		public void Remove(BarItemLink link) { if (links.Remove(link)) { link.Item.Links.Remove(link); holder.OnLinksChanged(); } }
		public void Remove(BarItem item) { foreach (var l in links.Where(x => x.Item == item).ToList()) Remove(l); }
		public int IndexOf(BarItemLink link) { return links.IndexOf(link); }
		public void Clear() { foreach (var l in links) l.Item.Links.Remove(l); links.Clear(); holder.OnLinksChanged(); }
		public IEnumerator GetEnumerator() { return links.GetEnumerator(); }
	}

	/// <summary>An item link kept by the designer.</summary>
	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) { Item = item; }
		public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
		public BarItem Item { get; }
		public bool BeginGroup { get; set; }
	}

	/// <summary>Designer link list: adding persist infos adds links.</summary>
	public class LinksInfo : CollectionBase
	{
		readonly LinksHolder holder;
		internal LinksInfo(LinksHolder holder) { this.holder = holder; }
		public LinkPersistInfo this[int index] { get { return (LinkPersistInfo)List[index]; } }
		public int Add(LinkPersistInfo info) { int i = List.Add(info); var l = holder.ItemLinks.Add(info.Item); if (info.BeginGroup) l.BeginGroup = true; return i; }
		public void AddRange(LinkPersistInfo[] infos) { foreach (var i in infos) Add(i); }
	}

	/// <summary>Something a drop-down button can open.</summary>
	public interface IPopupControl { }

	/// <summary>A named group of bar items.</summary>
	public class BarManagerCategory
	{
		public BarManagerCategory(string name) { Name = name; }
		public string Name { get; }
		public bool Visible { get; set; } = true;
	}
	public class BarManagerCategoryCollection : CollectionBase
	{
		public BarManagerCategory this[int index] { get { return (BarManagerCategory)List[index]; } }
		public BarManagerCategory this[string name] { get { foreach (BarManagerCategory c in List) if (c.Name == name) return c; return null; } }
		public int Add(BarManagerCategory c) { return List.Add(c); }
		public BarManagerCategory Add(string name) { var c = new BarManagerCategory(name); List.Add(c); return c; }
	}

	/// <summary>Something that holds item links (a bar or a menu).</summary>
	public abstract class LinksHolder : Component
	{
		public BarItemLink InsertItem(BarItemLink before, BarItem item) { return ItemLinks.Insert(before, item); }
		protected LinksHolder() { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo = new LinksInfo(this); }
		public BarItemLinkCollection ItemLinks { get; }
		public LinksInfo LinksPersistInfo { get; }
		protected internal abstract void OnLinksChanged();
		/// <summary>Fills a strip with the links' items.</summary>
		protected void Fill(ToolStrip strip, bool inMenu)
		{
			strip.SuspendLayout();
			foreach (ToolStripItem t in strip.Items.Cast<ToolStripItem>().ToList()) { strip.Items.Remove(t); t.Dispose(); }
			foreach (BarItemLink l in ItemLinks)
			{
				if (l.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
				strip.Items.Add(l.Show(inMenu));
			}
			strip.ResumeLayout();
		}
	}

	public class BarOptions
	{
		public bool AllowQuickCustomization { get; set; } = true;
		public bool DisableCustomization { get; set; }
		public bool DrawDragBorder { get; set; } = true;
		public bool UseWholeRow { get; set; }
	}

	/// <summary>A tool bar: a ToolStrip in the bar manager's dock control.</summary>
	public class Bar : LinksHolder
	{
		ToolStrip strip;
		bool visible = true;
		string text = "";
		public Bar() { }
		public Bar(BarManager manager) { manager?.Bars.Add(this); }
		public Bar(BarManager manager, string name) : this(manager) { BarName = name; }
		public BarManager Manager { get; internal set; }
		public string BarName { get; set; } = "";
		public string Text { get { return text; } set { text = value ?? ""; } }
		public int DockCol { get; set; }
		public int DockRow { get; set; }
		public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
		public BarOptions OptionsBar { get; } = new BarOptions();
		public bool Visible { get { return visible; } set { visible = value; if (strip != null) strip.Visible = value; } }
		public void AddItem(BarItem item) { ItemLinks.Add(item); }
		public void AddItems(BarItem[] items) { foreach (var i in items) ItemLinks.Add(i); }
		protected internal override void OnLinksChanged() { if (strip != null) Fill(strip, false); }
		/// <summary>The ToolStrip showing this bar (made on first use).</summary>
		internal ToolStrip Strip
		{
			get
			{
				if (strip == null)
				{
					// The grip is always hidden, DockRow, DockCol and the options other than
					// UseWholeRow are ignored, and a Standalone or None bar docks at the top,
					// unlike DevExpress, where bars can be dragged and standalone bars sit in
					// their own dock control.
					strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Visible = visible, Text = text, Name = BarName, Stretch = OptionsBar.UseWholeRow };
					strip.Dock = DockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : DockStyle == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left : DockStyle == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top;
					Fill(strip, false);
				}
				return strip;
			}
		}
		protected override void Dispose(bool disposing) { if (disposing && strip != null) { strip.Dispose(); strip = null; } base.Dispose(disposing); }
	}

	/// <summary>A context menu made of item links.</summary>
	public class PopupMenu : LinksHolder, ISupportInitialize, IPopupControl
	{
		BarManager manager;
		public PopupMenu() { }
		public PopupMenu(IContainer container) { container?.Add(this); }
		public PopupMenu(BarManager manager) { Manager = manager; }
		public BarManager Manager { get { return manager; } set { manager = value; } }
		public string Name { get; set; } = "";
		/// <summary>
		/// Stored, but no caption is drawn on the menu, unlike DevExpress, which shows the menu
		/// caption at its top when this is on.
		/// </summary>
		public bool ShowCaption { get; set; }
		public event CancelEventHandler BeforePopup;
		public event EventHandler Popup;
		public event EventHandler CloseUp;
		public void BeginInit() { }
		public void EndInit() { }
		public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
		public void AddItems(BarItem[] items) { foreach (var i in items) ItemLinks.Add(i); }
		protected internal override void OnLinksChanged() { }
		ContextMenuStrip shownMenu;
		internal ContextMenuStrip BuildMenu()
		{
			var menu = new ContextMenuStrip();
			Fill(menu, true);
			menu.Opened += (s, e) => Popup?.Invoke(this, EventArgs.Empty);
			menu.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
			return menu;
		}
		/// <summary>Shows the menu at a screen point unless a BeforePopup handler cancels.</summary>
		public void ShowPopup(Point screenPoint)
		{
			var e = new CancelEventArgs();
			BeforePopup?.Invoke(this, e);
			if (e.Cancel) return;
			HidePopup();
			shownMenu = BuildMenu();
			shownMenu.Show(screenPoint);
		}
		public void ShowPopup(BarManager manager, Point screenPoint) { Manager = manager; ShowPopup(screenPoint); }
		public void HidePopup() { if (shownMenu != null) { shownMenu.Close(); shownMenu = null; } }
		public bool Visible { get { return shownMenu != null && shownMenu.Visible; } }
	}

	/// <summary>A panel shown as a drop-down.</summary>
	public class PopupControlContainer : Panel, ISupportInitialize, IPopupControl
	{
		ToolStripDropDown dropDown;
		public PopupControlContainer() { Visible = false; base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }
		public new XtraEditors.Controls.BorderStyles BorderStyle
		{
			get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? XtraEditors.Controls.BorderStyles.NoBorder : XtraEditors.Controls.BorderStyles.Simple; }
			set { base.BorderStyle = value == XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}
		public PopupControlContainer(IContainer container) : this() { container?.Add(this); }
		/// <summary>
		/// Stored, but the drop-down never gets a close button, unlike DevExpress.
		/// </summary>
		public bool ShowCloseButton { get; set; }
		public BarManager Manager { get; set; }
		public void BeginInit() { }
		public void EndInit() { }
		public void ShowPopup(Point screenPoint)
		{
			HidePopup();
			Parent?.Controls.Remove(this);
			Visible = true;
			dropDown = new ToolStripDropDown { Padding = Padding.Empty };
			dropDown.Items.Add(new ToolStripControlHost(this) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = Size });
			dropDown.Show(screenPoint);
		}
		public void ShowPopup(BarManager manager, Point screenPoint) { Manager = manager; ShowPopup(screenPoint); }
		public void HidePopup() { if (dropDown != null) { dropDown.Close(); dropDown = null; } }
	}

	/// <summary>The area at a form edge where bars dock.</summary>
	public class BarDockControl : Panel
	{
		public BarDockControl() { AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink; }
		public BarManager Manager { get; set; }
	}

	/// <summary>Dock controls of a bar manager.</summary>
	public class BarDockControls : CollectionBase
	{
		readonly BarManager manager;
		internal BarDockControls(BarManager manager) { this.manager = manager; }
		public BarDockControl this[int index] { get { return (BarDockControl)List[index]; } }
		public int Add(BarDockControl control) { control.Manager = manager; return List.Add(control); }
	}

	/// <summary>Bars of a bar manager.</summary>
	public class Bars : CollectionBase
	{
		readonly BarManager manager;
		internal Bars(BarManager manager) { this.manager = manager; }
		public Bar this[int index] { get { return (Bar)List[index]; } }
		public Bar this[string name] { get { foreach (Bar b in List) if (b.BarName == name) return b; return null; } }
		public int Add(Bar bar) { bar.Manager = manager; int i = List.Add(bar); manager.LayoutBars(); return i; }
		public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }
		/// <summary>
		/// Takes the bar out of the list only; its ToolStrip stays on the form, unlike DevExpress,
		/// where a removed bar disappears.
		/// </summary>
		public void Remove(Bar bar) { List.Remove(bar); }
	}

	/// <summary>Items of a bar manager.</summary>
	public class BarManagerItems : CollectionBase
	{
		readonly BarManager manager;
		internal BarManagerItems(BarManager manager) { this.manager = manager; }
		public BarItem this[int index] { get { return (BarItem)List[index]; } }
		public BarItem this[string name] { get { foreach (BarItem b in List) if (b.Name == name) return b; return null; } }
		/// <summary>Makes a button item with the caption and adds it.</summary>
		public BarButtonItem CreateButton(string caption) { var b = new BarButtonItem { Caption = caption, Id = manager.MaxItemId++ }; Add(b); return b; }
		public int Add(BarItem item) { if (List.Contains(item)) return List.IndexOf(item); int i = List.Add(item); item.Manager = manager; return i; }
		public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
		public void Remove(BarItem item) { List.Remove(item); }
		public bool Contains(BarItem item) { return List.Contains(item); }
	}

	/// <summary>Holds a form's bars and items, shows the bars in its dock controls and shows context menus.</summary>
	public class BarManager : Component, ISupportInitialize, Utils.Menu.IDXMenuManager
	{
		Control form;
		int initLock;
		readonly Dictionary<Control, PopupMenu> contextMenus = new Dictionary<Control, PopupMenu>();
		public BarManager() { Bars = new Bars(this); Items = new BarManagerItems(this); DockControls = new BarDockControls(this); }
		public BarManager(IContainer container) : this() { container?.Add(this); }
		public Bars Bars { get; }
		public BarManagerItems Items { get; }
		public BarDockControls DockControls { get; }
		public int MaxItemId { get; set; }
		public BarManagerCategoryCollection Categories { get; } = new BarManagerCategoryCollection();
		/// <summary>The in-place editors the bar items use.</summary>
		public XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new XtraEditors.Repository.RepositoryItemCollection();
		public object Images { get; set; }
		/// <summary>
		/// These flags are only stored: there is no customization window or bar dragging here,
		/// unlike DevExpress, where they control both.
		/// </summary>
		public bool AllowCustomization { get; set; } = true;
		public bool AllowMoveBarOnToolbar { get; set; } = true;
		public bool AllowQuickCustomization { get; set; } = true;
		public event ItemClickEventHandler ItemClick;
		public event QueryShowPopupMenuEventHandler QueryShowPopupMenu;
		/// <summary>The control whose edges hold the bars.</summary>
		public Control Form { get { return form; } set { form = value; LayoutBars(); } }
		public void BeginInit() { initLock++; }
		public void EndInit() { if (initLock > 0 && --initLock == 0) LayoutBars(); }
		public void BeginUpdate() { BeginInit(); }
		public void EndUpdate() { EndInit(); }
		internal void RaiseItemClick(ItemClickEventArgs e) { ItemClick?.Invoke(this, e); }
		/// <summary>Puts each bar's ToolStrip into the dock control for its side, or onto the form.</summary>
		internal void LayoutBars()
		{
			if (initLock > 0 || form == null) return;
			foreach (Bar bar in Bars)
			{
				var strip = bar.Strip;
				var dock = DockControls.Cast<BarDockControl>().FirstOrDefault(d => d.Dock == strip.Dock);
				var host = (Control)dock ?? form;
				if (strip.Parent != host) { host.Controls.Add(strip); if (dock == null) strip.BringToFront(); }
			}
		}
		/// <summary>Shows a menu when the control is right-clicked.</summary>
		public void SetPopupContextMenu(Control control, PopupMenu menu)
		{
			if (control == null) return;
			if (!contextMenus.ContainsKey(control)) control.MouseUp += OnControlMouseUp;
			if (menu == null) { contextMenus.Remove(control); control.MouseUp -= OnControlMouseUp; }
			else { contextMenus[control] = menu; menu.Manager = this; }
		}
		void OnControlMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right) return;
			var control = (Control)sender;
			PopupMenu menu;
			if (!contextMenus.TryGetValue(control, out menu)) return;
			var args = new QueryShowPopupMenuEventArgs(menu, control, e.Location);
			QueryShowPopupMenu?.Invoke(this, args);
			if (!args.Cancel) menu.ShowPopup(control.PointToScreen(e.Location));
		}
	}
}
