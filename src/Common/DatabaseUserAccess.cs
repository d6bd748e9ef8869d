using System;
using System.Xml.Serialization;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common
{
	// Types of user access for the database
	[Serializable]
	public enum DatabaseUserAccess
	{
		/// <summary>
		/// ScriptString holds the option keyword written to the script; the numeric values are
		/// separate from it.
		/// </summary>
		[ScriptString("MULTI_USER")]
		Multiple = 0x0,
		[ScriptString("RESTRICTED_USER")]
		Restricted = 0x1,
		[ScriptString("SINGLE_USER")]
		Single = 0x2,
		Unknown = -1
	}
}
