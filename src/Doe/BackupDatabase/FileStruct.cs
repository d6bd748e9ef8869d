/*
 * Holds one database file's logical name, physical path and file type, plus a Use flag, as a
 * mutable record whose properties read and write the fields directly.
 */
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
	public class FileStruct
	{
		private bool _use;
		private string _logicalName;
		private string _physicalName;
		private EnumDatabaseFileType _typeFile;

		public FileStruct(string logicalName, string physicalName, EnumDatabaseFileType typeFile)
		{
			_use = false;
			_logicalName = logicalName;
			_physicalName = physicalName;
			_typeFile = typeFile;
		}

		/// <summary>
		/// Defaults TypeFile to Data and Use to false, so a log file needs the constructor that
		/// takes an EnumDatabaseFileType or a later TypeFile assignment.
		/// </summary>
		public FileStruct(string logicalName, string physicalName)
		{
			_use = false;
			_logicalName = logicalName;
			_physicalName = physicalName;
			_typeFile = EnumDatabaseFileType.Data;
		}

		/// <summary>
		/// Only this constructor sets Use at creation; the others start it false.
		/// </summary>
		public FileStruct(bool use, string logicalName, string physicalName)
		{
			_use = use;
			_logicalName = logicalName;
			_physicalName = physicalName;
			_typeFile = EnumDatabaseFileType.Data;
		}

		public bool Use
		{
			get { return _use; }
			set { _use = value; }
		}

		public string LogicalName
		{
			get { return _logicalName; }
			set { _logicalName = value; }
		}

		public string PhysicalName
		{
			get { return _physicalName; }
			set { _physicalName = value; }
		}

		public EnumDatabaseFileType TypeFile
		{
			get { return _typeFile; }
			set { _typeFile = value; }
		}
	}
}
