#region using

using System;
using Quest.Toad.SqlServer.Doe.Utils;

#endregion

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	#region class GlobalizedEnumPresentation

	/// <summary>
	/// Represents Presentation class for variable of Enum type
	/// </summary>
	public sealed class GlobalizedEnumPresentation
	{
		#region Fields ====================================================================

    private Enum val;
		private string desc = string.Empty;

		#endregion

		#region Prorerties ================================================================

    /// <summary>
    /// Gets the value
    /// </summary>
    public Enum Value
    {
      get
      {
        return this.val;
      }
      set
      {
        // Does not refresh Description; set both when reusing an instance.
        val = value;
      }

    }

		/// <summary>
		/// Gets the description
		/// </summary>
		public string Description
		{
			get { return this.desc; }
			set { this.desc = value; }
		}
		#endregion

		#region Ctor ======================================================================	

		/// <summary>
		/// Create instance of GlobalizedEnumPresentation
		/// </summary>
		/// <param name="value">value of Enum type</param>
		public GlobalizedEnumPresentation(Enum value)
		{
			this.val = value;
			// The display name is looked up once here. Assigning Value later leaves Description
			// unchanged.
			this.desc = DoeUtils.GetGlobalizedName(this.val);
		}

		/// <summary>
		/// Create instance of GlobalizedEnumPresentation
		/// </summary>
		/// <param name="value">value of Enum type</param>
		/// <param name="description">Description</param>
		public GlobalizedEnumPresentation(Enum value, string description)
		{
			this.val = value;
			// The given description is stored as is, with no lookup.
			this.desc = description;
		}
		#endregion

		#region methods ===================================================================

		/// <summary>
		/// Override method ToString
		/// </summary>
		/// <returns>Description of value</returns>
		public override string ToString()
		{
			// Returns Description, which may be empty or null when one was passed in.
			if (!String.IsNullOrEmpty(this.Description))
				return this.Description;

			return this.Description;
		}
		#endregion
	}
	#endregion
}
