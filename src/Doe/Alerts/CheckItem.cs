/*
 * Holds a string value paired with a checked flag, the base unit for checkable lists; derived
 * items such as language items add their own identity on top. Every constructor sets both fields,
 * defaulting to unchecked, and the parameterless one starts with an empty value. The copy
 * constructor duplicates both fields from another item.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    /// <summary>
    /// CheckItem class.
    /// </summary>
    public class CheckItem
    {
        /// <summary>
        /// Protected so derived copy constructors can assign these fields directly.
        /// </summary>
        protected string _value;
        protected bool   _isChecked;

        /// <summary>
        /// Standard CheckItem ctor.
        /// </summary>
        public CheckItem()
        {
            _value       = String.Empty;
            _isChecked   = false;
        }

        /// <summary>
        /// CheckItem ctor for class inheritance.
        /// </summary>
        public CheckItem(string value)
        {
            _value = value;
            _isChecked = false;            
        }      

        /// <summary>
        /// Special CheckItem ctor.
        /// </summary>
        public CheckItem(string value, bool isChecked)
        {
            _value       = value;
            _isChecked   = isChecked;
        }

        /// <summary>
        /// Copy ctor.
        /// </summary>
        public CheckItem(CheckItem origItem)
        {
            // A null origItem throws NullReferenceException here; the string reference is shared,
            // which is harmless because strings are immutable.
            _value     = origItem._value;
            _isChecked = origItem._isChecked;            
        }

        /// <summary>
        /// Gets or sets CheckItem value.
        /// </summary>
        public string Value
        {
            get { return _value; }
            // The field is written only when the new value differs by ordinal string equality;
            // nothing else happens on a change.
            set { if (value != _value)
                  {
                      _value = value;                      
                  }
            }
        }

        /// <summary>
        /// Gets or sets chetched status.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                }
            }
        }

 

    } // end of CheckItem class
}
