using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
	/// <summary>
	/// Connects this machine to a network share of a remote computer with the given credentials, so
	/// that the files of the debugging libraries can be read there.
	/// </summary>
	internal abstract class RemoteConnection
	{
		private const int RESOURCETYPE_DISK = 0x00000001;
		private const int NO_ERROR = 0;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct NETRESOURCE
		{
			public int dwScope;
			public int dwType;
			public int dwDisplayType;
			public int dwUsage;
			public string lpLocalName;
			public string lpRemoteName;
			public string lpComment;
			public string lpProvider;
		}

		[DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetAddConnection2W")]
		private static extern int WNetAddConnection2(ref NETRESOURCE NetResource, string Password, string UserName, int Flags);

		/// <summary>
		/// Connects to the network resource with the login and password.
		/// </summary>
		/// <param name="NetworkPath">The network path, e.g. \\server\c$</param>
		/// <param name="Login">The login, domain or computer qualified</param>
		/// <param name="Password">The password</param>
		/// <returns>The result; ErrorNumber holds the system error code when the connection failed
		/// (1219 when the resource is already used under other credentials).</returns>
		public static FunctionResult UseNetworkResource(string NetworkPath, string Login, string Password)
		{
			NETRESOURCE resource = new NETRESOURCE();
			resource.dwType = RESOURCETYPE_DISK;
			resource.lpRemoteName = NetworkPath.TrimEnd('\\');

			int error;
			try
			{
				error = WNetAddConnection2(ref resource, Password, Login, 0);
			}
			catch (Exception ex)
			{
				// The networking library is not there (not a Windows machine).
				return new FunctionResult(false, ex.Message, -1);
			}

			if (error == NO_ERROR)
				return new FunctionResult(true);

			return new FunctionResult(false, new Win32Exception(error).Message, error);
		}
	}
}
