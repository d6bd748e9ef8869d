namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    using Quest.Toad.Util;

    /// <summary>
    /// Strictly for time.  It extends the DoeDateTimeConvert by converting back to its original string
    /// form rather than a DateTime form.  This is because, conceptually, it only represents a time and
    /// not a date, plus its handled as a string in places.
    /// </summary>
    internal sealed class DoeTimeConverter : DoeDateTimeConverter
    {
        #region implemented abstract members of TypeConverter

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value)
        {
            // The same check as the date converter, but the message says "time".
            if (value is string)
            {
                string svalue = (string)value;
                svalue.Trim();
                DateTime dt;
                if (string.IsNullOrEmpty(svalue) || !DateTime.TryParse((string)value, out dt))
                {
                    throw new Exception(Global.GetString(typeof(DoeDateTimeConverter), "The value '{0}' is not a valid time.", context.PropertyDescriptor.DisplayName));
                }
            }

            // Returning the original string form keeps the property as text rather
            // than a DateTime.
            object temp = base.ConvertFrom(context, culture, value);
            return value is string ? value : temp.ToString();
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value,
            Type destinationType)
        {
            // The value is already a string here, so conversion to string hands it back unchanged
            // instead of reformatting it through the date converter.
            if (destinationType == typeof(string))
            {
                return value;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}
