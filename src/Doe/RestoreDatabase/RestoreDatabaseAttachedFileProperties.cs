/*
 * Reads one attached-file row of a restore source into fields that are only exposed for reading;
 * number and size are read as integers, with 0 passed as ReadIntField's last argument. Restore and
 * RestoreAsLocation are the only settable values: Restore starts off, and the target path starts
 * equal to the file's original location.
 */
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// A simple class for put information about attached file to be presented in grid
    /// </summary>
    public class RestoreDatabaseAttachedFileProperties
    {
        private int m_fileNumber;
        private string m_defaultLocation;
        private int m_fileSize;
        private string m_fileDate;

        /// <summary>
        /// Off by default, so no file is marked for restore until this is set to true.
        /// </summary>
        private bool m_restore = false;
        private string m_restoreAsLocation;
        public RestoreDatabaseAttachedFileProperties(FastRow row)
	    {
            m_fileNumber = DoeUtils.ReadIntField(row, "FileNumber", 0);
            m_defaultLocation = DoeUtils.ReadSqlStringField(row, "AttachedFileName");
            m_fileSize = DoeUtils.ReadIntField(row, "Size", 0);
            m_fileDate = DoeUtils.ReadSqlStringField(row, "FileDate");
            // Starts the target path at the original location, so a row whose path is never edited
            // points back to where the file was.
            m_restoreAsLocation = m_defaultLocation;
	    }


        public int FileNumber
        {
            get { return m_fileNumber; }
        }

        public string DefaultLocation
        {
            get { return m_defaultLocation; }
        }

        public int FileSize
        {
            get { return m_fileSize; }
        }

        public string FileDate
        {
            get { return m_fileDate; }
        }

        public bool Restore
        {
            get { return m_restore; }
            set { m_restore = value; }
        }

        public string RestoreAsLocation
        {
            get { return m_restoreAsLocation; }
            set { m_restoreAsLocation = value; }
        }


        
    }
}
