/*
 * Builds the editor form for key and index properties by taking the form created by the base
 * collection editor. It gives that form localized title, list and property captions, and turns off
 * its up/down buttons before returning it.
 */
using System;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
	/// <summary>
	/// A collection editor for key property collection.
	/// </summary>
	public sealed class KeyPropertiesCollectionEditor : DoeCollectionEditor<KeyProperties>
	{
		/// <summary>
		/// Creates an editor form.
		/// </summary>
		protected override DoeCollectionEditorForm CreateForm(System.ComponentModel.ITypeDescriptorContext	context)
		{
			DoeCollectionEditorForm editorForm = base.CreateForm(context);

			editorForm.Text = Global.GetString(typeof(KeyPropertiesCollectionEditor), "Key/Index Editor");
			editorForm.SetMembersListText(Global.GetString(typeof(KeyPropertiesCollectionEditor), "Keys/Indexes:"));
			editorForm.SetPropertiesText(Global.GetString(typeof(KeyPropertiesCollectionEditor), "Properties:"));
			editorForm.ShowUpDownButtons = false;

			return editorForm;
		}
	}
}
