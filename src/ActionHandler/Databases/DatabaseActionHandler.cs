/*
 * Decides whether database menu and toolbar items are enabled and opens the built-in database or
 * server report. Each idle delegate gets the selected objects (TRLs) for a BarItem through
 * DoeUtils.IsValidTrlType. It tests them for snapshot mix, status, Azure federation and system
 * flags, then writes the outcome to item.Enabled. Some delegates just call others: OrEmpty calls
 * AccessableDb, CopyDatabase calls Drop, and CreateLikeNotAzure calls CreateLike.
 * IsDatabaseDataAccessableOnStatus holds the status rule shared by AccessableDb and CreateLike.
 */
using System;
using System.Linq;
using System.Text;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Gui.Confirmations;

namespace Quest.Toad.SqlServer.ActionHandler.Databases
{
    public abstract class DatabaseActionHandler
    {
        /// <summary>
        /// Enables the item only if every selected TRL is a DatabaseTrl whose status flags all lie
        /// inside the statusCol mask.
        /// </summary>
        static void IdleDelegateBase(BarItem item, DatabaseStatus statusCol)
        {
            // Three states: null means nothing decided yet, and it ends as disabled; false stays
            // false once set.
            bool? bAllowed = null;
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(item);
            if (actionEntry != null)
            {
                ITrl[] trls = actionEntry.UIInvocationPoint.GetDataTrls();
                // The out parameter replaces the array fetched above, so the loop sees the list
                // from IsValidTrlType.
                if (DoeUtils.IsValidTrlType(item, "DATABASE", out trls))
                {
                    bAllowed = true;
                }
                DatabaseTrl trl;
                DatabaseListTrl dbListTrl = null;
                foreach (ITrl t in trls)
                {
                    if (!(t is DatabaseTrl))
                    {
                        bAllowed = false;
                        break;
                    }
                    else
                    {
                        trl = (DatabaseTrl)t;         
                    }
                    // Built once, from the first TRL with its database name cleared, so it is a
                    // list of all databases on that connection. Each selected database is then
                    // looked up in it to get a current status.
                    if (dbListTrl == null)
                    {
                        dbListTrl = new DatabaseListTrl(new TrlParser(trl) { Schema = null }.ToString(), t.Connection);
                    }
                    DatabaseTrl newTrl = dbListTrl.GetDatabaseTrl(trl.Parser.Schema);
                    // If the database is not in the list, the status of the selected TRL is used
                    // instead.
                    if (newTrl != null)
                    {
                        trl = newTrl;
                    }
                    // True only when Status has no flag outside the mask. For example, Restoring
                    // passes under IdleDelegateRestore's mask but fails under IdleDelegate, whose
                    // mask is just Normal.
                    if ((trl.Status & statusCol) == trl.Status)
                    {
                        // A match keeps an earlier false; it only turns an undecided null into
                        // true.
                        bAllowed = !bAllowed.HasValue || bAllowed.Value;
                    }
                    else
                    {
                        bAllowed = false;
                    }
                }
            }
            item.Enabled = bAllowed.HasValue ? bAllowed.Value : false;
        }

        public static void IdleDelegate(BarItem item)
        {
            IdleDelegateBase(item, DatabaseStatus.Normal);
        }
        public static void IdleDelegateRestore(BarItem item)
        {
            IdleDelegateBase(item, DatabaseStatus.EmergencyMode
                                    | DatabaseStatus.Normal
                                    | DatabaseStatus.Recovering
                                    | DatabaseStatus.RecoveryPending
                                    | DatabaseStatus.Restoring
                                    | DatabaseStatus.Standby);
        }

		/// <summary>
		/// Enabled by default. Disabled only when a federated or system database on SqlAzure is
		/// found before the first non-Azure TRL. An empty selection stays enabled.
		/// </summary>
		public static void IdleDelegateDrop(BarItem item)
		{
			bool result = true;

			UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(item);
			if (actionEntry != null)
			{
				ITrl[] trls = actionEntry.UIInvocationPoint.GetDataTrls();
				if (DoeUtils.IsValidTrlType(item, "DATABASE", out trls))
				{
					result = true;
				}
				foreach (ITrl t in trls)
				{
					// The loop stops at the first TRL whose connection is not SqlAzure, so later
					// TRLs are not checked.
					if (t.Connection.Type != "SqlAzure")
					{
						break;
					}
					DatabaseTrl trl = t as DatabaseTrl;
					if (trl != null)
					{
                        if (((DatabaseTrlData)trl.Data).IsFederated || trl.SystemObject)
						{
							result = false;
							break;
						}
					}
				}
			}
			item.Enabled = result;
		}

		public static void IdleDelegateCopyDatabase(BarItem item)
		{
			IdleDelegateDrop(item);
		}

