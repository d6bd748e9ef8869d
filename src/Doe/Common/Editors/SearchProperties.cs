/*
 * Holds the search text and case option of a find operation for a property grid, with globalized
 * category and names and a fixed order that puts the text first.
 */
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
  /// <summary>
  /// Options of a find operation shown in a property grid.
  /// </summary>
  public sealed class SearchProperties : GlobalizedObject
  {
    #region Fields

    private EnumCaseIgnoreOrMatch _enumCaseIgnoreOrMatch;
    /// <summary>
    /// Starts empty, so the grid shows a blank field rather than null.
    /// </summary>
    private string _searchStr = "";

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

    [GlobalizedCategory("Find Options")]
    [PropertyOrder(20)]
    [GlobalizedName("Case-sensitive")]
    public EnumCaseIgnoreOrMatch EnumCase
    {
      get { return _enumCaseIgnoreOrMatch; }
      set { _enumCaseIgnoreOrMatch = value; }
    }

    #endregion

    #region Methods

    protected override bool PropertyFilter(PropertyDescriptor oProp)
    {
      // Every property passes the filter, so both options are shown.
      return true;
    }

    protected override bool ForceReadOnly(PropertyDescriptor oProp)
    {
      // No property is forced read-only, so both stay editable.
      return false;
    }

    #endregion
  }
}
