// Stand-in for the host's fast in-memory result tables (tables, rows, columns) read from data readers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Quest.FastData
{
	public interface IFastRow
	{
		object this[string column] { get; set; }
		object this[int index] { get; set; }
		FastTable Table { get; }
	}

	public class FastColumn
	{
		private string caption;

		public FastColumn() { }
		public FastColumn(string name) : this(name, typeof(string)) { }
		public FastColumn(string name, Type dataType)
		{
			ColumnName = name;
			DataType = dataType ?? typeof(object);
			Visible = true;
		}

		public FastColumn(string name, Type dataType, string caption) : this(name, dataType)
		{
			Caption = caption;
		}

		/// <summary>A DataColumn with this column's name, type and caption.</summary>
		public DataColumn GetDataColumn()
		{
			DataColumn column = new DataColumn(ColumnName, Nullable.GetUnderlyingType(DataType) ?? DataType);
			column.Caption = Caption;
			column.ReadOnly = ReadOnly;
			foreach (System.Collections.DictionaryEntry e in ExtendedProperties) column.ExtendedProperties[e.Key] = e.Value;
			return column;
		}

		public string ColumnName { get; set; }
		public string Name { get { return ColumnName; } set { ColumnName = value; } }
		public Type DataType { get; set; }
		public string Caption { get { return caption ?? ColumnName; } set { caption = value; } }
		public bool Visible { get; set; }
		public bool ReadOnly { get; set; }
		public bool AllowDBNull { get; set; } = true;
		public int MaxLength { get; set; } = -1;
		public object DefaultValue { get; set; }
		public object Tag { get; set; }
		public System.Collections.Hashtable ExtendedProperties { get; } = new System.Collections.Hashtable();
		public int Ordinal { get { return Table == null ? -1 : Table.Columns.IndexOf(this); } }
		public FastTable Table { get; internal set; }
		public override string ToString() { return ColumnName; }
	}

	public class FastColumnCollection : IEnumerable<FastColumn>
	{
		private readonly List<FastColumn> list = new List<FastColumn>();
		private readonly FastTable table;

		internal FastColumnCollection(FastTable table) { this.table = table; }

		public int Count { get { return list.Count; } }
		public FastColumn this[int index] { get { return list[index]; } }
		public FastColumn this[string name] { get { int i = IndexOf(name); return i < 0 ? null : list[i]; } }

		public int IndexOf(string name)
		{
			for (int i = 0; i < list.Count; i++)
				if (string.Equals(list[i].ColumnName, name, StringComparison.OrdinalIgnoreCase)) return i;
			return -1;
		}
		public int IndexOf(FastColumn column) { return list.IndexOf(column); }
		public bool Contains(string name) { return IndexOf(name) >= 0; }
		public bool Contains(FastColumn column) { return list.Contains(column); }

		public FastColumn Add(FastColumn column) { Insert(list.Count, column); return column; }
		public FastColumn Add(string name) { return Add(new FastColumn(name)); }
		public FastColumn Add(string name, Type type) { return Add(new FastColumn(name, type)); }
		public FastColumn Add(string name, Type type, string caption) { return Add(new FastColumn(name, type, caption)); }
		public void AddRange(IEnumerable<FastColumn> columns) { foreach (FastColumn c in columns) Add(c); }

		public void Insert(int index, FastColumn column)
		{
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			column.Table = table;
			list.Insert(index, column);
			table.OnColumnInserted(index, column);
		}

		public void Remove(string name) { int i = IndexOf(name); if (i >= 0) RemoveAt(i); }
		public void Remove(FastColumn column) { int i = list.IndexOf(column); if (i >= 0) RemoveAt(i); }
		public void RemoveAt(int index) { list.RemoveAt(index); table.OnColumnRemoved(index); }
		public void Clear() { while (list.Count > 0) RemoveAt(list.Count - 1); }

		public IEnumerator<FastColumn> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	public class FastRow : IFastRow
	{
		internal List<object> values;
		private object[] original;

		public FastRow(FastTable table)
		{
			Table = table;
			values = new List<object>();
			for (int i = 0; i < table.Columns.Count; i++) values.Add(DBNull.Value);
			RowState = DataRowState.Added;
		}

		public FastTable Table { get; internal set; }
		public DataRowState RowState { get; set; }
		public object Tag { get; set; }

		public object this[int index]
		{
			get { return index < values.Count ? values[index] : DBNull.Value; }
			set
			{
				if (index < 0 || index >= values.Count) throw new IndexOutOfRangeException("Column " + index + " does not belong to the table.");
				object[] newValues = values.ToArray();
				newValues[index] = value; // a null set stays null (a value the plug-in sets for no object), unlike a null read from the server
				if (Table != null) Table.OnRowChanging(this, FastRowChangedArgs.RowOperation.Change, values.ToArray(), newValues);
				if (original == null && RowState == DataRowState.Unchanged) { original = values.ToArray(); RowState = DataRowState.Modified; }
				for (int i = 0; i < newValues.Length; i++) values[i] = newValues[i];
			}
		}

		public object this[string column]
		{
			get { return this[ColumnIndex(column)]; }
			set { this[ColumnIndex(column)] = value; }
		}

		public object this[FastColumn column]
		{
			get { return this[Table.Columns.IndexOf(column)]; }
			set { this[Table.Columns.IndexOf(column)] = value; }
		}

		private int ColumnIndex(string column)
		{
			int i = Table.Columns.IndexOf(column);
			if (i < 0) throw new ArgumentException("Column '" + column + "' does not belong to table " + Table.TableName + ".");
			return i;
		}

		public object[] ItemArray
		{
			get { return values.ToArray(); }
			set { for (int i = 0; i < value.Length && i < values.Count; i++) values[i] = value[i] ?? DBNull.Value; }
		}

		public object[] OriginalValues { get { return original ?? values.ToArray(); } }

		public bool IsNull(string column) { object v = this[column]; return v == null || v is DBNull; }
		public bool IsNull(int index) { object v = this[index]; return v == null || v is DBNull; }

		public void AcceptChanges() { original = null; RowState = DataRowState.Unchanged; }
		public void RejectChanges() { if (original != null) { values = original.ToList(); original = null; } RowState = DataRowState.Unchanged; }
		public void Delete() { RowState = DataRowState.Deleted; }
	}

	/// <summary>The rows of a table, in order.</summary>
	public abstract class BaseRowCollection : IEnumerable<FastRow>
	{
		protected readonly List<FastRow> list = new List<FastRow>();

		public int Count { get { return list.Count; } }
		public FastRow this[int index] { get { return list[index]; } }
		public IEnumerator<FastRow> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	public class FastRowCollection : BaseRowCollection
	{
		private readonly FastTable table;

		internal FastRowCollection(FastTable table) { this.table = table; }

		public FastRow Add(FastRow row) { row.Table = table; list.Add(row); table.OnRowAdded(row); return row; }
		public FastRow Add(params object[] values) { FastRow r = table.NewRow(); r.ItemArray = values; return Add(r); }
		public void Insert(int index, FastRow row) { row.Table = table; list.Insert(index, row); table.OnRowAdded(row); }
		public void Remove(FastRow row) { list.Remove(row); }
		public void RemoveAt(int index) { list.RemoveAt(index); }
		public int IndexOf(FastRow row) { return list.IndexOf(row); }
		public bool Contains(FastRow row) { return list.Contains(row); }
		public void Clear() { list.Clear(); }
		internal List<FastRow> List { get { return list; } }
	}

	public class FastRowChangedArgs : EventArgs
	{
		public enum RowOperation { Add, Change, Delete }

		public FastRowChangedArgs(FastRow row, RowOperation operation, object[] oldRow, object[] newRow)
		{
			Row = row;
			Operation = operation;
			OldRow = oldRow;
			NewRow = newRow;
		}

		public FastRow Row { get; private set; }
		public RowOperation Operation { get; private set; }
		/// <summary>The values before the change; null for an added row.</summary>
		public object[] OldRow { get; private set; }
		/// <summary>The values being stored; a handler may change them.</summary>
		public object[] NewRow { get; private set; }
	}

	public delegate void FastRowChangedHandler(object sender, FastRowChangedArgs e);

	/// <summary>Turns a FastTable into a DataTable: its columns and each row's values.</summary>
	public interface IFastConversion
	{
		DataTable CreateDataTable(FastTable table);
		DataRow LoadDataRow(DataTable table, FastTable fastTable, object[] originalArray, object[] newArray);
	}

	/// <summary>The plain conversion: one DataColumn per column, values copied as they are.</summary>
	public class DefaultFastConversion : IFastConversion
	{
		public virtual DataTable CreateDataTable(FastTable table)
		{
			DataTable dt = new DataTable(table.TableName);
			foreach (FastColumn c in table.Columns) dt.Columns.Add(c.GetDataColumn());
			return dt;
		}

		public virtual DataRow LoadDataRow(DataTable table, FastTable fastTable, object[] originalArray, object[] newArray)
		{
			DataRow row = table.LoadDataRow(originalArray ?? newArray, true);
			if (originalArray != null && newArray != null) row.ItemArray = newArray;
			return row;
		}
	}

	/// <summary>A conversion that turns the server's Sql* values (SqlInt32, SqlString...) into plain .NET values.</summary>
	public class SystemDatatypeConversion : DefaultFastConversion
	{
		private static Type SystemType(Type t)
		{
			if (t == typeof(System.Data.SqlTypes.SqlInt32)) return typeof(int);
			if (t == typeof(System.Data.SqlTypes.SqlInt16)) return typeof(short);
			if (t == typeof(System.Data.SqlTypes.SqlInt64)) return typeof(long);
			if (t == typeof(System.Data.SqlTypes.SqlByte)) return typeof(byte);
			if (t == typeof(System.Data.SqlTypes.SqlBoolean)) return typeof(bool);
			if (t == typeof(System.Data.SqlTypes.SqlDecimal) || t == typeof(System.Data.SqlTypes.SqlMoney)) return typeof(decimal);
			if (t == typeof(System.Data.SqlTypes.SqlDouble)) return typeof(double);
			if (t == typeof(System.Data.SqlTypes.SqlSingle)) return typeof(float);
			if (t == typeof(System.Data.SqlTypes.SqlDateTime)) return typeof(DateTime);
			if (t == typeof(System.Data.SqlTypes.SqlGuid)) return typeof(Guid);
			if (t == typeof(System.Data.SqlTypes.SqlBinary)) return typeof(byte[]);
			if (t == typeof(System.Data.SqlTypes.SqlString) || t == typeof(System.Data.SqlTypes.SqlXml)) return typeof(string);
			return t;
		}

		private static object SystemValue(object value)
		{
			System.Data.SqlTypes.INullable nullable = value as System.Data.SqlTypes.INullable;
			if (nullable == null) return value ?? DBNull.Value;
			if (nullable.IsNull) return DBNull.Value;
			System.Reflection.PropertyInfo valueProperty = value.GetType().GetProperty("Value");
			return valueProperty == null ? value.ToString() : valueProperty.GetValue(value, null);
		}

		public override DataTable CreateDataTable(FastTable table)
		{
			DataTable dt = new DataTable(table.TableName);
			foreach (FastColumn c in table.Columns)
			{
				DataColumn dc = c.GetDataColumn();
				dc.DataType = SystemType(dc.DataType);
				dt.Columns.Add(dc);
			}
			return dt;
		}

		public override DataRow LoadDataRow(DataTable table, FastTable fastTable, object[] originalArray, object[] newArray)
		{
			return base.LoadDataRow(table, fastTable, originalArray == null ? null : originalArray.Select(SystemValue).ToArray(), newArray == null ? null : newArray.Select(SystemValue).ToArray());
		}
	}

	/// <summary>A set of named FastTables.</summary>
	public class FastSet
	{
		public FastTableCollection Tables { get; } = new FastTableCollection();
	}

	public class FastTableCollection : List<FastTable>
	{
		public FastTable this[string name] { get { return this.FirstOrDefault(t => t.TableName == name); } }
		public bool Contains(string name) { return this.Any(t => t.TableName == name); }
		public void Remove(string name) { RemoveAll(t => t.TableName == name); }
	}

	public delegate void FastTableHandler(object sender, FastTableArgs e);

	/// <summary>The parts of a result table the host's readers use.</summary>
	public interface IFastTable
	{
		int TableIndex { get; }
		FastColumnCollection Columns { get; }
		FastRowCollection Rows { get; }
	}

	/// <summary>Whether a row is as read, added, changed or deleted.</summary>
	public enum FastRowState { Unchanged, Added, Modified, Deleted }

	/// <summary>A long table operation the caller may watch or cancel.</summary>
	public interface IFastTask
	{
		bool Cancelled { get; }
		void Cancel();
	}

	public class FastTableArgs : EventArgs
	{
		public FastTableArgs(FastTable table) { Table = table; }
		public FastTable Table { get; private set; }
	}

	/// <summary>Options used when rows are read from a data reader.</summary>
	public class FastReadOptions
	{
		public FastReadOptions() { }

		public FastReadOptions(bool readLobs, bool readAll)
		{
			ReadLobs = readLobs;
			if (!readAll) MaxRows = 0;
		}

		public int MaxRows { get; set; } = -1;
		/// <summary>Whether large object columns (text, image, varbinary) are read.</summary>
		public bool ReadLobs { get; set; } = true;
		public int MaxStringLength { get; set; } = -1;
		public object Tag { get; set; }
	}

	public class FastTable : IFastTable, IEnumerable<FastRow>, IDisposable, IList, ITypedList
	{
		#region list binding (rows as items, columns as their properties)

		object IList.this[int index] { get { return Rows[index]; } set { throw new NotSupportedException(); } }
		bool IList.IsReadOnly { get { return false; } }
		bool IList.IsFixedSize { get { return false; } }
		int IList.Add(object value) { Rows.Add((FastRow)value); return Rows.Count - 1; }
		void IList.Clear() { Rows.Clear(); }
		bool IList.Contains(object value) { FastRow r = value as FastRow; return r != null && Rows.Contains(r); }
		int IList.IndexOf(object value) { FastRow r = value as FastRow; return r == null ? -1 : Rows.IndexOf(r); }
		void IList.Insert(int index, object value) { Rows.Insert(index, (FastRow)value); }
		void IList.Remove(object value) { FastRow r = value as FastRow; if (r != null) Rows.Remove(r); }
		void IList.RemoveAt(int index) { Rows.RemoveAt(index); }
		int ICollection.Count { get { return Rows.Count; } }
		object ICollection.SyncRoot { get { return this; } }
		bool ICollection.IsSynchronized { get { return false; } }
		void ICollection.CopyTo(Array array, int index) { foreach (FastRow r in Rows) array.SetValue(r, index++); }

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			for (int i = 0; i < Columns.Count; i++) list.Add(new FastColumnPropertyDescriptor(Columns[i]));
			return new PropertyDescriptorCollection(list.ToArray());
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors) { return TableName ?? string.Empty; }

		/// <summary>A column of the table as a property of its rows.</summary>
		private sealed class FastColumnPropertyDescriptor : PropertyDescriptor
		{
			private readonly FastColumn column;

			public FastColumnPropertyDescriptor(FastColumn column) : base(column.ColumnName ?? string.Empty, null) { this.column = column; }

			public override Type ComponentType { get { return typeof(FastRow); } }
			public override bool IsReadOnly { get { return column.ReadOnly; } }
			public override Type PropertyType { get { return column.DataType ?? typeof(object); } }
			public override string DisplayName { get { return column.Caption; } }
			public override bool IsBrowsable { get { return column.Visible; } }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return false; }
			public override object GetValue(object component) { FastRow row = component as FastRow; return row == null ? null : row[column.ColumnName]; }
			public override void SetValue(object component, object value) { FastRow row = component as FastRow; if (row != null) { row[column.ColumnName] = value; OnValueChanged(component, EventArgs.Empty); } }
		}

		#endregion

		public FastTable() { Columns = new FastColumnCollection(this); Rows = new FastRowCollection(this); }
		public FastTable(string name) : this() { TableName = name; }

		public FastColumnCollection Columns { get; private set; }
		public FastRowCollection Rows { get; private set; }
		public string TableName { get; set; }
		public string Name { get { return TableName; } set { TableName = value; } }
		public object Tag { get; set; }
		public int Count { get { return Rows.Count; } }
		public bool IsLoading { get; private set; }

		public event EventHandler<FastRowChangedArgs> RowAdded;
		/// <summary>Raised before a row's values are stored, so a handler may adjust them.</summary>
		public event FastRowChangedHandler RowChanged;
		public ListSortDirection SortDirection { get; set; }
		/// <summary>The column Sort orders by.</summary>
		public FastColumn SortColumn { get; set; }

		/// <summary>Orders the rows by SortColumn in SortDirection.</summary>
		public void Sort()
		{
			if (SortColumn == null) return;
			int i = Columns.IndexOf(SortColumn);
			Comparison<FastRow> cmp = (a, b) => System.Collections.Comparer.Default.Compare(a[i] is DBNull ? null : a[i], b[i] is DBNull ? null : b[i]);
			List<FastRow> sorted = Rows.List.ToList();
			sorted.Sort(SortDirection == ListSortDirection.Descending ? (a, b) => cmp(b, a) : cmp);
			Rows.List.Clear();
			Rows.List.AddRange(sorted);
		}

		internal bool OnRowChanging(FastRow row, FastRowChangedArgs.RowOperation op, object[] oldValues, object[] newValues)
		{
			FastRowChangedHandler handler = RowChanged;
			if (handler == null) return false;
			handler(this, new FastRowChangedArgs(row, op, oldValues, newValues));
			return true;
		}

		public bool HasChanges { get { return Rows.Any(r => r.RowState != DataRowState.Unchanged); } }

		public FastRow FindFirstRow(string column, object value)
		{
			int i = Columns.IndexOf(column);
			if (i < 0) return null;
			return Rows.FirstOrDefault(r => Equals(r[i], value) || (r[i] != null && value != null && r[i].ToString() == value.ToString() && (r[i].GetType() == value.GetType() || (r[i].GetType().IsPrimitive && value.GetType().IsPrimitive))));
		}

		/// <summary>Adds a row holding the values.</summary>
		public FastRow AddRow(object[] values)
		{
			FastRow row = NewRow();
			for (int i = 0; i < values.Length && i < row.values.Count; i++) row.values[i] = values[i] ?? DBNull.Value;
			Rows.Add(row);
			return row;
		}

		/// <summary>A new empty row, added to the table.</summary>
		public FastRow AddRowEmpty()
		{
			FastRow row = NewRow();
			Rows.Add(row);
			return row;
		}

		public void RejectChanges()
		{
			Rows.List.RemoveAll(r => r.RowState == DataRowState.Added);
			foreach (FastRow r in Rows) r.RejectChanges();
		}

		/// <summary>The changed rows as a DataTable, with their states; null when nothing changed.</summary>
		public DataTable GetChanges(IFastConversion conversion)
		{
			if (!HasChanges) return null;
			IFastConversion conv = conversion ?? new DefaultFastConversion();
			DataTable dt = conv.CreateDataTable(this);
			foreach (FastRow r in Rows)
			{
				switch (r.RowState)
				{
					case DataRowState.Added:
						dt.Rows.Add(r.ItemArray);
						break;
					case DataRowState.Modified:
						conv.LoadDataRow(dt, this, r.OriginalValues, r.ItemArray);
						break;
					case DataRowState.Deleted:
						conv.LoadDataRow(dt, this, r.OriginalValues, null).Delete();
						break;
				}
			}
			return dt;
		}

		public FastRow this[int index] { get { return Rows[index]; } }

		public FastRow NewRow() { return new FastRow(this); }

		/// <summary>Adds a row holding the values, marked unchanged.</summary>
		public FastRow AddRowAccepted(object[] values)
		{
			FastRow row = NewRow();
			for (int i = 0; i < values.Length && i < row.values.Count; i++) row.values[i] = values[i] ?? DBNull.Value;
			Rows.Add(row);
			row.AcceptChanges();
			return row;
		}

		internal void OnColumnInserted(int index, FastColumn column)
		{
			// a column added to a filled table holds its default, or nothing (null) until set
			foreach (FastRow r in Rows.List) r.values.Insert(index, column.DefaultValue);
		}
		internal void OnColumnRemoved(int index)
		{
			foreach (FastRow r in Rows.List) if (index < r.values.Count) r.values.RemoveAt(index);
		}
		internal void OnRowAdded(FastRow row)
		{
			while (row.values.Count < Columns.Count) row.values.Add(DBNull.Value);
			object[] newValues = row.values.ToArray();
			if (OnRowChanging(row, FastRowChangedArgs.RowOperation.Add, null, newValues))
				for (int i = 0; i < newValues.Length; i++) row.values[i] = newValues[i] ?? DBNull.Value;
			RowAdded?.Invoke(this, new FastRowChangedArgs(row, FastRowChangedArgs.RowOperation.Add, null, row.values.ToArray()));
		}

		public void BeginLoadData() { IsLoading = true; }
		public void EndLoadData() { IsLoading = false; }
		public void AcceptChanges()
		{
			Rows.List.RemoveAll(r => r.RowState == DataRowState.Deleted);
			foreach (FastRow r in Rows) r.AcceptChanges();
		}
		public void Clear() { Rows.Clear(); }

		/// <summary>
		/// A one-row table of some of a row's values: a column per entry, named by the entry's key (the row's column, whose
		/// value it takes) and captioned by the entry's value.
		/// </summary>
		public static FastTable CreateTable(FastRow row, IDictionary<string, string> properties)
		{
			FastTable table = new FastTable();
			List<object> values = new List<object>();
			foreach (KeyValuePair<string, string> property in properties)
			{
				table.Columns.Add(new FastColumn(property.Key, row.Table.Columns.Contains(property.Key) ? row.Table.Columns[property.Key].DataType : typeof(object)) { Caption = property.Value });
				values.Add(row.Table.Columns.Contains(property.Key) ? row[property.Key] : DBNull.Value);
			}
			table.AddRowAccepted(values.ToArray());
			return table;
		}

		/// <summary>Reads the reader's schema and all its rows into a new table.</summary>
		public static FastTable CreateTable(IDataReader reader)
		{
			FastTable table = new FastTable();
			table.Load(reader);
			return table;
		}

		/// <summary>Reads the reader's columns (if none yet) and all its rows.</summary>
		public void Load(IDataReader reader)
		{
			if (Columns.Count == 0)
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					string name = reader.GetName(i);
					if (string.IsNullOrEmpty(name)) name = "Column" + (i + 1);
					string unique = name; int n = 1;
					while (Columns.Contains(unique)) unique = name + (n++);
					Columns.Add(new FastColumn(unique, reader.GetFieldType(i)));
				}
			}
			BeginLoadData();
			while (reader.Read())
			{
				FastRow row = NewRow();
				for (int i = 0; i < reader.FieldCount && i < Columns.Count; i++) row.values[i] = reader.GetValue(i);
				Rows.Add(row);
				row.AcceptChanges();
			}
			EndLoadData();
		}

		public FastTable Copy()
		{
			FastTable table = Clone();
			foreach (FastRow r in Rows) { FastRow copy = table.NewRow(); copy.ItemArray = r.ItemArray; table.Rows.Add(copy); copy.RowState = r.RowState; }
			return table;
		}

		public FastTable Clone()
		{
			FastTable table = new FastTable(TableName);
			foreach (FastColumn c in Columns) table.Columns.Add(new FastColumn(c.ColumnName, c.DataType) { Caption = c.Caption, Visible = c.Visible, ReadOnly = c.ReadOnly });
			return table;
		}

		public DataTable GetDataTable() { return GetDataTable(null); }

		/// <summary>The rows the filter keeps, as a DataTable made through the conversion.</summary>
		public DataTable GetDataTable(IFastConversion conversion, ref IFastTask task, object state, Func<object[], FastRowState, bool> filter)
		{
			IFastConversion conv = conversion ?? new DefaultFastConversion();
			DataTable dt = conv.CreateDataTable(this);
			dt.TableName = TableName ?? string.Empty;
			foreach (FastRow r in Rows)
			{
				if (task != null && task.Cancelled) break;
				object[] values = r.ItemArray;
				if (filter != null && !filter(values, (FastRowState)Enum.Parse(typeof(FastRowState), r.RowState == DataRowState.Detached ? "Unchanged" : r.RowState.ToString())))
					continue;
				conv.LoadDataRow(dt, this, values, null);
			}
			dt.AcceptChanges();
			return dt;
		}

		/// <summary>The table as a DataTable, made through the conversion (a connection's, or the plain one).</summary>
		public DataTable GetDataTable(IFastConversion conversion)
		{
			IFastConversion conv = conversion ?? new DefaultFastConversion();
			DataTable dt = conv.CreateDataTable(this);
			dt.TableName = TableName ?? string.Empty;
			foreach (FastRow r in Rows) conv.LoadDataRow(dt, this, r.ItemArray, null);
			dt.AcceptChanges();
			return dt;
		}

		public Quest.FastData.Linq.EnumerableFastRowCollection<FastRow> AsEnumerable() { return new Quest.FastData.Linq.EnumerableFastRowCollection<FastRow>(Rows); }

		/// <summary>The position of this table among the results of one statement.</summary>
		public int TableIndex { get; set; }
		public IEnumerator<FastRow> GetEnumerator() { return Rows.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return Rows.GetEnumerator(); }
		public void Dispose() { }
	}

	public static class FastTableExtensions
	{
		/// <summary>A new table with the source's columns and the rows the predicate keeps.</summary>
		public static FastTable CopyToFastTable(IEnumerable<FastRow> rows, Func<FastRow, bool> predicate)
		{
			FastTable result = null;
			foreach (FastRow r in rows)
			{
				if (result == null) result = r.Table.Clone();
				if (predicate != null && !predicate(r)) continue;
				FastRow copy = result.NewRow();
				copy.ItemArray = r.ItemArray;
				result.Rows.Add(copy);
				copy.AcceptChanges();
			}
			return result ?? new FastTable();
		}
	}

	/// <summary>Helpers over FastTable columns.</summary>
	public static class FastUtil
	{
		public static void RenameCaption(this FastTable table, string column, string caption)
		{
			if (table == null) return;
			FastColumn c = table.Columns[column];
			if (c != null) c.Caption = caption;
		}

		public static void HideColumn(this FastTable table, string column)
		{
			if (table == null) return;
			FastColumn c = table.Columns[column];
			if (c != null) c.Visible = false;
		}
	}

	/// <summary>Writes and reads values of one column type; serializers are registered per type.</summary>
	public abstract class FastSerialize
	{
		private static readonly Dictionary<Type, FastSerialize> serializers = new Dictionary<Type, FastSerialize>();

		public static void RegisterTypeSerializer(Type type, FastSerialize serializer) { lock (serializers) serializers[type] = serializer; }
		public static FastSerialize GetTypeSerializer(Type type) { lock (serializers) { FastSerialize s; return serializers.TryGetValue(type, out s) ? s : null; } }

		public abstract object Deserialize(System.IO.BinaryReader inStream);
		public abstract bool Serialize(System.IO.BinaryWriter outStream, object obj);
	}
}

