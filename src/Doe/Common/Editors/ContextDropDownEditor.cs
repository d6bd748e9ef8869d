/*
 * Drop-down editor for a property grid. It asks the edited object for the allowed values of the
 * property, picks the list entry that matches the current value, shows the list and returns the
 * chosen entry's ObjectValue. When no usable list is supplied, the current value alone becomes a
 * one-item list.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.Util;

    public sealed class ContextDropDownEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            EditorData editorData = null;
            Object valueInt = value;

            // Only BaseGlobalizedObject instances supply a list. Any other instance goes straight
            // to the single-value path.
            if (context.Instance is Quest.Toad.SqlServer.Doe.Base.BaseGlobalizedObject)
            {
                editorData = ((Quest.Toad.SqlServer.Doe.Base.BaseGlobalizedObject)context.Instance).GetEditValuesList(context.PropertyDescriptor.Name);
            }

            // An ObjectValue supplied by the object overrides the incoming value as the current
            // value. It is captured here before an empty list could discard editorData.
            if (editorData != null && editorData.ObjectValue != null)
            {
                valueInt = editorData.ObjectValue;
            }

            if (editorData == null || editorData.ValuesList == null || editorData.ValuesList.Count < 1)
            {
                editorData = null;
            }

            // Nothing to show and nothing to match, so the property keeps its value without
            // opening the editor.
            if (valueInt == null && editorData == null)
            {
                return value;
            }

            if (editorData == null)
            {
                // For example, a current value of 5 with no list opens a drop-down holding just 5.
                editorData = new EditorData(valueInt.ToString());
                editorData.ObjectValue = valueInt;
                editorData.ValuesList = new ArrayList();
                editorData.ValuesList.Add(valueInt);
            }
            else if (valueInt == null)
            {
                // With no current value, the first list entry is preselected.
                editorData.ObjectValue = editorData.ValuesList[0];
            }
            else
            {
                editorData.ObjectValue = null;
                // Matching uses two passes over ToString text: exact first, then case-insensitive.
                // For value "abc" and list ["ABC","Abc"], the first pass fails and the second
                // picks "ABC", the earlier entry in list order.
                foreach (Object dataInt in editorData.ValuesList)
                {
                    if (String.Compare(dataInt.ToString(), valueInt.ToString()) == 0)
                    {
                        editorData.ObjectValue = dataInt;
                        break;
                    }
                }
                if (editorData.ObjectValue == null)
                {
                    foreach (Object dataInt in editorData.ValuesList)
                    {
                        if (String.Compare(dataInt.ToString(), valueInt.ToString(), true) == 0)
                        {
                            editorData.ObjectValue = dataInt;
                            break;
                        }
                    }
                }
                if (editorData.ObjectValue == null)
                {
                    // No entry matched, so the raw value is preselected even though it is not in
                    // the list.
                    editorData.ObjectValue = valueInt;
                }
            }

            DropDownEditor<EditorData> editor = new DropDownEditor<EditorData>();
            object newValue = editor.EditValue(context, provider, editorData);
            // Only OK with a non-null result changes the property. An EditorData result is
            // unwrapped to its ObjectValue, and any other result is returned as is. Cancel keeps
            // the original value.
            if (editor.DialogResult == DialogResult.OK && newValue != null)
            {
                EditorData currentItem = (newValue as EditorData);
                if (currentItem != null)
                {
                    return currentItem.ObjectValue;
                }
                return newValue;
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
