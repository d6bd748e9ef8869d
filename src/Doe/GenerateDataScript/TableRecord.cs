using System;

namespace Quest.Toad.SqlServer.Doe.GenerateDataScript
{
    /// <summary>
    /// One row of the data script's table list (or of the database enrolment list): the object,
    /// whether it is chosen, and how many rows it holds (-1 while unknown).
    /// </summary>
    public class TableRecord
    {
        #region private members
        private int _imageIndex;
        private string _objectName = string.Empty;
        private string _objectOwner = string.Empty;
        private string _objectDatabase = string.Empty;
        private bool _checked;
        private long _rowCount = -1;
        #endregion

        #region constructor

        public TableRecord()
        {
        }

        public TableRecord(string databaseName, string objectOwner, string objectName, bool checkedIndicator)
        {
            _objectDatabase = databaseName;
            _objectOwner = objectOwner;
            _objectName = objectName;
            _checked = checkedIndicator;
        }
        #endregion

        #region properties
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        public string ObjectDatabase
        {
            get { return _objectDatabase; }
            set { _objectDatabase = value; }
        }

        public string ObjectOwner
        {
            get { return _objectOwner; }
            set { _objectOwner = value; }
        }

        public string ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        /// <summary>
        /// owner.name as the list shows it.
        /// </summary>
        public string FullName
        {
            get { return string.IsNullOrEmpty(_objectOwner) ? _objectName : _objectOwner + "." + _objectName; }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        /// <summary>
        /// Rows in the table; -1 when not counted.
        /// </summary>
        public long RowCount
        {
            get { return _rowCount; }
            set { _rowCount = value; }
        }
        #endregion
    }
}
