// Stand-in for the host IDE's property-grid editors: drop-down lists of Trls, and the property grid that shows globalized objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Quest.Toad.Trl;

namespace Quest.Toad.GlobalizedProperties
{
	/// <summary>A property-grid editor that drops down a list of items and returns the chosen item's value.</summary>
	public abstract class BaseListEditor : UITypeEditor
	{
		/// <summary>An entry of a drop-down list editor: the text shown and the value it stands for.</summary>
		public class ListItem
		{
			private readonly string _name;
			private readonly object _value;

			public ListItem(string name, object value)
			{
				_name = name;
				_value = value;
			}

			public string Name
			{
				get { return _name; }
			}

			public object Value
			{
				get { return _value; }
			}

			public override string ToString()
			{
				return _name;
			}
		}

		/// <summary>The items offered for the property.</summary>
		protected abstract ArrayList GetItems(ITypeDescriptorContext context, object value);

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null || context == null)
			{
				return value;
			}
			ArrayList items = GetItems(context, value) ?? new ArrayList();
			using (ListBox list = new ListBox())
			{
				list.BorderStyle = BorderStyle.None;
				list.IntegralHeight = true;
				foreach (object item in items)
				{
					list.Items.Add(item);
					ListItem listItem = item as ListItem;
					object itemValue = listItem != null ? listItem.Value : item;
					if (Equals(itemValue, value))
					{
						list.SelectedIndex = list.Items.Count - 1;
					}
				}
				list.Height = Math.Min(Math.Max(list.ItemHeight * Math.Max(list.Items.Count, 1), list.ItemHeight), list.ItemHeight * 12) + 4;
				list.Click += delegate { service.CloseDropDown(); };
				service.DropDownControl(list);
				if (list.SelectedItem == null)
				{
					return value;
				}
				ListItem selected = list.SelectedItem as ListItem;
				return selected != null ? selected.Value : list.SelectedItem;
			}
		}
	}

	/// <summary>Drops down the Trls a TrlEditorAttribute names (the values of another property of the edited object).</summary>
	public class TrlEditor : BaseListEditor
	{
		/// <summary>The text of a Trl for a display type.</summary>
		public static string GetDisplayText(ITrl trl, TrlDisplayType displayType)
		{
			if (trl == null) return string.Empty;
			switch (displayType)
			{
				case TrlDisplayType.FullName:
				case TrlDisplayType.FullNameOnly:
				case TrlDisplayType.Full:
				case TrlDisplayType.FullNameWithType:
				case TrlDisplayType.Description:
					return string.IsNullOrEmpty(trl.Description) ? trl.Name : trl.Description;
				case TrlDisplayType.Location:
					return trl.Location;
				default:
					return trl.Name;
			}
		}

		/// <summary>The text of a Trl as the attribute shows it.</summary>
		public static string ConvertTrl(TrlEditorAttribute attribute, ITrl trl)
		{
			if (trl == null) return null;
			return GetDisplayText(trl, attribute == null ? TrlDisplayType.Name : attribute.DisplayType);
		}

		/// <summary>The items of the property a TrlEditorAttribute names, read from the edited object.</summary>
		public static ArrayList GetItems(TrlEditorAttribute attribute, ITypeDescriptorContext context)
		{
			ArrayList items = new ArrayList();
			if (attribute == null || context == null || context.Instance == null)
			{
				return items;
			}
			if (attribute.AllowNone)
			{
				items.Add(new ListItem(attribute.NoneText ?? string.Empty, null));
			}
			object instance = context.Instance;
			PropertyInfo property = instance.GetType().GetProperty(attribute.ListProperty, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
			object source = property == null ? null : property.GetValue(instance, null);
			IEnumerable values = source is ITrl ? ((ITrl)source).GetTrls() : source as IEnumerable; // a list Trl offers its rows' Trls
			if (values == null || source is string)
			{
				return items;
			}
			List<ListItem> list = new List<ListItem>();
			foreach (object value in values)
			{
				ITrl trl = value as ITrl;
				if (trl != null)
				{
					list.Add(new ListItem(GetDisplayText(trl, attribute.DisplayType), trl));
				}
				else if (value is ListItem)
				{
					list.Add((ListItem)value);
				}
				else if (value != null)
				{
					list.Add(new ListItem(value.ToString(), value));
				}
			}
			if (attribute.Sorted)
			{
				list.Sort(delegate(ListItem a, ListItem b) { return string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase); });
			}
			items.AddRange(list);
			return items;
		}

		protected override ArrayList GetItems(ITypeDescriptorContext context, object value)
		{
			if (context == null || context.PropertyDescriptor == null)
			{
				return new ArrayList();
			}
			TrlEditorAttribute attribute = (TrlEditorAttribute)context.PropertyDescriptor.Attributes[typeof(TrlEditorAttribute)];
			return GetItems(attribute, context);
		}
	}

	/// <summary>Shows the Trl of a property that a TrlEditorAttribute edits as the attribute shows it; no Trl as a reference shows none.</summary>
	public class TrlConverter : ReferenceConverter
	{
		private readonly TrlEditorAttribute _attribute;

		public TrlConverter(TrlEditorAttribute attribute)
			: base(typeof(ITrl))
		{
			_attribute = attribute;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is ITrl && destinationType == typeof(string))
			{
				return TrlEditor.ConvertTrl(_attribute, (ITrl)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>The editor of a property that must have a value: it opens the editor RequiredAttribute names, and keeps the old value when none is chosen.</summary>
	public class RequiredEditor : UITypeEditor
	{
		private static UITypeEditor Inner(ITypeDescriptorContext context)
		{
			if (context == null || context.PropertyDescriptor == null) return null;
			RequiredAttribute required = (RequiredAttribute)context.PropertyDescriptor.Attributes[typeof(RequiredAttribute)];
			if (required == null || required.EditorType == null || !typeof(UITypeEditor).IsAssignableFrom(required.EditorType)) return null;
			return (UITypeEditor)Activator.CreateInstance(required.EditorType);
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			UITypeEditor inner = Inner(context);
			return inner == null ? UITypeEditorEditStyle.None : inner.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			UITypeEditor inner = Inner(context);
			if (inner == null) return value;
			return inner.EditValue(context, provider, value) ?? value;
		}
	}

	/// <summary>A property grid that shows globalized objects and refreshes when their values change.</summary>
	public class LivePropertyGrid : PropertyGrid
	{
		private readonly List<GlobalizedObject> _watched = new List<GlobalizedObject>();

		public LivePropertyGrid()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			PropertySort = PropertySort.Categorized;
		}

		protected override void OnSelectedObjectsChanged(EventArgs e)
		{
			foreach (GlobalizedObject watched in _watched)
			{
				watched.PropertiesUpdated -= OnWatchedUpdated;
			}
			_watched.Clear();
			if (SelectedObjects != null)
			{
				foreach (object selected in SelectedObjects)
				{
					GlobalizedObject globalized = selected as GlobalizedObject;
					if (globalized != null)
					{
						globalized.PropertiesUpdated += OnWatchedUpdated;
						_watched.Add(globalized);
					}
				}
			}
			base.OnSelectedObjectsChanged(e);
		}

		private void OnWatchedUpdated(object sender, EventArgs e)
		{
			if (IsDisposed) return;
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker)Refresh);
			}
			else
			{
				Refresh();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (GlobalizedObject watched in _watched)
				{
					watched.PropertiesUpdated -= OnWatchedUpdated;
				}
				_watched.Clear();
			}
			base.Dispose(disposing);
		}
	}
}
