// Stand-in for DevExpress.Utils.Menu: the menu manager an editor uses for its context menus.
namespace DevExpress.Utils.Menu
{
	/// <summary>Something that shows menus for editors (a bar manager).</summary>
	public interface IDXMenuManager { }
}
