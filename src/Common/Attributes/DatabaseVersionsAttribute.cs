/*
 * Marks one property or field with a start value, held by the string-valued base attribute, and an
 * optional end value that stays empty unless the two-argument constructor or the setter assigns
 * it.
 */
using System;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
  public sealed class DatabaseVersionsAttribute : StringValuedAttribute
  {
    /// <summary>
    /// Starts as an empty string, not null, so a one-argument use still yields a non-null ValueEnd.
    /// </summary>
    private string _sValueEnd = string.Empty;

    public DatabaseVersionsAttribute(string sValue)
      : base(sValue)
    { }

    public DatabaseVersionsAttribute(string sValue, string sValueEnd)
      : base(sValue)
    {
      _sValueEnd = sValueEnd;
    }

    public string ValueEnd
    {
      get { return _sValueEnd; }
      set { _sValueEnd = value; }
    }
  }
}
