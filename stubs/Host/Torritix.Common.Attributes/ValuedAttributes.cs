// Stand-in for the maker's common library: attributes that carry a value, and the script string.
using System;
using Torritix.Common;

namespace Torritix.Common.Attributes
{
	/// <summary>An attribute that carries an int.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public abstract class IntValuedAttribute : Attribute, IValued<int>
	{
		private readonly int _value;

		protected IntValuedAttribute(int value)
		{
			_value = value;
		}

		public int Value
		{
			get { return _value; }
		}
	}

	/// <summary>An attribute that carries a string.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public abstract class StringValuedAttribute : Attribute, IValued<string>
	{
		private readonly string _value;

		protected StringValuedAttribute(string value)
		{
			_value = value;
		}

		public string Value
		{
			get { return _value; }
		}
	}

	/// <summary>An attribute that carries a bool.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public abstract class BoolValuedAttribute : Attribute, IValued<bool>
	{
		private readonly bool _value;

		protected BoolValuedAttribute(bool value)
		{
			_value = value;
		}

		public bool Value
		{
			get { return _value; }
		}
	}

	/// <summary>The text a member stands for in a script.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class ScriptStringAttribute : StringValuedAttribute
	{
		public ScriptStringAttribute(string scriptString)
			: base(scriptString)
		{
		}
	}
}
