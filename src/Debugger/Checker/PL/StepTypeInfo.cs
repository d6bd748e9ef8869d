/*
 * Small enums used by the debugger configuration checker: error kinds, item check outcomes,
 * registry roots, machine side and version-check steps. ErrorTypes and StepTypeInfo each give two
 * names to 0. Enum.ToString on a 0 value may therefore return either name.
 */
namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
	internal enum ErrorTypes
	{
		SuccessOrUnknown = 0,
		NoError = 0,
		sqlbgNotFoundOrNotRegistered = 1,
		sdiclntNotFoundOrNotRegistered = 2,
		sdiclntVersionIncorrect = 3,
		sqldbreg2NotFoundOrNotRegistered = 4,
		mssdi98VersionIncorrect = 5 ,
		mssdi98NotFound = 6,
		mssdi98CannotCheckVersion = 7,
		DCOMNotEnabled = 8,
		SDIDebugPermissionsNotSet = 9,
		windowsXPInstalled = 10,
		SSDebugPsNotRegistered = 11,
		SSDebugPsNotFound = 12
	}

	/// <summary>
	/// The result of performing check of the info item
	/// </summary>
	internal enum InfoItemResult
	{
		Success  = 0,
		Error    = 1,
		Warning  = 2,
		InProcess= 3
	}

	internal enum RigistryBranches
	{
		ClassesRoot = 0,
		LocalMachine = 1
	}

	internal enum ComputerType
	{
		Client = 0,
		Server = 1
	}

	internal enum StepTypeInfo 
	{
		NotSpecified = 0,
		None = 0,
		MSSDI98VersionCheck = 1,
		SQLDBGVersionCheck = 2,
		SQLDBREG2VersionCheck = 3
	}
}
