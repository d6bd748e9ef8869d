/*
 * Server trigger kinds with display names: DDL trigger is 0 and logon trigger is 1.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    public enum EnumServerTriggerType : int
    {
        [GlobalizedNameAttribute("DDL Trigger")]
        DdlTrigger = 0,
        [GlobalizedNameAttribute("Logon Trigger")]
        LogonTrigger = 1
    }
}
