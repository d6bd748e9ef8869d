/*
 * Holds one partition's compression settings for a table or index: the chosen compression type,
 * size estimates for each compression type, filegroups, boundary values and row count. The plain
 * properties store values as set. The *Browsable properties turn them into display text, and some
 * of them use the attached general and storage objects instead when the object is not partitioned.
 * SortList orders a list of records by partition number and then derives each left boundary from
 * the previous record's right boundary, so right boundaries should be set before it is called.
 * CloneDeep and Clone copy every field and decide which attached objects the copy keeps.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Doe.Storage {
    public class PartitionCompressionRecord : ICloneable {
        /// <summary>
        /// Symbols that SortList writes into the open ends of the first and last partition ranges.
        /// </summary>
        private static string _minusInfinitySymbol = "-∞";
        private static string _plusInfinitySymbol = "∞";

        private string _indexName = string.Empty;
        /// <summary>
        /// Partition numbers default to 1 until set.
        /// </summary>
        private int _partitionNumber = 1;
        private EnumCompression _compressionType;
        /// <summary>
        /// A negative estimate means no estimate is known, and the browsable getters then show an
        /// empty string instead of a number.
        /// </summary>
        private long _estimatedNone = -1;
        private long _estimatedPage = -1;
        private long _estimatedRow = -1;
        private string _filegroup = string.Empty;
        private string _filegroupFilestream = string.Empty;
        private string _rightBoundary = string.Empty;
        private string _leftBoundary = string.Empty;
        private long _rows = 0;
        /// <summary>
        /// Selects which comparison operator BoundaryBrowsable puts on each side of the value.
        /// </summary>
        private bool _boundaryIsRight = true;
        private bool _partitioned = false;
        private bool _processed = false;

        /// <summary>
        /// Both attached objects are null after the parameterless constructor; Filegroup,
        /// FilegroupFilestream and RowsBrowsable then use only the record's own fields.
        /// </summary>
        private ITableOrViewGeneral _generalObjectProperties;
        private IObjectStorage _storageProperties;

        public PartitionCompressionRecord() {
        }

        public PartitionCompressionRecord(ITableOrViewGeneral generalObjectProperties, IObjectStorage storageProperties) {
            _generalObjectProperties = generalObjectProperties;
            _storageProperties = storageProperties;
        }

        #region Properties

        public string IndexName {
            get { return _indexName; }
            set { _indexName = value; }
        }

        public int PartitionNumber {
            get { return _partitionNumber; }
            set { _partitionNumber = value; }
        }
        public string PartitionNumberBrowsable {
            get { return PartitionNumber.ToString(); }
        }

        public EnumCompression CompressionType {
            get { return _compressionType; }
            set { _compressionType = value; }
        }
        /// <summary>
        /// Shows a localized N/A for sparse tables instead of the compression type name.
        /// </summary>
        public string CompressionTypeBrowsable {
            get {
                if (_generalObjectProperties.IsSparseTable) {
                    return Global.GetString(typeof(PartitionCompressionRecord), "N/A");
                }
                return _compressionType.GetGlobalizedName();
            }
            // Accepts either a full localized name or just its first letter, compared
            // case-insensitively. Full names are tried first. Among first letters, None wins over
            // Page and Page over Row if they share a letter. Null, empty or unmatched input leaves
            // CompressionType unchanged.
            set {
                if (!String.IsNullOrEmpty(value)) {
                    string none = EnumCompression.None.GetGlobalizedName();
                    string page = EnumCompression.Page.GetGlobalizedName();
                    string row = EnumCompression.Row.GetGlobalizedName();
                    string noneOneLetter = none.Substring(0,1);
                    string pageOneLetter = page.Substring(0, 1);
                    string rowOneLetter = row.Substring(0, 1);
                    string valueOneLetter = value.Substring(0, 1);

                    if (String.Compare(none, value, true) == 0) {
                        CompressionType = EnumCompression.None;
                    }
                    else if (String.Compare(page, value, true) == 0) {
                        CompressionType = EnumCompression.Page;
                    }
                    else if (String.Compare(row, value, true) == 0) {
                        CompressionType = EnumCompression.Row;
                    }
                    else if (String.Compare(noneOneLetter, valueOneLetter, true) == 0) {
                        CompressionType = EnumCompression.None;
                    }
                    else if (String.Compare(pageOneLetter, valueOneLetter, true) == 0) {
                        CompressionType = EnumCompression.Page;
                    }
                    else if (String.Compare(rowOneLetter, valueOneLetter, true) == 0) {
                        CompressionType = EnumCompression.Row;
                    }
                }
            }
        }

        public long EstimatedNone {
            get { return _estimatedNone; }
            set { _estimatedNone = value; }
        }

        public long EstimatedPage {
            get { return _estimatedPage; }
            set { _estimatedPage = value; }
        }
        public long EstimatedRow {
            get { return _estimatedRow; }
            set { _estimatedRow = value; }
        }
        public string EstimatedNoneBrowsable {
            get {
                if (EstimatedNone < 0) {
                    return string.Empty;
                }
                return EstimatedNone.ToString();
            }
        }
        public string EstimatedPageBrowsable {
            get {
                if (EstimatedPage < 0) {
                    return string.Empty;
                }
                // Appends the saving relative to the uncompressed estimate, using integer division
                // that truncates. With EstimatedNone 1000 and EstimatedPage 400, the result is
                // (1000 - 400) * 100 / 1000 = 60, shown as "400 (60%)". Without a positive
                // uncompressed estimate, only the number is shown.
                if (EstimatedNone > 0) {
                    long percent = (EstimatedNone - EstimatedPage) * 100 / EstimatedNone;
                    return String.Format("{0} ({1}%)", EstimatedPage, percent);
                }
                return String.Format("{0}", EstimatedPage);
            }
        }
        public string EstimatedRowBrowsable {
            get {
                if (EstimatedRow < 0) {
                    return string.Empty;
                }
                // Same saving calculation as EstimatedPageBrowsable, but for row compression:
                // EstimatedNone 800 and EstimatedRow 600 give 200 * 100 / 800 = 25, shown as "600
                // (25%)".
                if (EstimatedNone > 0) {
                    long percent = (EstimatedNone - EstimatedRow) * 100 / EstimatedNone;
                    return String.Format("{0} ({1}%)", EstimatedRow, percent);
                }
                return String.Format("{0}", EstimatedRow);
            }
        }

        public string Filegroup {
            get {
                // For a non-partitioned object, the filegroup comes from the shared storage
                // settings. A value set here is kept but not returned until the object is
                // partitioned or an attached object is missing.
                if ((_generalObjectProperties != null) && (_storageProperties != null) && (!_storageProperties.IsPartitioned)) {
                    return _storageProperties.StorageFG;
                }
                return _filegroup;
            }
            set { _filegroup = value; }
        }

        public string FilegroupFilestream {
            get {
                if ((_generalObjectProperties != null) && (_storageProperties != null) && (!_storageProperties.IsPartitioned)) {
                    return _storageProperties.StorageFGFilestream;
                }
                return _filegroupFilestream;
            }
            set { _filegroupFilestream = value; }
        }

        public string RightBoundary {
            get { return _rightBoundary; }
            set { _rightBoundary = value; }
        }
        public string LeftBoundary {
            get { return _leftBoundary; }
            set { _leftBoundary = value; }
        }
        /// <summary>
        /// Builds the range text only for partitioned records. With a right boundary the upper
        /// value is inclusive, giving "L &lt; value &lt;= R". With a left boundary the lower value
        /// is inclusive, giving "L &lt;= value &lt; R".
        /// </summary>
        public string BoundaryBrowsable {
            get {
                if (IsPartitioned) {
                    string leftSymbol;
                    string rightSymbol;
                    if (IsRightBoundary) {
                        leftSymbol = "<";
                        rightSymbol = "<=";
                    }
                    else {
                        leftSymbol = "<=";
                        rightSymbol = "<";
                    }

                    return Global.GetString(typeof(PartitionCompressionRecord), "{0} {1} value {2} {3}", LeftBoundary, leftSymbol, rightSymbol, RightBoundary);
                }
                return String.Empty;
            }
        }

        public long Rows {
            get { return _rows; }
            set { _rows = value; }
        }

        /// <summary>
        /// Like Filegroup, this reports the total from the storage settings for a non-partitioned
        /// object and the per-partition Rows otherwise.
        /// </summary>
        public long RowsBrowsable {
            get {
                if ((_generalObjectProperties != null) && (_storageProperties != null) && (!_storageProperties.IsPartitioned)) {
                    return _storageProperties.TotalRows;
                }
                return Rows;
            }
        }
        public bool IsRightBoundary {
            get { return _boundaryIsRight; }
            set { _boundaryIsRight = value; }
        }

        public bool IsPartitioned {
            get { return _partitioned; }
            set { _partitioned = value; }
        }

        /// <summary>
        /// Scratch flag SortList uses to mark records already placed. It is reset at the start of
        /// each sort and left true on every record afterwards.
        /// </summary>
        public bool Processed {
            get { return _processed; }
            set { _processed = value; }
        }

        #endregion

        /// <summary>
        /// Returns a new list, and the input list keeps its order. Its records are changed in
        /// place, though: their Processed flags are set and their left boundaries rewritten. A null
        /// or empty list yields an empty list.
        /// </summary>
        public static List<PartitionCompressionRecord> SortList(List<PartitionCompressionRecord> list) {
            List<PartitionCompressionRecord> result = new List<PartitionCompressionRecord>();
            if ((list == null) || (list.Count < 1)) {
                return result;
            }
            foreach (PartitionCompressionRecord record in list) {
                record.Processed = false;
            }
            int min = 0;
            PartitionCompressionRecord minSortRecord = null;
            // Selection sort. Each pass seeds min with the first unplaced record, then scans for
            // the smallest partition number. Because the test is <=, the last of several equal
            // numbers in list order is taken first.
            while (result.Count < list.Count) {
                foreach (PartitionCompressionRecord record in list) {
                    if (!record.Processed) {
                        min = record.PartitionNumber;
                        minSortRecord = record;
                        break;
                    }
                }
                foreach (PartitionCompressionRecord record in list) {
                    if ((record.PartitionNumber <= min) && (!record.Processed)) {
                        min = record.PartitionNumber;
                        minSortRecord = record;
                    }
                }
                result.Add(minSortRecord);
                minSortRecord.Processed = true;
            }

            // Boundary chaining only runs for two or more records, so a single record keeps its
            // boundaries as set. Each left boundary is overwritten with the previous record's
            // right boundary, and the first range is opened to minus infinity. The last range gets
            // plus infinity only when its right boundary is empty. For rights 10, 20 and empty,
            // the ranges become -∞..10, 10..20 and 20..∞.
            if (result.Count > 1) {
                int pos = result.Count - 1;
                result[0].LeftBoundary = _minusInfinitySymbol;
                for (int i = 1; i <= pos; i++) {
                    result[i].LeftBoundary = result[i - 1].RightBoundary;
                }
                if (String.IsNullOrEmpty(result[pos].RightBoundary)) {
                    result[pos].RightBoundary = _plusInfinitySymbol;
                }
            }
            return result;
        }

        public PartitionCompressionRecord CloneDeep(ITableOrViewGeneral generalObjectProperties, IObjectStorage storageProperties) {
            PartitionCompressionRecord record = new PartitionCompressionRecord();
            record._indexName = _indexName;
            record._partitionNumber = _partitionNumber;
            record._compressionType = _compressionType;
            record._estimatedNone = _estimatedNone;
            record._estimatedPage = _estimatedPage;
            record._estimatedRow = _estimatedRow;
            record._filegroup = _filegroup;
            record._filegroupFilestream = _filegroupFilestream;
            record._rightBoundary = _rightBoundary;
            record._leftBoundary = _leftBoundary;
            record._rows = _rows;
            record._boundaryIsRight = _boundaryIsRight;
            record._partitioned = _partitioned;
            record._processed = _processed;

            // The copy keeps this record's attached objects when both are set. Otherwise it takes
            // the ones passed in, even if only one of this record's was missing.
            if ((_generalObjectProperties != null) && (_storageProperties != null)) {
                record._generalObjectProperties = _generalObjectProperties;
                record._storageProperties = _storageProperties;
            }
            else {
                record._generalObjectProperties = generalObjectProperties;
                record._storageProperties = storageProperties;
            }
            return record;
        }

        #region ICloneable Members

        /// <summary>
        /// Passes nulls, so a clone of a record without attached objects has none either.
        /// </summary>
        public object Clone() {
            return CloneDeep(null, null);
        }

        #endregion

    }

}
