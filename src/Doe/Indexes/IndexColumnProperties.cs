/*
 * Holds the editable settings of one index column and shows them in a property grid, where the
 * globalized category, display-name and type-converter attributes drive what the user sees. The
 * visible sort-direction text and the hidden sort-direction enum are kept in step through the text
 * property's setter. GetScript then turns the column name, and for key columns the enum's script
 * string, into a column entry for an index script.
 */
using System;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.GlobalizedProperties;
using System.ComponentModel;


namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public sealed class IndexColumnProperties
    {
        string _columnName;
        string _dataType;
        int _size;
        EnumColumnsSortingDirection _columnSortDir;
        /// <summary>
        /// Globalized sort-direction text shown in the grid; only the ColumnSortDirString setter
        /// maps it back onto _columnSortDir.
        /// </summary>
        string _columnSortDirString;
        bool _notNulls;
        EnumIndexColumnType _columnType;
        bool _computed;
        bool _toAdd;

        /// <summary>
        /// The text starts as the globalized Ascending name while the enum starts as Default, and
        /// the two are only brought together when ColumnSortDirString is assigned a different
        /// value. _notNulls and _computed keep their default of false.
        /// </summary>
        public IndexColumnProperties()
		{
            _columnName = string.Empty;
            _dataType = string.Empty;
            _size = 0;
            _columnSortDir = EnumColumnsSortingDirection.Default;
            _columnSortDirString = DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Ascending);
            _columnType = EnumIndexColumnType.Original;
            _toAdd = false;
		}

        public IndexColumnProperties(EnumIndexColumnType columnType) : this()
        {
            _columnType = columnType;
        }

        /// <summary>
        /// Copies every field one by one, so the copy can be changed without touching the source.
        /// Passing null throws a NullReferenceException on the first field read.
        /// </summary>
        public IndexColumnProperties(IndexColumnProperties columnProps)
        {
            _columnName = columnProps._columnName;
            _dataType = columnProps._dataType;
            _size = columnProps._size;
            _columnSortDir = columnProps._columnSortDir;
            _columnSortDirString = columnProps._columnSortDirString;
            _notNulls = columnProps._notNulls;
            _columnType = columnProps._columnType;
            _toAdd = columnProps._toAdd;
            _computed = columnProps.Computed;
        }

        /// <summary>
        /// Copies the source column and then overrides only its column type, for example to turn an
        /// Original column into a KeyColumn.
        /// </summary>
        public IndexColumnProperties(IndexColumnProperties columnProps, EnumIndexColumnType columnType) : this(columnProps)
        {
            _columnType = columnType;
        }

        #region Properties Section

        [ToadVersion(12.9), Browsable(false)]
        public bool Computed
        {
            get { return this._computed; }
            set { this._computed = value; }
        }

        [ReadOnly(true)]
        [GlobalizedCategory("DoeIndexColumnCategory")]
        [GlobalizedDisplayName("DoeIndexColumnPropertyName")]
		public string ColumnName
		{
            get { return _columnName; }
            set {
                if (value != _columnName)
                {
                    _columnName = value;
                }
            }
		}

        [ReadOnly(true)]
        [GlobalizedCategory("DoeIndexColumnCategory")]
        [GlobalizedDisplayName("DoeIndexColumnPropertyDataType")]
        public string DataType
        {
            get { return _dataType; }
            set
            {
                if (value != _dataType)
                {
                    _dataType = value;
                }
            }
        }
        
        [ReadOnly(true)]
        [GlobalizedCategory("DoeIndexColumnCategory")]
        [GlobalizedDisplayName("DoeIndexColumnPropertySize")]
        public int Size
        {
            get { return _size; }
            set
            {
                if (value != _size)
                {
                    _size = value;
                }
            }
        }

        [ReadOnly(true)]
        [GlobalizedCategory("DoeIndexColumnCategory")]
        [GlobalizedDisplayName("DoeIndexColumnPropertyAllowNulls")]
        public bool NotNull
        {
            get { return _notNulls; }
            set
            {
                if (value != _notNulls)
                {
                    _notNulls = value;
                }
            }
        }

        /// <summary>
        /// Hidden from the grid; users change it through ColumnSortDirString, whose setter assigns
        /// this property.
        /// </summary>
        [Browsable(false)]
        public EnumColumnsSortingDirection ColumnSortDirection
		{
            get { return _columnSortDir; }
            set
            {
                if (value != _columnSortDir)
                {
                    _columnSortDir = value;
                }
            }
		}



        [GlobalizedCategory("DoeIndexColumnCategory")]
        [GlobalizedDisplayName("DoeIndexColumnPropertySortDirection")]
        [TypeConverter(typeof(StringSortDirTypeConverter))]
        [RegExValidator(null, @"^([Aa]scending|[Dd]escending)$", null)]
        public string ColumnSortDirString
		{
            get { return _columnSortDirString; }
            // Runs the mapping only when the text actually changes. The comparison against each
            // globalized name is exact and case-sensitive, so text matching neither the Ascending
            // nor the Descending name sets the enum to Default. For example, if the globalized
            // Descending name is "Descending", assigning "Descending" sets Descending.
            set
            {
                if (value != _columnSortDirString)
                {
                    _columnSortDirString = value;
                    if (_columnSortDirString.Equals(DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Ascending)))
                    {
                        this.ColumnSortDirection = EnumColumnsSortingDirection.Ascending;
                    }
                    else if (_columnSortDirString.Equals(DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Descending)))
                    {
                        this.ColumnSortDirection = EnumColumnsSortingDirection.Descending;
                    }
                    else
                    {
                        this.ColumnSortDirection = EnumColumnsSortingDirection.Default;
                    }
                }
            }
		}

        [Browsable(false)]
        public EnumIndexColumnType ColumnType
        {
            get { return _columnType; }
            set
            {
                if (value != _columnType)
                {
                    _columnType = value;
                }
            }
        }

        [Browsable(false)]
        public bool ToAdd
        {
            get { return _toAdd; }
            set
            {
                if (value != _toAdd)
                {
                    _toAdd = value;
                }
            }
        }

        #endregion

        #region System.Object members

        /// <summary>
        /// Two instances are equal when they are of exactly the same runtime type and have the same
        /// column name; data type, size, sort direction and column type are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            IndexColumnProperties propsP = (IndexColumnProperties)obj;
            return (this._columnName == propsP._columnName);
        }

        /// <summary>
        /// Hashes a string built from name, data type and size; for example, column "Id" of type
        /// "int" with size 4 hashes the string "Id/int/4".
        /// </summary>
        public override int GetHashCode()
        {
            return string.Format("{0}/{1}/{2}", _columnName, _dataType, _size).GetHashCode();
        }

        #endregion
        
        /// <summary>
        /// Same as calling the column-type constructor, so the other fields get the
        /// default-constructor values.
        /// </summary>
        public static IndexColumnProperties CreateColumn(EnumIndexColumnType columnType)
        {
            IndexColumnProperties props = new IndexColumnProperties(columnType);
            return props;
        }
                    
        /// <summary>
        /// Only key columns carry a sort direction in the script: the bracketed name followed by
        /// the script string of ColumnSortDirection. Other column types return just the bracketed
        /// name.
        /// </summary>
        public string GetScript()
        {
			if (_columnType == EnumIndexColumnType.KeyColumn)
			{
                return string.Format("{0} {1}", DoeUtils.EncloseInSquareBrackets(ColumnName), Torritix.Common.Attributes.AttributeUtils.GetScriptString(ColumnSortDirection));
			}
            else
			{
                return DoeUtils.EncloseInSquareBrackets(ColumnName);
			}
        }
    }
}
