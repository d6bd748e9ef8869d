// Stand-in for the host IDE's vertical grid: the fields of one data row shown as name/value lines grouped in categories.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Quest.FastData;

namespace Quest.Toad.Grid.Vertical
{
	/// <summary>A category (group of lines) of a vertical grid.</summary>
	public class VerticalGridCategory
	{
		private readonly string _caption;

		public VerticalGridCategory(string caption)
		{
			_caption = caption;
		}

		public string Caption
		{
			get { return _caption; }
		}

		public override string ToString()
		{
			return _caption;
		}
	}

	/// <summary>A line of a vertical grid: a field of the data row, in a category.</summary>
	public class VerticalGridField
	{
		public VerticalGridField(string fieldName, string caption, VerticalGridCategory category)
		{
			FieldName = fieldName;
			Caption = caption;
			Category = category;
		}

		public string FieldName { get; private set; }
		public string Caption { get; set; }
		public VerticalGridCategory Category { get; set; }
	}

	public class VerticalGridCategoryCollection : List<VerticalGridCategory>
	{
		private readonly ToadVerticalGrid _owner;

		internal VerticalGridCategoryCollection(ToadVerticalGrid owner)
		{
			_owner = owner;
		}

		public VerticalGridCategory Add(string caption)
		{
			VerticalGridCategory category = new VerticalGridCategory(caption);
			base.Add(category);
			_owner.Rebuild();
			return category;
		}

		public void AddRange(IEnumerable<VerticalGridCategory> categories)
		{
			base.AddRange(categories);
			_owner.Rebuild();
		}

		public new void Clear()
		{
			base.Clear();
			_owner.Rebuild();
		}
	}

	public class VerticalGridFieldCollection : List<VerticalGridField>
	{
		private readonly ToadVerticalGrid _owner;

		internal VerticalGridFieldCollection(ToadVerticalGrid owner)
		{
			_owner = owner;
		}

		public VerticalGridField Add(string fieldName)
		{
			return Add(fieldName, null);
		}

		public VerticalGridField Add(string fieldName, VerticalGridCategory category)
		{
			return Add(fieldName, fieldName, category);
		}

		public VerticalGridField Add(string fieldName, string caption, VerticalGridCategory category)
		{
			VerticalGridField field = new VerticalGridField(fieldName, caption, category);
			base.Add(field);
			_owner.Rebuild();
			return field;
		}

		public new void Clear()
		{
			base.Clear();
			_owner.Rebuild();
		}
	}

	/// <summary>Shows the first row of its data source as name/value lines grouped by category; all columns when no fields are defined.</summary>
	public class ToadVerticalGrid : UserControl
	{
		private readonly DataGridView _view = new DataGridView();
		private readonly VerticalGridCategoryCollection _categories;
		private readonly VerticalGridFieldCollection _fields;
		private object _dataSource;

		public ToadVerticalGrid()
		{
			_categories = new VerticalGridCategoryCollection(this);
			_fields = new VerticalGridFieldCollection(this);
			_view.Dock = DockStyle.Fill;
			_view.ReadOnly = true;
			_view.AllowUserToAddRows = false;
			_view.AllowUserToDeleteRows = false;
			_view.RowHeadersVisible = false;
			_view.ColumnHeadersVisible = false;
			_view.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			_view.Columns.Add("Name", "Name");
			_view.Columns.Add("Value", "Value");
			Controls.Add(_view);
		}

		public VerticalGridCategoryCollection Categories
		{
			get { return _categories; }
		}

		public VerticalGridFieldCollection Fields
		{
			get { return _fields; }
		}

		public VerticalGridCategory DefaultCategory { get; set; }

		/// <summary>The data: a FastTable, a DataTable or any list; the first row is shown.</summary>
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				_dataSource = value;
				Rebuild();
			}
		}

		private bool TryGetValue(string field, out object value)
		{
			value = null;
			FastTable fast = _dataSource as FastTable;
			if (fast != null)
			{
				if (fast.Rows.Count == 0 || !fast.Columns.Contains(field) || !fast.Columns[field].Visible) return false;
				value = fast.Rows[0][field];
				return true;
			}
			DataTable table = _dataSource as DataTable;
			if (table != null)
			{
				if (table.Rows.Count == 0 || !table.Columns.Contains(field)) return false;
				value = table.Rows[0][field];
				return true;
			}
			return false;
		}

		/// <summary>The shown (not hidden) columns of the data, by name, with their captions.</summary>
		private IEnumerable<KeyValuePair<string, string>> AllColumns()
		{
			FastTable fast = _dataSource as FastTable;
			if (fast != null)
			{
				foreach (FastColumn column in fast.Columns)
					if (column.Visible) yield return new KeyValuePair<string, string>(column.ColumnName, column.Caption ?? column.ColumnName);
				yield break;
			}
			DataTable table = _dataSource as DataTable;
			if (table != null)
			{
				foreach (DataColumn column in table.Columns) yield return new KeyValuePair<string, string>(column.ColumnName, column.Caption);
			}
		}

		/// <summary>
		/// Shows the fields in their categories (the default category for a field without one), but not those of hidden columns;
		/// with no fields, or with a default category, the data's other shown columns are lines too (in the default category),
		/// under their captions.
		/// </summary>
		internal void Rebuild()
		{
			_view.Rows.Clear();
			if (_dataSource == null) return;
			Dictionary<string, string> captions = new Dictionary<string, string>();
			List<VerticalGridField> fields = new List<VerticalGridField>(_fields);
			foreach (KeyValuePair<string, string> column in AllColumns())
			{
				captions[column.Key] = column.Value;
				if ((_fields.Count == 0 || DefaultCategory != null) && !_fields.Exists(f => f.FieldName == column.Key))
					fields.Add(new VerticalGridField(column.Key, column.Value, null));
			}
			List<VerticalGridCategory> order = new List<VerticalGridCategory>(_categories);
			order.Insert(0, null);
			foreach (VerticalGridCategory category in order)
			{
				bool header = false;
				foreach (VerticalGridField field in fields)
				{
					VerticalGridCategory fieldCategory = field.Category ?? DefaultCategory;
					if (fieldCategory != category && !(category == null && fieldCategory != null && !_categories.Contains(fieldCategory))) continue;
					object value;
					if (!TryGetValue(field.FieldName, out value)) continue;
					if (!header && category != null)
					{
						int index = _view.Rows.Add(category.Caption, null);
						_view.Rows[index].DefaultCellStyle.Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold);
						header = true;
					}
					string caption;
					_view.Rows.Add(field.Caption == field.FieldName && captions.TryGetValue(field.FieldName, out caption) ? caption : field.Caption, value);
				}
			}
		}
	}
}
