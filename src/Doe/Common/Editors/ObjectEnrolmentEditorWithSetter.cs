/*
 * Edits an EditorData value in a property grid through a modal ObjectEnrolmentForm. EditValue
 * gives the form copies of the available values and of the current selection. On OK it wraps the
 * form's result in a new EditorData, writes it through the property descriptor and returns it.
 * GetEditStyle reports Modal, so the grid offers a button that calls EditValue.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Resources;
using System.Collections;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    public sealed class ObjectEnrolmentEditorWithSetter : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object newValue = value;
            EditorData objValues = value as EditorData;
            // With nothing to pick from, no dialog opens and the incoming value is returned
            // unchanged.
            if (objValues == null || objValues.ValuesList == null || objValues.ValuesList.Count < 1)
                return value;

            ObjectEnrolmentForm form = null;
            try
            {
                ArrayList values = objValues.ValuesList;
                ArrayList objArr = objValues.ObjectValue as ArrayList;
                if (objArr == null)
                    objArr = new ArrayList();
                // Cloning means a cancelled dialog leaves the stored lists as they were; a missing
                // selection starts as an empty list.
                form = new ObjectEnrolmentForm((ArrayList)values.Clone(), (ArrayList)objArr.Clone());
                form.CommonTitle = objValues.CommonTitle;
                form.Title1 = objValues.Title1;
                form.Title2 = objValues.Title2;
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    EditorData ed = new EditorData(form.ResultString);
                    ed.ObjectValue = form.ResultArray;
                    ed.ValuesList = values;
                    context.PropertyDescriptor.SetValue(context.Instance, ed);
                    newValue = ed;
                }
            }
            catch(Exception ex)
            {
                // On failure newValue still holds the incoming value, so that is what the caller
                // gets back.
                NotificationManager.Exception(this, ex, true);
            }
            finally
            {
                if (form != null)
                    form.Dispose();
            }

            return newValue;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
