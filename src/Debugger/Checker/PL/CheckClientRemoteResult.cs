using System.Collections.Generic;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
	/// <summary>
	/// What the check of a remote server gathered: its info items, whether the connection opened,
	/// whether the debugging library folder could be reached from here, and the server version.
	/// </summary>
	internal sealed class CheckClientRemoteResult
	{
		private List<InfoItem> m_InfoItems;
		private bool m_CredentialSuccess;
		private bool m_ConnectSuccess;
		private string m_ErrorMessage;
		private EnumServerVersion m_ServerVersion;

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckClientRemoteResult"/> class.
		/// </summary>
		/// <param name="InfoItems">The items gathered by the check.</param>
		/// <param name="CredentialSuccess"><b>true</b> if the library folder on the server was reachable
		/// with the current credentials.</param>
		/// <param name="ConnectSuccess"><b>true</b> if the connection to the server succeeded.</param>
		/// <param name="ErrorMessage">The message of the error that stopped the check, or empty.</param>
		/// <param name="ServerVersion">The server version.</param>
		public CheckClientRemoteResult(List<InfoItem> InfoItems, bool CredentialSuccess, bool ConnectSuccess, string ErrorMessage, EnumServerVersion ServerVersion)
		{
			// A null list is kept as an empty one so callers can enumerate it without a check.
			m_InfoItems = (InfoItems != null) ? InfoItems : new List<InfoItem>();
			m_CredentialSuccess = CredentialSuccess;
			m_ConnectSuccess = ConnectSuccess;
			m_ErrorMessage = (ErrorMessage != null) ? ErrorMessage : string.Empty;
			m_ServerVersion = ServerVersion;
		}

		/// <summary>
		/// Gets the items gathered by the check.
		/// </summary>
		public List<InfoItem> InfoItems
		{
			get { return m_InfoItems; }
		}

		/// <summary>
		/// Gets whether the library folder on the server was reachable without other credentials.
		/// </summary>
		public bool CredentialSuccess
		{
			get { return m_CredentialSuccess; }
		}

		/// <summary>
		/// Gets whether the connection to the server succeeded.
		/// </summary>
		public bool ConnectSuccess
		{
			get { return m_ConnectSuccess; }
		}

		/// <summary>
		/// Gets the message of the error that stopped the check; empty if none.
		/// </summary>
		public string ErrorMessage
		{
			get { return m_ErrorMessage; }
		}

		/// <summary>
		/// Gets the server version; None if the connection failed.
		/// </summary>
		public EnumServerVersion ServerVersion
		{
			get { return m_ServerVersion; }
		}
	}
}
