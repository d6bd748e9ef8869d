/*
 * Flags recording which debugger environment checks failed, one bit per client or server
 * condition; Success (0) means no bit is set. ClientError (0xF) and ServerError (0x1F0) are masks
 * over the first client and server groups. The bits from 0x200 to 0x2000 fall in neither mask, so
 * testing against a mask will not catch them.
 */
using System;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
	[Flags]
	internal enum CheckResult 
	{
		Success = 0,
		ClientInstallSQLDBG  = 0x00000001,
		ClientInstallSDICLNT = 0x00000002,
		ClientDCOM           = 0x00000004,
		ClientSQLDBREG2      = 0x00000008,
		ClientError          = 0x0000000F, //ClientInstallSQLDBG|ClientInstallSDICLNT|ClientDCOM|ClientSQLDBREG2
		ClientSPIncorrect    = 0x0000000B, //ClientInstallSQLDBG|ClientInstallSDICLNT|ClientSQLDBREG2

		ServerInstallSQLDBG  = 0x00000010,
		ServerMSSDI98        = 0x00000020,
		ServerDCOM           = 0x00000040,
		ServerSDIPermissions = 0x00000080,
		
		ServerCannotCheckMssdi98Version = 0x00000100,


		ClientWindowsXPSP2 = 0x00000200,

		ClientSSDebugPsNotRegistered = 0x00000400,
		ClientSSDebugPsNotFound = 0x00000800,
		ServerSSDebugPsNotRegistered = 0x00001000,
		ServerSSDebugPsNotFound = 0x00002000,

		
		ServerError     = 0x000001F0,    //ServerInstallSQLDBG|ServerMSSDI98|ServerDCOM|ServerSDIPermissions|ServerCannotCheckMssdi98Version
		ServerSPIncorrect = 0x00000030   //ServerInstallSQLDBG|ServerMSSDI98
    }
}
