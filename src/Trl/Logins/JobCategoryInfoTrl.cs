/*
 * Loads the jobs of all job categories with one query, registered for server version 8.0 by Init,
 * and holds the rows in a SqlServerListCache. SetJobsInCategory then picks the rows of one
 * category out of the loaded table. The location is the connection's type trl followed by
 * JOBCATEGORYINFO.
 */
using System.Windows.Forms;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.JobCategories;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    public sealed class JobCategoryInfoTrl : SqlTrl
    {
        #region "Constructor"

        public JobCategoryInfoTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            // sqlStatement starts without query text; Init must add it before the first query.
            Sql = sqlStatement;
        }
        #endregion

		public static void Init()
		{
			sqlStatement.Add(Toad.SqlServer.Query.Jobs.JobCategoryInfoList, "SqlServer", "8.0");
		}

		#region [SqlTrl Members]

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		#endregion

		#region [Public Methods]

		/// <summary>
		/// Sets all jobs withing the job category.
		/// </summary>
		/// <param name="category">Category instance.</param>
		internal void SetJobsInCategory(CategoryInfo category)
		{
			JobCategoryInfo job;
			foreach(FastRow row in FastTable)
			{
				// Each row whose category column equals category.Name becomes a JobCategoryInfo
				// appended to JobsInCategory; rows of other categories are skipped.
				if(DoeUtils.ReadSqlStringField(row, "category") == category.Name)
				{
					job = new JobCategoryInfo(
						DoeUtils.ReadSqlStringField(row, "name"),
						category);
					// Owner is read from the "owner" column.
					job.Owner = DoeUtils.ReadSqlStringField(row, "owner");

					category.JobsInCategory.Add(job);
				}
			}
		}

		#endregion

		#region [Static Methods]

		public static JobCategoryInfoTrl GetJobCategoryInfoTrl(IConnection con)
		{
			string trl = con.TypeTrl + "JOBCATEGORYINFO";
			return new JobCategoryInfoTrl(trl, con);
		}

		#endregion


		#region [Static section]
		//Statements are not read-only, because they should be on constructor
		private static Sql sqlStatement = new Sql(typeof(JobCategoryInfoTrl), "JobCategoryInfoTrl", "Loads all job information.");
		#endregion
    }
}
