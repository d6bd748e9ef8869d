using System;
using System.Collections;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// The value of a property edited through a drop-down or dialog editor: the chosen value
    /// (ObjectValue), the text shown for it (ToStringValue), the values offered (ValuesList),
    /// the connection and data its editor works from, and the titles of a dialog that picks several of them (CommonTitle, Title1, Title2). The grid shows ToString, which is ToStringValue when set and the value's
    /// own text otherwise.
    /// </summary>
    [Serializable]
    public class EditorData
    {
        private object _objectValue;
        private string _toStringValue;
        private ArrayList _valuesList;
        private string _commonTitle;
        private string _title1;
        private string _title2;
        [NonSerialized]
        private IConnection _connection;
        private bool _banEdit;
        private EditorData _extendedProperties;
        [NonSerialized]
        private object _dataSource;
        private string _tempValueDatabaseName;
        private string _tempValueSchemaName;
        private string _tempValueTableName;

        public EditorData()
        {
        }

        /// <summary>
        /// An editor value showing the text; its callers set the value itself (ObjectValue) where
        /// there is one.
        /// </summary>
        public EditorData(string value)
        {
            _toStringValue = value;
        }

        /// <summary>
        /// The chosen value.
        /// </summary>
        public object ObjectValue
        {
            get { return _objectValue; }
            set { _objectValue = value; }
        }

        /// <summary>
        /// The text shown for the value; null to show the value's own text.
        /// </summary>
        public string ToStringValue
        {
            get { return _toStringValue; }
            set { _toStringValue = value; }
        }

        /// <summary>
        /// The values the editor offers; null or empty when it offers none.
        /// </summary>
        public ArrayList ValuesList
        {
            get { return _valuesList; }
            set { _valuesList = value; }
        }

        /// <summary>
        /// The title of the dialog an editor opens over the value.
        /// </summary>
        public string CommonTitle
        {
            get { return _commonTitle; }
            set { _commonTitle = value; }
        }

        /// <summary>
        /// The caption of the list the values are chosen from.
        /// </summary>
        public string Title1
        {
            get { return _title1; }
            set { _title1 = value; }
        }

        /// <summary>
        /// The caption of the list of the chosen values.
        /// </summary>
        public string Title2
        {
            get { return _title2; }
            set { _title2 = value; }
        }

        /// <summary>
        /// The connection the editor reads its choices through; an editor does nothing without
        /// one.
        /// </summary>
        public IConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }

        /// <summary>
        /// True when the property may not be edited now; the editor then hands the value back
        /// unchanged.
        /// </summary>
        public bool BanEdit
        {
            get { return _banEdit; }
            set { _banEdit = value; }
        }

        /// <summary>
        /// A second value the editor needs besides the chosen one, e.g. the action the object is
        /// being edited for.
        /// </summary>
        public EditorData ExtendedProperties
        {
            get { return _extendedProperties; }
            set { _extendedProperties = value; }
        }

        /// <summary>
        /// The data the editor works from: the list it offers, or an options object it opens.
        /// </summary>
        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        /// <summary>
        /// The database the chosen value belongs to, kept while the editor is open.
        /// </summary>
        public string TempValueDatabaseName
        {
            get { return _tempValueDatabaseName; }
            set { _tempValueDatabaseName = value; }
        }

        /// <summary>
        /// The schema of the chosen object, as the editor returns it.
        /// </summary>
        public string TempValueSchemaName
        {
            get { return _tempValueSchemaName; }
            set { _tempValueSchemaName = value; }
        }

        /// <summary>
        /// The name of the chosen object, as the editor returns it.
        /// </summary>
        public string TempValueTableName
        {
            get { return _tempValueTableName; }
            set { _tempValueTableName = value; }
        }

        public override string ToString()
        {
            if (_toStringValue != null)
                return _toStringValue;
            return _objectValue == null ? string.Empty : _objectValue.ToString();
        }

        /// <summary>
        /// Two editor values are equal when they hold equal values shown with the same text; the
        /// lists offered don't count.
        /// </summary>
        public override bool Equals(object obj)
        {
            EditorData other = obj as EditorData;
            if (other == null)
                return false;
            return object.Equals(_objectValue, other._objectValue) && ToString() == other.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
