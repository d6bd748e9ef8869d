/*
 * Shows the properties of one certificate in one database and exposes them as typed values. The
 * constructor attaches the statement from Init, with @DatabaseName and @CertName taken from the
 * location's Schema and DatabaseObject parts. When the query finishes, the handler relabels
 * columns, hides one of them and rewrites the first row's InitiatesDialogs flag into localized
 * text. It then calls the base handler. The typed getters load the property set on first read, so
 * InitiatesDialogs depends on that rewrite.
 */
using System.Collections; // IDictionary
using System.Data; // DataTable
using Quest.FastData; // FastTable
using Quest.Toad.Db; // Sql, PlugHelper
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Query; // Certificates
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;

namespace Quest.Toad.SqlServer.Trl.Certificates
{
	internal sealed class CertificatePropsTrl : BaseObjPropertiesTrl
	{
		private static Sql certificatePropsSql;

		public CertificatePropsTrl(string trl, Db.IConnection conn)
			: base(trl, conn)
		{
			this.HelpFile = "TS20.chm";
			this.HelpTopic = "Certificates\\Certificates.htm";
			Name = Common.Strings.GetLocalizedName("Properties");
			Sql = certificatePropsSql;
			// Order matters: database from Schema first, then certificate name from
			// DatabaseObject.
			Parameters = new object[2] {
				new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
				new System.Data.SqlClient.SqlParameter("@CertName", Parser.DatabaseObject)
			};
		}

		/// <summary>
		/// Поднят, когда подготовка запроса завершена.
		/// </summary>
		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable table = FastTable;
			// A missing or empty result skips all work, including the base handler.
			if (table != null && table.Columns.Count > 0 && table.Rows.Count > 0)
			{
				table.BeginLoadData();

				// Переименовать отображаемые названия полей.
				FastUtil.RenameCaption(table, "CertID",			Global.GetString(typeof(CertificatePropsTrl), "ID"));
				FastUtil.RenameCaption(table, "Name",			Global.GetString(typeof(CertificatePropsTrl), "Name"));
				FastUtil.RenameCaption(table, "Owner",			Global.GetString(typeof(CertificatePropsTrl), "Owner"));
				// The raw code column is hidden; its description column below is the one shown.
				FastUtil.HideColumn   (table, "EncryptionType");
				FastUtil.RenameCaption(table, "EncryptionTypeDescr", Global.GetString(typeof(CertificatePropsTrl), "Encryption type"));
				FastUtil.RenameCaption(table, "InitiatesDialogs", Global.GetString(typeof(CertificatePropsTrl), "Initiates dialogs"));
				FastUtil.RenameCaption(table, "IssuerName",		Global.GetString(typeof(CertificatePropsTrl), "Issuer name"));
				// These raw column names are also the keys the getters read, e.g. Serial# backs
				// SerialNumber.
				FastUtil.RenameCaption(table, "Serial#",		Global.GetString(typeof(CertificatePropsTrl), "Serial number"));
				FastUtil.RenameCaption(table, "LoginSID",		Global.GetString(typeof(CertificatePropsTrl), "Login SID"));
				FastUtil.RenameCaption(table, "Subject",		Global.GetString(typeof(CertificatePropsTrl), "Subject"));
				FastUtil.RenameCaption(table, "BecomesValid",	Global.GetString(typeof(CertificatePropsTrl), "Becomes valid"));
				FastUtil.RenameCaption(table, "Expires",		Global.GetString(typeof(CertificatePropsTrl), "Expires"));

				table.EndLoadData();

				// Only the first row is rewritten: "1" becomes localizedTrue and any other string
				// becomes localizedFalse. A database null makes the cast throw. This runs after
				// EndLoadData and before the base handler.
				table.Rows[0]["InitiatesDialogs"] = ((string)table.Rows[0]["InitiatesDialogs"]).Equals("1") ? localizedTrue : localizedFalse;

				// The base handler runs last, so it sees the relabelled columns and the localized
				// flag.
				base.QueryDone_EventHandler(sender, e);
			}
		}

		#region Properties

		/// <summary>
		/// Each getter fills properties on first use and casts the raw value, so a database null or
		/// a value of another type throws.
		/// </summary>
		public int		ID					{ get { if (properties == null) { getProperties(); } return (int)   properties[@"CertID"]; } }
		public string	CertName			{ get { if (properties == null) { getProperties(); } return (string)properties[@"Name"]; } }
		public string	Owner				{ get { if (properties == null) { getProperties(); } return (string)properties[@"Owner"]; } }
		public string	EncryptionType		{ get { if (properties == null) { getProperties(); } return (string)properties[@"EncryptionType"]; } }
		public string	EncryptionTypeDescr	{ get { if (properties == null) { getProperties(); } return (string)properties[@"EncryptionTypeDescr"]; } }
		public EnumPvtKeyEncryptionType EncryptionTypeEx
		{
			get
			{
				if (properties == null) { getProperties(); }
				// "MK" maps to master key, "PW" to password and "SK" to service master key; any
				// other value, such as an empty string, means no private key.
				switch((string)properties[@"EncryptionType"])
				{
					case "MK":
						return EnumPvtKeyEncryptionType.ENCRYPTED_BY_MASTER_KEY;
					case "PW":
						return EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD;
					case "SK":
						return EnumPvtKeyEncryptionType.ENCRYPTED_BY_SERVICE_MASTER_KEY;
					default:
						return EnumPvtKeyEncryptionType.NO_PRIVATE_KEY;
				}
			}
		}
		/// <summary>
		/// True only when the stored text equals localizedTrue, which holds after the query
		/// handler's rewrite; a raw "1" would read as false.
		/// </summary>
		public bool		InitiatesDialogs	{ get { if (properties == null) { getProperties(); } return ((string)properties[@"InitiatesDialogs"]).Equals(localizedTrue); } }
		public string	IssuerName			{ get { if (properties == null) { getProperties(); } return (string)properties[@"IssuerName"]; } }
		public string	SerialNumber		{ get { if (properties == null) { getProperties(); } return (string)properties[@"Serial#"]; } }
		public string	LoginSID			{ get { if (properties == null) { getProperties(); } return (string)properties[@"LoginSID"]; } }
		public string	Subject				{ get { if (properties == null) { getProperties(); } return (string)properties[@"Subject"]; } }
		/// <summary>
		/// Unboxing to DateTime throws if the column holds a database null.
		/// </summary>
		public DateTime BecomesValid		{ get { if (properties == null) { getProperties(); } return (DateTime)properties[@"BecomesValid"]; } }
		public DateTime Expires				{ get { if (properties == null) { getProperties(); } return (DateTime)properties[@"Expires"]; } }

		#endregion

		public static void Init()
		{
			certificatePropsSql = new Sql(typeof(CertificatePropsTrl), @"CertificateProps",
				"List Certificate Properties", Quest.Toad.SqlServer.Query.Certificates.CertificateProps2005,
				"SqlServer", "9.0");
		}
	}
}
