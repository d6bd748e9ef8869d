/*
 * Lists a server's backup media names by running a registered query and returning the first column
 * of each row as strings. Init must add the query variant before the query can run.
 */
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Trl.ServerBrowse
{
	/// <summary>
	/// Returns the list of backup media.
	/// </summary>
	internal sealed class BrowseMediaListTrl : SqlTrl
	{
		/// <summary>
		/// Created empty, with its query text added in Init.
		/// </summary>
		private static Sql info = new Sql(typeof(BrowseMediaListTrl), "BrowseMediaListTrl", "Get information for media drivers of a server ");

		/// <summary>
		/// To create a BrowseMediaListTrl instance
		/// </summary>
		public BrowseMediaListTrl(IConnection con) : base(con.TypeTrl +"BROWSEMEDIALIST", con)
		{
			this.Sql = info;
		}

		static public void Init()
		{
			info.Add(Query.ServerBrowse.MediaList2k,"SqlServer","8.0");
		}

		/// <summary>
		/// Results are wrapped in a live cache tied to this node.
		/// </summary>
		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCache(this, data);
		}


		/// <summary>
		/// To retrieve media list.
		/// </summary>
		public string[] MediaList
		{ 
			get
			{	
				List<string> list = new List<string>(this.FastTable.Rows.Count);

				for (int i=0;i<this.FastTable.Rows.Count;i++)
				{	
					// The cast throws if a value in column 0 is not a string, such as DBNull.
					string tmp = (string)this.FastTable.Rows[i][0];
					list.Add(tmp);
				}
				
				return list.ToArray();
			}
		}

	}
}
