using System;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    /// <summary>
    /// Used to compare a value in a collection to see if it shoud be excluded.
    /// 
    /// Usage:
    /// 
    /// List<string> columns = new List<string>(new string[] { "a", "c", "d", "g", "h", "k" });
    /// ExcludingExclusiveValueComparer<string> comparer = new ExcludingExclusiveValueComparer<string>();
    /// comparer.ExcludeValue = "g";
    /// 
    /// columns.RemoveAll(comparer.Equals);  // since 'g' == 'g' is true, 'g' will be removed
    /// </summary>
    public class ExcludingExclusiveValueComparer<T> : IEquatable<T>
    {
        #region Public properties
        /// <summary>
        /// ExcludeValue starts as default(T). For reference types it must be set before Equals is
        /// called, or Equals throws NullReferenceException.
        /// </summary>
        public virtual T ExcludeValue
        {
            get { return _tExcludeValue; }
            set { _tExcludeValue = value; }
        }
        #endregion Public properties

        #region Members

		#region Public methods
        /// <summary>
        /// This compares the other value against ExcludeValue, so a method group passed to
        /// RemoveAll removes every item equal to it.
        /// </summary>
        public virtual bool Equals(T tOther)
        {
            return this.ExcludeValue.Equals(tOther);
        }
        #endregion Public methods

		#region Private fields
        protected T _tExcludeValue = default(T);
        #endregion Private fields

        #endregion
    }
}
