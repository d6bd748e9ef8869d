using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    /// <summary>
    /// The pending file moves of one connection and the step their script has reached. The
    /// session is kept in a file of the user's profile while it has changes, so an unfinished
    /// session can be taken up again when storage management is opened on the same connection.
    /// </summary>
    public class FileChangesSession
    {
        /// <summary>
        /// What is kept of a session between runs.
        /// </summary>
        [Serializable]
        private sealed class StoredSession
        {
            public List<FileChange> Changes;
            public RequiresAction Step;
        }

        private readonly FileChangesCollection _fileChanges;
        private readonly IConnection _connection;
        private RequiresAction _currentStep = RequiresAction.None;

        public FileChangesSession(FileChangesCollection fileChanges, IConnection connection)
        {
            _fileChanges = fileChanges;
            _connection = connection;
            // A new session stores nothing until its changes change, so a stored one is still
            // there to be found.
            _fileChanges.Changed += FileChangesChanged;
        }

        public FileChangesCollection FileChanges
        {
            [DebuggerStepThrough]
            get { return _fileChanges; }
        }

        public int FileChangesCount
        {
            get { return _fileChanges.Count; }
        }

        /// <summary>
        /// The step of the move script done last.
        /// </summary>
        public RequiresAction CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                Save();
            }
        }

        /// <summary>
        /// Takes up the changes and the step of an earlier session.
        /// </summary>
        public void CopyChanges(FileChangesCollection fileChanges, RequiresAction step)
        {
            _currentStep = step;
            foreach (FileChange fileChange in new List<FileChange>(fileChanges))
            {
                _fileChanges.Add(fileChange);
            }
            Save();
        }

        /// <summary>
        /// Forgets the session kept for the connection.
        /// </summary>
        public void ClearCurrentConnection(IConnection connection)
        {
            string path = GetSessionPath(connection);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The unfinished session kept for the connection; null when there is none or it can't
        /// be read.
        /// </summary>
        public static FileChangesSession TryFindSession(IConnection connection)
        {
            string path = GetSessionPath(connection);
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                StoredSession stored;
                using (FileStream stream = File.OpenRead(path))
                {
                    stored = (StoredSession)new BinaryFormatter().Deserialize(stream);
                }

                // The found session has a collection of its own without handlers, so reading it
                // doesn't store it again.
                FileChangesCollection changes = new FileChangesCollection(connection);
                foreach (FileChange change in stored.Changes)
                {
                    changes.Add(change);
                }
                return new FileChangesSession(changes, connection, stored.Step);
            }
            catch (SerializationException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        private FileChangesSession(FileChangesCollection fileChanges, IConnection connection, RequiresAction step)
        {
            _fileChanges = fileChanges;
            _connection = connection;
            _currentStep = step;
        }

        private void FileChangesChanged(object sender, FileChangesEventArgs e)
        {
            // Once every change is gone, the session is finished and nothing is kept.
            if (_fileChanges.Count == 0)
            {
                _currentStep = RequiresAction.None;
            }
            Save();
        }

        private void Save()
        {
            string path = GetSessionPath(_connection);
            if (_fileChanges.Count == 0)
            {
                ClearCurrentConnection(_connection);
                return;
            }

            StoredSession stored = new StoredSession();
            stored.Changes = new List<FileChange>(_fileChanges);
            stored.Step = _currentStep;

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                new BinaryFormatter().Serialize(stream, stored);
            }
        }

        /// <summary>
        /// One file per connection, named after a hash of the connection's name.
        /// </summary>
        private static string GetSessionPath(IConnection connection)
        {
            string name = connection != null ? connection.Name : string.Empty;
            string hash;
            using (SHA1 sha = SHA1.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(name ?? string.Empty));
                hash = BitConverter.ToString(bytes).Replace("-", string.Empty);
            }

            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Path.Combine("SqlServer", "StorageManagement"));
            return Path.Combine(folder, hash + ".session");
        }
    }
}
