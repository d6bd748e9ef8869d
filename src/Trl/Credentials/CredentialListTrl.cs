using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Credentials
{
	// Summary:
	//     Database trl for browsing Database Credentials
public sealed class CredentialListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
{
	/// <summary>
	/// Carries one credential's name and provider, copied from a row of the list.
	/// </summary>
	public struct Credential
	{
		public string Name;

		public string Provider;
	}

	/// <summary>
	/// Stays null until Init has run; the constructor depends on it.
	/// </summary>
	private static Sql credentialListSql;

		// Summary:
		//     Returns TRL to the source object
	public CredentialListTrl(string trl, IConnection conn): base(trl, conn){ base.Sql = credentialListSql; }

		// Summary:
		//     Gets the name of the source
	public override string Name{ get { return Strings.GetLocalizedName("Credentials"); } }

		// Summary:
		//     Encapsulates a FastTable to provide LiveModule functionality
	protected override object EncapsulateData(object data){ return new SqlServerListCache(this, data); }

		// Summary:
		//     Gets the string to use for seperating the filter from the rest of the statement
	protected override string FilterString{ get { return "WHERE"; } }// Summary:
		//     Gets the index to use with Image List
	public int ImageIndex{ get { return 441; } }

		// Summary:
		//     Gets the index to use with Image List
	public int SelectedImageIndex{ get { return ImageIndex; } }

		// Summary:
		//     Gets the index to use with the State Image List
	public int StateImageIndex{ get { return -1; } }	// Summary:
		//     Gets whether this object is relative to the current database

	public bool InSchema { get { return false; } }// Summary:
		//     Gets the name of the tool used for this object's node
	public string ParentDescription { get { return Strings.GetLocalizedName("Server Security"); } }// Summary:
		//     Returns the subfolder for this source
	public string SubFolder{ get{ return null; } }// Summary:
		//     Gets the string for help topic
	public string HelpTopic{ get { return @"Credentials\Define_Credential_Properties.htm"; } }// Summary:
		//     Gets the string for help file
	public string HelpFile{ get { return "TS20.chm"; } }

		// Summary:
		//     Gets the collection of extra columns that are available for grid
	public List<TrlExtraColumn> ExtraColumnsAvailable{ get{ return new List<TrlExtraColumn>{ new SimpleExtraColumn(Global.GetString(typeof(CredentialListTrl), "Creation Date"), "create_date", false), new SimpleExtraColumn(Global.GetString(typeof(CredentialListTrl), "Modification Date"), "modify_date", false) }; } }

		// Summary:
		//     Gets the collections of credentials bound to this server
	public List<Credential> Credentials{
		get{
			List<Credential> list = new List<Credential>();
			// Credentials are read only when the server major version is 9 or higher; below that
			// the list is always empty. FastTable must already be loaded at that point.
			if (Connection.Version.Major >= 9)
			{
				foreach (FastRow row in FastTable.Rows)
				{
					Credential item = default(Credential);
					// A null value in Name or ProviderName would fail this string cast.
					item.Name = (string)row["Name"];
					item.Provider = (string)row["ProviderName"];
					list.Add(item);
				}
			}
			return list;
		}
	}

		// Summary:
		//     Function called when the extended properties framework is initialized
	public static void Init(){
		// Text is added per server version, 9.0 and 10.0, so a matching query exists for each
		// supported server.
		credentialListSql = new Sql(typeof(CredentialListTrl), "ListCredentials", "List Database Credentials");
		credentialListSql.Add(Query.Credentials.CredentialList2005, "SqlServer", "9.0");
		credentialListSql.Add(Query.Credentials.CredentialList2008, "SqlServer", "10.0");
	}

		// Summary:
		//     Get the TRL to the credential list for a given connection
		//
		// Parameters:
		//   iconnection:
		//     The connection owning the credentials
	public static string GetCredentialListTrlLocator(IConnection iconnection){ return new TrlParser(iconnection.TypeTrl){ Type = "CREDENTIAL" }.Trl; }

		// Summary:
		//     Gets a trl to the credential list for a given connection
		//
		// Parameters:
		//   iconnection:
		//     The connection owning the credentials
	public static CredentialListTrl GetCredentialListTrl(IConnection iconnection){ return new CredentialListTrl(GetCredentialListTrlLocator(iconnection), iconnection); }
}
}
