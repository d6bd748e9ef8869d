/*
 * Extension methods that let a SpotlightConfigParser instance answer IsOldSpotlight,
 * IsLightSpotlight and GetSpotlightInstallFolder by passing its own Xml to the class's static
 * methods of the same names.
 */
namespace Quest.Toad.SqlServer.Common.Processes
{
	public static class SpotlightConfigParserExtensions
	{
		public static bool
		IsOldSpotlight(this SpotlightConfigParser spotlightConfigParser)
		{
			return SpotlightConfigParser.IsOldSpotlight(spotlightConfigParser.Xml);
		}

		public static string
		GetSpotlightInstallFolder	(this SpotlightConfigParser spotlightConfigParser)
		{
			return SpotlightConfigParser.GetSpotlightInstallFolder(spotlightConfigParser.Xml);
		}
		public static bool
		IsLightSpotlight(this SpotlightConfigParser spotlightConfigParser)
		{
			return SpotlightConfigParser.IsLightSpotlight(spotlightConfigParser.Xml);
		}
	}
}
