using System;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
    /// <summary>
    /// The table a foreign key refers to. When it refers to the table being edited
    /// (SelfTableIndicator), the name and schema follow that table, so a rename of the edited
    /// table is followed by its self-references.
    /// </summary>
    public sealed class ForeignTableProperties
    {
        private readonly TableProperties _tableProperties;
        private string _foreignTableName = string.Empty;
        private string _foreignTableOwner = string.Empty;
        private bool _selfTableIndicator;

        public ForeignTableProperties(TableProperties tableProperties)
        {
            _tableProperties = tableProperties;
        }

        /// <summary>
        /// The table being edited, which owns the foreign key.
        /// </summary>
        public TableProperties TableProperties
        {
            get { return _tableProperties; }
        }

        public string ForeignTableName
        {
            get
            {
                if (_selfTableIndicator && _tableProperties != null)
                    return _tableProperties.TableName;
                return _foreignTableName;
            }
            set { _foreignTableName = value; }
        }

        public string ForeignTableOwner
        {
            get
            {
                if (_selfTableIndicator && _tableProperties != null)
                    return _tableProperties.TableOwner;
                return _foreignTableOwner;
            }
            set { _foreignTableOwner = value; }
        }

        /// <summary>
        /// The foreign key refers to the table being edited.
        /// </summary>
        public bool SelfTableIndicator
        {
            get { return _selfTableIndicator; }
            set { _selfTableIndicator = value; }
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}", ForeignTableOwner, ForeignTableName);
        }
    }
}
