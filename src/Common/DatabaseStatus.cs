/*
 * Flags enum of database states, each tagged with an icon index. Inaccessible (62) is not a bit of
 * its own but the union Restoring | RecoveryPending | Recovering | Suspect | Offline
 * (2+4+8+16+32).
 */
using System;
using System.Xml.Serialization;
using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Common
{
    // Types of database status
    [Serializable]
    [Flags]
    public enum DatabaseStatus
    {
        [IconIndex(352)] Copying = 32768,
        [IconIndex(352)] AutoClosed = 512,
        [IconIndex(206)] EmergencyMode = 256,
        [IconIndex(352)] Inaccessible = 62,
        [IconIndex(206)] Normal = 1,
        [IconIndex(352)] Offline = 32,
        [IconIndex(352)] Recovering = 8,
        [IconIndex(352)] RecoveryPending = 4,
        [IconIndex(352)] Restoring = 2,
        [IconIndex(352)] Shutdown = 128,
        [IconIndex(206)] Standby = 64,
        [IconIndex(206)] Suspect = 16
    }
}
