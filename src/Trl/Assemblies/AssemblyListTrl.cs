/*
 * Lists the assemblies of one database as a filterable tree node, and each row becomes an
 * AssemblyTrl. Init creates the shared statement, tagged for version 9.0. Every constructor
 * attaches that statement with the database name taken from the location's Schema part. Query data
 * is wrapped in a SqlServerListCache, and creation and modification date columns are offered only
 * on servers of major version 9 or higher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data; // IDbConnection
using Quest.FastData; // FastRow
using Quest.Toad.Db; // Sql, PlugHelper
using Quest.Toad.Norlera; // NorleraUserControl
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.LiveCache; // SqlServerListCache
using Quest.Toad.SqlServer.Query; // Assemblies
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{
	/// <summary>
	/// Список назначенных сборок
	/// </summary>
	public sealed class AssemblyListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
	{
		/// <summary>
		/// Null until Init runs; the constructor copies whatever it holds at that time.
		/// </summary>
		internal static Sql assemblyListSql;

		public AssemblyListTrl(string trl, Db.IConnection conn)
			: base(trl, conn)
		{
			Sql = assemblyListSql;
			// The single @DatabaseName parameter comes from the location's Schema part.
			Parameters = new object[1] {
				new SqlParameter("@DatabaseName", Parser.Schema)
			};
		}

		/// <summary>
		/// Название ветви
		/// </summary>
		public override string Name { get { return Common.Strings.GetLocalizedName("Assemblies"); } }

		/// <summary>
		/// Описание списка трэлов
		/// </summary>
		public override string Description
		{
			// With no Schema the base description is used; otherwise Name and Schema fill "{0}
			// {1}", e.g. Assemblies and Sales give "Assemblies Sales".
			get { return Parser.Schema == null ? base.Description : Global.GetString(typeof(AssemblyListTrl), "{0} {1}", Name, Parser.Schema); }
			set { base.Description = value; }
		}

		#region Overrides

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		protected override ITrl CreateTrl(FastRow row)
		{
			// The child location copies this node's parser and sets DatabaseObject to the row's
			// Name column; the string cast throws if that column holds a database null.
			return new AssemblyTrl(new TrlParser(this) {DatabaseObject = (string)row[@"Name"]}.Trl, Connection);
		}

		protected override string FilterString { get { return @"WHERE"; } }

		public List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get
			{
				// A new list is built on every read; below major version 9 it stays empty.
				List<TrlExtraColumn> ret = new List<TrlExtraColumn>();
				if (Connection.Version.Major >= 9)
				{
					ret.Add(new SimpleExtraColumn(Global.GetString(typeof(AssemblyListTrl), "Creation Date"), "obj.create_date", false));
					ret.Add(new SimpleExtraColumn(Global.GetString(typeof(AssemblyListTrl), "Modification Date"), "obj.modify_date", false));
				}
				return ret;
			}
		}

		#endregion

		/// <inheritdoc cref="ITrlImages"/>
		public int ImageIndex { get { return 442; } }
		public int SelectedImageIndex { get { return ImageIndex; } }
		public int StateImageIndex { get { return -1; } }
		public bool InSchema { get { return true; } }
		public string ParentDescription { get { return @"Programmability"; } }
		public string SubFolder { get { return null; } }
		public string HelpTopic { get { return @"Assemblies\Assemblies.htm"; } }
		public string HelpFile { get { return @"TS20.chm"; } }

		public static void Init()
		{
			// Only one text is registered here, tagged 9.0.
			assemblyListSql = new Sql(typeof(AssemblyListTrl), @"ListAssemblies",
				"List Assemblies", Quest.Toad.SqlServer.Query.Assemblies.AssemblyList2005,
				"SqlServer", "9.0");
		}

		public static string GetTrlLocator(Db.IConnection connection, string databaseName)
		{
			// The database name is carried in the location's Schema part, the same part the
			// constructor passes as @DatabaseName.
			return new TrlParser(connection.SchemaTrl)
			{
				Type = "ASSEMBLY",
				Schema = databaseName,
			}.Trl;
		}

		public static AssemblyListTrl GetTrl(Db.IConnection connection, string databaseName)
		{
			string trlLocator = GetTrlLocator(connection, databaseName);
			AssemblyListTrl newTrl = new AssemblyListTrl(trlLocator, connection);

			return newTrl;
		}
	}
}
