// Stand-in for the host IDE's small editors and overlays: spin edit, range threshold bar, sliding option panel and composite images.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Quest.Toad.Controls
{
	/// <summary>The host's numeric spin editor.</summary>
	public class ToadSpinEdit : SpinEdit
	{
	}

	/// <summary>A range track bar that sets a lower and upper threshold.</summary>
	public class ThresholdControl : RangeTrackBarControl
	{
	}

	/// <summary>A panel that slides over a parent control to show a content control (options, details), with a caption and a close button.</summary>
	public class Slider
	{
		private readonly Control _parent;
		private readonly Control _content;
		private readonly Panel _panel = new Panel();
		private readonly Label _caption = new Label();
		private readonly Button _close = new Button();

		public Slider(Control parent, Control content)
			: this(parent, content, false)
		{
		}

		public Slider(Control parent, Control content, bool fromRight)
		{
			_parent = parent;
			_content = content;
			_panel.BorderStyle = BorderStyle.FixedSingle;
			_panel.BackColor = SystemColors.Control;
			_panel.Dock = fromRight ? DockStyle.Right : DockStyle.Top;
			Size preferred = content == null ? new Size(300, 200) : content.Size; // the content at the size it was made with
			_panel.Width = Math.Max(preferred.Width, 200);
			_panel.Height = Math.Max(preferred.Height, 120) + 24;
			_caption.Dock = DockStyle.Top;
			_caption.Height = 22;
			_caption.Font = new Font(_caption.Font, FontStyle.Bold);
			_close.Text = "x";
			_close.Size = new Size(22, 20);
			_close.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_close.Location = new Point(_panel.Width - 24, 1);
			_close.Click += delegate { Close(); };
			if (content != null)
			{
				content.Dock = DockStyle.Fill;
				_panel.Controls.Add(content);
			}
			_panel.Controls.Add(_caption);
			_panel.Controls.Add(_close);
			_close.BringToFront();
		}

		/// <summary>The caption.</summary>
		public string Text
		{
			get { return _caption.Text; }
			set { _caption.Text = value; }
		}

		/// <summary>Raised when the panel is closed.</summary>
		public event EventHandler Closed;

		public void Open()
		{
			if (_parent == null) return;
			if (_panel.Parent != _parent) _parent.Controls.Add(_panel);
			_panel.BringToFront();
			_panel.Visible = true;
		}

		public void Show()
		{
			Open();
		}

		public void Close()
		{
			if (_panel.Parent != null) _panel.Parent.Controls.Remove(_panel);
			if (Closed != null) Closed(this, EventArgs.Empty);
		}
	}

	/// <summary>How an image index is coloured when composed.</summary>
	public enum EnumBWConversionMode
	{
		ToColor,
		BWNormal,
		BWM_Dimmed,
		DesaturateBackground,
	}

	/// <summary>Images of the global image list drawn over each other (a base image and overlays), added to the list once.</summary>
	public static class CompositeImageManager
	{
		private static readonly Dictionary<string, int> s_composites = new Dictionary<string, int>();

		public static int CompositeImageIndex(int overlayIndex, int imageIndex)
		{
			return CompositeImageIndex(new int[] { imageIndex, overlayIndex });
		}

		/// <summary>The index of the images drawn in order (first at the bottom); a single image is its own index.</summary>
		public static int CompositeImageIndex(params int[] imageIndexes)
		{
			if (imageIndexes == null || imageIndexes.Length == 0) return -1;
			if (imageIndexes.Length == 1) return imageIndexes[0];
			return CompositeImageIndex(EnumBWConversionMode.ToColor, imageIndexes);
		}

		/// <summary>The index of the image shown in the given colour mode.</summary>
		public static int CompositeImageIndex(EnumBWConversionMode mode, int imageIndex)
		{
			return CompositeImageIndex(mode, new int[] { imageIndex });
		}

		/// <summary>The index of the images drawn in order (first at the bottom) in the given colour mode:
		/// grey for BWNormal, light grey for BWM_Dimmed, only the bottom image grey for DesaturateBackground.</summary>
		public static int CompositeImageIndex(EnumBWConversionMode mode, int[] imageIndexes)
		{
			if (imageIndexes == null || imageIndexes.Length == 0) return -1;
			if (imageIndexes.Length == 1 && mode == EnumBWConversionMode.ToColor) return imageIndexes[0];
			string key = mode + ":" + string.Join(",", Array.ConvertAll(imageIndexes, i => i.ToString()));
			lock (s_composites)
			{
				int index;
				if (s_composites.TryGetValue(key, out index)) return index;
				ImageList list = GlobalImageListManager.ImageList;
				Bitmap bitmap = new Bitmap(list.ImageSize.Width, list.ImageSize.Height);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					for (int layer = 0; layer < imageIndexes.Length; layer++)
					{
						int imageIndex = imageIndexes[layer];
						if (imageIndex < 0 || imageIndex >= list.Images.Count) continue;
						bool grey = mode == EnumBWConversionMode.BWNormal || mode == EnumBWConversionMode.BWM_Dimmed
							|| (mode == EnumBWConversionMode.DesaturateBackground && layer == 0);
						Rectangle r = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
						if (!grey)
						{
							g.DrawImage(list.Images[imageIndex], r);
							continue;
						}
						float dim = mode == EnumBWConversionMode.BWM_Dimmed ? 0.5f : 0f;
						var matrix = new System.Drawing.Imaging.ColorMatrix(new float[][]
						{
							new float[] { 0.3f * (1 - dim), 0.3f * (1 - dim), 0.3f * (1 - dim), 0, 0 },
							new float[] { 0.59f * (1 - dim), 0.59f * (1 - dim), 0.59f * (1 - dim), 0, 0 },
							new float[] { 0.11f * (1 - dim), 0.11f * (1 - dim), 0.11f * (1 - dim), 0, 0 },
							new float[] { 0, 0, 0, 1, 0 },
							new float[] { dim, dim, dim, 0, 1 },
						});
						using (var attributes = new System.Drawing.Imaging.ImageAttributes())
						{
							attributes.SetColorMatrix(matrix);
							Image img = list.Images[imageIndex];
							g.DrawImage(img, r, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attributes);
						}
					}
				}
				list.Images.Add(key, bitmap);
				index = list.Images.Count - 1;
				s_composites[key] = index;
				return index;
			}
		}
	}
}

namespace Quest.Toad.Controls
{
	/// <summary>Colours the host's controls use.</summary>
	public static class GraphicsUtils
	{
		/// <summary>The background of a window-like area: the window colour when enabled, the control colour when not.</summary>
		public static System.Drawing.Color GetWindowColor(bool enabled)
		{
			return enabled ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Control;
		}
	}
}
