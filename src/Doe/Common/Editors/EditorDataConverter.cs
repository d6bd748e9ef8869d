/*
 * Converts between EditorData and its string form for property editing. A string becomes an
 * EditorData whose ObjectValue is that same string, and an EditorData converts back to string by
 * returning its ObjectValue.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    internal sealed class EditorDataConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is EditorData)
            {
                return (value as EditorData).ObjectValue;
            }

            return base.ConvertTo(context, culture, value, destType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Both the constructor argument and ObjectValue hold the input string, so a round
                // trip returns the original text.
                return new EditorData((string)value) { ObjectValue = value };                
            }

            return base.ConvertFrom(context, culture, value);   
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

    }
}
