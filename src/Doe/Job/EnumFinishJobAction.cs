/*
 * Job step finish actions valued 1 to 4, with script strings equal to their values.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumFinishJobAction
    {
        [GlobalizedNameAttribute("Quit the job reporting success")][ScriptString("1")]
        reportSuccess=1,
        [GlobalizedNameAttribute("Quit the job reporting failure")][ScriptString("2")]
        reportFailure=2,
        [GlobalizedNameAttribute("Go to the next step")][ScriptString("3")]
        goToNextStep=3,
        /// <summary>
        /// This display name is a format string: fill {0} and {1} with string.Format before showing
        /// it.
        /// </summary>
        [GlobalizedNameAttribute("Go to step: [{0}] {1}")][ScriptString("4")]
        goToStepID=4
    }
}
