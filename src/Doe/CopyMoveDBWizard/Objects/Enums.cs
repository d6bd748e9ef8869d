/*
 * Step outcomes, log targets, file types and wizard modes for the copy/move database wizard,
 * declared as internal enums.
 */
namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
    #region Enums
    // enums making sense for steps
    enum StepFinishAction
    {
        Success = 1,
        Failure = 2,
        GoToNextStep = 3,
        GoToStepID = 4,
        /// <summary>
        /// QuitWithSuccess and QuitWithFailure are aliases sharing the values 1 and 2. Either name
        /// compares equal to its pair, but ToString may return either spelling.
        /// </summary>
        QuitWithSuccess = Success,
        QuitWithFailure = Failure
    }
    enum LoggingMode
    {
        EventLog = 0,
        LogFile = 1
    }
    enum FileType
    {
        Data = 0,
        Log = 1,
        Filestream = 2
    }
    // enums making sense for the wizard
    enum WizardMode
    {
        AttachDetach = 0,
        MSSQLObjects = 1
    }
    #endregion Enums
}
