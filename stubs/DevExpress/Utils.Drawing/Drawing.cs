// Stand-in for DevExpress.Utils.Drawing: a graphics cache and paint arguments.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
	public enum ProgressAnimationMode { Default, Cycle, PingPong }

	[Flags]
	public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

	/// <summary>Wraps a Graphics and caches brushes and fonts made for it.</summary>
	public class GraphicsCache : IDisposable
	{
		readonly Dictionary<Color, SolidBrush> brushes = new Dictionary<Color, SolidBrush>();
		readonly Dictionary<Tuple<Font, FontStyle>, Font> fonts = new Dictionary<Tuple<Font, FontStyle>, Font>();
		public GraphicsCache(Graphics g) { Graphics = g; }
		public GraphicsCache(System.Windows.Forms.PaintEventArgs e) { Graphics = e.Graphics; }
		public Graphics Graphics { get; }
		public Brush GetSolidBrush(Color color)
		{
			SolidBrush b;
			if (!brushes.TryGetValue(color, out b)) brushes[color] = b = new SolidBrush(color);
			return b;
		}
		public Font GetFont(Font font, FontStyle style)
		{
			if (font.Style == style) return font;
			var key = Tuple.Create(font, style);
			Font f;
			if (!fonts.TryGetValue(key, out f)) fonts[key] = f = new Font(font, style);
			return f;
		}
		public void Dispose()
		{
			foreach (var b in brushes.Values) b.Dispose();
			foreach (var f in fonts.Values) f.Dispose();
			brushes.Clear(); fonts.Clear();
		}
	}

	/// <summary>Paint arguments: a cache and the bounds to paint.</summary>
	public class GraphicsInfoArgs
	{
		public GraphicsInfoArgs(GraphicsCache cache, Rectangle bounds) { Cache = cache; Bounds = bounds; }
		public GraphicsCache Cache { get; }
		public Graphics Graphics { get { return Cache.Graphics; } }
		public Rectangle Bounds { get; set; }
	}
}
