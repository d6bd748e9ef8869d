/*
 * Extends the standard integer converter so string input is parsed as usual. When the edited
 * object implements IValueValidatingInvoker, the parsed value is then passed to a validator that
 * may replace it or report an error, and any error text is thrown as an ApplicationException.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    using Quest.Toad.SqlServer.Doe.Utils.Interfaces;

    public sealed class Int32ConverterWValidation : Int32Converter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The base parse runs first, so unparsable text fails before validation. retObj is
            // passed by ref, so the validator can substitute the value that is returned.
            object retObj = base.ConvertFrom(context, culture, value);
            if (value.GetType() == typeof(string) && context != null && context.Instance is IValueValidatingInvoker)
            {
                string strError = ValueValidatingValidator.ValidateValue(context, ref retObj);
                if (!string.IsNullOrEmpty(strError))
                {
                    throw new ApplicationException(strError);
                }
            }
            return retObj;
        }
    }
}
