/*
 * Tape load wait choices numbered 0 to 2; WaitIndefinitely (0) is the default value.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumTapeLoadWaitType
	{
		[GlobalizedName("Wait Indefinitely")] WaitIndefinitely = 0,
		[GlobalizedName("Try Once")] TryOnce = 1,
		[GlobalizedName("Try For")] TryForInterval = 2
	}
}
