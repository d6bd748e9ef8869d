/*
 * Bit flags for a directory picker scope covering starting scope, providers, path forms and
 * default filters. Each is a distinct power of two, so STARTING_SCOPE with WANT_PROVIDER_LDAP
 * gives 5.
 */
using System;

namespace Quest.Toad.SqlServer.Doe.Utils.ADPicker
{
	[Flags]
	public enum EnumAdPickerScopeFormat
	{
		DSOP_SCOPE_FLAG_STARTING_SCOPE = 1, 
		DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT = 2, 
		DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP = 4, 
		DSOP_SCOPE_FLAG_WANT_PROVIDER_GC = 8, 
		DSOP_SCOPE_FLAG_WANT_SID_PATH = 16, 
		DSOP_SCOPE_FLAG_WANT_DOWNLEVEL_BUILTIN_PATH = 32, 
		DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS = 64, 
		DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS = 128, 
		DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS = 256, 
		DSOP_SCOPE_FLAG_DEFAULT_FILTER_CONTACTS = 512
	}
}
