/*
 * Holds the options of a log search: the text to find, the case handling and the column. Each is a
 * plain property backed by one field, with no checks in its getter or setter. Each property
 * carries order, category and name attributes for the search form's property grid. PropertyFilter
 * returns true and ForceReadOnly returns false for every descriptor, with no case for any single
 * property.
 */
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Norlera.SqlServerLogs
{
    /// <summary>
    /// Options of a search in a log view, shown in the search form's property grid.
    /// </summary>
    public sealed class SearchProperties : GlobalizedObject
    {
        #region Fields

        /// <summary>
        /// Starts as an empty string rather than null, so the getter returns a non-null value until
        /// a null is set.
        /// </summary>
        private string _searchStr = "";
        /// <summary>
        /// Holds the enum's default value until the setter is called.
        /// </summary>
        private EnumCaseIgnoreOrMatch _enumCaseIgnoreOrMatch;
        /// <summary>
        /// Starts at Message, the enum's default value, until the grid sets it.
        /// </summary>
        private EnumColumnSearch _enumColumnSearch;

        #endregion

        #region Constructors

        public SearchProperties()
        {
        }

        #endregion

        #region Properties

        [PropertyOrder(10)]
        [GlobalizedCategory("Find Options")]
        [GlobalizedName("Find for")]
        public string SearchStr
        {
            get { return _searchStr; }
            set { _searchStr = value; }
        }

        [PropertyOrder(20)]
        [GlobalizedCategory("Find Options")]
        [GlobalizedName("Case-sensitive")]
        public EnumCaseIgnoreOrMatch EnumCase
        {
            get { return _enumCaseIgnoreOrMatch; }
            set { _enumCaseIgnoreOrMatch = value; }
        }

        [PropertyOrder(30)]
        [GlobalizedCategory("Find Options")]
        [GlobalizedName("Column")]
        public EnumColumnSearch EnumColumn
        {
            get { return _enumColumnSearch; }
            set { _enumColumnSearch = value; }
        }

        #endregion

        #region Methods

        protected override bool PropertyFilter(PropertyDescriptor oProp)
        {
            return true;
        }

        protected override bool ForceReadOnly(PropertyDescriptor oProp)
        {
            return false;
        }

        #endregion
    }
}
