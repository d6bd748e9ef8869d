#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Windows.Forms;

#endregion

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    /// <summary>
    /// Class that specifies Type Editor to show  Service Sart-up account dialog
    /// </summary>
	public sealed class ServiceStartupAccountEditor : UITypeEditor
	{
	    #region UITypeEditor Members

	    /// <summary>
	    /// Edits the specified object's value using the editor 
        /// style indicated by the GetEditStyle method.
	    /// </summary>
	    /// <param name="context">
        /// An ITypeDescriptorContext that can be used to gain additional context information.
        /// </param>
	    /// <param name="provider">An IServiceProvider that this editor can use to obtain services</param>
	    /// <param name="value">The object to edit</param>
	    /// <returns>The new value of the object</returns>
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			// Debug-only check; in release builds a null context fails on the next line instead.
			System.Diagnostics.Debug.Assert(null != context && null != provider);
            
			GeneralProperties generalProperties = context.Instance as GeneralProperties;

			// Only GeneralProperties instances are handled; for any other owner the value is
			// returned unchanged.
			if (null == generalProperties)
				return value;

            // After OK the editor returns an empty string, not a value from the form; any other
            // result returns the original value.
            Object retValue = string.Empty;

			ServiceStartupAccountForm form = null;

			try
			{
				form = new ServiceStartupAccountForm();
				form.ActivateForm(generalProperties);
				form.ShowDialog();

				if (form.DialogResult != DialogResult.OK)
					retValue = value;
			}
			finally
			{
			    // The form is disposed even when ActivateForm or ShowDialog throws.
			    if (null != form)
					form.Dispose();
			}

			return retValue;
		}

        /// <summary>
        /// Gets the editing style of the Edit method. 
          /// If the System.ComponentModel.TypeConverter associated with this editor 
          /// doesn't support the specified context, the method returns None.
        /// </summary>
        /// <param name="context">
        /// An ITypeDescriptorContext that can be used to gain additional context information.
          /// </param>
        /// <returns>
        /// The System.Drawing.Design.UITypeEditorEditStyle enumeration value that indicates the editing style
          ///  that is used by the System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object) method.
          /// </returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
            System.Diagnostics.Debug.Assert(null != context);
            // Modal style makes the property grid show a "..." button that opens the dialog.
            return UITypeEditorEditStyle.Modal;
		}

        #endregion
    }
}
