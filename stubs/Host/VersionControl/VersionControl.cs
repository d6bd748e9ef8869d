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
		public abstract bool GetVCSupported(ITrl trl);
		public abstract ArrayList GetVCTypes();
	}
}
