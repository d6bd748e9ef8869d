/*
 * Configures the shared collection editor for key columns. It takes the base editor form, replaces
 * its title, list caption and properties caption with localized text, and turns on the up/down
 * buttons so columns can be reordered.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    /// <summary>
    /// Summary description for KeyColumnPropertiesCollectionEditor.
    /// </summary>
    internal sealed class KeyColumnPropertiesCollectionEditor : DoeCollectionEditor<KeyColumn>
    {
        /// <summary>
        /// The base form is built first, so only the captions and the button flag differ from the
        /// generic editor.
        /// </summary>
        protected override DoeCollectionEditorForm CreateForm(ITypeDescriptorContext context)
        {
            DoeCollectionEditorForm form = base.CreateForm(context);

            form.Text = Global.GetString(typeof(KeyColumnPropertiesCollectionEditor), "Key Columns Editor");
            form.SetMembersListText(Global.GetString(typeof(KeyColumnPropertiesCollectionEditor), "Key columns:"));
            form.SetPropertiesText(Global.GetString(typeof(KeyColumnPropertiesCollectionEditor), "Properties:"));

            form.ShowUpDownButtons = true;
            return form;
        }
    }
}
