/*
 * Base for health-check panels. InitControl asks the subclass's GetTrl for a data source, then
 * PrepareGetData runs and the source loads in the background. SetData runs once, either when the
 * source's Updated event fires or at once if its table already has columns.
 */
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common.Base.XtraEditors;
using Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
	public abstract class BaseHealthCheckControl : BaseUserControl
	{
		protected ITrl mainHealthCheckTrl;
		protected SqlTrl sqlTrl;

		public void InitControl(ITrl mainTrl, string databaseName)
		{
			mainHealthCheckTrl = mainTrl;
			StartFillControl(databaseName);
		}

		protected virtual SqlTrl GetTrl(IConnection connection, string databaseName)
		{
			return null;
		}

		private void StartFillControl(string databaseName)
		{
			if (mainHealthCheckTrl != null)
			{
				 sqlTrl = GetTrl(mainHealthCheckTrl.Connection, databaseName);
				// A null source from GetTrl leaves the control unfilled.
				if (sqlTrl != null)
				{
					PrepareGetData();
					sqlTrl.BackgroundProcessing = true;
					sqlTrl.Updated += new System.EventHandler(dbHCcTrl_Updated);
					if (sqlTrl.FastTable != null && sqlTrl.FastTable.Columns.Count > 0)
						EndFillControl();
				}
			}
		}

		private void dbHCcTrl_Updated(object sender, System.EventArgs e)
		{
			EndFillControl();
		}

		private void EndFillControl()
		{
			// Unsubscribing first limits SetData to one call per load.
			sqlTrl.Updated -= dbHCcTrl_Updated;
			SetData();
		}

		protected virtual void PrepareGetData()
		{
		}

		protected virtual void SetData()
		{
		}
	}
}
