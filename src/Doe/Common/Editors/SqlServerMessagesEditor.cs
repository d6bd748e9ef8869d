/*
 * Opens a modal dialog for choosing a message number for a value held as EditorData. When the
 * dialog closes with OK it returns a new EditorData holding the chosen number. The input value is
 * returned as is when it is not EditorData, has no connection, has BanEdit set, or the dialog is
 * cancelled.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Alerts;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    public sealed class SqlServerMessagesEditor : UITypeEditor
    {

        /// <summary>
        /// Overridden method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object retVal = value;

            SlqServerMessagesDialog sqlMessageDialog = null;

            try
            {
                EditorData editData = value as EditorData;
                if (editData == null)
                {
                    return value;
                }

                if (editData.Connection == null)
                {
                    return value;
                }

                if (editData.BanEdit == true)
                {
                    return value;
                }

                // ObjectValue must be a string or null here, because it is cast to seed the dialog
                // with the current number.
                sqlMessageDialog = new SlqServerMessagesDialog(editData.Connection, (string)editData.ObjectValue);
                if (sqlMessageDialog.ShowDialog() == DialogResult.OK)
                {
                    retVal = new EditorData(sqlMessageDialog.MessageNumber) { ObjectValue = sqlMessageDialog.MessageNumber };
                }
            }
            finally
            {
                // Disposes the dialog on every exit path, including exceptions thrown while it is
                // shown; early returns leave it null, so nothing is disposed then.
                if (sqlMessageDialog != null)
                {
                    sqlMessageDialog.Dispose();
                }
            }

            return retVal;

        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

    }
}
