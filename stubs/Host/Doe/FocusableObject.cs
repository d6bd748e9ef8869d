// Stand-in for the host IDE's focus contract of editor pages: which control of a page takes the focus.
using System.Windows.Forms;

namespace Quest.Toad.Doe
{
	/// <summary>A control of an editor page that says which of its controls should take the focus.</summary>
	public interface IFocusableObject
	{
		bool CanGiveFocus { get; set; }
		Control ControlToFocus { get; set; }
	}
}
