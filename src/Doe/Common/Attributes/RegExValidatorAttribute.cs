using System;
using System.Text.RegularExpressions;

namespace Quest.Toad.SqlServer.Doe.Common.Attributes
{
    /// <summary>
    /// Declares the pattern a property's text value must match, e.g.
    /// [RegExValidator(null, @"^([Aa]scending|[Dd]escending)$", null)]. The first argument names
    /// the value in the message (null uses the property's own name); the last is the message shown
    /// when the value does not match (null gives a standard message).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class RegExValidatorAttribute : Attribute
    {
        private readonly string _valueName;
        private readonly string _pattern;
        private readonly string _errorMessage;
        private Regex _regex;

        public RegExValidatorAttribute(string valueName, string pattern, string errorMessage)
        {
            _valueName = valueName;
            _pattern = pattern ?? string.Empty;
            _errorMessage = errorMessage;
        }

        public string ValueName
        {
            get { return _valueName; }
        }

        public string Pattern
        {
            get { return _pattern; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// True when the value's text matches the pattern. A null value is checked as an empty
        /// string.
        /// </summary>
        public bool IsValid(object value)
        {
            if (_regex == null)
            {
                _regex = new Regex(_pattern, RegexOptions.CultureInvariant);
            }
            string text = value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            return _regex.IsMatch(text);
        }

        /// <summary>
        /// The message for a value that does not match; propertyName is used when the attribute
        /// names no value.
        /// </summary>
        public string GetErrorMessage(string propertyName, object value)
        {
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                return _errorMessage;
            }
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                "The value '{0}' is not valid for {1}.", value, _valueName ?? propertyName);
        }

        /// <summary>
        /// Throws ArgumentException with the error message when the value does not match.
        /// </summary>
        public void Validate(string propertyName, object value)
        {
            if (!IsValid(value))
            {
                throw new ArgumentException(GetErrorMessage(propertyName, value), propertyName);
            }
        }
    }
}
