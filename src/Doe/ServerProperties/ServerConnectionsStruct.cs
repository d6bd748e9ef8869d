using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
  /// <summary>
  /// The connection settings of a server (sp_configure values). The editor keeps the configured and the running values in two copies and
  /// scripts each value that differs from the loaded one.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  public struct ServerConnectionsStruct : ICloneable
  {
    /// <summary>
    /// The values a new server starts with; the loader overwrites each one it reads.
    /// </summary>
    public static ServerConnectionsStruct Default
    {
      get
      {
        return new ServerConnectionsStruct
                 {
                   UserConnectionsMaxNumber = 0,
                   UserOptions = EnumUserOptions.None,
                   RemoteAccessOn = true,
                   RemoteQueryTimeout = 600,
                   RemoteProcedureThroughDTC = false
                 };
      }
    }

    public int UserConnectionsMaxNumber;
    public EnumUserOptions UserOptions;
    public bool RemoteAccessOn;
    public int RemoteQueryTimeout;
    public bool RemoteProcedureThroughDTC;

    public static ServerConnectionsStruct Empty = new ServerConnectionsStruct();

    #region Support Methods

    /// <summary>
    /// Static equal for this type
    /// </summary>
    public static bool Equals(ServerConnectionsStruct serverConnectionsStructSource, ServerConnectionsStruct serverConnectionsStructTarget)
    {
      return serverConnectionsStructSource.Equals(serverConnectionsStructTarget);
    }

    /// <summary>
    /// Equal two this types: field by field, strings by value.
    /// </summary>
    public bool Equals(ServerConnectionsStruct serverConnectionsStruct)
    {
      return base.Equals(serverConnectionsStruct);
    }

    public override bool Equals(object oServerConnectionsStruct)
    {
      return base.Equals(oServerConnectionsStruct);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public static bool operator ==(ServerConnectionsStruct serverConnectionsStructSource, ServerConnectionsStruct serverConnectionsStructTarget)
    {
      return serverConnectionsStructSource.Equals(serverConnectionsStructTarget);
    }

    public static bool operator !=(ServerConnectionsStruct serverConnectionsStructSource, ServerConnectionsStruct serverConnectionsStructTarget)
    {
      return !(serverConnectionsStructSource == serverConnectionsStructTarget);
    }

    public object Clone()
    {
      return CloneDeep();
    }

    /// <summary>
    /// Create deep copy: every field is a value or an immutable string, so a copy of the struct
    /// is enough.
    /// </summary>
    public ServerConnectionsStruct CloneDeep()
    {
      return this;
    }

    #endregion
  }
}
