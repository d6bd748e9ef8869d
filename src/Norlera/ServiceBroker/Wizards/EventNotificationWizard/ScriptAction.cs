namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    /// <summary>
    /// What the wizard does with its scripts: run them on the servers (the default), or only build
    /// the source script and run nothing.
    /// </summary>
    public enum ScriptAction
    {
        ExecuteScripts,
        CreateSourceScript
    }
}
