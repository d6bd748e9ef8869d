/*
 * Lists the server's languages and turns rows into LanguageTrl nodes. The shared Sql object exists
 * as soon as the class loads, but it gets query texts only when Init runs: one for SqlServer 8.0
 * and one for SqlAzure 10.25. Rows become child nodes through CreateTrl, and both GetLanguageTrl
 * lookups also use CreateTrl after finding a row by LCID, ID or name. Loaded data is wrapped in a
 * DBObjectLiveCache.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Logins
{
	public sealed class LanguagesListTrl : SSSqlTrl
	{
		#region Data

		private static Sql sqlStatement =
			new Sql(typeof (LanguagesListTrl), "LoadsLanguagesList", "Loads languages list");

		#endregion Data

		#region Constructors

		public LanguagesListTrl(string uri, IConnection conn) : base(uri, conn)
		{
			Sql = sqlStatement;
		}

		protected override ITrl CreateTrl(FastRow row)
		{
			// A row without a readable Lcid passes -1 as the LCID.
			return LanguageTrl.GetTrl(Connection,
			                          row.ReadIntField("Lcid", -1),
			                          (string) row[ConstStrings.SqlTrlColumnName_Name],
			                          (string) row[ConstStrings.SqlTrlColumnName_Alias]);
		}

		public static void Init()
		{
			sqlStatement.Add(Query.Logins.LanguagesList, "SqlServer", "8.0");
			sqlStatement.Add(Query.Logins.AzureLanguagesList1_0, "SqlAzure", "10.25");
		}

		#endregion Constructors

		#region Methods

		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCache(this, data);
		}

		#endregion Methods

		#region  Properties

		/// <summary>
		/// Builds a new list on each read, keeping table row order, with one name and alias pair
		/// per row.
		/// </summary>
		public List<LanguageCheckItem> LanguagesList
		{
			get
			{
				var list = new List<LanguageCheckItem>();
				if (FastTable.Rows.Count > 0)
				{
					foreach(FastRow row in FastTable.Rows)
					{
						list.Add(
							new LanguageCheckItem(
								row.ReadSqlStringField(ConstStrings.SqlTrlColumnName_Name),
								row.ReadSqlStringField(ConstStrings.SqlTrlColumnName_Alias)));
					}
				}

				return list;
			}
		}

		#endregion  Properties

		#region Members

		public static LanguagesListTrl GetTrl(IConnection connection)
		{
			TrlParser parser = TrlHelper.GetParser(connection);

			parser.Type = "LANGUAGE";

			LanguagesListTrl trl = new LanguagesListTrl(parser.Trl, connection);
			return trl;
		}

		public LanguageTrl GetLanguageTrl(int nLanguageId, bool bUseLcid)
		{
			var ft = FastTable;
			// bUseLcid selects the Lcid column, otherwise the Id column. Array.Find returns the
			// first row whose value matches, or null if none does. For example, 1033 with bUseLcid
			// true finds the row whose Lcid is 1033. Unreadable fields compare as -1.
			var nIdIndex = ft.Columns.IndexOf(bUseLcid ? "Lcid" : ConstStrings.SqlTrlColumnName_Id);
			var fr = System.Array.Find(
				DoeUtils.CastFastRowsCollectionToFastRowArray(ft.Rows),
				fastRowPar => fastRowPar.ReadIntField(nIdIndex, -1) == nLanguageId);

			return fr != null ? (LanguageTrl) CreateTrl(fr) : null;
		}

		public LanguageTrl GetLanguageTrl(string sLanguageId)
		{
			var ft = FastTable;
			// Matches against the Name column; the first matching row in table order wins, and no
			// match gives null.
			var nIdIndex = ft.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Name);
			var fr = System.Array.Find(
				DoeUtils.CastFastRowsCollectionToFastRowArray(ft.Rows),
				// Languages names comparing should be case sensetivity!!!
				fastRowPar => 0 == DoeUtils.CompareOrdinalStrings((string)fastRowPar[nIdIndex], sLanguageId, false));

			return fr != null ? (LanguageTrl)CreateTrl(fr) : null;
		}
		#endregion  Members
	}
}
