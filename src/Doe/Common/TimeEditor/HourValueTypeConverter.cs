/*
 * Converts a string, or the string held in an EditorData's ObjectValue, into a new EditorData that
 * holds an hour from 0 to 23. Any other text throws a localized exception, and other source types
 * go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.TimeEditor
{
	/// <summary>
	/// Implementation of converter for hour values
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	internal sealed class HourValueTypeConverter : TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string || value is EditorData)
			{
				// ObjectValue is cast to string, so it must hold a string or null. Null then fails
				// TryParse and is rejected below.
				string sValueIn = (string)(value is string ? value : (value as EditorData).ObjectValue);
				
				int nValue;
				bool bIsParsed = int.TryParse(sValueIn, out nValue);
				// For example, "7" passes, while "24", "-1" and "seven" throw.
				if (!bIsParsed || nValue < 0 || nValue > 23)
				{
					throw new Exception(Global.GetString(typeof(HourValueTypeConverter), "Incorrect value for hours"));
				}
				// Both the text and ObjectValue hold the parsed number written back out, so "07"
				// becomes "7".
				return new EditorData(nValue.ToString())
				{
					ObjectValue = nValue.ToString()
				};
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
