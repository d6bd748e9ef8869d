/*
 * Watches one database on a timer driven by the geometric-progression base monitor. Each tick
 * re-reads the server's database list and finds the watched database's row, then compares its
 * Status with the previous snapshot. While the list is invalidated and re-read, the Updated
 * handlers of any live cache holding that list are detached, and a finally block reattaches them.
 * The first usable read only stores a baseline. A later Status change or a missing row calls
 * Enable(false) and raises a Changed alert for the database list.
 */
using System;
using System.Linq;

using Quest.Toad.SqlServer.Common.Shedule;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Notification;

using Quest.FastData;

using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.LiveCache;


using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.ActionHandler.Databases
{
	public sealed class DatabaseRefreshMonitor : GeometricProgressionRefreshMonitor
	{
		/// <summary>
		/// Public parameterless entry point that forwards to base.Start with a null argument.
		/// </summary>
		public void Start()
		{
			base.Start(null);
		}

		public DatabaseRefreshMonitor(DatabaseTrl itrl) : base(itrl)
		{

		}







		protected override void OnProcessTick(object sender, ITrl itrl)
		{
			DatabaseTrl 	databaseTrl = (DatabaseTrl)itrl;

			// A copy of the database's parser with Schema cleared gives the location for the
			// DatabaseListTrl built next; the database name itself stays in
			// databaseTrl.Parser.Schema for IsUpdatedDatabase.
			TrlParser	trlParser = new TrlParser(databaseTrl);
				trlParser.Schema = null;
			DatabaseListTrl	databaseListTrl =
				new DatabaseListTrl(trlParser.ToString(), databaseTrl.Connection);

			FastTable	fastTableListNew = null;
			{
				Quest.Toad.SqlServer.LiveCache.InvocationListLiveCacheNotRegistredStub	invocationListLiveCacheNotRegistredStub = null;
				try
				{
					ILiveCache	ilivecache = null;
					try
					{
						// The cache is locked only long enough to copy its subscribers and detach
						// their Updated handlers; Release runs in finally even if that throws.
						ilivecache = Quest.Toad.Cache.LiveCache.FindAndLockCache(databaseListTrl);
						if (ilivecache != null)
						{
							invocationListLiveCacheNotRegistredStub = new InvocationListLiveCacheNotRegistredStub();
							ilivecache.CopySubscribers(invocationListLiveCacheNotRegistredStub);
							foreach (EventHandler eventHandler in invocationListLiveCacheNotRegistredStub.UpdatedEventHandlers)
							{
								ilivecache.Updated -= eventHandler;
							}
						}
					}
					finally
					{
						if (ilivecache != null)
						{
							ilivecache.Release();
						}
					}
					// Invalidated before FastTable is read, so the comparison is not made against
					// the previously cached list.
					databaseListTrl.InvalidateCache();
					fastTableListNew = databaseListTrl.FastTable;
					// A list that is still processing, or a table with no columns, counts as no
					// result: nothing is compared and the stored snapshot stays as it was.
					if (databaseListTrl.Processing ||
						(fastTableListNew != null && fastTableListNew.Columns.Count <= 0))
					{
						fastTableListNew = null;
					}
				}
				finally
				{
					// The stub is non-null only when handlers were detached, so handlers are
					// reattached exactly when they were removed, even if the read above threw.
					if (invocationListLiveCacheNotRegistredStub != null)
					{
						ILiveCache	ilivecache = null;
						try
						{
							ilivecache = Quest.Toad.Cache.LiveCache.FindAndLockCache(databaseListTrl);
							if (ilivecache != null)
							{
								foreach (EventHandler eventHandler in invocationListLiveCacheNotRegistredStub.UpdatedEventHandlers)
								{
									ilivecache.Updated += eventHandler;
								}
							}
						}
						finally
						{
							if (ilivecache != null)
							{
								ilivecache.Release();
							}
						}
					}
				}
			}
			bool	bDatabaseRemoved;
			// Short-circuit: IsUpdatedDatabase, which also replaces the snapshot, runs only for a
			// usable table.
			if (fastTableListNew != null &&
				IsUpdatedDatabase(databaseTrl, fastTableListNew, out bDatabaseRemoved))
			{
				Enable(false);
				NotificationManager.DBObjectAlert(this, databaseListTrl, ObjectActivity.Changed);
			}
		}



		/// <summary>
		/// With no snapshot yet, stores the table as the baseline and returns false. Otherwise it
		/// looks up the row whose Name equals the database name. No row sets bDatabaseRemoved and
		/// returns true. A row returns true only when its Status string differs from the old row's,
		/// e.g. ONLINE before and OFFLINE now. The new table becomes the snapshot in every case.
		/// </summary>
		private bool				IsUpdatedDatabase(DatabaseTrl databaseTrl, FastTable fastTable, out bool bDatabaseRemoved)
		{
			bDatabaseRemoved = false;
			bool		bUpdated = false;

			if (this._fastTableDatabaseList != null)
			{
				string		sDatabaseName = databaseTrl.Parser.Schema;
				{
				int		nNameIndex = fastTable.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Name);
				FastRow			fastRowNew =
					fastTable.Rows.Cast<FastRow>().Where(rowNew => (string)rowNew[nNameIndex] == sDatabaseName).FirstOrDefault();
				if (fastRowNew == null)
				{
					bDatabaseRemoved = true;
					bUpdated = true;
				}
				else
				{
					// First expects the database to be present in the previous snapshot and throws
					// if it is not; nNameIndex comes from the new table and is reused here, so
					// both tables must share column order.
					FastRow			fastRowOld =
						_fastTableDatabaseList.Rows.Cast<FastRow>().Where(rowOld => (string)rowOld[nNameIndex] == sDatabaseName).First();

					bUpdated = ((string)fastRowNew[ConstStrings.SqlTrlColumnName_Status] != (string)fastRowOld[ConstStrings.SqlTrlColumnName_Status]);
				}
				}
			}
			_fastTableDatabaseList = fastTable;

			return (bUpdated);
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_fastTableDatabaseList = null;
			}
			base.Dispose(disposing);
		}









		/// <summary>
		/// Database list from the last usable tick; null before the first one and after Dispose.
		/// </summary>
		private FastTable		_fastTableDatabaseList;
	}
}