namespace Quest.FastData
{
	/// <summary>A row condition in DataView syntax ("Name = 'x' AND Type = 'U'").</summary>
	public class FastViewExpression
	{
		public FastViewExpression(string expression) { Expression = expression; }
		public string Expression { get; private set; }
	}

	/// <summary>The rows of a table that satisfy an expression.</summary>
	public class FastView
	{
		public FastView(FastTable table, FastViewExpression expression)
		{
			Table = table;
			Expression = expression;
			Rows = Select(table, expression == null ? null : expression.Expression);
		}

		public FastTable Table { get; private set; }
		public FastViewExpression Expression { get; private set; }
		public List<FastRow> Rows { get; private set; }

		private static List<FastRow> Select(FastTable table, string expression)
		{
			if (string.IsNullOrEmpty(expression)) return table.Rows.ToList();
			DataTable dt = new DataTable();
			foreach (FastColumn c in table.Columns)
			{
				Type type = Nullable.GetUnderlyingType(c.DataType) ?? c.DataType;
				if (type.Namespace == "System.Data.SqlTypes") type = typeof(string);
				dt.Columns.Add(c.ColumnName, type);
			}
			DataColumn index = dt.Columns.Add("__row", typeof(int));
			for (int i = 0; i < table.Rows.Count; i++)
			{
				object[] values = table.Rows[i].ItemArray;
				object[] withIndex = new object[values.Length + 1];
				for (int j = 0; j < values.Length; j++)
				{
					object v = values[j];
					withIndex[j] = v is System.Data.SqlTypes.INullable ? (((System.Data.SqlTypes.INullable)v).IsNull ? DBNull.Value : v.ToString()) : v;
				}
				withIndex[values.Length] = i;
				dt.Rows.Add(withIndex);
			}
			return dt.Select(expression).Select(r => table.Rows[(int)r[index]]).ToList();
		}
	}
}

namespace Quest.FastData.Linq
{
	/// <summary>The rows of a table, for LINQ queries.</summary>
	public class EnumerableFastRowCollection<T> : IEnumerable<T> where T : FastRow
	{
		private readonly IEnumerable<FastRow> rows;

		public EnumerableFastRowCollection(IEnumerable<FastRow> rows) { this.rows = rows; }

		public IEnumerator<T> GetEnumerator() { return rows.Cast<T>().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
