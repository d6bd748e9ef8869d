// Stand-in for the maker's common library: reading valued attributes off enum members and other members.
using System;
using System.Collections.Generic;
using System.Reflection;
using Torritix.Common;

namespace Torritix.Common.Attributes
{
	public static class AttributeUtils
	{
		/// <summary>The member that declares an enum value, or null when the value is no single member.</summary>
		private static MemberInfo GetEnumMember(Enum value)
		{
			if (value == null)
				return null;
			Type type = value.GetType();
			string name = Enum.GetName(type, value);
			return name == null ? null : type.GetField(name, BindingFlags.Public | BindingFlags.Static);
		}

		/// <summary>The single members a value is made of: itself when declared, else its set flags.</summary>
		private static IList<Enum> GetParts(Enum value)
		{
			List<Enum> parts = new List<Enum>();
			if (value == null)
				return parts;
			Type type = value.GetType();
			if (Enum.IsDefined(type, value))
			{
				parts.Add(value);
				return parts;
			}
			ulong bits = Convert.ToUInt64(value);
			foreach (Enum member in Enum.GetValues(type))
			{
				ulong memberBits = Convert.ToUInt64(member);
				if (memberBits != 0 && (bits & memberBits) == memberBits)
					parts.Add(member);
			}
			return parts;
		}

		public static TValue GetIValuedAttributeValue<TAttribute, TValue>(MemberInfo memberInfo)
			where TAttribute : Attribute, IValued<TValue>
		{
			if (memberInfo == null)
				return default(TValue);
			object[] attributes = memberInfo.GetCustomAttributes(typeof(TAttribute), true);
			return attributes.Length > 0 ? ((TAttribute)attributes[0]).Value : default(TValue);
		}

		public static TValue GetIValuedAttributeValue<TAttribute, TValue>(Enum value)
			where TAttribute : Attribute, IValued<TValue>
		{
			// Aliases share a value and Enum.GetName may name one without the attribute: take the member that has it.
			foreach (FieldInfo field in value == null ? new FieldInfo[0] : value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
				if (field.IsDefined(typeof(TAttribute), true) && field.GetValue(null).Equals(value))
					return GetIValuedAttributeValue<TAttribute, TValue>(field);
			return GetIValuedAttributeValue<TAttribute, TValue>(GetEnumMember(value));
		}

		public static int GetIntValuedAttributeValue<TAttribute>(Enum value)
			where TAttribute : IntValuedAttribute
		{
			return GetIValuedAttributeValue<TAttribute, int>(value);
		}

		public static bool GetBoolValuedAttributeValue<TAttribute>(Enum value)
			where TAttribute : BoolValuedAttribute
		{
			return GetIValuedAttributeValue<TAttribute, bool>(value);
		}

		public static string GetStringValuedAttributeValue<TAttribute>(Enum value)
			where TAttribute : StringValuedAttribute
		{
			return GetIValuedAttributeValue<TAttribute, string>(value);
		}

		/// <summary>The attribute's value for each member a (flags) value is made of.</summary>
		public static string[] GetStringValuedAttributeValues<TAttribute>(Enum value)
			where TAttribute : StringValuedAttribute
		{
			IList<Enum> parts = GetParts(value);
			string[] values = new string[parts.Count];
			for (int i = 0; i < parts.Count; i++)
				values[i] = GetStringValuedAttributeValue<TAttribute>(parts[i]);
			return values;
		}

		/// <summary>The attribute's value keyed by each member a (flags) value is made of, in member order.</summary>
		public static IDictionary<Enum, string> GetStringValuedAttributeValuesSorted<TAttribute>(Enum value)
			where TAttribute : StringValuedAttribute
		{
			SortedDictionary<Enum, string> values = new SortedDictionary<Enum, string>();
			foreach (Enum part in GetParts(value))
				values[part] = GetStringValuedAttributeValue<TAttribute>(part);
			return values;
		}

		/// <summary>The script string of an enum value; empty when its member carries none.</summary>
		public static string GetScriptString(this Enum value)
		{
			return GetStringValuedAttributeValue<ScriptStringAttribute>(value) ?? string.Empty;
		}

		/// <summary>The script strings of the members a (flags) value is made of; one empty string when it has none.</summary>
		public static string[] GetScriptStrings(this Enum value)
		{
			IList<Enum> parts = GetParts(value);
			if (parts.Count == 0)
				return new string[] { GetScriptString(value) };
			string[] values = new string[parts.Count];
			for (int i = 0; i < parts.Count; i++)
				values[i] = GetScriptString(parts[i]);
			return values;
		}
	}
}
