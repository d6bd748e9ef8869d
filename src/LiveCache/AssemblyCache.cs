/*
 * A live-cache entry for an assembly. When it is invalidated, it also clears the cached
 * extended-properties list and the FULLDEPENDENCES node under its own path, and then clears
 * itself.
 */
using System;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.LiveCache
{
  [Serializable]
  public sealed class AssemblyCache : SimpleObjectCache
  {
    public AssemblyCache(ITrl trl, object data)
      : base(trl, data)
    {
    }

    #region CacheHandler Members
    public override void InvalidateCache(bool update)
    {
      TrlParser tp = new TrlParser(TrlPath);
      Connection conn = TrlScheme.ResolveConnection(TrlPath, false);
      string schema = tp.Schema;
      string name = tp.DatabaseObject;
      // Without a resolvable connection the extended-properties location cannot be built, so only
      // the dependencies entry and the base cache are cleared.
      if (conn == null)
      {
        Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/FULLDEPENDENCES", update);
        base.InvalidateCache(update);
        return;
      }
      // The parser's Schema and DatabaseObject segments are passed as the schema and name used to
      // locate the assembly's extended properties.
      ExtendedPropsObjectInfo objInfo = ExtendedPropsObjectInfo.GetAssemblyInfo( schema, name );
      string extPropTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, objInfo);

      //Invalidate ExtProps cache
      Quest.Toad.Cache.LiveCache.InvalidateCache(extPropTrl, update);

      //Invalidate DependenceFull cache
      Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/FULLDEPENDENCES", update);

      //Invalidate Trl cache
      base.InvalidateCache(update);
    }
    #endregion
  }
}
