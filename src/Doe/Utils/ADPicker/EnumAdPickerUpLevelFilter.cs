/*
 * Bit flags choosing which kinds of principal an uplevel picker filter shows. Each is a distinct
 * power of two, so USERS combined with COMPUTERS gives 2050 with no overlap.
 */
using System;

namespace Quest.Toad.SqlServer.Doe.Utils.ADPicker
{
	[Flags]
	public enum EnumAdPickerUplevelFilter
	{
		DSOP_FILTER_INCLUDE_ADVANCED_VIEW = 1, 
		DSOP_FILTER_USERS = 2, 
		DSOP_FILTER_BUILTIN_GROUPS = 4, 
		DSOP_FILTER_WELL_KNOWN_PRINCIPALS = 8, 
		DSOP_FILTER_UNIVERSAL_GROUPS_DL = 16, 
		DSOP_FILTER_UNIVERSAL_GROUPS_SE = 32, 
		DSOP_FILTER_GLOBAL_GROUPS_DL = 64, 
		DSOP_FILTER_GLOBAL_GROUPS_SE = 128, 
		DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL = 256, 
		DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE = 512, 
		DSOP_FILTER_CONTACTS = 1024, 
		DSOP_FILTER_COMPUTERS = 2048
	}
}
