// Stand-in for DevExpress.Accessibility: accessibility objects named when editors are registered.
namespace DevExpress.Accessibility
{
	/// <summary>Accessibility object of a control.</summary>
	public class BaseAccessible { }
	/// <summary>Accessibility object of a popup editor.</summary>
	public class PopupEditAccessible : BaseAccessible { }
}
