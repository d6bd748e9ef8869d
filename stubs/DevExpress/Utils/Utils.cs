// Stand-in for DevExpress.Utils: appearance, alignment, tool tips and small shared types.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, Wrap, NoWrap }
	public enum ToolTipType { Default, Standard, SuperTip }

	/// <summary>Text layout options of an appearance.</summary>
	public class TextOptions
	{
		public HorzAlignment HAlignment { get; set; }
		public VertAlignment VAlignment { get; set; }
		public WordWrap WordWrap { get; set; }
		public StringFormat GetStringFormat()
		{
			var sf = new StringFormat();
			sf.Alignment = HAlignment == HorzAlignment.Center ? StringAlignment.Center : HAlignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
			sf.LineAlignment = VAlignment == VertAlignment.Top ? StringAlignment.Near : VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
			if (WordWrap == WordWrap.NoWrap) sf.FormatFlags |= StringFormatFlags.NoWrap;
			return sf;
		}
	}

	/// <summary>Which appearance settings are in use.</summary>
	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseFont { get; set; }
		public bool UseTextOptions { get; set; }
		public bool UseImage { get; set; }
		public bool UseBorderColor { get; set; }
	}

	/// <summary>Colours, font and text options of a visual element.</summary>
	public class AppearanceObject
	{
		Color backColor = Color.Empty, foreColor = Color.Empty, borderColor = Color.Empty;
		Font font;
		Image image;
		public event EventHandler Changed;
		public AppearanceOptions Options { get; } = new AppearanceOptions();
		public TextOptions TextOptions { get; } = new TextOptions();
		public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
		public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
		public Color BorderColor { get { return borderColor; } set { borderColor = value; Options.UseBorderColor = !value.IsEmpty; OnChanged(); } }
		public Font Font { get { return font ?? Control.DefaultFont; } set { font = value; Options.UseFont = value != null; OnChanged(); } }
		public Image Image { get { return image; } set { image = value; Options.UseImage = value != null; OnChanged(); } }
		public ContentAlignment ImageAlign { get; set; }
		public Color BackColor2 { get; set; } = Color.Empty;
		public object ImageList { get; set; }
		public int ImageIndex { get; set; } = -1;
		protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
		public virtual void Assign(AppearanceObject source)
		{
			if (source == null) return;
			// Copies the colours, font, image and alignments but not Options, BackColor2,
			// ImageAlign or the image list, unlike DevExpress, where Assign copies the whole
			// appearance, including its Use flags.
			backColor = source.backColor; foreColor = source.foreColor; borderColor = source.borderColor; font = source.font; image = source.image;
			TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.VAlignment = source.TextOptions.VAlignment; TextOptions.WordWrap = source.TextOptions.WordWrap;
			OnChanged();
		}
		public StringFormat GetStringFormat() { return TextOptions.GetStringFormat(); }
		public Brush GetForeBrush(Drawing.GraphicsCache cache) { return cache.GetSolidBrush(GetForeColor()); }
		public Brush GetBackBrush(Drawing.GraphicsCache cache) { return cache.GetSolidBrush(GetBackColor()); }
		public Color GetForeColor() { return foreColor.IsEmpty ? SystemColors.ControlText : foreColor; }
		public Color GetBackColor() { return backColor.IsEmpty ? SystemColors.Window : backColor; }
		public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds)
		{ cache.Graphics.DrawString(text, Font, GetForeBrush(cache), bounds, GetStringFormat()); }
		public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds, Brush foreBrush)
		{ cache.Graphics.DrawString(text, Font, foreBrush, bounds, GetStringFormat()); }
		public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds, Font font, Brush foreBrush, StringFormat format)
		{ cache.Graphics.DrawString(text, font, foreBrush, bounds, format); }
	}

	/// <summary>Image list helpers.</summary>
	public class ImageCollection : Component
	{
		public static Size GetImageListSize(object images)
		{
			// Only a WinForms ImageList is read. An ImageCollection, which holds no images here,
			// gives Size.Empty and a null image, unlike DevExpress, which reads its own
			// ImageCollection too.
			if (images is ImageList il) return il.ImageSize;
			return Size.Empty;
		}
		public static bool IsImageListImageExists(object images, int index)
		{
			return index >= 0 && images is ImageList il && index < il.Images.Count;
		}
		public static Image GetImageListImage(object images, int index)
		{
			return IsImageListImageExists(images, index) ? ((ImageList)images).Images[index] : null;
		}
	}

	/// <summary>What a tool tip shows for an object under the mouse.</summary>
	public class ToolTipControlInfo
	{
		public ToolTipControlInfo() { }
		public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
		public object Object { get; set; }
		public string Text { get; set; }
		public string Title { get; set; }
		public ToolTipType ToolTipType { get; set; }
	}

	public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
	{
		public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, ToolTipControlInfo info, Point controlMousePosition)
		{ SelectedControl = control; SelectedObject = selectedObject; Info = info; ControlMousePosition = controlMousePosition; }
		public Control SelectedControl { get; }
		public object SelectedObject { get; set; }
		public ToolTipControlInfo Info { get; set; }
		public Point ControlMousePosition { get; }
	}
	public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

	/// <summary>Tool tip provider: asks its owner controls what to show under the mouse and shows it.</summary>
	public class ToolTipController : Component
	{
		readonly ToolTip tip = new ToolTip();
		readonly System.Collections.Generic.HashSet<Control> hooked = new System.Collections.Generic.HashSet<Control>();
		public ToolTipController() { }
		public ToolTipController(IContainer container) { container?.Add(this); }
		public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
		/// <summary>
		/// Stored but unused: tips always show plain text, unlike DevExpress, which formats HTML
		/// tags when this is on.
		/// </summary>
		public bool AllowHtmlText { get; set; }
		public bool Active { get { return tip.Active; } set { tip.Active = value; } }
		public void SetToolTip(Control control, string text) { tip.SetToolTip(control, text); }
		public void ShowHint(string text) { ShowHint(text, Cursor.Position); }
		public void ShowHint(string text, Point screenLocation)
		{
			var form = Form.ActiveForm;
			// Shows only over the active form, for 5 seconds, 12 pixels off the point; with no
			// active form nothing appears, unlike DevExpress, whose hint does not depend on an
			// active form.
			if (form != null) tip.Show(text, form, form.PointToClient(new Point(screenLocation.X + 12, screenLocation.Y + 12)), 5000);
		}
		public void HideHint() { var form = Form.ActiveForm; if (form != null) tip.Hide(form); }
		/// <summary>Called by a control that uses this controller: on mouse moves over the control (or its parts)
		/// asks the GetActiveObjectInfo handlers what to show, in the owner's coordinates, and shows it.</summary>
		public void Attach(Control owner) { Attach(owner, owner); }
		public void Attach(Control control, Control owner)
		{
			if (control == null || !hooked.Add(control)) return;
			control.MouseMove += (s, e) => ProcessMouse(control, owner, e.Location);
			foreach (Control child in control.Controls) Attach(child, owner);
		}
		object lastObject;
		void ProcessMouse(Control control, Control owner, Point point)
		{
			var p = owner == control ? point : owner.PointToClient(control.PointToScreen(point));
			var args = new ToolTipControllerGetActiveObjectInfoEventArgs(owner, null, null, p);
			GetActiveObjectInfo?.Invoke(this, args);
			var activeObject = args.Info?.Object;
			if (args.Info == null || string.IsNullOrEmpty(args.Info.Text)) { if (lastObject != null) tip.SetToolTip(control, null); lastObject = null; return; }
			// Only Info.Text is shown; Title and ToolTipType are ignored, unlike DevExpress, which
			// shows the title above the text.
			if (!Equals(activeObject, lastObject) || tip.GetToolTip(control) != args.Info.Text) tip.SetToolTip(control, args.Info.Text);
			lastObject = activeObject ?? args.Info.Text;
		}
		protected override void Dispose(bool disposing) { if (disposing) tip.Dispose(); base.Dispose(disposing); }
	}

	/// <summary>Designer component that gives controls a tool tip through a ToolTipController.</summary>
	public class DefaultToolTipController : Component
	{
		readonly ToolTipController controller = new ToolTipController();
		public DefaultToolTipController() { }
		public DefaultToolTipController(IContainer container) { container?.Add(this); }
		public ToolTipController DefaultController { get { return controller; } }
		public void SetToolTip(Control control, string text) { controller.SetToolTip(control, text); }
		/// <summary>
		/// The super tip becomes its ToString text in a plain tip, unlike DevExpress, which shows
		/// the super tip's titles and items.
		/// </summary>
		public void SetSuperTip(Control control, object superTip) { controller.SetToolTip(control, superTip?.ToString()); }
	}

	/// <summary>A key combination that triggers an editor button.</summary>
	public class KeyShortcut
	{
		public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);
		public KeyShortcut(Keys key) { Key = key; }
		public Keys Key { get; }
		public bool IsExist { get { return Key != Keys.None; } }
	}
}
