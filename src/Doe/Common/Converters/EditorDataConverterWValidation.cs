/*
 * Converts between plain text and EditorData for a property grid, on top of the validation and
 * standard values inherited from EditCollectionStringConverter. Text typed by the user becomes an
 * EditorData whose ObjectValue is that text. Converting an EditorData to a string gives back its
 * ObjectValue, so the two conversions round-trip.
 */
using System;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Editors;

using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Common.Attributes;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    /// <summary>
    /// Editable list calculating string from the Editor Data
    /// </summary>
    public sealed class EditorDataConverterWValidation : EditCollectionStringConverter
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
            // The base conversion runs first so its validation can throw before any EditorData is
            // built; for string input its result is then replaced by a wrapper built from the
            // incoming text.
            object retVal = base.ConvertFrom(context, culture, value);

            if (value != null && value.GetType() == typeof(string))
            {
                retVal = new EditorData((string)value) { ObjectValue = value };
            }

            return retVal;
        }

        /// <summary>
        /// Overriden method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is EditorData)
                {
                    // Any other value, including null, goes to the base string conversion.
                    return (value as EditorData).ObjectValue;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
