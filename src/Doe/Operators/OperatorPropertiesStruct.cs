/*
 * Holds an operator's settings: name, enabled flag, e-mail, net send and pager addresses,
 * last-notification times, pager hours per day type, pager days, and the alerts and jobs that use
 * it. Equality works in two stages. First a field-wise check runs through ValueType.Equals, with
 * the Alerts and Jobs lists copied in from the other side so their references can't decide the
 * result. Then the list contents are compared through DoeUtils.Compare. The == operator and the
 * typed Equals take that path, while the object override and GetHashCode stay purely field-wise.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Operators
{
    [StructLayout(LayoutKind.Auto)]
    public struct OperatorPropertiesStruct : ICloneable
    {
        public string OperatorName;
        public bool OperatorEnabled;
        public string EmailAddress;
        public string NetSendAddress;
        public string EmailPagerAddress;
        public DateTime LastEmail;
        public DateTime LastNetSend;
        public DateTime LastEmailPager;
        public bool ActiveAlways;
        public DateTime WeekdayPagerStartTime;
        public DateTime WeekdayPagerEndTime;
        public DateTime SaturdayPagerStartTime;
        public DateTime SaturdayPagerEndTime;
        public DateTime SundayPagerStartTime;
        public DateTime SundayPagerEndTime;
        public EnumDayOfWeek PagerDays;
        public List<AlertUseOperatorPropertiesStruct> Alerts;
        public List<JobUseOperatorPropertiesStruct> Jobs;
        public Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>> BoundColumnsNames;

        /// <summary>
        /// Every field holds its default: null strings and lists, DateTime.MinValue times, and
        /// PagerDays at its zero value. The field is not readonly, so an assignment to it changes
        /// what every later reader gets.
        /// </summary>
        public static OperatorPropertiesStruct Empty = new OperatorPropertiesStruct();

        /// <summary>
        /// Builds a new value on each get, using the current local date. Read on any day,
        /// WeekdayPagerStartTime is that day at 08:00 and WeekdayPagerEndTime that day at 18:00,
        /// and the Saturday and Sunday hours reuse both values. Strings are empty rather than null,
        /// while the lists and BoundColumnsNames stay null.
        /// </summary>
        public static OperatorPropertiesStruct Default
        {
            get
            {
                OperatorPropertiesStruct operatorPropertiesStruct = new OperatorPropertiesStruct();
                operatorPropertiesStruct.OperatorName = string.Empty;
                operatorPropertiesStruct.EmailAddress = string.Empty;
                operatorPropertiesStruct.OperatorEnabled = true;
                operatorPropertiesStruct.NetSendAddress = string.Empty;
                operatorPropertiesStruct.EmailPagerAddress = string.Empty;
                operatorPropertiesStruct.ActiveAlways = true;
                operatorPropertiesStruct.WeekdayPagerStartTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 0);
                operatorPropertiesStruct.WeekdayPagerEndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);
                operatorPropertiesStruct.SaturdayPagerStartTime = operatorPropertiesStruct.WeekdayPagerStartTime;
                operatorPropertiesStruct.SaturdayPagerEndTime = operatorPropertiesStruct.WeekdayPagerEndTime;
                operatorPropertiesStruct.SundayPagerStartTime = operatorPropertiesStruct.WeekdayPagerStartTime;
                operatorPropertiesStruct.SundayPagerEndTime = operatorPropertiesStruct.WeekdayPagerEndTime;
                operatorPropertiesStruct.PagerDays = EnumDayOfWeek.Never;
                operatorPropertiesStruct.Alerts = null;
                operatorPropertiesStruct.Jobs = null;
                operatorPropertiesStruct.BoundColumnsNames = null;

                return operatorPropertiesStruct;
            }
        }

        /// <summary>
        /// Returns false at the first stage that differs. The out values start as Empty and true
        /// and keep those values if the field-wise stage fails. Otherwise they hold what
        /// DoeUtils.Compare reported, and the Jobs comparison overwrites bFoundInFirst whenever the
        /// Alerts match.
        /// </summary>
        public static bool Compare(OperatorPropertiesStruct operatorPropertiesStruct1, OperatorPropertiesStruct operatorPropertiesStruct2,
            out AlertUseOperatorPropertiesStruct alertUseOperatorStructKeyFound, out JobUseOperatorPropertiesStruct jobUseOperatorStructFound, out bool bFoundInFirst)
        {
            alertUseOperatorStructKeyFound = AlertUseOperatorPropertiesStruct.Empty;
            jobUseOperatorStructFound = JobUseOperatorPropertiesStruct.Empty;
            bFoundInFirst = true;

            // The copy takes the second value's list references, so object.Equals, which ends in
            // the field-wise override, treats Alerts and Jobs as equal. Every other field,
            // BoundColumnsNames included, must still match by its own Equals.
            OperatorPropertiesStruct operatorPropertiesStruct1Copy = operatorPropertiesStruct1;
            operatorPropertiesStruct1Copy.Alerts = operatorPropertiesStruct2.Alerts;
            operatorPropertiesStruct1Copy.Jobs = operatorPropertiesStruct2.Jobs;

            bool bRv = object.Equals(operatorPropertiesStruct1Copy, operatorPropertiesStruct2);

            if(!bRv)
            {
                return bRv;
            }
            // The list contents are compared here on the original, unmodified arguments.
            bRv = DoeUtils.Compare<AlertUseOperatorPropertiesStruct>(operatorPropertiesStruct1.Alerts, operatorPropertiesStruct2.Alerts, 
                false, out alertUseOperatorStructKeyFound, out bFoundInFirst);

            if(!bRv)
            {
                return bRv;
            }
            bRv = DoeUtils.Compare<JobUseOperatorPropertiesStruct>(operatorPropertiesStruct1.Jobs, operatorPropertiesStruct2.Jobs,
                false, out jobUseOperatorStructFound, out bFoundInFirst);

            return bRv;
        }

        public static bool Equals(OperatorPropertiesStruct operatorPropertiesStructSource, OperatorPropertiesStruct operatorPropertiesStructTarget)
        {
            return operatorPropertiesStructSource.Equals(operatorPropertiesStructTarget);
        }
        public bool Equals(OperatorPropertiesStruct operatorPropertiesStruct)
        {
            // Field-wise check first, with Alerts and Jobs left out of it. Only if that passes
            // are the list contents compared through Compare.
            OperatorPropertiesStruct operatorPropertiesStructCopy = operatorPropertiesStruct;
            operatorPropertiesStructCopy.Alerts = Alerts;
            operatorPropertiesStructCopy.Jobs = Jobs;
            bool bRv = base.Equals(operatorPropertiesStructCopy);

            if(!bRv)
            {
                return bRv;
            }
            // These locals only receive Compare's out values, and this method discards them.
            // Compare also runs the field-wise check again before it compares the lists.
            AlertUseOperatorPropertiesStruct alertUseOperatorStructKeyFound = AlertUseOperatorPropertiesStruct.Empty;
            JobUseOperatorPropertiesStruct jobUseOperatorStructFound = JobUseOperatorPropertiesStruct.Empty;

            bool bFoundInFirst = true;

            return Compare(this, operatorPropertiesStruct, out alertUseOperatorStructKeyFound, out jobUseOperatorStructFound, out bFoundInFirst);
        }

        /// <summary>
        /// Stays field-wise. A boxed comparison counts Alerts and Jobs as equal only when both
        /// sides refer to the same lists or both are null, so it can return false where == returns
        /// true.
        /// </summary>
        public override bool Equals(object oDefaultPropertiesStruct)
        {
            return base.Equals(oDefaultPropertiesStruct);
        }

        public override int GetHashCode()
        {
            // XORs the field-based hash with the reference hash codes of the two lists, with a
            // null list counting as 0.
            return base.GetHashCode() ^ (Alerts == null ? 0 : Alerts.GetHashCode()) ^ (Jobs == null ? 0 : Jobs.GetHashCode());
        }

        /// <summary>
        /// Goes through the typed Equals, so the list contents, not the list references, decide the
        /// result.
        /// </summary>
        public static bool operator ==(OperatorPropertiesStruct operatorPropertiesStructSource, OperatorPropertiesStruct operatorPropertiesStructTarget)
        {
            return operatorPropertiesStructSource.Equals(operatorPropertiesStructTarget);
        }
        public static bool operator !=(OperatorPropertiesStruct operatorPropertiesStructSource, OperatorPropertiesStruct operatorPropertiesStructTarget)
        {
            return !(operatorPropertiesStructSource == operatorPropertiesStructTarget);
        }

        /// <summary>
        /// Returns the deep copy boxed as object, so callers must unbox it to
        /// OperatorPropertiesStruct.
        /// </summary>
        public object Clone()
        {
            return CloneDeep();
        }
        public OperatorPropertiesStruct CloneDeep()
        {
            // Struct assignment copies every field. The two lists are then replaced by new lists
            // that hold the same elements, so adding to or removing from a clone's list leaves the
            // source untouched. Null lists stay null, and BoundColumnsNames still refers to the
            // same dictionary.
            OperatorPropertiesStruct newOperatorPropertiesStruct = this;
            if (Alerts != null)
            {
                newOperatorPropertiesStruct.Alerts =
                    new List<AlertUseOperatorPropertiesStruct>(Alerts);
            }
            if (Jobs != null)
            {
                newOperatorPropertiesStruct.Jobs =
                    new List<JobUseOperatorPropertiesStruct>(Jobs);
            }
            return newOperatorPropertiesStruct;
        }
    }
}
