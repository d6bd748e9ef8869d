/*
 * Supplies the drop-down editor used to pick a column's data type in a property grid. EditValue
 * puts every type from GetAllTypesList into an EditorData and hands it to a DropDownEditor. It may
 * also add an extra xmlColumnSet_ entry, placed right after the xml_ entry. That happens when the
 * list lacks one, the server major version is 10 or higher and the connection is not Azure. The
 * chosen type is returned only when the drop-down closes with OK. On cancel, or after an exception
 * reported through NotificationManager, the incoming value comes back unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using Quest.Toad.Notification;


namespace Quest.Toad.SqlServer.Doe.Common.DataTypes
{
    public sealed class DataTypeTableColumnEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            DataTypeClass2 currentDataType;
            // Values that are not DataTypeClass2 are returned as they are, so the editor does
            // nothing for them.
            DataTypeClass2 currentDataTypeTmp = value as DataTypeClass2;
            if (currentDataTypeTmp == null)
            {
                return value;
            }
            else
            {
                currentDataType = currentDataTypeTmp;
            }

            // Starts as the incoming value, so a cancelled drop-down or a failure returns the same
            // object.
            DataTypeClass2 currentDataTypeNew = currentDataType;

            try
            {
                // Fill EditorData
                
                Quest.Toad.SqlServer.Doe.Common.Editors.EditorData editorData =
                    new Quest.Toad.SqlServer.Doe.Common.Editors.EditorData(currentDataType.DataTypeStrBrowsable);
                editorData.ValuesList = new ArrayList();
                ArrayList dataTypes = currentDataType.GetAllTypesList();
                // First pass only checks whether the list already offers xmlColumnSet_, so the
                // extra entry is never added a second time.
                bool xmlPresent = false;
                foreach (DataTypeClass2 item1 in dataTypes)
                {
                    if (item1.DataTypeStandardIndicator && item1.DataTypeStandard == Enums.EnumDataTypeStandard.xmlColumnSet_)
                    {
                        xmlPresent = true;
                        break;
                    }
                }
                foreach (object item in dataTypes)
                {
                    editorData.ValuesList.Add(item);

                    DataTypeClass2 currentDT = item as DataTypeClass2;
                    if (currentDT != null && currentDT.DataTypeStandardIndicator && 
                        !xmlPresent && currentDT.DataTypeStandard == Enums.EnumDataTypeStandard.xml_
                        && currentDataType.Connection.Version.Major >= 10 && !SqlServer.Common.Utils.IsAzure(currentDataType.Connection))
                    {
                        // The clone is made from the column's current type, not from the xml_
                        // item, and is then retyped to xmlColumnSet_. Adding it inside the loop
                        // places it directly after xml_.
                        DataTypeClass2 xmlColumnSet = (DataTypeClass2)currentDataType.Clone();
                        xmlColumnSet.DataTypeStandard = Enums.EnumDataTypeStandard.xmlColumnSet_;
                        xmlColumnSet.DataTypeStandardIndicator = true;
                        editorData.ValuesList.Add(xmlColumnSet);
                    }
                }
                // ObjectValue tells the drop-down which entry is currently selected.
                editorData.ObjectValue = currentDataType;

                // Run selector
                Editors.DropDownEditor<Quest.Toad.SqlServer.Doe.Common.Editors.EditorData> lov = new Editors.DropDownEditor<Quest.Toad.SqlServer.Doe.Common.Editors.EditorData>();
                Quest.Toad.SqlServer.Doe.Common.Editors.EditorData currentEditorData = (Quest.Toad.SqlServer.Doe.Common.Editors.EditorData)lov.EditValue(context, provider, editorData);

                // Process result
                if (lov.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // The drop-down's ObjectValue is read only on OK; any other result keeps
                    // currentDataTypeNew as the original value.
                    currentDataTypeNew = (DataTypeClass2)currentEditorData.ObjectValue;
                }
                
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex, true);
            }


            return currentDataTypeNew;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown style makes the grid show an arrow button that opens EditValue inline
            // instead of a modal dialog.
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
