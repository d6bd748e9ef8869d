using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    /// <summary>
    /// Editable list for collection editor to convert DEFAULT
    /// </summary>
    public sealed class EditCollectionStringConverterWDefault : EditCollectionStringConverter
    {

        /// <summary>
        /// Overriden method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Any casing of the DEFAULT keyword, compared by the culture's rules, is normalised to
            // the constant's own spelling. Validation and the base conversion are skipped for it.
            if (value != null && value.GetType() == typeof(string) && String.Compare(ConstStrings.Default, (string)value, true, culture) == 0)
            {
                if ((string)value != ConstStrings.Default)
                {
                    value = ConstStrings.Default;
                }
                return value;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
