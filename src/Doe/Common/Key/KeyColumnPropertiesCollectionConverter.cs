/*
 * Lets a property grid show a KeyColumnPropertiesCollection as text through the collection's own
 * ToString, while the base TypeConverter handles all other conversions.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Quest.Toad.SqlServer.Doe.Common.Key;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
	internal sealed class KeyColumnPropertiesCollectionConverter: TypeConverter
	{
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is KeyColumnPropertiesCollection)
            {
                return (value as KeyColumnPropertiesCollection).ToString();
            }

            // Other value types or target types fall through to the default behaviour.
            return base.ConvertTo(context, culture, value, destType);
        }

    }
}
