/*
 * Execute-as choices Self, Owner and User, numbered 0 to 2.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues
{
    public enum ExecuteQueueActivationProcedure
    {
        Self,
        Owner,
        User
    }
}
