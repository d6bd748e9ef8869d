/*
 * Specializes the shared collection editor for check constraints: it takes the form built by the
 * base editor, replaces its title and its list and properties captions with localized texts, and
 * turns off the up/down buttons before returning it.
 */
using System.Windows.Forms;

using System.ComponentModel;

using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor;

namespace Quest.Toad.SqlServer.Doe.Common.CheckConstraints
{
	sealed internal class CheckConstraintCollectionEditor : DoeCollectionEditor<CheckConstraint>
	{
		/// <summary>
		/// Creates the check constraints editor form
		/// </summary>
		/// <param name="context">type descriptor context</param>
		protected override DoeCollectionEditorForm CreateForm(ITypeDescriptorContext context)
		{
			DoeCollectionEditorForm form = base.CreateForm(context);
			form.Text = Global.GetString(typeof(CheckConstraintCollectionEditor), "Check Constraints Editor");
			form.SetMembersListText(Global.GetString(typeof(CheckConstraintCollectionEditor), "Check constraints:"));
			form.SetPropertiesText(Global.GetString(typeof(CheckConstraintCollectionEditor), "Properties:"));
			// Set after the captions; the form is otherwise unchanged from what base.CreateForm
			// built.
			form.ShowUpDownButtons = false;
			return form;
		}
	}
}
