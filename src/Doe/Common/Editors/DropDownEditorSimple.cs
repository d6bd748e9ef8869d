using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// Property grid editor that opens a drop-down DropDownEditor over EditorData.
    /// </summary>
    public sealed class DropDownEditorSimple : UITypeEditor
    {
        #region Public methods
        /// <summary>
        /// Over. Displays drop-down editor and returns its edit value when it was accepted
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="provider">Provider</param>
        /// <param name="value">Edit value</param>
        /// <returns>Edited value, or the original value when editing was not accepted</returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            
            DropDownEditor<EditorData> dde = new DropDownEditor<EditorData>();
            // The as-cast returns null for anything that is not EditorData, and the original value
            // is then kept.
            EditorData rt = dde.EditValue(context, provider, value) as EditorData;
            // An edit is accepted only when the user confirms with OK and the result is
            // EditorData. Otherwise the property keeps its old value.
            if (dde.DialogResult == DialogResult.OK && rt != null)
            {
                return rt;
            }
            
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        #endregion Public methods
    }
}
