/*
 * Wraps a Database for the copy/move wizard, holding the chosen action, an optional target name
 * and a list of file wrappers. Copy and Move are mutually exclusive flags, and the Action string
 * property reads and writes them through localized labels. Any other text written to Action is
 * kept as an error message and shown in place of "None". The mapped name falls back to the source
 * name, with a "_copy" suffix when copying between identical servers. Equality and hashing defer
 * to the wrapped Database.
 */
namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;

    internal sealed class DatabaseWrapper
    {
        /// <summary>
        /// These localized labels are what Action returns, and its setter matches incoming text
        /// against them by exact string equality.
        /// </summary>
        public static string actionCopy = Quest.Toad.Util.Global.GetString(typeof(DatabaseWrapper), "Copy");
        public static string actionMove = Quest.Toad.Util.Global.GetString(typeof(DatabaseWrapper), "Move");
        public static string actionNone = Quest.Toad.Util.Global.GetString(typeof(DatabaseWrapper), "None");

        private Database m_database;
        private bool m_copy;
        private bool m_move;
        private List<DatabaseFileWrapper> m_files;
        private string m_errorText = string.Empty;
        private string m_databaseMappedName = string.Empty;

        public DatabaseWrapper(Database database)
        {
            m_database = database;
        }
        public bool isFileStream
        {
            get
            {
             return HasFileStream();
            }
        }
        public bool IsSystem
        {
            get
            {
                return m_database.IsSystem;
            }
        }
        public bool Copy
        {
            get
            {
                return m_copy;
            }
            set
            {
                m_copy = value;
                // Setting true clears Move so at most one flag is on, while setting false leaves
                // Move as it was.
                if (m_copy)
                {
                    m_move = false; // turn off move
                }
            }
        }
        public bool Move
        {
            get
            {
                return m_move;
            }
            set
            {
                m_move = value;
                if (m_move)
                {
                    m_copy = false; // turn off copy
                }
            }
        }
        // Database
        public Database Database
        {
            get
            {
                return m_database;
            }
            set
            {
                m_database = value;
            }
        }
        public string DatabaseName
        {
            get
            {
                return this.Database.Name;
            }
        }
        public int ID
        {
            get
            {
                return this.Database.ID;
            }
        }
        public string DatabaseMappedName
        {
            get
            {
                // if no mapped name set return actual name
                if (m_databaseMappedName == string.Empty)
                {
                    // For example, a database "Sales" with identical servers and Copy chosen maps
                    // to "Sales_copy", while Move or different servers give "Sales".
                    if (
                            !WizardParams.IdenticalServers // no need to rename
                            || !m_copy // rename only for copy
                       )
                        return this.Database.Name;
                    else
                        return string.Format("{0}_copy", this.Database.Name);
                        // mapped name if identicals and copy
                }

                return m_databaseMappedName;
            }
            set
            {
                // Trimming means an empty or whitespace value restores the fallback name in the
                // getter, and a null value throws on Trim.
                m_databaseMappedName = value.Trim();
            }
        }
        public string DatabaseStatus
        {
            get
            {
                return this.Database.Status.ToString();
            }
        }

        public bool CanUse // is usable for copy/move
        {
            get
            {
                // Only online databases count as usable for a copy or move.
                return m_database.IsOnline;
            }
        }
        // Action description
        public string Action
        {
            get
            {
                if (this.Copy)
                    return actionCopy;
                else if (this.Move)
                    return actionMove;

                // With neither flag set, the getter reports "None" unless the setter stored other
                // text as an error.
                if (this.m_errorText.Length == 0)
                    return actionNone;

                return m_errorText; // return error text showing cause of not copying/moving
            }
            set
            {
                // Both flags are cleared first, so any text other than the copy or move label
                // leaves no action selected. Any value other than the None label is also kept in
                // m_errorText, which the getter shows only while neither flag is set.
                this.Copy = false;
                this.Move = false;
                if (value == actionCopy)
                    this.Copy = true;
                if (value == actionMove)
                    this.Move = true;

                if (value == actionNone)
                    this.m_errorText = string.Empty;
                else
                    this.m_errorText = value;
            }
        }

        #region Database Files

        /// <summary>
        /// Getter of DatabaseFiles collection of this database.
        /// </summary>
        public List<DatabaseFileWrapper> DatabaseFiles
        {
            get
            {
                // The list is created on first access, so every caller gets and fills the same
                // instance.
                if (m_files == null)
                    m_files = new List<DatabaseFileWrapper>();
                return m_files;
            }
        }


        #endregion
        public override string ToString()
        {
            return DatabaseName;
        }
        public override bool Equals(object obj)
        {
            // Wrappers are equal when their databases are equal by Database.Equals, matching
            // GetHashCode so wrappers behave correctly as keys and in list lookups.
            return (obj is DatabaseWrapper && m_database.Equals((obj as DatabaseWrapper).m_database));
        }
        public override int GetHashCode()
        {
            return m_database.GetHashCode();
        }

        internal bool HasFileStream()
        {
            // The result is true only when at least one file has type Filestream, so an empty file
            // list gives false, and the isFileStream property reads this result.
            return DatabaseFiles.Count != 0 && this.DatabaseFiles.Exists(
                delegate(DatabaseFileWrapper dbf)
                    {
                        return dbf.FileType == FileType.Filestream;
                    });
        }
    }
}
