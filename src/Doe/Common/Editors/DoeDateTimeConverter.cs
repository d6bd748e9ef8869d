namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    using Quest.Toad.Util;

    /// <summary>
    /// Date and time converter extended to also consider string parsing before converting as a whole.  It is strictly used
    /// for dates.  For an extension to handling just times, see DoeTimeConverter.
    /// </summary>
    internal class DoeDateTimeConverter : DateTimeConverter
    {

        #region implemented abstract members of TypeConverter

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value)
        {
            // Only strings are checked here; other values go straight to the base
            // DateTimeConverter.
            if (value is string)
            {
                string svalue = (string) value;
                // The Trim result is discarded and TryParse receives the original value, so an
                // all-space string fails to parse rather than counting as empty.
                svalue.Trim();
                DateTime dt;
                if (string.IsNullOrEmpty(svalue) || !DateTime.TryParse((string) value, out dt))
            {
                // Any text that DateTime.TryParse rejects under the current culture throws, and
                // the message names the property's display name.
                throw new Exception(Global.GetString(typeof(DoeDateTimeConverter), "The value '{0}' is not a valid date and time.", context.PropertyDescriptor.DisplayName));
            }
            }

            object temp=base.ConvertFrom(context, culture, value);
            return temp;
            }
        #endregion
    }
}
