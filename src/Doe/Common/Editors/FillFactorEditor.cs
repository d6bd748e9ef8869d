/*
 * Offers a drop-down of fill-factor choices in a property grid. It reads the edited object's
 * ActionType property and the property's FillFactorEditorAttribute bounds. It builds one
 * EditorData entry per allowed EnumFillfactorBrief value and preselects the entry whose localized
 * name matches the current value. It hands the list to DropDownEditor and returns the chosen
 * entry's string, or the original value if the drop-down is cancelled.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Design;
	using System.Windows.Forms;

	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Doe.Utils;
	using Quest.Toad.Util;

	/// <summary>
	/// Fill factor editor for doe grid.
	/// </summary>
	public sealed class FillFactorEditor : UITypeEditor
	{
		/// <summary>
		/// Gets editor value.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="provider"> Service provider.</param>
		/// <param name="value">Current value.</param>
		/// <returns>Editor value.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			object currentValue = null;
			// Rebuild is kept when the instance has no ActionType property or its value is not an
			// EnumActionType.
			EnumActionType type = EnumActionType.Rebuild;
			foreach (System.Reflection.PropertyInfo prop in context.Instance.GetType().GetProperties())
			{	    
				// The name match ignores case and surrounding whitespace, and the loop stops at
				// the first matching property.
				if (prop.Name.Trim().ToUpper() == "ACTIONTYPE")
				{
					currentValue = prop.GetValue(context.Instance, null);                    
					if (currentValue is EnumActionType)
					{
						type = (EnumActionType)currentValue;
					}
					break;
				}
			}

			FillFactorEditorAttribute attribute = null;
			// If several FillFactorEditorAttribute instances are present, the last one in the
			// collection wins.
			foreach (Attribute attr in context.PropertyDescriptor.Attributes)
			{
				if (attr is FillFactorEditorAttribute)
				{
					attribute = attr as FillFactorEditorAttribute;
				}
			}

				EditorData currentEditorData = null;

				EditorData allValue = new EditorData();
				allValue.ValuesList = new ArrayList();

				foreach (EnumFillfactorBrief val in Enum.GetValues(typeof(EnumFillfactorBrief)))
				{
					// Bounds are inclusive and compared as integers; with no attribute, every enum
					// value is listed.
					if (attribute == null || ((int)val >= (int)attribute.MinValue && (int)val <= (int)attribute.MaxValue))
					{
					string name = DoeUtils.GetGlobalizedName(val);
					EditorData subEditorData = new EditorData(name);
					subEditorData.ObjectValue = val;
					subEditorData.ToStringValue = name;
					allValue.ValuesList.Add(subEditorData);

						// Matching is by localized display name against the current value's string
						// form, so a value stored in another language or format selects nothing.
						if (name == value.ToString())
						{
							currentEditorData = subEditorData;
						}
					}
				}

				// With no match, the drop-down opens without a preselected entry.
				if (currentEditorData != null)
				{
					allValue.ToStringValue = currentEditorData.ToString();
					allValue.ObjectValue = currentEditorData;
				}

				DropDownEditor<EditorData> dropDownEditor = new DropDownEditor<EditorData>();
				EditorData result = dropDownEditor.EditValue(context, provider, allValue) as EditorData;
				if (dropDownEditor.DialogResult == DialogResult.OK && result != null)
				{
					// The chosen entry's string form is returned rather than the enum value, so
					// the property receives text.
					return result.ToString();
				}
				else
				{
					return value;
				}
			}

		/// <summary>
		/// Gets edit style.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns>Drop-down edit style.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
