using System;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Logins
{
	/// <summary>
	/// Shows the properties of a single server login. Its first result row is rewritten in place so
	/// that flag columns hold localized true/false/N/A strings, and the typed properties below read
	/// those strings back.
	/// </summary>
	public sealed class LoginPropertiesTrl : BaseObjPropertiesTrl
	{
		static Sql loginPropertiesSql;
		
		public LoginPropertiesTrl(string trl, IConnection conn): base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"Logins\Define_Login_Properties.htm";
			Name = Strings.GetLocalizedName("Properties");
			Sql = loginPropertiesSql;
			Parameters = new SqlParameter[] {
				new SqlParameter("@LoginName", Parser.Schema)
			};
		}
		
		/// <summary>
		/// Does nothing when the query returned no columns or no rows, so the base handler is never
		/// called for an empty result.
		/// </summary>
		protected override void QueryDone_EventHandler (object sender, EventArgs e)
		{
			FastTable ft = FastTable;
			if (ft != null && ft.Columns.Count > 0 && ft.Rows.Count > 0)
			{
				// Column inserts and cell rewrites happen inside BeginLoadData/EndLoadData, and
				// the base handler runs before EndLoadData.
				ft.BeginLoadData();

				FastUtil.HideColumn(ft, "SID" );
				FastUtil.HideColumn(ft, "PrincepalID");
				FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(LoginPropertiesTrl), "Name"));
				FastUtil.RenameCaption(ft, "Language", Global.GetString(typeof(LoginPropertiesTrl), "Default language"));
				FastUtil.HideColumn(ft, "LanguageName");
				FastUtil.RenameCaption(ft, "DefaultDatabase", Global.GetString(typeof(LoginPropertiesTrl), "Default database"));
				// Only the SqlServer connection type returns DenyWindowsLogin. Touching it on
				// other types such as SqlAzure would hit a missing column.
				if (Connection.Type == "SqlServer")
					FastUtil.RenameCaption(ft, "DenyWindowsLogin", Global.GetString(typeof(LoginPropertiesTrl), "Deny Windows login"));
				FastUtil.HideColumn(ft, "WindowsLoginAccessType");
				FastUtil.RenameCaption(ft, "HasAccess", Global.GetString(typeof(LoginPropertiesTrl), "Has access"));
				FastUtil.RenameCaption(ft, "DateCreated", Global.GetString(typeof(LoginPropertiesTrl), "Creation date"));
				FastUtil.RenameCaption(ft, "DateModified", Global.GetString(typeof(LoginPropertiesTrl), "Modification date"));
				FastUtil.HideColumn(ft, "LoginType");
				// Type is inserted directly after the hidden LoginType column, so the readable
				// authentication type sits where the raw code was.
				int index = ft.Columns.IndexOf("LoginType");
				ft.Columns.Insert(++index, new FastColumn("Type", typeof(string)));
				FastUtil.RenameCaption(ft, "Type", Global.GetString(typeof(LoginPropertiesTrl), "Authentication Type"));
				FastUtil.RenameCaption(ft, "Enabled", Global.GetString(typeof(LoginPropertiesTrl), "Enabled"));
				FastUtil.RenameCaption(ft, "IsSystemObject", Global.GetString(typeof(LoginPropertiesTrl), "System login"));
				FastUtil.HideColumn(ft, "PasswordHash");
				
				//Only rename Credential for 2005
				if (Connection.Type == "SqlServer" && Connection.Version.Major == 9)
					FastUtil.RenameCaption(ft, "Credential", Global.GetString(typeof(LoginPropertiesTrl), "Credential"));
				
				//2005+
				if (Connection.Version.Major >= 9)
				{
					FastUtil.RenameCaption(ft, "PasswordPolicyEnforced", Global.GetString(typeof(LoginPropertiesTrl), "Password policy enforced"));
					FastUtil.RenameCaption(ft, "PasswordExpirationEnabled", Global.GetString(typeof(LoginPropertiesTrl), "Password expiration enabled"));
					
					if (Connection.Type == "SqlServer")
					{
						FastUtil.RenameCaption(ft, "IsLocked", Global.GetString(typeof(LoginPropertiesTrl), "Login is locked"));
						FastUtil.RenameCaption(ft, "IsExpired", Global.GetString(typeof(LoginPropertiesTrl), "Login has expired"));
						FastUtil.RenameCaption(ft, "MustChangePassword", Global.GetString(typeof(LoginPropertiesTrl), "Must change password next time"));
						FastUtil.RenameCaption(ft, "Certificate", Global.GetString(typeof(LoginPropertiesTrl), "Certificate"));
						FastUtil.RenameCaption(ft, "AsymmetricKey", Global.GetString(typeof(LoginPropertiesTrl), "Asymmetric key"));
						FastUtil.HideColumn(ft, "CertificateOwner");
						FastUtil.HideColumn(ft, "AsymmetricKeyOwner");
					}
				}
				
				// Only the first row is converted. The query is filtered by a single login name.
				FastRow row = ft.Rows[0];
				
				// Server flags arrive as the strings "1" or "0". Any value other than "1" becomes
				// localizedFalse.
				if (Connection.Type == "SqlServer")
					row["DenyWindowsLogin"] = ((string)row["DenyWindowsLogin"]).Equals("1") ? localizedTrue : localizedFalse;
				row["HasAccess"] = ((string)row["HasAccess"]).Equals("1") ? localizedTrue : localizedFalse;
				row["Enabled"] = ((string)row["Enabled"]).Equals("1") ? localizedTrue : localizedFalse;
				row["IsSystemObject"] = ((string)row["IsSystemObject"]).Equals("1") ? localizedTrue : localizedFalse;
				
				if (Connection.Version.Major >= 9 )
				{
					// From version 9 these columns can be NULL, which is shown as localizedNA. The
					// nullable getters below map localizedNA back to null.
					if (!row["PasswordPolicyEnforced"].Equals(DBNull.Value))
						row["PasswordPolicyEnforced"] = ((string)row["PasswordPolicyEnforced"]).Equals("1") ? localizedTrue : localizedFalse;
					else
						row["PasswordPolicyEnforced"] = localizedNA;
					if (!row["PasswordExpirationEnabled"].Equals(DBNull.Value))
						row["PasswordExpirationEnabled"] = ((string)row["PasswordExpirationEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
					else
						row["PasswordExpirationEnabled"] = localizedNA;
					
					if (Connection.Type == "SqlServer")
					{
						if (!row["IsLocked"].Equals(DBNull.Value))
							row["IsLocked"] = ((string)row["IsLocked"]).Equals("1") ? localizedTrue : localizedFalse;
						else
							row["IsLocked"] = localizedNA;
						if (!row["IsExpired"].Equals(DBNull.Value))
							row["IsExpired"] = ((string)row["IsExpired"]).Equals("1") ? localizedTrue : localizedFalse;
						else
							row["IsExpired"] = localizedNA;
						if (!row["MustChangePassword"].Equals(DBNull.Value))
							row["MustChangePassword"] = ((string)row["MustChangePassword"]).Equals("1") ? localizedTrue : localizedFalse;
						else
							row["MustChangePassword"] = localizedNA;
					}
				}
				
				// Maps the single-letter login type code to a caption. Unknown codes show
				// "Unknown" rather than failing.
				string type = (string)row["LoginType"];
				switch (type)
				{
					case "U":
						row["Type"] = Global.GetString(typeof(LoginPropertiesTrl), "Windows User");
						break;
					case "G":
						row["Type"] = Global.GetString(typeof(LoginPropertiesTrl), "Windows Group");
						break;
					case "S":
						row["Type"] = Global.GetString(typeof(LoginPropertiesTrl), "Standard");
						break;
					case "C":
						row["Type"] = Global.GetString(typeof(LoginPropertiesTrl), "Certificate");
						break;
					case "K":
						row["Type"] = Global.GetString(typeof(LoginPropertiesTrl), "Asymmetric Key");
						break;
					default:
						row["Type"] = Global.GetString(typeof(LoginPropertiesTrl), "Unknown");
						break;
				}
				
				// Must run after the row is rewritten so the base handler sees the localized
				// values.
				base.QueryDone_EventHandler (sender, e);

				ft.EndLoadData();
			}
		}
		
		#region Properties
		 public byte[] SID
		{
			get 
			{
				// Each getter loads the properties on first use. It relies on getProperties having
				// run the same conversions, because the flags are compared against localizedTrue,
				// not "1".
				if (properties == null) getProperties();
				System.Data.SqlTypes.SqlBinary o = (System.Data.SqlTypes.SqlBinary) properties["SID"];
				return o.IsNull ? null : o.Value;
			}
		}
		
		public string LoginName
		{
			get 
			{
				if (properties == null) getProperties();
				return (string)properties["Name"];
			}
		}
		
		public string Language
		{
			get 
			{
				if (properties == null) getProperties();
				return (string) properties["Language"];
			}
		}
		
		public string LanguageName
		{
			get 
			{
				if (properties == null) getProperties();
				return (string) properties["LanguageName"];
			}
		}
		
		public string DefaultDatabase
		{
			get 
			{
				if (properties == null) getProperties();
				return (string) properties["DefaultDatabase"];
			}
		}
		
		public bool DenyWindowsLogin
		{
			get 
			{
				// On non-SqlServer connection types no query is run, and the getter always returns
				// true.
				if (Connection.Type == "SqlServer" && properties == null) getProperties();
				return Connection.Type == "SqlServer" ? ((string)properties["DenyWindowsLogin"]).Equals(localizedTrue) : true ;
			}
		}
		
		public int WindowsLoginAccessType
		{
			get 
			{
				if (properties == null) getProperties();
				// The cast assumes the column holds a boxed int. A NULL value would throw here.
				return (int) properties["WindowsLoginAccessType"];
			}
		}
		
		public bool HasAccess
		{
			get 
			{
				if (properties == null) getProperties();
				return ((string)properties["HasAccess"]).Equals(localizedTrue);
			}
		}
		
		public DateTime DateCreated
		{
			get 
			{
				if (properties == null) getProperties();
				return (DateTime) properties["DateCreated"];
			}
		}
		
		public DateTime DateModified
		{
			get 
			{
				if (properties == null) getProperties();
				return (DateTime) properties["DateModified"];
			}
		}
		
		public string LoginType
		{
			get 
			{
				if (properties == null) getProperties();
				return (string) properties["LoginType"];
			}
		}
		
		public bool Enabled
		{
			get 
			{
				if (properties == null) getProperties();
				return ((string)properties["Enabled"]).Equals(localizedTrue);
			}
		}
		
		public bool IsSystemObject
		{
			get 
			{
				if (properties == null) getProperties();
				return ((string)properties["IsSystemObject"]).Equals(localizedTrue);
			}
		}
		
		/// <summary>
		/// From version 9 the hash is read as SqlBinary and returned as byte[]. Before that it is
		/// returned as a string. DBNull gives null.
		/// </summary>
		public object PasswordHash
		{
			get 
			{
				if (properties == null) getProperties();
				object value = properties["PasswordHash"];
				if (value == DBNull.Value) return null;
					
				if (Connection.Version.Major >= 9)
				{
					System.Data.SqlTypes.SqlBinary o = (System.Data.SqlTypes.SqlBinary) value;
					return o.IsNull ? null : o.Value;
				}
				else
					return (string) value;
			}
		}
		
		public bool? PasswordPolicyEnforced
		{
			get 
			{
				if (Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					// localizedNA means the server returned NULL, so it becomes null. Otherwise
					// true only when the value equals localizedTrue.
					return ((string)properties["PasswordPolicyEnforced"]).Equals(localizedNA) ? (bool?)null : ((string)properties["PasswordPolicyEnforced"]).Equals(localizedTrue);
				}
				return null;
			}
		}
		
		public bool? PasswordExpirationEnabled
		{
			get 
			{
				if (Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return ((string)properties["PasswordExpirationEnabled"]).Equals(localizedNA) ? (bool?)null : ((string)properties["PasswordExpirationEnabled"]).Equals(localizedTrue);
				}
				return null;
			}
		}
		
		public bool? IsLocked
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return ((string)properties["IsLocked"]).Equals(localizedNA) ? (bool?)null : ((string)properties["IsLocked"]).Equals(localizedTrue);
				}
				return null;
			}
		}
		
		public bool? IsExpired
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return ((string)properties["IsExpired"]).Equals(localizedNA) ? (bool?)null : ((string)properties["IsExpired"]).Equals(localizedTrue);
				}
				return null;
			}
		}
		
		public bool? MustChangePassword
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return ((string)properties["MustChangePassword"]).Equals(localizedNA) ? (bool?)null : ((string)properties["MustChangePassword"]).Equals(localizedTrue);
				}
				return null;
			}
		}
		
		/// <summary>
		/// Read only for version 9, matching the caption rule in QueryDone_EventHandler. Other
		/// versions return an empty string.
		/// </summary>
		public string Credential
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major == 9)
				{
					if (properties == null) getProperties();
					return (string)properties["Credential"];
				}
				return string.Empty;
			}
		}
		
		public string Certificate
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return (string)properties["Certificate"];
				}
				return string.Empty;
			}
		}
		
		public string CertificateOwner
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return (string)properties["CertificateOwner"];
				}
				return string.Empty;
			}
		}
		
		public string AsymmetricKey
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return (string)properties["AsymmetricKey"];
				}
				return string.Empty;
			}
		}
		
		public string AsymmetricKeyOwner
		{
			get 
			{
				if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
				{
					if (properties == null) getProperties();
					return (string)properties["AsymmetricKeyOwner"];
				}
				return string.Empty;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Must run before any instance is constructed, since the constructor copies
		/// loginPropertiesSql. Each query is keyed by connection type and minimum version.
		/// </summary>
		public static void Init()
		{
			loginPropertiesSql = new Sql(typeof(LoginPropertiesTrl),"LoginProperties","List Login Properties",Query.Logins.LoginProperties2K,"SqlServer","8.0");
			loginPropertiesSql.Add(Query.Logins.LoginProperties2005,"SqlServer","9.0");
			loginPropertiesSql.Add(Query.Logins.LoginProperties2008,"SqlServer","10.0");
			
			loginPropertiesSql.Add(Query.Logins.AzureLoginProperties1_0, "SqlAzure", "10.25");
		}
	}
}
