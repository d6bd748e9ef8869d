/*
 * Lets a property grid edit the encryption flag of a backup's encryption options through a
 * drop-down holding two localized choices, true and false. EditValue asks prepareEData for the
 * choice list with the current flag preselected, then shows it through DropDownEditor. When the
 * user confirms, it writes the choice back to the options. In every path that starts from an
 * options object it returns a clone of that object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.BackupDatabase;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    public class LiteSpeedEncryptOptionsEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any other kind of value, including null, is returned unedited.
            if (!(value is BackupLiteSpeedEncryptionOptions))
            {
                return value;
            }

            EditorData edata = prepareEData(value);

            // prepareEData returns null when building the list throws, and the value is then
            // handed back as it was.
            if (edata == null)
            {
                return value;
            }

            DropDownEditor<EditorData> dropDownEditorValue = new DropDownEditor<EditorData>();

            EditorData edataResult = (EditorData)dropDownEditorValue.EditValue(context, provider, edata);

            // On cancel the flag keeps its old value, but a clone is still returned below.
            if (dropDownEditorValue.DialogResult == DialogResult.OK)
            {
                // A choice is applied only if it is a GlobalizedEnumPresentation. The flag becomes
                // true only when its value is EnumBoolTriplicate.True, so choosing False clears
                // it.
                GlobalizedEnumPresentation gep = edataResult.ObjectValue as GlobalizedEnumPresentation;

                if (gep == null)
                {
                    return value;
                }

                ((BackupLiteSpeedEncryptionOptions)value).BackupDeviceWithEncryption =
                    (EnumBoolTriplicate)gep.Value == EnumBoolTriplicate.True;
            }

            // The flag was written to the original object before cloning, so the caller's instance
            // and the returned clone both carry the new setting.
            return ((BackupLiteSpeedEncryptionOptions)value).Clone();
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            base.PaintValue(e);
        }

        /// <summary>
        /// Builds the drop-down data from the current flag. Any exception, such as a failed cast,
        /// yields null instead of data.
        /// </summary>
        private EditorData prepareEData(object value)
        {
            try
            {
                EditorData editorData = new EditorData();
                editorData.ValuesList = new ArrayList();
                // True is added before False, so the list always shows the two choices in that
                // order. The entry that matches the current flag supplies both the selected object
                // and its display text.
                GlobalizedEnumPresentation gepTrue = new GlobalizedEnumPresentation(EnumBoolTriplicate.True);
                GlobalizedEnumPresentation gepFalse = new GlobalizedEnumPresentation(EnumBoolTriplicate.False);
                

                editorData.ValuesList.Add(gepTrue);
                editorData.ValuesList.Add(gepFalse);

                if (((BackupLiteSpeedEncryptionOptions)value).BackupDeviceWithEncryption)
                {
                    editorData.ToStringValue = gepTrue.ToString();
                    editorData.ObjectValue = gepTrue;
                }
                else
                {
                    editorData.ToStringValue = gepFalse.ToString();
                    editorData.ObjectValue = gepFalse;
                }

                return editorData;
            }
            catch
            {
                return null;
            }
        }
    }
}
