// Stand-in for the host IDE's view factory: the view (a showable Trl) of an object for a kind of view.
using System;
using Quest.Toad.Filter;
using Quest.Toad.Trl;

namespace Quest.Toad.Presentation
{
	/// <summary>The kinds of view.</summary>
	public enum ViewTypes
	{
		TrlShow,
	}

	/// <summary>Creates the views of objects.</summary>
	public static class ViewFactory
	{
		/// <summary>The view of a Trl: the Trl itself when it can be shown, with the filter applied to its data; null otherwise.</summary>
		public static object CreateView(ViewTypes viewType, ITrl trl, FilterInfo filter)
		{
			ITrlShow show = trl as ITrlShow;
			if (show == null) return null;
			BaseSqlTrl sqlTrl = trl as BaseSqlTrl;
			if (sqlTrl != null && filter != null)
			{
				sqlTrl.FilterInfo = filter;
				sqlTrl.InvalidateCache();
			}
			return show;
		}
	}
}
