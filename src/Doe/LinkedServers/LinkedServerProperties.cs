/*
 * Models one SQL Server linked server for a property grid and turns the user's edits into T-SQL.
 * Values live in two LinkedServerPropertiesStruct fields: the one being edited and a baseline that
 * script generation compares against. The constructor and LoadLogins must fill both fields before
 * any GetScript call. Public setters write the edited struct and raise OnPropertiesUpdated when a
 * value changes, while CalculateVisible and CalculateEditable hide or lock grid rows by product
 * type, server version and action. Scripts use sp_addlinkedserver, sp_serveroption and the
 * linked-login procedures in msdb, and each is appended to a caller's StringBuilder or returned as
 * a new string; static helpers also script and run sp_testlinkedserver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.AgentProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.LinkedServers;
using Quest.Toad.Trl;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.Notification;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.ActionManagement;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using DevExpress.XtraBars;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.LinkedServers
{
    /// <summary>
    /// Drives BaseGlobalizedObject through DefaultVisible, DefaultEditable, SetVisible, SetEditable
    /// and OnPropertiesUpdated. The Globalized*, PropertyOrder and Editor attributes place each
    /// public property in the grid and choose its editor.
    /// </summary>
    public sealed class LinkedServerProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Starting capacity for every StringBuilder these methods create when the caller passes
        /// none; a longer script just grows the builder.
        /// </summary>
        public const int InitialScriptLength = 1024 ;

        /// <summary>
        /// Cached provider Trl behind ProviderNameBrowsable. It stays null until it is looked up
        /// from the provider name in the edited struct or set through the grid.
        /// </summary>
        ITrl _itrlProviderTrl = null ;
        /// <summary>
        /// Trl the object was opened from. Its Connection serves every server lookup and version
        /// check, and LoadProperties parses the linked server name from it.
        /// </summary>
        private ITrl _itrl;

        /// <summary>
        /// Values being edited; every grid property reads and writes here.
        /// </summary>
        LinkedServerPropertiesStruct _linkedServerPropertiesStruct = LinkedServerPropertiesStruct.Default;
        /// <summary>
        /// Baseline that scripts compare against. For Create it stays at Default, so every option
        /// where the edited DefaultSpecial values differ from Default gets scripted. For Alter the
        /// constructor replaces it with a CloneDeep of the loaded values.
        /// </summary>
        LinkedServerPropertiesStruct _linkedServerPropertiesStructOriginal = LinkedServerPropertiesStruct.Default;

        /// <summary>
        /// Selects Create, CreateLike or Alter handling for loading, editing rules and scripting;
        /// it is set only in the constructor.
        /// </summary>
        EnumActionType _actionType = EnumActionType.Create;

        /// <summary>
        /// Product name put back when IsSqlServerProduct is switched off again; it is saved each
        /// time that flag is switched on.
        /// </summary>
        string _sProductNameOnServerTypeChange = LinkedServerPropertiesStruct.Default.ProductName ;

        /// <summary>
        /// Loads values from the Trl at once, then sets the baseline according to the action type.
        /// </summary>
        public LinkedServerProperties(ITrl itrl, EnumActionType actionType)
        {
            // Every property starts visible and editable; CalculateVisible and CalculateEditable
            // narrow that.
            DefaultVisible = true;
            DefaultEditable = true;

            _itrl = itrl;
            _actionType = actionType;

            // Must run before the baseline is set below, because the baseline takes its name or
            // its full copy from what this loads.
            LoadProperties();

            // For CreateLike the baseline keeps Default values and takes only the source server's
            // name. IsLinkedServerNameCorrect can then require a new name, and every option that
            // differs from Default gets scripted.
            if (ActionType == EnumActionType.CreateLike)
            {
                _linkedServerPropertiesStructOriginal.LinkedServerName = _linkedServerPropertiesStruct.LinkedServerName;
                return;
            }
            if (ActionType == EnumActionType.Alter)
            {
                // For Alter the baseline is a CloneDeep of the loaded values, so scripts show only
                // what the user changed after loading.
                _linkedServerPropertiesStructOriginal = _linkedServerPropertiesStruct.CloneDeep();
            }
        }

        #region Properties

        /// <summary>
        /// Trl the object was built from; its Connection is used for provider, collation and login
        /// lookups.
        /// </summary>
        [Browsable(false)]
        public ITrl ITrlVal
        {
            get { return _itrl; }
        }

        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actionType; }
        }

        [Browsable(false)]
        public string LinkedServerName
        {
            get
            {
                return _linkedServerPropertiesStruct.LinkedServerName;
            }
            set
            {
                // Setters in this class notify only when the value changes, so assigning the same
                // value raises no update.
                if (_linkedServerPropertiesStruct.LinkedServerName != value)
                {
                    _linkedServerPropertiesStruct.LinkedServerName = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Named login mappings, filled by LoadLogins. They are hidden from the grid and from
        /// designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<LoginMappedProperties> Logins
        {
            get
            {
                return _linkedServerPropertiesStruct.Logins;
            }
            set
            {
                // Replacing the login list raises no update notification, unlike the scalar
                // setters.
                if (_linkedServerPropertiesStruct.Logins != value)
                {
                    _linkedServerPropertiesStruct.Logins = value;
                }
            }
        }

        /// <summary>
        /// Mapping applied to local logins that have no entry in Logins.
        /// </summary>
        [Browsable(false)]
        public LoginMappedProperties LoginsUnmappedDefault
        {
            get
            {
                return _linkedServerPropertiesStruct.LoginsUnmappedDefault;
            }
            set
            {
                LoginMappedProperties loginMappedPropertiesOld = LoginsUnmappedDefault;
                if (loginMappedPropertiesOld != value)
                {
                    LoginMappedProperties loginMappedPropertiesNew;
                    // A value whose Name is null means the mapping should go. The old settings are
                    // copied and only Name is set to null, which GetScriptLogins turns into
                    // sp_droplinkedsrvlogin. Any other value replaces the mapping as given.
                    if (value.Name == null)
                    {
                        loginMappedPropertiesNew = loginMappedPropertiesOld.CloneDeep();
                        loginMappedPropertiesNew.Name = value.Name;
                    }
                    else
                    {
                        loginMappedPropertiesNew = value;
                    }
                    _linkedServerPropertiesStruct.LoginsUnmappedDefault = loginMappedPropertiesNew;
                }
            }
        }

        [Browsable(false)]
        public bool IsLinkedServerNameCorrect
        {
            get
            {
                // True unless the action is CreateLike and the name still equals the source
                // server's name, which the constructor copied into the baseline. Example: source
                // 'LS1' and name left at 'LS1' gives false; after renaming to 'LS2' it gives true.
                return ((ActionType != EnumActionType.CreateLike) || !(_linkedServerPropertiesStruct.LinkedServerName.Equals(_linkedServerPropertiesStructOriginal.LinkedServerName)));
            }
        }

        /// <summary>
        /// Grid row labelled SQL server type. It has no field of its own and is derived from
        /// ProductName.
        /// </summary>
        [PropertyOrder(5)]
        [GlobalizedName("SQL server type")]
        [GlobalizedCategory("General")]
        public bool IsSqlServerProduct
        {
            get
            {
                // DoeUtils.CompareServerProductNames returns 0 when ProductName matches the
                // default SQL Server product name.
                return (0 == DoeUtils.CompareServerProductNames(ProductName, ConstStrings.SqlServerProductNameDefault));
            }
            set
            {
                // Switching on saves the current product name and sets the default; switching off
                // restores the saved name only if the product is currently the default. Example:
                // ProductName 'X', set true saves 'X' and sets the default; set false puts 'X'
                // back. Setting the state it already has changes nothing.
                bool bIsSqlServerProductOld = (0 == DoeUtils.CompareServerProductNames(ProductName, ConstStrings.SqlServerProductNameDefault));
                if (value && !bIsSqlServerProductOld)
                {
                    _sProductNameOnServerTypeChange = ProductName;
                    ProductName = ConstStrings.SqlServerProductNameDefault;
                }
                else if (!value)
                {
                    if (bIsSqlServerProductOld)
                    {
                        ProductName = _sProductNameOnServerTypeChange;
                    }
                }
            }
        }

        [PropertyOrder(10)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Product name")]
        public string ProductName
        {
            get
            {
                return _linkedServerPropertiesStruct.ProductName;
            }
            set
            {
                if (_linkedServerPropertiesStruct.ProductName != value)
                {
                    _linkedServerPropertiesStruct.ProductName = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// By this string OLE DB provider is identified.
        /// </summary>
        [Browsable(false)]
        public string ProviderName
        {
            get
            {
                // Derived from the cached provider Trl, so it is null when no provider is set.
                return (ProviderNameBrowsable == null) ? null : ProviderNameBrowsable.Name;
            }
            set
            {
                if (ProviderName != value)
                {
                    // Looks the provider up by name on the current connection and stores it
                    // through ProviderNameBrowsable, which also updates the struct and notifies.
                    ProviderNameBrowsable = ProviderTrl.GetProviderTrl(ITrlVal.Connection, value);
                }
            }
        }

        [PropertyOrder(20)]
        [GlobalizedName("Provider")]
        [TrlEditor("ProvidersList", TrlDisplayType.FullNameWithType, true)]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [GlobalizedCategory("General")]
        public ITrl ProviderNameBrowsable
        {
            get
            {
                // Lazy lookup that runs only when nothing is cached and the struct holds a
                // provider name; an empty name keeps returning null.
                if (_itrlProviderTrl == null && !String.IsNullOrEmpty(_linkedServerPropertiesStruct.ProviderName))
                {
                    _itrlProviderTrl = ProviderTrl.GetProviderTrl(ITrlVal.Connection, _linkedServerPropertiesStruct.ProviderName);
                }
                return _itrlProviderTrl;
            }
            set
            {
                _itrlProviderTrl = value;
                // Unlike the other setters, this one stores and notifies even when the same
                // provider is chosen again.
                _linkedServerPropertiesStruct.ProviderName = _itrlProviderTrl.Name;
                notifyAboutChanges();
            }
        }

        [Browsable(false)]
        public ITrl ProvidersList
        {
            get
            {
                // Its name matches the string given to the TrlEditor attribute on
                // ProviderNameBrowsable. Each get asks ProvidersListTrl for the connection's
                // provider list again.
                return ProvidersListTrl.GetProvidersListTrl(ITrlVal.Connection);

            }
        }


        [PropertyOrder(30)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Data source")]
        public string DataSource
        {
            get
            {
                return _linkedServerPropertiesStruct.DataSource;
            }
            set
            {
                if (_linkedServerPropertiesStruct.DataSource != value)
                {
                    _linkedServerPropertiesStruct.DataSource = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrder(40)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Provider string")]
        public string ProviderString
        {
            get
            {
                return _linkedServerPropertiesStruct.ProviderString;
            }
            set
            {
                if (_linkedServerPropertiesStruct.ProviderString != value)
                {
                    _linkedServerPropertiesStruct.ProviderString = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrder(50)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Location")]
        public string Location
        {
            get
            {
                return _linkedServerPropertiesStruct.Location;
            }
            set
            {
                if (_linkedServerPropertiesStruct.Location != value)
                {
                    _linkedServerPropertiesStruct.Location = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrder(60)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Catalog")]
        public string Catalog
        {
            get
            {
                return _linkedServerPropertiesStruct.Catalog;
            }
            set
            {
                if (_linkedServerPropertiesStruct.Catalog != value)
                {
                    _linkedServerPropertiesStruct.Catalog = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'collation compatible' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(70)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Collation compatible")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsCollationCompatible
        {
            get
            {
                return _linkedServerPropertiesStruct.IsCollationCompatible;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsCollationCompatible != value)
                {
                    _linkedServerPropertiesStruct.IsCollationCompatible = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'data access' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(80)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Data access")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsDataAccessEnabled
        {
            get
            {
                return _linkedServerPropertiesStruct.IsDataAccessEnabled;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsDataAccessEnabled != value)
                {
                    _linkedServerPropertiesStruct.IsDataAccessEnabled = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'rpc' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(90)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Rpc")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsRemoteLoginEnabled
        {
            get
            {
                return _linkedServerPropertiesStruct.IsRemoteLoginEnabled;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsRemoteLoginEnabled != value)
                {
                    _linkedServerPropertiesStruct.IsRemoteLoginEnabled = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'rpc out' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(100)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Rpc out")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsRpcOutEnabled
        {
            get
            {
                return _linkedServerPropertiesStruct.IsRpcOutEnabled;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsRpcOutEnabled != value)
                {
                    _linkedServerPropertiesStruct.IsRpcOutEnabled = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'use remote collation' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(110)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Use remote collation")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool UseRemoteCollation
        {
            get
            {
                return _linkedServerPropertiesStruct.UseRemoteCollation;
            }
            set
            {
                if (_linkedServerPropertiesStruct.UseRemoteCollation != value)
                {
                    _linkedServerPropertiesStruct.UseRemoteCollation = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Hidden from the grid; CollationNameBrowsable is the grid row that edits this value,
        /// which is scripted as 'collation name'.
        /// </summary>
        [Browsable(false)]
        public string CollationName
        {
            get
            {
                return _linkedServerPropertiesStruct.CollationName;
            }
            set
            {
                if (_linkedServerPropertiesStruct.CollationName != value)
                {
                    _linkedServerPropertiesStruct.CollationName = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrder(120)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Collation name")]
        [Editor(typeof(CollationEditor), typeof(UITypeEditor))]
        public EditorData CollationNameBrowsable
        {
            get 
            {
                // Each get builds a new EditorData for the CollationEditor. It carries the current
                // collation, the connection, and the action type in ExtendedProperties.
                EditorData editorData = new EditorData(CollationName);
                EditorData extendedProperties = new EditorData(ActionType.ToString());
                extendedProperties.ObjectValue = ActionType;
                editorData.ObjectValue = CollationName;
                editorData.Connection = this.ITrlVal.Connection;
                editorData.ExtendedProperties = extendedProperties;
                return editorData;
            }
            set
            {
                // A null value is ignored. Otherwise the editor's object value is turned into text
                // and trimmed, then stored through CollationName, which notifies on change.
                if (value != null)
                {
                    CollationName = value.ObjectValue.ToString().Trim();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'connect timeout', using the number's decimal text, when it
        /// differs from the baseline.
        /// </summary>
        [PropertyOrder(130)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Connection timeout")]
        public int ConnectTimeout
        {
            get
            {
                return _linkedServerPropertiesStruct.ConnectTimeout;
            }
            set
            {
                if (_linkedServerPropertiesStruct.ConnectTimeout != value)
                {
                    _linkedServerPropertiesStruct.ConnectTimeout = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'query timeout' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(140)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Query timeout")]
        public int QueryTimeout
        {
            get
            {
                return _linkedServerPropertiesStruct.QueryTimeout;
            }
            set
            {
                if (_linkedServerPropertiesStruct.QueryTimeout != value)
                {
                    _linkedServerPropertiesStruct.QueryTimeout = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'dist' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(150)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Distributor")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsDistributor
        {
            get
            {
                return _linkedServerPropertiesStruct.IsDistributor;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsDistributor != value)
                {
                    _linkedServerPropertiesStruct.IsDistributor = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'pub' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(160)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Publisher")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsPublisher
        {
            get
            {
                return _linkedServerPropertiesStruct.IsPublisher;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsPublisher != value)
                {
                    _linkedServerPropertiesStruct.IsPublisher = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'sub' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(170)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Subscriber")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsSubscriber
        {
            get
            {
                return _linkedServerPropertiesStruct.IsSubscriber;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsSubscriber != value)
                {
                    _linkedServerPropertiesStruct.IsSubscriber = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Written as sp_serveroption 'lazy schema validation' when it differs from the baseline.
        /// </summary>
        [PropertyOrder(180)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Lazy schema validation")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool LazySchemaValidation
        {
            get
            {
                return _linkedServerPropertiesStruct.LazySchemaValidation;
            }
            set
            {
                if (_linkedServerPropertiesStruct.LazySchemaValidation != value)
                {
                    _linkedServerPropertiesStruct.LazySchemaValidation = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Shown, loaded and scripted as 'remote proc transaction promotion' only when the server's
        /// major version is 10 or higher.
        /// </summary>
        [PropertyOrder(190)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Remote procedure transaction promotion")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsRemProcTransactionPromotionEnabled
        {
            get
            {
                return _linkedServerPropertiesStruct.IsRemProcTransactionPromotionEnabled;
            }
            set
            {
                if (_linkedServerPropertiesStruct.IsRemProcTransactionPromotionEnabled != value)
                {
                    _linkedServerPropertiesStruct.IsRemProcTransactionPromotionEnabled = value;
                    notifyAboutChanges();
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Returns the linked server name, so text display of this object shows that name.
        /// </summary>
        public override string ToString()
        {
            return LinkedServerName;
        }

        protected override void CalculateVisible()
        {
            // OLE DB settings are hidden while the product is the default SQL Server product.
            // LoadProperties and GetScriptCreateOrAlter also skip them in that case.
            SetVisible("ProviderNameBrowsable", !IsSqlServerProduct);
            SetVisible("DataSource", !IsSqlServerProduct);
            SetVisible("ProviderString", !IsSqlServerProduct);
            SetVisible("Location", !IsSqlServerProduct);
            SetVisible("Catalog", !IsSqlServerProduct);

            //check version (only for MSSQL2008 - 2005 don't support properties of linked server)
            if ((ITrlVal.Connection.Version.Major >= 10))
                SetVisible("IsRemProcTransactionPromotionEnabled", true);
            else
                SetVisible("IsRemProcTransactionPromotionEnabled", false);
        }

        protected override void CalculateEditable()
        {
            // On Alter, every value that only sp_addlinkedserver can set is locked, because an
            // Alter script issues only sp_serveroption and login calls.
            if (ActionType == EnumActionType.Alter)
            {
                SetEditable("IsSqlServerProduct", false);
                SetEditable("ProductName", false);
                SetEditable("ProviderNameBrowsable", false);
                SetEditable("DataSource", false);
                SetEditable("ProviderString", false);
                SetEditable("Location", false);
                SetEditable("Catalog", false);
                return;
            }

            // On Create or CreateLike the product name is locked while the SQL Server type is on,
            // since IsSqlServerProduct then fixes it to the default name.
            SetEditable("ProductName", !IsSqlServerProduct);
        }

        #region Script Creation

        public void LoadProperties()
        {
            // ObjectTrlParser supplies the linked server name through Schema, and the TrlParser's
            // Trl feeds LinkedServerPropertiesTrl below.
            TrlParser tp = new TrlParser(_itrl);         
            ObjectTrlParser otp = new ObjectTrlParser(_itrl, _actionType);   

            // Set through the property, so an update is raised.
            LinkedServerName = otp.Schema;
            if (_actionType == EnumActionType.Create)
            {
                // For Create, the whole edited struct is replaced by DefaultSpecial and nothing is
                // read from the server.
                _linkedServerPropertiesStruct = LinkedServerPropertiesStruct.DefaultSpecial;
                return;
            }
            if (!string.IsNullOrEmpty(LinkedServerName))
            {
                // Server values are read only when a name was found and the Trl is itself a
                // LinkedServerTrl. Otherwise the struct keeps the values it started with.
                LinkedServerTrl linkedServerTrlNew = _itrl as LinkedServerTrl;
                if (linkedServerTrlNew != null)
                {
                    LinkedServerPropertiesTrl linkedServerPropertiesTrl = new LinkedServerPropertiesTrl(tp.Trl, _itrl.Connection);
                    // ProductName is set first because IsSqlServerProduct, tested next, is derived
                    // from it.
                    ProductName = linkedServerPropertiesTrl.ProductName;

                    //OLE DB settings not actual when linked server is Sql Server
                    if (!IsSqlServerProduct)
                    {
                        ProviderName = linkedServerPropertiesTrl.OleDbProviderName;
                        DataSource = linkedServerPropertiesTrl.OleDbDataSource;
                        ProviderString = linkedServerPropertiesTrl.OleDbProviderString;
                        Location = linkedServerPropertiesTrl.OleDbLocation;
                        Catalog = linkedServerPropertiesTrl.OleDbCatalog;
                    }

                    // Every assignment here goes through a public setter, so each changed value
                    // raises its own update.
                    IsCollationCompatible = linkedServerPropertiesTrl.IsCollationCompatible;
                    IsDataAccessEnabled = linkedServerPropertiesTrl.IsDataAccessEnabled;
                    IsRemoteLoginEnabled = linkedServerPropertiesTrl.IsRemoteLoginEnabled;
                    IsRpcOutEnabled = linkedServerPropertiesTrl.IsRpcOutEnabled;
                    UseRemoteCollation = linkedServerPropertiesTrl.UseRemoteCollation;
                    CollationName = linkedServerPropertiesTrl.CollationName;
                    ConnectTimeout = linkedServerPropertiesTrl.ConnectTimeout;
                    QueryTimeout = linkedServerPropertiesTrl.QueryTimeout;
                    IsDistributor = linkedServerPropertiesTrl.IsDistributor;
                    IsPublisher = linkedServerPropertiesTrl.IsPublisher;
                    IsSubscriber = linkedServerPropertiesTrl.IsSubscriber;
                    LazySchemaValidation = linkedServerPropertiesTrl.LazySchemaValidation;

                    //check version (only for MSSQL2008 - 2005 don't support property of linked server)
                    if ((_itrl.Connection.Version.Major >= 10))
                    {
                        IsRemProcTransactionPromotionEnabled = linkedServerPropertiesTrl.IsRemProcTransactionPromotionEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the server's login mappings for the baseline's name: the loaded name on Alter and
        /// CreateLike, and Default's name on Create. Both login lists are replaced, so this must
        /// run after the constructor has set the baseline.
        /// </summary>
        public void LoadLogins(EnumActionType enumActionType)
        {
            LinkedServerLoginsTrl linkedServerLoginsTrl = LinkedServerLoginsTrl.GetLinkedServerLoginsTrl(_itrl.Connection, _linkedServerPropertiesStructOriginal.LinkedServerName);
            FastTable fastTable = linkedServerLoginsTrl.FastTable;
            // Column positions are looked up once by name, and each row is then read by index.
            int iIndexName = fastTable.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Name);
            int iIndexRemoteName = fastTable.Columns.IndexOf("RemoteName");
            int iIndexUsesSelfCredential = fastTable.Columns.IndexOf("UsesSelfCredential");

            // Capacity is the row count, though a row with no local name goes to the unmapped
            // default rather than into either list.
            _linkedServerPropertiesStruct.Logins = new List<LoginMappedProperties>(fastTable.Count);
            _linkedServerPropertiesStructOriginal.Logins = new List<LoginMappedProperties>(fastTable.Count);

            // Create starts both unmapped defaults at DefaultSpecial; a row with an empty name
            // below can still overwrite them.
            if (ActionType == EnumActionType.Create)
            {
                _linkedServerPropertiesStruct.LoginsUnmappedDefault = LoginMappedProperties.DefaultSpecial;
                _linkedServerPropertiesStructOriginal.LoginsUnmappedDefault = LoginMappedProperties.DefaultSpecial;
            }

            LoginMappedProperties loginProperties = null;
            foreach (FastRow fastRow in fastTable)
            {
                // Each row starts from LoginMappedProperties.Default, so fields not read here keep
                // their default values.
                loginProperties = LoginMappedProperties.Default;

                loginProperties.Name = DoeUtils.ReadSqlStringField(fastRow, iIndexName);
                loginProperties.RemoteLoginName = DoeUtils.ReadSqlStringField(fastRow, iIndexRemoteName);
                // Uses the parameter, not ActionType, here and in the CreateLike checks below. On
                // Alter the real password is never read; a UI placeholder shows that a remote
                // login exists.
                if (enumActionType == EnumActionType.Alter)
                {
                    if (!String.IsNullOrEmpty(loginProperties.RemoteLoginName))
                    {
                        loginProperties.RemoteLoginPassword = ConstStrings.PWD_FOR_UI;
                    }
                }
                loginProperties.IsImpersonate = DoeUtils.ReadSqlBooleanField(fastRow, iIndexUsesSelfCredential);

                // A row with no local login name is the mapping for all unmapped local logins. Its
                // Name becomes an empty string rather than null, because GetScriptLogins treats
                // null as drop and scripts an empty name as @locallogin = NULL.
                if (string.IsNullOrEmpty(loginProperties.Name))
                {
                    loginProperties.Name = string.Empty;
                    _linkedServerPropertiesStruct.LoginsUnmappedDefault = loginProperties;
                    // CreateLike leaves the baseline without these logins, so every copied mapping
                    // is scripted as new.
                    if (enumActionType != EnumActionType.CreateLike)
                    {
                        _linkedServerPropertiesStructOriginal.LoginsUnmappedDefault = loginProperties;
                    }
                    continue;
                }

                _linkedServerPropertiesStruct.Logins.Add(loginProperties);
                if (enumActionType != EnumActionType.CreateLike)
                {
                    // The baseline receives a CloneDeep copy of each named login, separate from
                    // the item put into the edited list.
                    _linkedServerPropertiesStructOriginal.Logins.Add(loginProperties.CloneDeep());
                }
            }
        }

        /// <summary>
        /// Reports the created or modified linked server together with its logins Trl, so both can
        /// be refreshed.
        /// </summary>
        public NotificationInfoCollection CreateNotifications()
        {
            // When the object was not opened from a LinkedServerTrl, one is built from the current
            // name through TrlParser. With no name, the notification carries null.
            LinkedServerTrl linkedServerTrlNew = _itrl as LinkedServerTrl;
            if (linkedServerTrlNew == null && !string.IsNullOrEmpty(LinkedServerName))
            {
                TrlParser tp = new TrlParser(_itrl) { Schema = LinkedServerName };
                linkedServerTrlNew = tp.CreateTrl(_itrl.Connection) as LinkedServerTrl;
            }

            // Alter reports Modified; Create and CreateLike report Created.
            NotificationInfo notificationInfoProperties = new NotificationInfo((ActionType == EnumActionType.Alter ? ObjectActivity.Modified : ObjectActivity.Created), linkedServerTrlNew);
            
            if (!String.IsNullOrEmpty(LinkedServerName))
            {
                LinkedServerLoginsTrl linkedServerLoginsTrl = LinkedServerLoginsTrl.GetLinkedServerLoginsTrl(_itrl.Connection, LinkedServerName);
                notificationInfoProperties.ExtraTrls.Add(linkedServerLoginsTrl);
            }

            return new NotificationInfoCollection(new NotificationInfo[] { notificationInfoProperties });
        }

        /// <summary>
        /// Errors during script building go to NotificationManager and are not thrown. Like every
        /// script method here, it appends to a given builder and returns null, or uses a new
        /// builder and returns its text.
        /// </summary>
        public string GetScript(StringBuilder sbScript)
        {
            StringBuilder sb = (sbScript == null) ? new StringBuilder(InitialScriptLength) : sbScript;

            try
            {
                LinkedServerProperties.GetScript(this, sb);
            }
            catch (Exception e)
            {
                NotificationManager.Exception(this, e, true);
            }

            // Example: GetScript(null) returns the script text, while GetScript(sb) returns null
            // and leaves the text in sb. After a reported exception, sb keeps whatever was
            // appended before it.
            return (sbScript == null) ? sb.ToString() : null ;
        }

        public static string GetScript(LinkedServerProperties linkedServerProperties, StringBuilder sbScript)
        {
            StringBuilder sb = (sbScript == null) ? new StringBuilder(InitialScriptLength) : sbScript;

            // Nothing is scripted when IsCreateOrAlterNeed finds no difference, so an unchanged
            // Alter gives an empty script.
            if (linkedServerProperties.IsCreateOrAlterNeed())
            {
                // Properties
                LinkedServerProperties.GetScriptCreateOrAlter(linkedServerProperties, sb);

                // Logins
                LinkedServerProperties.GetScriptLogins(linkedServerProperties, sb);
            }

            return (sbScript == null) ? sb.ToString() : null;
        }

        /// <summary>
        /// Writes sp_addlinkedserver for Create and CreateLike. For every action it then writes one
        /// sp_serveroption call per option whose edited value differs from the baseline.
        /// </summary>
        public static string GetScriptCreateOrAlter(LinkedServerProperties linkedServerProperties, StringBuilder sbScript)
        {
            StringBuilder sb = (sbScript == null) ? new StringBuilder(InitialScriptLength) : sbScript;
            LinkedServerPropertiesStruct linkedServerPropertiesNew = linkedServerProperties._linkedServerPropertiesStruct;
            LinkedServerPropertiesStruct linkedServerPropertiesOld = linkedServerProperties._linkedServerPropertiesStructOriginal;

            string sPropertyName = null;
            string sPropertyValue = null;

            // for "sp_addlinkedserver"
            if (linkedServerProperties.ActionType == EnumActionType.Create || linkedServerProperties.ActionType == EnumActionType.CreateLike)
            {
                // The optional existence guard wraps only the sp_addlinkedserver statement. It
                // opens before the statement and closes after its terminator.
                if (linkedServerProperties.ScriptOptions.CheckForExistenceEnabled)
                {
                    ScriptUtils.GetScriptIfNotExistsObjectOpen(sb, linkedServerProperties.ScriptOptions, linkedServerProperties._itrl).AppendLine();
                }

                sb.Append(ConstStrings.SqlKeyWord_EXEC);
                sb.Append(" [msdb].[dbo].[sp_addlinkedserver] @server = ");
                sb.Append(DoeUtils.EncloseInScriptString(linkedServerProperties.LinkedServerName));

                // Picks the separator before the next parameter: a comma and line break when true,
                // a comma and space when false.
                bool bAddNewLine = false;

                // Appends the parameter named by the captured sPropertyName with the value in
                // sPropertyValue, so callers set both before invoking it. Empty or null values are
                // skipped entirely. Example: 'datasrc' with 'host1' and bAddNewLine false appends
                // a comma, a space, then @datasrc = followed by the enclosed 'host1'.
                System.Action actionFlush = delegate()
                {
                    if (!string.IsNullOrEmpty(sPropertyValue))
                    {
                        if (bAddNewLine)
                        {
                            sb.AppendLine(",");
                        }
                        else
                        {
                            sb.Append(", ");
                        }
                        sb.Append("@").Append(sPropertyName).Append(" = ");
                        sb.Append(DoeUtils.EncloseInScriptString(sPropertyValue));
                    }
                };

                // For the SQL Server product only @server and @srvproduct are emitted; the OLE DB
                // parameters follow only for other products.
                sPropertyName = "srvproduct";
                sPropertyValue = linkedServerPropertiesNew.ProductName;
                bAddNewLine = true;
                actionFlush();

                if (!linkedServerProperties.IsSqlServerProduct)
                {
                    sPropertyName = "provider";
                    sPropertyValue = linkedServerPropertiesNew.ProviderName;
                    bAddNewLine = false;
                    actionFlush();

                    sPropertyName = "datasrc";
                    sPropertyValue = linkedServerPropertiesNew.DataSource;
                    bAddNewLine = false;
                    actionFlush();

                    // Resulting layout: provider and datasrc stay on the srvproduct line, while
                    // location, provstr and catalog each start a new line.
                    sPropertyName = "location";
                    sPropertyValue = linkedServerPropertiesNew.Location;
                    bAddNewLine = true;
                    actionFlush();

                    sPropertyName = "provstr";
                    sPropertyValue = linkedServerPropertiesNew.ProviderString;
                    bAddNewLine = true;
                    actionFlush();

                    sPropertyName = "catalog";
                    sPropertyValue = linkedServerPropertiesNew.Catalog;
                    bAddNewLine = true;
                    actionFlush();
                }

                // ScriptUtils adds the terminator and GO according to ScriptOptions, and the
                // existence guard is closed between them.
                ScriptUtils.AppendSemicolumn(sb, linkedServerProperties.ScriptOptions);
                if (linkedServerProperties.ScriptOptions.CheckForExistenceEnabled)
                {
                    ScriptUtils.GetScriptIfNotExistsObjectClose(sb.AppendLine(), linkedServerProperties.ScriptOptions);
                }
                ScriptUtils.AppendGo(sb, linkedServerProperties.ScriptOptions);
            }

            // for "sp_serveroption"
            object oValueNew = null;
            object oValueOld = null;
            // actionBoolModify handles any boxed value: the flags, the collation string and the
            // int timeouts. Equals compares the boxed values. When they differ, one
            // sp_serveroption call is written with the value's ToString text, so true becomes True
            // and a timeout of 30 becomes 30.
            System.Action actionBoolModify = delegate()
            {
                if (!(oValueNew.Equals(oValueOld)))
                {
                    // A line break separates this call from any text already in the builder,
                    // including text the caller put there.
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(ConstStrings.SqlKeyWord_EXEC);
                    sb.Append(" [msdb].[dbo].[sp_serveroption] @server = ");
                    sb.Append(DoeUtils.EncloseInScriptString(linkedServerProperties.LinkedServerName));

                    sb.AppendLine(",").Append("@optname = ");
                    sb.Append(DoeUtils.EncloseInScriptString(sPropertyName));
                    sb.Append(", @optvalue = ");
                    sb.Append(DoeUtils.EncloseInScriptString(oValueNew.ToString()));

                    // Each option is a separate statement, ended with a terminator and GO as
                    // ScriptOptions directs.
                    ScriptUtils.AppendSemicolumnAndGo(sb, linkedServerProperties.ScriptOptions);
                }
            };

            // The order of the calls below sets the order of the sp_serveroption statements.
            // Example: on Alter, turning on only the Rpc out row yields a single call with optname
            // rpc out and optvalue True.
            sPropertyName = "collation compatible";
            oValueNew = linkedServerPropertiesNew.IsCollationCompatible;
            oValueOld = linkedServerPropertiesOld.IsCollationCompatible;
            actionBoolModify();

            sPropertyName = "data access";
            oValueNew = linkedServerPropertiesNew.IsDataAccessEnabled;
            oValueOld = linkedServerPropertiesOld.IsDataAccessEnabled;
            actionBoolModify();

            sPropertyName = "dist";
            oValueNew = linkedServerPropertiesNew.IsDistributor;
            oValueOld = linkedServerPropertiesOld.IsDistributor;
            actionBoolModify();

            sPropertyName = "lazy schema validation";
            oValueNew = linkedServerPropertiesNew.LazySchemaValidation;
            oValueOld = linkedServerPropertiesOld.LazySchemaValidation;
            actionBoolModify();

            sPropertyName = "pub";
            oValueNew = linkedServerPropertiesNew.IsPublisher;
            oValueOld = linkedServerPropertiesOld.IsPublisher;
            actionBoolModify();

            sPropertyName = "rpc";
            oValueNew = linkedServerPropertiesNew.IsRemoteLoginEnabled;
            oValueOld = linkedServerPropertiesOld.IsRemoteLoginEnabled;
            actionBoolModify();

            sPropertyName = "rpc out";
            oValueNew = linkedServerPropertiesNew.IsRpcOutEnabled;
            oValueOld = linkedServerPropertiesOld.IsRpcOutEnabled;
            actionBoolModify();

            sPropertyName = "sub";
            oValueNew = linkedServerPropertiesNew.IsSubscriber;
            oValueOld = linkedServerPropertiesOld.IsSubscriber;
            actionBoolModify();

            sPropertyName = "use remote collation";
            oValueNew = linkedServerPropertiesNew.UseRemoteCollation;
            oValueOld = linkedServerPropertiesOld.UseRemoteCollation;
            actionBoolModify();

            // Collation name is a string but uses the same object comparison as the flags.
            sPropertyName = "collation name";
            oValueNew = linkedServerPropertiesNew.CollationName;
            oValueOld = linkedServerPropertiesOld.CollationName;
            actionBoolModify();

            sPropertyName = "connect timeout";
            oValueNew = linkedServerPropertiesNew.ConnectTimeout;
            oValueOld = linkedServerPropertiesOld.ConnectTimeout;
            actionBoolModify();

            sPropertyName = "query timeout";
            oValueNew = linkedServerPropertiesNew.QueryTimeout;
            oValueOld = linkedServerPropertiesOld.QueryTimeout;
            actionBoolModify();

            //check version (only for MSSQL2008 - 2005 don't support property of linked server)
            if ((linkedServerProperties._itrl.Connection.Version.Major >= 10))
            {
                // Skipped below major version 10, matching LoadProperties, which does not load
                // this value on those servers.
                sPropertyName = "remote proc transaction promotion";
                oValueNew = linkedServerPropertiesNew.IsRemProcTransactionPromotionEnabled;
                oValueOld = linkedServerPropertiesOld.IsRemProcTransactionPromotionEnabled;
                actionBoolModify();
            }

            return (sbScript == null) ? sb.ToString() : null;
        }

        /// <summary>
        /// Compares the edited login mappings with the baseline by local login name in three
        /// passes: drops first, then creates or alters, then the unmapped default.
        /// </summary>
        public static string GetScriptLogins(LinkedServerProperties linkedServerProperties, StringBuilder sbScript)
        {
            StringBuilder sb = (sbScript == null) ? new StringBuilder(InitialScriptLength) : sbScript;
            string sLinkedServerName = linkedServerProperties.LinkedServerName;
            LinkedServerPropertiesStruct linkedServerPropertiesNew = linkedServerProperties._linkedServerPropertiesStruct;
            LinkedServerPropertiesStruct linkedServerPropertiesOld = linkedServerProperties._linkedServerPropertiesStructOriginal;
            IList<LoginMappedProperties> loginsPropertiesNew = linkedServerPropertiesNew.Logins;
            IList<LoginMappedProperties> loginsPropertiesOld = linkedServerPropertiesOld.Logins;

            // delete obsolete mapped logins
            bool bIsExist = false;
            // Each baseline login with no edited login of the same name, matched by
            // DoeUtils.CompareDatabaseNames, is dropped. Example: baseline {A, B} and edited {B,
            // C} drops A.
            foreach (LoginMappedProperties loginPropertiesOld in loginsPropertiesOld)
            {
                bIsExist = false;
                foreach (LoginMappedProperties loginPropertiesNew in loginsPropertiesNew)
                {
                    if (0 == DoeUtils.CompareDatabaseNames(loginPropertiesNew.Name, loginPropertiesOld.Name))
                    {
                        bIsExist = true;
                        break;
                    }
                }
                if (!bIsExist)
                {
                    // The line break keeps this statement apart from earlier script text.
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    GetScriptLogin(loginPropertiesOld, sb, EnumActionType.Drop, sLinkedServerName, linkedServerProperties.ScriptOptions);
                }
            }

            // create new mapped logins and alter updated once
            LoginMappedProperties loginPropertiesOldFinded;
            foreach (LoginMappedProperties loginPropertiesNew in loginsPropertiesNew)
            {
                // Starts as LoginMappedProperties.Default and is replaced by the baseline login
                // with the same name when one is found.
                loginPropertiesOldFinded = LoginMappedProperties.Default;
                foreach (LoginMappedProperties loginPropertiesOld in loginsPropertiesOld)
                {
                    if (0 == DoeUtils.CompareDatabaseNames(loginPropertiesNew.Name, loginPropertiesOld.Name))
                    {
                        loginPropertiesOldFinded = loginPropertiesOld;
                        bIsExist = true;
                        break;
                    }
                }
                // When bIsExist is set, an alter is scripted only if the edited login differs from
                // loginPropertiesOldFinded by the type's != operator; otherwise a create is
                // scripted.
                if (bIsExist)
                {
                    // update
                    if (loginPropertiesNew != loginPropertiesOldFinded)
                    {
                        if (sb.Length > 0)
                        {
                            sb.AppendLine();
                        }
                        // GetScriptLogin writes Alter as sp_addlinkedsrvlogin, the same call as
                        // Create, so the mapping is added again with the new values.
                        GetScriptLogin(loginPropertiesNew, sb, EnumActionType.Alter, sLinkedServerName, linkedServerProperties.ScriptOptions);
                    }
                    continue;
                }
                // create
                if (sb.Length > 0) 
                {
                    sb.AppendLine();
                }
                GetScriptLogin(loginPropertiesNew, sb, EnumActionType.Create, sLinkedServerName,linkedServerProperties.ScriptOptions);
            }

            //change only unmapped property
            if (linkedServerProperties.ActionType != EnumActionType.Alter || linkedServerPropertiesNew.LoginsUnmappedDefault != linkedServerPropertiesOld.LoginsUnmappedDefault)
            {
                // The unmapped-login default is always scripted for Create and CreateLike, and for
                // Alter only when it differs from the baseline.
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }

                // A null Name, set through LoginsUnmappedDefault, drops the mapping; an empty Name
                // adds it with @locallogin = NULL.
                if (linkedServerPropertiesNew.LoginsUnmappedDefault.Name == null)
                {
                    GetScriptLogin(linkedServerPropertiesNew.LoginsUnmappedDefault, sb, EnumActionType.Drop, sLinkedServerName, linkedServerProperties.ScriptOptions);
                }
                else
                {
                    GetScriptLogin(linkedServerPropertiesNew.LoginsUnmappedDefault, sb, EnumActionType.Create, sLinkedServerName, linkedServerProperties.ScriptOptions);
                }
            }

            return (sbScript == null) ? sb.ToString() : null;
        }

        public static string GetScriptLogin(LoginMappedProperties loginMappedProperties, StringBuilder sbScript, EnumActionType enumActionType, string sLinkedServerName, ScriptOptions scriptOptions)
        {
            StringBuilder sb = (sbScript == null) ? new StringBuilder(InitialScriptLength) : sbScript;

            // Only the procedure name depends on the action; the server and local login parameters
            // are shared.
            sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(" [msdb].[dbo].[");
            switch (enumActionType) 
            {
                case EnumActionType.Alter:
                case EnumActionType.Create:
                    sb.Append("sp_addlinkedsrvlogin");
                    break;
                case EnumActionType.Drop:
                    sb.Append("sp_droplinkedsrvlogin");
                    break;
            }
            sb.Append("] @rmtsrvname = ").Append(DoeUtils.EncloseInScriptString(sLinkedServerName));
            sb.AppendLine(",").Append("@locallogin = ");
            // An empty or null local name means the mapping for all unmapped local logins, and is
            // written as NULL.
            if (String.IsNullOrEmpty(loginMappedProperties.Name))
            {
                sb.Append("NULL");
            }
            else
            {
                sb.Append(DoeUtils.EncloseInScriptString(loginMappedProperties.Name));
            }

            if (enumActionType == EnumActionType.Create || enumActionType == EnumActionType.Alter)
            {
                sb.Append(", @useself = ");
                // IsImpersonate maps directly to @useself as the literal 'TRUE' or 'FALSE'.
                if (loginMappedProperties.IsImpersonate)
                {
                    sb.Append("'TRUE'"); 
                }
                else
                {
                    sb.Append("'FALSE'");
                }

                // @rmtuser and @rmtpassword are written only when a remote login name is set;
                // otherwise the call leaves them out.
                if (!String.IsNullOrEmpty(loginMappedProperties.RemoteLoginName))
                {
                    sb.Append(", @rmtuser = ");
                    sb.Append(DoeUtils.EncloseInScriptString(loginMappedProperties.RemoteLoginName));

                    sb.Append(", @rmtpassword = ");
                    // The stored password is written only when ScriptOptions allows it, with null
                    // written as an empty string; otherwise a fixed ConstStrings placeholder goes
                    // in. On Alter the stored password may be the UI placeholder that LoadLogins
                    // set.
                    if (scriptOptions.ShowPasswordOpenly)
                    {
                        sb.Append(DoeUtils.EncloseInScriptString(loginMappedProperties.RemoteLoginPassword ?? string.Empty));
                    }
                    else
                    {
                        sb.Append(ConstStrings.PWD_FOR_SCRIPT);
                    }
                }
            }

            ScriptUtils.AppendSemicolumnAndGo(sb, scriptOptions);

            return (sbScript == null) ? sb.ToString() : null;
        }

        /// <summary>
        /// Builds an EXEC of sp_testlinkedserver under the connection's msdb name, passing the
        /// linked server name. No terminator or GO is added.
        /// </summary>
        public static string GetScriptConnectionTest(IConnection iconnection, string sLinkedServerName, StringBuilder sbScript)
        {
            StringBuilder sb = (sbScript == null) ? new StringBuilder(InitialScriptLength) : sbScript;
            sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(ConstStrings.SqlDelimiter_Blank);
            sb.Append(ScriptUtils.NameDB_Msdb(iconnection)).Append(ConstStrings.SqlDelimiter_Dot);
            sb.Append(DoeUtils.CompoundName(ConstStrings.SysName_sp_testlinkedserver)).Append(ConstStrings.SqlDelimiter_Blank);
            sb.Append(ConstStrings.SysNameParam_servername).Append(ConstStrings.SqlDelimiter_Blank);
            sb.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
            sb.Append(DoeUtils.EncloseInScriptString(sLinkedServerName));

            return (sbScript == null) ? sb.ToString() : null;
        }

        /// <summary>
        /// Bar-item handler that takes the first data Trl of the clicked action and uses its
        /// parser's Schema as the linked server name. A message appears here only on success;
        /// without an action entry or data Trl nothing runs.
        /// </summary>
        public static void TestConnection(object sender, ItemClickEventArgs e)
        {
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
            if (actionEntry != null)
            {
                IAction action = actionEntry.InvocationPoint.Action;
                ITrl[] dataTrls = actionEntry.UIInvocationPoint.GetDataTrls();
                ITrl dataTrl;
                if ((dataTrls != null) && (dataTrls.Length > 0))
                {
                    dataTrl = dataTrls[0];
                    IConnection iconnection = dataTrl.Connection;
                    string sLinkedServerName = dataTrl.Parser.Schema;
                    // The success text is localized first and then formatted with the server name.
                    if (EnumTestResult.Successful == LinkedServerProperties.TestConnection(iconnection, sLinkedServerName))
                    {
                        ConfirmationForm.Show(
                            ConfirmationButtons.OKOnly,
                            Quest.Toad.Util.Global.ApplicationTitle,
                            string.Format(Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("The linked server '{0}' connection test is successfully passed.",new string[]{sLinkedServerName})));
                    }
                }
            }
        }

        /// <summary>
        /// Success means ExecuteSqlDoeForm.ExecuteScript returned DialogResult.OK; any other result
        /// counts as Failed.
        /// </summary>
        public static EnumTestResult TestConnection(IConnection iconnection, string sLinkedServerName)
        {
            EnumTestResult enumTestResult = EnumTestResult.Failed;
            string sScript = GetScriptConnectionTest(iconnection, sLinkedServerName, null);
            if (DialogResult.OK == ExecuteSqlDoeForm.ExecuteScript(iconnection, sScript))
            {
                enumTestResult = EnumTestResult.Successful;
            }

            return enumTestResult;
        }

        /// <summary>
        /// Decides whether GetScript produces anything. It is always true for Create and
        /// CreateLike. For Alter it checks the scalar values, then the named logins, then the
        /// unmapped default, and stops at the first difference.
        /// </summary>
        private bool IsCreateOrAlterNeed()
        {
            bool bIsCreateOrAlterNeed = false;

            if (ActionType != EnumActionType.Alter)
            {
                bIsCreateOrAlterNeed = true;
            }

            if (bIsCreateOrAlterNeed)
            {
                return bIsCreateOrAlterNeed;
            }

            // The local takes the baseline's Logins before the != test; the login lists are then
            // checked on their own by DoeUtils.Compare.
            LinkedServerPropertiesStruct linkedServerProperties = _linkedServerPropertiesStruct;
            linkedServerProperties.Logins = _linkedServerPropertiesStructOriginal.Logins;
            bIsCreateOrAlterNeed = (linkedServerProperties != _linkedServerPropertiesStructOriginal);

            if (bIsCreateOrAlterNeed)
            {
                return bIsCreateOrAlterNeed;
            }

            LoginMappedProperties loginMappedProperties;
            bool bPairExists;
            // DoeUtils.Compare returns true when the lists match, so the result is negated; its
            // out values are not used here.
            bIsCreateOrAlterNeed = !DoeUtils.Compare<LoginMappedProperties>(_linkedServerPropertiesStruct.Logins, _linkedServerPropertiesStructOriginal.Logins, false, out loginMappedProperties, out bPairExists);
            
            if (bIsCreateOrAlterNeed)
            {
                return bIsCreateOrAlterNeed;
            }

            bIsCreateOrAlterNeed = (_linkedServerPropertiesStruct.LoginsUnmappedDefault != _linkedServerPropertiesStructOriginal.LoginsUnmappedDefault);

            return bIsCreateOrAlterNeed;
        }

        /// <summary>
        /// Raises OnPropertiesUpdated with this object as sender and no arguments. Setters call it
        /// only after a change, except ProviderNameBrowsable, which always calls it.
        /// </summary>
        private void notifyAboutChanges()
        {
            OnPropertiesUpdated(this, null);
        }

        #endregion
    }
}
