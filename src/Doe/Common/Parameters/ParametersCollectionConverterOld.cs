namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
	using System.ComponentModel;
	using System.Globalization;
	using System;

    /// <summary>
    /// TypeConverter for <see cref="ParametersCollectionOld"/>.
    /// </summary>
    internal sealed class ParametersCollectionConverterOld : TypeConverter
    {
        /// <summary>
        /// Implements custom result for converting
        /// <see cref="ParametersCollectionOld"/> to
        /// <see cref="String"/>.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
            // Only a ParametersCollectionOld converted to a string gets the custom text; every
            // other pair goes to the base converter.
            if (destType == typeof(string) && value is ParametersCollectionOld)
			{
				string s = ParametersCollectionOld.ConvertToString( ( ParametersCollectionOld )value );
				return s;
			}

			return base.ConvertTo(context, culture, value, destType);
		}
	}
}
