/*
 * Base for tree nodes whose children are a list of TRLs. Subclasses supply the full list through
 * GetTrls, and the ITrlFilter members narrow it with a FilterInfo. SimpleFilterInfo is the default
 * filter type.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Trl;
using Quest.Toad.ActionManagement;
using Quest.Toad.Common;
using Quest.Toad.Exceptions;
using Quest.FastData;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;



namespace Quest.Toad.SqlServer.Trl
{
	public abstract class BaseObjectListTrl : BaseObjectModelTrl, ITrlList, ITrlFilter
    {
		protected BaseObjectListTrl (string trl, Quest.Toad.Db.IConnection conn) : base (trl, conn)
		{
		}

		public abstract TrlCollection GetTrls ();

		#region Implementation of ITrlFilter

		public virtual Type FilterInfoType
		{
			get {
				return typeof(SimpleFilterInfo);
			}
		}

		/// <summary>
		/// A null filter, or one marked Unfiltered, returns the list from GetTrls as it is.
		/// Otherwise a new collection is built that keeps the source order and holds only the TRLs
		/// for which IncludeTrl is true.
		/// </summary>
		public virtual TrlCollection GetFilteredTrls (FilterInfo info)
		{
			if (info!=null && !info.Unfiltered)
			{
				TrlCollection retval = new TrlCollection();
				foreach (ITrl trl in GetTrls())
				{
					if (info.IncludeTrl (trl))
						retval.Add (trl);
				}
				return retval;
			}
			else
				return GetTrls ();
		}

		/// <summary>
		/// Visits items offset through offset+maxCount-1, stopping at the end of the list;
		/// the result may be shorter than maxCount after filtering. Example: offset 10, maxCount 5
		/// checks items 10 to 14.
		/// </summary>
		public TrlCollection GetFilteredTrls (FilterInfo info, int offset, int maxCount)
		{
			if (info!=null && !info.Unfiltered)
			{
				TrlCollection retval = new TrlCollection();
				TrlCollection trls = GetTrls();
				for (int i=offset; i<maxCount+offset && i<trls.Count; i++)
				{
					Toad.Trl.ITrl trl = trls[i];
					if (info.IncludeTrl (trl))
						retval.Add (trl);
				}
				return retval;
			}
			else
				return GetTrls ();
		}

		/// <summary>
		/// Always returns 0, whatever the filter.
		/// </summary>
		public int GetFilteredTrlCount (FilterInfo info)
		{
			return 0;
		}
		#endregion
	}
}
