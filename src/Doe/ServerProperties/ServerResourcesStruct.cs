using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
  /// <summary>
  /// The processor, memory and thread settings of a server (sp_configure values). The editor keeps the configured and the running values in two copies and
  /// scripts each value that differs from the loaded one.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  public struct ServerResourcesStruct : ICloneable
  {
    /// <summary>
    /// The values a new server starts with; the loader overwrites each one it reads.
    /// </summary>
    public static ServerResourcesStruct Default
    {
      get
      {
        return new ServerResourcesStruct
                 {
                   AffinityMaskCPU = 0,
                   AffinityMaskIO = 0,
                   AffinityMaskCPU64 = 0,
                   AffinityMaskIO64 = 0,
                   MaxWorkerThreads = 0,
                   BoostServerPriority = false,
                   LightweightPooling = false,
                   MaxDegreeParallelism = 0,
                   CostThresholdParallelism = 5,
                   MinServerMemory = 0,
                   MaxServerMemory = 2147483647,
                   MinQueryMemory = 1024,
                   SetMemoryWorkingSet = false
                 };
      }
    }

    public int AffinityMaskCPU;
    public int AffinityMaskIO;
    public int AffinityMaskCPU64;
    public int AffinityMaskIO64;
    public int MaxWorkerThreads;
    public bool BoostServerPriority;
    public bool LightweightPooling;
    public int MaxDegreeParallelism;
    public int CostThresholdParallelism;
    public int MinServerMemory;
    public int MaxServerMemory;
    public int MinQueryMemory;
    public bool SetMemoryWorkingSet;

    public static ServerResourcesStruct Empty = new ServerResourcesStruct();

    #region Support Methods

    /// <summary>
    /// Static equal for this type
    /// </summary>
    public static bool Equals(ServerResourcesStruct serverResourcesStructSource, ServerResourcesStruct serverResourcesStructTarget)
    {
      return serverResourcesStructSource.Equals(serverResourcesStructTarget);
    }

    /// <summary>
    /// Equal two this types: field by field, strings by value.
    /// </summary>
    public bool Equals(ServerResourcesStruct serverResourcesStruct)
    {
      return base.Equals(serverResourcesStruct);
    }

    public override bool Equals(object oServerResourcesStruct)
    {
      return base.Equals(oServerResourcesStruct);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public static bool operator ==(ServerResourcesStruct serverResourcesStructSource, ServerResourcesStruct serverResourcesStructTarget)
    {
      return serverResourcesStructSource.Equals(serverResourcesStructTarget);
    }

    public static bool operator !=(ServerResourcesStruct serverResourcesStructSource, ServerResourcesStruct serverResourcesStructTarget)
    {
      return !(serverResourcesStructSource == serverResourcesStructTarget);
    }

    public object Clone()
    {
      return CloneDeep();
    }

    /// <summary>
    /// Create deep copy: every field is a value or an immutable string, so a copy of the struct
    /// is enough.
    /// </summary>
    public ServerResourcesStruct CloneDeep()
    {
      return this;
    }

    #endregion
  }
}
