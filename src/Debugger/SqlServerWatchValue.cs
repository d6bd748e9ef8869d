/*
 * Wraps a debugger Variable so it can be shown and edited as a watch value. Reads strip the
 * surrounding single quotes from quoted text, turn the text NULL into null and wrap other text in
 * a StringVariableHolder. Writes add quotes back only when the variable's current text is quoted.
 * Read-only state, type name and context come straight from the variable, and Dispose drops it so
 * Valid turns false.
 */
using System;
using Quest.Toad.Debugger;
using Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses;

namespace Quest.Toad.SqlServer.Debugger
{
    /// <summary>
    /// Watch value of a SQL Server debugger variable.
    /// </summary>
    public sealed class SqlServerWatchValue : IWatchValue, IDisposable
    {
        private Variable var;

        /// <summary>
        /// True when the current text holds at least two single quotes, so it looks like a quoted
        /// literal; the Value getter repeats the same test.
        /// </summary>
        private bool Quote()
        {
            string val = var.Value;
            int i = val.IndexOf('\'');
            int j = val.LastIndexOf('\'');

            if (j == -1 || i == -1 || j == i)
            {
                return false;
            }
            return true;
        }

        internal SqlServerWatchValue(Variable var)
        {
            this.var = var;
        }

        public object Value
        {
            get
            {
                string val = var.Value;
                int i = val.IndexOf('\'');
                int j = val.LastIndexOf('\'');

                // Fewer than two quotes: the text NULL becomes null, and any other text, such as
                // 42, is wrapped in a StringVariableHolder.
                if (j == -1 || i == -1 || j == i)
                {
                    if (val == "NULL")
                        return null;
                    return new StringVariableHolder(val);
                }
                // Keeps what lies between the first and last quote: 'abc' gives abc, and 'it''s'
                // gives it''s with the inner doubled quote left as is.
                val = val.Substring(i + 1, j - i - 1);
                return val;
            }
            set
            {
                if (value == null)
                {
                    var.Value = "NULL";
                    return;
                }
                // Quoting follows the old value, not the new one: if the variable held 'x',
                // assigning y stores 'y'; if it held 5, assigning 7 stores 7.
                if (Quote())
                {
                    var.Value = "'" + value.ToString() + "'";
                    return;
                }
                var.Value = value.ToString();
            }
        }

        public bool ReadOnly
        {
            get
            {
                return var.IsReadOnly;
            }
        }

        public string DatatypeDescription
        {
            get
            {
                return var.TypeName;
            }

        }

        public ContextType Context
        {
            get
            {
                // Any variable type other than global, local or parameter maps to
                // ContextType.Type.
                switch (var.VariableType)
                {
                    case VariableType.GlobalVariable:
                        return ContextType.Global;
                    case VariableType.LocalVariable:
                        return ContextType.Local;
                    case VariableType.Parameter:
                        return ContextType.Par;
                    default:
                        return ContextType.Type;
                }
            }
        }

        public bool Valid
        {
            get
            {
                return var != null;
            }
        }

        public override string ToString()
        {
            object val = Value;
            if (val == null)
                return null;
            return val.ToString();
        }


        #region IDisposable Members

        public void Dispose()
        {
            // After this Valid returns false.
            var = null;
        }

        #endregion
    }
}
