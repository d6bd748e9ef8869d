/*
 * Server properties with script texts matching SQL Server SERVERPROPERTY names and display names;
 * None carries empty texts for both.
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumServerPropertySPParameters
	{
		[ScriptString(""), GlobalizedName("")] None,

		[ScriptString("ServerName"), GlobalizedName("Server Name")] ServerName,
		[ScriptString("MachineName"), GlobalizedName("MachineName Name")] MachineName,
		[GlobalizedName("Filestream  Configured Level"), ScriptString("FilestreamConfiguredLevel")] FilestreamConfiguredLevel,
		[ScriptString("FilestreamEffectiveLevel"), GlobalizedName("Filestream Effective Level")] FilestreamEffectiveLevel
	}
}
