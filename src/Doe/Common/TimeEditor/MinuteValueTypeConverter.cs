/*
 * Turns minute text, either a string or an EditorData's ObjectValue, into a new EditorData holding
 * the integer's text, and throws for anything that is not a whole number from 0 to 59. For
 * example, "07" parses to 7 and comes back as "7".
 */
namespace Quest.Toad.SqlServer.Doe.Common.TimeEditor
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Quest.Toad.SqlServer.Doe.Common.Editors;

    internal sealed class MinuteValueTypeConverter : TypeConverter
    {
        #region Methods

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string || value is EditorData)
            {
                string str = (string)((value is string) ? value : (value as EditorData).ObjectValue);
                
                int strNumber;
                bool isParsed = Int32.TryParse(str, out strNumber);

                // Int32.TryParse fails on empty or non-numeric text, and the bounds are inclusive:
                // "59" passes, while "60" and "-1" throw.
                if (!isParsed || strNumber < 0 || strNumber > 59)
                {
                    throw new Exception(Quest.Toad.Util.Global.GetString(typeof(MinuteValueTypeConverter), "Incorrect value for minutes"));
                }
                
                // The parsed number, not the input text, is written back, so leading zeros and
                // surrounding whitespace are dropped.
                return new EditorData(strNumber.ToString()) { ObjectValue = strNumber.ToString() };
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Only string is reported as convertible, although ConvertFrom also accepts EditorData
        /// when it is called directly.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }
        #endregion
    }}
