using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
  /// <summary>
  /// The general settings of a server: default paths, language, backup and mail options (sp_configure and instance settings). The editor keeps the configured and the running values in two copies and
  /// scripts each value that differs from the loaded one.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  public struct ServerSettingsStruct : ICloneable
  {
    /// <summary>
    /// The values a new server starts with; the loader overwrites each one it reads.
    /// </summary>
    public static ServerSettingsStruct Default
    {
      get
      {
        return new ServerSettingsStruct
                 {
                   FillFactor = 0,
                   MediaRetentionDays = 0,
                   TapeLoadWaitTime = -1,
                   CompressBackups = false,
                   RecoveryIntervalTime = 0,
                   DefaultDataPath = String.Empty,
                   DefaultLogPath = String.Empty,
                   DefaultLanguageID = 0,
                   AllowNestedTriggers = true,
                   TwoDigitYearCutoffBase = 2049,
                   QueryGovernorCostLimit = 0,
                   EnableSQLMail = false,
                   SQLMailProfileName = String.Empty,
                   CLREnabled = false,
                   ShowAdvancedOptions = false
                 };
      }
    }

    public int FillFactor;
    public int MediaRetentionDays;
    public int TapeLoadWaitTime;
    public bool CompressBackups;
    public int RecoveryIntervalTime;
    public string DefaultDataPath;
    public string DefaultLogPath;
    public int DefaultLanguageID;
    public bool AllowNestedTriggers;
    public int TwoDigitYearCutoffBase;
    public int QueryGovernorCostLimit;
    public bool EnableSQLMail;
    public string SQLMailProfileName;
    public bool CLREnabled;
    public bool ShowAdvancedOptions;

    public static ServerSettingsStruct Empty = new ServerSettingsStruct();

    #region Support Methods

    /// <summary>
    /// Static equal for this type
    /// </summary>
    public static bool Equals(ServerSettingsStruct serverSettingsStructSource, ServerSettingsStruct serverSettingsStructTarget)
    {
      return serverSettingsStructSource.Equals(serverSettingsStructTarget);
    }

    /// <summary>
    /// Equal two this types: field by field, strings by value.
    /// </summary>
    public bool Equals(ServerSettingsStruct serverSettingsStruct)
    {
      return base.Equals(serverSettingsStruct);
    }

    public override bool Equals(object oServerSettingsStruct)
    {
      return base.Equals(oServerSettingsStruct);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public static bool operator ==(ServerSettingsStruct serverSettingsStructSource, ServerSettingsStruct serverSettingsStructTarget)
    {
      return serverSettingsStructSource.Equals(serverSettingsStructTarget);
    }

    public static bool operator !=(ServerSettingsStruct serverSettingsStructSource, ServerSettingsStruct serverSettingsStructTarget)
    {
      return !(serverSettingsStructSource == serverSettingsStructTarget);
    }

    public object Clone()
    {
      return CloneDeep();
    }

    /// <summary>
    /// Create deep copy: every field is a value or an immutable string, so a copy of the struct
    /// is enough.
    /// </summary>
    public ServerSettingsStruct CloneDeep()
    {
      return this;
    }

    #endregion
  }
}
