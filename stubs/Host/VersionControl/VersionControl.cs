// Stand-in for the host's version-control extension point of a connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.VersionControl
{
	/// <summary>What version control asks of a platform: object scripts, modification stamps, supported types.</summary>
	public interface IVersionControlExtension
	{
		IConnection Connection { get; }
		IDictionary<ITrl, string> GetScripts(IList<ITrl> trls);
		IDictionary<ITrl, DateTime?> GetLastModificationStamps(ITrl scopeTrl);
		VersionControlSyncScript GenerateSyncScript(IDictionary<ITrl, string> modifiedObjects);
		XmlDocument GetVCFileFormatXml();
		bool GetVCSupported(ITrl trl);
		ArrayList GetVCTypes();
	}

	/// <summary>A script that brings the database in line with version-controlled objects.</summary>
	public class VersionControlSyncScript
	{
		public VersionControlSyncScript(string script) { Script = script; }
		public string Script { get; private set; }
	}

	/// <summary>Base of a platform's version-control extension, bound to one connection.</summary>
	public abstract class BaseVersionControlExtension : IVersionControlExtension
	{
		protected BaseVersionControlExtension(IConnection connection) { Connection = connection; }

		public IConnection Connection { get; private set; }
		public TrlScheme Scheme { get { return Connection.Scheme; } }

		public abstract IDictionary<ITrl, string> GetScripts(IList<ITrl> trls);
		public abstract IDictionary<ITrl, DateTime?> GetLastModificationStamps(ITrl scopeTrl);
		public abstract VersionControlSyncScript GenerateSyncScript(IDictionary<ITrl, string> modifiedObjects);
		public abstract XmlDocument GetVCFileFormatXml();

		/// <summary>Whether the object can be put under version control; by default any object with a name.</summary>
		public virtual bool GetVCSupported(ITrl trl) { return trl != null && !string.IsNullOrEmpty(trl.Parser.DatabaseObject); }

		/// <summary>The object types (and their change / create entries) version control offers.</summary>
		public virtual ArrayList GetVCTypes() { return new ArrayList(); }

		/// <summary>Adds the type's change and create entries ("TYPE.CHANGE", "TYPE.CREATE").</summary>
		protected void AppendChangeAndCreateItems(string type, ArrayList types)
		{
			types.Add(type + ".CHANGE");
			types.Add(type + ".CREATE");
		}

		/// <summary>Adds the file-name parts every platform offers (the object type) to the items of a file format document.</summary>
		protected void AppendVCFileFormatGlobalItems(XmlDocument doc)
		{
			XmlNode items = doc.DocumentElement;
			if (items == null) return;
			XmlNode item = items.AppendChild(doc.CreateElement("item"));
			item.Attributes.Append(doc.CreateAttribute("id")).Value = items.ChildNodes.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
			item.Attributes.Append(doc.CreateAttribute("display")).Value = Quest.Toad.Util.Global.GetString(typeof(BaseVersionControlExtension), "Object Type");
			item.Attributes.Append(doc.CreateAttribute("property")).Value = "Type";
		}

		/// <summary>Adds the type as one entry.</summary>
		protected void AppendSingleItem(string type, ArrayList types)
		{
			types.Add(type);
		}
	}
}
