/*
 * Service broker settings, each pairing a display name with the keyword scripted for it. Values
 * run from 0 to 3.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    public enum EnumServiceBroker : int
    {
        /// <summary>
        /// Enabled is 0, so an unset field of this type holds Enabled.
        /// </summary>
        [GlobalizedNameAttribute("Enabled")][ScriptStringAttribute("ENABLE_BROKER")]
        Enabled = 0,
        [GlobalizedNameAttribute("Disabled")][ScriptStringAttribute("DISABLE_BROKER")]
        Disabled = 1,
        [GlobalizedNameAttribute("New Broker")][ScriptStringAttribute("NEW_BROKER")]
        NewBroker = 2,
        [GlobalizedNameAttribute("Error Broker Conversations")][ScriptStringAttribute("ERROR_BROKER_CONVERSATIONS")]
        ErrorBrokerConversations = 3
    }
}
