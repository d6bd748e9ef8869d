/*
 * Routes job-management actions to the job forms and job commands. Each handler first calls the
 * base handler, then returns if the sender or the items are null. It then replaces the incoming
 * items with JobTrl objects looked up again on their connection, and only then opens a create or
 * alter form or starts, stops, enables or disables the jobs. The schedule handlers also look up
 * the schedule again before passing both to the job edit form. Enable and disable attach the
 * caller's callback to each job's Updated event before the command runs.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Doe;
using DevExpress.XtraBars;
using Quest.Toad.Plugin;
using System.Windows.Forms;
using Quest.Toad.JobManagement;
using Quest.Toad.SqlServer.Trl.Jobs;

namespace Quest.Toad.SqlServer.Doe.Job
{
    public class JobManagementActions : JobManagementActionHandler
    {
        public override void CreateJob(object sender, ITrl contextTrl)
        {
            // The base handler runs before the null checks, so it is called even when this
            // override then returns early.
            base.CreateJob(sender, contextTrl);
            if (contextTrl == null || sender == null)
                return;
            // The create form is given the connection's job list rather than the context item
            // itself.
            JobListTrl jobTrl = JobListTrl.GetJobListTrl(contextTrl.Connection);
            BaseDoeForm.Create(sender,jobTrl);
        }

        public override void AlterJob(object sender, ITrl[] trls)
        {
            base.AlterJob(sender, trls);

            if (trls == null || sender == null)
                return;
            // reconstructJobTrls replaces the array elements in place, so the caller's array also
            // holds the looked-up JobTrl objects after this call.
            reconstructJobTrls(trls);
            BaseDoeForm.Alter(sender, trls);
        }

        public override void DropJob(object sender, ITrl[] trls)
        {
            base.DropJob(sender, trls);

            if (trls == null || sender == null)
                return;
            reconstructJobTrls(trls);
            // The form opened is the one the sender's action names, with the same job objects as an
            // alter.
            BaseDoeForm.Alter(sender, trls);
        }

        public override void StartJob(object sender, ITrl[] trls)
        {
            base.StartJob(sender, trls);
            
            if (trls == null || sender == null)
                return;
            
            reconstructJobTrls(trls);
            // The refreshed jobs are wrapped in a TrlCollection so that one start command covers
            // every selected job.
            Action.ActionEditForm.JobStart(new TrlCollection(trls));
        }
        
        public override void StopJob(object sender, ITrl[] trls)
        {
            base.StopJob(sender, trls);
            
            if (trls == null || sender == null)
                return;
            reconstructJobTrls(trls);
            Action.ActionEditForm.JobStop(new TrlCollection(trls));
        }
        

         public override void JobEnable(object sender, ITrl[] trls, System.Action callBackAction)
        {
            base.JobEnable(sender, trls );

           
            if (trls == null || sender == null)
                return;


            reconstructJobTrls(trls);
            
            foreach (ITrl trl in trls)
            {
                // The cast depends on reconstructJobTrls having replaced every element with a
                // JobTrl; an element of another type would throw InvalidCastException here.
                JobTrl eventTrl = (JobTrl)trl;
                (eventTrl).Updated += delegate(object oSender, EventArgs e)
                                                     {
                                                         // The callback runs once for every Updated event
                                                         // raised by any of these jobs; for example, three
                                                         // jobs that are each updated once call it three
                                                         // times.
                                                         callBackAction();
                                                     };
            }
            Action.ActionEditForm.JobEnable(new TrlCollection(trls));
        }

         public override void JobDisable(object sender, ITrl[] trls, System.Action callBackAction)
        {
            base.JobDisable(sender, trls);

           
            if (trls == null || sender == null)
                return;


            reconstructJobTrls(trls);

            
            
            foreach (ITrl trl in trls)
            {
                // Same as in JobEnable: each refreshed job gets a handler that forwards its
                // Updated event to the callback before the disable command runs.
                JobTrl eventTrl = (JobTrl)trl;
                (eventTrl).Updated += delegate(object oSender, EventArgs e)
                                                     {
                                                         callBackAction();
                                                     };
            }
            Action.ActionEditForm.JobDisable(new TrlCollection(trls));

        }
        
         public override void AlterJobSchedule(object sender, ITrl[] jobTrls, ITrl scheduleTrl)
        {
            base.AlterJobSchedule(sender, jobTrls, scheduleTrl);
            if (jobTrls == null || scheduleTrl == null || sender == null)
                return;
           
            reconstructJobTrls(jobTrls);
            // The result must be assigned because reconstructScheduleTrl returns a new object
            // rather than changing its argument.
            scheduleTrl = reconstructScheduleTrl(scheduleTrl);

            JobEditForm.AlterSchedule(sender,jobTrls, scheduleTrl);
        }

         public override void DropJobSchedule(object sender, ITrl[] jobTrls, ITrl scheduleTrl)
        {
            base.DropJobSchedule(sender, jobTrls, scheduleTrl);
            if (jobTrls == null || scheduleTrl == null || sender == null)
                return;
           
            reconstructJobTrls(jobTrls);
            // The refreshed schedule and jobs are handed to the job edit form, which builds the
            // drop-schedule action.
            scheduleTrl = reconstructScheduleTrl(scheduleTrl);

            JobEditForm.DropSchedule(sender,jobTrls ,scheduleTrl);
        }
        
        


        #region Private methods

        /// <summary>
        /// Each element is replaced by a JobTrl looked up on its own connection using the object
        /// and schema names from its parser; the array keeps its length and order.
        /// </summary>
        private void reconstructJobTrls(ITrl[] trls)
        {
            for (int i = 0; i < trls.Length; i++)
            {
                JobTrl jobTrl = JobTrl.GetJobTrl(trls[i].Connection, trls[i].Parser.DatabaseObject, trls[i].Parser.Schema);
                trls[i] = jobTrl;
            }
        }

        /// <summary>
        /// Returns the schedule looked up again by name and schema; callers assign the result.
        /// </summary>
        private ITrl reconstructScheduleTrl(ITrl scheduleTrl)
        {
            return ScheduleTrl.GetScheduleTrl(scheduleTrl.Connection, scheduleTrl.Parser.DatabaseObject, scheduleTrl.Parser.Schema );
        }

       
        #endregion
        
    }
}
