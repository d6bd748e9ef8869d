/*
 * Records which notification methods an operator uses for one named alert, and compares instances
 * by value over all four fields.
 */
using System;
using System.Runtime.InteropServices;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;



namespace Quest.Toad.SqlServer.Doe.Operators
{
  [StructLayout(LayoutKind.Auto)]
  public struct AlertUseOperatorPropertiesStruct
  {
    /// <summary>
    /// Zero-initialized, so AlertName is null here, unlike Default where it is empty. Under Equals
    /// the two are therefore unequal.
    /// </summary>
    public static AlertUseOperatorPropertiesStruct Empty = new AlertUseOperatorPropertiesStruct();
    public string AlertName;
    public bool UseEmail;
    public bool UseNetSend;
    public bool UseEmailPager;
    /// <summary>
    /// True when at least one of the three methods is on.
    /// </summary>
    public bool UseOperator
    {
      get
      {
        return UseEmail || UseNetSend || UseEmailPager;
      }
    }
    public static AlertUseOperatorPropertiesStruct Default
    {
      get
      {
        AlertUseOperatorPropertiesStruct defaultPropertiesStruct;
        defaultPropertiesStruct.AlertName = string.Empty;
        defaultPropertiesStruct.UseEmail = false;
        defaultPropertiesStruct.UseNetSend = false;
        defaultPropertiesStruct.UseEmailPager = false;
        return defaultPropertiesStruct;
      }
    }
    public static bool Equals(AlertUseOperatorPropertiesStruct defaultPropertiesStructSource,
    AlertUseOperatorPropertiesStruct defaultPropertiesStructTarget)
    {
      return defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget);
    }
    /// <summary>
    /// Every Equals overload and both operators fall back to ValueType.Equals, which compares the
    /// fields one by one. Two structs are equal only when the alert names and all three flags
    /// match.
    /// </summary>
    public bool Equals(AlertUseOperatorPropertiesStruct boundUDTPropertiesStruct)
    {
      return base.Equals(boundUDTPropertiesStruct);
    }
    
    public override bool Equals(object oDefaultPropertiesStruct)
    {
      return base.Equals(oDefaultPropertiesStruct);
    }
    
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    public static bool operator == (AlertUseOperatorPropertiesStruct defaultPropertiesStructSource,
    AlertUseOperatorPropertiesStruct defaultPropertiesStructTarget)
    {
      return defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget);
    }
    public static bool operator != (AlertUseOperatorPropertiesStruct defaultPropertiesStructSource,
    AlertUseOperatorPropertiesStruct defaultPropertiesStructTarget)
    {
      return !(defaultPropertiesStructSource == defaultPropertiesStructTarget);
    }
  }
}
