// Stand-in for the host IDE's globalized property objects: objects whose properties a property grid shows by their globalized names, categories and order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.GlobalizedProperties
{
	/// <summary>Describes a property by its globalized name, category and description.</summary>
	public class GlobalizedPropertyDescriptor : PropertyDescriptor
	{
		private readonly PropertyDescriptor _inner;
		private readonly GlobalizedObject _owner;
		private string _displayName;
		private string _category;
		private string _description;

		public GlobalizedPropertyDescriptor(PropertyDescriptor inner)
			: this(inner, null)
		{
		}

		public GlobalizedPropertyDescriptor(PropertyDescriptor inner, GlobalizedObject owner)
			: base(inner)
		{
			_inner = inner;
			_owner = owner;
		}

		public PropertyDescriptor InnerDescriptor
		{
			get { return _inner; }
		}

		/// <summary>The type whose resources hold the texts of a member's attribute: the type that declares the member with that attribute.</summary>
		public static Type FindAttributeType(Type type, string memberName, Type attributeType)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MemberInfo member in t.GetMember(memberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
				{
					if (member.IsDefined(attributeType, false))
					{
						return t;
					}
				}
			}
			return type;
		}

		private string Globalize(Type attributeType, string key)
		{
			if (key == null) return null;
			return Global.GetString(FindAttributeType(ComponentType, Name, attributeType), key);
		}

		public override string DisplayName
		{
			get
			{
				if (_displayName == null)
				{
					GlobalizedNameAttribute name = (GlobalizedNameAttribute)_inner.Attributes[typeof(GlobalizedNameAttribute)];
					_displayName = name != null && name.Value != null ? Globalize(typeof(GlobalizedNameAttribute), name.Value) : _inner.DisplayName;
				}
				return _displayName;
			}
		}

		public override string Category
		{
			get
			{
				if (_category == null)
				{
					GlobalizedCategoryAttribute category = (GlobalizedCategoryAttribute)_inner.Attributes[typeof(GlobalizedCategoryAttribute)];
					_category = category != null && category.Value != null ? Globalize(typeof(GlobalizedCategoryAttribute), category.Value) : _inner.Category;
				}
				return _category;
			}
		}

		public override string Description
		{
			get
			{
				Exception invalid = _owner == null ? null : _owner.GetInvalidValue(Name);
				if (invalid != null)
				{
					return invalid.Message;
				}
				if (_description == null)
				{
					GlobalizedDescriptionAttribute description = (GlobalizedDescriptionAttribute)_inner.Attributes[typeof(GlobalizedDescriptionAttribute)];
					_description = description != null && description.Value != null ? Globalize(typeof(GlobalizedDescriptionAttribute), description.Value) : _inner.Description;
				}
				return _description;
			}
		}

		/// <summary>Sets the category apart from a property of the same name: shown alike, with a trailing space.</summary>
		internal void SetCategoryApart()
		{
			_category = Category + " ";
		}

		/// <summary>The property's PropertyOrder, or int.MaxValue.</summary>
		public int Order
		{
			get
			{
				PropertyOrderAttribute order = (PropertyOrderAttribute)_inner.Attributes[typeof(PropertyOrderAttribute)];
				return order == null ? int.MaxValue : order.Order;
			}
		}

		public override Type ComponentType { get { return _inner.ComponentType; } }
		public override Type PropertyType { get { return _inner.PropertyType; } }

		public override bool IsReadOnly
		{
			get { return _inner.IsReadOnly || (_owner != null && _owner.IsForcedReadOnly(_inner)); }
		}

		/// <summary>A property that a TrlEditorAttribute edits shows its Trl as the attribute does.</summary>
		public override TypeConverter Converter
		{
			get
			{
				TrlEditorAttribute trlEditor = (TrlEditorAttribute)_inner.Attributes[typeof(TrlEditorAttribute)];
				return trlEditor != null && typeof(ITrl).IsAssignableFrom(PropertyType) ? new TrlConverter(trlEditor) : base.Converter;
			}
		}

		public override bool CanResetValue(object component) { return _inner.CanResetValue(component); }
		public override object GetValue(object component) { return _inner.GetValue(component); }
		public override void ResetValue(object component) { _inner.ResetValue(component); }
		public override bool ShouldSerializeValue(object component) { return _inner.ShouldSerializeValue(component); }

		public override void SetValue(object component, object value)
		{
			_inner.SetValue(component, value);
			GlobalizedObject owner = component as GlobalizedObject;
			if (owner != null)
			{
				owner.OnPropertiesUpdated(owner, EventArgs.Empty);
			}
		}

		/// <summary>Converts enum values to and from their globalized names (GlobalizedName on the enum fields).</summary>
		public class GlobalizedEnumConverter : TypeConverter
		{
			private static Type EnumType(ITypeDescriptorContext context, object value)
			{
				if (context != null && context.PropertyDescriptor != null)
				{
					Type type = context.PropertyDescriptor.PropertyType;
					return Nullable.GetUnderlyingType(type) ?? type;
				}
				return value == null ? null : value.GetType();
			}

			private static string NameOf(Type enumType, object value)
			{
				string fieldName = Enum.GetName(enumType, value);
				if (fieldName == null) return Convert.ToString(value, CultureInfo.InvariantCulture);
				FieldInfo field = enumType.GetField(fieldName);
				GlobalizedNameAttribute name = field == null ? null : (GlobalizedNameAttribute)Attribute.GetCustomAttribute(field, typeof(GlobalizedNameAttribute));
				return name == null || name.Value == null ? fieldName : Global.GetString(enumType, name.Value);
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				string text = value as string;
				Type enumType = EnumType(context, null);
				if (text == null || enumType == null || !enumType.IsEnum)
				{
					return text == null ? base.ConvertFrom(context, culture, value) : value;
				}
				foreach (object item in Enum.GetValues(enumType))
				{
					if (string.Equals(NameOf(enumType, item), text, StringComparison.CurrentCultureIgnoreCase))
					{
						return item;
					}
				}
				return Enum.Parse(enumType, text, true);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
				{
					return NameOf(value.GetType(), value);
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				Type enumType = EnumType(context, null);
				return enumType != null && enumType.IsEnum;
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				Type enumType = EnumType(context, null);
				if (enumType == null || !enumType.IsEnum)
				{
					return new StandardValuesCollection(new object[0]);
				}
				return new StandardValuesCollection(Enum.GetValues(enumType));
			}
		}
	}

	/// <summary>An object whose properties a property grid shows by their globalized names, categories and order.</summary>
	public class GlobalizedObject : ICustomTypeDescriptor, IDisposable
	{
		private static readonly object s_propertiesUpdated = new object();
		private EventHandlerList _events;
		private readonly List<ITrl> _usedTrls = new List<ITrl>();
		private readonly Dictionary<string, Exception> _invalidValues = new Dictionary<string, Exception>();
		private bool _disposed;

		/// <summary>Raised when a property value changes.</summary>
		public event EventHandler PropertiesUpdated
		{
			add { Events.AddHandler(s_propertiesUpdated, value); }
			remove { Events.RemoveHandler(s_propertiesUpdated, value); }
		}

		protected EventHandlerList Events
		{
			get
			{
				if (_events == null) _events = new EventHandlerList();
				return _events;
			}
		}

		/// <summary>The Trls the object reads its values from; they are kept for the object's lifetime.</summary>
		protected IList<ITrl> UsedTrls
		{
			get { return _usedTrls; }
		}

		protected void AddUsedTrl(ITrl trl)
		{
			if (trl != null && !_usedTrls.Contains(trl))
			{
				_usedTrls.Add(trl);
			}
		}

		public virtual void OnPropertiesUpdated(object sender, EventArgs args)
		{
			if (_events == null) return;
			EventHandler handler = (EventHandler)_events[s_propertiesUpdated];
			if (handler != null) handler(sender, args ?? EventArgs.Empty);
		}

		/// <summary>Whether the property is shown; all are by default.</summary>
		protected virtual bool PropertyFilter(PropertyDescriptor oProp)
		{
			return true;
		}

		/// <summary>Whether the property is shown read-only whatever its setter.</summary>
		protected virtual bool ForceReadOnly(PropertyDescriptor oProp)
		{
			return false;
		}

		/// <summary>Marks a property's value as invalid, with the error that says why (shown as the property's description), or clears the mark when ex is null.</summary>
		protected void InvalidValue(string propertyName, Exception ex)
		{
			if (propertyName == null) return;
			Exception old;
			bool had = _invalidValues.TryGetValue(propertyName, out old);
			if (ex == null)
			{
				if (!had) return;
				_invalidValues.Remove(propertyName);
			}
			else
			{
				_invalidValues[propertyName] = ex;
				if (had && old.Message == ex.Message) return;
			}
			OnPropertiesUpdated(this, EventArgs.Empty);
		}

		/// <summary>The error a property's value is marked with, or null.</summary>
		internal Exception GetInvalidValue(string propertyName)
		{
			Exception ex;
			return propertyName != null && _invalidValues.TryGetValue(propertyName, out ex) ? ex : null;
		}

		internal bool IsListed(PropertyDescriptor property)
		{
			return PropertyFilter(property);
		}

		internal bool IsForcedReadOnly(PropertyDescriptor property)
		{
			return ForceReadOnly(property);
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection all = attributes == null ? TypeDescriptor.GetProperties(this, true) : TypeDescriptor.GetProperties(this, attributes, true);
			List<GlobalizedPropertyDescriptor> list = new List<GlobalizedPropertyDescriptor>();
			foreach (PropertyDescriptor property in all)
			{
				if (!IsListed(property)) continue;
				list.Add(new GlobalizedPropertyDescriptor(property, this));
			}
			// Mono's property grid files a property under the first of the object's entries labelled as its category, a
			// property too; a category named as a property (the synonym's "Object") is set apart, or its properties vanish.
			foreach (GlobalizedPropertyDescriptor property in list)
			{
				if (list.Exists(delegate(GlobalizedPropertyDescriptor other) { return other.DisplayName == property.Category; }))
				{
					property.SetCategoryApart();
				}
			}
			// Stable sort by PropertyOrder.
			List<KeyValuePair<int, GlobalizedPropertyDescriptor>> indexed = new List<KeyValuePair<int, GlobalizedPropertyDescriptor>>();
			for (int i = 0; i < list.Count; i++) indexed.Add(new KeyValuePair<int, GlobalizedPropertyDescriptor>(i, list[i]));
			indexed.Sort(delegate(KeyValuePair<int, GlobalizedPropertyDescriptor> a, KeyValuePair<int, GlobalizedPropertyDescriptor> b)
			{
				int c = a.Value.Order.CompareTo(b.Value.Order);
				return c != 0 ? c : a.Key.CompareTo(b.Key);
			});
			PropertyDescriptor[] sorted = new PropertyDescriptor[indexed.Count];
			for (int i = 0; i < indexed.Count; i++) sorted[i] = indexed[i].Value;
			return new PropertyDescriptorCollection(sorted);
		}

		/// <summary>The descriptor of a property by name (with its globalized name), or null.</summary>
		public PropertyDescriptor GetProperty(string name)
		{
			return GetProperties()[name];
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return GetProperties(); }
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) { return GetProperties(attributes); }
		AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
		string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
		string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
		TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

		protected bool IsDisposed
		{
			get { return _disposed; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed) return;
			_disposed = true;
			if (disposing)
			{
				_usedTrls.Clear();
				if (_events != null)
				{
					_events.Dispose();
					_events = null;
				}
			}
		}
	}

	/// <summary>A globalized object that hides (PropertyFilter) or locks (ForceReadOnly) properties as its state requires.</summary>
	public class FilteredObject : GlobalizedObject
	{
	}
}
