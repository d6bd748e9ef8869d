/*
 * Shows and exposes the properties of one full-text catalog. The query-done handler runs when rows
 * arrive. It hides raw status, size, count and date columns and adds localized string columns
 * beside them. It fills those from the first row, turning flags stored as "1" into localized
 * true/false text and marking unreadable values with propertyReadingError. Which columns get
 * captions and conversion depends on the server's major version. The public properties read the
 * properties collection, loading it through getProperties on first use, and also branch on the
 * same version thresholds.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Trl.ServerProperties;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
    /// Properties trl built on BaseObjPropertiesTrl, which supplies properties, getProperties,
    /// localizedTrue, localizedFalse and propertyReadingError.
    /// </summary>
    internal sealed class FullTextCatalogPropertiesTrl : BaseObjPropertiesTrl
    {
        #region Static members

        /// <summary>
        /// Single query definition shared by all instances and set by Init, which registers one SQL
        /// text per server version.
        /// </summary>
        private static Sql fullTextCatalogPropsSql;
        #endregion

        #region Constructors

        /// <summary>
        /// Parameters bind the database from Parser.Schema and the catalog name from
        /// Parser.DatabaseObject.
        /// </summary>
        public FullTextCatalogPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Full_Text_Catalog\Full_text_catalog.htm";
            Name = Strings.GetLocalizedName("Properties");

            Sql = fullTextCatalogPropsSql;
            Parameters = new object[] {
                                      new SqlParameter("@DatabaseName", Parser.Schema),
                                      new SqlParameter("@Name", Parser.DatabaseObject)
                                      };
        }
        #endregion

        #region BaseListTrl overrides

        /// <summary>
        /// Columns are only reshaped when at least one row exists, because every value below is
        /// derived from row 0.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable ft = FastTable;

            if (ft != null && ft.Columns.Count > 0 && ft.Rows.Count > 0)
            {
                // BeginLoadData and EndLoadData bracket all column insertion and value rewriting,
                // including the base handler call.
                ft.BeginLoadData();
                FastUtil.RenameCaption(ft, "CatID", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "ID"));
                FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Name"));
                // RootPath gets a caption only below major version 10; the RootPath property below
                // returns an empty string from version 10 on.
                if (Connection.Version.Major < 10)
                {
                    FastUtil.RenameCaption(ft, "RootPath", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Location"));
                }
                // Raw columns stay in the table hidden because the typed getters further down
                // still read them.
                FastUtil.HideColumn(ft, "LastPopulationDate");
                FastUtil.HideColumn(ft, "PopulateStatus");
                FastUtil.HideColumn(ft, "IndexSize");
                FastUtil.HideColumn(ft, "ItemCount");
                FastUtil.HideColumn(ft, "UniqueKeyCount");

                // Pre-incrementing index inserts the five string columns in order right after
                // UniqueKeyCount; e.g. UniqueKeyCount at 8 gives new columns at 9 through 13.
                int index = ft.Columns.IndexOf("UniqueKeyCount");
                //Adding columns
                ft.Columns.Insert(++index, new FastColumn("LastPopulationDateStr", typeof(string)));
                FastUtil.RenameCaption(ft, "LastPopulationDateStr", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Last population date"));
                ft.Columns.Insert(++index, new FastColumn("PopulateStatusStr", typeof(string)));
                FastUtil.RenameCaption(ft, "PopulateStatusStr", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Population status"));
                ft.Columns.Insert(++index, new FastColumn("IndexSizeStr", typeof(string)));
                FastUtil.RenameCaption(ft, "IndexSizeStr", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Catalog size"));
                ft.Columns.Insert(++index, new FastColumn("ItemCountStr", typeof(string)));
                FastUtil.RenameCaption(ft, "ItemCountStr", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Item count"));
                ft.Columns.Insert(++index, new FastColumn("UniqueKeyCountStr", typeof(string)));
                FastUtil.RenameCaption(ft, "UniqueKeyCountStr", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Unique key count"));
                // Version-dependent captions: LogSize only below 9, Owner, AccentSensitivity and
                // Default from 9, Filegroup exactly at 9.
                if (Connection.Version.Major < 9)
                {
                    FastUtil.RenameCaption(ft, "LogSize", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Log Size"));
                }
                FastUtil.RenameCaption(ft, "HasFullTextIndexedTables", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Has full-text indexed tables"));
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(ft, "Owner", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Owner"));
                    FastUtil.RenameCaption(ft, "AccentSensitivity", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Accent sensitive"));
                    FastUtil.RenameCaption(ft, "Default", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Default"));
                    if (Connection.Version.Major == 9)
                    {
                        FastUtil.RenameCaption(ft, "Filegroup", Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Filegroup"));
                    }
                }
                //Filling properties
                if (ft.Rows.Count > 0)
                {
                    // Only the first row is converted; any further rows keep their string columns
                    // unset.
                    FastRow row = ft.Rows[0];

                    if (Connection.Version.Major < 10 && row["RootPath"] != DBNull.Value)
                    {
                        // Trailing or leading NUL characters are stripped from the path before
                        // display.
                        row["RootPath"] = ((string)row["RootPath"]).Trim(new char[] { '\0' });
                    }
                    if (row["LastPopulationDate"] != DBNull.Value)
                    {
                        // Dates not later than the threshold here show as an empty string; e.g. a
                        // value on the threshold day gives a zero difference and is blanked, while
                        // one day later is shown via ToString.
                        DateTime dMin = new DateTime(1990, 1, 1);
                        row["LastPopulationDateStr"] = ((DateTime)row["LastPopulationDate"] - dMin > TimeSpan.Zero ?
                            ((DateTime)row["LastPopulationDate"]).ToString() : string.Empty);
                    }
                    else
                    {
                        // A null date is shown as propertyReadingError rather than blank, so blank
                        // means "too old" and the error text means "unreadable".
                        row["LastPopulationDateStr"] = propertyReadingError;
                    }
                    // -1 is the sentinel ReadIntField returns here for an unreadable field, so -1
                    // routes to the error text instead of a status name.
                    int status = DoeUtils.ReadIntField(row, "PopulateStatus", -1);
                    if (status != -1)
                    {
                        // Codes 0 to 9 map to fixed localized names; e.g. 1 gives "In Progress"
                        // and 9 gives "Processing Notifications".
                        switch (status)
                        {
                            case 0:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Idle");
                                break;
                            case 1:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "In Progress");
                                break;
                            case 2:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Paused");
                                break;

                            case 3:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Throttled");
                                break;
                            case 4:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Resuming");
                                break;
                            case 5:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Not available");
                                break;
                            case 6:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Incremental in Progress");
                                break;
                            case 7:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Updating Index");
                                break;
                            case 8:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Disk Full");
                                break;
                            case 9:
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Processing Notifications");
                                break;
                            default:
                                // Any other non-negative or unexpected code is shown as "Unknown"
                                // rather than failing.
                                row["PopulateStatusStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "Unknown");
                                break;
                        }
                    }
                    else
                    {
                        row["PopulateStatusStr"] = propertyReadingError;
                    }
                    int indexSize = DoeUtils.ReadIntField(row, "IndexSize", -1);
                    if (indexSize != -1)
                    {
                        // Size is formatted through the localized "{0} MB" pattern, so 12 becomes
                        // "12 MB" in the default text.
                        row["IndexSizeStr"] = Global.GetString(typeof(FullTextCatalogPropertiesTrl), "{0} MB", indexSize);
                    }
                    else
                    {
                        row["IndexSizeStr"] = propertyReadingError;
                    }
                    int itemCount = DoeUtils.ReadIntField(row, "ItemCount", -1);
                    if (itemCount != -1)
                    {
                        // Counts use the current culture's default integer formatting, with -1
                        // again meaning unreadable.
                        row["ItemCountStr"] = itemCount.ToString();
                    }
                    else
                    {
                        row["ItemCountStr"] = propertyReadingError;
                    }
                    int keyCount = DoeUtils.ReadIntField(row, "UniqueKeyCount", -1);
                    if (keyCount != -1)
                    {
                        row["UniqueKeyCountStr"] = keyCount.ToString();
                    }
                    else
                    {
                        row["UniqueKeyCountStr"] = propertyReadingError;
                    }
                    if (!row["HasFullTextIndexedTables"].Equals(DBNull.Value))
                    {
                        // The flag column is overwritten in place: the string "1" becomes
                        // localizedTrue and any other string becomes localizedFalse.
                        row["HasFullTextIndexedTables"] = (row["HasFullTextIndexedTables"] as string).Equals("1") ? localizedTrue : localizedFalse;
                    }
                    else
                    {
                        row["HasFullTextIndexedTables"] = propertyReadingError;
                    }
                    if (Connection.Version.Major >= 9)
                    {
                        // Accent sensitivity and Default exist only from version 9, so they are
                        // converted only there.
                        if (!row["AccentSensitivity"].Equals(DBNull.Value))
                        {
                            row["AccentSensitivity"] = (row["AccentSensitivity"] as string).Equals("1") ? localizedTrue : localizedFalse;
                        }
                        else
                        {
                            row["AccentSensitivity"] = propertyReadingError;
                        }
                        row["Default"] = (row["Default"] as string).Equals("1") ? localizedTrue : localizedFalse;
                    }
                }
                // Base handling runs after the conversions, while loading is still open, so it
                // sees the finished string values.
                base.QueryDone_EventHandler(sender, e);
                ft.EndLoadData();
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The getters share one pattern: load properties on first access with getProperties, then
        /// cast the named column directly.
        /// </summary>
        public int ID
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (int)properties["CatID"];
            }
        }

        public string CatName
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["Name"];
            }
        }

        /// <summary>
        /// Returns the parent directory of the NUL-trimmed path below version 10, e.g. C:\FT\Cat1
        /// gives C:\FT; from version 10 it is always empty.
        /// </summary>
        public string RootPath
        {
            get
            {
                if (Connection.Version.Major < 10)
                {
                  if (properties == null)
                  {
                      getProperties();
                  }
                  string s = (string)properties["RootPath"];
                  return System.IO.Path.GetDirectoryName(s.Trim(new char[] { '\0' }));
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// A null population date is reported as a fixed fallback DateTime instead of throwing, so
        /// callers never see DBNull.
        /// </summary>
        public DateTime LastPopulationDate
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                if (properties["LastPopulationDate"] != DBNull.Value)
                {
                    return (DateTime)properties["LastPopulationDate"];
                }
                return new DateTime(1900, 1, 1);
            }
        }

        public string LastPopulationDateStr
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["LastPopulationDateStr"];
            }
        }

        /// <summary>
        /// Returns -1 when the value is either a SQL null integer or DBNull; otherwise it casts to
        /// int.
        /// </summary>
        public int PopulateStatus
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                if (!properties["PopulateStatus"].Equals(System.Data.SqlTypes.SqlInt32.Null) && properties["PopulateStatus"] != DBNull.Value)
                {
                    return (int)properties["PopulateStatus"];
                }
                return -1;
            }
        }

        public int IndexSize
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                // The as-cast to int? yields null for DBNull or any non-int value, which is
                // reported as -1 just like an unreadable status.
                int? size = properties["IndexSize"] as int?;
                if (size != null && size.HasValue)
                {
                    return size.Value;
                }
                return -1;
            }
        }

        public string IndexSizeStr
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["IndexSizeStr"];
            }
        }

        public int ItemCount
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                int? size = properties["ItemCount"] as int?;
                if (size != null && size.HasValue)
                {
                    return size.Value;
                }
                return -1;
            }
        }

        public int UniqueKeyCount
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                int? size = properties["UniqueKeyCount"] as int?;
                if (size != null && size.HasValue)
                {
                    return size.Value;
                }
                return -1;
            }
        }

        public string UniqueKeyCountStr
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["UniqueKeyCountStr"];
            }
        }

        /// <summary>
        /// Log size is read only below version 9; later versions return 0 without loading
        /// properties.
        /// </summary>
        public int LogSize
        {
            get
            {
                if (Connection.Version.Major < 9)
                {

                    if (properties == null)
                    {
                        getProperties();
                    }
                    return (int)properties["LogSize"];
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Three-state result: null when the column holds propertyReadingError, otherwise true only
        /// when it equals localizedTrue, matching the strings the handler above writes into this
        /// column.
        /// </summary>
        public bool? HasFullTextIndexedTables
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                string indexed = (string)properties["HasFullTextIndexedTables"];
                if (!indexed.Equals(propertyReadingError))
                {
                    return indexed.Equals(localizedTrue);
                }
                return null;
            }
        }

        public string Owner
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return (string)properties["Owner"];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Below version 9 this is always null; from version 9 it uses the same error/true
        /// comparison as HasFullTextIndexedTables.
        /// </summary>
        public bool? AccentSensitivity
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    string s = (string)properties["AccentSensitivity"];
                    if (!s.Equals(propertyReadingError))
                    {
                        return (string)properties["AccentSensitivity"] == localizedTrue;
                    }
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike the nullable flags, Default reports false both below version 9 and for any stored
        /// text other than localizedTrue.
        /// </summary>
        public bool Default
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return ((string)properties["Default"] == localizedTrue);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Filegroup is only meaningful at major version 9; other versions return an empty string.
        /// </summary>
        public string FileGroup
        {
            get
            {
                if (Connection.Version.Major == 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return (string)properties["Filegroup"];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        #endregion



        /// <summary>
        /// Initialization of static members
        /// </summary>
        public static void Init()
        {
            // Registers the base query for 8.0 and adds version-specific texts for 9.0 and 10.0 on
            // the same Sql object.
            fullTextCatalogPropsSql = new Quest.Toad.Db.Sql(typeof(FullTextCatalogPropertiesTrl), "FullTextCatalogProperties", "List Full-text Catalog Properties", FullTextCatalogs.FullTextCatalogProps2K, "SqlServer", "8.0");
            fullTextCatalogPropsSql.Add(FullTextCatalogs.FullTextCatalogProps2005, "SqlServer", "9.0");
            fullTextCatalogPropsSql.Add(FullTextCatalogs.FullTextCatalogProps2008, "SqlServer", "10.0");
        }
    }
}
