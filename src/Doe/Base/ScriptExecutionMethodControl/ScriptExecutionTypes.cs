namespace Quest.Toad.SqlServer.Doe.Base.ScriptExecutionMethodControl
{
    /// <summary>
    /// How an editor's script is run: directly, by an agent job run at once, or by an agent job
    /// run on a schedule.
    /// </summary>
    public enum ScriptExecutionTypes
    {
        Script,
        Job,
        JobWithSchedule
    }
}
