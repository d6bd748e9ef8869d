using System;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// Clears a table's cached details together with the pages shown under it and the extended
    /// properties lists of the table, its columns, indexes, triggers and constraints.
    /// </summary>
    [Serializable]
    public sealed class TableCache : SimpleObjectCache
    {
        /// <summary>
        /// The suffixes TableTrl appends to its own location for its child pages.
        /// </summary>
        private static readonly string[] childPaths = new string[]
        {
            "/PROPERTIES", "/COLUMNS", "/DATA", "/STATISTICS", "/INDEXES", "/CONSTRAINTS",
            "/RELATIONSHIPS", "/REFERENCEDBY", "/CHECKCONSTRAINTS", "/TRIGGERS", "/PARTITIONS",
            "/FULLDEPENDENCES", "/DEPUSES", "/DEPUSEDBY", "/GRANTS", "/EXTENDEDPROPERTIES", "/SCRIPT"
        };

        public TableCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            TrlParser tp = new TrlParser(TrlPath);
            Connection conn = TrlScheme.ResolveConnection(TrlPath, false);

            foreach (string childPath in childPaths)
            {
                Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + childPath, update);
            }

            // The database name is in Schema and the owner in the second Extra segment, as
            // TableTrl reads them.
            string database = tp.Schema;
            string owner = (tp.Extra != null && tp.Extra.Length > 1) ? tp.Extra[1] : null;
            string tableName = tp.DatabaseObject;

            if (conn != null && owner != null)
            {
                // A null level-2 name gives the list location covering all the table's columns,
                // indexes, triggers or constraints.
                ExtendedPropsObjectInfo[] objInfos = new ExtendedPropsObjectInfo[]
                {
                    ExtendedPropsObjectInfo.GetTableInfo(conn, database, owner, tableName),
                    ExtendedPropsObjectInfo.GetTableColumnInfo(conn, database, owner, tableName, null),
                    ExtendedPropsObjectInfo.GetTableIndexInfo(conn, database, owner, tableName, null),
                    ExtendedPropsObjectInfo.GetTableTriggerInfo(conn, database, owner, tableName, null),
                    ExtendedPropsObjectInfo.GetTableConstraintInfo(conn, database, owner, tableName, null)
                };
                foreach (ExtendedPropsObjectInfo objInfo in objInfos)
                {
                    string trlLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, objInfo);
                    Quest.Toad.Cache.LiveCache.InvalidateCache(trlLocation, update);
                }
            }

            // The base call runs last, after every dependent entry has been cleared.
            base.InvalidateCache(update);
        }
    }
}
