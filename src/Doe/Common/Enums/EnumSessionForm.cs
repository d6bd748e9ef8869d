using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	/// <summary>
	/// Values use default numbering from Session = 0, so changing the order changes the values.
	/// </summary>
	public enum EnumSessionChartDataTypes
	{
		Session,
		SQL,
		Waits,
		Locks
	}

	/// <summary>
	/// specifies whether a session has got an associated trace or not
	/// </summary>
	public enum EnumSessionHasTrace
	{
		/// <summary>
		/// NoTrace starts at 1, so 0 is not a valid value. Only HasTrace has an icon.
		/// </summary>
		NoTrace = 1,

		[IconIndex(653)]
		HasTrace = 2
	}

}
