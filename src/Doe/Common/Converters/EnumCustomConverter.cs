using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    /// <summary>
    /// Enum converter, which is now able to use custom value list in case
    /// if specific custom attribute is specified at the related property
    /// </summary>
    public sealed class EnumCustomConverter : GlobalizedPropertyDescriptor.GlobalizedEnumConverter
    {
        /// <summary>
        /// This map is filled on first use from the instance type and is then shared by every later
        /// context.
        /// </summary>
        private IDictionary<string, string> _idicssStandardValuesPropertiesNames;


        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object result = base.ConvertFrom(context, culture, value);
            // Check the value to be set only in case if the constructed value cannot be viewed as valid;   
            // just in case to avoid the explicit validation launch at the getter - decided to manage this at the setter;
            if (value == null || value.GetType() == typeof(System.String))
            {
                IValueValidatingInvoker valueValidatingInitializer = context == null ? null : context.Instance as IValueValidatingInvoker;
                if (valueValidatingInitializer != null)
                {
                    // Run the validation only for instances that support it;
                    string errorString = ValueValidatingValidator.ValidateValue(context, ref result);
                    if (!String.IsNullOrEmpty(errorString))
                    {
                        // The exception makes the property grid reject the value and show the
                        // validator's message.
                        throw new ApplicationException(errorString);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Override the parent's functionality to filter the resulting list of standard values,
        /// if such is present for an attribute
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StandardValuesCollection result = null;
            string relatedPropertyName = null;
            // This throws if the map was never built and context is null, since TryGetValue is
            // then called on null.
            IDictionary<string, string> listRelatedPropertyNamesList = GetStandardValuesPropertiesNames(context);
            if (listRelatedPropertyNamesList.TryGetValue(context.PropertyDescriptor.Name, out relatedPropertyName))
            {
                // Define explicitly the custom list of standard values;
                Type tpe = context.Instance.GetType();
                PropertyInfo prpInfo = tpe.GetProperty(relatedPropertyName);
                if (prpInfo != null)
                {
                    // The related property must return an ICollection; a null value causes
                    // ArgumentNullException here rather than falling back.
                    result = new StandardValuesCollection((ICollection)prpInfo.GetValue(context.Instance, null));
                }
            }
            else
            {
                result = base.GetStandardValues(context);
            }
            // Return an explicitly empty value collection, which will disable the sub-controls retrieving;
            if (result == null)
            {
                // An empty collection instead of null makes GetStandardValuesSupported return
                // false, so no drop-down is shown.
                result = new StandardValuesCollection(new string[0]);
            }
            return result;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Use editable flag at the parent with the managed editability flag;
            bool result = false;
            IValueEditing valueEditableBackingObject = context.Instance as IValueEditing;
            if (valueEditableBackingObject != null)
            {
                string propertyName = context.PropertyDescriptor.Name;
                if (valueEditableBackingObject.IsEditableValueDelegate != null)
                {
                    // The list is exclusive only when the instance says the property is not
                    // editable; without the interface or its delegate, free text is allowed.
                    result = !(Boolean)valueEditableBackingObject.IsEditableValueDelegate.DynamicInvoke(propertyName);
                }
            }
            return result;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Standard values are supported only when at least one value exists, and this builds
            // the full list on every call.
            StandardValuesCollection temp = this.GetStandardValues(context);
            return temp.Count > 0;
        }

        /// <summary>
        /// Retrieves the map of property names to the names of the properties holding their custom standard values
        /// </summary>
        /// <param name="context">Type descriptor context</param>
        /// <returns>The map for the object instance of the given context, or null if it was not built yet and no context is given</returns>
        private IDictionary<string, string> GetStandardValuesPropertiesNames(ITypeDescriptorContext context)
        {
            if (_idicssStandardValuesPropertiesNames == null && context != null)
            {
                _idicssStandardValuesPropertiesNames = AttributesUtils.GeRelatedPropertiesPairsDictionary(context.Instance.GetType());
            }
            return _idicssStandardValuesPropertiesNames;
        }
    }
}
