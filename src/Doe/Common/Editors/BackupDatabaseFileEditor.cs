/*
 * Supplies a modal property-grid editor that chooses a backup path through a browse dialog listing
 * the backup devices of the edited object. It returns the chosen path on OK and the unchanged
 * value on any other result.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.BackupDatabase;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    public sealed class BackupDatabaseFileEditor : UITypeEditor
    {
        #region Methods

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            Object returned = value;
            AdvBrowseDialog dlgBrowse = null;

            try
            {
                // context.Instance is cast to BackupDatabaseMediaSelectProperties, so this editor
                // works only on properties of that type; its device list feeds the dialog.
                dlgBrowse = new AdvBrowseDialog(EnumBrowseType.BackupDatabase, ((BackupDatabaseMediaSelectProperties)context.Instance).ListBackupDevices, null, true, false, false, false);
                dlgBrowse.SelectedPath = (string)value;

                if (dlgBrowse.ShowDialog() == DialogResult.OK)
                {
                    returned = dlgBrowse.SelectedPath;
                }
            }
            finally
            {
                // The finally block disposes the dialog even when construction or ShowDialog
                // throws.
                if (dlgBrowse != null)
                {
                    dlgBrowse.Dispose();
                }
            }

            return returned;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        } 

        #endregion Methods
    }
}
