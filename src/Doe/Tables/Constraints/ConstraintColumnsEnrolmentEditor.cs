/*
 * Provides a modal property-grid editor that picks the columns enrolled in a constraint from an
 * EditorData value. It shows a DoubleGridForm built from the full list in ValuesList and the
 * current selection in ObjectValue. On OK it returns a new EditorData holding the form's result.
 * In every other case it returns the value it was given.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Collections;

using System.Windows.Forms;

using Quest.Toad.Notification;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Editors;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
    /// <summary>
    /// Collection editor that allows manage columns enrolment to Primary Key, Foreign Key Unique Key.
    /// Uses Common Double Grid Form.
    /// </summary>
    public sealed class ConstraintColumnsEnrolmentEditor : UITypeEditor
    {
        /// <summary>
        /// Anything that is not EditorData, or that has a null or empty ValuesList, is handed back
        /// untouched, so no dialog opens when there are no columns to choose from.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object result = value;
            EditorData editorData = value as EditorData;
            if (editorData == null || editorData.ValuesList == null || editorData.ValuesList.Count < 1)
            {
                return value;
            }

            DoubleGridForm doubleGridForm = null;

            try
            {
                System.Collections.ArrayList valuesList = editorData.ValuesList;
                // ObjectValue must be an ArrayList of the current selection; if it is anything
                // else the cast yields null and the original value is returned without a dialog.
                ArrayList libraryValues = editorData.ObjectValue as ArrayList;
                if (valuesList != null && libraryValues != null)
                {
                    Boolean acceptZeroRows = true;
                    // Foreign Key constraint requires at least one column:
                    ConstraintProperties constraintProperties = context.Instance as ConstraintProperties;
                    if (constraintProperties != null)
                    {
                        // Only a constraint whose type is FK makes the form refuse an empty
                        // selection; any other type, or an instance that is not
                        // ConstraintProperties, allows zero rows.
                        acceptZeroRows = (constraintProperties.ConstraintType != Doe.Common.Enums.EnumConstraintType.FK);
                    }

                    doubleGridForm = new DoubleGridForm(editorData.CommonTitle, editorData.Title1, editorData.Title2, valuesList, libraryValues, acceptZeroRows);

                    doubleGridForm.ShowDialog();
                    if (doubleGridForm.DialogResult == DialogResult.OK)
                    {
                        // A new EditorData is returned instead of changing the incoming one; it
                        // keeps the same ValuesList so the next edit offers the same choices.
                        result = new EditorData {ObjectValue = doubleGridForm.Result, ValuesList = valuesList};
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, and result still holds the incoming value, so
                // a failed edit leaves the property unchanged.
                NotificationManager.Exception(this, ex, true);
            }
            finally
            {
                if (doubleGridForm != null)
                {
                    doubleGridForm.Dispose();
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
