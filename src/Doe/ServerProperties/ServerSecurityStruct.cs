using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
  /// <summary>
  /// Auto layout lets the runtime reorder fields, so this struct has no fixed memory layout for
  /// interop.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  public struct ServerSecurityStruct : ICloneable
  {
    /// <summary>
    /// Unlike Empty, Default fills the strings with String.Empty and names each enum value
    /// explicitly. Empty leaves strings null and enums at zero.
    /// </summary>
    public static ServerSecurityStruct Default
    {
      get
      {
        return new ServerSecurityStruct
                 {
                   AuthenticationType = EnumAuthenticationTypeSS.SqlServerAuthType,
                   AuditLevel = EnumServiceAuditLevelType.None,
                   AcountName = String.Empty,
                   AllowC2AuditMode = false,
                   CommonCriteriaComplianceEnabled = false,
                   CrossDBOwnershipChainingEnabled = false,
                   AllowUpdates = false,
                   UseProxy = false,
                   ProxyName = String.Empty,
                   UseProxyPassword = false,
                   ProxyPassword = String.Empty
                 };
      }
    }

    public EnumAuthenticationTypeSS AuthenticationType;
    public EnumServiceAuditLevelType AuditLevel;
    public string AcountName;
    public bool AllowC2AuditMode;
    public bool CommonCriteriaComplianceEnabled;
    public bool CrossDBOwnershipChainingEnabled;
    public bool AllowUpdates;
    public bool UseProxy;
    public string ProxyName;
    public bool UseProxyPassword;
    public string ProxyPassword;

    /// <summary>
    /// This is a writable static field, so an assignment here changes it for every user.
    /// </summary>
    public static ServerSecurityStruct Empty = new ServerSecurityStruct();

    #region Support Methods

    /// <summary>
    /// Static equal for this type
    /// </summary>
    /// <param name="serverSecurityStructSource">Source</param>
    /// <param name="serverSecurityStructTarget">Target</param>
    /// <returns>Is Equal</returns>
    public static bool Equals(ServerSecurityStruct serverSecurityStructSource, ServerSecurityStruct serverSecurityStructTarget)
    {
      return serverSecurityStructSource.Equals(serverSecurityStructTarget);
    }

    /// <summary>
    /// Equal two this types
    /// </summary>
    /// <param name="serverSecurityStruct">This type value for compare</param>
    /// <returns>Is Equal</returns>
    public bool Equals(ServerSecurityStruct serverSecurityStruct)
    {
      // This is ValueType.Equals, which compares field by field, strings by value. The method
      // always returns exactly its result.
      bool retBase = base.Equals(serverSecurityStruct);
      if (!retBase)
        return retBase;

      return true;
    }

    /// <summary>
    /// Equal two objects. The because we use try some types and not only this type
    /// </summary>
    /// <param name="oDefaultConnectionsStruct">Object for compare</param>
    /// <returns>Is equal</returns>
    public override bool Equals(object oDefaultConnectionsStruct)
    {
      // Any object is accepted; a value of another type compares unequal.
      return base.Equals(oDefaultConnectionsStruct);
    }

    /// <summary>
    /// Create Hash code
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
      // ValueType.GetHashCode gives equal hash codes for values that Equals treats as equal.
      return base.GetHashCode();
    }

    /// <summary>
    /// Define overload equal operation
    /// </summary>
    /// <param name="serverSecurityStructSource">source</param>
    /// <param name="serverSecurityStructTarget">target</param>
    /// <returns>Is Equal</returns>
    public static bool operator ==(ServerSecurityStruct serverSecurityStructSource, ServerSecurityStruct serverSecurityStructTarget)
    {
      return serverSecurityStructSource.Equals(serverSecurityStructTarget);
    }

    /// <summary>
    /// Define overload not equal operation
    /// </summary>
    /// <param name="serverSecurityStructSource">source</param>
    /// <param name="serverSecurityStructTarget">target</param>
    /// <returns>Is not equal</returns>
    public static bool operator !=(ServerSecurityStruct serverSecurityStructSource, ServerSecurityStruct serverSecurityStructTarget)
    {
      return !(serverSecurityStructSource == serverSecurityStructTarget);
    }

    /// <summary>
    /// Deep copy. Clone requires
    /// </summary>
    /// <returns>Deep copy</returns>
    public object Clone()
    {
      return CloneDeep();
    }

    /// <summary>
    /// Create deep copy.
    /// </summary>
    /// <returns>Clone</returns>
    public ServerSecurityStruct CloneDeep()
    {
      // Assigning the struct copies every field. The strings are shared, but they are immutable,
      // so the copy and the original stay independent.
      ServerSecurityStruct defaultConnectionsStruct = this;
      return defaultConnectionsStruct;
    }

    #endregion
  }
}
