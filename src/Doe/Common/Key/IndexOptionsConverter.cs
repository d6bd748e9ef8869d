using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    /// <summary>
    /// Shows the index options of a key in the property grid as the WITH options they script to
    /// (e.g. "PAD_INDEX = ON, FILLFACTOR = 80"), and expands them to their own properties.
    /// </summary>
    internal sealed class IndexOptionsConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            IndexOptions indexOptions = value as IndexOptions;
            if (destinationType == typeof(string) && indexOptions != null)
            {
                return indexOptions.GenerateScript(new StringBuilder(), ScriptOptions.ScriptOptionsForRecreateSource).ToString().Trim();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
