/*
 * Property-grid drop-down editor that reads the edited instance's ConstraintNameSuggested property
 * by reflection, offers it as the only list entry in a DropDownEditor, and returns the edited
 * value only when the drop-down closes with OK.
 */
namespace Quest.Toad.SqlServer.Doe.Tables
{
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Reflection;
    using System.Windows.Forms;
    using Quest.Toad.SqlServer.Doe.Common.Editors;
    using System;

    public sealed class TableColumnEnrolmentEditor : UITypeEditor
    {
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string constraintName = "";
            // The property is matched by name; if the instance has none, constraintName stays
            // empty.
            PropertyInfo[] properties = context.Instance.GetType().GetProperties();
            foreach (PropertyInfo prop in properties)
            {
                if (prop.Name == "ConstraintNameSuggested")
                {
                    constraintName = prop.GetValue(context.Instance, null).ToString();
                    break;
                }
            }

            string valueString = "";
            if (value != null)
            {
                valueString = value.ToString();
            }
            // With neither a current value nor a suggestion there is nothing to show, so the
            // drop-down is skipped.
            if (string.IsNullOrEmpty(valueString) && string.IsNullOrEmpty(constraintName))
            {
                return value;
            }
            var dropdowneditor = new EditorData(valueString);
            dropdowneditor.ValuesList = new System.Collections.ArrayList();
            if (!string.IsNullOrEmpty(constraintName))
            {
                dropdowneditor.ValuesList.Add(constraintName);
            }
            // ObjectValue is seeded with the suggestion, not with valueString.
            dropdowneditor.ObjectValue = constraintName;

            var editorForm = new DropDownEditor<EditorData>();
            var newValue = (EditorData)editorForm.EditValue(context, provider, dropdowneditor);

            // Any other result, such as a cancelled drop-down, keeps the original value.
            if (editorForm.DialogResult == DialogResult.OK)
            {
                return newValue.ObjectValue;
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }

}
