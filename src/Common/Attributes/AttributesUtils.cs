/*
 * Static helpers that read attribute data from enum members and from types through reflection.
 * Most methods hand the attribute type to the generic AttributeUtils lookups and return that
 * result unchanged. GetBrowsableAttr is the exception and reads BrowsableAttribute itself. Some
 * methods are extension methods on Enum or Type, so callers can write value.GetIdAttr(). The
 * Length, Precision, Scale and registry-array getters are plain static methods and must be called
 * through the class. The property helpers find public instance properties flagged with
 * CompareIgnoreAttribute. DBMailData uses them to build the list of names it leaves out of
 * property-by-property equality.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torritix.Common.Attributes;
using System.Reflection;

namespace Quest.Toad.SqlServer.Common.Attributes
{
	public static class AttributesUtils
	{
        /// <summary>
        /// Determines whether an enumerated value is advanced (when in standard mode) or not (when in simple mode).
        /// </summary>
        /// <param name="eValue">The enumerated value.</param>
        /// <returns></returns>
        public static Boolean IsAdvancedElement(this Enum eValue)
        {
            // The generic Boolean lookup receives AdvancedElementAttribute as the attribute type
            // to read from the enum member.
            Boolean enIsAdvanced = AttributeUtils.GetBoolValuedAttributeValue<AdvancedElementAttribute>(eValue);
            
            return enIsAdvanced;
        } // IsAdvancedElement

		/// <summary>
		/// Reads the string carried by DatabaseVersionsAttribute on the given enum member.
		/// </summary>
		public static String GetDbVersionAttr(this Enum eValue)
		{
			return AttributeUtils.GetStringValuedAttributeValue<DatabaseVersionsAttribute>(eValue);
		}

		/// <summary>
		/// Reads the integer carried by IdAttribute on the given enum member.
		/// </summary>
		public static Int32 GetIdAttr(this Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<IdAttribute>(eValue);
		}

		/// <summary>
		/// Reflects directly instead of going through AttributeUtils. Each enum member is a public
		/// static field of its enum type, so the member name returned by Enum.GetName finds that
		/// field.
		/// </summary>
		public static bool GetBrowsableAttr(Enum eValue)
		{
			Type type = eValue.GetType();
			MemberInfo memberInfo = type.GetField(Enum.GetName(type, eValue));
			
			// An enum member with no BrowsableAttribute yields null here and is treated as not
			// browsable. Enum.GetName returns null for undefined values, and
			// GetField then throws.
			BrowsableAttribute browsableAttribute = memberInfo.GetCustomAttributes(typeof(BrowsableAttribute), true).FirstOrDefault() as BrowsableAttribute;
			// Both conditions must hold, so only a member marked [Browsable(true)] returns true.
			return (browsableAttribute != null) && browsableAttribute.Browsable;
		}

		/// <summary>
		/// This getter and the Precision and Scale getters below each read one integer attribute
		/// from the enum member. They differ only in the attribute type passed to AttributeUtils.
		/// </summary>
		public static Int32 GetLengthDefaultAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<LengthDefaultAttribute>(eValue);
		}

		public static Int32 GetLengthMinAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<LengthMinAttribute>(eValue);
		}

		public static Int32 GetLengthMaxAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<LengthMaxAttribute>(eValue);
		}

		public static Int32 GetPrecisionDefaultAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<PrecisionDefaultAttribute>(eValue);
		}

		public static Int32 GetPrecisionMinAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<PrecisionMinAttribute>(eValue);
		}

		public static Int32 GetPrecisionMaxAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<PrecisionMaxAttribute>(eValue);
		}

		public static Int32 GetScaleDefaultAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<ScaleDefaultAttribute>(eValue);
		}

		public static Int32 GetScaleMinAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<ScaleMinAttribute>(eValue);
		}

		public static Int32 GetScaleMaxAttr(Enum eValue)
		{
			return AttributeUtils.GetIntValuedAttributeValue<ScaleMaxAttribute>(eValue);
		}

		/// <summary>
		/// Uses the plural string lookup, so the result is an array of RegistrySubkeyAttribute
		/// values, not a single string.
		/// </summary>
		public static String[] GetRegistrySubkeys(Enum eValue)
		{
			String[] asRegistrySubkeys = AttributeUtils.GetStringValuedAttributeValues<RegistrySubkeyAttribute>(eValue);
			
			return asRegistrySubkeys;
		}

		/// <summary>
		/// Extension variant that returns the RegistrySubkeyAttribute strings as a dictionary keyed
		/// by Enum. The ordering comes from the AttributeUtils helper.
		/// </summary>
		public static IDictionary<Enum, String> GetRegistrySubkeysSorted(this Enum eValue)
		{
			IDictionary<Enum, String> idRegistrySubkeys = AttributeUtils.GetStringValuedAttributeValuesSorted<RegistrySubkeyAttribute>(eValue);
			
			return idRegistrySubkeys;
		}

        /// <summary>
        /// ToList runs the reflection and attribute checks once, so the caller gets a fixed
        /// snapshot of the property names.
        /// </summary>
        public static IList<String> GetIgnoredPropertyNames(this Type type)
        {
            IList<String> sCompareIgnorePropertiesList = GetIgnoredProperties(type).Select(propertyInfo =>propertyInfo.Name).ToList();
            
            return sCompareIgnorePropertiesList;
        }

        /// <summary>
        /// Public and Instance together cover inherited public instance properties but leave out
        /// static and non-public ones. The Where clause is lazy, so the attribute test runs again
        /// each time the sequence is enumerated.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetIgnoredProperties(Type type)
        {
            IEnumerable<PropertyInfo> iepropertyInfo = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                            .Where(propertyInfo => IsCompareIgnoreElement(propertyInfo));

            return iepropertyInfo;
        }

        /// <summary>
        /// Maps each RelatedPropertiesPairAttribute's PropertyName to its
        /// PropertyStandardValuesPropertyName. For example,
        /// [RelatedPropertiesPair("BackupMediaTypeBrowsable", "ObjectMediaTypeItems")] gives the
        /// entry "BackupMediaTypeBrowsable" → "ObjectMediaTypeItems". If two attributes share a
        /// PropertyName, Dictionary.Add throws ArgumentException.
        /// </summary>
        public static IDictionary<String, String> GeRelatedPropertiesPairsDictionary(Type type)
        {
            RelatedPropertiesPairAttribute[] arPairs = (RelatedPropertiesPairAttribute[])type.GetCustomAttributes(typeof(RelatedPropertiesPairAttribute), true/*Searches this attribute's inheritance chain to find the attributes applied*/);
            IDictionary<String, String> dicPropertiesPairs = new Dictionary<String, String>(arPairs.Length);
            foreach (RelatedPropertiesPairAttribute pair in arPairs)
            {
                dicPropertiesPairs.Add(pair.PropertyName, pair.PropertyStandardValuesPropertyName);
            }
            return dicPropertiesPairs;
        }

		/// <summary>
		/// Determines whether a member being examined for DBMS comparison is to be ignored.
		/// </summary>
		/// <param name="memberInfo"></param>
		/// <returns></returns>
        public static Boolean IsCompareIgnoreElement(MemberInfo memberInfo)
        {
            // Works on any MemberInfo and reads a Boolean value from CompareIgnoreAttribute.
            // GetIgnoredProperties calls it once per public property.
            Boolean enIsCompareIgnore = AttributeUtils.GetIValuedAttributeValue<CompareIgnoreAttribute, Boolean>(memberInfo);

            return enIsCompareIgnore;
        } // IsCompareIgnoreElement
	}
}
