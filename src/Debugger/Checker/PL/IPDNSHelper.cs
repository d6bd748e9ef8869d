using System;
using System.Net;
using System.Net.Sockets;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
	/// <summary>
	/// This class help to manipulate with IP and DNS
	/// </summary>
	abstract class IPDNSHelper
	{
		/// <summary>
		/// Retrieve the IP from the DNS name
		/// </summary>
		/// <param name="DNSName">DNS name</param>
		/// <returns>IP string in 127.0.0.1 like</returns>
		public static string GetIPByDNSName(string DNSName)
		{
			try
			{
				
				// Any failure, including an unknown host or an empty address list, is caught and
				// gives an empty string.
				IPHostEntry host = Dns.GetHostEntry(DNSName);
				//If we are working with multihomed host (with two network cards)
				//we can get two IP - only first IPv4 for now
				byte[] IP = null;
				foreach (IPAddress address in host.AddressList)
				{
					if (address.AddressFamily == AddressFamily.InterNetwork)
					{
						IP = address.GetAddressBytes();
						break;
					}
				}
				// Only IPv4 addresses, which have four bytes, are used.
				if (IP == null)
					return String.Empty;
				return String.Format("{0}.{1}.{2}.{3}",IP[0],IP[1],IP[2],IP[3]);

			}
			catch
			{
				return String.Empty;
			}
		}

        /// <summary>
        /// Retrieve the DNS name from the IP.
        /// </summary>
        /// <param name="IPName"></param>
        /// <returns>DNS name of the specified IP</returns>
        public static string GetDNSNameByIP(string IPName)
        {
            try
            {
                return Dns.GetHostEntry(IPName).HostName;
            }
            catch
            {
                return String.Empty;
            }
        }

		/// <summary>
		/// Is the Address IP used?
		/// </summary>
		/// <param name="Address">Address of host</param>
		/// <returns>true if IP, false  - if DNS</returns>
		public static bool IsIP(string Address)
		{
			//IP contain only '0' - '9' and '3' '.'
			int count=0;
			foreach(char c in Address)
			{
				if (c>='0' && c<='9')
					continue;
				if (c==' ')
					continue;
				if (c=='.')
				{
					count++;
					continue;
				}
				return false;
			}
			//Must be only 3 
			if (count!=3)
				return false;
			return true;
		}

		/// <summary>
		/// Get network path to resource to acces them by network
		/// </summary>
		/// <param name="ServerName">Name of server</param>
		/// <param name="LocalPath">Path relative to server</param>
		/// <returns>\\ServerName\LocalPath$</returns>
		public static string GetNetworkPath(string ServerName, string LocalPath)
		{
			// Every colon becomes '$'. For example, "C:\Data" on SRV gives \\SRV\C$\Data.
			return String.Format(@"\\{0}\{1}",ServerName,LocalPath.Replace(@":","$"));
		}

		/// <summary>
		/// Get Network path to drive F:
		/// </summary>
		/// <param name="ServerName"></param>
		/// <param name="LocalPath"></param>
		/// <returns>\\ServerName\F$</returns>
		public static string GetNetworkDrivePath(string ServerName, string LocalPath)
		{
			//F:\...
			return String.Format(@"\\{0}\{1}",ServerName,LocalPath[0]+"$");
		}

	}
}
