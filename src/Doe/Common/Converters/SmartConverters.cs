using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    internal sealed class Int32SmartConverter : Int32Converter
    {
        /// <summary>
        /// Text that does not parse as an Int32 is rejected with a message naming the value and the
        /// property's display name; other inputs go straight to the base converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string s = value as string;
                int result;
                // Int32.TryParse here uses the current culture, not the culture argument, so text
                // passing this check still goes through the base conversion below.
                if(false == Int32.TryParse(s, out result))
                {
                    // This reads context.PropertyDescriptor, so a null context gives a
                    // NullReferenceException instead of this message.
                    throw new Exception(Global.GetString(typeof(Int32SmartConverter), "{0} is not a valid value for {1}.", value, context.PropertyDescriptor.DisplayName));
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }


#region Generic Exclusion
    /// <summary>
    /// This class identifies a specific string value to exclude from persistence by DataSetXmlSerializer property persistence;
    /// Used as DefaultValue in the property descriptor such that a setting of 'Default' will be excluded from serialization and XAML generation.
    /// Specify SingletonInstance if possible, however select a ToolTip which suggests that 'Default' will be serialized for legibility.
    /// </summary>
    public class ExcludingDefaultStringValueComparer : ExcludingExclusiveValueComparer<string>
    {
        private static ExcludingDefaultStringValueComparer s_SingletonInstance;
        /// <summary>
        /// SingletonInstance property for compatibility with usage of this as an AssuredDefaultValueAttribute.
        /// </summary>
        public static ExcludingDefaultStringValueComparer SingletonInstance { get { if (null == s_SingletonInstance) s_SingletonInstance = new ExcludingDefaultStringValueComparer(); return s_SingletonInstance; } }
        /// <summary>
        /// Instantiates a default string comparison to compare against the parameterless 'Default' value.
        /// </summary>
        private ExcludingDefaultStringValueComparer() { _tExcludeValue = "Default"; }
        /// <summary>
        /// The string value which is compared case insensitively against the candidate value to decide whether persistence is desired.
        /// </summary>
        public override string ExcludeValue { get { return _tExcludeValue; } set { System.Threading.Interlocked.Exchange<string>(ref _tExcludeValue, value); } }
        /// <summary>
        /// Provide implementation of ExcludingExclusiveValueComparer.
        /// </summary>
        /// <param name="sOther">The value to compare case-insensitively with the exclusion string value.</param>
        /// <returns>
        /// true if the candidate value equals the exclusion value, false if not
        /// </returns>
        public override bool Equals(string sOther) { return (0 == string.Compare(sOther, this.ExcludeValue, true)); }
    }
#endregion
}
