/*
 * Holds editable file-location data for the copy/move database wizard: a local and shared path per
 * database, and a per-file record of source and target names and directories. Paths stored through
 * the setters are trimmed, so surrounding whitespace from typed input is not kept.
 */
namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
    using System;
    using System.IO;
    using System.Diagnostics;

    #region File Location...
    /// <summary>
    /// Pairs a database name with its local path; only the shared path can change after
    /// construction.
    /// </summary>
    internal sealed class FileLocation
    {
        string m_databaseName;
        string m_localPath;
        string m_sharedPath = String.Empty;

        public FileLocation( string databaseName, string localPath )
        {
            m_databaseName = databaseName;
            m_localPath = localPath;
        }

        public string DatabaseName
        {
            get { return m_databaseName; }
        }

        public string LocalPath
        {
            get { return m_localPath; }
        }

        public string SharedPath
        {
            get
            {
                return m_sharedPath;
            }
            set
            {
                m_sharedPath = value.Trim( );
            }
        }
    }
    #endregion

    #region DatabaseFileWrapper...
    /// <summary>
    /// Wraps a DatabaseFile with editable target settings; the source location is split once at
    /// construction, and the target name starts equal to the source name.
    /// </summary>
    internal sealed class DatabaseFileWrapper
    {
        FileType m_type;
        string m_targetFileName;
        string m_sourceFileName;
        string m_groupName;
        string m_sourcePath;
        string m_targetPath = String.Empty;
        string m_sharedPath = String.Empty;

        public DatabaseFileWrapper( DatabaseFile file )
        {
            m_type = file.FileType;
            // GetDirectoryName and GetFileName split the full path, so C:\Data\db.mdf gives
            // C:\Data and db.mdf; both parts are trimmed.
            m_sourcePath = Path.GetDirectoryName( file.Path ).Trim( );
            m_sourceFileName = Path.GetFileName( file.Path ).Trim( );

            m_targetFileName = m_sourceFileName;
            m_groupName = String.Empty;
            m_targetPath = String.Empty;
        }

        public FileType FileType
        {
            get { return m_type; }
        }

        public string FileName
        {
            get { return m_sourceFileName; }
            set { m_sourceFileName = value; }
        }

        public string TargetFileName
        {
            get { return m_targetFileName; }
            set { m_targetFileName = value; }
        }

        public string FileGroupName
        {
            get { return m_groupName; }
        }

        public string SourceFilePath
        {
            get { return m_sourcePath; }
        }

        public string TargetFilePath
        {
            get
            {
                // The field starts as String.Empty and the setter stores a trimmed string, so it
                // is not expected to hold null here.
                Debug.Assert( m_targetPath != null );

                return m_targetPath;
            }
            set
            {
                m_targetPath = value.Trim( );
            }
        }

        public string SharedFilePath
        {
            get
            {
                return m_sharedPath;
            }
            set
            {
                m_sharedPath = value.Trim( );
            }
        }
    }
    #endregion
}
