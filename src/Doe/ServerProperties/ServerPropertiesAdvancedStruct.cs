using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
  /// <summary>
  /// The advanced settings of a server (sp_configure values). The editor keeps the configured and the running values in two copies and
  /// scripts each value that differs from the loaded one.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  public struct ServerPropertiesAdvancedStruct : ICloneable
  {
    /// <summary>
    /// The values a new server starts with; the loader overwrites each one it reads.
    /// </summary>
    public static ServerPropertiesAdvancedStruct Default
    {
      get
      {
        return new ServerPropertiesAdvancedStruct
                 {
                   ContainedDbAuthenticationEnabled = false,
                   CursorThreshold = -1,
                   DefaultFullTestLanguageID = 1033,
                   MaxTextReplicationSize = 65536,
                   ScanForStartupProcedures = false,
                   AWEEnabled = false,
                   IndexCreateMemory = 0,
                   Locks = 0,
                   NetPacketSize = 4096,
                   OpenObjects = 0,
                   QueryWaitTimeout = -1,
                   RemoteLoginTimeout = 10,
                   FileStreamAccessLevel = EnumFileStreamAccessLevel.Disabled,
                   DefaultTraceEnabled = true
                 };
      }
    }

    public bool ContainedDbAuthenticationEnabled;
    public int CursorThreshold;
    public int DefaultFullTestLanguageID;
    public int MaxTextReplicationSize;
    public bool ScanForStartupProcedures;
    public bool AWEEnabled;
    public int IndexCreateMemory;
    public int Locks;
    public int NetPacketSize;
    public int OpenObjects;
    public int QueryWaitTimeout;
    public int RemoteLoginTimeout;
    public EnumFileStreamAccessLevel FileStreamAccessLevel;
    public bool DefaultTraceEnabled;

    public static ServerPropertiesAdvancedStruct Empty = new ServerPropertiesAdvancedStruct();

    #region Support Methods

    /// <summary>
    /// Static equal for this type
    /// </summary>
    public static bool Equals(ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructSource, ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructTarget)
    {
      return serverPropertiesAdvancedStructSource.Equals(serverPropertiesAdvancedStructTarget);
    }

    /// <summary>
    /// Equal two this types: field by field, strings by value.
    /// </summary>
    public bool Equals(ServerPropertiesAdvancedStruct serverPropertiesAdvancedStruct)
    {
      return base.Equals(serverPropertiesAdvancedStruct);
    }

    public override bool Equals(object oServerPropertiesAdvancedStruct)
    {
      return base.Equals(oServerPropertiesAdvancedStruct);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public static bool operator ==(ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructSource, ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructTarget)
    {
      return serverPropertiesAdvancedStructSource.Equals(serverPropertiesAdvancedStructTarget);
    }

    public static bool operator !=(ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructSource, ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructTarget)
    {
      return !(serverPropertiesAdvancedStructSource == serverPropertiesAdvancedStructTarget);
    }

    public object Clone()
    {
      return CloneDeep();
    }

    /// <summary>
    /// Create deep copy: every field is a value or an immutable string, so a copy of the struct
    /// is enough.
    /// </summary>
    public ServerPropertiesAdvancedStruct CloneDeep()
    {
      return this;
    }

    #endregion
  }
}
