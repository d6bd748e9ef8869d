/*
 * Represents one table check constraint as a property-grid object with a name and an expression,
 * scripts it as a CHECK clause, copies itself through AssignFrom and orders instances by
 * expression text.
 */
using System;
using System.ComponentModel;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Localizer = Quest.Toad.Util.Global;

namespace Quest.Toad.SqlServer.Doe.Common.CheckConstraints {
    /// <summary>
    /// Check constraint info
    /// </summary>
    public sealed class CheckConstraint : BaseGlobalizedObject, ICloneable, IComparable {
        
        #region Data
        private string name;
        private string exp;
        #endregion

        /// <summary>
        /// creator
        /// </summary>
        public CheckConstraint() {
            // New constraints start visible and editable in the property grid.
            DefaultEditable = true;
            DefaultVisible = true;
        }

        /// <summary>
        /// constraint name property
        /// </summary>
        [GlobalizedName("Name")]
        [GlobalizedCategory("General")]
        [Browsable(false)]
        [PropertyOrder(10)]
        public string Name {
            // Browsable(false) hides the name from the grid, so only Expression is shown there.
            get { return name; }
            set { 
                name = value;
            }
        }

        /// <summary>
        /// constraint expression property
        /// </summary>
        [GlobalizedName("Expression")]
        [Browsable(true)]
        [PropertyOrder(30)]
        [GlobalizedCategory("General")]
        public string Expression {
            get { return exp; }
            set { 
                exp = value;                 
            }
        }

        /// <summary>
        /// Returns string representation of property
        /// </summary>
        public override string ToString() {
            // Every instance shows the same localized text, not its name or expression.
            return Localizer.GetString(typeof(CheckConstraint), "Constraint");
        }


        public override bool AssignFrom(GlobalizedProperties.GlobalizedObject globalizedObject) {
            // Name and Expression are copied only when the base copy reports success; a false
            // result leaves them unchanged and is passed back to the caller.
            var res = base.AssignFrom(globalizedObject);

            if (res) {
                var src = (CheckConstraint)globalizedObject;
                Name = src.Name;
                Expression = src.Expression;
            }
            return res;
        }

        public StringBuilder GetScript(StringBuilder sbScript, ScriptOptions scriptOptions) {
            if (scriptOptions == null) {
                scriptOptions = ScriptOptions;
            }

            // Appends to the caller's builder and returns that same builder so calls can be
            // chained; the expression is written as stored, inside the brackets.
            sbScript.Append(ConstStrings.SqlKeyWord_CHECK).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_RoundOpen);
            sbScript.Append(Expression).Append(ConstStrings.SqlDelimiter_RoundClose);
            return sbScript;
        }

        #region ICloneable Members

        public object Clone() {
            // The copy is built through AssignFrom, so it gets exactly the fields that method
            // copies.
            var obj = new CheckConstraint();
            obj.AssignFrom(this);
            return obj;
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj) {
            // Null and non-constraint objects give -1, placing this instance before them.
            // Otherwise only Expression decides, using string.CompareTo's culture-sensitive
            // comparison, and Name is ignored.
            if (obj == null) {
                return -1;
            }

            if (!(obj is CheckConstraint)) {
                return -1;
            }

            var y = obj as CheckConstraint;
            return Expression.CompareTo(y.Expression);
        }

        #endregion
    }
}
