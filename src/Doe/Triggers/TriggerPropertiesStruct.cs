using System;
using System.Runtime.InteropServices;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Triggers
{
	/// <summary>
	/// The runtime chooses the field order, so this struct has no fixed memory layout.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct TriggerPropertiesStruct
	{
		/// <summary>
		/// Empty is default(TriggerPropertiesStruct): strings are null and enums hold their zero
		/// value. It is not the same as Default, whose strings are empty, so Empty == Default is
		/// false.
		/// </summary>
		public static TriggerPropertiesStruct Empty;

		public string TriggerName;

		public string DatabaseName;

		public string SchemaName;

		public string ParentName;

		public Db.ToadObjectType ParentType;

		public string Body;

		public EnumTriggerExecType ExecutionType;

		public Common.Enums.EnumBoolTriplicate Enabled;

		public bool IsEncrypted;

		public Common.Enums.EnumBoolTriplicate NotForReplication;

		public bool Insert;

		public bool Update;

		public bool Delete;


		public string ExecuteAs;

		public bool UseExecuteAs;

		public DBObjectIDStruct AssemblyReferenceID;

		public int DBVersionMajor;

		public int DBVersionMinor;

		public bool AnsiNulls;

		public bool QI;

		/// <summary>
		/// Gets the default trigger properties
		/// </summary>
		public static TriggerPropertiesStruct Default
		{
			get
			{
				// A new value is built on every call, so callers can change the result freely. The
				// trigger starts enabled as a FOR trigger with no insert, update or delete event,
				// at version 8.0, with AnsiNulls and QI on.
				return new TriggerPropertiesStruct
					   {
						   TriggerName = string.Empty,
						   DatabaseName = string.Empty,
						   SchemaName = string.Empty,
						   ParentName = string.Empty,
						   Body = string.Empty,
						   ExecutionType = EnumTriggerExecType.For,
						   Enabled = Common.Enums.EnumBoolTriplicate.True,
						   IsEncrypted = false,
						   NotForReplication = Common.Enums.EnumBoolTriplicate.False,
						   Insert = false,
						   Update = false,
						   Delete = false,
						   UseExecuteAs = false,
						   ExecuteAs = string.Empty,
						   AssemblyReferenceID = DBObjectIDStruct.Empty,
						   DBVersionMajor = 8,
						   DBVersionMinor = 0,
						   AnsiNulls = true,
						   QI = true,
					   };
			}
		}

		/// <summary>
		/// Checks the equality of two <see cref="TriggerPropertiesStruct"/>
		/// </summary>
		/// <param name="triggerPropertiesStructSource">The source trigger struct</param>
		/// <param name="triggerPropertiesStructTarget">The taget trigger struct</param>
		/// <returns>Returns true if equal otherwise false</returns>
		public static bool Equals(TriggerPropertiesStruct triggerPropertiesStructSource, TriggerPropertiesStruct triggerPropertiesStructTarget)
		{
			return triggerPropertiesStructSource.Equals(triggerPropertiesStructTarget);
		}

		/// <summary>
		/// Checks if current structure is equal to the passed trigger propeties structure
		/// </summary>
		/// <param name="triggerPropertiesStruct">trigger propeties structure to check equality for </param>
		/// <returns>Returns true if equal otherwise false</returns>
		public bool Equals(TriggerPropertiesStruct triggerPropertiesStruct)
		{
			// ValueType.Equals compares every field, and strings by value. Two structs that differ
			// only in Body, or where one has null and the other an empty string, are unequal.
			return base.Equals(triggerPropertiesStruct);
		}

		/// <summary>
		/// Determines whether the specified trigger propeties structure is equal to the current structure
		/// </summary>
		/// <param name="oTriggerPropertiesStruct">trigger propeties structure to check equality for </param>
		/// <returns>Returns true if equal otherwise false</returns>
		public override bool Equals(object oTriggerPropertiesStruct)
		{
			return base.Equals(oTriggerPropertiesStruct);
		}

		/// <summary>
		/// Serves as a hash function for a trigger propeties structure
		/// </summary>
		/// <returns>Returns the hash code</returns>
		public override int GetHashCode()
		{
			// This stays consistent with Equals: structs whose fields all match give the same
			// hash.
			return base.GetHashCode();
		}

		/// <summary>
		/// Checks the equality of two <see cref="TriggerPropertiesStruct"/>
		/// </summary>
		/// <param name="triggerPropertiesStructSource">The source trigger struct</param>
		/// <param name="triggerPropertiesStructTarget">The taget trigger struct</param>
		/// <returns>Returns true if equal otherwise false</returns>
		public static bool operator ==(TriggerPropertiesStruct triggerPropertiesStructSource, TriggerPropertiesStruct triggerPropertiesStructTarget)
		{
			return triggerPropertiesStructSource.Equals(triggerPropertiesStructTarget);
		}

		/// <summary>
		/// Checks if two <see cref="TriggerPropertiesStruct"/> are different
		/// </summary>
		/// <param name="triggerPropertiesStructSource">The source trigger struct</param>
		/// <param name="triggerPropertiesStructTarget">The taget trigger struct</param>
		/// <returns>Returns true if different otherwise false</returns>
		public static bool operator !=(TriggerPropertiesStruct triggerPropertiesStructSource, TriggerPropertiesStruct triggerPropertiesStructTarget)
		{
			// Defined through == so that == and != always give opposite results.
			return !(triggerPropertiesStructSource == triggerPropertiesStructTarget);
		}
	}
}
