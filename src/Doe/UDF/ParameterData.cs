/*
 * Mutable holder for one user-defined function parameter's type and column-style settings, each
 * exposed as a get/set property over a private field with no validation.
 */
using System.Xml.Serialization;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.UDF
{
    /// <summary>
    /// EditorBrowsable Never hides the class from IntelliSense in consuming projects, but code can
    /// still use it.
    /// </summary>
    [DoNotUse]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ParameterData
    {
        /// <summary>
        /// Название параметра
        /// </summary>
        private string name = null;
        /// <summary>
        /// Имя типа данных пользователя
        /// </summary>
        private string userDataType = null;
        /// <summary>
        /// Системный тип данных
        /// </summary>
        private string systemDataType = null;
        /// <summary>
        /// Schema of the user data type, exposed as the UserDataTypeSchema property rather than
        /// under a matching name.
        /// </summary>
        private string schema = null;
        /// <summary>
        /// Length, precision and scale start at zero and are stored as given, with no range checks.
        /// </summary>
        private int length;
        private int precision;
        private int scale;
        /// <summary>
        /// Default value text, exposed as the Default property.
        /// </summary>
        private string def = null;
        private string collation = null;
        /// <summary>
        /// These flags start false, so a new instance describes a non-nullable, non-computed,
        /// non-identity parameter until they are set.
        /// </summary>
        private bool allowNulls = false;
        private bool isComputed = false;
        private bool isIdentity = false;
        /// <summary>
        /// Seed and increment default to 1, the usual IDENTITY(1,1) values, and keep those values
        /// even when IsIdentity is false.
        /// </summary>
        private int identitySeed = 1;
        private int identityIncrement = 1;
        /// <summary>
        /// Expression text for a computed parameter; nothing here ties it to IsComputed.
        /// </summary>
        private string computedText = null;
        /// <summary>
        /// Marks a parameter of a table-valued function and starts false, like the other flags.
        /// </summary>
        private bool _isTableValuedUDF;

        #region Properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string UserDataType
        {
            get { return userDataType; }
            set { userDataType = value; }
        }

        public string SystemDataType
        {
            get { return systemDataType; }
            set { systemDataType = value; }
        }

        public string UserDataTypeSchema
        {
            get { return schema; }
            set { schema = value; }
        }

        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        public int Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        public int Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public string Default
        {
            get { return def; }
            set { def = value; }
        }

        public string Collation
        {
            get { return collation; }
            set { collation = value; }
        }
        public bool AllowNulls
        {
            get { return allowNulls; }
            set { allowNulls = value; }
        }
        public bool IsComputed
        {
            get { return isComputed; }
            set { isComputed = value; }
        }
        public bool IsIdentity
        {
            get { return isIdentity; }
            set { isIdentity = value; }
        }
        public int IdentitySeed
        {
            get { return identitySeed; }
            set { identitySeed = value; }
        }
        public int IdentityIncrement
        {
            get { return identityIncrement; }
            set { identityIncrement = value; }
        }
        public string ComputedText
        {
            get { return computedText; }
            set { computedText = value; }
        }

        public bool IsTableValuedUDF { get => _isTableValuedUDF; set => _isTableValuedUDF = value; }
        #endregion
    }
}
