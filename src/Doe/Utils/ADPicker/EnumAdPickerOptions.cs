/*
 * Picker option bits; MULTISELECT combined with SKIP_TARGET_COMPUTER_DC_CHECK gives 3.
 */
using System;

namespace Quest.Toad.SqlServer.Doe.Utils.ADPicker
{
	[Flags]
	public enum EnumAdPickerOptions
	{
		DSOP_FLAG_MULTISELECT = 1,  
		DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK = 2
	}
}
