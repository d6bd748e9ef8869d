/*
 * Loads the properties of one asymmetric key, named by database and key name in the locator, and
 * exposes them as typed properties. Init must run first to set the shared Sql, which has a query
 * only for server version 9.0. When the query finishes, the handler gives columns localized
 * captions and hides the raw code columns before calling the base handler. Each property getter
 * calls getProperties on first use and then casts one column of the loaded properties. Two getters
 * translate stored codes into enums.
 */
using System;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.AsymmetricKeys
{
	internal sealed class AsymmetricKeyPropsTrl : BaseObjPropertiesTrl
	{
		#region Data

		private static Sql asymmetricKeyPropsSql;

		#endregion Data

		#region Constructors

		public AsymmetricKeyPropsTrl(string trl, IConnection conn) : base(trl, conn)
		{
            // Locate the topic, not the books page!
			HelpFile = "TS20.chm";
			HelpTopic = "Asymmetric_Keys\\Asymmetric_Keys.htm";
			Name = Strings.GetLocalizedName("Properties");

            Sql = asymmetricKeyPropsSql;
			// The Schema part of the locator carries the database name and DatabaseObject carries
			// the key name.
			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), new SqlParameter("@KeyName", Parser.DatabaseObject) };
		}

		#endregion Constructors

		#region Methods

		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
            FastTable ft = FastTable;

			// Captions change, and the base handler runs, only when the result has columns and at
			// least one row; an empty result skips the base handler entirely.
			if (ft != null && ft.Columns.Count > 0 && ft.Rows.Count > 0)
			{
				ft.BeginLoadData();

				FastUtil.RenameCaption(ft, "KeyID", Global.GetString(typeof (AsymmetricKeyPropsTrl), "ID"));
				FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof (AsymmetricKeyPropsTrl), "Name"));
                FastUtil.RenameCaption(ft, "Owner", Global.GetString(typeof(AsymmetricKeyPropsTrl), "Owner"));

				// The raw code columns are hidden, while their Descr counterparts stay visible
				// under localized captions.
				FastUtil.HideColumn(ft, "EncryptionType");
                FastUtil.RenameCaption(ft, "EncryptionTypeDescr", Global.GetString(typeof(AsymmetricKeyPropsTrl), "Encryption type"));
				FastUtil.HideColumn(ft, "Algorithm");
                FastUtil.RenameCaption(ft, "AlgorithmDescr", Global.GetString(typeof(AsymmetricKeyPropsTrl), "Algorithm description"));
                FastUtil.RenameCaption(ft, "KeyLength", Global.GetString(typeof(AsymmetricKeyPropsTrl), "Length"));
                FastUtil.RenameCaption(ft, "LoginSID", Global.GetString(typeof(AsymmetricKeyPropsTrl), "Login SID"));
				
				ft.EndLoadData();

				base.QueryDone_EventHandler(sender, e);
			}
		}

		#endregion Methods

		#region Properties

		public int ID
		{
			get
			{
				// Lazy load: the first property read fills properties, and every later read reuses
				// the same values.
				if (properties == null) getProperties();

				return (int)properties["KeyID"];
			}
		}

        public string KeyName
		{
			get
			{
				if (properties == null) getProperties();

				return (string)properties["Name"];
			}
		}

        public string Owner
        {
            get
            {
                if (properties == null) getProperties();

                return (string)properties["Owner"];
            }
        }

	    public string EncryptionType
		{
			get
			{
				if (properties == null) getProperties();

				return (string) properties["EncryptionType"];
			}
		}

	    public string EncryptionTypeDescr
		{
			get
			{
				if (properties == null) getProperties();

				return (string) properties["EncryptionTypeDescr"];
			}
		}

		public EnumPvtKeyEncryptionType EncryptionTypeEx
		{
			get
			{
				if (properties == null) getProperties();

                // Codes other than MK, PW or SK, including null, fall to NO_PRIVATE_KEY; for
                // example "PW" gives ENCRYPTED_BY_PASSWORD.
                switch ((string)properties["EncryptionType"])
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

		public string Algorithm
		{
			get
			{
				if (properties == null) getProperties();

				return (string)properties["Algorithm"];
			}
		}

        public string AlgorithmDescr
        {
            get
            {
                if (properties == null) getProperties();

                return (string)properties["AlgorithmDescr"];
            }
        }

        public EnumLengthRSA AlgorithmDescrEx
        {
            get
            {
                if (properties == null) getProperties();

                // Switches on the Algorithm code, not on AlgorithmDescr: "2R" gives RSA_1024, "3R"
                // gives RSA_2048, and any other value, null included, gives RSA_512.
                switch (Algorithm)
                {
                    case "2R":
                        return EnumLengthRSA.RSA_1024;
                    case "3R":
                        return EnumLengthRSA.RSA_2048;
                    default:
                        return EnumLengthRSA.RSA_512;
                }
            }
        }

        public int KeyLength
		{
			get
			{
				if (properties == null) getProperties();

				return (int)properties["KeyLength"];
			}
		}

		public string LoginSID
		{
			get
			{
				if (properties == null) getProperties();

				return (string)properties["LoginSID"];
			}
		}

		#endregion Properties

		#region Members

		public static void Init()
		{
			// Created with no default query text; the only text is registered for SqlServer 9.0.
			asymmetricKeyPropsSql = new Sql(typeof (AsymmetricKeyPropsTrl), "AsymmetricKeyProps", "List Asymmetric Key Properties");
			asymmetricKeyPropsSql.Add(Query.AsymmetricKeys.AsymmetricKeyProps2005, "SqlServer", "9.0");
		}

		#endregion Members
	}
}
