/*
 * Lists the asymmetric keys of one database. The constructor takes the shared query from the
 * static field that Init fills, and binds @DatabaseName from the locator's Schema part, which
 * holds the database name. The base class runs the query with the filter appended and wraps the
 * result in a SqlServerListCache. CreateTrl then turns each row into a child AsymmetricKeyTrl.
 * GetAsymmetricKeyListTrl builds the locator this constructor expects.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.AsymmetricKeys
{
	/// <summary>
	/// Lists the asymmetric keys of one database under the Security folder of the tree.
	/// </summary>
	public sealed class AsymmetricKeyListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        #region Data

        /// <summary>
        /// Shared by every instance and set by Init, so Init has to run before an instance is built
        /// for the list to have a query.
        /// </summary>
        internal static Sql asymmetricKeyListSql;

        #endregion Data

        #region Contructors

		public AsymmetricKeyListTrl(string trl, IConnection conn) : base(trl, conn)
		{
            Sql = asymmetricKeyListSql;
			// For example, a locator built by GetAsymmetricKeyListTrl(conn, "Sales") binds
			// @DatabaseName to "Sales".
			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
		}

		#endregion Constructors

        #region Properties

		public override string Name
		{
			get
			{
				return Strings.GetLocalizedName("Asymmetric Keys");
			}
		}
       
		public override string Description
		{
			get
			{
				// Without a database name in the locator, the base description is used.
				if (Parser.Schema == null)
					return base.Description;
				// Joins the localized Name and the database name through the "{0} {1}" format.
				return Global.GetString(typeof(AsymmetricKeyListTrl), "{0} {1}", Name, Parser.Schema);
			}

			set
			{
				base.Description = value;
			}
		}

		#endregion Properties

		#region Methods

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		protected override ITrl CreateTrl(FastRow row)
		{
			// Each child locator copies this list's locator and adds the key name from the Name
			// column.
			return new AsymmetricKeyTrl(new TrlParser(this) { DatabaseObject = (string)row["Name"] }.Trl, Connection);
		}

		/// <summary>
		/// The filter clause begins with WHERE, so the list query must have no WHERE clause of its
		/// own.
		/// </summary>
		protected override string FilterString
		{
			get { return "WHERE"; }
		}

		#endregion Methods

        #region DOE compatibility methods

        public static void Init()
        {
            // Only a SqlServer text for version 9.0 and up is registered.
            asymmetricKeyListSql = new Sql(typeof(AsymmetricKeyListTrl), "ListAsymmetricKeys", "List Asymmetric Keys", Query.AsymmetricKeys.AsymmetricKeyList2005, "SqlServer", "9.0");
        }

        public static AsymmetricKeyListTrl GetAsymmetricKeyListTrl(IConnection connection, string databaseName)
        {
            // Sets type ASYMMETRICKEY and puts the database name in Schema, the part the
            // constructor and Description read.
            return new AsymmetricKeyListTrl(new TrlParser(connection.TypeTrl) { Type = "ASYMMETRICKEY", Schema = databaseName }.Trl, connection);
        }

        public int ImageIndex
        {
            // The selected state uses the same image.
            get { return 438; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        public bool InSchema
        {
            get { return true; }
        }

        public string ParentDescription
        {
            // Puts the list under the Security folder of its database.
            get { return "Security"; }
        }

        public string SubFolder
        {
            get { return null; }
        }
        #endregion
		

        #region ITrlHelpTopic Members

        public string HelpTopic
        {
            get { return "Asymmetric_Keys\\Asymmetric_Keys.htm"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        #endregion
    }
}
