/*
 * Represents a SQL Agent job category named by the locator's schema part. It sits outside any
 * schema, has no child nodes, and supplies the statement that deletes the category.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    internal sealed class JobCategoryTrl:ObjectTrl,ITrlDrop
    {
        public JobCategoryTrl(string trl, IConnection connection)
            : base(trl, connection)
        {

        }

        public override TrlCollection GetTrls()
        {
            return null;
        }

        public override bool InSchema { get { return false; } }

        #region ITrlDrop Members

        public string GetDropSql(object options)
        {
            // The category name is passed through DuplicateQuotas before it goes inside the N'...'
            // literal; the class argument is always JOB.
            return String.Format("EXEC msdb.dbo.sp_delete_category @class=N'JOB', @name=N'{0}'",
                DoeUtils.DuplicateQuotas(Parser.Schema));
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion


        /// <summary>
        /// Appends JOBCATEGORY to the connection's type locator and puts the category name in the
        /// schema slot, which GetDropSql reads back.
        /// </summary>
        public static JobCategoryTrl GetJobCategoryTrl(IConnection connection,string categoryName)
        {
            TrlParser builder = new TrlParser(connection.TypeTrl + "JOBCATEGORY");
            builder.Schema = categoryName;
            return new JobCategoryTrl(builder.Trl, connection);
        }
      
    }
}
