using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace Quest.Toad.SqlServer.Doe.Common.TimeEditor
{
    /// <summary>
    /// Converter class from value to TimeValue class and from TimeValue back to 
    /// string format.
    /// </summary>
    internal sealed class TimeValueTypeConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Convert string value typed of TimeValue to TimeValue class
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string strTime = (string)value;
                DateTime dTime;
                // Parsing uses the current culture, not the culture argument, and text with a date
                // part is accepted too.
                if (DateTime.TryParse(strTime, out dTime))
                {
                    // On failure the message names the property, so context and its
                    // PropertyDescriptor must be non-null.
                    return new TimeValue(dTime);
                }
                else
                    throw new Exception(Toad.Util.Global.GetString(typeof(TimeValueTypeConverter), "Can't get a time from the value {0}", context.PropertyDescriptor.DisplayName));
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Determine whether this editor can convert string value
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are accepted here; other source types go to the base converter.
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
    }
}
