/*
 * Supplies string conversion plus an optional list of standard values for a property shown in a
 * property grid. ConvertFrom first lets StringConverter convert the text. Then, when the edited
 * object implements IValueValidatingInvoker, it runs ValueValidatingValidator on the result and
 * throws an ApplicationException carrying any message returned. The standard values come from a
 * second property of the same object, found through a name map that AttributesUtils reads from the
 * object's type; that collection is read by reflection. The object decides through IValueEditing
 * whether the list is exclusive, and the list is offered only when it has items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using System.Reflection;
using Quest.Toad.SqlServer.Common.Attributes;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    /// <summary>
    /// Editable list
    /// </summary>
    public class EditCollectionStringConverter : StringConverter
    {
        #region Interface

        /// <summary>
        /// Overriden method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Overriden method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object retVal = base.ConvertFrom(context, culture, value);

            // Validation runs only for null or string input; ValidateValue receives retVal by
            // reference and may replace it before it is returned.
            if (value == null || value.GetType() == typeof(string))
            {
                //Parameters validation
                if (context != null && context.Instance is IValueValidatingInvoker)
                {
                    string valueValidationResult = ValueValidatingValidator.ValidateValue(context, ref retVal);
                    if (!String.IsNullOrEmpty(valueValidationResult))
                    {
                        throw new ApplicationException(valueValidationResult);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Overridden method
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ICollection valuesCollection = null;
            string destinationCollectionName = null;
            IDictionary<string, string> dictPropertiesNames = GetStandardValuesPropertiesNames(context);
            // The map is looked up by the edited property's name; for example, a property mapped
            // to "OwnersList" takes its list from the current value of the instance's OwnersList
            // property. The context must be non-null, since its PropertyDescriptor and Instance
            // are dereferenced.
            if (dictPropertiesNames.TryGetValue(context.PropertyDescriptor.Name, out destinationCollectionName))
            {
                Type instanceType = context.Instance.GetType();
                PropertyInfo pi = instanceType.GetProperty(destinationCollectionName);
                if (pi != null)
                {
                    // The related property's value must be an ICollection, otherwise this cast
                    // throws InvalidCastException.
                    valuesCollection = (ICollection)pi.GetValue(context.Instance, null);
                }
            }

            // A missing map entry, a missing property or a null property value all yield an empty
            // collection instead of null.
            if (valuesCollection == null)
            {
                valuesCollection = new List<string>(0);
            }

            return new StandardValuesCollection(valuesCollection);
        }

        /// <summary>
        /// Overriden method
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            bool retVal = false;
            IValueEditing iValueEditing = context.Instance as IValueEditing;
            if (iValueEditing != null)
            {
                string editTargetName = context.PropertyDescriptor.Name;
                if (iValueEditing.IsEditableValueDelegate != null)
                {
                    // The delegate is invoked with the property name and its result is cast to
                    // bool. A true result means free text is allowed, so the list is exclusive
                    // only when it returns false. With no IValueEditing or no delegate the list is
                    // not exclusive.
                    retVal = !(bool)iValueEditing.IsEditableValueDelegate.DynamicInvoke(editTargetName);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Overridden method
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            StandardValuesCollection collection = GetStandardValues(context);
            // Builds the whole collection just to count it, so an empty related collection makes
            // the grid show a plain text box without a drop-down.
            return collection.Count > 0;
        }

        #endregion

        #region Private service methods

        /// <summary>
        /// Retrieves the related properties' names pairs dictionary from the property name to the U property name
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns></returns>
        private IDictionary<string, string> GetStandardValuesPropertiesNames(ITypeDescriptorContext context)
        {
            // The map is built once, from the type of the first non-null context's instance, and
            // reused for every later call on this converter instance.
            if (_idicssStandardValuesPropertiesNames == null && context != null)
            {
                _idicssStandardValuesPropertiesNames = AttributesUtils.GeRelatedPropertiesPairsDictionary(context.Instance.GetType());
            }
            return _idicssStandardValuesPropertiesNames;
        }
        private IDictionary<string, string> _idicssStandardValuesPropertiesNames;

        #endregion

    }
}
