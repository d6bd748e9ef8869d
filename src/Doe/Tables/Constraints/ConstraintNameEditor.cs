using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using System.Reflection;

using Quest.Toad.SqlServer.Doe.Common.Editors;

using EditorData = Quest.Toad.SqlServer.Doe.Common.Editors.EditorData;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints {
	/// <summary>
	/// A UI TypeEditor for the Constraint Name.
	/// </summary>
	public sealed class ConstraintNameEditor : UITypeEditor {
		/// <summary>
		/// Invoked by the <see cref="PropertyGrid"/>
		/// control to edit the value of the
		/// specified object using the editor style
		/// indicated by <see cref="GetEditStyle"/>.
		/// </summary>
		/// <param name="context">
		/// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that represents the context in which the control is used.
		/// </param>
		/// <param name="provider">
		/// An <see cref="System.IServiceProvider"/> that represents the service provider in which the control is being used.
		/// </param>
		/// <param name="value">
		/// The <see cref="object"/> that represents the value of the constraint to edit.
		/// </param>
		/// <returns>
		/// A <see cref="object"/> that represents the new value of the constraint.
		/// </returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			string strSugn = "";

			// The suggested name is found by reflection on the edited instance, so any object with
			// a ConstraintNameSuggested property works; if none exists the suggestion stays empty.
			PropertyInfo[] pi =  context.Instance.GetType().GetProperties();
			foreach (PropertyInfo info in pi) {
				if (info.Name == "ConstraintNameSuggested") {
					// A property that exists but returns null throws here, since ToString is
					// called on the result.
					strSugn = (info.GetValue(context.Instance, null)).ToString();
					break;
				}
			}
			string strValue = "";
			if (value != null) {
				strValue = value.ToString();
			}
			// With neither a current name nor a suggestion there is nothing to offer, so the
			// drop-down is skipped and the value comes back unchanged.
			if (string.IsNullOrEmpty(strValue) && string.IsNullOrEmpty(strSugn)) {
				return value;
			}

			EditorData data = new EditorData(strValue);
			data.ValuesList = new ArrayList();
			// The list holds at most the one suggested name; an empty suggestion leaves it empty
			// while the current name still shows.
			if (!string.IsNullOrEmpty(strSugn)) { data.ValuesList.Add(strSugn); }
			// The suggestion, not the current name, is preselected, so confirming without changing
			// anything replaces the name with the suggestion.
			data.ObjectValue = strSugn;

			DropDownEditor<EditorData> editor = new DropDownEditor<EditorData>();
			EditorData editorData = (EditorData) editor.EditValue(context, provider, data);

			// Any result other than OK, such as closing the drop-down, keeps the original value.
			if (editor.DialogResult == System.Windows.Forms.DialogResult.OK) {
				return editorData.ObjectValue;
			}

			return value;
		}

		/// <summary>
		/// Gets the editor style used by the <see cref="IEditManager.EditValue"/>
		/// method.
		/// </summary>
		/// <param name="context">
		/// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that represents the context in which the control is used.
		/// </param>
		/// <returns>
		/// A <see cref="System.Drawing.Design.UITypeEditorEditStyle"/> value that indicates the
		/// style of editor used by <see cref="IEditManager.EditValue"/>. If the UITypeEditor does not
		/// support this object, UITypeEditor will return <paramref name="UITypeEditorEditStyle.None"/>
		/// by default.
		/// </returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
