/*
 * Converts between text and optional dates for property grids. ConvertFrom turns a DateTime or a
 * text into a DateTime?, and ConvertTo turns a value back into text; both use the given culture,
 * or else the current one. Blank text and a null value both stand for no date, so an empty cell
 * round-trips as no value.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    using Quest.Toad.Util;

    /// <summary>
    /// Converter of optional dates and times (DateTime?): an empty text is no value, any other
    /// text must be a date and time.
    /// </summary>
    internal class DoeDateTimeNullableConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // DateTime is accepted as a source as well as string; any other type goes to the base
            // converter.
            return sourceType == typeof(string) || sourceType == typeof(DateTime) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is DateTime)
            {
                return (DateTime?)(DateTime)value;
            }
            string svalue = value as string;
            if (svalue != null)
            {
                // Surrounding spaces are dropped, so a text of only spaces also means no value.
                svalue = svalue.Trim();
                if (svalue.Length == 0)
                {
                    return null;
                }
                DateTime dt;
                // Parsing uses the given culture or else the current one, the same culture
                // ConvertTo formats with.
                if (!DateTime.TryParse(svalue, culture ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                {
                    // The message is given the property's display name, or an empty string when
                    // there is no context.
                    string name = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : string.Empty;
                    throw new FormatException(Global.GetString(typeof(DoeDateTimeNullableConverter), "The value '{0}' is not a valid date and time.", name));
                }
                return (DateTime?)dt;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null value, which a DateTime? without a value becomes when boxed, shows as an
                // empty text.
                if (value == null)
                {
                    return string.Empty;
                }
                if (value is DateTime)
                {
                    return ((DateTime)value).ToString(culture ?? CultureInfo.CurrentCulture);
                }
            }
            // Other value types and other destination types fall to the base converter.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
