/*
 * Supplies the modal editor for ColumnProperties2 collections by taking the base form and
 * relabelling it with a localized title and localized list and property captions from
 * Global.GetString, then turning on the up/down buttons so columns can be reordered.
 */
using Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
	/// <summary>
	///  Column properties collection editor.
	/// </summary>
	internal sealed class ColumnPropertiesCollectionEditor: DoeCollectionEditor<ColumnProperties2>
	{
		/// <summary>
		///  Creates a new editor form.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns></returns>
		protected override DoeCollectionEditorForm CreateForm(ITypeDescriptorContext context)
		{
		    DoeCollectionEditorForm tmpForm = base.CreateForm(context);
		    ((Control)tmpForm).Text = Global.GetString(typeof(ColumnPropertiesCollectionEditor), "Column Editor");
		    tmpForm.SetMembersListText(Global.GetString(typeof(ColumnPropertiesCollectionEditor), "Columns:"));
		    tmpForm.SetPropertiesText(Global.GetString(typeof(ColumnPropertiesCollectionEditor), "Properties:"));
            // Enabled here only; the base CreateForm leaves this setting alone.
            tmpForm.ShowUpDownButtons = true;
		    return tmpForm;
		}
	}
}
