/*
 * Value type holding one job's notification settings for an operator: the job name and when to
 * notify by e-mail, net send and pager. Empty is the zero-initialised value, while Default sets an
 * empty job name and Never for all three settings. All equality members route through
 * ValueType.Equals, which compares the four fields by value.
 */
using System;
using System.Runtime.InteropServices;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Operators
{
   [StructLayout(LayoutKind.Auto)]
   public struct JobUseOperatorPropertiesStruct
   {
      /// <summary>
      /// JobName is null here, so Empty never equals Default, whose JobName is String.Empty.
      /// </summary>
      public static JobUseOperatorPropertiesStruct Empty = new JobUseOperatorPropertiesStruct();

      public String JobName;
      public EnumNotifyWhen EmailWhen;
      public EnumNotifyWhen NetSendWhen;
      public EnumNotifyWhen EmailPagerWhen;

      public static JobUseOperatorPropertiesStruct Default
      {
         get
         {
            JobUseOperatorPropertiesStruct jobUseOperatorPropertiesStruct = new JobUseOperatorPropertiesStruct();
            jobUseOperatorPropertiesStruct.JobName = String.Empty;
            jobUseOperatorPropertiesStruct.EmailWhen = EnumNotifyWhen.Never;
            jobUseOperatorPropertiesStruct.NetSendWhen = EnumNotifyWhen.Never;
            jobUseOperatorPropertiesStruct.EmailPagerWhen = EnumNotifyWhen.Never;
            return jobUseOperatorPropertiesStruct;
         }
      }
        #region Equals
      public static bool Equals(JobUseOperatorPropertiesStruct defaultPropertiesStructSource, JobUseOperatorPropertiesStruct defaultPropertiesStructTarget)
      {
         return defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget);
      }

      /// <summary>
      /// ValueType.Equals compares each field, using value equality for the string, so two structs
      /// with the same name text and settings are equal.
      /// </summary>
      public bool Equals(JobUseOperatorPropertiesStruct boundUDTPropertiesStruct)
      {
         return base.Equals(boundUDTPropertiesStruct);
      }

      public override bool Equals(Object oDefaultPropertiesStruct)
      {
         return base.Equals(oDefaultPropertiesStruct);
      }

      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      /// <summary>
      /// Both operators go through Equals, so == compares all four fields and != is its exact
      /// negation.
      /// </summary>
      public static bool operator ==(JobUseOperatorPropertiesStruct defaultPropertiesStructSource, JobUseOperatorPropertiesStruct defaultPropertiesStructTarget)
      {
         return defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget);
      }

      public static bool operator !=(JobUseOperatorPropertiesStruct defaultPropertiesStructSource, JobUseOperatorPropertiesStruct defaultPropertiesStructTarget)
      {
         return !(defaultPropertiesStructSource == defaultPropertiesStructTarget);
      }
      #endregion
   }
}
