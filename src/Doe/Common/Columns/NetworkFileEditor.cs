/*
 * A modal property-grid editor that lets the user pick a path through a browse dialog bound to the
 * value's connection. The value must be an EditorData with a connection and editing allowed, or it
 * comes back unchanged. The dialog kind comes from a FileSystemBrowseEditorAttribute on the edited
 * property and defaults to a folder browser. A confirmed choice is wrapped in a new EditorData
 * whose ObjectValue is the chosen path.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
    public sealed class NetworkFileEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            object result = value;
            var data = value as EditorData;
            if (data == null) return value;
            if (data.Connection == null) return value;
            if (data.BanEdit) return value;

            FileSystemBrowseEditorAttribute atr = null;
            // If the property carries more than one matching attribute, the last one found is
            // used.
            foreach (Attribute attr in context.PropertyDescriptor.Attributes)
                if (attr is FileSystemBrowseEditorAttribute) atr = attr as FileSystemBrowseEditorAttribute;

            using (AdvBrowseDialog dlg = new AdvBrowseDialog((atr != null) ? atr.DialogType : EnumBrowseType.Folder, null, data.Connection, true, false, false, false))
            {
                // The cast needs ObjectValue to be a string or null; any other type throws here.
                dlg.SelectedPath = (string)data.ObjectValue;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    result = new EditorData(dlg.SelectedPath) { ObjectValue = dlg.SelectedPath };
                }
             }
            return result;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
