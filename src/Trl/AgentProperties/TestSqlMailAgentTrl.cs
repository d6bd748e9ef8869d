/*
 * Runs a query that tests an agent mail profile. The profile name goes into the TRL location and
 * returns as the @profile_name parameter. Init registers an 8.0 and a 9.0 variant, and the
 * matching one is chosen for the connection. TestMailProfile builds the TRL, forces a fresh run,
 * shows a confirmation, and returns Success or Fail.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.AgentProperties
{
    public sealed class TestSqlMailAgentTrl : SqlTrl
    {
        static Sql sqlStatement = new Sql(typeof(TestSqlMailAgentTrl), "TestSqlMailAgent", "Test sqlagent_notify");

        public static void Init()
        {

            sqlStatement.Add(Query.AgentProperties.TestSqlMailAgent2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.AgentProperties.TestSqlMailAgent2005, "SqlServer", "9.0");
        }

        public TestSqlMailAgentTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            Sql = sqlStatement;
            // Parser.Schema holds the profile name that TrlHelper.GetParser put into the location
            // in GetTestSqlMailAgentTrl.
            Parameters = new object[] { new SqlParameter("@profile_name", Parser.Schema) };
        }

        protected override object EncapsulateData(object data)
        {
            return new Cache.DBObjectLiveCache(this, data);
        }

        #region Static Methods
        
        public static EnumResultTest TestMailProfile(IConnection connection,string mailProfile)
        {
            // Fail is the result if any step throws, because the assignment to Success is skipped.
            EnumResultTest result = EnumResultTest.Fail;
            TestSqlMailAgentTrl trl = null;

            try
            {
                trl = GetTestSqlMailAgentTrl(connection, mailProfile);
                // The cache is cleared so that reading FastTable runs the test query again on each
                // call.
                trl.InvalidateCache();
                if (trl.FastTable.Rows.Count >= 0)
                {
                    result = EnumResultTest.Success;
                }
                Gui.Confirmations.ConfirmationForm.Show(
                                Gui.Confirmations.ConfirmationButtons.OK,
                                Global.ApplicationTitle,
                                Global.GetString(typeof(TestSqlMailAgentTrl), "Test is successfully passed."));
            }
            catch (Exception ex)
            {
                // trl can still be null here if building the TRL threw, so the notification may
                // receive a null source.
                Notification.NotificationManager.Exception(trl, ex, true);
            }
            return result;
        }

        public static TestSqlMailAgentTrl GetTestSqlMailAgentTrl(IConnection connection,string profileName)
        {

            TrlParser parser = TrlHelper.GetParser(connection, profileName);
            parser.Type = "TESTSQLMAILAGENT";
            TestSqlMailAgentTrl testSqlMailAgentTrl = new TestSqlMailAgentTrl(parser.Trl, connection);
            return testSqlMailAgentTrl;        
        }

        #endregion

    }
}
