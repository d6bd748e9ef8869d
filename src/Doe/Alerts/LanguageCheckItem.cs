/*
 * Extends the checkable item with an alias that is both its display text and its identity.
 * ToString returns the alias, and equality and hashing look only at the alias, ignoring value and
 * checked state. Lists of these items can therefore match or deduplicate entries by alias alone.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    /// <summary>
    /// LanguageCheckItem class.
    /// </summary>
    public sealed class LanguageCheckItem : CheckItem
    {
        private string _alias;

        /// <summary>
        /// Standard LanguageCheckItem ctor.
        /// </summary>
        public LanguageCheckItem(string alias)
            : base(String.Empty)
        {
            _alias = alias;
        }

        /// <summary>
        /// Special LanguageCheckItem ctor.
        /// </summary>
        public LanguageCheckItem(string value, string alias)
            : base(value)
        {
            _alias = alias;
        }

        /// <summary>
        /// Copy ctor.
        /// </summary>
        public LanguageCheckItem(LanguageCheckItem origLang)
        {
            // The parameterless base constructor runs first, then all three fields are overwritten
            // from the source item; a null source throws.
            _alias = origLang._alias;
            _value = origLang._value;
            _isChecked = origLang.IsChecked;
        }

        /// <summary>
        /// Gets or sets item alias.
        /// </summary>
        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        /// <summary>
        /// Gets item alias representation.
        /// </summary>
        public override string ToString()
        {
            return Alias;
        }

        /// <summary>
        /// Checks whether LanguageCheckItem is equal to a given object.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // If parameter is null return false.
            if (obj == null ||
                GetType() != obj.GetType())
            {
                // Requiring the exact runtime type keeps Equals symmetric, so a plain CheckItem
                // with the same value never equals a LanguageCheckItem.
                return false;
            }

            LanguageCheckItem p = (LanguageCheckItem)obj;
            return _alias == p.Alias;
        }

        /// <summary>
        /// Gets integer hash of the LanguageCheckItem object.
        /// </summary>
        public override int GetHashCode()
        {
            // Formatting turns a null alias into an empty string, so hashing never throws; null
            // and empty aliases then share a hash while Equals still tells them apart, which the
            // hash contract allows.
            return String.Format("{0}", _alias).GetHashCode();
        }
    } // end of LanguageCheckItem class
}
