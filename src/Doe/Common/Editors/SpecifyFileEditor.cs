/*
 * A modal property-grid editor that asks, through a standard save dialog, for the file a script is
 * saved to. The current value's string form seeds the dialog when that file exists. The title
 * depends on whether the edited object is a data-script or a DDL-script options instance. A
 * confirmed choice replaces the value with the chosen path as a string, while cancelling returns
 * the original value. The dialog is disposed in a finally block even if setup throws.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using System.IO;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.GenerateDataScript;
using Quest.Toad.SqlServer.Doe.GenerateDDLScript;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    public sealed class SpecifyFileEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            object result = value;
            // A null value leaves this empty, so File.Exists is false and the dialog opens with no
            // preset folder or name.
            var file = string.Empty;
            if (value != null)
            {
                file = value.ToString();
            }

            SaveFileDialog dlg = null;
            try
            {
                DataScriptOptions dataScriptEditor = context.Instance as DataScriptOptions;
                DDLScriptOptions ddlScriptEditor = context.Instance as DDLScriptOptions;
                var title = Global.GetString(typeof(SpecifyFileEditor), "Specify file");

                // When the instance is neither options type, the generic "Specify file" title
                // stays.
                if (dataScriptEditor != null)
                {
                    title = Global.GetString(typeof(SpecifyFileEditor), "Specify a file to save the data script");
                }

                if (ddlScriptEditor != null)
                {
                    title = Global.GetString(typeof(SpecifyFileEditor), "Specify a file to save the DDL script");
                }
                dlg = new SaveFileDialog();
                // Only an existing file seeds the folder. A path to a file not yet created is
                // ignored, so the dialog opens at its default location.
                if (File.Exists(file))
                {
                    dlg.InitialDirectory = Path.GetDirectoryName (file);
                }

                dlg.Title = title;
                // Both checks are off so that a new file can be named in any folder. With
                // AddExtension on, typing "report" yields "report.sql".
                dlg.CheckFileExists = false;
                dlg.CheckPathExists = false;
                dlg.AddExtension = true;
                dlg.DefaultExt = "sql";
                dlg.SupportMultiDottedExtensions = true;
                dlg.Filter = "Sql files (*.sql)|*.sql|All files|*.*";
                if (File.Exists(file))
                {
                    dlg.FileName = Path.GetFileName(file);
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    result = dlg.FileName;
                }
            }
            finally
            {
                if (dlg != null)
                {
                    dlg.Dispose();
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
