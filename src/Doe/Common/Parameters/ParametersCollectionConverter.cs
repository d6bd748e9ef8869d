/*
 * Turns a ParametersCollection into a string via ParametersCollection.ConvertToString; every other
 * conversion falls through to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
	internal sealed class ParametersCollectionConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (destType == typeof(string) && value is ParametersCollection)
			{
				return ParametersCollection.ConvertToString((ParametersCollection)value);
			}
			return base.ConvertTo(context, culture, value, destType);
		}
	}
}
