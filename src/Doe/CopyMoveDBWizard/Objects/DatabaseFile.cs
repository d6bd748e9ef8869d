using System;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
	/// <summary>
	/// One physical file of a database: its full path on the server and its kind.
	/// </summary>
	internal sealed class DatabaseFile
	{
		public DatabaseFile(string path, FileType fileType)
		{
			m_path = path;
			m_fileType = fileType;
		}
		private string m_path;
		public string Path
		{
			get
			{
				return m_path;
			}
		}
		private FileType m_fileType;
		public FileType FileType
		{
			get
			{
				return m_fileType;
			}
		}
	}
}
