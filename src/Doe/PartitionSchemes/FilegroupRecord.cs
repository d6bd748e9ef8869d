/*
 * Represents one row of a partition scheme's filegroup list: a range text, a filegroup name, and
 * flags for empty, FILESTREAM and NEXT USED. The range text is built from boundary values and the
 * owning scheme's function LEFT/RIGHT setting, or it is a localized NEXT USED label. Reading
 * Filegroup hides the name when the record's FILESTREAM flag differs from the scheme's.
 * FilegroupBrowsable bundles the name and flags into a FilegroupField for editing and writes all
 * three back.
 */
using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.PartitionSchemes
{
  /// <summary>
  /// Partition Scheme Filegroup Record
  /// </summary>
  public class FilegroupRecord
  {
    private string _range;
    private string _filegroup = string.Empty;
    private PartitionSchemeProperties _PSProperties;
    private bool _nextUsed;
    /// <summary>
    /// Each record gets a new GUID string when it is created, and Id exposes it read-only.
    /// </summary>
    private string _id = Guid.NewGuid().ToString();
    private bool _isEmpty;
    private bool _isFilestream;

    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="psProperties"></param>
    public FilegroupRecord(PartitionSchemeProperties psProperties)
    {
      _PSProperties = psProperties;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pfProperties"></param>
    /// <param name="minValue"></param>
    /// <param name="maxValue"></param>
    public FilegroupRecord(PartitionSchemeProperties pfProperties, string minValue, string maxValue)
    {
      _PSProperties = pfProperties;
      _range = Compose(minValue, maxValue);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pfProperties"></param>
    /// <param name="isNextUsed"></param>
    public FilegroupRecord(PartitionSchemeProperties pfProperties, bool isNextUsed)
    {
      _PSProperties = pfProperties;
      // The record is marked as NEXT USED, and its range shows a localized label instead of
      // boundary values.
      _nextUsed = true;
      _range = Global.GetString(typeof(FilegroupRecord), "«NEXT USED»");
    }

    /// <summary>
    /// Range
    /// </summary>
    public string Range
    {
      get { return _range; }
      set { _range = value; }
    }

    /// <summary>
    /// Filegroup
    /// </summary>
    public string Filegroup
    {
      get
      {
        // On a FILESTREAM mismatch the name reads empty, but _filegroup keeps its value, so the
        // name reappears once the flags match again.
        if (_PSProperties.IsFilestream != IsFilestream)
          return string.Empty;
        return _isEmpty ? string.Empty : _filegroup;
      }
      set { _filegroup = value; }
    }

    /// <summary>
    /// Filegroup
    /// </summary>
    public FilegroupField FilegroupBrowsable
    {
      // The setter assigns Filegroup first, then the empty and FILESTREAM flags.
      get { return new FilegroupField(Filegroup, IsFilestream) { IsEmpty = _isEmpty, IsFilestream = IsFilestream }; }
      set
      {
        Filegroup = value.Filegroup;
        IsEmpty = value.IsEmpty;
        IsFilestream = value.IsFilestream;
      }
    }

    /// <summary>
    /// Is Filestream
    /// </summary>
    public bool IsFilestream
    {
      get { return _isFilestream; }
      set { _isFilestream = value; }
    }

    /// <summary>
    /// Is Empty
    /// </summary>
    public bool IsEmpty
    {
      // A record counts as empty when it is explicitly marked, or when it is NEXT USED and its
      // Filegroup reads empty, which includes the FILESTREAM mismatch case.
      get { return (string.IsNullOrEmpty(Filegroup) && IsNextUsed) || _isEmpty; }
      set { _isEmpty = value; }
    }

    /// <summary>
    /// ID
    /// </summary>
    public string Id
    {
      get { return _id; }
    }

    /// <summary>
    /// Tells if next used
    /// </summary>
    public bool IsNextUsed
    {
      get { return _nextUsed; }
      set { _nextUsed = value; }
    }

    /// <summary>
    /// Composes range
    /// </summary>
    /// <param name="minValue"></param>
    /// <param name="maxValue"></param>
    /// <returns></returns>
    private string Compose(string minValue, string maxValue)
    {
      string range = string.Empty;
      // Without an owning scheme, no range can be composed.
      if (_PSProperties == null)
        return string.Empty;

      string rangeLeft;
      string rangeRight;
      // LEFT puts the boundary in the lower partition, giving min < value <= max. RIGHT gives min
      // <= value < max. For example, LEFT with 10 and 20 gives "10 < value <= 20", with the
      // localized word in place of value.
      if (_PSProperties.FunctionProperties.LeftOrRight == EnumLeftRight.Left)
      {
        rangeLeft = " < ";
        rangeRight = " <= ";
      }
      else
      {
        rangeLeft = " <= ";
        rangeRight = " < ";
      }

      string val = Global.GetString(typeof(FilegroupRecord), "value");
      range = minValue + rangeLeft + val + rangeRight + maxValue;

      return range;
    }

  }
}
