/*
 * A time of day edited in a property grid through three drop-downs. Hours, minutes and seconds
 * each expose an EditorData built lazily from the stored integers, and their setters parse the
 * chosen text back into those integers. Value joins the integers to today's date, and ToString
 * formats that result. Equals, GetHashCode, the operators and cloning all work from the three
 * integers alone.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;


namespace Quest.Toad.SqlServer.Doe.Common.TimeEditor
{
   public sealed class TimeValue : BaseGlobalizedObject, ICloneable
   {
      private int hours = 0;
      private int minutes = 0;
      /// <summary>
      /// The only constructor copies all three parts from a DateTime, so these defaults, including
      /// 30 seconds, are always overwritten.
      /// </summary>
      private int seconds = 30;
      /// <summary>
      /// Each EditorData is created on the first getter call and then reused; the setters update it
      /// in place and expect it to exist already.
      /// </summary>
      private EditorData hoursData = null;
      private EditorData minutesData = null;
      private EditorData secondsData = null;

      [TypeConverter(typeof(HourValueTypeConverter))]
      [GlobalizedName("Hours")]
      [RefreshProperties(RefreshProperties.All)]
      [GlobalizedCategory("General")]
      [Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.DropDownEditorSimple),typeof(UITypeEditor))]
      [PropertyOrder(10)]
      public EditorData Hours
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            if(hoursData == null)
            {
               hoursData = new EditorData();
               CultureInfo ci = CultureInfo.CurrentCulture;
               // An empty AM designator means a 24-hour culture, which gets the plain list 0 to 23
               // below.
               if(ci.DateTimeFormat.AMDesignator!=string.Empty)
               {
                  hoursData.ValuesList = new ArrayList();
                  // The twelve-hour list runs 0 AM to 11 AM, then 12 PM, then 1 PM to 11 PM for
                  // hours 13 to 23.
                  for(int i = 0;i<24;i++)
                  {
                     if(i<12)
                     {
                        hoursData.ValuesList.Add(string.Format("{0} AM",i));
                     }
                     else if(i==12)
                     {
                        hoursData.ValuesList.Add(string.Format("{0} PM",i));
                     }
                     else
                     {
                        hoursData.ValuesList.Add(string.Format("{0} PM",i-12));
                     }
                  }
                  //we display in localised format.
                  if(hours<12)
                  {
                     hoursData.ToStringValue = hours.ToString()+"AM";
                     hoursData.ObjectValue = hours.ToString()+"AM";
                  }
                  else
                  {
                     hoursData.ToStringValue = hours.ToString()+"PM";
                     hoursData.ObjectValue = hours.ToString()+"PM";
                  }
               }
               else
               {
                  hoursData.ValuesList = new ArrayList();
                  for(int i = 0;i<24;i++)
                  {
                     hoursData.ValuesList.Add(i.ToString());
                  }

                  hoursData.ToStringValue = hours.ToString();
                  hoursData.ObjectValue = hours.ToString();
               }
            }
            return hoursData;
         }
         set
         {
            // A null ObjectValue leaves the hour unchanged.
            if(value.ObjectValue!=null)
            {
               int iValue;
               // The text is lower-cased and stripped of am, pm and spaces before int.Parse, so "3
               // PM" becomes 3; any other characters make int.Parse throw FormatException.
               string l_s = value.ObjectValue.ToString().ToLower().Replace("am",string.Empty).Replace("pm",string.Empty).Replace(" ",string.Empty);
               iValue = int.Parse(l_s);
               if(!value.ObjectValue.ToString().ToLower().Contains("pm"))
               {

                  hours = iValue;
                  // This writes into the existing hoursData, so the getter must have run first;
                  // after a set the hour shows as a plain 24-hour number with no suffix.
                  hoursData.ToStringValue = hours.ToString();
                  hoursData.ObjectValue = hours.ToString();
               }
               else if(value.ObjectValue.ToString().ToLower().Contains("pm"))
               {
                  // A PM value below 12 gains 12, so "1 PM" gives 13 while "12 PM" stays 12. Text
                  // with neither suffix is taken as a plain hour by the branch above.
                  hours = iValue < 12 ? iValue+12 : iValue;
                  hoursData.ToStringValue = hours.ToString();
                  hoursData.ObjectValue = hours.ToString();
               }
            }
         }
      }

      [Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.DropDownEditorSimple),typeof(UITypeEditor))]
      [GlobalizedCategory("General")]
      [PropertyOrder(20)]
      [RefreshProperties(RefreshProperties.All)]
      [TypeConverter(typeof(MinuteValueTypeConverter))]
      [GlobalizedName("Minutes")]
      public EditorData Minutes
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            if(minutesData == null)
            {
               minutesData = new EditorData();
               minutesData.ValuesList = new ArrayList();
               // Minutes are offered in steps of ten: 0, 10, 20, 30, 40 and 50.
               for(int i = 0;i<60;i+=10)
               {
                  minutesData.ValuesList.Add(i.ToString());
               }

               minutesData.ToStringValue = minutes.ToString();
               minutesData.ObjectValue = minutes.ToString();
            }
            return minutesData;
         }
         set
         {
            // ObjectValue must be a string holding a whole number, or the cast or the parse
            // throws; an unchanged value leaves everything as it is.
            int min = int.Parse((string)value.ObjectValue);
            if(minutes != min)
            {
               minutes = min;
               minutesData.ToStringValue = minutes.ToString();
               minutesData.ObjectValue = minutes.ToString();
            }
         }
      }

      [TypeConverter(typeof(SecondValueTypeConverter))]
      [Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.DropDownEditorSimple),typeof(UITypeEditor))]
      [GlobalizedCategory("General")]
      [PropertyOrder(30)]
      [RefreshProperties(RefreshProperties.All)]
      [GlobalizedName("Seconds")]
      public EditorData Seconds
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            if(secondsData == null)
            {
               secondsData = new EditorData();
               secondsData.ValuesList = new ArrayList();
               for(int i = 0;i<60;i+=10)
               {
                  secondsData.ValuesList.Add(i.ToString());
               }

               secondsData.ToStringValue = seconds.ToString();
               secondsData.ObjectValue = seconds.ToString();
            }
            return secondsData;
         }
         set
         {
            // Follows the same rules as the Minutes setter: the string is parsed to an int, and
            // secondsData is updated only when the value changes.
            int sec = int.Parse((string)value.ObjectValue);
            if(seconds != sec)
            {
               seconds = sec;
               secondsData.ToStringValue = seconds.ToString();
               secondsData.ObjectValue = seconds.ToString();
            }
         }
      }

      [Browsable(false)]
      public DateTime Value
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            DateTime l_dtNow = System.DateTime.Now;
            // The date comes from the clock on each read, so the date changes from day to day
            // while the time stays fixed; out-of-range parts make the DateTime constructor throw.
            DateTime dt = new DateTime(l_dtNow.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes, seconds);
            return dt;
         }
      }

      public TimeValue(DateTime dt)
         : base()
      {
         this.hours = dt.Hour;
         this.minutes = dt.Minute;
         this.seconds = dt.Second;

         DefaultEditable = true;
         DefaultVisible = true;
      }

      public override string ToString()
      {
         string ret;
         try
         {
            // The text uses the current culture's long time pattern, and any exception from Value
            // gives an empty string.
            ret = Value.ToLongTimeString();
         }
         catch
         {
            ret = string.Empty;
         }
         return ret;
      }

      protected override void CalculateEditable()
      {
         SetEditable("Seconds",true);
         SetEditable("Minutes",true);
         SetEditable("Seconds",true);
      }

      protected override void CalculateVisible()
      {
         SetVisible("Seconds",true);
         SetVisible("Minutes",true);
         SetVisible("Seconds",true);
         SetVisible("ScriptOptions",false);
      }

      // override object.Equals
      public override bool Equals(
      object oTimeValue
      )
      {
         bool bEquals = false;

         TimeValue l_tTimeValue = oTimeValue as TimeValue;

         bEquals = l_tTimeValue != null;

         if(bEquals)
            bEquals = (this.hours == l_tTimeValue.hours && this.minutes == l_tTimeValue.minutes && this.seconds == l_tTimeValue.seconds);

         return bEquals;
      }

      // override object.GetHashCode
      public override int GetHashCode()
      {
         int l_nResult = hours.GetHashCode();
         l_nResult ^= minutes.GetHashCode();
         // XOR lets different times collide: 10:20:30 gives 10 ^ 20 ^ 30 = 0, the same as 0:0:0,
         // which is allowed because equal times still hash alike.
         l_nResult ^= seconds.GetHashCode();
         return l_nResult;
      }

      #region Operators

      public static bool operator==(TimeValue timeValueSource,TimeValue timeValueTarget)
      { return Equals( timeValueSource,timeValueTarget ); }
      public static bool operator!=(TimeValue timeValueSource,TimeValue timeValueTarget)
      { return ! ( timeValueSource == timeValueTarget ); }

      #endregion Operators

      #region ICloneable Members

      public override BaseGlobalizedObject CloneDeep()
      {
         // The copy is rebuilt from Value, so it has the same three integers but gets fresh
         // EditorData objects on first access.
         TimeValue l_tvResult = new TimeValue(this.Value);
         return l_tvResult;
      }

      public object Clone()
      {
         return CloneDeep();
      }

      #endregion
   }
}
