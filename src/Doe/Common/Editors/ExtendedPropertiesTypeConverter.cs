namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;

    using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

    
    /// <summary>
    /// Type converter for storing list of ExtendedProperty items in PropertyDescriptor structure.
    /// </summary>
    internal sealed class ExtendedPropertiesTypeConverter : TypeConverter
    {
        /// <summary>
        /// Convert to String
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <param name="culture">CultureInfo</param>
        /// <param name="value">Object to convert</param>
        /// <param name="destType">Type to convert to</param>
        /// <returns>Converted object</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // Only an ExtendedPropertiesPL going to string is handled here; every other pair falls
            // through to the base converter.
            if (destType == typeof(string) && value is ExtendedPropertiesPL)
            {
                ExtendedPropertiesPL extProperties = value as ExtendedPropertiesPL;
                // An empty property list shows as an empty string rather than falling to the base
                // conversion.
                if (extProperties.Properties.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (ExtendedProperty xp in extProperties.Properties)
                    {
                        // The separator goes in only once something has been appended, so three
                        // names give "a, b, c" with no leading or trailing comma.
                        if (sb.Length > 0)
                        {
                            sb.Append(", ");
                        }

                        sb.Append(xp.Name);
                    }

                    return sb.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }

            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
