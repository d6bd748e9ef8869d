namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// Confirmation keys for SQL Server operations
    /// </summary>
    public enum SQLServerConfirmations
    {
        /// <summary>
        /// The members are numbered implicitly, so inserting one shifts the value of every later
        /// key; append new keys at the end so stored confirmation choices keep pointing at the
        /// right key.
        /// </summary>
        MessageOnCancelingCopyMoveWizard,

        /// <summary>
        /// Warnings on Jobs
        /// </summary>
        JobWarningCircularReference,
        JobWarningUnreachableStep,
        JobWarningIncorrectLastStepActions,
        AssignDefaultCategoryToJobWarning,
        DeleteCategoryWithJobsWarning,
        
        /// <summary>
        /// Confirmation of message on the successufully checking the debugger configuration. 
        /// </summary>
        DebuggerCheckerTextCopiedToClipboard,

        ExtendedAlter, 
        DropDependentObjects,

        /// <summary>
        /// Confirmation about cant get collation data.
        /// </summary>
        DatabaseCollationCoundNotBeenLoaded,
        DropDependIndexesWarning,
        IndexTypeAutoChangedWarning,

        /// <summary>
        /// Warning about necessity to restart server after SpConfigure
        /// </summary>
        ServerConfigNeedRestartServerWarning,

        /// <summary>
        /// Confirmation the action "select all rows"
        /// </summary>
        SelectAllRowsConfirmation
    }
}
