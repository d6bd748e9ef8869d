/*
 * Property-grid drop-down for a FileTable constraint name that offers a single choice, the name
 * FileTableProperties suggests for the property being edited, and returns the picked value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using System.Collections;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
  public sealed class FileTableConstraintNameEditor : UITypeEditor
  {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      FileTableProperties fileTableProperties = context.Instance as FileTableProperties;
      if (fileTableProperties == null)
        return value;
      // The property's own name selects which constraint the suggestion is for; an empty or null
      // suggestion leaves the list empty.
      string suggested = fileTableProperties.GetSuggestedConstraintName(context.PropertyDescriptor.Name);
      var editorData = new EditorData(suggested);
      editorData.ValuesList = new ArrayList();
      if (!string.IsNullOrEmpty(suggested))
        editorData.ValuesList.Add(suggested);
      editorData.ObjectValue = suggested;
      var dropDownEditor = new DropDownEditor<EditorData>();
      EditorData editorResult = (EditorData)dropDownEditor.EditValue(context, provider, editorData);
      // On OK the inner ObjectValue is returned rather than the EditorData wrapper; any other
      // result keeps the old value.
      if (dropDownEditor.DialogResult == DialogResult.OK)
        return editorResult.ObjectValue;
      return value;
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }
  }
}
