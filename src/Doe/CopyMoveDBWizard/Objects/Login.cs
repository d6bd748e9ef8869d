namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
	/// <summary>
	/// Represents OSQL Login
	/// </summary>
	internal sealed class Login
	{
		/// <summary>
		/// Name of new login.
		/// </summary>
		private string m_name;
		/// <summary>
		/// TRUE if login is NT User.
		/// </summary>
		private bool m_ntUser;
		/// <summary>
		/// TRUE if login is NT Group.
		/// </summary>
		private bool m_ntGroup;
		/// <summary>
		/// SID of new login.
		/// </summary>
		private byte[] m_sid;

		/// <summary>
		/// Create new login with the specified parameters.
		/// </summary>
		/// <param name="name">New login name.</param>
		/// <param name="ntUser">TRUE if login is NT User.</param>
		/// <param name="ntGroup">TRUE if login is NT Group.</param>
		/// <param name="sid">SID of login.</param>
		public Login(string name, bool ntUser, bool ntGroup, byte[] sid)
		{
			m_name = name;
			m_ntUser = ntUser;
			m_ntGroup = ntGroup;
			m_sid = sid;
		}

		/// <summary>
		/// Returns New login name.
		/// </summary>
		public string Name {
			get {return m_name;}
		}

		/// <summary>
		/// Returns TRUE if login is NT User. Otherwise false.
		/// </summary>
		public bool IsNTUser {
			get {return m_ntUser;}
		}

		/// <summary>
		/// Returns TRUE if login is NT Group. Otherwise false.
		/// </summary>
		public bool IsNTGroup {
			get {return m_ntGroup;}
		}

		/// <summary>
		/// Returns SID of new login.
		/// </summary>
		public byte[] Sid {
			get {return m_sid;}
		}
	}
}
