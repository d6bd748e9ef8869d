/*
 * Holds one boundary value of a partition function and converts it between the stored object and
 * the text shown for editing, using the column data type from the shared
 * PartitionFunctionProperties. Reading RangeValueBrowsable formats the value by type family.
 * Writing it stores the typed text and then replaces it with its own formatted form, so after an
 * edit RValue holds a string. For datetimeoffset columns, a rejected edit is repaired by taking
 * back one component at a time from the previous value. Each instance gets a GUID Id, which
 * GetCurNumber uses to find its position in the list owned by the properties object.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Doe.Base;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Doe.PartitionFunctions
{
    /// <summary>
    /// Range Value class to represent a definite range
    /// </summary>
    public class RangeValue
    {
        /// <summary>
        /// Shared with the other range values of the same function. It supplies the column type
        /// that selects every format, and the list that GetCurNumber and TotalRanges read, so it
        /// must be set before any of those members are used.
        /// </summary>
        private PartitionFunctionProperties _PFProperties;

        /// <summary>
        /// Constructor
        /// </summary>
        public RangeValue(PartitionFunctionProperties pfProperties)
        {
            _PFProperties = pfProperties;
        }

        /// <summary>
        /// RangeValue constructor
        /// </summary>
        public RangeValue(PartitionFunctionProperties pfProperties, object rangeValue)
        {
            _PFProperties = pfProperties;
            // The value is stored exactly as given; it is only normalized when assigned through
            // RangeValueBrowsable.
            _rValue = rangeValue;
        }

        private object _rValue;
        /// <summary>
        /// Range Value
        /// </summary>
        public object RValue
        {
            get 
            { 
                return _rValue;
            }
            set
            {
                _rValue = value;
            }
         }

        /// <summary>
        /// Turns RValue into display text by the type family of the partition column, checked in
        /// the order date, integer, float, string. A value that cannot be read for its family
        /// yields an empty string rather than an exception, and the setter uses that empty result
        /// as its sign of invalid input.
        /// </summary>
        private string RangeValueBrowsableGet()
        {
            if (RValue == null)
            {
                return string.Empty;
            }

            //DateTimeOffset - could be a datetime2 without any offset or could be datetimeoffset 
            if (_PFProperties.PartFuncType.IsDateTypeIndicator)
            {
                if (RValue is DateTime)
                {
                    DateTime tmpDate = (DateTime)RValue;
                    return tmpDate.ToString(DateTimeFormat);
                }
                if (RValue is DateTimeOffset)
                {
                    DateTimeOffset tmpDate = (DateTimeOffset)RValue;
                    return tmpDate.ToString(DateTimeFormat);
                }
                //some incorrect DateTime value
                DateTimeOffset dt = DateTimeOffset.MinValue;
                // Neither DateTime nor DateTimeOffset, e.g. text typed by the user. It is shown
                // only if it parses, and a parsed MinValue is treated the same as a failed parse.
                bool DateOk = DateTimeOffset.TryParse(RValue.ToString(), out dt);
                if (DateOk && dt != DateTimeOffset.MinValue)
                {
                    return dt.ToString(DateTimeFormat);
                }
                return string.Empty;
            }
            if (_PFProperties.PartFuncType.IsIntegerTypeIndicator)
            {
                long num;
                // Text that parses as a long is returned exactly as stored, so "007" stays "007"
                // and is not reformatted to "7".
                bool NumberOk = long.TryParse(RValue.ToString(), out num);
                if (NumberOk)
                {
                    return RValue.ToString();
                }

                if (RValue == null)
                {
                    return string.Empty;
                }

                // Booleans map to bit values: false gives "0" and true gives "1". The strings
                // "true" and "false" in any letter case are mapped the same way below, and
                // anything else in an integer column shows as empty.
                if (RValue is bool)
                {
                    if ((bool)RValue == false)
                    {
                        return "0";
                    }
                    return "1";                    
                }

                if (string.Compare("true", RValue.ToString(), true) == 0)
                {
                    return "1";
                }

                if (string.Compare("false", RValue.ToString(), true) == 0)
                {
                    return "0";
                }

                return string.Empty;
                
            }
            if (_PFProperties.PartFuncType.IsFloatTypeIndicator)
            {
                double num;
                // As with integers, valid text is kept as stored. double.TryParse follows the
                // current culture, so whether a decimal comma passes depends on it.
                bool NumberOk = double.TryParse(RValue.ToString(), out num);
                if (NumberOk)
                {
                    return RValue.ToString();
                }
                return string.Empty;
            }
            if (_PFProperties.PartFuncType.IsStringTypeIndicator)
            {
                // Dates in a string-typed column are still formatted, using the fallback that
                // DateTimeFormat chooses from the runtime type of the value.
                if (RValue is DateTime)
                {
                    return ((DateTime)RValue).ToString(DateTimeFormat);
                }
            
                if (RValue is DateTimeOffset)
                {
                    return ((DateTimeOffset)RValue).ToString(DateTimeFormat);
                }

                return RValue.ToString();
            }

            // Types outside the four families show the value's own ToString.
            return RValue.ToString();
        }

        /// <summary>
        /// Range Value formatted
        /// </summary>
        public string RangeValueBrowsable
        {
            get
            {
                return RangeValueBrowsableGet();
            }
            set
            {
                // The old value and its text are kept so that a rejected datetimeoffset edit can
                // be undone or repaired.
                object tmpRValue = RValue;
                string tmpVal = RangeValueBrowsableGet();
                RValue = value;
                // Round-trips the new text through the formatter, so RValue ends up as normalized
                // text. For an integer column, "TRUE" becomes "1", and an unparsable date becomes
                // an empty string.
                RValue = RangeValueBrowsableGet();
                // The repair below runs only for datetimeoffset columns that had a displayable
                // value before the edit. Other types keep the normalized result, even when it is
                // empty.
                if (_PFProperties.PartFuncType.IsDatetimeoffsetIndicator && !string.IsNullOrEmpty(tmpVal))
                {
                    // Clearing the text is accepted as is, leaving the normalized empty value.
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }
                    string curVal = RangeValueBrowsableGet();
                    // An empty result here means the formatter rejected the new text, e.g. a 30
                    // February.
                    if (string.IsNullOrEmpty(curVal))
                    {                        
                        DateTimeOffset currentDTO = DateTimeOffset.Now;
                        // The previous text is parsed so each of its components can stand in for
                        // the corresponding new one.
                        DateTimeOffset.TryParse(tmpVal, out currentDTO);
                        DateTimeOffset updatedDTO = DateTimeOffset.Now;
                        
                        string tmpyear = currentDTO.Year.ToString();
                        string tmpmonth = currentDTO.Month.ToString();
                        string tmpday = currentDTO.Day.ToString();
                        string tmphour = currentDTO.Hour.ToString();
                        string tmpminute = currentDTO.Minute.ToString();
                        string tmpsec = currentDTO.Second.ToString();
                        string tmpoffset = currentDTO.Offset.ToString();
                        // TimeSpan text has a sign only when negative ("-05:00:00"). A positive
                        // offset such as 01:00:00 gets a "+" so that the first six characters give
                        // "+01:00", matching the zzz layout.
                        if (!tmpoffset.StartsWith("+") && !tmpoffset.StartsWith("-"))
                        {
                            tmpoffset = "+" + tmpoffset;
                        }
                        tmpoffset = tmpoffset.Substring(0, 6);
                        
                        
                        // These fixed offsets assume the input is laid out as "yyyy-MM-dd HH:mm:ss
                        // zzz", e.g. "2024-02-30 10:00:00 +01:00"; shorter text keeps the value
                        // from before the edit.
                        if (value.Length < 26)
                        {
                            RValue = tmpRValue;
                            return;
                        }
                        string year = value.Substring(0, 4);
                        string month = value.Substring(5, 2);
                        string day = value.Substring(8, 2);
                        string hour = value.Substring(11, 2);
                        string minute = value.Substring(14, 2);
                        string sec = value.Substring(17, 2);
                        string offset = value.Substring(20, 6);

                        // Tries the new text with one component at a time replaced by the old one,
                        // in the order year, month, day, hour, minute, second, offset, and keeps
                        // the first combination that parses. Given "2024-02-30 10:00:00 +01:00"
                        // after an old value in March, the year swap still names 30 February, so
                        // the month swap is tried next with month "3". Components taken from the
                        // old value are not zero-padded.
                        curVal = MakeDateTimeOffset(tmpyear, month, day, hour, minute, sec, offset);
                        if (!string.IsNullOrEmpty(curVal))
                        {
                            RValue = curVal;
                            return;
                        }

                        curVal = MakeDateTimeOffset(year, tmpmonth, day, hour, minute, sec, offset);
                        if (!string.IsNullOrEmpty(curVal))
                        {
                            RValue = curVal;
                            return;
                        }

                        curVal = MakeDateTimeOffset(year, month, tmpday, hour, minute, sec, offset);
                        if (!string.IsNullOrEmpty(curVal))
                        {
                            RValue = curVal;
                            return;
                        }

                        curVal = MakeDateTimeOffset(year, month, day, tmphour, minute, sec, offset);
                        if (!string.IsNullOrEmpty(curVal))
                        {
                            RValue = curVal;
                            return;
                        }
                        curVal = MakeDateTimeOffset(year, month, day, hour, tmpminute, sec, offset);
                        if (!string.IsNullOrEmpty(curVal))
                        {
                            RValue = curVal;
                            return;
                        }

                        curVal = MakeDateTimeOffset(year, month, day, hour, minute, tmpsec, offset);
                        if (!string.IsNullOrEmpty(curVal))
                        {
                            RValue = curVal;
                            return;
                        }

                        curVal = MakeDateTimeOffset(year, month, day, hour, minute, sec, tmpoffset);
                        if (!string.IsNullOrEmpty(curVal))
                        {
                            RValue = curVal;
                            return;
                        }

                        // No single substitution produced a valid date, so the value from before
                        // the edit is restored.
                        RValue = tmpRValue; 
                    }
                }
            }
        }

        /// <summary>
        /// Joins the parts in the yyyy-MM-dd HH:mm:ss zzz layout, parses them, and returns the
        /// result rendered in DateTimeOffsetFormat, or an empty string on failure. The setter reads
        /// an empty result as a signal to try the next combination.
        /// </summary>
        private string MakeDateTimeOffset(string year, string month, string day, string hour, string minute, string sec, string offset)
        {
            string val = string.Format("{0}-{1}-{2} {3}:{4}:{5} {6}", year, month, day, hour, minute, sec, offset);
            DateTimeOffset dto = DateTimeOffset.Now;
            bool ok = DateTimeOffset.TryParse(val, out dto);
            if (ok)
            {
                return dto.ToString(DateTimeOffsetFormat);
            }
            return string.Empty; 
        }

        
        /// <summary>
        /// DateTimeOffset format
        /// </summary>
        public static readonly string DateTimeOffsetFormat = "yyyy-MM-dd HH:mm:ss zzz";

        /// <summary>
        /// Date/time format
        /// </summary>
        public string DateTimeFormat
        {
            get
            {
                string ret = string.Empty;
                // Picks the format from the column's declared type; datetime, smalldatetime and
                // datetime2 share the short universal format.
                switch (_PFProperties.PartFuncType.DataTypeStandard)
                {
                    case EnumDataTypeStandard.datetime_:
                        ret = ConstStrings.DataFormat_UniversalTimeShort;
                        break;
                    case EnumDataTypeStandard.smalldatetime_:
                        ret = ConstStrings.DataFormat_UniversalTimeShort;
                        break;
                    case EnumDataTypeStandard.date_:
                        ret = "yyyy-MM-dd";
                        break;
                    case EnumDataTypeStandard.time_:
                        ret = "HH:mm:ss";
                        break;
                    case EnumDataTypeStandard.datetime2_:
                        ret = ConstStrings.DataFormat_UniversalTimeShort;
                        break;
                    case EnumDataTypeStandard.datetimeoffset_:
                        ret = DateTimeOffsetFormat;
                        break;
                    default:
                        break;
                }
                // For other column types, such as a string column holding a date, the runtime type
                // of the stored value decides the format.
                if (string.IsNullOrEmpty(ret))
                {
                    if (_rValue is DateTime)
                    {
                        ret = ConstStrings.DataFormat_UniversalTimeShort;
                    }
                    if (_rValue is DateTimeOffset)
                    {
                        ret = DateTimeOffsetFormat;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Assigned once per instance from a new GUID. It is the identity GetCurNumber searches
        /// for, so two instances holding equal values still have distinct Ids.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        /// <summary>
        /// Id
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Current value number
        /// </summary>
        public int GetCurNumber()
        {
            // Returns -1 for a missing or empty list, and 0 for a single entry without checking
            // that the entry is this instance. Otherwise it returns the index whose Id matches, or
            // -1 if this value is not in the list. For a list of three where this value is second,
            // the loop returns 1.
            if (RangeValuesList == null || RangeValuesList.Count < 1)
            {
                return -1;
            }
            if (RangeValuesList.Count == 1)
            {
                return 0;
            }
            for (int i = 0; i < RangeValuesList.Count; i++)
            {
                if (RangeValuesList[i].Id == Id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Range Values list
        /// </summary>
        public List<RangeValue> RangeValuesList
        {
            get
            {
                // The list lives on the shared properties object, so every RangeValue built with
                // the same properties sees the same entries.
                return _PFProperties.RangeValuesList;
            }
        }

        /// <summary>
        /// Total ranges count
        /// </summary>
        public int TotalRanges
        {
            get
            {
                // Counts the same shared list that GetCurNumber searches.
                return _PFProperties.RangeValuesList.Count;
            }
        }
    }
}
