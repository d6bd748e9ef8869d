// Stand-in for the host's Trl scheme: maps locations to Trl objects through the plug-in's ImplementTrl.
using System;
using System.Collections.Generic;
using System.Linq;
using Quest.Toad.Db;

namespace Quest.Toad.Trl
{
	public interface ITrlScheme
	{
		ITrl ImplementTrl(string trl, IConnection connection);
		ITrl ImplementTrl(string type, string dbName, string objName, string dbOwnerUnused, string objOwner, IConnection conn);
		string Quote(IConnection conn, string name, bool objectName);
		string Unquote(IConnection conn, string name, bool objectName);
		bool NeedsQuoteInSql(IConnection conn, string name);
		string GetObjectName(ITrl trl, ITrlScheme quotingSchema);
		string GetObjectNameUnquoted(ITrl trl);
		string ResolveTrlName(IConnection conn, ToadObjectType type);
		string ResolveDisplayName(IConnection conn, string type);
		ITrl VersionControlConvertTrl(ITrl trl);
	}

	/// <summary>
	/// Base of a platform's scheme. The host asks it for the Trl of a location; the plug-in's
	/// ImplementTrl picks the class from the location's type. Connections register here so a
	/// location can be resolved to its connection.
	/// </summary>
	public abstract class TrlScheme : ITrlScheme
	{
		public enum ProcedureType { Function = 0, Procedure = 1 }

		private static readonly List<IConnection> connections = new List<IConnection>();
		private static readonly Dictionary<string, TrlScheme> schemes = new Dictionary<string, TrlScheme>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Makes a scheme the handler of a location's platform part.</summary>
		public static void RegisterScheme(string name, TrlScheme scheme)
		{
			lock (schemes) schemes[name] = scheme;
		}

		/// <summary>The scheme that handles locations of the platform part (as ITrlParser.Scheme gives it).</summary>
		public static TrlScheme SchemeHandler(string scheme)
		{
			if (scheme == null) return null;
			lock (schemes)
			{
				TrlScheme s;
				if (schemes.TryGetValue(scheme, out s)) return s;
			}
			lock (connections)
			{
				IConnection c = connections.FirstOrDefault(x => string.Equals(x.Type, scheme, StringComparison.OrdinalIgnoreCase));
				return c == null ? null : c.Scheme;
			}
		}

		/// <summary>Makes a connection known, so locations on it can be resolved.</summary>
		public static void RegisterConnection(IConnection connection)
		{
			lock (connections) if (!connections.Contains(connection)) connections.Add(connection);
		}

		/// <summary>Forgets a connection that closes, and the caches of its locations.</summary>
		public static void UnregisterConnection(IConnection connection)
		{
			lock (connections) if (!connections.Contains(connection)) return;
			Quest.Toad.Cache.LiveCache.InvalidateBelow(connection.TypeTrlPath.TrimEnd('/'), false);
			lock (connections) connections.Remove(connection);
		}

		/// <summary>The registered connection whose locations start the way this one does.</summary>
		public static Connection ResolveConnection(string trl, bool throwIfMissing)
		{
			string baseTrl = new TrlParser(trl).BaseTrl;
			lock (connections)
			{
				Connection c = connections.OfType<Connection>().FirstOrDefault(x => x.TypeTrlPath == baseTrl);
				if (c == null && throwIfMissing) throw new InvalidOperationException("No connection for " + trl);
				return c;
			}
		}

		public static ITrl CreateTrl(string trl, IConnection connection)
		{
			if (connection == null) connection = ResolveConnection(trl, true);
			return connection.Scheme.ImplementTrl(trl, connection);
		}

		/// <summary>The Trl of an object given by its parts, as the connection's scheme builds it.</summary>
		public static ITrl CreateTrl(string type, string dbName, string objName, string dbOwner, string objOwner, IConnection connection)
		{
			return connection.Scheme.ImplementTrl(type, dbName, objName, dbOwner, objOwner, connection);
		}

		public static ITrl CreateTrl(string trl)
		{
			return CreateTrl(trl, null);
		}

		/// <summary>The Trls of one type in a database, as the type's list gives them.</summary>
		public static TrlCollection ListTypes(bool includeSystem, IConnection connection, string type, string database)
		{
			TrlParser parser = new TrlParser(connection.TypeTrl);
			parser.Type = type;
			parser.Schema = database;
			ITrlList list = connection.Scheme.ImplementTrl(parser.Trl, connection) as ITrlList;
			if (list == null) return null;
			TrlCollection all = list.GetTrls();
			if (all == null || includeSystem) return all;
			return new TrlCollection(all.Where(t => !(t is BaseTrl && ((BaseTrl)t).SystemObject)));
		}

