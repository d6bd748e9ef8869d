/*
 * Describes one database file in a file list, holding where the file was found, where it should go
 * and whether it exists. The constructor records the file's reported path and its location flags.
 * SetPath replaces the location with one the user picked and marks the file as manually selected.
 * FilePath, NewFileName and FileExists derive their results from these stored values, and the file
 * whose ID is 1 is treated as the primary file.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;

namespace Quest.Toad.SqlServer.Doe.Databases.DatabaseAttachAndDetach
{
    public sealed class DatabaseChildFilesProperties
    {      
    	private Quest.Toad.Db.IConnection _connection;
        
        private string
            _selectPath;

        private string
            _origNameFile;

        private string
            _newNameFile;

        private string
            _currentFilePath;

        private string
            _filePath;

        private bool
            _fileManuallySelected;

        private EnumDatabaseFileType
            _fileType;

        private string
            _message;

        private bool
            _selected;

        private int
            _fileID = -1;

        private int
            _fileOriginal = -1;

        private int
            _fileOnTarget = -1;

        // Ctor #1
        public DatabaseChildFilesProperties(string origNameFile, 
                                            string filePath, 
                                            EnumDatabaseFileType fileType, 
                                            string message, 
                                            int fileID, 
                                            int fileOriginal, 
                                            int fileOnTarget, 
                                            string primaryDatabaseFilePath,
                                            Quest.Toad.Db.IConnection connection)
        {
            _connection = connection;
            _selectPath = string.Empty;
            // The name is the part after the last backslash, so C:\Data\Sales.mdf gives Sales.mdf;
            // a path without a backslash gives -1 + 1 = 0 and keeps the whole string.
            _origNameFile = filePath.Substring(filePath.LastIndexOf("\\") + 1);
            _filePath = filePath;
            _fileType = fileType;
            _fileID = fileID;
            _fileOriginal = fileOriginal;
            _fileOnTarget = fileOnTarget;
            _message = message;
            _selected = true;
            // Starts from the primary file's path, so FilePath places non-original files beside it
            // until SetPath changes the directory.
            _currentFilePath = primaryDatabaseFilePath;
        }

        // Method: SetPath
        public void SetPath(string newPath)
        {
            // The directory keeps its trailing backslash so FilePath can append the file name
            // directly; D:\New\Log.ldf gives D:\New\ and Log.ldf.
            _currentFilePath = newPath.Substring(0, newPath.LastIndexOf("\\") + 1);
            _newNameFile = newPath.Substring(newPath.LastIndexOf("\\") + 1);
            _filePath = newPath;
            _fileManuallySelected = true;
        }

        public string OriginalFileName
        {
            get { return _origNameFile; }
        }

        public string NewFileName
        {
            get
            {
                // Falls back to the name taken from the constructor's path until SetPath supplies
                // a new one.
                if (!string.IsNullOrEmpty(_newNameFile))
                {
                    return _newNameFile;
                }
                return OriginalFileName;
            }
        }

        public string FilePath
        {
            get
            {
                // The primary file and any file whose original flag is not 1 are rebuilt from the
                // current directory plus the name; only an original file returns its stored path,
                // which SetPath also overwrites.
                if (IsPrimaryFile)
                {
                    return _currentFilePath + NewFileName;
                }
                if(_fileOriginal == 1)
                {
                    return _filePath;
                }
                return _currentFilePath + NewFileName;
            }
        }

        public bool FileExists
        {
            // Any nonzero flag counts, so a -1 flag also reports the file as existing; a manual
            // selection counts whatever the flags are.
            get { return ( ( _fileOnTarget != 0 ) || ( _fileOriginal != 0 ) || _fileManuallySelected ) ? true : false; }
        }

        public EnumDatabaseFileType FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }
         
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public int FileID
        {
            get { return _fileID; }
            set { _fileID = value; }
        }

        public bool IsPrimaryFile
        {
            // True only for FileID 1; the default of -1 and every other ID return false.
            get { return ( _fileID != 1 ) ? false : true; }
        }
    }
}
