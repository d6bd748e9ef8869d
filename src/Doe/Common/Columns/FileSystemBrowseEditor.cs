/*
 * Opens a modal dialog that browses the server's file system through the EditorData's connection,
 * so a property grid cell can pick a path. EditValue declines to open for values that aren't
 * EditorData, that lack a connection or that are marked BanEdit. It reads the browse kind from an
 * attribute on the edited property and wraps the chosen path in a new EditorData.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Editors;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
    public sealed class FileSystemBrowseEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Each guard below hands back the incoming value untouched, so the cell keeps its
            // current content.
            EditorData ed = value as EditorData;
            if (ed == null)
            {
                return value;
            }
            if (ed.Connection == null)
            {
                return value;
            }
            if (ed.BanEdit)
            {
                return value;
            }

            FileSystemBrowseEditorAttribute a = null;
            // The loop doesn't stop at a match, so when several FileSystemBrowseEditorAttribute
            // instances are present the last one wins. Both context and its PropertyDescriptor
            // must be non-null here.
            foreach (System.Attribute b in context.PropertyDescriptor.Attributes)
            {

                if(b is FileSystemBrowseEditorAttribute) a= b as FileSystemBrowseEditorAttribute;

            }

            object ret = value;
            // Without the attribute the dialog browses in HDD mode. FoldersOnly also switches on
            // two of the dialog's constructor flags.
            EnumBrowseType type = a == null ? EnumBrowseType.HDD : a.DialogType;
            using (AdvBrowseDialog _databaseFilesDialog = 
                new AdvBrowseDialog(type, null, ed.Connection, true, type == EnumBrowseType.FoldersOnly, type == EnumBrowseType.FoldersOnly, false))
            {
                // The cast needs ObjectValue to be a string or null; anything else throws before
                // the dialog opens.
                _databaseFilesDialog.SelectedPath = (string)ed.ObjectValue;

                // On cancel, ret stays the original value. On OK it is replaced by a fresh
                // EditorData holding the selected path.
                if (_databaseFilesDialog.ShowDialog() == DialogResult.OK)
                {
                    ret = new EditorData(_databaseFilesDialog.SelectedPath)
                    {
                        ObjectValue = _databaseFilesDialog.SelectedPath
                    };
                }
                return ret;
            }
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }

}
