/*
 * Supplies the SQL Server side of version control. Object scripts come from SchemaModelEngine with
 * line endings normalised to CRLF, and modification stamps come from a catalog query run per
 * database on one shared connection. The file-format XML is built once and cached. Support checks
 * decide which object kinds and Trl classes can be versioned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Broker;
using Microsoft.SqlServer.Management.Sdk.Sfc;

using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.SchemaModel;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer
{
	class SqlServerVersionControlExtension : VersionControl.BaseVersionControlExtension
	{
		/// <summary>
		/// Set on the first GetVCFileFormatXml call; after that every call returns this same
		/// document.
		/// </summary>
		private System.Xml.XmlDocument _vcFileFormatXml;

		public SqlServerVersionControlExtension(IConnection connection)
			: base(connection)
		{
		}

		public override IDictionary<ITrl, string> GetScripts(IList<ITrl> trls)
		{
			// Only the schema-model call is timed, and the duration goes to debug output, not to
			// callers.
			DateTime now = DateTime.Now;
			IDictionary<ITrl, string> result = SchemaModelEngine.Instance.GetScripts(trls);
			TimeSpan duration = DateTime.Now - now;
			System.Diagnostics.Debug.Print(string.Format("240 GetScripts {0} items: {1}", trls.Count, duration));

			// save memory, eliminate double \r's
			foreach (ITrl trl in new List<ITrl>(result.Keys))
			{
				// Keys were copied to a list first, because writing result[trl] while enumerating
				// result.Keys may invalidate the enumeration.
				string script = result[trl];
				if (script != null)
				{
					// Collapsing CRLF to LF before expanding every LF keeps existing pairs from
					// becoming CR CR LF; e.g. "a\r\nb\nc" becomes "a\r\nb\r\nc".
					script = script.Replace("\r\n", "\n").Replace("\n", "\r\n");
					result[trl] = script;
				}
			}

			return result;
		}

		/// <summary>
		/// One connection without a transaction serves every database; a null scope walks the whole
		/// database list, and the connection is released in finally even when a query throws.
		/// </summary>
		public override IDictionary<ITrl, DateTime?> GetLastModificationStamps(ITrl scopeTrl)
		{
			Dictionary<ITrl, DateTime?> result = new Dictionary<ITrl, DateTime?>();

			IDbConnection conn = Connection.DbWithoutTransaction();
			try
			{
				if (scopeTrl == null)
				{
					var list = Trl.Databases.DatabaseListTrl.GetDatabaseListTrl(Connection);
					foreach (Trl.Databases.DatabaseTrl trl in list.GetTrls())
					{
						GetLastModificationStampsInternal(trl, result, conn);
					}
				}
				else
				{
					GetLastModificationStampsInternal(scopeTrl, result, conn);
				}
			}
			finally
			{
				Connection.Release(conn);
			}

			return result;
		}

		/// <summary>
		/// Adds to the shared result dictionary rather than returning one. Databases that are not
		/// Normal or are system databases contribute nothing.
		/// </summary>
		private void GetLastModificationStampsInternal(ITrl scopeTrl, Dictionary<ITrl, DateTime?> result, IDbConnection conn)
		{
            var dbTrl = scopeTrl as Trl.Databases.DatabaseTrl;
			if (dbTrl != null)
			{
				if (dbTrl.Status != Common.DatabaseStatus.Normal || dbTrl.SystemObject)
				{
					return;
				}
			}

			IDbCommand command = conn.CreateCommand();
			string unionTriggers;
			// The query lists user objects other than check, foreign-key, primary-key and unique
			// constraints, and only those with no parent object. User-defined types have no modify
			// date in sys.types, so they get NULL.
			if (Connection.Version.Major >= 9)
			{
				// server version > SQL Server 2000
				unionTriggers = @"
SELECT o.type, schema_name(o.schema_id) as [schema_name], o.name, o.modify_date
FROM sys.objects o
WHERE o.is_ms_shipped = 0
    AND o.type NOT IN ('C', 'F', 'PK', 'UQ')
    AND o.parent_object_id = 0

UNION ALL   
SELECT 'UDDT' AS type, schema_name(t.schema_id) as [schema_name], t.name, NULL AS modify_date
FROM sys.types t
WHERE t.is_user_defined = 1
";
                // sys.sequences exists only from major version 11, so sequences are added only
                // there.
                if(Connection.Version.Major >= 11)
				{
					unionTriggers += @"
UNION ALL
SELECT 'SEQUENCE' AS type, schema_name(schema_id) AS [schema_name], name, modify_date
FROM sys.sequences
WHERE is_ms_shipped = 0
";
				}
			}
			else
			{
				// server version == SQL Server 2000
				throw new NotImplementedException("Not implemented for DB version " + Connection.Version.ToString());
			}


			// Wrapping the union in a derived table lets a single WHERE on t.schema_name be
			// appended for a schema scope.
			command.CommandText = string.Format(@"
SELECT type, schema_name, name, modify_date
FROM
(
{0}
) t
", unionTriggers);
			// A DATABASE scope switches the connection, and conn.Database then names every object.
			// A SCHEMA scope switches it to the schema's database and adds an @schema filter. Any
			// other scope runs unfiltered against the current database.
			if (scopeTrl != null)
			{
				switch (scopeTrl.Parser.Type)
				{
					case "DATABASE":
						conn.ChangeDatabase(scopeTrl.Name);
						break;

					case "SCHEMA":
						conn.ChangeDatabase(scopeTrl.Parser.Schema);
						command.CommandText += "\r\nWHERE t.schema_name = @schema";
						command.Parameters.Add(new SqlParameter("@schema", scopeTrl.Name));
						break;
				}
			}

			using (IDataReader reader = command.ExecuteReader())
			{
                // Ordinals are resolved once, so each row is read by index.
                var ordType = reader.GetOrdinal("type");
                var ordSchema = reader.GetOrdinal("schema_name");
                var ordName = reader.GetOrdinal("name");
                var ordModifyDate = reader.GetOrdinal("modify_date");

				while (reader.Read())
				{
					// Each row has its own try, so a failed Trl lookup or a duplicate key is
					// reported to NotificationManager and the remaining rows are still read.
					try
					{
						var objType = reader.GetString(ordType);
                        var schemaName = reader.GetString(ordSchema);
                        var objectName = reader.GetString(ordName);
						// A NULL modify_date, as on every UDDT row, is stored as a null stamp
						// rather than skipped.
						DateTime? modifyDate = reader.IsDBNull(ordModifyDate)
						                       	? (DateTime?) null
						                       	: reader.GetDateTime(ordModifyDate);

						ITrl trl;
						// sys.objects.type is char(2), so one-letter codes come back padded; e.g.
						// "U " trims to "U".
						switch (objType.TrimEnd())
						{
							case "U":
								trl = Trl.Tables.TableTrl.GetTableTrl(Connection, conn.Database, schemaName, objectName);
								break;

							case "V":
								trl = Trl.Views.ViewTrl.GetViewTrl(Connection, conn.Database, schemaName, objectName);
								break;

							case "P":
								trl = Trl.StoredProcs.StoredProcTrl.GetTrl(Connection, conn.Database, schemaName, objectName);
								break;

							case "FN":
							case "TF":
							case "IF":
								trl = Trl.Udfs.UdfTrl.GetTrl(Connection, conn.Database, schemaName, objectName);
								break;

							// TR rows add no stamp.
							case "TR":
								continue;

							case "D":
								trl = Trl.Defaults.DefaultTrl.GetDefaultTrl(Connection, conn.Database, schemaName, objectName);
								break;

							case "R":
								trl = Trl.Rules.RuleTrl.GetRuleTrl(Connection, conn.Database, schemaName, objectName);
								break;

							case "UDDT":
								trl = Trl.Uddts.UddtTrl.GetUddtTrl(Connection, conn.Database, schemaName, objectName);
								break;

							case "SEQUENCE":
							    trl = Trl.Sequences.SequenceTrl.GetSequenceTrl(Connection, conn.Database, schemaName, objectName);
							    break;

							default:
								// skip over something we don't care about
								continue;
						}

						// Add throws on a key already present, for example when two scopes yield
						// the same object; the catch below handles that.
						result.Add(trl, modifyDate);
					}
					catch(Exception e)
					{
						NotificationManager.PreProcessException(e);
					}
				}
			}
		}

		/// <summary>
		/// Sync scripts are not offered for this server type; any call throws.
		/// </summary>
		public override VersionControl.VersionControlSyncScript GenerateSyncScript(IDictionary<ITrl, string> modifiedObjects)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Builds an items root holding three entries: id 0 for schema, id 1 for the Extra property
		/// and id 2 for object name. Global items follow, and a default pattern is set last, then
		/// the document is cached.
		/// </summary>
		public override System.Xml.XmlDocument GetVCFileFormatXml()
		{
			if (_vcFileFormatXml != null)
			{
				return _vcFileFormatXml;
			}

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlNode items = doc.AppendChild(doc.CreateElement("items"));

			System.Xml.XmlNode item1a = items.AppendChild(doc.CreateElement("item"));
			item1a.Attributes.Append(doc.CreateAttribute("id")).Value = "0";
			item1a.Attributes.Append(doc.CreateAttribute("display")).Value = Connection.Scheme.ResolveDisplayName(Connection, Scheme.ResolveTrlName(Connection, Db.ToadObjectType.Schema));
			item1a.Attributes.Append(doc.CreateAttribute("property")).Value = "Schema";

			string otherOption;
			System.Xml.XmlNode item2 = items.AppendChild(doc.CreateElement("item"));
			item2.Attributes.Append(doc.CreateAttribute("id")).Value = "1";
			// Major version 9 and later label the Extra item with the Category display name. Older
			// versions use the DbObjectToCollection name. Either label also becomes the middle
			// placeholder of the default pattern.
			if (Connection.Version.Major >= 9)
			{
				string display = Scheme.ResolveDisplayName(Connection, Scheme.ResolveTrlName(Connection, Db.ToadObjectType.Category));
				item2.Attributes.Append(doc.CreateAttribute("display")).Value = display;
				otherOption = Scheme.Quote(Connection, "{" + display + "}", true);
			}
			else
			{
				string display = Scheme.ResolveDisplayName(Connection, Scheme.ResolveTrlName(Connection, Db.ToadObjectType.DbObjectToCollection));
				item2.Attributes.Append(doc.CreateAttribute("display")).Value = display;
				otherOption = Scheme.Quote(Connection, "{" + display + "}", true);
			}
			item2.Attributes.Append(doc.CreateAttribute("property")).Value = "Extra";
			item2.Attributes.Append(doc.CreateAttribute("index")).Value = "1";

			System.Xml.XmlNode item3 = items.AppendChild(doc.CreateElement("item"));
			item3.Attributes.Append(doc.CreateAttribute("id")).Value = "2";
			item3.Attributes.Append(doc.CreateAttribute("display")).Value = Global.GetString(typeof(SqlServerConnection), "Object Name");
			item3.Attributes.Append(doc.CreateAttribute("property")).Value = "DatabaseObject";

			// add the global (standard) options
			AppendVCFileFormatGlobalItems(doc);

			// The default is three quoted placeholders joined by dots, in the order schema, Extra
			// item, object name.
			items.Attributes.Append(doc.CreateAttribute("default")).Value = Scheme.Quote(
				Connection,
				"{" + Scheme.ResolveDisplayName(Connection, Scheme.ResolveTrlName(Connection, Db.ToadObjectType.Schema)) + "}", true)
				+ "." + otherOption + "." + Scheme.Quote(Connection, "{" + Global.GetString(typeof(SqlServerConnection), "Object Name") + "}", true);

			_vcFileFormatXml = doc;

			return _vcFileFormatXml;
		}

		/// <summary>
		/// System objects are refused first. For a known type, only its single-object or list Trl
		/// class is accepted, and any other class of that type returns false instead of reaching
		/// the base. Null or unrecognised types defer to the base.
		/// </summary>
		public override bool GetVCSupported(ITrl trl)
		{
			if (trl != null)
			{
				var objectTrl = trl as ObjectTrl;
				if (objectTrl != null && objectTrl.SystemObject)
				{
					return false;
				}

				switch (trl.Parser.Type)
				{
					case "DEFAULT":
						return trl is Trl.Defaults.DefaultTrl || trl is Trl.Defaults.DefaultListTrl;

					case "TABLE":
						return trl is Trl.Tables.TableTrl || trl is Trl.Tables.TableListTrl;

					case "UDDT":
						return trl is Trl.Uddts.UddtTrl || trl is Trl.Uddts.UddtListTrl;

					case "VIEW":
						return trl is Trl.Views.ViewTrl || trl is Trl.Views.ViewListTrl;

					case "UDF":
						return trl is Trl.Udfs.UdfListTrl || trl is Trl.Udfs.UdfTrl;

					case "STOREDPROC":
						return trl is Trl.StoredProcs.StoredProcListTrl || trl is Trl.StoredProcs.StoredProcTrl;

					case "TRIGGER":
						// Triggers qualify only as a DMLTriggersTrl that also implements
						// ITrlSource; there is no list form here.
						return trl is Trl.Triggers.DMLTriggersTrl
						       && trl is ITrlSource;

					case "RULE":
						return trl is Trl.Rules.RuleListTrl || trl is Trl.Rules.RuleTrl;

					case "SEQUENCE":
						return trl is Trl.Sequences.SequenceListTrl || trl is Trl.Sequences.SequenceTrl;
				}
			}

			return base.GetVCSupported(trl);
		}
	
		/// <summary>
		/// Extends the base list. TRIGGER is added through AppendSingleItem, and every other type
		/// here through AppendChangeAndCreateItems.
		/// </summary>
		public override ArrayList GetVCTypes()
		{
			ArrayList types = base.GetVCTypes();

			AppendChangeAndCreateItems("DATABASE", types);
			AppendChangeAndCreateItems("TABLE", types);
			AppendChangeAndCreateItems("VIEW", types);
			AppendSingleItem("TRIGGER", types);
			AppendChangeAndCreateItems("STOREDPROC", types);
			AppendChangeAndCreateItems("UDF", types);
			AppendChangeAndCreateItems("UDDT", types);
			AppendChangeAndCreateItems("DEFAULT", types);
			AppendChangeAndCreateItems("RULE", types);
			AppendChangeAndCreateItems("SEQUENCE", types);

			return types;
		}
	}
}
