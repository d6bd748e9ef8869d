/*
 * Marks a field or property with a single registry subkey string, which the constructor passes to
 * StringValuedAttribute as its value.
 */
using System;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
  public sealed class RegistrySubkeyAttribute : StringValuedAttribute
  {
    public RegistrySubkeyAttribute(string sRegistrySubkey) : base( sRegistrySubkey)
    {}
  }
}
