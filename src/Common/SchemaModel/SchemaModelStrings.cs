/*
 * Exposes fixed uppercase collection names as read-only static properties, so callers share one
 * spelling.
 */
using Quest.Toad;
using Quest.Toad.Db;
using Quest.Toad.Notification;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Schemas;

namespace Quest.Toad.SqlServer.Common.SchemaModel
{
	/// <summary>
	/// This class contain the key constants for SchemaModel.
	/// </summary>
	public static class SchemaModelStrings
	{
		#region trlCollectionName


		public static string trlPropertiesName
		{
			get { return "PROPERTIES"; }
		}

		/// <summary>
		/// Returns the same literal on every read.
		/// </summary>
		public static string trlReferencedByName
		{
			get { return "REFERENCEDBY"; }
		}
		#endregion
	}
}
