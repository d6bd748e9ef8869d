/*
 * Converts between text and DBObjectIDStruct values for a type-descriptor context. A string is
 * first matched against the context's standard values by comparing it with each item's
 * null-provider ToString text, so a matching listed instance is returned; otherwise a struct is
 * built from the string. ConvertTo writes the same null-provider text, so values round-trip.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    public sealed class DBObjectIDStructConverterWValidation : EditCollectionStringConverter
    {
        override public object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The base result is returned unchanged only when value is not a string.
            object obResult = base.ConvertFrom(context, culture, value);
            
            if ((value != null) && (value is string))
            {
                string sValue = (string)value;

                DBObjectIDStruct dbObjectIDStructResult = new DBObjectIDStruct(sValue);

                foreach (object objItem in GetStandardValues(context))
                {
                    DBObjectIDStruct dbObjectIDStructItem = (DBObjectIDStruct)objItem;

                    if (sValue == dbObjectIDStructItem.ToString((IFormatProvider)null))
                    {
                        // A listed item replaces the parsed struct, and the search stops at the
                        // first match.
                        dbObjectIDStructResult = dbObjectIDStructItem;
                        break;
                    }
                }
                
                obResult = dbObjectIDStructResult;
            }

            return obResult;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is DBObjectIDStruct))
                return ((DBObjectIDStruct)value).ToString((IFormatProvider)null);

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
