/*
 * Represents one maintenance plan, whose plan ID is the locator's Schema part and whose name is
 * its DatabaseObject part. A Legacy flag decides which property and history children GetListOfTrls
 * returns. The flag is either passed to a constructor or produced by GenerateData, which queries
 * the server on version 9 and later. The ITrlDrop side writes a script that removes the plan's
 * history, database and job links, its jobs, and finally the plan row. Init registers the only
 * query, for version 9.0.
 */
using System;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
    /// <summary>
    /// The type parser for the maintenance plans.
    /// </summary>
    internal sealed class MaintPlanTrl : LhsObjectTrl, ITrlDrop
    {
        /// <summary>
        /// Cached data for the node; Legacy is the only value it carries.
        /// </summary>
        [Serializable]
        internal sealed class MaintPlanTrlData
        {
            public bool Legacy;
        }

        private static Sql maintPlanSql;


        /// <summary>
        /// The MaintPlan constructor.
        /// </summary>
        /// <param name="trl">The TRL string to use.</param>
        /// <param name="conn">The connection to use.</param>
        public MaintPlanTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }

        public MaintPlanTrl(string trl, IConnection conn, bool legacy)
            : this(trl, conn)
        {
            MaintPlanTrlData data = new MaintPlanTrlData();
            data.Legacy = legacy;
            // A caller that already knows the flag can store it here through CacheData instead of
            // leaving it to GenerateData.
            CacheData(data);
        }

        #region Generate Data

        protected override object GenerateData
        {
            get
            {
                MaintPlanTrlData data;

                // The busy indicator covers the query and is released by the using block even if
                // reading throws.
                using (Processing.Busy b = new Quest.Toad.Processing.Busy())
                {
                    data = new MaintPlanTrlData();
                    //Check if we are using SQL 2005 or 2008 - this is needed for backwards Compatibility
                    if (Connection.Version.Major >= 9)
                    {
                        // Only the first column of the first row is read, and it is cast to bool.
                        using (System.Data.IDataReader dr = ((Db.Connection)Connection).Query(maintPlanSql, new SqlParameter("@PlanID", Parser.Schema)))
                        {
                            dr.Read();
                            data.Legacy = (bool)dr[0];
                        }
                    }
                    else
                    {
                        // Servers before version 9 always report the plan as not legacy.
                        data.Legacy = false;
                    }
                
                }

                return data;
            }
        }

        internal MaintPlanTrlData InternalData
        {
            // Data is cast directly, so it must hold a MaintPlanTrlData.
            get { return (MaintPlanTrlData)Data; }
        }

        #endregion
        #region Overrides
        public override bool InSchema
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the list of subitems.
        /// </summary>
        /// <returns>A list of subitems.</returns>
        protected override TrlCollection GetListOfTrls()
        {
            // On version 9 and later, a legacy plan gets four children: legacy properties,
            // history, databases and jobs. A non-legacy plan gets only properties and
            // HISTORY_MP2005. Before version 9, the flag only picks the properties node, and the
            // other three children are always added.
            TrlCollection collTrl = new TrlCollection();
            
            MaintPlanTrlData data = InternalData;
            
            //Check if we are using SQL 2005 or 2008 - this is needed for backwards Compatibility
            if (data.Legacy)
            { 
            	//1. Plan Properties - 2005 or Legacy
            	collTrl.Add(new MaintPlanPropertiesLegTrl(Location + "/PROPERTIES", Connection));
            }
            else
            {
            	//1. Plan Properties - 2008
            	collTrl.Add(new MaintPlanPropertiesTrl(Location + "/PROPERTIES", Connection)); 
            }
           
            
            //Check if we are using SQL 2005 or 2008 - this is needed for backwards Compatibility
            if (Connection.Version.Major < 9)
            {
            	//2. History
                collTrl.Add(new MaintPlanHistTrl(Location + "/HISTORY", Connection));

                //3. The databases contained within the plan
                collTrl.Add(new MaintPlanDBsTrl(Location + "/DATABASES", Connection));

                //4. The job the plan runs as
                collTrl.Add(new MaintPlanJobsTrl(Location + "/MAINTPLANJOBS", Connection));
            }
            else 
            {
                
                if (data.Legacy)
                {
                    //2. History
                    collTrl.Add(new MaintPlanHistTrl(Location + "/HISTORY", Connection));

                    //3. The databases contained within the plan
                    collTrl.Add(new MaintPlanDBsTrl(Location + "/DATABASES", Connection));

                    //4. The job the plan runs as
                    collTrl.Add(new MaintPlanJobsTrl(Location + "/MAINTPLANJOBS", Connection));
                }
                else
                {
                    //Maintenance Plan History
                    collTrl.Add(new MaintPlanHistoryTrl(Location + "/HISTORY_MP2005", Connection));
                }
            }

            return collTrl;
        }

        protected override int GetImageIndex()
        {
            return 483;
        }
        #endregion

        #region ITrl Members
        public override string Description
        {
            get
            {
                // Formats as the localized "Maintenance Plan" label followed by the name.
                return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Maintenance Plan"), Name);
            }
            // Assignments are ignored; the description is always derived from Name.
            set
            {
            }
        }
        #endregion

 
        #region ITrlDrop Members

        /// <summary>
        /// The plan row is deleted last, after every table keyed by the same plan_id. Each job is
        /// deleted before the job link rows are removed. The job IDs are looked up when the script
        /// is built, not when it runs.
        /// </summary>
        string ITrlDrop.GetDropSql(object options)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.AppendLine("DELETE FROM msdb.dbo.sysdbmaintplan_history");
            sbQuery.AppendLine("WHERE plan_id = N'" + EscapeLiteral(Parser.Schema) + "';");


            sbQuery.AppendLine("DELETE FROM msdb.dbo.sysdbmaintplan_databases");
            sbQuery.AppendLine("WHERE plan_id = N'" + EscapeLiteral(Parser.Schema) + "';");

            MaintPlanJobsTrl jobTrl = new MaintPlanJobsTrl(Location + "/MAINTPLANJOBS", Connection);
            foreach (Guid jobID in jobTrl.JobIDs)
            {
                // Guid.ToString yields only hex digits and hyphens, so job IDs are embedded
                // without escaping.
                sbQuery.AppendLine("EXECUTE msdb.dbo.sp_delete_job @job_id = N'" + jobID.ToString() + "';");
            }
            sbQuery.AppendLine("DELETE FROM msdb.dbo.sysdbmaintplan_jobs");
            sbQuery.AppendLine("WHERE plan_id = N'" + EscapeLiteral(Parser.Schema) + "';");

            sbQuery.AppendLine("DELETE FROM msdb.dbo.sysdbmaintplans");
            sbQuery.AppendLine("WHERE plan_id = N'" + EscapeLiteral(Parser.Schema) + "';");
            // The configured batch separator closes the script.
            sbQuery.AppendLine(SqlServerSettings.Instance.BatchSeparator);
            return sbQuery.ToString();
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // No other objects are dropped alongside the plan.
            return null;
        }

        #endregion

        private static string EscapeLiteral(string value)
        {
            // Doubling each single quote keeps a quote in the plan ID inside the N'...' literal;
            // for example, ab'c becomes ab''c. Null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        public static void Init()
        {
            maintPlanSql = new Sql(typeof(MaintPlanTrl),
                "MaintPlanData",
                "Get additional maintenance plan data",
                Query.MaintenancePlans.MaintPlanData2005,
                "SqlServer",
                "9.0");
        }
    }
}
