/*
 * Builds the locator for a database-level storage management TRL and wraps it with its connection
 * in a DatabaseCMTrl named with the localized "Storage Management" text.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	public class DatabaseCMTrl : BaseTrl
	{

		public DatabaseCMTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Name = Global.GetString(typeof(DatabaseCMTrl), "Storage Management");

		}//DatabaseCMTrl


		public static string GetTrlLocator(IConnection iconnection)
		{
			TrlParser parser = new TrlParser(iconnection.TypeTrl);
			parser.Schema = string.Empty;
			parser.DatabaseObject = string.Empty;
			parser.Type = "DATABASE";

			// The schema and object parts stay empty, and the extras carry an empty first entry
			// and the DATABASECMTRL marker; parser.Trl is read only after every part is set.
			parser.Extra =
			   new string[2]
               {
                  string.Empty, "DATABASECMTRL"
               };


			string trl = parser.Trl;

			return trl;
		}//GetTrlLocator


		public static DatabaseCMTrl GetTrl(IConnection iconnection)
		{
			string trlLoc = GetTrlLocator(iconnection);

			DatabaseCMTrl trlObject = new DatabaseCMTrl(trlLoc, iconnection);

			return trlObject;
		}//GetTrl

	}//class DatabaseCMTrl
}
