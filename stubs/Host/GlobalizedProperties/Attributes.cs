// Stand-in for the host IDE's globalized property attributes: the names, categories, order and descriptions a property grid shows.
using System;
using System.ComponentModel;

namespace Quest.Toad.GlobalizedProperties
{
	/// <summary>The resource key of a property's (or enum field's) display name.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class GlobalizedNameAttribute : Attribute
	{
		private readonly string _value;

		public GlobalizedNameAttribute(string value)
		{
			_value = value;
		}

		public string Value
		{
			get { return _value; }
		}

		public string Name
		{
			get { return _value; }
		}

		public override bool Match(object obj)
		{
			// Used as a filter in GetProperties: any property carrying a globalized name matches.
			return obj is GlobalizedNameAttribute;
		}
	}

	/// <summary>The resource key of a property's category.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class GlobalizedCategoryAttribute : Attribute
	{
		private readonly string _value;

		public GlobalizedCategoryAttribute(string value)
		{
			_value = value;
		}

		public string Value
		{
			get { return _value; }
		}

		public string Category
		{
			get { return _value; }
		}
	}

	/// <summary>The resource key of a property's description.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class GlobalizedDescriptionAttribute : Attribute
	{
		private readonly string _value;

		public GlobalizedDescriptionAttribute(string value)
		{
			_value = value;
		}

		public string Value
		{
			get { return _value; }
		}

		public string Description
		{
			get { return _value; }
		}
	}

	/// <summary>The position of a property in the grid; lower comes first.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class PropertyOrderAttribute : Attribute, IComparable
	{
		private readonly int _order;

		public PropertyOrderAttribute(int order)
		{
			_order = order;
		}

		public int Order
		{
			get { return _order; }
		}

		public int CompareTo(object obj)
		{
			PropertyOrderAttribute other = obj as PropertyOrderAttribute;
			return other == null ? -1 : _order.CompareTo(other._order);
		}
	}

	/// <summary>How a Trl is shown in a Trl editor or combo box.</summary>
	public enum TrlDisplayType
	{
		Default,
		Name,
		NameOnly,
		FullName,
		FullNameOnly,
		FullNameWithType,
		Full,
		Short,
		ShortWithNotA,
		Text,
		ValueOnly,
		Description,
		NameAndComment,
		ObjectAndOwner,
		Owner,
		ChildrenName,
		Location,
		Localized,
		Custom,
		Combo,
		DropDownList,
		MultiSelect,
		Single,
		SingleList,
	}

	/// <summary>Names the property (of the edited object) that lists the Trls a TrlEditor offers, and how they are shown.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class TrlEditorAttribute : Attribute
	{
		private readonly string _listProperty;
		private readonly TrlDisplayType _displayType;
		private readonly bool _allowNone;
		private readonly bool _sorted;
		private readonly string _noneText;

		public TrlEditorAttribute(string listProperty)
			: this(listProperty, TrlDisplayType.Name)
		{
		}

		public TrlEditorAttribute(string listProperty, TrlDisplayType displayType)
			: this(listProperty, displayType, false, true)
		{
		}

		public TrlEditorAttribute(string listProperty, TrlDisplayType displayType, bool allowNone)
			: this(listProperty, displayType, allowNone, true)
		{
		}

		public TrlEditorAttribute(string listProperty, TrlDisplayType displayType, bool allowNone, bool sorted)
		{
			_listProperty = listProperty;
			_displayType = displayType;
			_allowNone = allowNone;
			_sorted = sorted;
		}

		public TrlEditorAttribute(string listProperty, TrlDisplayType displayType, bool allowNone, string noneText)
			: this(listProperty, displayType, allowNone, true)
		{
			_noneText = noneText;
		}

		public string ListProperty { get { return _listProperty; } }
		public string PropertyName { get { return _listProperty; } }
		public TrlDisplayType DisplayType { get { return _displayType; } }
		public bool AllowNone { get { return _allowNone; } }
		public bool Sorted { get { return _sorted; } }
		public string NoneText { get { return _noneText; } }
	}

	/// <summary>Marks a property as one that must have a value; the type names the editor that enforces it.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class RequiredAttribute : Attribute
	{
		private readonly Type _editorType;

		public RequiredAttribute()
		{
		}

		public RequiredAttribute(Type editorType)
		{
			_editorType = editorType;
		}

		/// <summary>A required property with the error shown when it has no value.</summary>
		public RequiredAttribute(string errorTitle, string errorDescription)
		{
			ErrorTitle = errorTitle;
			ErrorDescription = errorDescription;
		}

		public Type EditorType { get { return _editorType; } }

		public string ErrorTitle { get; private set; }

		public string ErrorDescription { get; private set; }
	}
}

namespace Quest.Toad.GlobalizedProperties
{
	/// <summary>A display name given by a resource key (for grids that read DisplayNameAttribute).</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class GlobalizedDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
	{
		private readonly string _key;

		public GlobalizedDisplayNameAttribute(string key)
			: base(key)
		{
			_key = key;
		}

		/// <summary>The resource key.</summary>
		public string Key
		{
			get { return _key; }
		}
	}
}
