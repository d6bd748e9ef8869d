/*
 * Holds one row of storage statistics for a table or index: names, record and page counts, record
 * sizes, page space use, compressed pages and type codes. Every property is a plain get/set over
 * its field with no validation.
 */
namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data {
	public class ObjectRecord {
		/// <summary>
		/// Start as empty strings, so callers read "" rather than null until a value is set.
		/// </summary>
		private string _ObjectName = string.Empty, _IndexName = string.Empty, _Xtype = string.Empty, _GroupName = string.Empty, _SchemaName = string.Empty;
		private long _RecordCount;
		private double _AvgRecordSize;
		private long _MaxRecordSize;
		private long _MinRecordSize;
		private long _PageCount;
		private double _AvgPageSpaceUsed;
		private long _CompressedPageCount;
		private int _SpatialType;
		private int _IndexType;
		/// <summary>
		/// Left null by default, unlike the name fields.
		/// </summary>
		private string _DataspaceType;

		public string ObjectName {
			get { return _ObjectName; }
			set { _ObjectName = value; }
		}

		public string IndexName {
			get { return _IndexName; }
			set { _IndexName = value; }
		}

		public string Xtype {
			get { return _Xtype; }
			set { _Xtype = value; }
		}

		public string GroupName {
			get { return _GroupName; }
			set { _GroupName = value; }
		}

		public string SchemaName {
			get { return _SchemaName; }
			set { _SchemaName = value; }
		}

		public long RecordCount {
			get { return _RecordCount; }
			set { _RecordCount = value; }
		}

		public double AvgRecordSize {
			get { return _AvgRecordSize; }
			set { _AvgRecordSize = value; }
		}

		public long MaxRecordSize {
			get { return _MaxRecordSize; }
			set { _MaxRecordSize = value; }
		}

		public long MinRecordSize {
			get { return _MinRecordSize; }
			set { _MinRecordSize = value; }
		}

		public long PageCount {
			get { return _PageCount; }
			set { _PageCount = value; }
		}

		public double AvgPageSpaceUsed {
			get { return _AvgPageSpaceUsed; }
			set { _AvgPageSpaceUsed = value; }
		}

		public long CompressedPageCount {
			get { return _CompressedPageCount; }
			set { _CompressedPageCount = value; }
		}

		public int SpatialType {
			get { return _SpatialType; }
			set { _SpatialType = value; }
		}

		public int IndexType {
			get { return _IndexType; }
			set { _IndexType = value; }
		}

		public string DataspaceType {
			get { return _DataspaceType; }
			set { _DataspaceType = value; }
		}

		public bool IsPartitioned
		{
			// True only when DataspaceType equals "PS" ignoring case, so "ps" also counts. A null
			// DataspaceType gives false, because string.Compare orders null before any non-null
			// string and so never returns 0.
			get { return (string.Compare(DataspaceType, "PS", true) == 0) ; }
		}
	}
}