		/// <summary>
		/// The lists under a connection's node, as the browser opens them for the database it browses, the connection's (the
		/// one chosen at connect, else the login's default): a list of a database's objects that names no database is opened
		/// for it; the databases list and the server's own lists stay as they are.
		/// </summary>
		public static TrlCollection GetTypeTrls(IConnection connection)
		{
			TrlCollection lists = connection.TypeTrl.GetTrls();
			string database = connection.DefaultSchema;
			if (lists == null || string.IsNullOrEmpty(database)) return lists;
			string databases = connection.Scheme.ResolveTrlName(connection, ToadObjectType.Database);
			return new TrlCollection(lists.Select(list => !string.IsNullOrEmpty(list.Parser.Schema) || list.Parser.Type == databases || !BaseSqlTrl.SchemaIsDatabase(list)
				? list : CreateTrl(new TrlParser(list) { Schema = database }.Trl, connection)));
		}

		/// <summary>The object's name as the scheme quotes it.</summary>
		public static string ObjectName(ITrl trl)
		{
			ITrlScheme scheme = trl.Connection != null ? trl.Connection.Scheme : null;
			return scheme != null ? scheme.GetObjectName(trl, scheme) : trl.Parser.DatabaseObject;
		}

		public abstract ITrl ImplementTrl(string trl, IConnection connection);

		public virtual ITrl ImplementTrl(string type, string dbName, string objName, string dbOwnerUnused, string objOwner, IConnection conn)
		{
			TrlParser parser = new TrlParser(conn.TypeTrl);
			parser.Type = type;
			parser.Schema = dbName;
			parser.DatabaseObject = objName;
			if (objOwner != null) parser.Extra = new string[] { string.Empty, objOwner };
			return ImplementTrl(parser.Trl, conn);
		}

		public virtual string Quote(IConnection conn, string name, bool objectName) { return name; }

		/// <summary>The name as SQL text takes it: quoted when it needs to be.</summary>
		public string GetSqlName(IConnection conn, string name)
		{
			return NeedsQuoteInSql(conn, name) ? Quote(conn, name, true) : name;
		}
		public virtual string Unquote(IConnection conn, string name, bool objectName) { return name; }
		public virtual bool NeedsQuoteInSql(IConnection conn, string name) { return false; }
		public virtual string GetObjectName(ITrl trl, ITrlScheme quotingSchema) { return trl.Parser.DatabaseObject; }
		public virtual string GetObjectNameUnquoted(ITrl trl) { return trl.Parser.DatabaseObject; }
		public virtual string ResolveTrlName(IConnection conn, ToadObjectType type) { return type.ToString().ToUpperInvariant(); }
		public virtual string ResolveDisplayName(IConnection conn, string type) { return type; }
		public virtual ITrl VersionControlConvertTrl(ITrl trl) { return trl; }
		public virtual Quest.Toad.CodeInsight.LanguageDialect CodeInsight(IConnection conn) { return null; }
		public virtual Quest.Toad.ProjectLucy.ProjectLucyAdapter ProjectLucyAdapter { get { return null; } }

		private Quest.Toad.DatabaseBrowser.ColumnListController columnListController;

		/// <summary>Makes the controller that fills the object palette's column list.</summary>
		protected virtual Quest.Toad.DatabaseBrowser.ColumnListController CreateColumnListController() { return null; }

		/// <summary>The scheme's column-list controller, made on first use.</summary>
		public Quest.Toad.DatabaseBrowser.ColumnListController ColumnListController
		{
			get { return columnListController ?? (columnListController = CreateColumnListController()); }
		}

		public virtual string[] GetSpotlightInstallations() { return new string[0]; }
		public virtual string ShowSpotlightSelectorIfNeed(IConnection iconnection, string sDefaultRunnerFullSpec, string sDefaultSpotlightDisplayName, string[] asFullFileSpecSpotlightConsoles, ref string sRunnerCommnandLineCommands) { return sDefaultRunnerFullSpec; }
		public virtual string GetSpotlightConnectString(Connection connection) { return null; }
		public virtual string SpotlightProductId { get { return null; } }
		public virtual string SpotlightUrl { get { return null; } }
	}
}
