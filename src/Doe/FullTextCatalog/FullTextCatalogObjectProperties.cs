/*
 * Holds one table's or indexed view's full-text settings as an object shown in a property grid,
 * where Browsable(false) hides most members and the globalized attributes label and order the
 * rest. Setting ShowIsEnabled copies its value into IsEnabled and raises an update event. The two
 * overrides then make IsEnabled editable only while ShowIsEnabled is true.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
    public sealed class FullTextCatalogObjectProperties : BaseGlobalizedObject
    {
        #region Private Members

        /// <summary>
        /// Starts as an empty list so callers can add to it straight away, but the setter can
        /// replace it with any list, including null.
        /// </summary>
        private List<string> _uniqueIndex = new List<string>();
        private int _objectId;
        private string _name;
        private string _owner;
        private string _catalogName;
        private ToadObjectType _type;
        private EnumTrackChanges _trackChanges;
        private string _currentUniqueIndex;
        private bool _isHaveFullTextCatalog;
        private List<EligibleColumnsProperies> _eligibleColumns = new List<EligibleColumnsProperies>();
        private bool _isEnabled;
        private bool _showIsEnabled;

        #endregion

        #region Property Set/Get

        [Browsable(false)]
        public string NameOwnerObject
        {
            // A null part becomes empty text, so an owner of "dbo" with no name gives "dbo.".
            get { return $"{_owner}.{_name}"; }
        }
        [Browsable(false)]
        public int Image
        {
            // Chooses between two fixed image indexes by object type: one for indexed views and
            // one for every other type.
            get { return _type == ToadObjectType.IndexedView ? 115 : 111; }
        }

        [Browsable(false)]
        public bool ShowIsEnabled
        {
            get { return _showIsEnabled; }
            // Writing false also clears IsEnabled, and the update event is raised on every write,
            // even when the value does not change.
            set
            {
                _showIsEnabled = value;
                IsEnabled = value;
                OnPropertiesUpdated(this, new System.EventArgs());
            }
        }

        [Browsable(false)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        [Browsable(false)]
        public List<string> UniqueIndex
        {
            get => _uniqueIndex;
            set => _uniqueIndex = value;
        }
        [Browsable(false)]
        public List<EligibleColumnsProperies> EigibleColumns
        {
            get => _eligibleColumns;
            set => _eligibleColumns = value;
        }

        [GlobalizedCategory("Action")]
        [GlobalizedName("Table is full-text enabled")]
        [PropertyOrder(0)] 
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // An unchanged value returns early, and neither branch raises an event, so the
                // grid learns of changes through ShowIsEnabled.
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
            }
        }

        [GlobalizedName("Track changes")]
        [PropertyOrder(5)]
        [GlobalizedCategory("Action")]
        public EnumTrackChanges TrackChanges
        {
            get { return _trackChanges; }
            set
            {
                _trackChanges = value;
            }
        }

        [Browsable(false)]
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
        [Browsable(false)]
        public ToadObjectType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [Browsable(false)]
        public string CurrentUniqueIndex
        {
            get => _currentUniqueIndex;
            set => _currentUniqueIndex = value;
        }
       
        [Browsable(false)]  
        public bool IsHaveFullTextCatalog
        {
            get => _isHaveFullTextCatalog;
            set => _isHaveFullTextCatalog = value;
        }
        
        /// <summary>
        /// This has no Browsable(false), so the property grid shows it with default settings.
        /// </summary>
        public string CatalogName
        {
            get => _catalogName;
            set => _catalogName = value;
        }
        [Browsable(false)]
        public int ObjectId
        {
            get { return _objectId; }
            set { _objectId = value; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The property names are plain strings, so renaming a property means updating these calls
        /// too.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("TrackChanges", true);
            SetEditable("IsEnabled", ShowIsEnabled);
            SetEditable("NameOwnerObject", true);
            SetEditable("Image", true);
        }

        /// <summary>
        /// Visibility does not depend on state here: all four properties are always marked visible.
        /// </summary>
        protected override void  CalculateVisible()
        {
            SetVisible("TrackChanges", true);
            SetVisible("IsEnabled", true);
            SetVisible("NameOwnerObject", true);
            SetVisible("Image", true);
        }

        #endregion
    }
}
