/*
 * Loads one database user's properties and reshapes the single result row for display and for
 * typed getters. Init registers four queries keyed by server type and version, and the constructor
 * binds the database name and user name from the locator. When the query finishes, the handler
 * renames and hides columns, adds DatabaseName and LoginOption columns, rewrites HasDBAccess as
 * localized text and resolves Azure logins by SID, and only then hands control to the base
 * handler. The getters read properties lazily and return defaults where a server version lacks a
 * column.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Users;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Users
{
	public sealed class UserPropertiesTrl : BaseObjPropertiesTrl
	{
        #region -   Payload   -
		/// <summary>
		/// Null until Init runs; each constructor reads it, so Init must come first.
		/// </summary>
		private static Sql userPropertiesSql;

		public UserPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = "Users\\Define_User_Properties.htm";
			Name = Strings.GetLocalizedName( "Properties" );
			Sql = userPropertiesSql;
			// In this locator, Schema carries the database name and DatabaseObject carries the
			// user name.
			Parameters = new object[]{new SqlParameter( "@DatabaseName", Parser.Schema ),
										 new SqlParameter( "@UserName"  , Parser.DatabaseObject )};
		}

		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
    		FastTable fastTable = FastTable;

	    	// With no table, no columns or no rows, the handler returns at once, and the base
	    	// handler is not called either.
	    	if( fastTable != null && fastTable.Columns.Count > 0 && fastTable.Rows.Count > 0 )
	    	{
		    	// Columns are renamed, hidden and inserted between BeginLoadData and EndLoadData;
		    	// cell values are written only after EndLoadData.
		    	fastTable.BeginLoadData();
				
				FastUtil.RenameCaption( fastTable, "UserID", Global.GetString( typeof( UserPropertiesTrl ), "ID" ) );
				FastUtil.RenameCaption( fastTable, "Name", Global.GetString( typeof( UserPropertiesTrl ), "Name" ) );

				int iColumn = fastTable.Columns.IndexOf( "Name" );
				// Pre-increment places the new column right after Name; LoginOption is later
				// inserted the same way, so with Name at index 3 the final order is Name 3,
				// LoginOption 4, DatabaseName 5.
				fastTable.Columns.Insert( ++iColumn, new FastColumn( "DatabaseName", typeof( string ) ));
				FastUtil.RenameCaption(  fastTable, "DatabaseName", Global.GetString( typeof( UserPropertiesTrl ), "Database name" ) );

				if( Connection.Type == SupportedDatabaseTypes.SqlServer )
				{
					FastUtil.RenameCaption( fastTable, "Login", Global.GetString( typeof( UserPropertiesTrl ), "Login" ) );
				}
				else
				{
					// Outside SqlServer the Login column is created here, next to the hidden
					// LoginSID, and it is filled further down only for Azure.
					FastUtil.HideColumn( fastTable, "LoginSID" );
					iColumn = fastTable.Columns.IndexOf( "LoginSID" );
					fastTable.Columns.Insert( ++iColumn, new FastColumn( "Login", typeof( string ) ) );
					FastUtil.RenameCaption( fastTable, "Login", Global.GetString( typeof( UserPropertiesTrl ), "Login" ) );
				}

				iColumn = fastTable.Columns.IndexOf( "Name" );
				fastTable.Columns.Insert( ++iColumn, new FastColumn( "LoginOption", typeof( string ) ) );
				FastUtil.RenameCaption(  fastTable, "LoginOption", Global.GetString( typeof( UserPropertiesTrl ), "Security type" ) );

				if(Connection.Type== SupportedDatabaseTypes.SqlServer && Connection.Version.Major>=9 )
				{
					FastUtil.RenameCaption( fastTable, "Certificate", Global.GetString( typeof( UserPropertiesTrl ), "Certificate" ) );
					FastUtil.RenameCaption( fastTable, "AsymmetricKey", Global.GetString( typeof( UserPropertiesTrl ), "Asymmetric key" ) );
					FastUtil.RenameCaption( fastTable, "DefaultSchema", Global.GetString( typeof( UserPropertiesTrl ), "Default schema" ) );
                    // Default language is captioned only at major version 11; at other versions
                    // from 9 up it is hidden, though the DefaultLanguage getter still reads it
                    // from 11 up.
                    if (Connection.Version.Major == 11)
                    {
					    FastUtil.RenameCaption( fastTable, "DefaultLanguage", Global.GetString( typeof( UserPropertiesTrl ), "Default language" ) );
                    }
                    else
                    {
                        FastUtil.HideColumn(fastTable, "DefaultLanguage");
                    }
				}
				else if( Connection.Type == SupportedDatabaseTypes.SqlAzure )
				{
                    FastUtil.HideColumn(fastTable, "DefaultLanguage");
                    FastUtil.RenameCaption(fastTable, "DefaultSchema", Global.GetString(typeof(UserPropertiesTrl), "Default schema"));
				}

				FastUtil.RenameCaption( fastTable, "HasDBAccess", Global.GetString( typeof( UserPropertiesTrl ), "Has DB access" ) );
				FastUtil.RenameCaption( fastTable, "DateCreated", Global.GetString( typeof( UserPropertiesTrl ), "Creation date" ) );
				FastUtil.RenameCaption( fastTable, "DateModified", Global.GetString( typeof( UserPropertiesTrl ), "Modification date" ) );

				// These three columns are hidden from display but are still read by the logic
				// below and by the getters.
				FastUtil.HideColumn(  fastTable, "UserType" );
                FastUtil.HideColumn(fastTable, "DefaultLanguageLCID");
                FastUtil.HideColumn(fastTable, "AuthType");

				fastTable.EndLoadData();

				FastRow row = fastTable.Rows[0];

				// HasDBAccess arrives as text and is replaced with localizedTrue when it is "1",
				// otherwise with localizedFalse; the HasDBAccess getter compares against
				// localizedTrue.
				row["HasDBAccess"] = ((string)row["HasDBAccess"]).Equals("1") ? localizedTrue : localizedFalse;

				row["DatabaseName"] = Parser.Schema;

				// User types other than S pick the login option from the type code alone: C means
				// certificate, K asymmetric key, and U or G a Windows principal; any other code
				// leaves LoginOption unset.
				if (! ((string)row["UserType"]).Equals("S"))
				{
					if (((string)row["UserType"]).Equals("C"))
					{
						row["LoginOption"] = EnumUseLogin.Certificate.GlobalizedName();
						FastUtil.HideColumn(fastTable, "Login");
						FastUtil.HideColumn(fastTable, "AsymmetricKey");
					}
					else if (((string)row["UserType"]).Equals("K"))
					{
						row["LoginOption"] = EnumUseLogin.AsymmetricKey.GlobalizedName();
						FastUtil.HideColumn(fastTable, "Login");
						FastUtil.HideColumn(fastTable, "Certificate");
					}
					else if (((string)row["UserType"]).Equals("U"))
					{
						row["LoginOption"] = EnumUseLogin.FromWinPrincipal.GlobalizedName();
						FastUtil.HideColumn(fastTable, "AsymmetricKey");
						FastUtil.HideColumn(fastTable, "Certificate");
						FastUtil.RenameCaption( fastTable, "Login", Global.GetString( typeof( UserPropertiesTrl ), "Login (Windows Principal)" ) );
					}
					else if (((string)row["UserType"]).Equals("G"))
					{
						row["LoginOption"] = EnumUseLogin.FromWinPrincipal.GlobalizedName();
						FastUtil.HideColumn(fastTable, "AsymmetricKey");
						FastUtil.HideColumn(fastTable, "Certificate");
						FastUtil.RenameCaption( fastTable, "Login", Global.GetString( typeof( UserPropertiesTrl ), "Login (Windows Principal)" ) );
					} 
				}
				else
				{
					// Type S users are told apart by AuthType: no login, a login, or
					// WithAnotherDatabase, which is shown as the WithPassword option; other values
					// leave LoginOption unset and hide nothing further.
					switch ((int)row["AuthType"])
					{
						case (int)EnumAuthType.WithoutLogin:
							row["LoginOption"] = EnumUseLogin.WithoutLogin.GlobalizedName();
							FastUtil.HideColumn(fastTable, "Login");
							FastUtil.HideColumn(fastTable, "AsymmetricKey");
							FastUtil.HideColumn(fastTable, "Certificate");
							break;

						case (int)EnumAuthType.WithLogin:
							row["LoginOption"] = EnumUseLogin.Login.GlobalizedName();
							FastUtil.HideColumn(fastTable, "AsymmetricKey");
							FastUtil.HideColumn(fastTable, "Certificate");
							break;

						case (int)EnumAuthType.WithAnotherDatabase:
							row["LoginOption"] = EnumUseLogin.WithPassword.GlobalizedName();
							FastUtil.HideColumn(fastTable, "Login");
							FastUtil.HideColumn(fastTable, "AsymmetricKey");
							FastUtil.HideColumn(fastTable, "Certificate");
							break;

						default:
							break;
					}
				}

                // On Azure the Login cell starts as localizedNA and is replaced only when master
                // access exists and a login with the same SID is found; without master access it
                // shows localizedMasterNoAccess.
                if (Connection.Type == SupportedDatabaseTypes.SqlAzure)
                {
                    row["Login"] = localizedNA;
                    if (((SqlServerConnection)Connection).HasMasterAccess)
                    {
                        foreach (LoginListTrl.LoginRecord login in LoginListTrl.GetLoginListTrl(Connection).LoginsList)
                        {
                            // SIDs are compared as the hyphenated hex strings from
                            // BitConverter.ToString, so equal byte arrays match; the first match
                            // wins.
                            if (BitConverter.ToString(login.LoginSID).Equals(BitConverter.ToString(((SqlBinary) row["LoginSID"]).Value)))
                            {
                                row["Login"] = login.LoginName;
                                break;
                            }
                        }
                    }
                    else
                    {
                        row["Login"] = localizedMasterNoAccess;
                    }
                }

				// The base handler runs only after every rename, insert and cell rewrite, so it
				// sees the final table.
				base.QueryDone_EventHandler( sender, e );
		    }
		}

		public int ID
		{
			get
			{
				// Every getter calls getProperties first while properties is still null, so the
				// first read of any property triggers it.
				if(properties==null) getProperties();
				return (int)(properties["UserID"]);
			}
		}

		public String UserName
		{
			get
			{
				if(properties==null) getProperties();
				return (String)(properties["Name"]);
			}
		}

        public String Login
        {
            get
            {
                if (properties == null) getProperties();
                return (String) (properties["Login"]);
            }
        }

		public String DefaultSchema
		{
			get
			{
				// Returns an empty string below major version 9 without touching properties.
				if( Connection.Version.Major >= 9 )
				{
					if(properties==null) getProperties();
					return (string)(properties["DefaultSchema"]);
				}

				return string.Empty;
			}
		}

        public String DefaultLanguage
        {
            get
            {
                // Servers below major version 11 get an empty string.
                if (Connection.Version.Major >= 11)
                {
                    if (properties == null) getProperties();
                    return (string)(properties["DefaultLanguage"]);
                }

                return string.Empty;
            }
        }

        public int? DefaultLanguageId
        {
            get
            {
                // Null below major version 11 and also when the LCID cell is null or DBNull, so
                // callers must handle a missing language.
                if (Connection.Version.Major >= 11)
                {
                    if (properties == null) getProperties();
                    int? defaultLanguageId = null;
                    if (properties["DefaultLanguageLCID"] != null && properties["DefaultLanguageLCID"] != DBNull.Value)
                    {
                        defaultLanguageId = (int)(properties["DefaultLanguageLCID"]);
                    }
                    return defaultLanguageId;
                }

                return null;
            }
        }

		public bool HasDBAccess
		{
			get
			{
				if(properties==null) getProperties();
				// True only when the stored text equals localizedTrue, the value the query handler
				// writes for "1".
				return ((string)(properties["HasDBAccess"])).Equals( localizedTrue );
			}
		}

		public DateTime DateCreated
		{
			get
			{
				if(properties==null) getProperties();
				return (DateTime)(properties["DateCreated"]);
			}
		}

		public DateTime DateModified
		{
			get
			{
				if(properties==null) getProperties();
				return (DateTime)(properties["DateModified"]);
			}
		}

		public String UserType
		{
			get
			{
				if(properties==null) getProperties();
				return (String)(properties["UserType"]);
			}
		}

		public string Certificate
		{
			get
			{
				// Only SqlServer at major version 9 or above reads the column; Azure and older
				// servers get an empty string, and AsymmetricKey below follows the same rule.
				if(Connection.Type==SupportedDatabaseTypes.SqlServer && Connection.Version.Major>=9 )
				{
					if(properties==null) getProperties();
					return (String)(properties["Certificate"]);
				}

				return string.Empty;
			}
		}

		public string AsymmetricKey
		{
			get
			{
				if( Connection.Type == SupportedDatabaseTypes.SqlServer && Connection.Version.Major>=9 )
				{
					if(properties==null) getProperties();
					return (String)(properties["AsymmetricKey"]);
				}

				return string.Empty;
			}
		}

		public int AuthType
		{
			get
			{
				// The result stays -1 below major version 9 or when the cell is null.
				int authType = -1;
				if( Connection.Version.Major >= 9 )
				{
					if(properties==null) getProperties();
					if(properties["AuthType"] != null) 
					{
						authType = (int)(properties["AuthType"]);
					}
				}
				return authType;
			}
		}

		// initialize TRL
		public static void Init()
		{
			// Four queries share one Sql: SqlServer queries tagged 8.0, 9.0 and 11.0, and an Azure
			// query tagged 10.25.
			userPropertiesSql = new Sql(
				typeof(UserPropertiesTrl),
				"UserProperties",
				"List User Properties",
				Query.Users.UserProperties2K,
				SupportedDatabaseTypes.SqlServer,
				"8.0" );

			userPropertiesSql.Add(
				Query.Users.UserProperties2005,
				SupportedDatabaseTypes.SqlServer,
				"9.0" );

			userPropertiesSql.Add(
				Query.Users.AzureUserProperties1_0,
				SupportedDatabaseTypes.SqlAzure,
				"10.25" );
            
            userPropertiesSql.Add(
				Query.Users.UserProperties2012,
				SupportedDatabaseTypes.SqlServer,
				"11.0" );

		}
        #endregion
    }
}
