/*
 * A serializable index-list cache that adds nothing to SqlServerListCache: the constructor passes
 * trl and data through, and InvalidateCache just defers to the base.
 */
using System;
using System.Data.Common;

using Quest.Toad.Util;
using Quest.Toad.Trl;

using DevExpress.XtraCharts;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.LiveCache
{
  /// <summary>
  /// List of indexes.
  /// </summary>
  [Serializable]
  public sealed class IndexListCache : SqlServerListCache
  {
    public IndexListCache(ITrl trl, Object data)
      : base(trl, data)
    {
    }

    public override void InvalidateCache(bool update)
    {
      base.InvalidateCache(update);
    }
  }
}
