/*
 * Server version property keys numbered 1 to 20 with no gaps, each with a script text equal to its
 * member name except for ProductID. No member has value 0, so a default-initialised variable of
 * this type matches none of them.
 */
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumServerVersions
	{
		[ScriptString("ProductName")] 			ProductName			= 1,
		[ScriptString("ProductVersion")] 			ProductVersion 		= 2,
		[ScriptString("Language")] 				Language 			= 3,
		[ScriptString("Platform")] 				Platform 			= 4,
		[ScriptString("Comments")] 				Comments 			= 5,
		[ScriptString("CompanyName")] 				CompanyName 		= 6,
		[ScriptString("FileDescription")] 			FileDescription		= 7,
		[ScriptString("FileVersion")] 				FileVersion 		= 8,
		[ScriptString("InternalName")] 			InternalName 		= 9,
		[ScriptString("LegalCopyright")] 			LegalCopyright 		= 10,
		[ScriptString("LegalTrademarks")] 			LegalTrademarks 		= 11,
		[ScriptString("OriginalFilename")] 			OriginalFilename 	= 12,
		[ScriptString("PrivateBuild")] 			PrivateBuild 		= 13,
		[ScriptString("SpecialBuild")] 			SpecialBuild 		= 14,
		[ScriptString("WindowsVersion")] 			WindowsVersion 		= 15,
		[ScriptString("ProcessorCount")] 			ProcessorCount 		= 16,
		[ScriptString("ProcessorActiveMask")] 		ProcessorActiveMask 	= 17,
		[ScriptString("ProcessorType")] 			ProcessorType 		= 18,
		[ScriptString("PhysicalMemory")] 			PhysicalMemory 		= 19,
		/// <summary>
		/// The text "Product ID" keeps a space that the member name drops, so it cannot be rebuilt
		/// from the name the way the other texts can.
		/// </summary>
		[ScriptString("Product ID")] 				ProductID 			= 20
	}
}
