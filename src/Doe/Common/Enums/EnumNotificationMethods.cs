/*
 * Notification channels as bit flags, so they combine: Email with NetSend is 5, and All is 7.
 */
using System;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    [Flags]
    public enum EnumNotificationMethods
    {
        [GlobalizedName("None")]
        None=0,
        [GlobalizedName("Email")]
        Email=1,
        [GlobalizedName("Email Pager")]
        EmailPager=2,
        [GlobalizedName("Net Send")]
        NetSend=4,
        /// <summary>
        /// Summing 1, 2 and 4 sets every bit, so All contains each single method.
        /// </summary>
        [GlobalizedName("All")]
        All=1+2+4
    }
    
}