		/// <summary>
		/// Enabled only when the selection is all snapshots or all regular databases and none fails
		/// the predicate. A mixed or empty selection leaves the XOR false and the item disabled.
		/// </summary>
		public static void IdleDelegate_AccessableDb(BarItem item)
		{
			bool bAllowed = false;
			ITrl[] trls = null;

			if (DoeUtils.IsValidTrlType(item, "DATABASE", out trls))
			{
				UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(item);

				bool bSnapshotFound = trls.Any(itrl => itrl is DatabaseTrl && ((DatabaseTrl)itrl).IsSnapshot);
				bool bNonSnapshotFound = trls.Any(itrl => itrl is DatabaseTrl && !((DatabaseTrl)itrl).IsSnapshot);

				if (bSnapshotFound ^ bNonSnapshotFound)
				{
					string sActionId = actionEntry.InvocationPoint.Action.ActionID;

					// Returns true for a database that blocks the action. Any snapshot blocks it.
					// Create Snapshot is never blocked for a regular database. Other actions are
					// blocked when the status is one of those listed in
					// IsDatabaseDataAccessableOnStatus.
					Func<DatabaseTrl, bool> dataAccessablePredicate = new Func<DatabaseTrl, bool>(databaseTrlPar =>
					{
						bool bNotAllowed = true;
						if (bSnapshotFound)
						{
							bNotAllowed = false;
						}
						if (bNotAllowed)
						{
							if (sActionId == ConstStrings.ActionId_CreateSnapshot)
							{
								bNotAllowed = false;
							}
							else
							{
								bNotAllowed = IsDatabaseDataAccessableOnStatus(databaseTrlPar);
							}
						}
						return !bNotAllowed;
					});

					bAllowed = !trls.Select(itrl => (DatabaseTrl)itrl).Any(dataAccessablePredicate);
				}
			}
			item.Enabled = bAllowed;
		}

		/// <summary>
		/// With no valid DATABASE selection the item is disabled. With an empty one, for example a
		/// bare database list, it is enabled. Otherwise the AccessableDb rules apply.
		/// </summary>
		public static void IdleDelegate_AccessableDbOrEmpty(BarItem item)
		{
			ITrl[] trls = null;
			if (!DoeUtils.IsValidTrlType(item, "DATABASE", out trls))
			{
				item.Enabled = false;
				return;
			}
			if (trls.Length > 0)
			{
				IdleDelegate_AccessableDb(item);
				return;
			}
			item.Enabled = true;
		}

		/// <summary>
		/// Same pattern as AccessableDb, with further blocks: every snapshot, every system database
		/// except under Create Snapshot, and master, model and tempdb under Create Snapshot.
		/// </summary>
		public static void IdleDelegate_CreateLike(BarItem item)
		{
			bool bAllowed = false;
			ITrl[] trls = null;

			if (DoeUtils.IsValidTrlType(item, "DATABASE", out trls))
			{
				UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(item);

				bool bSnapshotFound = trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => databaseTrlPar.IsSnapshot);
				bool bNonSnapshotFound = trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => !databaseTrlPar.IsSnapshot);

