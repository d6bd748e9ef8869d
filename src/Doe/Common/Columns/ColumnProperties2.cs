/*
 * Models one table or module column as an editable property-grid object and turns it into a T-SQL
 * column definition. Values arrive through the constructors, through AssignFrom (from a
 * ParamColumn) or through LoadTableColumns (from cached table metadata). Most setters call
 * notifyAboutChanges only when the value actually changes. CalculateVisible and CalculateEditable
 * decide which grid rows show and which can be edited, based on the data type, identity, formula
 * and Azure state. GetScriptColumn builds the column's script, which CompareTo also uses for
 * ordering, while the static FindColumnProperties and CompareColumnNames helpers search lists of
 * columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Text;
using Torritix.Common.Attributes;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.Trl;
using TableColumnProperties = Quest.Toad.SqlServer.Doe.Tables.Columns.TableColumnProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
    // single column properties
    public class ColumnProperties2 : BaseGlobalizedObject, IComparable
    {
        /// <summary>
        /// Used to build new data type objects, to run the Azure checks, to fill editor data and as
        /// the fallback source of the database name; only Initialize sets it, and Connection
        /// exposes it read-only.
        /// </summary>
        private IConnection _connection;

        /// <summary>
        /// The ExtendedProperties getter refreshes this list's comparison style whenever the
        /// current database name changes.
        /// </summary>
        private ExtendedPropertiesPL extProperties = new ExtendedPropertiesPL();
        /// <summary>
        /// Asked first for the database name; GetDatabaseName falls back to the connection's
        /// database when the delegate is null or returns an empty name.
        /// </summary>
        private GetDatabaseNameDelegate _getDatabaseNameHandler;
        /// <summary>
        /// Each instance starts with a new GUID string, copies made by the copy constructor
        /// included, unless Id is set afterwards.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Represents the available data types for the column.
        /// </summary>
        protected IEnumerable<EnumDataTypeStandard> _standardTypesList;

        /// <summary>
        /// Holds length, precision, scale and XML settings; Length, Precision, Scale and the Xml
        /// properties read and write through it instead of keeping fields of their own.
        /// </summary>
        protected DataTypeClass2 _smartDataType;
        /// <summary>
        /// Stored nullability as set by the caller; the NotNull getter can still report true for
        /// identity columns.
        /// </summary>
        protected bool _notNull;
        /// <summary>
        /// Script form of the default. Null turns script tracking off, and GetScriptColumn then
        /// uses the raw default; any non-null value, even empty, turns tracking on, and the
        /// DefaultValueOrBinding setter then keeps it updated.
        /// </summary>
        private string _sDefaultValueOrBindingForScript;
        protected bool _identity;
        private bool _isRowGuid;
        /// <summary>
        /// Primary key marker; LoadTableColumns stores 1 for key columns and 0 otherwise.
        /// </summary>
        protected int _isPK;
        /// <summary>
        /// Database name seen at the last ExtendedProperties read, so the comparison style is
        /// looked up again only after the name changes.
        /// </summary>
        protected string _sDatabaseNamePrevious;
        /// <summary>
        /// Backing field for DescriptionDefined; the copy constructor carries it over.
        /// </summary>
        protected bool desc_defined;

        #region defaulted fields
        protected string _name = "";
        protected string _collation = string.Empty;
        protected string _defaultValueOrBinding = "";
        protected string _description = "";
        protected string _formula = "";
        /// <summary>
        /// Increment and seed are kept as strings, written verbatim into the IDENTITY clause by
        /// GetScriptColumn and compared as strings by IsDifferent.
        /// </summary>
        protected string _identityIncrement = "1";
        protected string _identitySeed = "1";
        private ColumnProperties2 _OriginalColumnProp;
        /// <summary>
        /// Passed, together with the standard type list, to every DataTypeClass2 this class
        /// creates.
        /// </summary>
        protected bool _allowTableType = true; // flag weather TABLE type is allowed
        /// <summary>
        /// Starts false, so NotNull stays hidden and locked until AssignFrom sets it for a non-CLR
        /// parent or a caller sets AllowNullFieldVisible.
        /// </summary>
        private bool allowNullFieldVisible;

        [System.ComponentModel.Browsable(false)]
        public bool AllowNullFieldVisible
        {
            get { return allowNullFieldVisible; }
            set { allowNullFieldVisible = value; }
        }
        #endregion

        /// <summary>
        /// Only Initialize changes it; it is exposed through ActionType and handed to the collation
        /// editor by CollationBrowsable.
        /// </summary>
        private EnumActionType _actionType = EnumActionType.Create; // create by default

        #region Constructors

        /// <summary>
        /// Leaves connection and data type unset, so the public Initialize overload must run before
        /// members that read DataType, because getters such as IdentityAllow and NotNull
        /// dereference it.
        /// </summary>
        public ColumnProperties2()
        {
        }

        /// <summary>
        /// Chains to the full constructor with script tracking of the default switched off, using
        /// the given data type as the first one.
        /// </summary>
        public ColumnProperties2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, EnumActionType actionType, DataTypeClass2 dtcDefault)
            : this(connection, getDatabaseNameMethod, standardTypesList, allowTableType, actionType, dtcDefault, false)
        {
        }

        /// <summary>
        /// Like the overload above, but starts with a new DataTypeClass2 built from the same
        /// connection, delegate, type list and table-type flag.
        /// </summary>
        public ColumnProperties2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, EnumActionType actionType)
            :
                this(connection, getDatabaseNameMethod, standardTypesList, allowTableType, actionType, new DataTypeClass2(connection, getDatabaseNameMethod, standardTypesList, allowTableType), false)
        {
        }

        public ColumnProperties2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, EnumActionType actionType, DataTypeClass2 dtcDefault, bool bUseDefaultValueOrBindingForScript)
        {
            Initialize(connection, getDatabaseNameMethod, standardTypesList, allowTableType, actionType, dtcDefault);
            // True stores an empty string so later default assignments are tracked in script form;
            // false leaves null, which keeps tracking off.
            DefaultValueOrBindingForScript = bUseDefaultValueOrBindingForScript ? string.Empty : null;
        }

        /// <summary>
        /// Copy constructor; the argument must be a ColumnProperties2 or the cast throws. Fields
        /// not copied here, such as IsPK, Id, SortDirection, ExtendedProperties, OriginalColumnProp
        /// and AllowNullFieldVisible, keep the defaults of a new instance.
        /// </summary>
        public ColumnProperties2(Object columnProperties)
        {
            ColumnProperties2 cp = (ColumnProperties2)columnProperties;
            TableColumnProperties tcp = columnProperties as TableColumnProperties;

            // A source that belongs to a table lends the parent table's default data type to
            // Initialize instead of a newly built one; either way the clone below replaces it.
            if (tcp != null && tcp.ParentTableProperties != null)
            {
                //for performance with large tables, do not check for static table
                //columnProperties not guaranteed to be in the same database hence must initialize connections to different databases
                this.Initialize(cp.Connection, cp._getDatabaseNameHandler, cp._standardTypesList, cp._allowTableType, cp.ActionType, tcp.ParentTableProperties.DtcDefault);
            }
            else
            {
                this.Initialize(cp.Connection, cp._getDatabaseNameHandler, cp._standardTypesList, cp._allowTableType, cp.ActionType, new DataTypeClass2(cp.Connection, cp._getDatabaseNameHandler, cp._standardTypesList, cp._allowTableType));
            }

            //copy the values into the new column class
            this._name = cp._name;
            this._collation = cp._collation;
            // The copy gets a Clone of the source's data type rather than the source's reference.
            this._smartDataType = (DataTypeClass2)cp._smartDataType.Clone();

            this._defaultValueOrBinding = cp._defaultValueOrBinding;
            // Only a non-null script form is copied, so the copy has tracking on exactly when the
            // source had it on.
            if (cp._sDefaultValueOrBindingForScript != null)
            {
                this._sDefaultValueOrBindingForScript = cp._sDefaultValueOrBindingForScript;
            }

            this._description = cp._description;
            this.desc_defined = cp.desc_defined;
            this._formula = cp._formula;
            // Length, precision and scale are written straight onto the cloned data type,
            // bypassing the validation in the Length, Precision and Scale setters.
            this._smartDataType.Length = cp._smartDataType.Length;
            this._identity = cp._identity;
            this._identityIncrement = cp._identityIncrement;
            this._identitySeed = cp._identitySeed;
            this._notNull = cp._notNull;
            this._smartDataType.Precision = cp._smartDataType.Precision;
            this._smartDataType.Scale = cp._smartDataType.Scale;
            this._isRowGuid = cp._isRowGuid;
        }

        /// <summary>
        /// Initializes the specified column using default parameters.
        /// </summary>
        /// <remarks>
        /// To be used when using default constructor ColumnProperties2()
        /// </remarks>
        [DoNotUse("While absolutely need to use non parameterized constructor ColumnProperties2()")]
        public void Initialize(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, EnumActionType actionType)
        {
            // Passing null makes the private overload fall back to an int data type.
            Initialize(connection, getDatabaseNameMethod, standardTypesList, allowTableType, actionType, null);
        }

        /// <summary>
        /// Stores the shared context that every later DataTypeClass2 creation and database-name
        /// lookup uses; it changes no column value and no script-form default.
        /// </summary>
        private void Initialize(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, EnumActionType actionType, DataTypeClass2 dtc)
        {
            this._connection = connection;
            this._actionType = actionType;
            this._getDatabaseNameHandler = getDatabaseNameMethod;
            this._allowTableType = allowTableType;
            this._standardTypesList = standardTypesList;

            // initialize properties that are in memory sub-classes
            if (null == dtc)
            {
                // With no data type given, the column starts as int, built from the same context.
                _smartDataType = new DataTypeClass2(_connection, _getDatabaseNameHandler, _standardTypesList, _allowTableType, EnumDataTypeStandard.int_); // just in case                        
            }
            else
            {
                _smartDataType = dtc;
            }
        }

        /// <summary>
        /// Assign values of a data type from parameter.
        /// Assign the name of the column based on the column name of the parameter.
        /// </summary>
        /// <param name="par">data type object</param>
        /// <param name="bIsParentCLR">flag which tells if the parent module is CLR</param>
        public void AssignFrom(ParamColumn par, bool bIsParentCLR)
        {
            // A non-empty BaseType picks the constructor that also takes par.TypeSchema; otherwise
            // the type is resolved from par.Type alone.
            DataTypeClass2 dtc = String.IsNullOrEmpty(par.BaseType) ? new DataTypeClass2(Connection,
                                                                  GetDatabaseName, _standardTypesList,
                                                                  _allowTableType, par.Type) :
                                    new DataTypeClass2(Connection,
                                                          GetDatabaseName, _standardTypesList,
                                                          _allowTableType, par.Type, par.TypeSchema);

            // Sizes are set before the type is installed, so the DataType setter below receives
            // one fully sized object.
            dtc.SetSizes(par.Length, par.Precision, par.Scale);

            // These three go through their setters and notify on change; for a CLR parent only
            // name, type and nullability are taken.
            ColumnName = par.ColumnName;
            DataType = dtc;
            NotNull = par.NotNull;

            if (!bIsParentCLR)
            {
                // From here on CalculateVisible and CalculateEditable can show and unlock the
                // NotNull row.
                AllowNullFieldVisible = true; // initially, the support functionality is switched off,
                // make it visible only after value assignment
                // exception for this large number of column properties, the property setter is skipped here for performance reasons.
                _defaultValueOrBinding = par.DefaultCnstr;
                // With tracking on, the script form is set to the raw default (empty when the
                // default is null) rather than the enclosed form the DefaultValueOrBinding setter
                // computes; tracking stays on because the value is never null.
                if (DefaultValueOrBindingForScript != null)
                {
                    DefaultValueOrBindingForScript = _defaultValueOrBinding ?? string.Empty;
                }
                // The collation is kept only when the column's own ScriptOptions enable collation
                // scripting; otherwise it is cleared.
                Collation = ScriptOptions.ScriptCollationEnabled ? par.Collation : string.Empty;
                Identity = par.IsIdentity;

                IdentityIncrement = par.Increment;
                IdentitySeed = par.Seed;

                // A non-computed parameter leaves any existing Formula unchanged.
                if (par.IsComputed)
                {
                    Formula = par.ComputedText;
                }

                IsRowGuid = par.IsRowGuidCol;
                // XML settings go straight to the data type object without notification; the
                // constraint value is cast to EnumXmlDocumentOrContent.
                DataType.XmlName = par.XmlSchemaNamespace;
                DataType.XmlOwner = par.XmlSchemaNamespaceSchema;
                DataType.XmlDocumentOrContent = (EnumXmlDocumentOrContent)par.XmlDocumentConstraint;
            }
        }

        #endregion

        #region Properties

        #region General

        /// <summary>
        /// The column's sort direction in an index or constraint key.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public EnumColumnsSortingDirection SortDirection
        {
            get { return _sortDirection; }
            set { _sortDirection = value; }
        }

        /// <summary>
        /// The sort direction as a script writes it: "ASC", "DESC", or empty for the default.
        /// Setting it reads "ASC"/"DESC" (or the full words) in any case; anything else is the
        /// default.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string SortDirectionStr
        {
            get { return _sortDirection.GetScriptString() ?? string.Empty; }
            set { _sortDirection = value.ConvertToEnumColumnsSortingDirection(); }
        }

        private EnumColumnsSortingDirection _sortDirection = EnumColumnsSortingDirection.Default;

        /// <summary>
        /// The name of the column
        /// </summary>
        /// <value>The name of the column.</value>
        [GlobalizedName("Column name")]
        [Required("Missing column name", "You must specify table column name")]
        [GlobalizedCategory("General")]
        [PropertyOrder(10)]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(true)]
        public string ColumnName
        {
            get { return _name; }
            set
            {
                // The same pattern is used throughout this class: a real change notifies
                // listeners, and assigning the current value is silent.
                if (_name != value)
                {
                    _name = value;
                    notifyAboutChanges();
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string Name
        {
            // Read-only alias of ColumnName, hidden from the grid.
            get
            {
                return ColumnName;
            }
        }

        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("General")]
        [GlobalizedName("Not null")]
        [System.ComponentModel.Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(14)]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public virtual bool NotNull
        {
            // An identity column of an identity-capable type always reports NOT NULL; for example,
            // an identity int with _notNull false still reads true here, and GetScriptColumn
            // writes NOT NULL.
            get { return _notNull || (Identity && IdentityAllow); }
            set
            {
                // Compares against the stored flag, not the derived getter value, so setting false
                // on such an identity column still changes _notNull.
                if (_notNull != value)
                {
                    _notNull = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Collation of the current column.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [PropertyOrder(19)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Collation")]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public virtual string Collation
        {
            // Read-only in the grid; CalculateVisible shows it only when CollationBrowsable is
            // hidden, so collation is edited through CollationBrowsable.
            get { return _collation; }
            set
            {
                if (_collation != value)
                {
                    _collation = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrder(20)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Collation")]
        [System.ComponentModel.Editor(typeof(CollationEditor), typeof(UITypeEditor))]
        public EditorData CollationBrowsable
        {
            get
            {
                // A new editor payload is built on each read, carrying the current collation, the
                // connection, and the action type wrapped as extended data for the collation
                // editor.
                var val = new EditorData(Collation);
                var ep = new EditorData(_actionType.ToString());
                ep.ObjectValue = _actionType;
                val.ObjectValue = Collation;
                val.Connection = Connection;
                val.ExtendedProperties = ep;
                // BanEdit is set when the CollationBrowsable row is either not editable or not
                // visible according to the base class flags.
                val.BanEdit = !GetEditable("CollationBrowsable") || !GetVisible("CollationBrowsable");
                return val;
            }
            set
            {
                if (value != null)
                {
                    // The value is trimmed and written through Collation, so the usual change
                    // notification applies; a null EditorData is ignored.
                    Collation = value.ObjectValue.ToString().Trim();
                }
            }
        }

        /// <summary>
        /// Data type of the current column.
        /// Default value: may depent on child class, declared in their constructors
        /// </summary>
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Data type")]
        [System.ComponentModel.Editor(typeof(DataTypeEditor), typeof(UITypeEditor))]
        [PropertyOrder(30)]
        public virtual DataTypeClass2 DataType
        {
            get { return _smartDataType; }
            set
            {
                // A null assignment is ignored, so once a data type is set this setter can't clear
                // it.
                if (value != null)
                {
                    _smartDataType = value;
                    notifyAboutChanges();
                }
            }

        }

        [GlobalizedCategory("General")]
        [PropertyOrder(40)]
        [GlobalizedName("Default value")]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public virtual string DefaultValueOrBinding
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._defaultValueOrBinding;
            }
            set
            {
                // With tracking on, the script form is recomputed from the new value using the
                // current connection, database and data type, so DataType should be in place
                // before defaults are assigned.
                if (this._defaultValueOrBinding != value)
                {
                    this._defaultValueOrBinding = value;
                    if (DefaultValueOrBindingForScript != null)
                    {
                        this.DefaultValueOrBindingForScript = EncloseInScriptStringSmart(value, Connection, this.GetDatabaseName(), DataType);
                    }
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Chooses the standard type passed to DoeUtils: the column's own standard type, or int
        /// when the data type is not flagged as standard.
        /// </summary>
        protected static string EncloseInScriptStringSmart(string sScriptExpression, IConnection iconnection,
                                                         string sDatabaseName, DataTypeClass2 dataTypeColumn)
        {
            string sScriptExpressionMassaged = String.Empty;
            var dt = EnumDataTypeStandard.int_;
            if (dataTypeColumn.DataTypeStandardIndicator == true)
            {
                dt = dataTypeColumn.DataTypeStandard;
            }

            sScriptExpressionMassaged = DoeUtils.EncloseInScriptStringSmart(sScriptExpression,
                                                                                             iconnection,
                                                                                             sDatabaseName, dt);
            return sScriptExpressionMassaged;
        }

        /// <summary>
        /// Internal accessor for desc_defined, hidden from the grid and from editor browsing.
        /// </summary>
        [DoNotUse("Use Description instead")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal bool DescriptionDefined
        {
            get { return desc_defined; }
            set { desc_defined = value; }
        }

        /// <summary>
        /// Description of the current column.
        /// </summary>
        [GlobalizedName("Description")]
        [GlobalizedCategory("General")]
        [PropertyOrder(50)]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public string Description
        {
            get { return this._description; }
            set
            {
                if (this._description != value)
                {
                    this._description = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Formula of the current column.
        /// </summary>
        [PropertyOrder(60)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Formula")]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public virtual string Formula
        {
            get { return this._formula; }
            set
            {
                // A non-empty formula makes the column computed: GetScriptColumn writes only the
                // name and an AS clause, CalculateEditable locks all rows except Formula,
                // ColumnName and ExtendedProperties, and CollattionAvailability becomes false.
                if (this._formula != value)
                {
                    this._formula = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Length of the current column.
        /// </summary>
        [PropertyOrder(70)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Length")]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public virtual int Length
        {
            get
            {
                // All the checks of if length has sense or not, are done within the cell editing method.
                if (DataType != null && DataType.AllowLength)
                {
                    // For a type that takes a length, the stored length is passed through
                    // DoeUtils.ValidateIntegerSimplify against the type's minimum and maximum
                    // before it is returned.
                    return DoeUtils.ValidateIntegerSimplify(DataType.Length, DataType.MinLength, DataType.MaxLength);
                }

                // Returned both when there is no data type and when the type takes no length;
                // IsDifferent compares this value as well.
                return -1;
            }
            set
            {
                // The setting cell value method has the checking procedures for this property already.
                // Copy it here so that if somebody else will use this method, he will get an elegant result.
                int nLength = DoeUtils.ValidateIntegerSimplify(value, DataType.MinLength, DataType.MaxLength);

                // The incoming value is validated against the type's range first, and only a
                // validated value that differs from the stored one is written and announced;
                // DataType must not be null here.
                if (DataType.Length != nLength)
                {
                    DataType.Length = nLength;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Identity of the current column.
        /// </summary>
        [PropertyOrder(80)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Identity")]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public virtual bool Identity
        {
            get { return _identity; }
            set
            {
                // Turning identity on also changes what NotNull reports and, once
                // CalculateEditable runs, which of DefaultValueOrBinding, IdentityIncrementStr and
                // IdentitySeedStr are editable.
                if (_identity != value)
                {
                    _identity = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Identity increment of the current column.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual string IdentityIncrement
        {
            get { return _identityIncrement; }
            set
            {
                if (_identityIncrement != value)
                {
                    _identityIncrement = value;
                    notifyAboutChanges();
                }
            }
        }

        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        [GlobalizedName("Identity increment")]
        [GlobalizedCategory("General")]
        [PropertyOrder(100)]
        public virtual string IdentityIncrementStr
        {
            get { return IdentityIncrement.ToString(); }
            // Grid input passes through DoeUtils.ValidateIntegerSimplify with "1", the field's
            // starting value, as its second argument before it reaches the raw setter.
            set { IdentityIncrement = DoeUtils.ValidateIntegerSimplify(value, "1"); }
        }

        /// <summary>
        /// Identity seed of the current column.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual string IdentitySeed
        {
            get { return _identitySeed; }
            set
            {
                if (_identitySeed != value)
                {
                    _identitySeed = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrder(90)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Identity seed")]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        public virtual string IdentitySeedStr
        {
            get { return IdentitySeed.ToString(); }
            // Same handling as IdentityIncrementStr, applied to the seed.
            set { IdentitySeed = DoeUtils.ValidateIntegerSimplify(value, "1"); }
        }

        /// <summary>
        /// Precision of the current column.
        /// </summary>
        [GlobalizedName("Precision")]
        [GlobalizedCategory("General")]
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        [PropertyOrder(120)]
        public virtual int Precision
        {
            get
            {
                if (DataType != null)
                {
                    return DataType.Precision;
                }

                // Returned when there is no data type.
                return -1; // just in case
            }
            set
            {
                // The change check uses the raw value, but the stored value is what
                // DoeUtils.ValidateInteger returns for the type's precision range, with the
                // default precision given for both fallback arguments, converted back by
                // ConvertToInt; DataType is read without a null check.
                if (DataType.Precision != value)
                {
                    DataType.Precision =
                        DoeUtils.ConvertToInt(
                            DoeUtils.ValidateInteger(value.ToString(), DataType.MinPrecision, DataType.MaxPrecision,
                                                     DataType.DefaultPrecision.ToString(),
                                                     DataType.DefaultPrecision.ToString()), 1);
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Scale of the current column.
        /// </summary>
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        [GlobalizedName("Scale")]
        [GlobalizedCategory("General")]
        [PropertyOrder(130)]
        public virtual int Scale
        {
            get
            {
                if (DataType != null)
                {
                    return DataType.Scale;
                }
                return -1; // just in any case
            }
            set
            {
                // Same pattern as Precision, using the type's scale range and default scale.
                if (DataType.Scale != value)
                {
                    DataType.Scale =
                        DoeUtils.ConvertToInt(
                            DoeUtils.ValidateInteger(value.ToString(), DataType.MinScale, DataType.MaxScale,
                                                     DataType.DefaultScale.ToString(), DataType.DefaultScale.ToString()),
                            1);
                    notifyAboutChanges();
                }
            }
        }
        #endregion

        #region Extended
        /// <summary>
        /// Indicates if the column is rowguid column.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if it is rowguid column; otherwise, <c>false</c>.
        /// </value>
        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        [PropertyOrder(140)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Is rowguid")]
        public virtual bool IsRowGuid
        {
            get { return _isRowGuid; }
            set
            {
                // Shown and editable only for uniqueidentifier columns; when true, GetScriptColumn
                // adds ROWGUIDCOL after the type and any XML clause.
                if (_isRowGuid != value)
                {
                    _isRowGuid = value;
                    notifyAboutChanges();
                }
            }
        }

        [GlobalizedName("Schema collection")]
        [System.ComponentModel.Editor(typeof(XmlSchemaCollectionEditor), typeof(UITypeEditor))]
        [System.ComponentModel.Browsable(true)]
        [PropertyOrder(150)]
        [GlobalizedCategory("General")]
        public virtual EditorData XmlSchemaCollectionBrowsable
        {
            get
            {
                // property for which we need to show the browser
                if (DataType == null)
                    return null;
                // The full name is owner, the dot delimiter and name; it is empty whenever there
                // is no XML name, even if an owner is set.
                var xmlFullName =
                    string.IsNullOrEmpty(DataType.XmlName)
                        ? string.Empty
                        : DataType.XmlOwner + ConstStrings.SqlDelimiter_Dot + DataType.XmlName;
                var ed = new EditorData(xmlFullName);

                // general editor properties
                if (ed.ValuesList == null)
                {
                    // ValuesList always ends up with exactly two entries, owner then name, or two
                    // empty strings when there is no schema constraint; the setter depends on that
                    // two-entry shape.
                    ed.ValuesList = new ArrayList();
                }
                else
                {
                    ed.ValuesList.Clear();
                }

                ed.Connection = Connection;

                // TempValueDatabaseName comes only from the delegate here, without
                // GetDatabaseName's fallback to the connection.
                if (_getDatabaseNameHandler != null)
                    ed.TempValueDatabaseName = _getDatabaseNameHandler.Invoke();

                // set data
                if (string.IsNullOrEmpty(xmlFullName))
                {
                    // if there is no constraint, then add None option and disallow to connect to other things
                    ed.ObjectValue = string.Empty;
                    ed.ToStringValue = ConstStrings.None;
                    // blank values
                    ed.ValuesList.Add(string.Empty);
                    ed.ValuesList.Add(string.Empty);
                }
                else
                {
                    // set value for the editor
                    ed.ObjectValue = xmlFullName;
                    // within the browser we need to use separated XML schema owner and XML document constraint
                    ed.ValuesList.Add(DataType.XmlOwner);
                    ed.ValuesList.Add(DataType.XmlName);
                }
                return ed;
            }
            set
            {
                // Only a two-entry list is accepted, with entry 0 becoming the owner and entry 1
                // the name; any other shape leaves the XML settings untouched and raises no
                // notification.
                if (value.ValuesList != null && value.ValuesList.Count == 2)
                {
                    DataType.XmlOwner = value.ValuesList[0].ToString();
                    DataType.XmlName = value.ValuesList[1].ToString();
                    notifyAboutChanges();
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual string XmlDocOwner
        {
            // Unlike XmlDocName, this getter reads DataType without a null check; the setter
            // notifies even when the value is unchanged.
            get
            {
                return this.DataType.XmlOwner;
            }
            set
            {
                this.DataType.XmlOwner = value;
                notifyAboutChanges();
            }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual string XmlDocName
        {
            get
            {
                // Empty when there is no data type.
                return this.DataType == null ? string.Empty : this.DataType.XmlName;
            }
            set
            {
                this.DataType.XmlName = value;
                notifyAboutChanges();
            }
        }

        [Quest.Toad.Doe.Testing.Changes.TestingAttribute(false)]
        [System.ComponentModel.Browsable(true)]
        [PropertyOrder(160)]
        [GlobalizedCategory("General")]
        [GlobalizedName("XML document/content")]
        public virtual EnumXmlDocumentOrContent XmlDocumentOrContent
        {
            get
            {
                // Falls back to Content without a data type; GetScriptColumn writes this value
                // only for xml columns that have a schema name.
                return this.DataType == null ? EnumXmlDocumentOrContent.Content : this.DataType.XmlDocumentOrContent;
            }
            set
            {
                this.DataType.XmlDocumentOrContent = value;
                notifyAboutChanges();
            }
        }

        /// <summary>
        /// The extended properties of the current column.
        /// </summary>
        [GlobalizedName("Extended properties")]
        [PropertyOrder(170)]
        [GlobalizedCategory("General")]
        [System.ComponentModel.TypeConverter(typeof(ExtendedPropertiesTypeConverter))]
        [System.ComponentModel.Editor(typeof(ExtendedPropertiesEditor), typeof(UITypeEditor))]
        public ExtendedPropertiesPL ExtendedProperties
        {
            get
            {
                // On Azure the property returns null, and CalculateVisible hides it there.
                if (Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
                {
                    return null;
                }
                // When DoeUtils.CompareDatabaseNames reports the same name as the last read, the
                // comparison style lookup is skipped; a different name triggers
                // DoeUtils.GetDatabaseComparisonStyle, and an empty name resets the style to
                // Default.
                string sDatabaseName = this.GetDatabaseName();
                if (string.IsNullOrEmpty(sDatabaseName))
                {
                    extProperties.ComparisonStyle = EnumCollationComparisonStyle.Default;
                }
                else if (DoeUtils.CompareDatabaseNames(sDatabaseName, this._sDatabaseNamePrevious) != 0)
                {
                    extProperties.ComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(this._connection, sDatabaseName);
                }
                this._sDatabaseNamePrevious = sDatabaseName;
                return extProperties;
            }
            set
            {
                // Only the reference is replaced; no change notification is raised.
                if (extProperties != value)
                {
                    extProperties = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Asks the delegate first and falls back to the connection's current database through
        /// Db(); the result is null when neither gives a name.
        /// </summary>
        private string GetDatabaseName()
        {
            string sDatabaseName = null;
            if (null != _getDatabaseNameHandler)
            {
                sDatabaseName = _getDatabaseNameHandler.Invoke();
            }
            if (String.IsNullOrEmpty(sDatabaseName) && (_connection != null))
            {
                sDatabaseName = _connection.Db().Database;
            }
            return sDatabaseName;
        }

        // Column property, keeps the original information
        public virtual ColumnProperties2 OriginalColumnProp
        {
            get { return _OriginalColumnProp; }
            set { _OriginalColumnProp = value; }
        }

        /// <summary>
        /// Primary key for the current column.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual int IsPK
        {
            get { return _isPK; }
            set
            {
                if (_isPK != value)
                {
                    _isPK = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Gets the data type string with length.
        /// </summary>
        /// <value>The data type with length.</value>
        [System.ComponentModel.Browsable(false)]
        public string DataTypeWithLength
        {
            get
            {
                if (DataType != null)
                {
                    // Uses the data type's display string; null when there is no data type.
                    return DataType.DataTypeStrBrowsable;
                }

                return null;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string Id
        {
            // Settable, so callers can replace the generated GUID.
            get { return _id; }
            set { _id = value; }
        }
        #endregion

        #region Access methods
        #region Connection

        [System.ComponentModel.Browsable(false)]
        public virtual IConnection Connection
        {
            get
            {
                return _connection;
            }
        }
        #endregion

        [System.ComponentModel.Browsable(false)]
        public virtual EnumActionType ActionType
        {
            get
            {
                return _actionType;
            }
        }

         [System.ComponentModel.Browsable(false)]
        public bool CollattionAvailability
        {
            // True only when there is no formula, the standard type is one of the eight character
            // types (char, nchar, ntext, nvarchar, text, varchar, varcharMax, nvarcharMax) and the
            // data type is flagged as standard; for example, nvarchar without a formula gives
            // true, while int or any computed column gives false.
            get
            {
                bool result = false;
                if (String.IsNullOrEmpty(Formula))
                {
                    if ((DataType.DataTypeStandard == EnumDataTypeStandard.char_) || (DataType.DataTypeStandard == EnumDataTypeStandard.nchar_) || (DataType.DataTypeStandard == EnumDataTypeStandard.ntext_) || (DataType.DataTypeStandard == EnumDataTypeStandard.nvarchar_) || (DataType.DataTypeStandard == EnumDataTypeStandard.text_) || (DataType.DataTypeStandard == EnumDataTypeStandard.varcharMax_) || (DataType.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_) || (DataType.DataTypeStandard == EnumDataTypeStandard.varchar_))
                    {
                        return DataType.DataTypeStandardIndicator;
                    }
                }
                    return result;
            }
           
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Grids and lists that print the object show the column name.
            return ColumnName;
        }

        #endregion

        /// <summary>
        /// Does nothing when there is no data type, leaving earlier flags in place; data types not
        /// flagged as standard are treated as nvarchar in every type-based rule below.
        /// </summary>
        protected override void CalculateVisible()
        {
            if (DataType != null)
            {
                var isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection);
                EnumDataTypeStandard dt = EnumDataTypeStandard.nvarchar_;
                if (DataType.DataTypeStandardIndicator == true)
                {
                    dt = DataType.DataTypeStandard;
                }
                else
                {
                    dt = EnumDataTypeStandard.nvarchar_;
                }

                SetVisible("ColumnName", true);
                // Exactly one collation row is visible: the editable CollationBrowsable for
                // character types, the read-only Collation for all others.
                SetVisible("CollationBrowsable", CollattionAvailability);
                SetVisible("Collation", !CollattionAvailability);
                SetVisible("DataType", true);
                SetVisible("DefaultValueOrBinding", (dt != EnumDataTypeStandard.timestamp_));

                SetVisible("Description", !isAzure);
                SetVisible("Formula", true);
                SetVisible("Length", DataType.AllowLength);
                SetVisible("Identity", IdentityAllow);
                // Must follow SetVisible("Identity") because it copies that flag, so the seed and
                // increment rows show exactly when Identity does.
                SetVisible("IdentityIncrementStr", GetVisible("Identity"));
                SetVisible("IdentitySeedStr", GetVisible("Identity"));
                SetVisible("Precision", DataType.AllowPrecision);
                SetVisible("Scale", DataType.AllowScale);
                // On Azure the row guid, description, extended properties and both XML rows are
                // hidden.
                SetVisible("IsRowGuid", dt == EnumDataTypeStandard.uniqueidentifier_ && !isAzure);
                SetVisible("ExtendedProperties", !isAzure);

                SetVisible("NotNull", this.allowNullFieldVisible);

                SetVisible("XmlDocumentOrContent", dt == EnumDataTypeStandard.xml_ && !isAzure);
                SetVisible("XmlSchemaCollectionBrowsable", dt == EnumDataTypeStandard.xml_ && !isAzure);
            }
        }
        /// <summary>
        /// Indicates if the identity option is allowed.
        /// </summary>
        /// <value><c>true</c> if identity allow; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Browsable(false)]
        public bool IdentityAllow
        {
            // Checks the column's own standard type first, then the standard type of its
            // ParentUdtType; with neither, identity is not allowed. For example, a type whose
            // ParentUdtType is standard bigint allows identity.
            get
            {
                if (DataType.DataTypeStandardIndicator == true)
                {
                    return GetIdentityAllow(DataType.DataTypeStandard);
                }
                else if (DataType.ParentUdtType != null && DataType.ParentUdtType.DataTypeStandardIndicator == true)
                {
                    return GetIdentityAllow(DataType.ParentUdtType.DataTypeStandard);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Private, but the static GetScriptColumn in this class reads it to choose between the
        /// script form and the raw default.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private string DefaultValueOrBindingForScript
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _sDefaultValueOrBindingForScript;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _sDefaultValueOrBindingForScript = value;
            }
        }

        /// <summary>
        /// Six types qualify: bigint, decimal, int, numeric, smallint and tinyint; every other
        /// type, float and uniqueidentifier included, returns false.
        /// </summary>
        private static bool GetIdentityAllow(EnumDataTypeStandard datatypeEnum)
        {
            return (
                datatypeEnum == EnumDataTypeStandard.bigint_
                || datatypeEnum == EnumDataTypeStandard.decimal_
                || (datatypeEnum == EnumDataTypeStandard.int_)
                || datatypeEnum == EnumDataTypeStandard.numeric_
                || datatypeEnum == EnumDataTypeStandard.smallint_
                || datatypeEnum == EnumDataTypeStandard.tinyint_
                   );
        }

        protected override void CalculateEditable()
        {
            // A formula takes precedence over the data type: every row is locked, then only
            // Formula and ColumnName are reopened, with ExtendedProperties reopened at the end.
            if (!String.IsNullOrEmpty(Formula))
            {
                SetEditableAll(false);
                SetEditable("Formula", true);
                SetEditable("ColumnName", true);
            }
            else if (DataType != null)
            {
                EnumDataTypeStandard dt = EnumDataTypeStandard.nvarchar_;
                if (DataType.DataTypeStandardIndicator == true)
                {
                    dt = DataType.DataTypeStandard;
                }
                else
                {
                    dt = EnumDataTypeStandard.nvarchar_;
                }

                SetEditable("ColumnName", true);
                // Both collation rows follow the same eight character types as
                // CollattionAvailability; the formula case is already handled by the branch above.
                SetEditable("CollationBrowsable",(dt == EnumDataTypeStandard.char_) || (dt == EnumDataTypeStandard.nchar_) || (dt == EnumDataTypeStandard.ntext_) || (dt == EnumDataTypeStandard.nvarchar_) || (dt == EnumDataTypeStandard.varcharMax_) || (dt == EnumDataTypeStandard.nvarcharMax_) || (dt == EnumDataTypeStandard.text_) || (dt == EnumDataTypeStandard.varchar_));
                SetEditable("Collation",(dt == EnumDataTypeStandard.char_) || (dt == EnumDataTypeStandard.nchar_) || (dt == EnumDataTypeStandard.ntext_) || (dt == EnumDataTypeStandard.nvarchar_) || (dt == EnumDataTypeStandard.varcharMax_) || (dt == EnumDataTypeStandard.nvarcharMax_) || (dt == EnumDataTypeStandard.text_) || (dt == EnumDataTypeStandard.varchar_));
                SetEditable("DataType", true);
                // The default value is locked for timestamp columns and for identity columns.
                SetEditable("DefaultValueOrBinding", dt != EnumDataTypeStandard.timestamp_ && !Identity );
                SetEditable("Description", true);
                SetEditable("Formula", true);
                SetEditable("Length", DataType.AllowLength);
                SetEditable("Identity", IdentityAllow);
                // Seed and increment are editable only while Identity is on, whether or not the
                // type allows identity.
                SetEditable("IdentityIncrementStr", Identity);
                SetEditable("IdentitySeedStr", Identity);
                SetEditable("NotNull", true);
                SetEditable("Precision", DataType.AllowPrecision);
                SetEditable("Scale", DataType.AllowScale);
                SetEditable("IsRowGuid", dt == EnumDataTypeStandard.uniqueidentifier_);
                // This later call decides NotNull editability, replacing the true set a few lines
                // above.
                SetEditable("NotNull", allowNullFieldVisible);
                // The document/content choice unlocks only once both the schema owner and the
                // schema name are set.
                SetEditable("XmlDocumentOrContent", dt == EnumDataTypeStandard.xml_ && !string.IsNullOrEmpty(DataType.XmlOwner) && !string.IsNullOrEmpty(DataType.XmlName));
                SetEditable("XmlSchemaCollectionBrowsable", true);
            }
            // Applies in every branch, including after SetEditableAll(false) and when DataType is
            // null.
            SetEditable("ExtendedProperties", true);
        }

        /// <summary>
        /// Notifies the object that it was changed and all readers should be also notified
        /// </summary>
        protected void notifyAboutChanges()
        {
            // Calls the base class's OnPropertiesUpdated with this instance as sender and no
            // argument object; every changing setter in this class goes through here.
            this.OnPropertiesUpdated(this, null);
        }

        public static ColumnProperties2 FindColumnProperties(IList<ColumnProperties2> ilstcolumnProperties,
                                                             string sColumnName)
        {
            int nIndexFound = int.MinValue;
            // The index from the overload below is discarded.
            return FindColumnProperties(ilstcolumnProperties, sColumnName, out nIndexFound);
        }

        /// <summary>
        /// Linear scan that returns the first column whose name DoeUtils.CompareDBObjectsNames
        /// reports equal; with no match or an empty list it returns null and leaves nIndexFound at
        /// int.MinValue.
        /// </summary>
        public static ColumnProperties2 FindColumnProperties(IList<ColumnProperties2> ilstcolumnProperties,
                                                             string sColumnName, out int nIndexFound)
        {
            nIndexFound = int.MinValue;
            ColumnProperties2 columnPropertyFound = null;

            for (int nIndexCnt = 0; nIndexCnt < ilstcolumnProperties.Count; nIndexCnt++)
            {
                if (CompareColumnNames(ilstcolumnProperties[nIndexCnt], sColumnName) == 0)
                {
                    columnPropertyFound = ilstcolumnProperties[nIndexCnt];
                    nIndexFound = nIndexCnt;
                    break;
                }
            }

            return columnPropertyFound;
        }

        /// <summary>
        /// Finds the column properties in the list by comparing all their fields
        /// </summary>
        /// <param name="ilstcolumnProperties">The list of column properties.</param>
        /// <param name="columnPropertyToFind">The column property to look for in the list.</param>
        /// <param name="compareColumnName">if set to <c>true</c> comparing of columns will include name of the column.</param>
        /// <returns></returns>
        public static ColumnProperties2 FindColumnProperties(IList<ColumnProperties2> ilstcolumnProperties,
                                                             ColumnProperties2 columnPropertyToFind,
                                                             bool compareColumnName)
        {
            int nIndexFound = int.MinValue;
            // The index from the overload below is discarded.
            return FindColumnProperties(ilstcolumnProperties, columnPropertyToFind, compareColumnName, out nIndexFound);
        }

        /// <summary>
        /// Finds the column properties in the list by comparing all their fields
        /// </summary>
        /// <param name="ilstcolumnProperties">The list of column properties.</param>
        /// <param name="columnPropertyToFind">The column property to look for in the list.</param>
        /// <param name="nIndexFound">The index of the item that was found in the list.</param>
        /// <param name="compareColumnName">if set to <c>true</c> comparing of columns will include name of the column.</param>
        /// <returns></returns>
        public static ColumnProperties2 FindColumnProperties(IList<ColumnProperties2> ilstcolumnProperties,
                                                             ColumnProperties2 columnPropertyToFind,
                                                             bool compareColumnName, out int nIndexFound)
        {
            // Linear scan that returns the first item for which IsDifferent reports no difference;
            // with no match it returns null and leaves the index at int.MinValue.
            nIndexFound = int.MinValue;
            ColumnProperties2 columnPropertyFound = null;

            for (int nIndexCnt = 0; nIndexCnt < ilstcolumnProperties.Count; nIndexCnt++)
            {
                if (!ilstcolumnProperties[nIndexCnt].IsDifferent(columnPropertyToFind, compareColumnName))
                {
                    columnPropertyFound = ilstcolumnProperties[nIndexCnt];
                    nIndexFound = nIndexCnt;
                    break;
                }
            }

            return columnPropertyFound;
        }

        public static int CompareColumnNames(ColumnProperties2 columnPropertiesFirst,
                                             ColumnProperties2 columnPropertiesSecond)
        {
            // Delegates to the string overload, so the second column must not be null.
            int nResult = CompareColumnNames(columnPropertiesFirst, columnPropertiesSecond.ColumnName);
            return nResult;
        }


        public static int CompareColumnNames(ColumnProperties2 columnProperties, string sColumnNameToCheck)
        {
            // Name matching is left to DoeUtils.CompareDBObjectsNames, whose rules can differ from
            // the ordinal string comparison IsDifferent uses.
            int nResult = DoeUtils.CompareDBObjectsNames(columnProperties.ColumnName, sColumnNameToCheck);
            return nResult;
        }

        /// <summary>
        /// Indicates weather values of the current column properties is not equal to values
        /// of the specified column properties.
        /// Includes name of the column.
        /// </summary>
        /// <param name="columnProperties">The column properties to compare to.</param>
        /// <param name="compareColumnName">if set to <c>true</c> comparing of columns will include name of the column.</param>
        /// <returns>True if values of properties are different and false if the same</returns>
        public bool IsDifferent(ColumnProperties2 columnProperties, bool compareColumnName)
        {
            // Checks all fourteen values without stopping early and returns true if any differs.
            // Strings such as ColumnName, Collation, Description, Formula, the default and the
            // identity values use ordinal equality, so a name differing only in case counts as
            // different; NotNull, Length, Precision and Scale compare the derived getter values.
            var result = false;
            if ((ColumnName) != (columnProperties.ColumnName))
            {
                result = true;
            }

            if ((Collation) != (columnProperties.Collation))
            {
                result = true;
            }

            if (!DataTypeClass2.Equals(DataType, columnProperties.DataType))
            {
                result = true;
            }

            if ((DefaultValueOrBinding) != (columnProperties.DefaultValueOrBinding))
            {
                result = true;
            }

            if ((Description) != (columnProperties.Description))
            {
                result = true;
            }

            if ((Formula) != (columnProperties.Formula))
            {
                result = true;
            }

            if ((Length) != (columnProperties.Length))
            {
                result = true;
            }

            if ((Identity) != (columnProperties.Identity))
            {
                result = true;
            }

            if ((IdentityIncrement) != (columnProperties.IdentityIncrement))
            {
                result = true;
            }

            if ((IdentitySeed) != (columnProperties.IdentitySeed))
            {
                result = true;
            }

            if ((NotNull) != (columnProperties.NotNull))
            {
                result = true;
            }

            if ((Precision) != (columnProperties.Precision))
            {
                result = true;
            }

            if ((Scale) != (columnProperties.Scale))
            {
                result = true;
            }

            if ((IsRowGuid) != (columnProperties.IsRowGuid))
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Indicates weather extended properties of the current column is not equal to values
        /// of the specified column properties.
        /// </summary>
        /// <param name="columnProperties">The column properties to compare to.</param>
        /// <returns>True if values of properties are different and false if the same</returns>
        public bool IsDifferentExtendedProperties(ColumnProperties2 columnProperties)
        {
            bool bReturn = true;

            return bReturn;
        }

        /// <summary>
        /// Adds to the 'StringBuilder' the T-SQL script of the current column.
        /// </summary>
        /// <param name="columnProperties">The object representing the properties of the current column.</param>
        /// <param name="sbScript">Destination object.</param>
        /// <param name="scriptOptions">The settings to be applied on the script of the current column.</param>
        /// <returns>'StringBuilder' object representing the T-SQL script of the current column.</returns>
        public static StringBuilder GetScriptColumn(ColumnProperties2 columnProperties, StringBuilder sbScript, 
            ScriptOptions scriptOptions)
        {
            // A null scriptOptions falls back to the column's own ScriptOptions, which is what
            // CompareTo relies on.
            if (scriptOptions == null)
            {
                scriptOptions = columnProperties.ScriptOptions;
            }

            // A non-computed column is written in this order: name, type, optional XML schema
            // clause, ROWGUIDCOL, COLLATE, IDENTITY, DEFAULT, then NULL or NOT NULL. For example,
            // an identity int column Id with seed "1", increment "1" and no default gives the
            // bracketed name, the int type string, IDENTITY with (1, 1), then NOT NULL, because
            // identity forces NotNull.
            if (String.IsNullOrEmpty(columnProperties.Formula))
            {
                // An empty name is skipped, so only the type and its options are written.
                if (!String.IsNullOrEmpty(columnProperties.ColumnName))
                {
                    sbScript.Append(DoeUtils.EncloseInSquareBrackets(columnProperties.ColumnName)).Append(
                        ConstStrings.SqlDelimiter_Blank);
                }
                sbScript.Append(columnProperties.DataType.DataTypeStrForScript);

                // The XML clause is added only for a standard xml type that has a schema name; the
                // owner part is left out when XmlDocOwner is empty.
                if (columnProperties.DataType.DataTypeStandardIndicator && columnProperties.DataType.DataTypeStandard == EnumDataTypeStandard.xml_
                                    && !String.IsNullOrEmpty(columnProperties.XmlDocName))
                {
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_RoundOpen);
                    sbScript.Append(AttributeUtils.GetScriptString(columnProperties.XmlDocumentOrContent)).Append(
                        ConstStrings.SqlDelimiter_Blank);
                    sbScript.Append(DoeUtils.EncloseInSquareBrackets(
                        String.IsNullOrEmpty(columnProperties.XmlDocOwner) ? new[] { columnProperties.XmlDocName } : new[] { columnProperties.XmlDocOwner, columnProperties.XmlDocName }));
                    sbScript.Append(ConstStrings.SqlDelimiter_RoundClose);
                }

                if (columnProperties.IsRowGuid)
                {
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_ROWGUIDCOL);
                }

                // COLLATE is written only when a collation is set, the options enable it and
                // CollattionAvailability allows it for the type.
                if (!String.IsNullOrEmpty(columnProperties.Collation) && scriptOptions.ScriptCollationEnabled && columnProperties.CollattionAvailability)
                {
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_COLLATE);
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(columnProperties.Collation);
                }

                // IDENTITY needs the flag, an identity-capable type and options that don't
                // suppress identity info; the seed is written before the increment.
                if (columnProperties.Identity && columnProperties.IdentityAllow && !scriptOptions.NoIdentityInfoEnabled)
                {
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_IDENTITY);
                    sbScript.Append(ConstStrings.SqlDelimiter_RoundOpen).Append(columnProperties.IdentitySeed).Append(
                        ConstStrings.SqlDelimiter_Comma);
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(columnProperties.IdentityIncrement).Append(
                        ConstStrings.SqlDelimiter_RoundClose);
                }

                if (!String.IsNullOrEmpty(columnProperties.DefaultValueOrBinding))
                {
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_DEFAULT).Append(
                        ConstStrings.SqlDelimiter_Blank);
                    // Appends the script form of the default when tracking was turned on by a
                    // non-null DefaultValueOrBindingForScript; otherwise the raw value is used.
                    sbScript.Append(columnProperties.DefaultValueOrBindingForScript ?? columnProperties.DefaultValueOrBinding);
                }

                // Always ends with an explicit NULL or NOT NULL taken from the derived NotNull.
                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(columnProperties.NotNull
                                                                  ? ConstStrings.SqlKeyWord_NOT_NULL
                                                                  : ConstStrings.SqlKeyWord_NULL);
            }
            else
            {
                // A computed column writes only the bracketed name and AS with the formula,
                // skipping the empty-name check used above; type, collation, identity, default and
                // nullability are left out.
                sbScript.Append(DoeUtils.EncloseInSquareBrackets(columnProperties.ColumnName)).Append(
                    ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlKeyWord_AS).Append(ConstStrings.SqlDelimiter_Blank).Append(
                    columnProperties.Formula);
            }

            return sbScript;
        }

        /// <summary>
        /// Builds column objects from cached table metadata. With invalidateCache set, the table
        /// entry is invalidated before its columns are read, and the table column entry and the
        /// COLUMNINFO live-cache entry are invalidated afterwards.
        /// </summary>
        public static List<ColumnProperties2> LoadTableColumns(IConnection connection,
                                                               GetDatabaseNameDelegate getDatabaseNameMethod,
                                                               IEnumerable<EnumDataTypeStandard> standardTypesList,
                                                               bool allowTableType, string sDatabaseName,
                                                               string sSchemaName, string sTableName,
                                                               bool invalidateCache)
        {
            var lstcolumnProperties = new List<ColumnProperties2>(0);
            var tableTrl = TableTrl.GetTableTrl(connection, sDatabaseName, sSchemaName, sTableName);
           
            if (invalidateCache && tableTrl != null)
            {
                tableTrl.InvalidateCache();
            }

            // An unknown table gives an empty list, not null.
            if (tableTrl == null)
            {
                return lstcolumnProperties;
            }

            var trlCollection = tableTrl.GetColumnTrls();
            var tableColTrl = TableColumnTrl.GetTrl(connection, sDatabaseName, sSchemaName, sTableName);

            if (invalidateCache)
            {
                tableColTrl.InvalidateCache();
            }

            if (invalidateCache)
            {
                // The live-cache key is the table's location with "/COLUMNINFO" appended.
                var key = TableTrl.GetTableTrlLocation(connection, sDatabaseName, sSchemaName, sTableName) + @"/COLUMNINFO";
                Cache.LiveCache.InvalidateCache(key, true);
            }

            lstcolumnProperties = new List<ColumnProperties2>(trlCollection.Count);

            foreach (ColumnTrl col in trlCollection)
            {
                // Each column is built with script tracking on (the last argument is true) and
                // then filled through setters, so every assignment raises a notification.
                var cp = new ColumnProperties2(connection, getDatabaseNameMethod, standardTypesList, allowTableType, EnumActionType.Create,
                   new DataTypeClass2(connection, getDatabaseNameMethod, standardTypesList, allowTableType), true);
                cp.ColumnName = col.Name;
                // DataType has to be set before Precision, Scale and Length below, because those
                // setters validate against the new type's ranges.
                cp.DataType = new DataTypeClass2(connection, getDatabaseNameMethod, standardTypesList, allowTableType,
                                                 col.Datatype);
                if (col.PrimaryKey)
                {
                    cp.IsPK = 1;
                }
                else
                {
                    cp.IsPK = 0;
                }

                cp.Collation = col.Collation;
                cp.Identity = col.IsIdentity;
                cp.Precision = col.PrecisionSize;
                cp.Scale = col.ScaleSize;
                cp.Length = col.Length;

                // The list keeps the order of the metadata collection.
                lstcolumnProperties.Add(cp);
            }

            return lstcolumnProperties;
        }
        #region IComparable Members

        public int CompareTo(object obj)
        {
            // A null argument or one that is not a ColumnProperties2 returns -1, which places this
            // instance first.
            if (obj == null)
                return -1;
            if (!(obj is ColumnProperties2))
                return -1;

            // Columns are ordered by their generated scripts, each built with its own
            // ScriptOptions; two columns whose scripts match compare as 0 even if fields that are
            // never scripted, such as Description, differ.
            var myStringBuilder1 = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            var myStringBuilder2 = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);

            //Make a simple compare of each fields of both objects
            GetScriptColumn(this, myStringBuilder1, null);
            GetScriptColumn((ColumnProperties2)obj, myStringBuilder2, null);

            // ignoreCase is false, so the culture-sensitive comparison also tells apart names that
            // differ only in case.
            int retval = String.Compare(myStringBuilder1.ToString(), myStringBuilder2.ToString(), false);

            return retval;
        }

        #endregion
    }
}
