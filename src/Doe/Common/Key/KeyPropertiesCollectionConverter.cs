/*
 * Lets a TypeConverter consumer, such as a property grid, show a key's property collection as
 * script text. ConvertTo handles only string targets for KeyPropertiesCollection values by
 * delegating to ConvertToString, and passes every other case to the base converter.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using Quest.Toad.SqlServer.Doe.Utils;
using System.ComponentModel.Design;
using System.Linq;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    /// <summary>
    /// Converts a KeyPropertiesCollection to its script text.
    /// </summary>
    public sealed class KeyPropertiesCollectionConverter : TypeConverter
    {
        #region TypeConverter

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is KeyPropertiesCollection)
            {
                KeyPropertiesCollection kpc = value as KeyPropertiesCollection;

                return ConvertToString(kpc);
            }

            return base.ConvertTo(context, culture, value, destType);
        }

        public static string ConvertToString(KeyPropertiesCollection keyPropertiesCollection)
        {
            // Items reach the lambda as object, so it casts each back to KeyProperties; any other
            // element type would throw InvalidCastException.
            Action<object, StringBuilder> rp = (oKeyPropertiesPar, sbPar) => ((KeyProperties)oKeyPropertiesPar).GetScript(sbPar, null);
            var message = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            var scriptOptions = ScriptUtils.ConvertToScriptingOptions(ScriptOptions.ScriptOptionsForRecreateSource);
            ScriptMachine.ScriptMachine.GetScriptList(keyPropertiesCollection.Cast<object>(), rp, message, scriptOptions);

            return message.ToString();
        }

        #endregion
    }

}
