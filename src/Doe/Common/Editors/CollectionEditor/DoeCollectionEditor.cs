/*
 * Lets a property grid edit an IList property in a modal DoeCollectionEditorForm whose new items
 * are created as T. EditValue builds the form through the overridable CreateForm, hands it the
 * list, brackets the dialog with OnComponentChanging and OnComponentChanged, and disposes the form
 * afterwards. For BaseGlobalizedObject item types, property validation is switched on both for
 * existing items and for items the form creates.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor
{
	/// <summary>
	///  Collection editor.
	/// </summary>
	public class DoeCollectionEditor<T>: UITypeEditor where T:new()
	{
		/// <summary />
		private ITypeDescriptorContext _context;

		/// <summary>
		///  Edits the value. 
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="provider">Provider.</param>
		/// <param name="value">Value.</param>
		/// <returns></returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// If the context, the instance or the provider is missing, or if value is not an
			// IList, nothing is shown and value is returned as given.
			if (context != null && context.Instance != null && provider != null)
			{
                DoeCollectionEditorForm form = null;
				try
				{
		            _context = context;
		            if (value is IList)
		            {
		            	form = CreateForm(context);
					    form.Collection = (IList) value;
			            if (typeof(BaseGlobalizedObject).IsAssignableFrom(typeof(T)))
			            {
					        foreach (T item in form.Collection)
					        {
					            (item as BaseGlobalizedObject).ActivatePropertiesValidator();
					        }
			            }
			            // Changing is raised before the dialog; Changed and the write-back only
			            // follow an OK result, so Cancel leaves the descriptor untouched.
			            context.OnComponentChanging();
			            if (form.ShowDialog() == DialogResult.OK)
			            {
			            	context.OnComponentChanged();
			                // Writes back the same list object that was passed in as value.
			                context.PropertyDescriptor.SetValue(context.Instance, value);
			            }
		            }
			    }
				finally
				{
					if (form != null)
					{
						form.Dispose();
					}
				}
			}
			return value;
		}

		/// <summary>
		///  Returns the editor style.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns></returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}

		/// <summary>
		///  Creates a new editor form.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns></returns>
		protected virtual DoeCollectionEditorForm CreateForm(ITypeDescriptorContext context)
		{
		    DoeCollectionEditorForm tmpForm = new DoeCollectionEditorForm();
		    // Items stay read-only unless the edited instance implements IEditable and reports
		    // Editable as true.
		    bool tmpEditable = false;
		    if (context != null)
		    {
		    	IEditable tmpEditableInstance = (context.Instance as IEditable);
			    if (tmpEditableInstance != null)
			    {
		            tmpEditable = tmpEditableInstance.Editable;
			    }
			    IToadObjectTyped tmpToadObjectInstance = (context.Instance as IToadObjectTyped);
			    if (tmpToadObjectInstance != null)
			    {
					tmpForm.Type = tmpToadObjectInstance.ObjectType;
			    }
		    }
		    tmpForm.Editable = tmpEditable;
            tmpForm.CreateItemInstanceHandler = delegate(ToadObjectType toadObjectTypePar)
            {
                // The ToadObjectType argument is ignored; every call returns a fresh T from its
                // parameterless constructor.
                T tmpInstance = default(T);
                tmpInstance = new T();
                if (tmpInstance is BaseGlobalizedObject)
                {
                    (tmpInstance as BaseGlobalizedObject).ActivatePropertiesValidator();
                }
                return tmpInstance;
            };
		    return tmpForm;
		}
	}
}
