/*
 * Lets a property grid pick a data type from a drop-down: the value is wrapped in EditorData with
 * every available type, shown by DropDownEditor, and replaced only on OK.
 */
namespace Quest.Toad.SqlServer.Doe.Common.DataTypes
{
    #region

    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Doe.Common.Editors;

    #endregion

    public sealed class DataTypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            DataTypeClass2 dtv = value as DataTypeClass2;
            if (dtv == null)
            {
                // Values that are not DataTypeClass2 pass through unedited.
                return value;
            }
            
            // Starts as the original value, so a cancel or an error returns it unchanged.
            var drv = dtv;


            try
            {
                var data = new EditorData(dtv.DataTypeStrBrowsable);
                data.ValuesList = dtv.GetAllTypesList();
                data.ObjectValue = dtv;

                var ed = new DropDownEditor<EditorData>();
                var dataReturned = (EditorData)ed.EditValue(context, provider, data);

                if (ed.DialogResult == DialogResult.OK)
                {
                   drv = (DataTypeClass2)dataReturned.ObjectValue;
                }
            }
            catch (Exception ex)
            {
                // Reports the error, then falls through to return the original value.
                NotificationManager.Exception(this, ex, true);
            }

            return drv;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Makes the grid show a drop-down arrow rather than a dialog button.
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
