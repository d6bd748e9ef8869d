/*
 * Abstract serializable base for SQL filter settings whose pattern conversion always goes through
 * the shared SSPatternConverter.Instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Torritix.Common.Attributes;
using Quest.Toad.Filter;
using Quest.Toad.Settings;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

#nullable disable
namespace Quest.Toad.SqlServer.Filter
{
  [Serializable]
  public abstract class SSSqlFilterInfo : SqlFilterInfo
  {
    public SSSqlFilterInfo()
    {
    }

    public SSSqlFilterInfo(SSSqlFilterInfo copy)
      : base((SqlFilterInfo) copy)
    {
    }

    public SSSqlFilterInfo(SerializationInfo sinfo, StreamingContext sc)
    {
      // Deserialization fills this object's fields through ModuleSettings.CustomDeserializer after
      // the parameterless base constructor runs.
      ModuleSettings.CustomDeserializer(this, sinfo, sc);
    }

    /// <summary>
    /// The converter is not stored per instance, so copies and deserialized objects all return the
    /// same converter.
    /// </summary>
    [ThreadSafe]
    [Browsable(false)]
    public override PatternConverter PatternConversion => SSPatternConverter.Instance;
  }
}
