using System;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
	/// <summary>
	/// Designed to store constraint type and to give possibility to 
	/// store information about additional available constraint types list, 
	/// related to this constraint type.
	/// </summary>
	public sealed class ConstraintTypeClass : IComparable
	{
		#region Members

		private GetConstraintTypesListDelegate _getConstraintTypesListMethod;
		private EnumConstraintType _enumConstraintType = EnumConstraintType.Check;

		#endregion

		#region Public Methods

		public ConstraintTypeClass(EnumConstraintType enumConstraintType, GetConstraintTypesListDelegate getConstraintTypesListMethod)
		{
			_enumConstraintType = enumConstraintType;
			_getConstraintTypesListMethod = getConstraintTypesListMethod;
		}

		/// <summary>
		/// Constraint type
		/// </summary>
		public EnumConstraintType ConstraintType
		{
			get
			{
				return _enumConstraintType;
			}
			set
			{
				_enumConstraintType = value;
			}
		}

		/// <summary>
		/// List of available constraints types, related to the ConstraintType.
		/// </summary>
		public List<ConstraintTypeClass> AllowableConstraintTypesList
		{
			get
			{
				// Passes false to the list delegate on every read; the list is rebuilt by the
				// delegate each time rather than stored here.
				return _getConstraintTypesListMethod(false);
			}
		}

		public override string ToString()
		{
			return DoeUtils.GetGlobalizedName(_enumConstraintType);
		}

		#endregion

		#region Implementation of IComparable

		/// <summary>
		/// Compares by the globalized display name, so ordering follows the current UI language; a
		/// null argument compares as a null string.
		/// </summary>
		public int CompareTo(object obj)
		{
			return String.Compare(ToString(), obj == null ? null : obj.ToString());
		}

		#endregion
	}
}
