/*
 * Lists SQL Agent jobs. It runs a query chosen by server version through the filtered base class,
 * wraps the raw data in a JobListCache and turns each result row into a JobTrl. Each job's locator
 * stores the JobID GUID in its Schema slot and the job name in DatabaseObject. Jobs whose JobType
 * is "U" or "L" count as local, and all other jobs are placed in a "Multi-Server Jobs" subfolder.
 * Counting uses a separate fixed query, and ExtraColumnsAvailable lists optional columns, some of
 * which depend on the server version.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
   public sealed class JobListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
   {
      public JobListTrl(string trl, IConnection conn)
         : base(trl, conn)
      {
         Sql = jobListSql;
      }

      #region Instance Properties
      public override string Name
      {
         get
         {
            return Common.Strings.GetLocalizedName("Jobs");
         }
      }

      protected override object EncapsulateData(object data)
      {
         return new JobListCache(this, data);
      }

      protected override ITrl CreateTrl(FastRow row)
      {
         TrlParser tp = new TrlParser(this);
         // The job GUID goes into the locator's Schema slot as text, so JobTrl identifies the job
         // by GUID as well as by name.
         tp.Schema = Doe.Utils.DoeUtils.ReadSqlGuidField(row, "JobID").ToString();
         tp.DatabaseObject = (string)row["Name"];
         string jt = (string)row["JobType"];
         // -1 is passed as the fallback value for current_execution_status.
         int executionStatus = Doe.Utils.DoeUtils.ReadIntField(row, "current_execution_status", -1);
         // For example, JobType "L" gives a local job, while "M" gives a non-local job that is
         // placed in the multi-server subfolder.
         bool isLocalJob = jt.Equals("U") || jt.Equals("L");

         JobTrl jtrl = new JobTrl(tp.Trl,
                                  Connection,
                                  Doe.Utils.DoeUtils.ReadSqlBooleanField(
                                  row,
                                  "IsEnabled"),
                                  Doe.Utils.DoeUtils.ReadIntField(row, "Status", 0),
                                  (string)row["Message"],
                                  isLocalJob,
                                  executionStatus);
         // Local status is read back from the new JobTrl's InternalData rather than from the
         // isLocalJob variable.
         if (!jtrl.InternalData.IsLocalJob)
         {
            jtrl.SubFolder = Global.GetString(typeof(JobListTrl), "Multi-Server Jobs");
         }
         
         return jtrl;
      }

      protected override string ReplaceCount(string currentSql)
      {
         // Ignores currentSql and always returns the fixed job count query, whatever the current
         // text is.
         return Query.Jobs.JobListCount;
      }

      protected override bool HasCount { get { return true; } }

      public List<TrlExtraColumn> ExtraColumnsAvailable
      {
         get
         {
               List<TrlExtraColumn> extraColumnsAvailable = new List<TrlExtraColumn>();

               extraColumnsAvailable.Add(new SimpleExtraColumn(Global.GetString(typeof(JobListTrl), "Creation Date"), "obj.date_created"));
               extraColumnsAvailable.Add(new SimpleExtraColumn(Global.GetString(typeof(JobListTrl), "Modification Date"), "obj.date_modified"));
               // On a version 8 server the list has three entries (creation date, modification
               // date and description); on version 9 and later it has seven.
               if (Connection.Version.Major >= 9)
               {
                  extraColumnsAvailable.Add(new SimpleExtraColumn(Global.GetString(typeof(JobListTrl), "Owner"), "obj.JobOwner"));
                  extraColumnsAvailable.Add(new SimpleExtraColumn(Global.GetString(typeof(JobListTrl), "Last Result"), "obj.LastResult"));
                  // Unlike the other entries, this one is a full CASE expression with an alias,
                  // and it yields 'Y', 'N' or an empty string.
                  extraColumnsAvailable.Add(new SimpleExtraColumn(Global.GetString(typeof(JobListTrl), "Enabled"), "CASE WHEN IsEnabled = 1 THEN 'Y' WHEN obj.IsEnabled = 0 THEN 'N' ELSE '' END as [Enabled]"));
                  extraColumnsAvailable.Add(new SimpleExtraColumn(Global.GetString(typeof(JobListTrl), "Last Run"), "obj.LastRun"));
               }
               extraColumnsAvailable.Add(new SimpleExtraColumn(Global.GetString(typeof(JobListTrl), "Description"), "obj.Description"));

               return extraColumnsAvailable;
            }
      }

      #endregion

      #region ITrl Members
      public int ImageIndex
      {
         get { return 90; }
      }

      public int SelectedImageIndex { get { return ImageIndex; } }
      public int StateImageIndex { get { return -1; } }
      public bool InSchema { get { return false; } }
      public string ParentDescription { get { return Common.Strings.GetLocalizedName("Agent"); } }
      /// <summary>
      /// The list itself has no subfolder; only the multi-server JobTrls built by CreateTrl get
      /// one.
      /// </summary>
      public string SubFolder { get { return null; } }
      public string HelpTopic { get { return "Jobs\\Manage_Jobs.htm"; } }
      public string HelpFile { get { return "JobScheduler.chm"; } }

      #endregion

      #region Statics

      public static void Init()
      {
         // Registers the SqlServer 8.0 job list query, then adds a 9.0 variant.
         jobListSql = new Sql(typeof(JobListTrl), "ListJobs", "List SQL Agent Jobs",Query.Jobs.JobList, "SqlServer", "8.0");
         jobListSql.Add(Query.Jobs.JobList2005, "SqlServer","9.0");
      }

      public static string GetJobListTrlLocation(IConnection connection)
      {
         // The locator is the connection's type locator with its Type set to "JOB".
         return new TrlParser(connection.TypeTrl) { Type = "JOB" }.Trl;
      }

      public static JobListTrl GetJobListTrl(IConnection connection)
      {
         return new JobListTrl(GetJobListTrlLocation(connection), connection);
      }
      #endregion Statics

      static Sql jobListSql;
   }
}
