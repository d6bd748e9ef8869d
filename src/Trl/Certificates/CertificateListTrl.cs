/*
 * Lists the certificates of one database and creates a CertificateTrl for each result row. The
 * constructor copies the static query that Init registers for SqlServer 9.0, so Init must run
 * first. The constructor passes the path's Schema part as @DatabaseName. GetCertificateListTrl
 * builds such a list from a connection and a database name, and the remaining members supply
 * image, help and folder metadata.
 */
using System;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Trl.Certificates;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Certificates
{
	public sealed class CertificateListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
	{
		internal static Sql certificateListSql;

		public CertificateListTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = certificateListSql;

			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
		}

		public override string Name
		{
			get { return Toad.SqlServer.Common.Strings.GetLocalizedName("Certificates"); }
		}

		public override string Description
		{
			get
			{
				// Without a database name the base description is kept; otherwise it is the
				// localized name followed by the database name.
				return Parser.Schema == null
					? base.Description
					: Global.GetString(typeof(CertificateListTrl), "{0} {1}", Name, Parser.Schema);
			}
			set
			{
				base.Description = value;
			}
		}

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		protected override ITrl CreateTrl(FastRow row)
		{
			// The child path is this list's path with the row's Name as its object part.
			TrlParser parser = new TrlParser(this) { DatabaseObject = (string)row["Name"] };
			return new CertificateTrl(parser.Trl, Connection);
		}

		protected override string FilterString
		{
			get { return "WHERE"; }
		}

		public static void Init()
		{
			certificateListSql = new Sql(typeof(CertificateListTrl), "ListCertificates", "List Certificates", Query.Certificates.CertificateList2005, "SqlServer", "9.0");
		}

		public static CertificateListTrl GetCertificateListTrl(IConnection connection, string databaseName)
		{
			// Path: the connection's type path with type CERTIFICATE and the database as schema.
			return new CertificateListTrl(new TrlParser(connection.TypeTrl) { Type = "CERTIFICATE", Schema = databaseName }.Trl, connection);
		}

		#region ITrlImages Members
		public int ImageIndex
		{
			get { return (int)SqlServerImageListIndex.CERTIFICATE; }
		}

		public int SelectedImageIndex
		{
			get { return ImageIndex; }
		}

		public int StateImageIndex
		{
			// -1 means no state image.
			get { return -1; }
		}
		#endregion

		#region ITrlType Members

		public bool InSchema
		{
			get { return true; }
		}
		#endregion

		#region ITrlDescriptorClasses Members

		public string ParentDescription
		{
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
			get { return @"Certificates\Certificates.htm"; }
		}

		public string HelpFile
		{
			get { return "TS20.chm"; }
		}

		#endregion
	}
}
