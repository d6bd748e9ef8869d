/*
 * Edits an ExtendedPropertiesPL property value in a modal dialog. EditValue opens an update on the
 * value with BeginUpdate, shows ExtendedPropertiesEditForm, and calls CancelUpdate unless the
 * dialog returns OK. Both paths return the same instance, so changes reach the caller through that
 * object.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
    public sealed class ExtendedPropertiesEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ExtendedProperties.ExtendedPropertiesPL extendedPropertiesPL = value as ExtendedProperties.ExtendedPropertiesPL;
            if (extendedPropertiesPL == null) return value;

            using (ExtendedProperties.ExtendedPropertiesEditForm oldDesignForm = new ExtendedProperties.ExtendedPropertiesEditForm(extendedPropertiesPL))
            {
                // Read-only by default: editing is enabled only when the grid's selected object
                // implements IEditable and reports Editable, so a null context gives a read-only
                // dialog.
                bool bEditable = false;
                if (context != null)
                {
	                Gui.IEditable editableForm = context.Instance as Gui.IEditable;
                    if(editableForm != null)
                        bEditable = editableForm.Editable;
                }

                oldDesignForm.Editable = bEditable;
                extendedPropertiesPL.BeginUpdate();

                if (oldDesignForm.ShowDialog() != DialogResult.OK)
                   extendedPropertiesPL.CancelUpdate();
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
