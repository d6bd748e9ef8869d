/*
 * Scope levels SERVER, DATABASE and QUEUE, numbered 0 to 2.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    public enum EnumScopeType
    {
        SERVER,
        DATABASE,
        QUEUE
    }
}
