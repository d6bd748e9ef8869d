/*
 * Holds one filegroup's check state, its name and its list of files. All three properties are
 * hidden from the property grid.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
    public sealed class FileGroupProperties
    {
        private EnumCheckEditValue _use;
        private String _fileGroupName;
        private List<FileStruct> _listFiles;

        
        /// <summary>
        /// Create an instance of FileGroupProperties class.
        /// </summary>
        public FileGroupProperties()
        {
            // The defaults mean a new instance is unchecked, has an empty name and has a non-null
            // empty file list.
            _use = EnumCheckEditValue.Unchecked;
            _fileGroupName = String.Empty;
            _listFiles = new List<FileStruct>();
        }

        #region Properties
        [Browsable(false)]
        public EnumCheckEditValue Use
        {
            get
            {
                return _use;
            }
            set
            {
                _use = value;
            }
        }

        [Browsable(false)]
        public String FileGroupName
        {
            get
            {
                return _fileGroupName;
            }
            set
            {
                _fileGroupName = value;
            }
        }

        /// <summary>
        /// The getter returns the live list, so callers can add files in place. The setter replaces
        /// the reference and accepts null.
        /// </summary>
        [Browsable(false)]
        public List<FileStruct> ListFiles
    	{
            get { return _listFiles; }
            set { _listFiles = value; }
    	}

        #endregion
        
    }
}
