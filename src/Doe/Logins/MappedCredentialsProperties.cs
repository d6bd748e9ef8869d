/*
 * Mutable holder for one login-to-credential mapping: a use flag, the credential name and the
 * provider name.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Logins
{
	/// <summary>
	/// Summary description for MappedCredentialsProperties.
	/// </summary>
	public class MappedCredentialsProperties
	{
		private bool _use;
		private string _credentialName;
		private string _providerName;
		
		
		/// <summary>
		/// Stores the three values exactly as given, with no checks, and null names are accepted.
		/// </summary>
		public MappedCredentialsProperties(bool use, string credentialName, string providerName)
		{
			this._use = use;
			this._credentialName = credentialName;
			this._providerName = providerName;
		}
		
		/// <summary>
		/// Plain read-write flag; setting it raises no notification.
		/// </summary>
		public bool Use
		{
			get{return this._use;}
			set{this._use = value;}
		}
		
		public string Credential
		{
			get{return this._credentialName;}
			set{this._credentialName = value;}
		}
		
		public string Provider
		{
			get{return this._providerName;}
			set{this._providerName = value;}
		}
	}
}
