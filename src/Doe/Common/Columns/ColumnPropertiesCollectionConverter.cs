/*
 * Type converter that shows a column collection as a single string. Each column's script, produced
 * by GetScriptColumn under recreate-source options, is listed through ScriptMachine.GetScriptList
 * inside round brackets, and any other conversion falls back to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;

namespace Quest.Toad.SqlServer.Doe.Common.Columns {
    internal sealed class ColumnPropertiesCollectionConverter : TypeConverter {
        /// <summary>
        /// Adapts GetScriptColumn to the untyped item callback that GetScriptList takes; each item
        /// is cast to ColumnProperties2 and scripted with null options.
        /// </summary>
        private static readonly Action<object, StringBuilder> fie = (oСolumnPropertiesPar, sbPar) => ColumnProperties2.GetScriptColumn((ColumnProperties2) oСolumnPropertiesPar, sbPar, null);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            if (destType == typeof(string) && value is ColumnPropertiesCollection) {
                return ConvertToString((ColumnPropertiesCollection) value);
            }

            return base.ConvertTo(context, culture, value, destType);
        }

        /// <summary>
        /// Конвертировать значение в строку
        /// </summary>
        public static string ConvertToString(ColumnPropertiesCollection columnPropertiesCollection) {
            var sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            sb.Append(ConstStrings.SqlDelimiter_RoundOpen);

            // Fixed recreate-source options are used, independent of any caller setting.
            var opts = ScriptUtils.ConvertToScriptingOptions(ScriptOptions.ScriptOptionsForRecreateSource);
            ScriptMachine.ScriptMachine.GetScriptList(columnPropertiesCollection.Cast<object>(), fie, sb, opts);

            sb.Append(ConstStrings.SqlDelimiter_RoundClose);
            return sb.ToString();
        }
    }
}
