// Stand-in for DevExpress.LookAndFeel: the look-and-feel settings of controls.
using System;
using System.Drawing;

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

	/// <summary>Look-and-feel settings; a control's settings follow the default ones unless told otherwise.</summary>
	public class UserLookAndFeel
	{
		static readonly UserLookAndFeel defaultLookAndFeel = new UserLookAndFeel(null);
		LookAndFeelStyle style = LookAndFeelStyle.Skin;
		bool useDefault = true;
		string skinName = "";
		public UserLookAndFeel(object owner) { Owner = owner; }
		public static UserLookAndFeel Default { get { return defaultLookAndFeel; } }
		public object Owner { get; }
		public event EventHandler StyleChanged;
		public LookAndFeelStyle Style { get { return style; } set { if (style != value) { style = value; useDefault = false; OnStyleChanged(); } } }
		public bool UseDefaultLookAndFeel { get { return useDefault; } set { if (useDefault != value) { useDefault = value; OnStyleChanged(); } } }
		/// <summary>The settings in force: the default ones when UseDefaultLookAndFeel is set.</summary>
		public UserLookAndFeel ActiveLookAndFeel { get { return useDefault && this != defaultLookAndFeel ? defaultLookAndFeel : this; } }
		protected void OnStyleChanged() { StyleChanged?.Invoke(this, EventArgs.Empty); }
	}

	/// <summary>Colour helpers for a look and feel.</summary>
	public static class LookAndFeelHelper
	{
		public static Color GetSystemColor(UserLookAndFeel lookAndFeel, Color color) { return color; }
	}
}
