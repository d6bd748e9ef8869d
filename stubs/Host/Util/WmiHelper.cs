// Stand-in for the host's WMI helpers: connecting to a machine's management scope and reading services.
using System;
using System.IO;
using System.Management;

namespace Quest.Toad.Util
{
	public static class WmiHelper
	{
		/// <summary>
		/// The machine's cimv2 scope, connected with the login when one is given. Null when the
		/// connection is refused, so the caller may try again; this stand-in does not elevate.
		/// </summary>
		public static ManagementScope GetOms(string machineName, string login, string pwd, out bool elevateCanceled, out bool elevated, int attempt)
		{
			return GetOms(machineName, login, pwd, out elevateCanceled, out elevated, attempt, null);
		}

		public static ManagementScope GetOms(string machineName, string login, string pwd, out bool elevateCanceled, out bool elevated, int attempt, string infoFile)
		{
			elevateCanceled = false;
			elevated = false;
			ConnectionOptions options = new ConnectionOptions();
			bool local = string.IsNullOrEmpty(machineName) || machineName == "." || string.Equals(machineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
			if (!string.IsNullOrEmpty(login) && !local)
			{
				options.Username = login;
				options.Password = pwd;
			}
			ManagementScope scope = new ManagementScope(@"\\" + (local ? "." : machineName) + @"\root\cimv2", options);
			try
			{
				scope.Connect();
				return scope;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
			catch (ManagementException)
			{
				return null;
			}
		}

		/// <summary>The Win32_Service object of the service.</summary>
		public static ManagementObject GetManagementObject(ManagementScope scope, string serviceName)
		{
			ManagementObject service = new ManagementObject(scope, new ManagementPath("Win32_Service.Name='" + serviceName.Replace("'", "\\'") + "'"), null);
			service.Get();
			return service;
		}

		public static object GetServiceProperty(ManagementObject service, string property)
		{
			return service[property];
		}

		/// <summary>A property of the named service, read afresh.</summary>
		public static object GetServiceProperty(ManagementScope scope, string serviceName, string property)
		{
			return GetManagementObject(scope, serviceName)[property];
		}

		/// <summary>Reads the login (first line) and password (second line) an elevated helper wrote to the file.</summary>
		public static void ReadCredential(string infoFile, ref string login, ref string pwd)
		{
			if (string.IsNullOrEmpty(infoFile) || !File.Exists(infoFile)) return;
			string[] lines = File.ReadAllLines(infoFile);
			if (lines.Length > 0) login = lines[0];
			if (lines.Length > 1) pwd = Encryption.Decrypt(lines[1]);
		}
	}
}
