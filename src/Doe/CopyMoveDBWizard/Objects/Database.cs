/*
 * Holds one database for the copy/move wizard: name, id, status and a file list created on first
 * access. IsSystem trims the name and compares it in lower case with master, msdb, tempdb and
 * model. IsOnline is true only for the status "online" in any letter case. The ID is set only
 * through the two-argument constructor.
 */
using System;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
	internal sealed class Database
	{
		public Database()
		{}
		public Database(string name, int id)
		{
			m_name = name;
			m_id = id;
		}
		private string m_name;
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}
		private int m_id;
		public int ID
		{
			get
			{
				return m_id;
			}
		}
		private List<DatabaseFile> m_files;
		public List<DatabaseFile> DatabaseFiles
		{
			get
			{
				if (m_files == null)
				{
					m_files = new List<DatabaseFile>();
				}
				return m_files;
			}
		}
		private string m_status = string.Empty;
		public string Status
		{
			get
			{
				return m_status;
			}
			set
			{
				m_status = value;
			}
		}
		public bool IsSystem
		{
			get
			{
				string name = m_name.ToLower().Trim();
				return name == "master" || name == "msdb" || name == "tempdb" || name == "model";
			}
		}
		public bool IsOnline
		{
			get
			{
				return m_status.ToLower() == "online";
			}
		}
	}
}
