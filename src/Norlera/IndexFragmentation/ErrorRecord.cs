/*
 * Holds a failure tied to one database on a connection, exposing its name, the exception and a
 * combined message. The image index is looked up through DatabaseTrl on first read and cached.
 */
using System;
using System.Linq;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Databases;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    public class ErrorRecord
    {
        private IConnection _iconnection = null;
        private Exception _exception = null;
        private string _database = string.Empty;
        /// <summary>
        /// -1 means the lookup has not run yet.
        /// </summary>
        private int _imageIndex = -1;

        public ErrorRecord(IConnection iconnection, string database, Exception ex)
        {
            _database = database;
            _iconnection = iconnection;
            _exception = ex;
        }

        public int ImageIndex
        {
            get
            {
                // Any negative value, including one returned by the lookup itself, makes the next
                // read look up again.
                if (_imageIndex < 0)
                {
                    DatabaseTrl database = DatabaseTrl.GetDatabaseTrl(_iconnection, _database);
                    _imageIndex = database.ImageIndex;
                }

                return _imageIndex;
            }
        }

        public string DatabaseName
        {
            get
            {
                return _database;
            }
        }

        public string ErrorText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(_exception.Message);
                if (_exception.InnerException != null)
                {
                    // For example, "Timeout" with inner "Network error" gives "Timeout. Network
                    // error"; "Failed." with that inner gives "Failed. Network error".
                    if (!_exception.Message.EndsWith(".")) { sb.Append("."); }
                    sb.Append(" ");
                    sb.Append(_exception.InnerException.Message);
                }
                return sb.ToString();
            }
        }

        public Exception Exception
        {
            get
            {
                return _exception;
            }
        }
    }
}
