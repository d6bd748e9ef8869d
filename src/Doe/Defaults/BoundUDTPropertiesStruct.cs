/*
 * Value type holding a bound user-defined type's name, owner and base type name plus two flags,
 * with value equality. Default fills the strings with string.Empty, while Empty is a
 * zero-initialised instance whose strings are null, so Default == Empty is false.
 */
using System;
using System.Runtime.InteropServices;

namespace  Quest.Toad.SqlServer.Doe.Defaults
{
	/// <summary>
	/// Auto layout lets the runtime order the fields freely.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct BoundUDTPropertiesStruct
	{
		public static BoundUDTPropertiesStruct	Default
		{
			get
			{
				BoundUDTPropertiesStruct	propertiesStruct = new BoundUDTPropertiesStruct();
				propertiesStruct.TypeName = string.Empty;
				propertiesStruct.OwnerName = string.Empty;
				propertiesStruct.BaseTypeName = string.Empty;
				propertiesStruct.IsBoundWith = false;
				propertiesStruct.FutureOnly = false;
				return (propertiesStruct);
			}
		}

		public static bool			Equals(BoundUDTPropertiesStruct defaultPropertiesStructSource, BoundUDTPropertiesStruct defaultPropertiesStructTarget)
		{
			return (defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget));
		}
		public bool				Equals(BoundUDTPropertiesStruct boundUDTPropertiesStruct)
		{
			// ValueType.Equals compares every field, and strings by value, so two copies with the
			// same texts and flags are equal.
			return (base.Equals(boundUDTPropertiesStruct));
		}
		public override bool		Equals(object oDefaultPropertiesStruct)
		{
			return (base.Equals(oDefaultPropertiesStruct));
		}
		/// <summary>
		/// Consistent with Equals because both come from ValueType.
		/// </summary>
		public override int 		GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool			operator==(BoundUDTPropertiesStruct defaultPropertiesStructSource, BoundUDTPropertiesStruct defaultPropertiesStructTarget)
		{
			return (defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget));
		}
		public static bool			operator!=(BoundUDTPropertiesStruct defaultPropertiesStructSource, BoundUDTPropertiesStruct defaultPropertiesStructTarget)
		{
			return (!(defaultPropertiesStructSource == defaultPropertiesStructTarget));
		}

		
		/// <summary>
		/// A static field rather than a property: each read yields a copy of the stored value.
		/// </summary>
		public static BoundUDTPropertiesStruct Empty = new BoundUDTPropertiesStruct();


		public string		TypeName;
		public string		OwnerName;
		public string		BaseTypeName;
		public bool			IsBoundWith;
		public bool			FutureOnly;
	}
}
