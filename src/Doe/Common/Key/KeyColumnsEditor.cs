/*
 * Opens KeyColumnsForm as a modal dialog on a key-column collection, but only when there is a
 * context, an instance and a provider, and the value is a KeyColumnPropertiesCollection. The form
 * stays read-only unless the edited object reports itself editable through Gui.IEditable. On OK
 * the change notifications complete and the same collection object is written back through the
 * property descriptor. The form is disposed in a finally block, and the incoming value is what is
 * returned.
 */
using System;

using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    sealed class KeyColumnsEditor: UITypeEditor
    {
        ITypeDescriptorContext _context;
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            KeyColumnsForm keyForm = null;
            try
            {
                if(context != null && context.Instance != null && provider != null)
                {
                    _context = context;
                    if(value is KeyColumnPropertiesCollection)
                    {
                        keyForm = new KeyColumnsForm(value as KeyColumnPropertiesCollection);
                        // Defaults to read-only, so an instance that does not implement IEditable
                        // gets a form that cannot edit.
                        bool bIsEditable = false;
                        if (context != null)
                        {
                            Gui.IEditable bEditable = context.Instance as Gui.IEditable;
                            if (bEditable != null)
                            {
                                bIsEditable = bEditable.Editable;

                            }
                        }
                        keyForm.Editable = bIsEditable;
                        // Changing is raised before the dialog opens, but Changed and the
                        // write-back happen only when the dialog returns OK.
                        context.OnComponentChanging();
                        if(keyForm.ShowDialog() == DialogResult.OK)
                        {
                            context.OnComponentChanged();
                            context.PropertyDescriptor.SetValue(context.Instance,value);
                        }
                    }
                }
            }
            finally
            {
                if (keyForm != null)
                {
                    keyForm.Dispose();
                }
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if(context != null && context.Instance != null)
            {
                // Shows the modal button only when an instance is being edited; otherwise the base
                // style is used.
                return UITypeEditorEditStyle.Modal;
            }
            else
            {
                return base.GetEditStyle(context);
            }
        }

    }
}
