/*
 * Holds a job step's finish action together with a job step, and renders the action as localized
 * display text that names the step only for the go-to-step action.
 */
using System;
using System.ComponentModel;


using Quest.Toad.SqlServer.Doe.Utils;
namespace Quest.Toad.SqlServer.Doe.Job
{
    sealed class StepFinishAction
    {
        EnumFinishJobAction action;

        JobStepProperties jobStep;

        public EnumFinishJobAction Action
        {
            get { return this.action; }
        }

        [Browsable(false)]
        public JobStepProperties JobStep
        {
            get { return this.jobStep; }
            set { this.jobStep = value; }
        }

        public StepFinishAction(EnumFinishJobAction action, JobStepProperties jobStep)
        {
            this.action = action;
            this.jobStep = jobStep;
        }

        public override string ToString()
        {
            if (this.action != EnumFinishJobAction.goToStepID)
                return DoeUtils.GetGlobalizedName(this.action);

            // The localized go-to-step text serves as the format pattern, with the step ID as {0}
            // and its name as {1}, so jobStep must not be null here.
            return string.Format(DoeUtils.GetGlobalizedName(EnumFinishJobAction.goToStepID), this.jobStep.ID, this.jobStep.Name);
        }
    }
}
