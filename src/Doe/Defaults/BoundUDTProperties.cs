/*
 * Holds the settings of a bound user-defined type for a property grid, keeping them all in one
 * BoundUDTPropertiesStruct field that every browsable property reads from and writes into. An
 * action type chosen at construction decides whether the starting values are also saved as an
 * original. For any action other than Create, Init stores the current values in a second field,
 * giving a baseline beside the edited ones. ToString joins owner and type name for display.
 */
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Defaults
{
        	#region Bound UDT Properties Class

    public sealed class BoundUDTProperties
    {
        #region Static Properties Names

        public const string FutureOnly_PropertyName = "FutureOnly";

        #endregion
        
        #region Private Member Variables

        /// <summary>
        /// Starts as Default and is replaced by the constructors; the five browsable properties are
        /// views onto its members.
        /// </summary>
        private BoundUDTPropertiesStruct _boundUDTPropertiesStruct = BoundUDTPropertiesStruct.Default;
        /// <summary>
        /// Stays Default for Create; otherwise Init sets it once from the value at construction
        /// time.
        /// </summary>
        private BoundUDTPropertiesStruct _boundUDTPropertiesStructOriginal = BoundUDTPropertiesStruct.Default;
        private EnumActionType _actionType = EnumActionType.Create;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the values as given, then runs Init, so for a non-Create action the original
        /// equals the passed-in values.
        /// </summary>
        public BoundUDTProperties(EnumActionType actionType, BoundUDTPropertiesStruct boundUDTPropertiesStruct)
        {
            _boundUDTPropertiesStruct = boundUDTPropertiesStruct;
            this.Init(actionType);
        }

        /// <summary>
        /// Passes a null owner, which the three-argument constructor skips, so OwnerName keeps its
        /// Default value.
        /// </summary>
        public BoundUDTProperties(EnumActionType actionType, string sTypeName)
            : this(actionType, sTypeName, null)
        {
        }

        public BoundUDTProperties(EnumActionType actionType, string sTypeName, string sTypeOwnerName)
        {
            // TypeName
            this.TypeName = sTypeName;

            // OwnerName
            if (!string.IsNullOrEmpty(sTypeOwnerName))
            {
                // Only a non-empty owner replaces the Default owner; null or empty leaves it
                // untouched.
                this.OwnerName = sTypeOwnerName;
            }
            // Init runs after both names are set, so the original captured for a non-Create action
            // already holds them.
            this.Init(actionType);
        }

        private void Init(EnumActionType actionType)
        {
            _actionType = actionType;
            
            // Create has no prior state, so its original stays Default; any other action snapshots
            // the current values.
            if (_actionType != EnumActionType.Create)
            {
                this.BoundUDTPropertiesStructOriginal = this.BoundUDTPropertiesStructVal;
            }
        }
        #endregion

        #region Public Properties

        #region Hidden properties

        /// <summary>
        /// Browsable(false) keeps these three properties out of the property grid; only code uses
        /// them.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public EnumActionType ActionType
        {
            get
            {
                return _actionType;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public BoundUDTPropertiesStruct BoundUDTPropertiesStructVal
        {
            get
            {
                return _boundUDTPropertiesStruct;
            }
            set
            {
                _boundUDTPropertiesStruct = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public BoundUDTPropertiesStruct BoundUDTPropertiesStructOriginal
        {
            get
            {
                return _boundUDTPropertiesStructOriginal;
            }
            set
            {
                _boundUDTPropertiesStructOriginal = value;
            }
        }

        #endregion

        #region Browsable properties

        public string TypeName
        {
            get
            {
                return _boundUDTPropertiesStruct.TypeName;
            }
            set
            {
                // Writes only when the value differs; the other four browsable setters follow the
                // same compare-then-assign pattern.
                if (_boundUDTPropertiesStruct.TypeName != value)
                {
                    _boundUDTPropertiesStruct.TypeName = value;
                }
            }
        }

        public string OwnerName
        {
            get
            {
                return _boundUDTPropertiesStruct.OwnerName;
            }
            set
            {
                if (_boundUDTPropertiesStruct.OwnerName != value)
                {
                    _boundUDTPropertiesStruct.OwnerName = value;
                }
            }
        }

        public string BaseTypeName
        {
            get
            {
                return _boundUDTPropertiesStruct.BaseTypeName;
            }
            set
            {
                if (_boundUDTPropertiesStruct.BaseTypeName != value)
                {
                    _boundUDTPropertiesStruct.BaseTypeName = value;
                }
            }
        }

        public bool IsBoundWith
        {
            get
            {
                return _boundUDTPropertiesStruct.IsBoundWith;
            }
            set
            {
                if (_boundUDTPropertiesStruct.IsBoundWith != value)
                {
                    _boundUDTPropertiesStruct.IsBoundWith = value;
                }
            }
        }

        public bool FutureOnly
        {
            get
            {
                return _boundUDTPropertiesStruct.FutureOnly;
            }
            set
            {
                if (_boundUDTPropertiesStruct.FutureOnly != value)
                {
                    _boundUDTPropertiesStruct.FutureOnly = value;
                }
            }
        }
        
        #endregion

        #endregion

        #region Public Override Methods

        /// <summary>
        /// Builds a qualified display name: owner "dbo" and type "Phone" give "dbo.Phone", while an
        /// empty owner gives just "Phone" with no leading dot.
        /// </summary>
        public override string ToString()
        {
	        string sName = this.OwnerName;

            if (sName != string.Empty)
            {
                sName += ".";
            }

            sName += this.TypeName;
            
            return sName;
        }

        #endregion
    }
    #endregion
}
