using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Common.CheckConstraints
{
    /// <summary>
    /// Converts a list of check constraints to its script text, on the pattern of
    /// KeyPropertiesCollectionConverter: each constraint as "CHECK (expression)", listed the way
    /// the script machine lists items.
    /// </summary>
    public sealed class CheckConstraintValueConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is IEnumerable<CheckConstraint>)
            {
                return ConvertToString((IEnumerable<CheckConstraint>)value);
            }

            return base.ConvertTo(context, culture, value, destType);
        }

        /// <summary>
        /// Scripts every constraint using the recreate-source script options, so the display
        /// text matches recreate output rather than the user's current options. A null list gives
        /// an empty string.
        /// </summary>
        public static string ConvertToString(IEnumerable<CheckConstraint> checkConstraints)
        {
            if (checkConstraints == null)
            {
                return string.Empty;
            }

            Action<object, StringBuilder> scriptConstraint = (oCheckConstraint, sbPar) => ((CheckConstraint)oCheckConstraint).GetScript(sbPar, null);
            var script = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            var scriptOptions = ScriptUtils.ConvertToScriptingOptions(ScriptOptions.ScriptOptionsForRecreateSource);
            ScriptMachine.ScriptMachine.GetScriptList(checkConstraints.Cast<object>(), scriptConstraint, script, scriptOptions);

            return script.ToString();
        }
    }
}
