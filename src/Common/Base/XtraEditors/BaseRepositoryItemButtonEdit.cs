/*
 * Registers the inline-editor invoke shortcut in global scope on each button-edit repository item
 * of this class once it has loaded, but not while it is in the designer.
 */
using DevExpress.XtraEditors.Repository;
using Quest.Toad.SqlServer.Doe.Common.Shortcuts;

namespace Quest.Toad.SqlServer.Common.Base.XtraEditors
{
    public class BaseRepositoryItemButtonEdit : RepositoryItemButtonEdit
    {
        protected override void OnLoaded()
        {
            base.OnLoaded();
            if (!DesignMode)
            {
                Quest.Toad.SqlServer.Doe.Common.Shortcuts.InlineEditorsShortcutsHelper.SetShortcut(this, Quest.Toad.SqlServer.Doe.Common.Shortcuts.InlineEditorsShortcutsHelper.InvokeEditor, Toad.Shortcuts.Scope.Global);
            }
        }
    }
}
