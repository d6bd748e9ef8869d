// Stand-in for DevExpress.XtraEditors.Mask: input mask settings of a text editor.
using System;

namespace DevExpress.XtraEditors.Mask
{
	public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

	/// <summary>The mask of a text editor; a RegEx or Numeric mask is checked when the editor validates.</summary>
	public class MaskProperties
	{
		public event EventHandler AfterChange;
		MaskType maskType;
		string editMask = "";
		public MaskType MaskType { get { return maskType; } set { maskType = value; AfterChange?.Invoke(this, EventArgs.Empty); } }
		public string EditMask { get { return editMask; } set { editMask = value ?? ""; AfterChange?.Invoke(this, EventArgs.Empty); } }
		public bool UseMaskAsDisplayFormat { get; set; }
		public bool IgnoreMaskBlank { get; set; } = true;
		/// <summary>True when the text fits the mask (always for mask kinds not checked here).</summary>
		public bool IsMatch(string text)
		{
			text = text ?? "";
			if (IgnoreMaskBlank && text.Length == 0) return true;
			switch (maskType)
			{
				case MaskType.RegEx:
				case MaskType.Regular:
					return editMask.Length == 0 || System.Text.RegularExpressions.Regex.IsMatch(text, "^(?:" + editMask + ")$");
				case MaskType.Numeric:
					decimal d;
					return decimal.TryParse(text, out d);
				default:
					return true;
			}
		}
	}
}
