/*
 * Holds the choices for starting a job: the step to begin at and the server to run it on, both
 * edited in a property grid through their attributes. The choice lists are built on demand from
 * the job's locator, and each list is headed by a default entry. The two current values start out
 * as those defaults.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Job;
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;


namespace Quest.Toad.SqlServer.Trl.Jobs
{
    internal sealed class JobStartOptions : BaseGlobalizedObject
    {
        private JobTrl jobTrl;
        private ITrl startingStep;
        private ITrl serverToRun;

        public JobStartOptions(JobTrl job)
        {
            jobTrl = job;
            // DefaultStep and DefaultServer return a new object on each access, so these starting
            // values are separate instances from the ones placed at the top of the lists.
            startingStep = DefaultStep;
            serverToRun = DefaultServer;
            DefaultEditable = true;
            DefaultVisible = true;
        }

        [Browsable(false)]
        public ITrl StepList
        {
            get
            {
                TrlCollection stepsList = new TrlCollection();
                VirtualListTrl list = new VirtualListTrl(jobTrl.Connection);
                stepsList.Add(DefaultStep);
                // Steps are read from a child locator formed by appending /JOBSTEPS to the job's
                // location.
                JobStepsTrl jsTrl = new JobStepsTrl(jobTrl.Location + "/JOBSTEPS", jobTrl.Connection);
                stepsList.AddRange(jsTrl.GetTrls());
                list.Trls = stepsList;

                return list;
            }
        }

        [Browsable(false)]
        public ITrl JobServersList
        {
            get
            {
                TrlCollection jobServersList = new TrlCollection();
                VirtualListTrl list = new VirtualListTrl(jobTrl.Connection);
                jobServersList.Add(DefaultServer);
                // The job's Schema part is parsed as a Guid; a value that is not a Guid makes the
                // Guid constructor throw FormatException.
                JobServerListTrl jsTrl = JobServerListTrl.GetJobServerListTrl(jobTrl.Connection, new Guid(jobTrl.Parser.Schema));
                jobServersList.AddRange(jsTrl.GetTrls());

                list.Trls = jobServersList;

                return list;
            }
        }

        private ITrl DefaultServer
        {
            get { return new VirtualChildTrl(jobTrl.Connection, "Local server", 126); }
        }

        private ITrl DefaultStep
        {
            get { return new VirtualChildTrl(jobTrl.Connection, "First step", 126); }
        }

        /// <summary>
        /// TrlEditor refers to StepList by a string, so that property name and this argument must
        /// stay in step; TargetServer relies on JobServersList the same way.
        /// </summary>
        [
        GlobalizedName("The step to start job execution at"),
        Editor(typeof(RequiredEditor), typeof(System.Drawing.Design.UITypeEditor)),
        Browsable(true),
        PropertyOrder(0),
        GlobalizedCategory("General"),
        TrlEditor("StepList", TrlDisplayType.SingleList),
        Required(typeof(TrlEditor))
        ]
        public ITrl StartingStep
        {
            get { return startingStep; }
            set { startingStep = value; }
        }

        [
        GlobalizedCategory("General"),
        Required(typeof(TrlEditor)),
        Editor(typeof(RequiredEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TrlEditor("JobServersList", TrlDisplayType.Single),
        GlobalizedName("The target server to start job on"),
        Browsable(true),
        PropertyOrder(10)
        ]
        public ITrl TargetServer
        {
            get { return serverToRun; }
            set { serverToRun = value; }
        }

        protected override void CalculateVisible()
        {
            base.CalculateVisible();
            
        }

    }
}
