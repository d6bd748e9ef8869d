/*
 * Shows a bool in the property grid as the localized True or False name instead of the plain text.
 */
using System.ComponentModel;
using System.Globalization;
using System;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    /// <summary>
    /// Конвертер типов с bool/string(локализованное)
    /// </summary>
    public sealed class BoolConverter : BooleanConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Unboxes value to bool whatever destinationType is. A null or non-bool value makes the
        /// cast throw, and the catch then hands the call to BooleanConverter.
        /// </summary>
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            try
            {
                if ((bool)value)
                {
                    return DoeUtils.GetGlobalizedName(Enums.EnumBoolTriplicate.True);
                }
                else
                {
                    return DoeUtils.GetGlobalizedName(Enums.EnumBoolTriplicate.False);
                }
            }
            catch
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
