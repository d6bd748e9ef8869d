/*
 * Represents one parameter of a routine as a child node. It copies the parameter's type and
 * metadata from a ChildParam into settable fields when it is built. It exposes them through the
 * column, datatype and object-link interfaces. As a column it always reports nullable and never a
 * primary key, and it gives a default value only for a CLR type that declares one. ValueTemplate
 * produces a sample SQL literal chosen by the generic type name, and for table-typed parameters
 * the object link resolves to the user-defined type node.
 */
using System;
using System.Data;
using System.ComponentModel;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Uddts;

namespace Quest.Toad.SqlServer.Trl
{
    internal class ParameterChildTrl : DeclarationTrl, ITrlObjectLink, ITrlColumn, ITrlDatatype, ITrlDatatypeTemplatable
    {
        /// <summary>
        /// The caller chooses the direction, and the base receives BaseType and Description. Every
        /// other value is copied from param once here, and the setters below can change these
        /// fields afterwards without touching param.
        /// </summary>
        public ParameterChildTrl(string location, IConnection connection, ChildParam param, ParameterDirection direction)
            : base(location, connection, param.BaseType, param.Description, direction)
        {
            this.pos = param.Pos;
            this.paramName = param.Name;
            this.typeSchema = param.TypeSchema;
            this.genericType = param.GenericType;
            this.length = param.Length;
            this.precision = param.Precision;
            this.scale = param.Scale;
            this.type = param.Type;
            this.baseType = param.BaseType;
            // Datatype is set through the inherited property from DatatypeBrowsable, not from
            // Type, and it is the name GetLinkObjectTrl passes when resolving a table type.
            this.Datatype = param.DatatypeBrowsable;
            this.isTableType = param.IsTableType;
            this.cLRHasDefaultValue = param.CLRHasDefaultValue;
            this.cLRDefaultValue = param.CLRDefaultValue;
            this.isReadOnly = param.IsReadOnly;
            this.isCLRType = param.IsCLRType;
            this.isUDDT = param.IsUDDT;
        }

        int pos;
        public int Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        private string paramName;

        public string ParamName
        {
            get { return paramName; }
            set { paramName = value; }
        }
        private string typeSchema;

        public string TypeSchema
        {
            get { return typeSchema; }
            set { typeSchema = value; }
        }
        private string genericType;

        public string GenericType
        {
            get { return genericType; }
            set { genericType = value; }
        }
        private int length;

        public int Length
        {
            get { return length; }
            set { length = value; }
        }
        private int precision;

        public int Precision
        {
            get { return precision; }
            set { precision = value; }
        }
        private int scale;

        public int Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        private string type;

        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        private string baseType;

        public string BaseType
        {
            get { return baseType; }
            set { baseType = value; }
        }

        private bool isTableType;

        public bool IsTableType
        {
            get { return isTableType; }
            set { isTableType = value; }
        }

        private bool cLRHasDefaultValue;

        public bool CLRHasDefaultValue
        {
            get { return cLRHasDefaultValue; }
            set { cLRHasDefaultValue = value; }
        }

        private string cLRDefaultValue;

        public string CLRDefaultValue
        {
            get { return cLRDefaultValue; }
            set { cLRDefaultValue = value; }

        }

        private bool isReadOnly;

        /// <summary>
        /// The property is named ReadOnly, while its field and its source on ChildParam are
        /// isReadOnly and IsReadOnly.
        /// </summary>
        public bool ReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        private bool isCLRType;
        public bool IsCLRType
        {
            get { return isCLRType; }
            set { isCLRType = value; }
        }

        private bool isUDDT;
        public bool IsUDDT
        {
            get { return isUDDT; }
            set { isUDDT = value; }
        }

        #region ITrlObjectLink implementation
        public ITrl GetLinkObjectTrl()
        {
            // Only table-typed parameters link anywhere: the database comes from the locator
            // schema, the owner from Extra[1] and the type name from Datatype. Every other
            // parameter returns null.
            if (isTableType)
            {
                return UddtTrl.GetUddtTrl(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Datatype);
            }
            else
                return null;
        }
        #endregion

        #region ITrlColumn implementation
        public bool AllowNulls
        {
            // These are fixed values: every parameter reports that it allows nulls and that it is
            // not a primary key.
            get { return true; }
        }

        public bool PrimaryKey
        {
            get { return false; }
        }

        public object DefaultValue
        {
            get
            {
                // Both flags must be true. A CLR default on a parameter not flagged as a CLR type
                // yields null, and the default is returned as its string text.
                if (this.isCLRType && this.cLRHasDefaultValue)
                {
                    return cLRDefaultValue;
                }
                return null;
            }
        }

        public string ValueTemplate
        {
            get
            {
                string result = string.Empty;
                // The match is on the lower-cased GenericType, so "DateTime" and "datetime" pick
                // the same case. Any type not listed leaves the empty string, and a null
                // GenericType makes ToLower throw.
                switch (this.GenericType.ToLower())
                {
                    case "datetime2":
                    case "datetime":
                    case "smalldatetime":
                    case "datetimeoffset":
                        result = "GETDATE()";
                        break;
                    case "date":
                        result = "GETDATE()";
                        break;
                    case "time":
                        // The parts are not zero-padded: at 9:05:07 the result is '9:5:7'.
                        result = string.Format("'{0}:{1}:{2}'", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                        break;
                    case "uniqueidentifier":
                        result = "NEWID()";
                        break;
                    case "int":
                    case "decimal":
                    case "numeric":
                    case "bigint":
                    case "smallint":
                    case "tinyint":
                    case "float":
                    case "real":
                        // Every numeric type gets the current millisecond, a value from 0 to 999.
                        // For example, at millisecond 42 this gives 42, and the money types below
                        // give 42.99.
                        result = string.Format("{0}", DateTime.Now.Millisecond);
                        break;
                    case "smallmoney":
                    case "money":
                        result = string.Format("{0}.99", DateTime.Now.Millisecond);
                        break;
                    case "bit":
                        result = "'1'";
                        break;
                    case "xml":
                        result = "'<ROOT></ROOT>'";
                        break;
                    case "char":
                        // char and nchar get an empty literal, while varchar and text get 'text'
                        // and the Unicode types get the N-prefixed form.
                        result = "''";
                        break;
                    case "varchar":
                        result = "'text'";
                        break;
                    case "text":
                        result = "'text'";
                        break;
                    case "nchar":
                        result = "''";
                        break;
                    case "nvarchar":
                        result = "N'text'";
                        break;
                    case "ntext":
                        result = "N'text'";
                        break;
                    case "hierarchyid":
                        result = string.Format("hierarchyid::Parse('{0}')", "/2/");
                        break;
                }

                return result;
            }
        }

        public string[] Categories
        {
            // Parameters expose no categories, so null is returned rather than an empty array.
            get { return null; }
        }

        #endregion
    }
}
