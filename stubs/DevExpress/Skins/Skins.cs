// Stand-in for DevExpress.Skins: the named colours of the current skin.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
	/// <summary>A skin: its named colours, taken from the system colours.</summary>
	public class Skin
	{
		public SkinColors Colors { get; } = new SkinColors();
	}

	/// <summary>Named colours of a skin.</summary>
	public class SkinColors
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>
		{
			{ "Control", SystemColors.Control },
			{ "ControlText", SystemColors.ControlText },
			{ "Window", SystemColors.Window },
			{ "WindowText", SystemColors.WindowText },
			{ "Highlight", SystemColors.Highlight },
			{ "HighlightText", SystemColors.HighlightText },
			{ "HighlightAlternate", SystemColors.HotTrack },
			{ "DisabledText", SystemColors.GrayText },
			{ "Info", SystemColors.Info },
			{ "InfoText", SystemColors.InfoText },
		};
		public Color this[string name]
		{
			get { Color c; return colors.TryGetValue(name, out c) ? c : Color.Empty; }
			set { colors[name] = value; }
		}
	}

	/// <summary>The common skin of a look and feel.</summary>
	public static class CommonSkins
	{
		static readonly Skin skin = new Skin();
		public static Skin GetSkin(UserLookAndFeel lookAndFeel) { return skin; }
	}
}
