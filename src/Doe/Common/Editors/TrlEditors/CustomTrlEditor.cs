using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Quest.Toad.Trl;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Editors.TrlEditors
{
    /// <summary>
    /// Type Editor dedicated to manipulate Trl objects, using the style provided
    /// inside of a TrlEditorAttribute object
    /// </summary>
    public class CustomTrlEditor : TrlEditor
    {
        /// <summary>
        /// The name map is built once from the first edited instance's type and then reused for
        /// later calls.
        /// </summary>
        private IDictionary<string, string> _idicssStandardValuesPropertiesNames;

        /// <summary>
        /// This method will provide the list of items for the edited property, preceded by the custom values
        /// held in the related property of the edited instance, if such a property is declared
        /// </summary>
        /// <param name="trlattr">The TrlEditorAttribute of the edited property</param>
        /// <param name="context">TypeDescriptor context used by the caller</param>
        /// <param name="idicssStandardValuesPropertiesNames">Cached map of property names to the names of their related properties</param>
        /// <returns></returns>
        public static ArrayList GetItems(TrlEditorAttribute trlattr, ITypeDescriptorContext context, ref IDictionary<string, string> idicssStandardValuesPropertiesNames)
        {
            // Base items come from the attribute; custom values from the related property are
            // placed before them.
            ArrayList items = GetItems(trlattr, context);

            string relatedPropertyName = null;
            if (idicssStandardValuesPropertiesNames == null)
            {
                // The map is built once and written back through ref so the caller can cache it.
                idicssStandardValuesPropertiesNames = AttributesUtils.GeRelatedPropertiesPairsDictionary(context.Instance.GetType());
            }
            if (idicssStandardValuesPropertiesNames.TryGetValue(context.PropertyDescriptor.Name, out relatedPropertyName))
            {
                Type tpe = context.Instance.GetType();
                PropertyInfo prpInfo = tpe.GetProperty(relatedPropertyName);
                if (prpInfo != null)
                {
                    ArrayList custList = null;
                    object standard = prpInfo.GetValue(context.Instance, null);
                    IEnumerable<string> custAsString = standard as IEnumerable<string>;
                    // A related value that is not a string sequence is cast to an ITrl sequence.
                    // Null or any other type yields no custom values.
                    if (custAsString == null)
                    {
                        IEnumerable<ITrl> custAsTrl = standard as IEnumerable<ITrl> ?? new ITrl[0];
                        // Capacity is the base count plus the custom count, or 16 when the count
                        // cannot be read cheaply.
                        custList = new ArrayList(items.Count + ((custAsTrl as ICollection<ITrl>) == null ? 16 : ((ICollection<ITrl>)custAsTrl).Count));
                        foreach (ITrl s in custAsTrl)
                        {
                            custList.Add(s);
                        }
                    }
                    else
                    {
                        custList = new ArrayList(items.Count + ((custAsString as ICollection<string>) == null ? 16 : ((ICollection<string>)custAsString).Count));
                        foreach (string s in custAsString)
                        {
                            // Each plain string is wrapped as a ListItem around a bare trl whose
                            // Type is that string.
                            TrlParser tp = new TrlParser() { BaseTrl = "://", Type = s };
                            custList.Add(new ListItem(s, new BaseTrl(tp)));
                        }
                    }
                    custList.AddRange(items);
                    items = custList;
                }
            }
            return items;
        }


        protected override ArrayList GetItems(System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            ArrayList items = null;

            foreach (Attribute attr in context.PropertyDescriptor.Attributes)
            {
                TrlEditorAttribute trlattr = attr as TrlEditorAttribute;
                if (trlattr != null)
                {
                    items = GetItems(trlattr, context, ref _idicssStandardValuesPropertiesNames);
                    break;
                }
            }

            // Properties without a TrlEditorAttribute get an empty list instead of null.
            if (items == null)
                return new ArrayList(0);

            return items;
        }
    }
}
