/*
 * Static helpers that turn wizard values into display text. LoggingMode and TransferSteps members
 * get text from Global.GetString, and byte arrays become a hex literal. The object overload picks
 * one of these by the value's runtime type and otherwise falls back to the value's own ToString.
 * GetRandomString builds strings of characters from a fixed code range, using a seed that moves on
 * with each call.
 */
using System;
using System.Text;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
    sealed internal class ToStringHelper
    {
        /// <summary>
        /// Seed base taken from the current millisecond, 0 to 999, when the class is first used. It
        /// grows by one on each GetRandomString call.
        /// </summary>
        private static int s_randomStart = System.DateTime.Now.Millisecond;

        public static string ServerAgentProxyName
        {
            get
            {
                // Looked up through Global.GetString on every read and not cached.
                return Global.GetString(typeof(ToStringHelper), "SQL Agent Service Account");
            }
        }

        public static string GetRandomString(int length)
        {
            // Each call seeds a new Random from the counter and then increments it, so calls made
            // in quick succession get different seeds rather than sharing a time-based one.
            Random random = new Random(s_randomStart++);
            char[] randomChars = new char[length];
            for (int i = 0; i < length; i++)
            {
                // Random.Next excludes its upper bound, so codes run from 'A' through 'y'. That
                // range includes the non-letter characters between 'Z' and 'a'. A length of 0
                // returns an empty string.
                randomChars[i] = Convert.ToChar(random.Next(Convert.ToInt32('A'), Convert.ToInt32('z')));
            }

            return new string(randomChars);
        }



        #region ToString methods

        /// <summary>
        /// The type checks run in order. A null argument matches none of them and throws
        /// NullReferenceException at value.ToString().
        /// </summary>
        public static string ToString(object value)
        {
            if (value is LoggingMode)
            {
                return ToString((LoggingMode)value);
            }

            if (value is Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps)
            {
                return ToString((Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps)value);
            }

            if (value is byte[])
            {
                return ToString((byte[])value);
            }

            return value.ToString();
        }

        /// <summary>
        /// Only EventLog and LogFile get text from Global.GetString; any other value falls back to
        /// the enum's own name.
        /// </summary>
        public static string ToString(LoggingMode value)
        {
            switch (value)
            {
                case LoggingMode.EventLog:
                    return Global.GetString(typeof(ToStringHelper), "Windows Event Log");
                case LoggingMode.LogFile:
                    return Global.GetString(typeof(ToStringHelper), "Log File");
            }

            return value.ToString();
        }

        /// <summary>
        /// The six listed steps each map to a phrase looked up through Global.GetString. Any other
        /// value returns the enum member name.
        /// </summary>
        public static string ToString(Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps value)
        {
            switch (value)
            {
                case Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps.AddConnectionParamsToPackage:
                    return Global.GetString(typeof(ToStringHelper), "Add connection params to package");
                case Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps.AddDatabaseObjectsToPackage:
                    return Global.GetString(typeof(ToStringHelper), "Add database objects to package");
                case Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps.SavePackageToServer:
                    return Global.GetString(typeof(ToStringHelper), "Save package to server");
                case Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps.CreateAgentJob:
                    return Global.GetString(typeof(ToStringHelper), "Create agent job");
                case Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps.ScheduleAgentJob:
                    return Global.GetString(typeof(ToStringHelper), "Schedule agent job");
                case Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL.TransferSteps.ExecuteAgentJob:
                    return Global.GetString(typeof(ToStringHelper), "Execute agent job");
            }

            return value.ToString();
        }

        public static string ToString(byte[] value)
        {
            // A null or zero-length array is written as the word NULL instead of an empty hex
            // literal.
            if (value == null || value.Length == 0)
            {
                return "NULL";
            }
            else
            {
                // The result holds two characters for the prefix plus two hex digits per byte. For
                // example, three bytes give 8 characters.
                char[] chars = new char[value.Length * 2 + 2];
                chars[0] = '0';
                chars[1] = 'x';
                for (int i = 0; i < value.Length; ++i)
                {
                    // The high nibble goes at offset i*2+2 and the low nibble right after it, both
                    // as uppercase hex digits. For example, bytes 0x1F and 0xA0 produce "0x1FA0".
                    switch (value[i] >> 4)
                    {
                        case 0: chars[i * 2 + 2] = '0'; break;
                        case 1: chars[i * 2 + 2] = '1'; break;
                        case 2: chars[i * 2 + 2] = '2'; break;
                        case 3: chars[i * 2 + 2] = '3'; break;
                        case 4: chars[i * 2 + 2] = '4'; break;
                        case 5: chars[i * 2 + 2] = '5'; break;
                        case 6: chars[i * 2 + 2] = '6'; break;
                        case 7: chars[i * 2 + 2] = '7'; break;
                        case 8: chars[i * 2 + 2] = '8'; break;
                        case 9: chars[i * 2 + 2] = '9'; break;
                        case 10: chars[i * 2 + 2] = 'A'; break;
                        case 11: chars[i * 2 + 2] = 'B'; break;
                        case 12: chars[i * 2 + 2] = 'C'; break;
                        case 13: chars[i * 2 + 2] = 'D'; break;
                        case 14: chars[i * 2 + 2] = 'E'; break;
                        case 15: chars[i * 2 + 2] = 'F'; break;
                    }

                    switch (value[i] & 0x0F)
                    {
                        case 0: chars[i * 2 + 3] = '0'; break;
                        case 1: chars[i * 2 + 3] = '1'; break;
                        case 2: chars[i * 2 + 3] = '2'; break;
                        case 3: chars[i * 2 + 3] = '3'; break;
                        case 4: chars[i * 2 + 3] = '4'; break;
                        case 5: chars[i * 2 + 3] = '5'; break;
                        case 6: chars[i * 2 + 3] = '6'; break;
                        case 7: chars[i * 2 + 3] = '7'; break;
                        case 8: chars[i * 2 + 3] = '8'; break;
                        case 9: chars[i * 2 + 3] = '9'; break;
                        case 10: chars[i * 2 + 3] = 'A'; break;
                        case 11: chars[i * 2 + 3] = 'B'; break;
                        case 12: chars[i * 2 + 3] = 'C'; break;
                        case 13: chars[i * 2 + 3] = 'D'; break;
                        case 14: chars[i * 2 + 3] = 'E'; break;
                        case 15: chars[i * 2 + 3] = 'F'; break;
                    }
                }
                // Each slot has been filled by the two switches, since a nibble is always 0 to 15.
                return new string(chars);
            }
        }

        #endregion
    }
}
