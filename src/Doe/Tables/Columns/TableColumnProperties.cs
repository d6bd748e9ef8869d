/*
 * Holds the editable state of one table column in a table designer and keeps it consistent with
 * its parent TableProperties, which supplies the connection, action type, database, constraint
 * list and sibling columns. Most setters follow one path: compare with the current effective
 * value, pass through awfulTest, which consults the parent's AwfulTest only for columns that have
 * an OrigTableColumnProp or when a caller forces it, then write the base value and ask the parent
 * to refresh the column grid. Several getters derive their result instead of returning a field:
 * NotNull folds in sparse, formula, primary key and identity, and the default and rule properties
 * can fall back to what the column's user-defined type carries. While the parent's
 * LoadingIndicator is on, the NotNull and DefaultValueOrBinding setters write raw values and skip
 * these checks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Testing.Changes;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Base;
using Quest.Toad.SqlServer.Common.Base.XtraEditors;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.Trl;
using BaseSqlTrl = Quest.Toad.Trl.BaseSqlTrl;
using IConnection = Quest.Toad.Db.IConnection;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.Tables.Columns {
    public sealed class TableColumnProperties : ColumnProperties2 {
        
        #region Private Vars
        /// <summary>
        /// Parent table; InitializeFromAllConstructors rejects null, and many members below
        /// dereference it without a further check, so a column must always belong to a table.
        /// </summary>
        private TableProperties _tableProperties;
        /// <summary>
        /// Snapshot of the column as it was loaded. When it is non-null, awfulTest consults the
        /// parent before a change; it is also compared against to decide whether the user-defined
        /// type's default or rule should apply.
        /// </summary>
        private TableColumnProperties _origTableColumnProp;
        private bool _persisted;
        private bool _filestream;
        private bool _sparse;
        private bool _onlyUddtDefault;
        /// <summary>
        /// Both flags are set when DataType is changed to a non-standard type outside loading, and
        /// cleared by an explicit set of the default or rule; while set, the getters read the
        /// default or rule from the type.
        /// </summary>
        private bool _onlyUddtRule;
        private string _defaultOwner = "";
        private string _defaultName = "";
        private string _defaultConstraintName = "";
        /// <summary>
        /// Stays empty unless InitializeFrom or the setter fills it; GetNeedBindDefault reads it
        /// for unchanged CreateLike defaults.
        /// </summary>
        private string _defaultConstraintNameOrig = "";
        private string _defaultObjectNameOrig = "";
        private string _defaultObjectOwnerOrig = "";
        /// <summary>
        /// Starts at ConstNum.MINUS_ONE and is only stored and returned by ColumnPosition in this
        /// class.
        /// </summary>
        private int _columnPosition = ConstNum.MINUS_ONE;
        /// <summary>
        /// Defaults to true for a new column; InitializeFrom overwrites it from the loaded column.
        /// </summary>
        private bool _identityApplyForReplication = true;
        private string _ruleOwner="";
        private string _ruleName="";
        private string _newColumnName = string.Empty;
        /// <summary>
        /// When non-null this overrides the computed NotNull result, although a sparse column still
        /// reports false first.
        /// </summary>
        private bool? _notNullOriginal = null;
        #endregion

        #region Public Properties

        #region Constructor


        /// <summary>
        /// Builds a new column for the given table, taking connection, database name, standard type
        /// list, action type and DtcDefault from the parent, then checks that the parent is set.
        /// </summary>
        public TableColumnProperties(TableProperties tableProperties)
            : base(
                tableProperties.Connection,
                tableProperties.GetDatabaseName,
                tableProperties.TableColumnStandardTypes,
                false,
                tableProperties.ActionType,
                tableProperties.DtcDefault) {
                    _tableProperties = tableProperties;
                    InitializeFromAllConstructors();
        }


        /// <summary>
        /// Copy constructor: the base copy runs first, then the column-specific fields are copied
        /// by direct field assignment, bypassing the setters and their checks. OrigTableColumnProp,
        /// NotNullOriginal, ColumnPosition, NewColumnName, the UDDT fallback flags and the three
        /// Orig names are not copied and keep their initial values.
        /// </summary>
        public TableColumnProperties(TableColumnProperties columnProperties)
            : base(columnProperties) {
            var srcObj = columnProperties;
            // The previous LoadingIndicator is saved so that it can be restored afterwards rather
            // than forced off, which keeps a copy made during a load from ending that load state
            // early.
            bool loadingIndicatorLast = srcObj.ParentTableProperties.LoadingIndicator;
            srcObj.ParentTableProperties.LoadingIndicator = true;
            // The copy shares the same parent object; the table is not cloned, so both columns
            // report into the same constraint and column lists.
            _tableProperties = srcObj._tableProperties;
            
            InitializeFromAllConstructors();
                
            _defaultOwner = srcObj._defaultOwner;
            _defaultName = srcObj._defaultName;
            _defaultConstraintName = srcObj._defaultConstraintName;
            _persisted = srcObj._persisted;
            _identityApplyForReplication = srcObj._identityApplyForReplication;
            _smartDataType.XmlOwner = srcObj._smartDataType.XmlOwner;
            _smartDataType.XmlName = srcObj._smartDataType.XmlName;
            _smartDataType.XmlDocumentOrContent = srcObj._smartDataType.XmlDocumentOrContent;
            _ruleName = srcObj._ruleName;
            _ruleOwner = srcObj._ruleOwner;
            _filestream = srcObj._filestream;
            _collation = srcObj._collation;
            _sparse = srcObj._sparse;
            
            // Restores the parent's loading state to the value saved before the copy.
            srcObj.ParentTableProperties.LoadingIndicator = loadingIndicatorLast;
        }
        #endregion

        [Browsable(false)]
        public TableProperties ParentTableProperties {
            get { return _tableProperties; }
            set { _tableProperties = value; }
        }

        [Browsable(false)]
        public override EnumActionType ActionType {
            get {
                return ParentTableProperties.ActionType;
            }
        }

        [Browsable(false)]
        public override IConnection Connection {
            // Prefers the parent's connection, falls back to the base connection, and returns null
            // when neither is set.
            get {
                if (ParentTableProperties != null) {
                    return ParentTableProperties.Connection;
                } else if (base.Connection != null) {
                    return base.Connection;
                }
                return null;
            }
        }
        
        

        #region Browse
        
        #region Hidden

        /// <summary>
        /// Only stored and returned here; nothing in this class reads it.
        /// </summary>
        [Browsable(false)]
        [Testing(false)]
        public string NewColumnName
        {
            get { return _newColumnName; }
            set { _newColumnName = value; }
        }

        #region DefaultConstraintNameOrig
        [Browsable(false)]
        [Testing(false)]
        public string DefaultConstraintNameOrig
        {
            get { return _defaultConstraintNameOrig; }
            set { _defaultConstraintNameOrig = value; }
        }
        #endregion

        #region DefaultObjectNameOrig
        [Browsable(false)]
        [Testing(false)]
        public string DefaultObjectNameOrig
        {
            get { return _defaultObjectNameOrig; }
            set { _defaultObjectNameOrig = value; }
        }
        #endregion

        #region DefaultObjectOwnerOrig
        [Browsable(false)]
        [Testing(false)]
        public string DefaultObjectOwnerOrig
        {
            get { return _defaultObjectOwnerOrig; }
            set { _defaultObjectOwnerOrig = value; }
        }
        #endregion

        #region DefaultName, Owner

        [Testing(false)]
        [Browsable(false)]
        public string DefaultConstraintName
        {
            get {
                if (string.IsNullOrEmpty(_defaultConstraintName)) {
                    generateConstraintName();
                }
                return _defaultConstraintName;
            }
            set { _defaultConstraintName = value; }
        }
        #endregion


        #region OrigTableColumnProp
        [Browsable(false)]
        public TableColumnProperties OrigTableColumnProp
        {
            get { return _origTableColumnProp; }
            set { _origTableColumnProp = value; }
        }

        /// <summary>
        /// Overridden to always return null and to ignore assignments; this class tracks its loaded
        /// state through OrigTableColumnProp instead.
        /// </summary>
        [Browsable(false)]
        public override ColumnProperties2 OriginalColumnProp
        {
            get { return null; }
            set { }
        }
        #endregion
        #endregion

        #region TestingClass(false)

        #region IsPK

        [Testing(false)]
        public override int IsPK 
        {
            get 
            {
                if (_tableProperties != null 
                    && _tableProperties.ColumnBelongToPK(Id))
                {
                    return 1;
                }
                return 0;
            }
            set 
            {
                // isTranslate is passed to awfulTest so that the parent check runs even for a
                // column with no original snapshot.
                bool isTranslate = false;

                #region Translate if LOB or Ntext columns contains NULLs values
                // The forced check is only considered for a Create action done without the
                // parent's scripter.
                if (_tableProperties != null 
                    && !_tableProperties.UseScripter
                    && ActionType == EnumActionType.Create)
                {
                    bool isLob = false;
                    bool isTypeToTranslate = false;
                    if (DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.image_)
                    {
                        isLob = true;
                    }
                    if (DataType.DataTypeStandardIndicator)
                    {
                        if (DataType.DataTypeStandard == EnumDataTypeStandard.text_ || DataType.DataTypeStandard == EnumDataTypeStandard.ntext_)
                        {
                            isTypeToTranslate = true;
                        }
                    }
                    // Example: adding a nullable image column with no default to the key on a
                    // server of major version 8 sets isTranslate.
                    if (value > 0)
                    {
                        if (isLob || isTypeToTranslate)
                        {
                            if (Connection.Version.Major < 9 && !NotNull && string.IsNullOrEmpty(DefaultValueOrBinding)) 
                            {
                                isTranslate = true; 
                            }
                        }
                    }
                    // The check is also forced when any column already in the key has an original
                    // snapshot.
                    if (_tableProperties.ConstraintsList != null)
                    {
                        ConstraintProperties constr = _tableProperties.GetConstraintPK();
                        if (constr != null)
                        {
                            foreach (ConstraintColumnClass constrCol in constr.ConstrColumnsListOwnReal)
                            {
                                TableColumnProperties columnCheck = _tableProperties.GetColumnByID(constrCol.ColumnID);
                                if (columnCheck.OrigTableColumnProp != null)
                                {
                                    isTranslate = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                #endregion
                bool bTemp = false;

                // Any nonzero value counts as adding to the key, so with IsPK at 1 a value of 2
                // still differs and takes the add branch, where the column is already present and
                // only the change notification runs.
                if (IsPK != value && _tableProperties != null)
                {
                    // NOT NULL columns skip awfulTest and are accepted directly; nullable ones
                    // must pass it.
                    if (NotNull) {
                        bTemp = true;
                    } else {
                        bTemp = awfulTest(isTranslate);
                    }
                    if (bTemp) {
                        if (value == 0) {
                            if (_tableProperties.ColumnBelongToPK(Id)) {
                                ConstraintProperties prop =
                                    _tableProperties.GetConstraintPK();
                                int index = prop.GetConstraintColumnListIndexByID(Id);

                                if (index >= 0) {
                                    prop.ConstrColumnsListOwn.RemoveAt(index);
                                }
                                // A key constraint left without columns is moved from
                                // ConstraintsList to ConstraintsListDeleted, so the parent keeps a
                                // record of it.
                                if (prop.ConstrColumnsListOwn == null ||
                                    prop.ConstrColumnsListOwn.Count < 1) {
                                        _tableProperties.ConstraintsList.Remove(prop);
                                        _tableProperties.ConstraintsListDeleted.Add(prop);
                                }
                            }
                        } else {
                            ConstraintProperties prop =
                                _tableProperties.GetConstraintPK();

                            // When the table has no primary key yet, a new PK constraint is
                            // created and added to the parent's list before this column is
                            // attached.
                            if (prop == null) {
                                prop = new ConstraintProperties(_tableProperties);
                                prop.ConstraintType = EnumConstraintType.PK;

                                _tableProperties.ConstraintsList.Add(prop);
                            }

                            int index = prop.GetConstraintColumnListIndexByID(Id);
                            // The column is added only if it is not already listed, so repeated
                            // sets do not create duplicate key columns.
                            if (index < 0) {
                                prop.ConstrColumnsListOwn.Add(new ConstraintColumnClass
                                    (_tableProperties, Id));
                            }
                        }
                        notifyAboutChanges();
                    }
                }
            }
        }
        #endregion

        #region NotNull
        [Testing(false)]
        public bool? NotNullOriginal
        {
            get { return _notNullOriginal; }
            set { _notNullOriginal = value; }
        }

        [Testing(false)]
        public override bool NotNull 
        {
            // Order matters: sparse forces false, then the explicit override, then a non-persisted
            // computed column reports false, and otherwise the column is NOT NULL when stored so,
            // in the primary key, or an allowed identity.
            get 
            {
                if (Sparse)
                    return false;
                if (_notNullOriginal != null) {
                    return (bool) _notNullOriginal;
                }
                if (!string.IsNullOrEmpty(Formula) && !Persisted) {
                    return false;
                }

                return base.NotNull || IsPK > 0 || (Identity && IdentityAllow);
            }
            set 
            {
                if (NotNull != value)
                {
                    // The effective value before the change is kept so a refused change can be
                    // restored.
                    bool copyNotNull = NotNull;
                    // Without a parent, or while the parent is loading, the stored flag is written
                    // directly with no checks and no refresh.
                    if (_tableProperties == null || _tableProperties.LoadingIndicator) {
                        base.NotNull = value;
                        return;
                    }
                    bool isLob = false;
                    bool isTypeToTranslate = false;
                    if (DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.image_)
                    {
                        isLob = true;
                    }
                    if (DataType.DataTypeStandardIndicator)
                    {
                        if (DataType.DataTypeStandard == EnumDataTypeStandard.text_ || DataType.DataTypeStandard == EnumDataTypeStandard.ntext_)
                        {
                            isTypeToTranslate = true;
                        }
                    }
                    bool isTranslate = false;

                    // Making an image, text or ntext column NOT NULL with no default on a server
                    // of major version below 9 forces the parent check.
                    if (value)
                    {
                        if (isLob || isTypeToTranslate)
                        {
                            if (Connection.Version.Major < 9 && string.IsNullOrEmpty(DefaultValueOrBinding))
                            {
                                isTranslate = true;
                            }
                        }
                    }
                    // The stored flag is written first and the effective value compared
                    // afterwards, because other rules can mask the write. Example: for a key
                    // column, setting false stores false but NotNull still returns true, so no
                    // check, revert or refresh happens.
                    base.NotNull = value;
                    if (NotNull != copyNotNull
                        && !awfulTest(isTranslate))
                    {
                        // When awfulTest refuses, the stored flag goes back to the saved effective
                        // value.
                        base.NotNull = copyNotNull;
                    }
                    if (NotNull != copyNotNull && _tableProperties != null) {
                        _tableProperties.RiseEvent_NeedRefreshColumnGrid();
                    }
                }
            }
        }

        [Browsable(false)]
        [Testing(false)]
        public object NotNullForGrid
        {
            get
            {
                if (DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_)
                {
                    return null;
                }

                if (Formula.Length > 0 && !Persisted)
                {
                    return null;
                }
                return NotNull;
            }

            set
            {
                if (value is bool)
                {
                    NotNull = (bool)value;
                }
            }
        }
        #endregion

        #region Collation
        [Testing(false)]
        public override string Collation
        {
            // An empty stored collation reads as the parent's default collation when the parent is
            // not loading, or when it is loading but scripting; otherwise the stored value, which
            // may be empty, is returned.
            get
            {
                if (_tableProperties != null && !_tableProperties.LoadingIndicator
                    && string.IsNullOrEmpty(base.Collation))
                {
                    return _tableProperties.GetCollationDefault();
                }

                if (_tableProperties != null && string.IsNullOrEmpty(base.Collation)
                    && _tableProperties.Scripting)
                {
                    return _tableProperties.GetCollationDefault();
                }
                else
                {
                    return base.Collation;
                }

            }
            set
            {
                // The comparison is against the effective value, so with an empty stored collation
                // and a default of X, setting X is treated as no change and the stored value stays
                // empty.
                if (value != Collation && awfulTest())
                {
                    base.Collation = value;
                }
            }
        }
        #endregion

        #region Data Type

        #region DataType
        [PropertyOrder(30)]
        [Testing(false)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Data type")]
        [Editor(typeof(DataTypeTableColumnEditor), typeof(UITypeEditor))]
        public override DataTypeClass2 DataType
        {
            // For a new computed column outside loading, while the parent saves original data, a
            // fresh non-standard type object is built on each read instead of the stored one, so
            // changes made to that returned object are not kept.
            get
            {
                if (_tableProperties != null && !string.IsNullOrEmpty(Formula)
                    && !_tableProperties.LoadingIndicator
                    && OrigTableColumnProp == null
                    && _tableProperties.SaveOriginalData)
                {
                    return new DataTypeClass2(Connection, _tableProperties.GetDatabaseName, 
                        _tableProperties.TableColumnStandardTypes, false)
                    {
                        DataTypeStandardIndicator = false, 
                        UsageObject = ToadObjectType.Column
                    };
                }
                // Otherwise the stored type is tagged for column use before it is returned.
                base.DataType.UsageObject = ToadObjectType.Column;
                return base.DataType;
            }
            set
            {
                bool isLob = false;
                bool isTypeToTranslate = false;
                // Choosing a non-standard type outside loading turns on the fallback to the type's
                // own default and rule.
                if (_tableProperties != null && !_tableProperties.LoadingIndicator
                    && !value.DataTypeStandardIndicator)
                {
                    _onlyUddtDefault = true;
                    _onlyUddtRule = true;
                }
                if (value.DataTypeStandardIndicator && value.DataTypeStandard == EnumDataTypeStandard.image_)
                {
                    isLob = true;
                }
                if (value.DataTypeStandardIndicator)
                {
                    if (value.DataTypeStandard == EnumDataTypeStandard.text_ || value.DataTypeStandard == EnumDataTypeStandard.ntext_)
                    {
                        isTypeToTranslate = true;
                    }
                }
                bool isTranslate = false;

                // A NOT NULL column being switched to image, text or ntext with no default on a
                // server of major version below 9 forces the parent check.
                if (NotNull)
                {
                    if (isLob || isTypeToTranslate)
                    {
                        if (Connection.Version.Major < 9 && string.IsNullOrEmpty(DefaultValueOrBinding))
                        {
                            isTranslate = true;
                        }
                    }
                }
                // Types are compared by their text form, and a computed column never takes a new
                // type through this setter.
                if (string.IsNullOrEmpty(Formula) && DataType.ToString() != value.ToString()
                    && awfulTest(isTranslate))
                {
                    // Leaving uniqueidentifier clears a newid() default written bare or with one
                    // or two sets of parentheses, compared without regard to case.
                    if (DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.uniqueidentifier_)
                    {
                        if (string.Compare(DefaultValueOrBinding, "newid()", true) == 0
                            || string.Compare(DefaultValueOrBinding, "(newid())", true) == 0
                            || string.Compare(DefaultValueOrBinding, "((newid()))", true) == 0) {
                            DefaultValueOrBinding = "";
                        }
                    }
                    // The new type is stored only after the default has been adjusted, and the
                    // grid is refreshed afterwards.
                    base.DataType = value;
                    if (_tableProperties != null)
                    {
                        _tableProperties.RiseEvent_NeedRefreshColumnGrid();
                    }
                }
            }
        }
        #endregion

        #region LengthStr

        [Testing(false)]
        [PropertyOrder(32)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Length")]
        public string LengthStr
        {
            get { return Length.ToString(); }
            set
            {
                if (value != LengthStr)
                {
                    string val = DoeUtils.ValidateInteger(value,1, 8000
                        , LengthStr, LengthStr);
                    Length = DoeUtils.ConvertToInt(val,1);
                }
            }
        }
        #endregion

        #region Length
        [Browsable(false)]
        public override int Length
        {
            get { return base.Length; }
            // Applied only when the value changes and awfulTest allows it.
            set
            {
                if (value != Length && awfulTest())
                {
                    base.Length = value;
                }
            }
        }
        #endregion

        #region PrecisionStr

        [PropertyOrder(33)]
        [Testing(false)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Precision")]
        public string PrecisionStr
        {
            get { return Precision.ToString(); }
            set
            {
                if (value != PrecisionStr)
                {
                    string val = DoeUtils.ValidateInteger(value,
                        1, 38, PrecisionStr, PrecisionStr);
                    Precision = DoeUtils.ConvertToInt(val,1);
                }
            }
        }
        #endregion

        #region Precision
        [Browsable(false)]
        public override int Precision
        {
            get { return base.Precision; }
            set
            {
                // Lowering precision below the scale pulls the scale down with it. Example:
                // precision 10 and scale 4 set to precision 3 gives scale 3, written through the
                // Scale setter and its own check.
                if (value != Precision && awfulTest())
                {
                    base.Precision = value;
                    if (value < Scale)
                    {
                        Scale = value;
                    }
                }
            }
        }
        #endregion

        #region Scale

        [Browsable(false)]
        public override int Scale
        {
            get { return base.Scale; }
            set
            {
                // Applied only when the value changes and awfulTest allows it.
                if (value != Scale && awfulTest())
                {
                    base.Scale = value;
                }
            }
        }


        [PropertyOrder(34)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Scale")]
        [Testing(false)]
        public string ScaleStr
        {
            get { return Scale.ToString(); }
            set
            {
                if (value != ScaleStr)
                {
                    string val = DoeUtils.ValidateInteger(value, 0,
                        Precision, ScaleStr, ScaleStr);
                    Scale = DoeUtils.ConvertToInt(val,1);
                }
            }
        }
        #endregion

        #region DataTypeItem
        [Browsable(false)]
        public BaseImageComboBoxItem DataTypeItem
        {
            // Builds a new combo item from the type's browsable text and image index on every
            // read, or null when there is no type.
            get
            {
                BaseImageComboBoxItem item = null;
                    if (DataType != null) {
                        string str = DataType.DataTypeStrBrowsable;
                        item = new BaseImageComboBoxItem(str,str,DataType.ImageIndex);
                }
                return item;
            }
            set
            {
                // Descriptions are compared with DoeUtils.CompareDBObjectsNames; a different one
                // builds a new type from the description and assigns it through DataType, whose
                // setter runs its own checks again.
                if (DataTypeItem != null && value != null) {
                    if (DoeUtils.CompareDBObjectsNames(DataTypeItem.Description, value.Description) != 0
                        && awfulTest()) {
                        DataType = new DataTypeClass2(Connection, _tableProperties.GetDatabaseName
                        , _tableProperties.TableColumnStandardTypes, false, value.Description);
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Filestream,Sparse,(Name,Default,Collate,Identity,Computed) Binded Objects...

        #region Filestream

        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [Testing(false)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Filestream")]
        [PropertyOrder(35)]
        public bool FileStream
        {
            // A sparse column always reports no filestream, whatever the stored flag holds.
            get
            {
                if (Sparse)
                    return false;
                else
                    return _filestream;
            }
            set
            {
                if (value != _filestream)
                {
                    // Passing true forces the parent check even for a new column, and the change
                    // notification runs whether or not the change was accepted.
                    if (awfulTest(true))
                    {
                        _filestream = value;
                    }
                    notifyAboutChanges();
                }
            }
        }
        #endregion

        #region Sparse

        [GlobalizedName("Sparse")]
        [Testing(false)]
        [PropertyOrder(36)]
        [GlobalizedCategory("General")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool Sparse
        {
            // A stored sparse flag is hidden whenever AllowEditSparse is false, for example after
            // the type changes to text.
            get
            {
                return AllowEditSparse() && _sparse;
            }
            set
            {
                // There is no awfulTest here: the flag is stored, then the column, the grid and
                // the parent's storage properties are notified, which needs a non-null parent.
                if (value != _sparse)
                {
                    _sparse = value;
                    notifyAboutChanges();
                    _tableProperties.RiseEvent_NeedRefreshColumnGrid();
                    _tableProperties.StorageProperties.RiseEventSparseChanged();
                }

            }
        }
        #endregion
        
        #region DefaultValueOrBindingWithoutDropDown
        [Testing(false)]
        [PropertyOrder(39)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Default value")]
        public string DefaultValueOrBindingWithoutDropDown
        {
            // Same value as DefaultValueOrBinding under a second grid name; CalculateVisible shows
            // exactly one of the two, depending on AllowBindDefaultObject.
            get
            {
                return DefaultValueOrBinding;
            }
            set
            {
                DefaultValueOrBinding = value;
            }
        }
        #endregion

        #region Default value or binding
        [PropertyOrder(40)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Default value or binding")]
        [Editor(typeof(ColumnDefaultEditor), typeof(UITypeEditor))]
        [Testing(false)]
        public override string DefaultValueOrBinding
        {
            get
            {
                string value = string.Empty;
                // When default objects cannot be bound, the stored text is passed through
                // DoeUtils.EncloseInScriptStringSmart for display, treating a non-standard type as
                // int.
                if (!string.IsNullOrEmpty(base.DefaultValueOrBinding) && !AllowBindDefaultObject)
                {
                    EnumDataTypeStandard dataType = EnumDataTypeStandard.int_;
                    if (DataType.DataTypeStandardIndicator)
                    {
                        dataType = DataType.DataTypeStandard;
                    }
                    value = DoeUtils.EncloseInScriptStringSmart(base.DefaultValueOrBinding, Connection, 
                        _tableProperties.TableDatabase, dataType);
                }
                else
                {
                    value = base.DefaultValueOrBinding;
                }

                // With the UDDT fallback on and a non-standard type, the type's own default is
                // shown as schema.name when both parts are set, unless the original column had the
                // same type and no default.
                if (_tableProperties != null && _onlyUddtDefault && !DataType.DataTypeStandardIndicator)
                {
                    if (OrigTableColumnProp != null
                        && OrigTableColumnProp.DataType.DataTypeStandardIndicator == DataType.DataTypeStandardIndicator
                        && OrigTableColumnProp.DataType.UdtName == DataType.UdtName
                        && OrigTableColumnProp.DataType.UdtOwner == DataType.UdtOwner
                        && string.IsNullOrEmpty(OrigTableColumnProp._defaultValueOrBinding))
                    {
                        return value;
                    }
                    UddtPropertiesTrl uddtProp = UddtPropertiesTrl.GetUddtPropertiesTrl(_tableProperties.Connection,
                            _tableProperties.GetDatabaseName(), DataType.UdtOwner, DataType.UdtName);

                    if (!string.IsNullOrEmpty(uddtProp.DefaultSchema) && !string.IsNullOrEmpty(uddtProp.DefaultName))
                    {
                        value = string.Format("{0}.{1}", uddtProp.DefaultSchema, uddtProp.DefaultName);
                    }
                }
                return value;
            }
            set
            {
                // Any explicit assignment ends the fallback to the user-defined type's default.
                _onlyUddtDefault = false;
                // Without a parent, or while loading, the raw value is stored with no checks.
                if (_tableProperties == null || _tableProperties.LoadingIndicator)
                {
                    base.DefaultValueOrBinding = value;
                    return;
                }
                bool isLob = false;
                bool isTypeToTranslate = false;
                if (DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.image_)
                {
                    isLob = true;
                }
                if (DataType.DataTypeStandardIndicator)
                {
                    if (DataType.DataTypeStandard == EnumDataTypeStandard.text_ || DataType.DataTypeStandard == EnumDataTypeStandard.ntext_)
                    {
                        isTypeToTranslate = true;
                    }
                }
                bool isTranslate = false;

                // Clearing the default of a NOT NULL image, text or ntext column on a server of
                // major version below 9 forces the parent check.
                if (string.IsNullOrEmpty(value) && NotNull)
                {
                    if (isLob || isTypeToTranslate)
                    {
                        if (Connection.Version.Major < 9)
                        {
                            isTranslate = true; 
                        }
                    }
                }
                if (value != DefaultValueOrBinding && awfulTest(isTranslate))
                {
                    // The raw value is stored first because NeedBindDefault reads the new value
                    // back to decide whether it names a default object; when it does not, the
                    // stored text is rewritten through EncloseInScriptStringSmart for the column's
                    // type.
                    base.DefaultValueOrBinding = value;
                    if (!NeedBindDefault)
                    {
                        base.DefaultValueOrBinding = ColumnProperties2.EncloseInScriptStringSmart(value, Connection,
                        _tableProperties.TableDatabase, DataType);
                    }
                    if (_tableProperties != null)
                    {
                        _tableProperties.RiseEvent_NeedRefreshColumnGrid();
                    }
                }
            }
        }
        #endregion

        #region DefaultOwner
        [Testing(false)]
        [Browsable(false)]
        public string DefaultOwner
        {
            get
            {
                if (string.IsNullOrEmpty(DefaultValueOrBinding) || IsDefaultConstraint)
                {
                    return string.Empty;
                }
                else
                {
                    string str = _defaultOwner + "." + _defaultName;
                    if (str != this.DefaultValueOrBinding)
                    {
                        SetDeafultOwnerAndName();
                    }
                    return _defaultOwner;
                }
            }
            set
            {
                // Writes the cache directly; a later read can overwrite it.
                _defaultOwner = value;
            }
        }
        #endregion

        #region DefaultName
        [Testing(false)]
        [Browsable(false)]
        public string DefaultName
        {
            get 
            {
                if (string.IsNullOrEmpty(DefaultValueOrBinding) || IsDefaultConstraint)
                {
                    return string.Empty;
                }
                else
                {
                    string str = _defaultOwner + "." + _defaultName;
                    if (str != this.DefaultValueOrBinding)
                    {
                        SetDeafultOwnerAndName();
                    }
                    return _defaultName;
                }
            }
            set
            {
                _defaultName = value;
            }
        }

        /// <summary>
        /// Scans the database's default objects for one whose owner.name equals the current default
        /// exactly and caches both parts; the first match wins.
        /// </summary>
        private void SetDeafultOwnerAndName()
        {
            string str = DefaultValueOrBinding;
            DefaultListTrl defaultListTrl = DefaultListTrl.GetDefaultListTrl(Connection, _tableProperties.TableDatabase);
            foreach (ITrl trl in defaultListTrl.GetTrls())
            {
                string tempStr = trl.Parser.Extra[1] + "." + trl.Parser.DatabaseObject;
                if (tempStr == str)
                {
                    _defaultName = trl.Parser.DatabaseObject;
                    _defaultOwner = trl.Parser.Extra[1];
                    break;
                }
            }
        }
        #endregion
        #endregion

        #region Rule

        [GlobalizedCategory("General")]
        [PropertyOrder(42)]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [GlobalizedName("Rule binding")]
        public EditorData RuleBinding 
        {
            get 
            {
                EditorData currRuleData = new EditorData();
                if (!_tableProperties.IsAzure) {
                    if (string.IsNullOrEmpty(RuleName) || string.IsNullOrEmpty(RuleOwner)) {
                        currRuleData.ToStringValue = ConstStrings.None;
                    } else {
                        currRuleData.ToStringValue =
                            RuleOwner + "." + RuleName;
                    }
                    RuleListTrl ruleListTrl = RuleListTrl.GetRuleListTrl(Connection, _tableProperties.TableDatabase);
                    currRuleData.ValuesList = new ArrayList();
                    if (ruleListTrl != null) {
                        EditorData noneRuleData = new EditorData(ConstStrings.None);
                        noneRuleData.ObjectValue = ConstStrings.None;
                        currRuleData.ValuesList.Add(noneRuleData);
                        foreach (ITrl trl in ruleListTrl.GetTrls()) {
                            string trlSchemaName = trl.Parser.Extra[1];
                            string trlTableName = trl.Parser.DatabaseObject;
                            string ruleFullName = trlSchemaName + "." + trlTableName;
                            EditorData ruleData = new EditorData(ruleFullName);

                            ruleData.ObjectValue = ruleFullName;
                            ruleData.TempValueSchemaName = trlSchemaName;
                            ruleData.TempValueTableName = trlTableName;

                            currRuleData.ValuesList.Add(ruleData);
                            if (ruleData.TempValueSchemaName.Equals(RuleOwner)
                                && ruleData.TempValueTableName.Equals(RuleName)) {
                                currRuleData.ObjectValue = ruleData;
                            }
                        }
                    }
                }
                return currRuleData;
            }
            set 
            {
                EditorData data = value;
                // Only a selected value that is itself an EditorData is applied; its schema and
                // name become RuleOwner and RuleName, which also ends the UDDT rule fallback.
                if (data != null && data.ObjectValue is EditorData) {
                    EditorData editorData = (EditorData) data.ObjectValue;

                    RuleOwner = editorData.TempValueSchemaName;
                    RuleName = editorData.TempValueTableName;
                }
            }
        }
        #region RuleOwner
        [Testing(false)]
        [Browsable(false)]
        public string RuleOwner
        {
            get
            {
                if (AllowRule)
                {
                    if (_tableProperties != null && _onlyUddtRule && !DataType.DataTypeStandardIndicator)
                    {
                        if (OrigTableColumnProp != null
                            && OrigTableColumnProp.DataType.DataTypeStandardIndicator == DataType.DataTypeStandardIndicator
                            && OrigTableColumnProp.DataType.UdtName == DataType.UdtName
                            && OrigTableColumnProp.DataType.UdtOwner == DataType.UdtOwner
                            && string.IsNullOrEmpty(OrigTableColumnProp._ruleOwner))
                        {
                            return _ruleOwner;
                        }
                        UddtPropertiesTrl uddtProp = UddtPropertiesTrl.GetUddtPropertiesTrl(_tableProperties.Connection,
                            _tableProperties.GetDatabaseName(), DataType.UdtOwner, DataType.UdtName);
                        return uddtProp.RuleSchema;
                    }
                    else
                    {
                        return _ruleOwner;
                    }

                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // An explicit owner ends the fallback, so later reads return this stored value.
                _ruleOwner = value;
                _onlyUddtRule = false;
            }
        }
        #endregion

        #region RuleName

        [Testing(false)]
        [Browsable(false)]
        public string RuleName
        {
            get
            {
                if (AllowRule)
                {
                    if (_tableProperties != null && _onlyUddtRule && !DataType.DataTypeStandardIndicator)
                    {
                        if (OrigTableColumnProp != null
                            && OrigTableColumnProp.DataType.DataTypeStandardIndicator == DataType.DataTypeStandardIndicator
                            && OrigTableColumnProp.DataType.UdtName == DataType.UdtName
                            && OrigTableColumnProp.DataType.UdtOwner == DataType.UdtOwner
                            && string.IsNullOrEmpty(OrigTableColumnProp._ruleName))
                        {
                            return _ruleName;
                        }
                        UddtPropertiesTrl uddtProp = UddtPropertiesTrl.GetUddtPropertiesTrl(_tableProperties.Connection,
                            _tableProperties.GetDatabaseName(), DataType.UdtOwner, DataType.UdtName);
                        return uddtProp.RuleName;
                    }
                    else
                    {
                        return _ruleName;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // An explicit name ends the fallback as well.
                _ruleName = value;
                _onlyUddtRule = false;
            }
        }
        #endregion
        #endregion

        #region (Persisted,Formula) Computed Column Spec
        #region Formula

        [GlobalizedCategory("General")]
        [Testing(false)]
        [PropertyOrder(60)]
        [GlobalizedName("Formula")]
        public override string Formula
        {
            get
            {
                return base.Formula;
            }
            set
            {
                // Applied only when changed and allowed; the grid is refreshed because formula
                // presence changes NotNull, Identity, DataType and what can be edited.
                if (value != Formula && awfulTest())
                {
                    base.Formula = value;
                    if (_tableProperties != null)
                    {
                        _tableProperties.RiseEvent_NeedRefreshColumnGrid();
                    }
                }
            }
        }
        #endregion

        #region Persisted

        [PropertyOrder(70)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Persisted")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [Testing(false)]
        public bool Persisted
        {
            get { return _persisted; }
            set
            {
                // Applied only when changed and allowed, and raises OnPropertiesUpdated directly
                // instead of a grid refresh.
                if (value != Persisted && awfulTest())
                {
                    _persisted = value;
                    OnPropertiesUpdated(this, null);
                }
            }
        }
        #endregion
        #endregion

        #region Identity

        #region Identity

        [PropertyOrder(80)]
        [Testing(false)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Identity")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public override bool Identity
        {
            get
            {
                // A computed column never reports identity, whatever the stored flag holds.
                return string.IsNullOrEmpty(Formula) && base.Identity;
            }
            set
            {
                if (value != Identity && awfulTest())
                {
                    base.Identity = value;
                }
            }
        }
        #endregion
        #region IdentityApplyForReplication
        [GlobalizedName("Force for replication")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(82)]
        [Testing(false)]
        [GlobalizedCategory("General")]
        [TypeConverter(typeof(BoolConverter))]
        public bool IdentityApplyForReplication
        {
            get { return _identityApplyForReplication; }
            set
            {
                // Applied only when changed and allowed; CalculateEditable enables it only for an
                // editable identity column.
                if (value != IdentityApplyForReplication && awfulTest())
                {
                    _identityApplyForReplication = value;
                }
            }
        }
        #endregion
        #region IdentityIncrement
        [Browsable(false)]
        public override string IdentityIncrement
        {
            get
            {
                return base.IdentityIncrement;
            }
            set
            {
                // Applied only when changed and allowed; the grid uses IdentityIncrementStr.
                if (value != IdentityIncrement && awfulTest())
                {
                    base.IdentityIncrement = value;
                }
            }
        }
        #endregion
        #region IdentitySeed
        [Browsable(false)]
        public override string IdentitySeed
        {
            get
            {
                return base.IdentitySeed;
            }
            set
            {
                // Applied only when changed and allowed; the grid uses IdentitySeedStr.
                if (value != IdentitySeed && awfulTest())
                {
                    base.IdentitySeed = value;
                }
            }
        }
        #endregion
        #region IdentityIncrementStr
        [GlobalizedName("Identity increment")]
        [Testing(false)]
        [PropertyOrder(100)]
        [GlobalizedCategory("General")]
        public override string IdentityIncrementStr
        {
            get
            {
                return IdentityIncrement.ToString();
            }
            // Input is simplified by DoeUtils.ValidateIntegerSimplify with ConstNum.ONE_STR, then
            // written through IdentityIncrement and its check.
            set
            {
                IdentityIncrement = DoeUtils.ValidateIntegerSimplify(value,ConstNum.ONE_STR);
            }
        }
        #endregion
        #region IdentitySeedStr
        [GlobalizedName("Identity seed")]
        [Testing(false)]
        [PropertyOrder(90)]
        [GlobalizedCategory("General")]
        public override string IdentitySeedStr
        {
            get
            {
                return IdentitySeed.ToString();
            }
            // Input is simplified with ConstNum.ONE_STR in the same way, then written through
            // IdentitySeed and its check.
            set
            {
                IdentitySeed = DoeUtils.ValidateIntegerSimplify(value,ConstNum.ONE_STR);
            }
        }
        #endregion
        #endregion

        #region IsRowGuid

        [PropertyOrder(140)]
        [GlobalizedName("Is rowguid")]
        [Testing(false)]
        [GlobalizedCategory("General")]
        public override bool IsRowGuid
        {
            get
            {
                return base.IsRowGuid;
            }
            set
            {
                // The default is adjusted before the flag is stored, and those default changes go
                // through the DefaultValueOrBinding setter with its own check and grid refresh.
                if (value != IsRowGuid && awfulTest())
                {
                    if (DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.uniqueidentifier_)
                    {
                        if (_tableProperties != null && !_tableProperties.LoadingIndicator)
                        {
                            // On uniqueidentifier, turning rowguid on adds a newid() default when
                            // none exists. Turning it off removes a plain newid() default.
                            if (value && string.IsNullOrEmpty(DefaultValueOrBinding))
                            {
                                DefaultValueOrBinding = "newid()";
                            }
                            else if (!value && string.Compare(DefaultValueOrBinding, "newid()", true) == 0)
                            {
                                DefaultValueOrBinding = "";
                            }
                        }
                    }
                    // The flag is stored for any data type; only uniqueidentifier columns get the
                    // default adjustment.
                    base.IsRowGuid = value;
                }
            }
        }
        #endregion
        
        #region XML Column Spec
        #region XmlSchemaCollectionBrowsable

        public override EditorData XmlSchemaCollectionBrowsable
        {
            get
            {
                return base.XmlSchemaCollectionBrowsable;
            }
            // No equality test here, so every assignment consults awfulTest before reaching the
            // base.
            set
            {
                if (awfulTest())
                {
                    base.XmlSchemaCollectionBrowsable = value;
                }
            }
        }
        #endregion
        #region XmlDocumentOrContent
        public override EnumXmlDocumentOrContent XmlDocumentOrContent
        {
            get
            {
                return base.XmlDocumentOrContent;
            }
            set
            {
                // Applied only when changed and allowed.
                if (value != XmlDocumentOrContent && awfulTest())
                {
                    base.XmlDocumentOrContent = value;
                }
            }
        }
        #endregion
        #endregion

        #region ColumnPosition

        [Testing(false)]
        [Browsable(false)]
        public int ColumnPosition
        {
            get { return _columnPosition; }
            set { _columnPosition = value; }
        }
        #endregion
        #region DefaultsList
        /// <summary>
        /// Rebuilt on each read as owner.name strings, taking row column 1 as owner and column 0 as
        /// name; empty on Azure or when the list has no rows.
        /// </summary>
        private ArrayList defaultsList
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
                {
                    DefaultListTrl defaultListTrl = DefaultListTrl.GetDefaultListTrl(ParentTableProperties.Connection,
                        ParentTableProperties.TableDatabase);
                    if (defaultListTrl != null && defaultListTrl.FastTable != null &&
                        defaultListTrl.FastTable.Rows.Count > ConstNum.ZERO)
                    {
                        foreach (FastData.FastRow tempRow in defaultListTrl.FastTable.Rows)
                        {

                            arrayList.Add(tempRow[1] + "." + tempRow[0]);

                        }
                    }
                }
                return arrayList;
            }
        }

        /// <summary>
        /// Owner of the default object named by the current default: empty on Azure, the original
        /// owner for an unchanged CreateLike default, otherwise the owner from the first row whose
        /// owner.name matches case-sensitively, or empty when none does.
        /// </summary>
        public string GetDefaultOwner()
        {
            if (Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
            {
                return string.Empty;
            }
            if (SameDefaultObjectCreateLikeWithoutChanges)
            {
                return DefaultObjectOwnerOrig;
            }
            string result;
            DefaultListTrl defaultListTrl = DefaultListTrl.GetDefaultListTrl(ParentTableProperties.Connection,
                ParentTableProperties.TableDatabase);
            if (defaultListTrl != null && defaultListTrl.FastTable != null &&
                defaultListTrl.FastTable.Rows.Count > ConstNum.ZERO)
            {
                foreach (FastData.FastRow tempRow in defaultListTrl.FastTable.Rows)
                {
                    if (string.Compare(tempRow[1] + "." + tempRow[0], DefaultValueOrBinding) == 0)
                    {
                        result = tempRow[1].ToString();
                        return result;
                    }
                }
            }
            result = "";
            return result;

        }
        /// <summary>
        /// Same lookup as GetDefaultOwner, returning the name part of the matching row.
        /// </summary>
        public string GetDefaultName()
        {
            if (Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
            {
                return string.Empty;
            }
            if (SameDefaultObjectCreateLikeWithoutChanges)
            {
                return DefaultObjectNameOrig;
            }
            string result;
            DefaultListTrl defaultListTrl = DefaultListTrl.GetDefaultListTrl(ParentTableProperties.Connection,
                ParentTableProperties.TableDatabase);
            if (defaultListTrl != null && defaultListTrl.FastTable != null &&
                defaultListTrl.FastTable.Rows.Count > ConstNum.ZERO)
            {
                foreach (FastData.FastRow tempRow in defaultListTrl.FastTable.Rows)
                {
                    if (string.Compare(tempRow[1] + "." + tempRow[0], DefaultValueOrBinding) == 0)
                    {
                        result = tempRow[0].ToString();
                        return result;
                    }
                }
            }
            result = "";
            return result;
        }
        #endregion

        #region IsDefaultConstraint
        [Browsable(false)]
        public bool IsDefaultConstraint
        {
            // True only for a non-empty default on a non-identity column that neither binds a
            // default object nor repeats the user-defined type's default, meaning it is written as
            // an inline constraint. Example: 0 on an int column with no default object of that
            // name gives true.
            get
            {
                bool retVal = false;
                bool isUddtDefault=false;
                bool temp = GetNeedBindDefault(out isUddtDefault);
                if (!string.IsNullOrEmpty(DefaultValueOrBinding)
                    && !Identity && !temp && !isUddtDefault)
                {
                    retVal = true;
                }
                return retVal;
            }
        }
        #endregion

        #region NeedBindDefault
        [Browsable(false)]
        public bool NeedBindDefault
        {
            // Wrapper that drops the isUddtDefault output.
            get
            {
                bool isUddtDefault = false;
                bool retVal = GetNeedBindDefault(out isUddtDefault);
                return retVal;
            }
        }

        /// <summary>
        /// Decides whether the default is bound as a separate default object; the checks run in
        /// order and the first that applies decides. isUddtDefault is set only when the default
        /// equals the user-defined type's own default on Create or CreateLike.
        /// </summary>
        public bool GetNeedBindDefault(out bool isUddtDefault)
        {
            isUddtDefault = false;
            if (_tableProperties.IsAzure)
            {
                return false;
            }
            if (string.IsNullOrEmpty(DefaultValueOrBinding))
            {
                return false;
            }
            if (Identity)
            {
                return false;
            }
            if (!AllowBindDefaultObject)
            {
                return false;
            }
            // An unchanged CreateLike default is bound only when the original column had no
            // default constraint name.
            if (SameDefaultObjectCreateLikeWithoutChanges)
            {
                if (string.IsNullOrEmpty(DefaultConstraintNameOrig))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            
            // if default object on column is the same as the column UDDT's default
            // then we do not bind, rather we want an inline default constraint
            if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
            {
                if (!DataType.DataTypeStandardIndicator)
                {
                    UddtPropertiesTrl uddtProp = UddtPropertiesTrl.GetUddtPropertiesTrl(_tableProperties.Connection,
                        _tableProperties.GetDatabaseName(), DataType.UdtOwner, DataType.UdtName);

                    if (GetDefaultName() == uddtProp.DefaultName && GetDefaultOwner() == uddtProp.DefaultSchema
                        && !string.IsNullOrEmpty(GetDefaultName()))
                    {
                        isUddtDefault = true;
                        return false;
                    }
                }
            }

            // Otherwise the default is bound only when it exactly matches one of the database's
            // owner.name default objects.
            if (defaultsList.Contains(DefaultValueOrBinding))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool SameDefaultObjectCreateLikeWithoutChanges
        {
            // True for a CreateLike column whose non-empty default equals its original's default
            // exactly, so the original owner and name can be reused without a lookup.
            get
            {
                if (_tableProperties.ActionType == EnumActionType.CreateLike
                    && OrigTableColumnProp != null
                    && !string.IsNullOrEmpty(DefaultValueOrBinding)
                    && !string.IsNullOrEmpty(OrigTableColumnProp.DefaultValueOrBinding)
                    && DefaultValueOrBinding == OrigTableColumnProp.DefaultValueOrBinding)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #region Common Func

        #region Copy
        /// <summary>
        /// Copies through the copy constructor and then sets Id explicitly, so the copy keeps this
        /// column's identity in the parent's lists.
        /// </summary>
        public TableColumnProperties Copy()
        {
            return new TableColumnProperties(this) { Id = Id };
        }
        #endregion

        #region InitializeFrom
        /// <summary>
        /// Loads the column from a ColumnTrl by direct field writes, so no checks, events or
        /// refreshes run. The data type must already be set, because the precision branch and the
        /// max-type switch read it.
        /// </summary>
        public void InitializeFrom(ColumnTrl columnTrl)
        {
            // A column set is recorded as the xmlColumnSet_ standard type, which CalculateEditable
            // uses to lock everything but DataType.
            if (columnTrl.IsColumnSet)
            {
                DataType.DataTypeStandardIndicator = true;
                DataType.DataTypeStandard = EnumDataTypeStandard.xmlColumnSet_;
            }
            _filestream = columnTrl.IsFilestream;
            _sparse = columnTrl.IsSparse;
            _notNull = !columnTrl.AllowNulls;
            _description = columnTrl.Comment;
            // The description counts as defined only when the loaded comment is non-empty.
            desc_defined = !string.IsNullOrEmpty(Description);
            _collation = columnTrl.Collation;
            _defaultValueOrBinding = columnTrl.DefaultValueLiteral != null ? columnTrl.DefaultValueLiteral.ToString() : string.Empty;
            base.IsRowGuid = columnTrl.IsRowGuidCol;
            _identity = columnTrl.IsIdentity;
            // Seed and increment are copied only for identity columns.
            if (_identity)
            {
                _identitySeed = columnTrl.IdentitySeed;
                _identityIncrement = columnTrl.IdentityIncrement;
                _identityApplyForReplication = columnTrl.IdentityForceForReplication;
            }

            // For time, datetime2 and datetimeoffset the loaded scale goes into Precision, and
            // length and scale are left unchanged; other types take precision, scale and length as
            // loaded.
            if (_smartDataType.DataTypeStandardIndicator && (_smartDataType.DataTypeStandard == EnumDataTypeStandard.time_
                || _smartDataType.DataTypeStandard == EnumDataTypeStandard.datetime2_
                || _smartDataType.DataTypeStandard == EnumDataTypeStandard.datetimeoffset_))
            {
                _smartDataType.Precision = columnTrl.ScaleSize;
            }
            else
            {
                _smartDataType.Precision = columnTrl.PrecisionSize;
                _smartDataType.Scale = columnTrl.ScaleSize;
                _smartDataType.Length = columnTrl.Length;
            }
            _formula = columnTrl.Formula;
            _defaultConstraintName = columnTrl.DefaultCnstrName;
            // The loaded constraint name is kept twice, once as the editable value and once as the
            // original for later comparison.
            _defaultConstraintNameOrig = columnTrl.DefaultCnstrName;
            _ruleOwner = columnTrl.RuleOwner;
            _ruleName = columnTrl.RuleName;
            // A negative loaded precision on a server of major version 9 or later switches
            // nvarchar, varchar and varbinary to their Max variants; other types keep their type.
            if (columnTrl.PrecisionSize < 0 && Connection.Version.Major >= 9 && _smartDataType.DataTypeStandardIndicator)
            {
                if (_smartDataType.DataTypeStandard == EnumDataTypeStandard.nvarchar_)
                {
                    _smartDataType.DataTypeStandard = EnumDataTypeStandard.nvarcharMax_;
                }
                else if (_smartDataType.DataTypeStandard == EnumDataTypeStandard.varchar_)
                {
                    _smartDataType.DataTypeStandard = EnumDataTypeStandard.varcharMax_;
                }
                else if (_smartDataType.DataTypeStandard == EnumDataTypeStandard.varbinary_)
                {
                    _smartDataType.DataTypeStandard = EnumDataTypeStandard.varbinaryMax_;
                }
            }
            _smartDataType.XmlOwner = columnTrl.XmlDocumentOwner;
            _smartDataType.XmlName = columnTrl.XmlDocumentName;
            _smartDataType.XmlDocumentOrContent = columnTrl.XmlDocumentOrContent;
            _persisted = columnTrl.Persisted;
            // The replication flag is taken from the loader whether or not the column is an
            // identity.
            _identityApplyForReplication = columnTrl.IdentityForceForReplication;
        }

        #endregion

        #region InitializeFromAllConstructors
        /// <summary>
        /// Shared by both constructors; throws ArgumentException when the parent table is missing.
        /// </summary>
        private void InitializeFromAllConstructors()
        {
            if (_tableProperties == null)
            {
                throw new ArgumentException("Null reference: table properties");
            }
        }
        #endregion

        #region generateConstraintName
        /// <summary>
        /// Tries D_owner_table_1, D_owner_table_2 and so on, up to 10000 attempts, and stores the
        /// first name no other column uses. Example: owner dbo and table T, with another column
        /// already using D_dbo_T_1, gives D_dbo_T_2. If every attempt is taken, the name stays
        /// empty.
        /// </summary>
        private void generateConstraintName()
        {
            string strOut = "";
            int iVar = 0;
            while (iVar < 10000)
            {
                iVar++;
                strOut = "D_" + _tableProperties.TableOwner + "_"
                    + _tableProperties.TableName + "_" + iVar.ToString();
                if (checkUniq(strOut))
                {
                    DefaultConstraintName = strOut;
                    return;
                }
            }
        }
        #endregion

        #region checkUniq
        /// <summary>
        /// Compares against each column's raw field rather than DefaultConstraintName, since
        /// reading that getter would generate names in the other columns; this column is skipped by
        /// Id.
        /// </summary>
        private bool checkUniq(string constraintName)
        {
            foreach (TableColumnProperties tempColumn in _tableProperties.ColumnsList)
            {
                if (constraintName.SqlServerNamesCompare(tempColumn._defaultConstraintName) == 0
                    && tempColumn.Id != Id)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion


        #region awfulTest
        private bool awfulTest()
        {
            return awfulTest(false);
        }

        /// <summary>
        /// Returns true without asking the parent when there is no parent, or when the column has
        /// no original and the caller does not force the check. Otherwise the parent's AwfulTest
        /// decides, and a change reported by it raises OnPropertiesUpdated before the result is
        /// returned.
        /// </summary>
        private bool awfulTest(bool newRecordIncluding)
        {
            bool isChangeMade = false;
            bool retVal = false;
            if (_tableProperties != null)
            {
                if (OrigTableColumnProp != null || newRecordIncluding)
                {
                    retVal = _tableProperties.AwfulTest(ref isChangeMade);

                    if (isChangeMade)
                    {
                        OnPropertiesUpdated(this, null);
                    }
                    return retVal;
                }
            }
            return true;
        }
        #endregion

        #region CalculateEditable
        protected override void CalculateEditable()
        {
            // A column set locks every property except DataType.
            if (DataType.DataTypeStandardIndicator && DataType.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_)
            {
                SetEditableAll(false);
                SetEditable("DataType", true);
                return;
            }
            // Non-standard types are treated as nvarchar here, which keeps the default editable
            // for them.
            EnumDataTypeStandard dataTypeStandard = EnumDataTypeStandard.nvarchar_;
            if (DataType.DataTypeStandardIndicator)
            {
                dataTypeStandard = DataType.DataTypeStandard;
            }
            else
            {
                dataTypeStandard = EnumDataTypeStandard.nvarchar_;
            }
            // Defaults can be edited only for non-computed, non-timestamp, non-identity columns.
            bool allowDefaultObject = string.IsNullOrEmpty(Formula) &&
                dataTypeStandard != EnumDataTypeStandard.timestamp_ && !Identity;

            // The base rules run first so the settings below override them and can copy base
            // results for Length, Precision, Scale and Identity to their text forms.
            base.CalculateEditable();
            SetEditable("IsPK", true);
            SetEditable("DataTypeItem", true);
            SetEditable("IdentityApplyForReplication", GetEditable("Identity") && Identity);
            SetEditable("Persisted", !string.IsNullOrEmpty(Formula));
            SetEditable("NotNull", (string.IsNullOrEmpty(Formula) || Persisted) && !Sparse);
            SetEditable("NotNullForGrid", true);
            SetEditable("RuleBinding", AllowRule);
            SetEditable("LengthStr", GetEditable("Length"));
            SetEditable("PrecisionStr", GetEditable("Precision"));
            SetEditable("ScaleStr", GetEditable("Scale"));
            SetEditable("DefaultValueOrBinding", allowDefaultObject);
            SetEditable("DefaultValueOrBindingWithoutDropDown", allowDefaultObject);
            SetEditable("FileStream", true);
            SetEditable("Sparse", AllowEditSparse());
            SetEditable("Description", true);
        }
        #endregion

        #region CalculateVisible
        protected override void CalculateVisible()
        {
            // Base visibility runs first; the settings below add version and Azure gates.
            base.CalculateVisible();
            SetVisible("NotNull", true);
            SetVisible("IsPK", true);
            SetVisible("DataTypeItem", true);
            SetVisible("IdentityApplyForReplication", GetVisible("Identity") && !_tableProperties.IsAzure);
            SetVisible("Persisted", (Connection.Version.Major >= 9));
            SetVisible("NotNullForGrid", true);
            SetVisible("RuleBinding", !_tableProperties.IsUdt && !_tableProperties.IsAzure);
            SetVisible("LengthStr", GetVisible("Length"));
            SetVisible("PrecisionStr", GetVisible("Precision"));
            SetVisible("ScaleStr", GetVisible("Scale"));
            SetVisible("DefaultValueOrBinding", AllowBindDefaultObject);
            SetVisible("DefaultValueOrBindingWithoutDropDown", !AllowBindDefaultObject);
            // Filestream is shown only for a non-sparse varbinaryMax_ column, off Azure, on a
            // server of major version 10 or later.
            SetVisible("FileStream", !_tableProperties.IsAzure && !Sparse 
                && Connection.Version.Major >= 10 && DataType.DataTypeStandardIndicator 
                && DataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_);
            SetVisible("Sparse", !Identity && !IsRowGuid && !_tableProperties.IsAzure && !(Connection.Version.Major < 10));
            SetVisible("Description", !_tableProperties.IsUdt && !_tableProperties.IsAzure);
            SetVisible("ExtendedProperties", !_tableProperties.IsUdt && !_tableProperties.IsAzure);
        }
        #endregion

        #region AllowRule
        [Testing(false)]
        public bool AllowRule
        {
            // Rules are unavailable for UDT tables and Azure; otherwise allowed when the server's
            // major version is below 9 or the column has no formula, except for the listed
            // large-object, timestamp and xml types.
            get
            {
                if (_tableProperties.IsUdt || _tableProperties.IsAzure)
                {
                    return false;
                }
                bool retVal = Connection.Version.Major < 9 || string.IsNullOrEmpty(Formula);
                if (DataType.DataTypeStandardIndicator)
                {
                    if (DataType.DataTypeStandard == EnumDataTypeStandard.text_ ||
                        DataType.DataTypeStandard == EnumDataTypeStandard.ntext_ ||
                        DataType.DataTypeStandard == EnumDataTypeStandard.image_ ||
                        DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_ ||
                        DataType.DataTypeStandard == EnumDataTypeStandard.varcharMax_ ||
                        DataType.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_ ||
                        DataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_ ||
                        DataType.DataTypeStandard == EnumDataTypeStandard.xml_)
                    {
                        retVal = false;
                    }
                }
                return retVal;
            }
        }
        #endregion
        #region AllowEditSparse
        /// <summary>
        /// Sparse can be edited only off Azure on a server of major version 10 or later, for a
        /// standard type other than those listed, and on a plain, non-rowguid, non-identity column
        /// outside a UDT table.
        /// </summary>
        public bool AllowEditSparse()
        {
            if (_tableProperties.IsAzure || Connection.Version.Major < 10)
            {
                return false;
            }
            if (!DataType.DataTypeStandardIndicator || DataType.DataTypeStandard == EnumDataTypeStandard.text_
                                                || DataType.DataTypeStandard == EnumDataTypeStandard.ntext_
                                                || DataType.DataTypeStandard == EnumDataTypeStandard.image_
                                                || DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_
                                                || DataType.DataTypeStandard == EnumDataTypeStandard.geography_
                                                || DataType.DataTypeStandard == EnumDataTypeStandard.geometry_)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Formula) || IsRowGuid || Identity || _tableProperties.IsUdt)
            {
                return false;
            }
            return true;
        }
        #endregion
        #region AllowBindDefaultObject
        public bool AllowBindDefaultObject
        {
            // False for UDT tables, Azure connections and computed columns, and for timestamp, the
            // Max types and xml; true for everything else, including non-standard types.
            get
            {
                if (_tableProperties.IsUdt || Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
                {
                    return false;
                }
                bool retVal = true;
                if (string.IsNullOrEmpty(Formula))
                {
                    if (DataType.DataTypeStandardIndicator && (DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_
                        || DataType.DataTypeStandard == EnumDataTypeStandard.varcharMax_
                        || DataType.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_
                        || DataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_
                        || DataType.DataTypeStandard == EnumDataTypeStandard.xml_))
                    {
                        retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                }
                return retVal;
            }
        }
        #endregion
        /// <summary>
        /// Returns ColumnName, so lists and editors show the column's name.
        /// </summary>
        public override string ToString()
        {
            return ColumnName;
        }
        #endregion

    }
}
