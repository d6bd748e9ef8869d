/*
 * Holds one index's (or table's) fragmentation figures and the maintenance action chosen for it,
 * and turns that choice into a T-SQL script. Callers fill the name, type and statistics
 * properties, then set Reorganize, Rebuild or CreateDrop. IndexType decides which of these apply:
 * 0 allows only CreateDrop, and any other value allows only the first two. GetScript picks one
 * script generator from that choice and reads FillFactor and the passed DefragmentProperties for
 * options. Whether ONLINE may be written depends on IndexType and, for types 0 and 1, on the
 * column types fetched over the stored connection.
 */
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    /// <summary>
    /// Fragmentation information record for a single sql index.
    /// </summary>
    public class IndexDefragmentRecord
    {
        /// <summary>
        /// Sentinel text for FillFactor meaning no new fill factor. It is the field's starting
        /// value, and the FillFactor setter accepts it without validation. Because it comes from
        /// Global.GetString, comparisons in this class use this field, not a literal.
        /// </summary>
        private static readonly string _keepExistingStr = Global.GetString(typeof (IndexDefragmentRecord), "Keep existing");

        public static string KeepExistingStr { get { return _keepExistingStr; } }

        /// <summary>The index name</summary>
        private string _indexName = string.Empty;
        /// <summary>The object schema name</summary>
        private string _schemaName = string.Empty;
        /// <summary>The object name</summary>
        private string _objectName = string.Empty;
        /// <summary>The database name</summary>
        private string _databaseName = string.Empty;
        /// <summary>The object type</summary>
        private string _objectType = string.Empty;
          
        /// <summary>The index type</summary>
        private int _indexType;
        /// <summary>The dataspace type</summary>
        private string _dataspaceType = string.Empty;
        /// <summary>The spatial data Type</summary>
        private int _spatialType;

        /// <summary> average fragmentation (0-100%)</summary>
        private double _avgFragmentationInPercent;
        /// <summary>average percentage of used page space(0-100%)</summary>
        private double _avgPageSpaceUsedInPercent;
         /// <summary>Number of pages in index or table</summary>
        private long _pageCount;
         /// <summary>Number of records</summary>
        private long _recordCount;

        /// <summary>
        /// Starts as the keep-existing sentinel, so GetScriptRebuild uses FillFactorOriginal until
        /// a number is set.
        /// </summary>
        private string _fillFactor = _keepExistingStr;
        /// <summary>
        /// Fallback fill factor that GetScriptRebuild reads when FillFactor gives no usable number;
        /// defaults to 80.
        /// </summary>
        private string _fillFactorOriginal = "80";

        private EnumFragmentationStatus _fragmStatus;

        /// <summary>
        /// The property setters never let _reorganize and _rebuild both be true; _createDrop is
        /// only read or written when IndexType is 0.
        /// </summary>
        private bool _reorganize;
        private bool _rebuild;
        private bool _createDrop;

        private bool _selection;

        /// <summary>
        /// Used for the server version check in GetScriptRebuild and for column lookups in
        /// GetAllowOnlineOptionForClusteredIndex.
        /// </summary>
        private Quest.Toad.Db.IConnection _iconnection;

        public IndexDefragmentRecord(Quest.Toad.Db.IConnection iconnection)
        {
            _iconnection = iconnection;
        }

        public Quest.Toad.Db.IConnection Connection { get { return _iconnection; } }

        /// <summary>The index name - private variable</summary>
        public string IndexName
        {
            get { return _indexName; }
            set { _indexName = value; }
        }
        /// <summary>The schema name - private variable</summary>
        public string SchemaName
        {
            get { return _schemaName; }
            set { _schemaName = value; }
        }

        /// <summary>The object name - private variable</summary>
        public string ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        /// <summary>The database name - private variable</summary>
        public string DatabaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        /// <summary>The object type - private variable</summary>
        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        /// <summary>The index type - private variable</summary>
        public int IndexType
        {
            get { return _indexType; }
            set { _indexType = value; }
        }

        /// <summary>The dataspace type - private variable</summary>
        public string DataspaceType
        {
            get { return _dataspaceType; }
            set { _dataspaceType = value; }
        }

        /// <summary>The spatial data type - private variable</summary>
        public int SpatialType
        {
            get { return _spatialType; }
            set { _spatialType = value; }
        }

        ///<summary> average fragmentation (0-100%)</summary>
        public double AvgFragmentationInPercent
        {
            get { return _avgFragmentationInPercent; }
            set { _avgFragmentationInPercent = value; }
        }

        ///<summary> average percentage of used page space(0-100%)</summary>
        public double AvgPageSpaceUsedInPercent
        {
            get { return _avgPageSpaceUsedInPercent; }
            set { _avgPageSpaceUsedInPercent = value; }
        }

        ///<summary> Number of pages in index or table</summary>
        public long PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; }
        }

        ///<summary> Number of records</summary>
        public long RecordCount
        {
            get { return _recordCount; }
            set { _recordCount = value; }
        }

        /// <summary>The fill factor property - private variable</summary>
        public string FillFactor
        {
            get { return _fillFactor; }
            // "Keep existing" is taken as it is; other input is validated against the range 0 to 100.
            // Refer to DoeUtils for how bad input falls back to the current value.
            set { _fillFactor = value == _keepExistingStr ? value : DoeUtils.ValidateInteger(value, 0, 100, "0", _fillFactor); }
        }

        /// <summary>fillfactor original</summary>
        public string FillFactorOriginal
        {
            get { return _fillFactorOriginal; }
            set { _fillFactorOriginal = value; }
        }

        /// <summary>The reorganize property - private variable</summary>
        public bool? Reorganize
        {
            get
            {
                // Null when IndexType is 0, where only CreateDrop applies.
                if (IndexType == 0) return null;
                return _reorganize;
            }
            set
            {
                // A null value counts as false. The write is ignored when IndexType is 0 or the
                // state would not change. Turning Reorganize on clears Rebuild, but turning it off
                // leaves Rebuild as it was, so both can be false and never both true.
                bool reorganizeOld = (value != null) && (bool)value;
                if ((IndexType != 0) && (_reorganize != reorganizeOld))
                {
                    _reorganize = reorganizeOld;
                    if (reorganizeOld)
                    {
                        _rebuild = !reorganizeOld;
                    }
                }
            }
        }

        /// <summary>The rebuild property - private variable</summary>
        public bool? Rebuild
        {
            get
            {
                if (IndexType == 0) return null;
                return _rebuild;
            }
            set
            {
                // Mirrors the Reorganize setter: turning Rebuild on clears Reorganize, turning it
                // off leaves Reorganize unchanged, and nothing happens when IndexType is 0.
                bool rebuildOptionOld = (value != null) && (bool)value;
                if ((IndexType != 0) && (_rebuild != rebuildOptionOld))
                {
                    _rebuild = rebuildOptionOld;
                    if (rebuildOptionOld)
                    {
                        _reorganize = !rebuildOptionOld;
                    }
                }
            }
        }

        /// <summary>The create Drop property - private variable</summary>
        public bool? CreateDrop
        {
            get
            {
                // The inverse of Reorganize and Rebuild: it has a value only when IndexType is 0
                // and is null otherwise.
                if (IndexType != 0) return null;
                return _createDrop;
            }
            set
            {
                bool createDropOld = (value != null) && (bool)value;
                // Null counts as false, and writes are dropped unless IndexType is 0.
                if ((IndexType == 0) && (_createDrop != createDropOld))
                {
                    _createDrop = createDropOld;
                }
            }
        }


        /// <summary>The index icon</summary>
        public string IndexIcon
        {
            get
            {
                // Joins three values with no separator. For IndexType 1, DataspaceType "PS" and
                // SpatialType 0 the result is "1True0", so anything matching this string sees
                // bool.ToString's "True" or "False" in the middle.
                return IndexType.ToString() + IsPartitioned + SpatialType; 
            }
        }
        /// <summary>Index Fragmentation Status icon</summary>
        public string FragmStatusIcon
        {
            get
            {
                // The enum's underlying number as text, for example "2" for a member whose value
                // is 2.
                return ((int)(FragmStatus)).ToString();
            }
        }

        /// <summary>The index fregmentation status-private variable</summary>
        public EnumFragmentationStatus FragmStatus
        {
            get { return _fragmStatus; }
            set { _fragmStatus = value; }
        }

        /// <summary>The full object name</summary>
        public string IndexComplexName
        {
            get
            {
                // Without an index name the result is database.schema.object; otherwise the index
                // name is added as a fourth part. No part is bracketed or escaped.
                return string.IsNullOrEmpty(IndexName)
                           ? string.Format("{0}.{1}.{2}", DatabaseName, SchemaName, ObjectName)
                           : string.Format("{0}.{1}.{2}.{3}", DatabaseName, SchemaName, ObjectName, IndexName);
            }
        }

        /// <summary> convert double to integer</summary>
        public int AvgFragmentationInPercentInt
        {
            // Adding 0.5 and then truncating rounds halves up for non-negative values: 12.5 gives
            // 13 and 12.49 gives 12.
            get { return ((int)(AvgFragmentationInPercent + 0.5)); }
        }
        /// <summary> convert double to integer</summary>
        public int AvgPageSpaceUsedInPercentInt
        {
            // Same rounding as AvgFragmentationInPercentInt: 79.5 gives 80.
            get { return ((int)(AvgPageSpaceUsedInPercent + 0.5)); }
        }

        /// <summary>selection flag</summary>
        public bool Selection
        {
            get { return _selection; }
            set { _selection = value; }
        }

        /// <summary>is partitioned</summary>
        public bool IsPartitioned
        {
           // The match ignores case, so "ps" counts as partitioned too.
           get { return string.Compare(DataspaceType, "PS", true) == 0; }
        }

        public bool IsView
        {
            // Checks only the first character of ObjectType, in either case; a null or empty type
            // means not a view.
            get { return !string.IsNullOrEmpty(ObjectType) && (ObjectType[0] == 'V' || ObjectType[0] == 'v'); }
        }

        public string GetScript(DefragmentProperties defragProp)
        {
            // Checks Reorganize, then Rebuild, then CreateDrop. Comparing a bool? with true treats
            // null as false, so for IndexType 0 only the CreateDrop branch can run. Returns an
            // empty string when no action is selected.
            if (Reorganize == true)
            {
                return GetScriptReorganize();
            }
            if (Rebuild == true)
            {
                return GetScriptRebuild(defragProp);
            }
            if (CreateDrop == true)
            {
                return GetScriptCreateDrop(defragProp);
            }
            return string.Empty;
        }

        public string GetScriptReorganize()
        {
            var sb = new System.Text.StringBuilder();
            // Each name has ] doubled so it stays inside its bracket quotes; for example, a]b
            // becomes [a]]b].
            sb.AppendFormat("ALTER INDEX [{0}] ON [{1}].[{2}].[{3}] REORGANIZE", IndexName.Replace("]", "]]"),
                                                                                 DatabaseName.Replace("]", "]]"),
                                                                                 SchemaName.Replace("]", "]]"),
                                                                                 ObjectName.Replace("]", "]]"));
            
            return sb.ToString();
        }

        public string GetScriptRebuild(DefragmentProperties defragProp)
        {
            var sb = new System.Text.StringBuilder();
            //ALTER INDEX CNFG_PPT19_REGISTRY_IX ON ppt19_registry REBUILD WITH ( FILLFACTOR = 80, SORT_IN_TEMPDB = OFF, STATISTICS_NORECOMPUTE = OFF)
            sb.AppendFormat("ALTER INDEX [{0}]", IndexName.Replace("]", "]]"));
            sb.AppendLine();
            sb.AppendFormat("ON [{0}].[{1}].[{2}]", DatabaseName.Replace("]", "]]"),
                                                                                 SchemaName.Replace("]", "]]"),
                                                                                 ObjectName.Replace("]", "]]"));
            sb.AppendLine();
            // Servers whose major version is 10 or higher get PARTITION = ALL; older ones get a
            // plain REBUILD.
            if (Connection.Version.Major >= 10)
            {
                sb.Append("REBUILD PARTITION = ALL ");
            }
            else
            {
                sb.Append("REBUILD ");
            }
            // For IndexType 6 no WITH clause is written, so the script ends after REBUILD.
            if (IndexType != 6)
            {
                sb.AppendLine("WITH ( ");
                // FillFactor is converted with -1 as the fallback. A negative result switches to
                // FillFactorOriginal with 100 as its fallback, and 0 is written as 100. If the
                // keep-existing text converts to the fallback, an original of "80" gives
                // FILLFACTOR = 80; a FillFactor of "0" gives 100.
                int fillFactor = DoeUtils.ConvertToInt(FillFactor, -1);
                if (fillFactor < 0)
                {
                    fillFactor = DoeUtils.ConvertToInt(FillFactorOriginal,100);
                }
                if (fillFactor == 0)
                {
                    fillFactor = 100;
                }
                sb.AppendFormat("FILLFACTOR = {0},", fillFactor.ToString());
                sb.AppendLine();

                // Every option line after FILLFACTOR ends in a comma except SORT_IN_TEMPDB. It is
                // always written last, so the list stays well formed with or without ONLINE.
                var optionStr = defragProp.UseRebuildOnline ? "ON" : "OFF";
                if (AllowOnlineOption)
                {
                    sb.AppendFormat("ONLINE = {0},", optionStr);
                    sb.AppendLine();
                }
                optionStr = defragProp.UseSortInTempDb ? "ON" : "OFF"; 
                sb.AppendFormat("SORT_IN_TEMPDB = {0}", optionStr);
                sb.AppendLine();
                sb.Append(")");
            }
            
            //http://technet.microsoft.com/en-us/library/ms188388.aspx
            //<ALTER_INDEX_index_option> ::=  
            //{  
            //    | PAD_INDEX = { ON | OFF }  
            //    | FILLFACTOR = fillfactor  
            //    | SORT_IN_TEMPDB = { ON | OFF }  
            //    | IGNORE_DUP_KEY = { ON | OFF }  
            //    | STATISTICS_NORECOMPUTE = { ON | OFF }  
            //    | ONLINE = { ON | OFF }  
            //    | ALLOW_ROW_LOCKS = { ON | OFF }  
            //    | ALLOW_PAGE_LOCKS = { ON | OFF }  
            //    | MAXDOP = max_degree_of_parallelism  
            //    | DATA_COMPRESSION = { NONE | ROW | PAGE }  [ ON PARTITIONS (partition_number [ TO partition_number ] [ ,...n ] ) ]  
            //}  
            return sb.ToString();
        }

        public string GetScriptCreateDrop(DefragmentProperties defragProp)
        {
        	var sb = new System.Text.StringBuilder();
            // The script adds a nullable bit column, builds a clustered index on it, drops that
            // index and then drops the column. Each name comes from its own GetTempObjectName
            // call, with a Column_ or Index_ prefix.
            string columnName = "Column_" + GetTempObjectName();
            string indexName = "Index_" + GetTempObjectName();
            // The bracketed three-part object name, reused by every statement below.
            string query = Doe.Utils.DoeUtils.EncloseInSquareBrackets(DatabaseName, SchemaName, ObjectName);
            sb.AppendBlank(Doe.Common.ConstStrings.SqlKeyWord_ALTER_TABLE).AppendLine(query);
            sb.AppendFormat("ADD [{0}] bit NULL;", columnName);
            sb.AppendLine();
            sb.AppendFormat("CREATE CLUSTERED INDEX [{0}] ON {1}", indexName, query);
            sb.AppendLine();
            sb.AppendFormat("([{0}])", columnName);
            sb.AppendLine();
            var onlineStr = defragProp.UseRebuildOnline ? "ON" : "OFF";
            // ONLINE is written in both the CREATE and the DROP statement only when
            // AllowOnlineOption holds, and both use the same value from UseRebuildOnline. The fill
            // factor here is fixed at 100 whatever FillFactor holds.
            if (AllowOnlineOption)
            {
                sb.AppendLine("WITH ( FILLFACTOR = 100,");
                sb.AppendFormat("ONLINE = {0} );", onlineStr);
                sb.AppendLine();
            }
            else
            {
                sb.AppendLine("WITH ( FILLFACTOR = 100);");
            }
            sb.AppendFormat("DROP INDEX [{0}] ON {1}", indexName, query);
            sb.AppendLine();
            if (AllowOnlineOption)
            {
                sb.AppendFormat("WITH (ONLINE = {0});", onlineStr);
                sb.AppendLine();
            }
            sb.AppendFormat("ALTER TABLE {0}", query);
            sb.AppendLine();
            sb.AppendFormat("DROP COLUMN [{0}];", columnName);
            return sb.ToString();
        }

        /// <summary>
        /// It's a hack to avoid collision of temporary object names.
        /// </summary>
        /// <returns></returns>
        private string GetTempObjectName()
        {
            // Builds a digits-only suffix from the current year, month, day, hour, minute, second,
            // millisecond and tick count, with no separators. Each part reads DateTime.Now
            // separately.
            return string.Format("Temporary{0}{1}{2}{3}{4}{5}{6}{7}", System.DateTime.Now.Year,
                                                                        System.DateTime.Now.Month,
                                                                        System.DateTime.Now.Day,
                                                                        System.DateTime.Now.Hour,
                                                                        System.DateTime.Now.Minute,
                                                                        System.DateTime.Now.Second,
                                                                        System.DateTime.Now.Millisecond,
                                                                        System.DateTime.Now.Ticks);
        }

        public bool AllowOnlineOption
        {
            get
            {
                // IndexType 0 and 1 depend on the object's column types, 2 always allows ONLINE,
                // and 3 and every other value never do.
                if (IndexType == 0)
                {
                    return GetAllowOnlineOptionForClusteredIndex();
                }
                if (IndexType == 1)
                {
                    return (GetAllowOnlineOptionForClusteredIndex());
                }
                if (IndexType == 2)
                {
                    return true;
                }
                if (IndexType == 3)
                {
                    return false;
                }
                return false;
            }
        }
       

        /// <summary>
        /// Returns false as soon as a column of the view or table has a type from the list below,
        /// compared lowercased and trimmed, or is a CLR type with a negative Length. Otherwise it
        /// returns true, including when there are no columns. Columns come from ViewColumnTrl when
        /// IsView is true and from TableColumnTrl otherwise, both keyed by database, schema and
        /// object name.
        /// </summary>
        private bool GetAllowOnlineOptionForClusteredIndex()
        {
            Quest.Toad.Trl.TrlCollection columnTrls = null;
            if (IsView)
            {
                Quest.Toad.SqlServer.Trl.Views.ViewColumnTrl dbview = Quest.Toad.SqlServer.Trl.Views.ViewColumnTrl.GetTrl(_iconnection, DatabaseName,
                                                                                               SchemaName, ObjectName);
                columnTrls = dbview.GetTrls();
            }
            else
            {
                Quest.Toad.SqlServer.Trl.Tables.TableColumnTrl dbtable = Quest.Toad.SqlServer.Trl.Tables.TableColumnTrl.GetTrl(_iconnection, DatabaseName,
                                                                                                 SchemaName, ObjectName);
                columnTrls = dbtable.GetTrls();
            }
            System.Collections.Generic.List<string> problemDataTypeList = new System.Collections.Generic.List<string>();
            problemDataTypeList.Add("text");
            problemDataTypeList.Add("ntext");
            problemDataTypeList.Add("image");
            problemDataTypeList.Add("varchar(max)");
            problemDataTypeList.Add("nvarchar(max)");
            problemDataTypeList.Add("varbinary(max)");
            problemDataTypeList.Add("xml");
            bool result = true;
            foreach (Quest.Toad.SqlServer.Trl.ColumnTrl item in columnTrls)
            {
                // The match is exact, so "varchar(max)" matches but "varchar(50)" does not.
                if (problemDataTypeList.Contains(item.Datatype.ToLower().Trim()))
                {
                    result = false;
                    break;
                }
                else if (item.IsCLRType && item.Length < 0)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

    }
}
