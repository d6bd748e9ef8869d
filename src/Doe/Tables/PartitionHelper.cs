/*
 * Extends the partitioning wizard helper so that, when partitioning completes, each cache entry
 * named by the caller is invalidated in the live cache. The constructor copies the caller's list,
 * so later changes to that list are not seen.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Forms;
using Quest.DBAdmin.MsSql.TablePartitioning;
using Quest.DBAdmin.MsSql.TablePartitioning.UI;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Doe.Tables
{
	public class PartitionHelper : Helper
	{
		private List<string> _trlListForInvalidate = new List<string>();

		public PartitionHelper(Form owner, SqlConnection connection, IToadInteroperate iToadInteroperate, List<string> trlListForInvalidate)
			: base(owner, connection, iToadInteroperate)
		{
			if (trlListForInvalidate != null && trlListForInvalidate.Count > 0)
			{
				TrlListForInvalidate.AddRange(trlListForInvalidate);
			}
			PartitioningComplete += new PartitioningWizardCompleteHandler(PartitioningHelper_PartitioningComplete);
		}

		private void PartitioningHelper_PartitioningComplete(object sender)
		{
			if (TrlListForInvalidate != null && TrlListForInvalidate.Count > 0)
			{
				foreach (string trl in TrlListForInvalidate)
				{
					Cache.LiveCache.InvalidateCache(trl, true);
					// Pauses 100 ms after each invalidation, blocking the thread that raised the
					// completion event; ten entries take about a second.
					Thread.Sleep(100);
				}
			}
		}

		public List<string> TrlListForInvalidate
		{
			get { return _trlListForInvalidate; }
		}
	}
}
