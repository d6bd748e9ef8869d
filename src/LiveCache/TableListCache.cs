/*
 * Invalidates a table list together with the matching DBOBJECT list at the same path and the
 * schema's generate-data-script list, then the list itself.
 */
using System;

using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Trl.Tables;

namespace Quest.Toad.SqlServer.LiveCache
{
	[Serializable]
	public sealed class TableListCache : SqlServerListCache
	{
		public TableListCache(ITrl trl, object data)
			: base(trl, data) { }

		public override void InvalidateCache(bool update)
		{
			//table list
			TrlParser parser = new TrlParser(TrlPath);
			// Retyping the parser makes parser.Trl point at the DBOBJECT list for the same
			// location.
			parser.Type = "DBOBJECT";

			Quest.Toad.Cache.LiveCache.InvalidateCache(parser.Trl, update);
			Quest.Toad.Cache.LiveCache.InvalidateCache(TableListGenerateDataScriptTrl.GetTrlLocation(parser.Schema, Trl.Connection), update);

			base.InvalidateCache(update);
		}
	}
}
