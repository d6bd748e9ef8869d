/*
 * Service broker actions numbered from None at 0 through ReceiveErrorMessage at 4.
 */
namespace Quest.Toad.SqlServer.Doe.ServiceBroker
{
    public enum ServiceBrokerAction
    {
        None,
        Enable,
        Disable,
        CreateNew,
        ReceiveErrorMessage
    }
    }
