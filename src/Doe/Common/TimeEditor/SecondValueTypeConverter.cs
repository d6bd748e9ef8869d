using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using Quest.Toad.SqlServer.Doe.Common.Editors;

namespace Quest.Toad.SqlServer.Doe.Common.TimeEditor
{
	/// <summary>
	/// Converter class from value to SecondValue class and from SecondValue back to 
	/// string format.
	/// </summary>
    internal sealed class SecondValueTypeConverter : TypeConverter
    {
		/// <summary>
		/// Convert string value typed of SecondValue to SecondValue class
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string || value is EditorData)
            {
				// An EditorData input must hold a string in ObjectValue; any other type fails the
				// cast.
				string sValue = (string) (value is string ? value : ((EditorData)value).ObjectValue);
				int sec;
				bool bRes = int.TryParse(sValue, out sec);

				// Seconds run from 0 to 59 inclusive. "60", "-1" and non-numeric text throw.
				if (!bRes || sec < 0 || sec > 59)
					throw new Exception(Toad.Util.Global.GetString(typeof(SecondValueTypeConverter), "Incorrect value for seconds"));

				// The result carries the normalized number as both text and value, e.g. "07"
				// becomes "7".
				return new EditorData(sec.ToString()) { ObjectValue = sec.ToString() };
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
            // Reports only strings, although ConvertFrom also accepts EditorData.
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
    }
}
