// Stand-in for DevExpress.XtraTab: a tab control and its pages, on the WinForms TabControl.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
	public class TabPageChangedEventArgs : EventArgs
	{
		public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
		public XtraTabPage PrevPage { get; }
		public XtraTabPage Page { get; }
	}
	public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

	/// <summary>A tab page.</summary>
	public class XtraTabPage : TabPage
	{
		public XtraTabPage() { UseVisualStyleBackColor = true; }
		public XtraTabPage(string text) : this() { Text = text; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public XtraTabControl TabControl { get { return Parent as XtraTabControl; } }
	}

	/// <summary>The pages of a tab control.</summary>
	public class XtraTabPageCollection : IEnumerable
	{
		readonly XtraTabControl owner;
		internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
		TabControl.TabPageCollection Inner { get { return owner.BasePages; } }
		public int Count { get { return Inner.Count; } }
		public XtraTabPage this[int index] { get { return (XtraTabPage)Inner[index]; } }
		public XtraTabPage Add(string text) { var p = new XtraTabPage(text); Inner.Add(p); return p; }
		public void Add(XtraTabPage page) { Inner.Add(page); }
		public void AddRange(XtraTabPage[] pages) { Inner.AddRange(pages); }
		public void Insert(int index, XtraTabPage page) { Inner.Insert(index, page); }
		public void Remove(XtraTabPage page) { Inner.Remove(page); }
		public void RemoveAt(int index) { Inner.RemoveAt(index); }
		public void Clear() { Inner.Clear(); }
		public bool Contains(XtraTabPage page) { return Inner.Contains(page); }
		public int IndexOf(XtraTabPage page) { return Inner.IndexOf(page); }
		public IEnumerator GetEnumerator() { return Inner.GetEnumerator(); }
	}

	/// <summary>A tab control; raises SelectedPageChanged with the old and new page.</summary>
	public class XtraTabControl : TabControl, ISupportInitialize
	{
		XtraTabPage lastPage;
		public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }
		internal TabPageCollection BasePages { get { return base.TabPages; } }
		public new XtraTabPageCollection TabPages { get; }
		public event TabPageChangedEventHandler SelectedPageChanged;
		/// <summary>
		/// Appearance and the two border styles are only stored and never change how the control is
		/// drawn, unlike DevExpress.
		/// </summary>
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public XtraEditors.Controls.BorderStyles BorderStylePage { get; set; }
		/// <summary>
		/// Only an ImageList is kept. Any other image source, which DevExpress also accepts, is
		/// dropped as null.
		/// </summary>
		public object Images { get { return ImageList; } set { ImageList = value as ImageList; } }
		public XtraTabPage SelectedTabPage { get { return SelectedTab as XtraTabPage; } set { SelectedTab = value; } }
		public int SelectedTabPageIndex { get { return SelectedIndex; } set { SelectedIndex = value; } }
		public void BeginInit() { }
		public void EndInit() { lastPage = SelectedTabPage; }
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			var page = SelectedTabPage;
			if (page == lastPage) return;
			var prev = lastPage;
			lastPage = page;
			SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, page));
		}
		protected override void OnControlAdded(ControlEventArgs e) { base.OnControlAdded(e); if (lastPage == null) lastPage = SelectedTabPage; }
	}
}
