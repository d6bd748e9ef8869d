// Stand-in for DevExpress.Data: data-layer enums and event args.
using System;
using System.ComponentModel;

namespace DevExpress.Data
{
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
	public enum ColumnSortOrder { None, Ascending, Descending }

	/// <summary>Raised when the set of selected rows changes.</summary>
	public class SelectionChangedEventArgs : EventArgs
	{
		public SelectionChangedEventArgs() : this(CollectionChangeAction.Refresh, -1) { }
		public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow) { Action = action; ControllerRow = controllerRow; }
		public CollectionChangeAction Action { get; }
		public int ControllerRow { get; }
	}
	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.Data
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	/// <summary>Resolves a data source to its list of rows and their properties.</summary>
	internal static class DataSourceHelper
	{
		public static IList GetList(object dataSource, string dataMember)
		{
			if (dataSource == null) return null;
			if (dataSource is DataSet set)
			{
				var table = string.IsNullOrEmpty(dataMember) ? (set.Tables.Count > 0 ? set.Tables[0] : null) : set.Tables[dataMember];
				return table?.DefaultView;
			}
			if (dataSource is DataTable t) return t.DefaultView;
			if (dataSource is IListSource ls) dataSource = ls.GetList();
			if (dataSource is IList l) return l;
			if (dataSource is IEnumerable e) return new ListSnapshot(e, dataSource as ITypedList);
			return null;
		}

		/// <summary>The rows of a source that is only enumerable, taken as a list (with the source's field descriptors, if it has them).</summary>
		internal sealed class ListSnapshot : ArrayList, ITypedList
		{
			readonly ITypedList typed;
			public ListSnapshot(IEnumerable rows, ITypedList typed) : base(rows.Cast<object>().ToList()) { this.typed = typed; }
			public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
			{
				if (typed != null) return typed.GetItemProperties(listAccessors);
				return Count > 0 && this[0] != null ? TypeDescriptor.GetProperties(this[0]) : PropertyDescriptorCollection.Empty;
			}
			public string GetListName(PropertyDescriptor[] listAccessors) { return typed != null ? typed.GetListName(listAccessors) : ""; }
		}
		public static PropertyDescriptorCollection GetItemProperties(IList list)
		{
			if (list == null) return PropertyDescriptorCollection.Empty;
			if (list is ITypedList typed) return typed.GetItemProperties(null);
			var type = list.GetType().GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)).Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
			if (type == null || type == typeof(object))
			{
				var indexer = list.GetType().GetProperty("Item", new[] { typeof(int) });
				if (indexer != null && indexer.PropertyType != typeof(object)) type = indexer.PropertyType;
			}
			if ((type == null || type == typeof(object)) && list.Count > 0 && list[0] != null) return TypeDescriptor.GetProperties(list[0]);
			return type == null ? PropertyDescriptorCollection.Empty : TypeDescriptor.GetProperties(type);
		}
	}
}
