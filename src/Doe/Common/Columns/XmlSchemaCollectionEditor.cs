/*
 * Lets a property grid pick an XML schema collection for a value held as EditorData, whose
 * ValuesList carries the current owner and name. EditValue loads the collections of the editor
 * data's database. It builds a list headed by a None entry, followed by one owner.name entry per
 * collection, and hands it to a DropDownEditor. On OK, the ObjectValue of the data the drop-down
 * returns becomes the new property value. In every other case the value passed in is returned
 * unchanged. GetEditStyle makes the grid show a drop-down button for the property.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
using Quest.Toad.Trl;
using System.Collections;
using Quest.Toad.SqlServer.Doe.Common.Controls;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
    /// <summary>
    /// Class custom editor
    /// </summary>
    public sealed class XmlSchemaCollectionEditor : UITypeEditor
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
            // Only EditorData whose ValuesList holds exactly two items, owner at index 0 and name
            // at index 1, is edited; anything else falls through to return the value untouched.
            EditorData editData = value as EditorData;

            if (editData != null && editData.ValuesList != null && editData.ValuesList.Count == 2)
            {
                Quest.Toad.SqlServer.Trl.XMLSchemaCollections.XMLSchemaCollectionListTrl trlList =
                    Quest.Toad.SqlServer.Trl.XMLSchemaCollections.XMLSchemaCollectionListTrl.GetXMLSchemaCollectionListTrl(editData.Connection,
                                                                                                                            editData.TempValueDatabaseName);
                // With no schema collection rows for the database no drop-down is shown at all, so
                // the current value is kept as it is.
                if (trlList != null && trlList.FastTable.Rows.Count >= 1)
                {

                    string currentOwner = editData.ValuesList[0].ToString();
                    string currentName = editData.ValuesList[1].ToString();
                    string currentValue;

                    //Create current value
                    if (!string.IsNullOrEmpty(currentOwner) && !string.IsNullOrEmpty(currentName))
                    {
                        // For owner "dbo" and name "Orders" the current value is "dbo.Orders"; if
                        // either part is empty it becomes an empty string.
                        currentValue = string.Format("{0}.{1}", currentOwner, currentName);
                    }
                    else
                    {
                        currentValue = "";
                    }

                    EditorData EditorDataItemCurrent = new EditorData(currentValue);
                    EditorDataItemCurrent.ObjectValue = currentValue;
                    EditorDataItemCurrent.ValuesList = new ArrayList();
                    EditorDataItemCurrent.ValuesList.Add(currentOwner);
                    EditorDataItemCurrent.ValuesList.Add(currentName);

                    // The wrapper given to the drop-down carries the current item as its
                    // ObjectValue and the choices in its ValuesList, with its display text built
                    // from the current item's ToString().
                    EditorData EditorDataMain = new EditorData(EditorDataItemCurrent.ToString());
                    EditorDataMain.ObjectValue = EditorDataItemCurrent;
                    EditorDataMain.ValuesList = new ArrayList();

                    // The None choice keeps two empty strings in ValuesList so it has the same
                    // owner/name shape as the real entries and always heads the list.
                    EditorData EditorDataItemNone = new EditorData(ConstStrings.None);
                    EditorDataItemNone.ObjectValue = ConstStrings.None;
                    EditorDataItemNone.ValuesList = new ArrayList();
                    EditorDataItemNone.ValuesList.Add("");
                    EditorDataItemNone.ValuesList.Add("");

                    EditorDataMain.ValuesList.Add(EditorDataItemNone);

                    foreach (ITrl trlItem in trlList.GetTrls())
                    {
                        // The owner is read from the second Extra value of each item's parser and
                        // the name from DatabaseObject; items missing either part are left out of
                        // the list.
                        currentOwner = trlItem.Parser.Extra[1];
                        currentName = trlItem.Parser.DatabaseObject;
                        if (!string.IsNullOrEmpty(currentOwner) && !string.IsNullOrEmpty(currentName))
                        {
                            currentValue = string.Format("{0}.{1}", currentOwner, currentName);

                            EditorData EditorDataItemTrl = new EditorData(currentValue);
                            EditorDataItemTrl.ObjectValue = currentValue;
                            EditorDataItemTrl.ValuesList = new ArrayList();
                            EditorDataItemTrl.ValuesList.Add(currentOwner);
                            EditorDataItemTrl.ValuesList.Add(currentName);

                            EditorDataMain.ValuesList.Add(EditorDataItemTrl);
                        }
                    }

                    DropDownEditor<EditorData> dropDownEditor = new DropDownEditor<EditorData>();
                    {
                        EditorData editorData =
                            (EditorData)dropDownEditor.EditValue(context, provider, EditorDataMain);

                        // Only an OK result commits a choice, and the property receives the
                        // ObjectValue of the returned data rather than the EditorData wrapper
                        // itself.
                        if (dropDownEditor.DialogResult == DialogResult.OK)
                        {
                            return editorData.ObjectValue;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Overridden method
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

    }
}