				if (bSnapshotFound ^ bNonSnapshotFound)
				{
					string sActionId = actionEntry.InvocationPoint.Action.ActionID;

					Func<DatabaseTrl, bool> databasePredicate = new Func<DatabaseTrl, bool>(databaseTrlPar =>
					{
						bool bNotAllowed = true;

						// This means all the Trls are Snapshot Database TRLs
						if (bSnapshotFound)
						{
							// this means Create Snapshot Action, but this action is not allowed for snapshot databases
							if (sActionId == ConstStrings.ActionId_CreateSnapshot)
							{
								bNotAllowed = false;
							}
							else
							{
								bNotAllowed = false;
							}
						}

						// This check is for sysdatabases
						if(bNotAllowed && databaseTrlPar.SystemObject)
						{
							// this means Create Snapshot Action
							if (sActionId == ConstStrings.ActionId_CreateSnapshot)
							{
								// SQL Server disallows to create snapshot from these databases
								string dbName = databaseTrlPar.Parser.Schema;
								if (dbName == "master" || dbName == "model" || dbName == "tempdb")
								{
									bNotAllowed = false;
								}
							}
							// these databases have very limited list of possible operations
							else
							{
								bNotAllowed = false;
							}
						}

						// Databases that pass the checks above face a status test. Create Snapshot
						// needs exactly Normal; other actions only need a status outside the
						// inaccessible list.
						if (bNotAllowed)
						{
							// this means Create Snapshot Action
							if (sActionId == ConstStrings.ActionId_CreateSnapshot)
							{
								if (databaseTrlPar.Status != DatabaseStatus.Normal)
								{
									bNotAllowed = false;
								}
							}
							else
							{
								bNotAllowed = IsDatabaseDataAccessableOnStatus(databaseTrlPar);
							}
						}

						return !bNotAllowed;
					});

					bAllowed = !trls.Select(itrl => (DatabaseTrl)itrl).Any(databasePredicate);
				}
			}
			item.Enabled = bAllowed;
		}

		/// <summary>
		/// Create Like of the on-premise database editor: the Create Like rules, and hidden on Azure,
		/// whose databases have an editor of their own.
		/// </summary>
		public static void IdleDelegate_CreateLikeNotAzure(BarItem item)
		{
			// NotAzureIdle sets the item's visibility first, so the Create Like rules are checked
			// only when the item is still shown.
			DoeUtils.NotAzureIdle(item);
			if (item.Visibility == BarItemVisibility.Always)
			{
				IdleDelegate_CreateLike(item);
			}
		}

		/// <summary>
		/// Enabled only when at least one snapshot is selected and no regular database is.
		/// </summary>
		public static void IdleDelegate_RestoreDbFromSnapshot(BarItem item)
		{
			bool bAllowed = false;
			ITrl[] trls = null;

			if (DoeUtils.IsValidTrlType(item, "DATABASE", out trls))
			{
				bool bSnapshotFound = trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => databaseTrlPar.IsSnapshot);

				if (bSnapshotFound)
				{
					bool bNonSnapshotFound = trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => !databaseTrlPar.IsSnapshot);
					bAllowed = bSnapshotFound && !bNonSnapshotFound;
				}
			}
			item.Enabled = bAllowed;
		}

		/// <summary>
		/// Returns true when the database's data can be read, meaning its status is none of the
		/// listed ones. AutoClosed, Offline, Restoring and the rest return false. Callers store the
		/// result in a variable named bNotAllowed and invert it.
		/// </summary>
		public static bool IsDatabaseDataAccessableOnStatus(DatabaseTrl databaseTrl)
		{
			bool bNotAllowed = true;
			DatabaseStatus status = databaseTrl.Status;

			switch (status)
			{
				case DatabaseStatus.AutoClosed:
				case DatabaseStatus.Inaccessible:
				case DatabaseStatus.Offline:
				case DatabaseStatus.Recovering:
				case DatabaseStatus.RecoveryPending:
				case DatabaseStatus.Restoring:
				case DatabaseStatus.Shutdown:
				case DatabaseStatus.EmergencyMode:
					bNotAllowed = false;
					break;
			}

			return bNotAllowed;
		}

		/// <summary>
		/// Creates and starts a refresh monitor for the database; no reference to it is kept here.
		/// </summary>
		public static void RunDatabaseMonitor(DatabaseTrl databaseTrl)
		{
			DatabaseRefreshMonitor databaseRefreshMonitor = new DatabaseRefreshMonitor(databaseTrl);
			databaseRefreshMonitor.Start();
		}

		/// <summary>
		/// Only the first DatabaseTrl or TypeListTrl counts: a database gives its settings report,
		/// and a type list gives the server report. TRLs of other kinds are skipped.
		/// </summary>
		public static void GenerateDatabaseReport(object sender, ITrl[] trls)
		{
			foreach (ITrl trl in trls)
			{
				if (trl is DatabaseTrl)
				{
					GenerateDatabaseReport((DatabaseTrl)trl);
					break;
				}
				else if (trl is TypeListTrl)
				{
                    GenerateDatabaseReport(null);
					break;
				}
			}
		}

        /// <summary>
        /// A null databaseTrl picks the server configuration report; otherwise the database
        /// settings report is picked. Both are looked up in the same template folder under the
        /// application data directory.
        /// </summary>
        private static void GenerateDatabaseReport(DatabaseTrl databaseTrl)
        {
            string sPath = System.IO.Path.Combine(Global.ApplicationDataDirectory, @"Templates\Reports\Reports (SQL Server)\DBA's Reports\");
            string sFile = null != databaseTrl ? "Database Settings.tdr" : "Server Configuration.tdr";

            // Check if report file exists
            if (System.IO.File.Exists(System.IO.Path.Combine(sPath, sFile)))
            {
                // Get canned report action
                ActionEntry entry = ActionManager.GetActionByName("CannedReports.ShowCannedReports");
                // If the canned reports action is not registered, nothing is opened and no message
                // is shown.
                if (entry != null)
                {
                    // Open canned reports window (will do nothing if it is already open)
                    Global.MainForm.ShowToolWin(entry.Guid, true, true);

                    // Check if database needs to be passed on to report
                    Db.PredefinedParameterCollection parameters = null;
					// Only the database report gets a @DatabaseName parameter; the server report
					// opens with null parameters.
					if(null != databaseTrl)
					{
						parameters = new Db.PredefinedParameterCollection();
						parameters.Add("DatabaseName", new System.Data.SqlClient.SqlParameter("@DatabaseName", databaseTrl.Name));
					}

                    // If database, open database report, else open server report
                    Global.MainForm.OpenFile(System.IO.Path.Combine(sPath, sFile), parameters);

                    // Show report
                    Quest.Toad.CannedReports.ReportsManagerControl m_rmcControl = (Quest.Toad.CannedReports.ReportsManagerControl)Global.MainForm
                        .GetToolWin(typeof(Quest.Toad.CannedReports.ReportsManagerControl), true, true);
                    // Moves focus in the reports window to the file just opened, matched by its
                    // full path.
                    m_rmcControl.SetFocusToReport(System.IO.Path.Combine(sPath, sFile));
                }
            }
            else
            {
                string message = Global.GetString(typeof(DatabaseActionHandler), "Report not found");
                string title = Global.GetString(typeof(DatabaseActionHandler), "Error");

                // Shown only when the report file does not exist on disk.
                ConfirmationForm.Show(title, message);
            }
        }
    }
}
