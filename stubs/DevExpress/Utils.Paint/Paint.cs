// Stand-in for DevExpress.Utils.Paint: the shared painter.
using System.Drawing;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils.Paint
{
	/// <summary>Painter helpers.</summary>
	public class XPaint
	{
		static readonly XPaint graphics = new XPaint();
		public static XPaint Graphics { get { return graphics; } }
		/// <summary>Draws the image with the given index from an image list into the rectangle.</summary>
		public virtual void DrawImage(GraphicsInfoArgs info, object images, int imageIndex, Rectangle bounds, bool enabled)
		{
			var img = ImageCollection.GetImageListImage(images, imageIndex);
			if (img == null) return;
			if (enabled) info.Graphics.DrawImage(img, bounds);
			else System.Windows.Forms.ControlPaint.DrawImageDisabled(info.Graphics, img, bounds.X, bounds.Y, System.Drawing.Color.Transparent);
		}
	}
}
