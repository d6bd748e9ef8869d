/*
 * Holds the server-level properties of a SQL Server instance for a property grid and turns edits
 * into a T-SQL change script. LoadProperties fills two instances from query result tables obtained
 * through Trl objects. One instance gets the sp_configure ConfigValue side and stays editable. The
 * other gets the RunValue side and is made read-only. A deep clone of the editable one is stored
 * as OriginalServerProperties. The GetScript methods compare the edited object with that snapshot
 * and emit, in order, xp_instance_regwrite and xp_instance_regdeletevalue calls, sp_configure
 * calls followed by RECONFIGURE, and a proxy credential script. While scripting, bit flags record
 * which data tables the changes touch, for GetLastScriptingNotifications, and counters record how
 * many changed options need a restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Torritix.Common.Attributes;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Registry;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Credentials;
using Quest.Toad.SqlServer.Trl.Server;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.Trl;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    /// <summary>
    /// Serves as both the grid target and the scripting source. The general fields live in one
    /// ServerPropertiesStruct. Resources, connections, security, settings and advanced options are
    /// held in separate sub-objects that LoadProperties builds. The type is cloneable so the loaded
    /// state can be kept as a snapshot and compared later.
    /// </summary>
    public sealed class ServerProperties : BaseSqlObjectProperties, ICloneable
    {
        #region Public Classes, Constants And Properties

        #region Public Fields

        /// <summary>
        /// Starting capacity of the StringBuilders created when a caller passes no builder; they
        /// grow past it as needed.
        /// </summary>
        public const int InitialScriptLength = 1024;
        /// <summary>
        /// Property names passed to SetVisible in CalculateVisible; each must match the C# property
        /// name exactly. IsClustered is also used as the column name read from the common table in
        /// LoadProperties.
        /// </summary>
        public const string IsClustered_PropertyName = "IsClustered";
        public const string NetworkMashineName_PropertyName = "NetworkMashineName";
        public const string AutostartServer_PropertyName = "AutostartServer";
        public const string ProductName_PropertyName = "ProductName";
        public const string ProductVersion_PropertyName = "ProductVersion";
        public const string Language_PropertyName = "Language";
        public const string Platform_PropertyName = "Platform";
        public const string OperatingSystemVersion_PropertyName = "OperatingSystemVersion";
        public const string ProcessorsNumber_PropertyName = "ProcessorsNumber";
        public const string OperatingSystemPhysicalMemory_PropertyName = "OperatingSystemPhysicalMemory";
        public const string RootPath_PropertyName = "RootPath";
        public const string AutostartDTC_PropertyName = "AutostartDTC";
        public const string AutostartAgent_PropertyName = "AutostartAgent";
        public const string AzureEditionCountWeb_PropertyName = "AzureEditionCountWeb";
        public const string AzureEditionCountBusiness_PropertyName = "AzureEditionCountBusiness";

        #endregion Public Fields

        #region Public Properties
		
        /// <summary>
        /// Number of changed sp_configure options flagged as needing a restart in the last
        /// scripting pass; the instance GetScript resets it to zero before scripting.
        /// </summary>
        [Browsable(false)]
        public int ServerRestartOptionsCount { get { return _nServerRestartOptionsCount; } }

        [Browsable(false)]
        public ITrl ITrlVal { get { return Trl; } }

        [Browsable(false)]
        public EnumActionType ActionType { get { return _actionType; } }

        /// <summary>
        /// Hidden from the grid by Browsable(false), yet still toggled in CalculateVisible, and
        /// filled from the MachineName column in LoadProperties. Like every setter in this region,
        /// it stores the value only when it differs and does nothing else.
        /// </summary>
        [Browsable(false)]
        public string NetworkMashineName
        {
            get { return _serverPropertiesStruct.NetworkMashineName; }
            set { if (_serverPropertiesStruct.NetworkMashineName != value) { _serverPropertiesStruct.NetworkMashineName = value; } }
        }

        /// <summary>
        /// Loaded from the ServerFullDescription column when that column exists; it has no grid
        /// entry.
        /// </summary>
        [Browsable(false)]
        public string ServerFullDescription
        {
            get { return _serverPropertiesStruct.ServerFullDescription; }
            set
            {
                if (_serverPropertiesStruct.ServerFullDescription != value) { _serverPropertiesStruct.ServerFullDescription = value; }
            }
        }
        /// <summary>
        /// Numeric language id from the LanguageIdInternal column. LoadProperties uses it to look
        /// up Language by ObjectID when Language is still empty, and uses the default language name
        /// when the id is 0 and no name was found.
        /// </summary>
        [Browsable(false)]
        public int LanguageId
        {
            get { return _serverPropertiesStruct.LanguageId; }
            set { if (_serverPropertiesStruct.LanguageId != value) { _serverPropertiesStruct.LanguageId = value; } }
        }

        /// <summary>
        /// The grid entries below are ordered by PropertyOrder and marked read-only unless stated
        /// otherwise. Only the three Autostart flags are editable, and GetScriptAll_Registry
        /// compares them with the snapshot.
        /// </summary>
        [GlobalizedCategory(" General"),
        GlobalizedName("Server name"),
        PropertyOrder(5), ReadOnly(true)]
        public string ServerName
        {
            get { return _serverPropertiesStruct.ServerName; }
            set { if (_serverPropertiesStruct.ServerName != value) { _serverPropertiesStruct.ServerName = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Product name"),
        PropertyOrder(10), ReadOnly(true)]
        public string ProductName
        {
            get { return _serverPropertiesStruct.ProductName; }
            set { if (_serverPropertiesStruct.ProductName != value) { _serverPropertiesStruct.ProductName = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Product edition"),
        PropertyOrder(20), ReadOnly(true)]
        public string ProductEdition
        {
            get { return _serverPropertiesStruct.ProductEdition; }
            set { if (_serverPropertiesStruct.ProductEdition != value) { _serverPropertiesStruct.ProductEdition = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Product version"),
        PropertyOrder(30), ReadOnly(true)]
        public string ProductVersion
        {
            get { return _serverPropertiesStruct.ProductVersion; }
            set { if (_serverPropertiesStruct.ProductVersion != value) { _serverPropertiesStruct.ProductVersion = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Operating system version"),
        PropertyOrder(40), ReadOnly(true)]
        public string OperatingSystemVersion
        {
            get { return _serverPropertiesStruct.OperatingSystemVersion; }
            set { if (_serverPropertiesStruct.OperatingSystemVersion != value) { _serverPropertiesStruct.OperatingSystemVersion = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Language"),
        PropertyOrder(50), ReadOnly(true)]
        public string Language
        {
            get { return _serverPropertiesStruct.Language; }
            set { if (_serverPropertiesStruct.Language != value) { _serverPropertiesStruct.Language = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Platform"),
        PropertyOrder(60), ReadOnly(true)]
        public string Platform
        {
            get { return _serverPropertiesStruct.Platform; }
            set { if (_serverPropertiesStruct.Platform != value) { _serverPropertiesStruct.Platform = value; } }
        }

        /// <summary>
        /// Held as text: LoadProperties writes the Internal_Value integer of the PhysicalMemory
        /// version row in decimal, so 16384 becomes "16384".
        /// </summary>
        [GlobalizedCategory(" General"),
        GlobalizedName("Operating system physical memory (MB)"),
       PropertyOrder(70), ReadOnly(true)]
        public string OperatingSystemPhysicalMemory
        {
            get { return _serverPropertiesStruct.OperatingSystemPhysicalMemory; }
            set { if (_serverPropertiesStruct.OperatingSystemPhysicalMemory != value) { _serverPropertiesStruct.OperatingSystemPhysicalMemory = value; } }
        }

        /// <summary>
        /// Kept as text from Character_Value. LoadProperties parses it with int.TryParse for
        /// ServerResources, so non-numeric text gives 0 there.
        /// </summary>
        [GlobalizedCategory(" General"),
        GlobalizedName("Processors number"),
        PropertyOrder(80), ReadOnly(true)]
        public string ProcessorsNumber
        {
            get { return _serverPropertiesStruct.ProcessorsNumber; }
            set { if (_serverPropertiesStruct.ProcessorsNumber != value) { _serverPropertiesStruct.ProcessorsNumber = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Root directory"),
        PropertyOrder(90), ReadOnly(true)]
        public string RootPath
        {
            get { return _serverPropertiesStruct.RootPath; }
            set { if (_serverPropertiesStruct.RootPath != value) { _serverPropertiesStruct.RootPath = value; } }
        }

        [GlobalizedCategory(" General"),
        GlobalizedName("Collation"),
        PropertyOrder(100), ReadOnly(true)]
        public string Collation
        {
            get { return _serverPropertiesStruct.Collation; }
            set { if (_serverPropertiesStruct.Collation != value) { _serverPropertiesStruct.Collation = value; } }
        }

        /// <summary>
        /// Loaded from the IsClustered column of the common table and hidden on Azure.
        /// </summary>
        [GlobalizedCategory(" General"),
        GlobalizedName("Is clustered"),
        PropertyOrder(105), ReadOnly(true),
        TypeConverter(typeof(BoolConverter)),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool IsClustered
        {
            get { return _serverPropertiesStruct.IsClustered; }
            set { if (_serverPropertiesStruct.IsClustered != value) { _serverPropertiesStruct.IsClustered = value; } }
        }

        /// <summary>
        /// Editable. A change from the snapshot makes GetScriptAll_Registry write Start under the
        /// MSSQLSERVER service key: Automatic for true, Manual for false. It loads as true only
        /// when the start mode read is Automatic.
        /// </summary>
        [GlobalizedCategory("Autostart"),
        GlobalizedName("Autostart SQL Server"),
        PropertyOrder(110),
        TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool AutostartServer
        {
            get { return _serverPropertiesStruct.AutostartServer; }
            set
            {
                if (_serverPropertiesStruct.AutostartServer != value) { _serverPropertiesStruct.AutostartServer = value; }
            }
        }

        /// <summary>
        /// Loaded from the SQLSERVERAGENT row of the autostart table; a change writes Start under
        /// that service key.
        /// </summary>
        [GlobalizedCategory("Autostart"),
        GlobalizedName("Autostart SQL Server Agent"),
        PropertyOrder(120),
        TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool AutostartAgent
        {
            get { return _serverPropertiesStruct.AutostartAgent; }
            set
            {
                if (_serverPropertiesStruct.AutostartAgent != value) { _serverPropertiesStruct.AutostartAgent = value; }
            }
        }

        /// <summary>
        /// Loaded from the MSDTC row of the autostart table; a change writes Start under that
        /// service key.
        /// </summary>
        [GlobalizedCategory("Autostart"),
        GlobalizedName("Autostart MSDTC"),
        PropertyOrder(130),
        TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool AutostartDTC
        {
            get { return _serverPropertiesStruct.AutostartDTC; }
            set
            {
                if (_serverPropertiesStruct.AutostartDTC != value) { _serverPropertiesStruct.AutostartDTC = value; }
            }
        }

        /// <summary>
        /// Filled only on Azure, from the Web entry of the current editions list, and visible only
        /// there.
        /// </summary>
        [GlobalizedCategory("Editions"),
        GlobalizedName("Number of databases of SQL Azure Web Edition"),
        PropertyOrder(140), ReadOnly (true)]
        public int AzureEditionCountWeb
        {
            get { return _serverPropertiesStruct.AzureEditionCountWeb; }
            set
            {
                if (_serverPropertiesStruct.AzureEditionCountWeb != value) { _serverPropertiesStruct.AzureEditionCountWeb = value; }
            }
        }

        /// <summary>
        /// Filled only on Azure, from the Business entry of the current editions list.
        /// </summary>
        [GlobalizedCategory("Editions"),
        GlobalizedName("Number of databases of SQL Azure Business Edition"),
        PropertyOrder(150), ReadOnly(true)]
        public int AzureEditionCountBusiness
        {
            get { return _serverPropertiesStruct.AzureEditionCountBusiness; }
            set
            {
                if (_serverPropertiesStruct.AzureEditionCountBusiness != value) { _serverPropertiesStruct.AzureEditionCountBusiness = value; }
            }
        }

		/// <summary>
		/// Startup parameters as a list of structs; null means none were found or none were loaded
		/// yet. The list is compared element by element with the snapshot's list to decide whether
		/// the SQLArg registry values are rewritten.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IList<ServerStarupParamsStruct> StartupParameters
        {
            get { return _ilstStartupParameters; }
            set { _ilstStartupParameters = value; }
        }

        /// <summary>
        /// LoadProperties creates the resources, connections, security and advanced sub-objects
        /// only on the non-Azure path when data exists. ServerSettingsVal is created on every
        /// non-Create load. The setters replace the reference only when a different object is
        /// passed.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerResources ServerResourcesVal
        {
            get { return _serverResources; }
            set
            {
                if (!ReferenceEquals(_serverResources, value)) { _serverResources = value; }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerConnections ServerConnectionsVal
        {
            get { return _serverConnections; }
            set
            {
                if (!ReferenceEquals(_serverConnections, value)) { _serverConnections = value; }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerSecurity ServerSecurityVal
        {
            get { return _serverSecurity; }
            set
            {
                if (!ReferenceEquals(_serverSecurity, value)) { _serverSecurity = value; }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerSettings ServerSettingsVal
        {
            get { return _serverSettings; }
            set
            {
                if (!ReferenceEquals(_serverSettings, value)) { _serverSettings = value; }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerPropertiesAdvanced ServerPropertiesAdvancedVal
        {
            get { return _serverPropertiesAdvanced; }
            set
            {
                if (!ReferenceEquals(_serverPropertiesAdvanced, value)) { _serverPropertiesAdvanced = value; }
            }
        }

        #endregion
		
        /// <summary>
        /// Snapshot taken at the end of LoadProperties. IsChanged and the scripting methods compare
        /// against it, so it must be set before GetScript runs. Only LoadProperties and CloneDeep
        /// assign it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerProperties OriginalServerProperties
        {
            [DebuggerStepThrough]
            get { return _serverPropertiesOriginal; }
            private set
            {
                if (!ReferenceEquals(_serverPropertiesOriginal, value)) { _serverPropertiesOriginal = value; }
            }
        }

        /// <summary>
        /// Maps each EnumServerConfigureOptions value to its sp_configure name from
        /// AttributeUtils.GetScriptString. It is built on first access and then reused by every
        /// instance.
        /// </summary>
        public static Dictionary<EnumServerConfigureOptions, string> ConfigOptionsNames
        {
            get
            {
                if (s_dicConfigOptionsNames == null)
                {
                    // Enum.GetValues returns one entry per defined value, so the capacity fits
                    // exactly; two members with the same value would make Add throw on the
                    // repeated key.
                    EnumServerConfigureOptions[] aenumServerConfigureOptions = (EnumServerConfigureOptions[])Enum.GetValues(typeof(EnumServerConfigureOptions));
                    s_dicConfigOptionsNames = new Dictionary<EnumServerConfigureOptions, string>(aenumServerConfigureOptions.Length);
                    foreach (EnumServerConfigureOptions enumServerConfigureOptions in aenumServerConfigureOptions) { s_dicConfigOptionsNames.Add(enumServerConfigureOptions, AttributeUtils.GetScriptString(enumServerConfigureOptions)); }
                }
                return s_dicConfigOptionsNames;
            }
        }

        #endregion
		
        #region Constructors And Destructor

        /// <summary>
        /// Sets grid defaults only; all data comes later from LoadProperties. The action type
        /// decides whether anything beyond the server name is loaded.
        /// </summary>
        public ServerProperties(ITrl itrl, EnumActionType actionType)
        {
            DefaultVisible = true;
            DefaultEditable = true;
            Trl = itrl;
            _actionType = actionType;
        }

        #endregion Constructors And Destructor
        /// <summary>
        /// On Azure the machine, OS, path and autostart entries are hidden and the two edition
        /// counts are shown; on any other platform it is the reverse. ServerName, Collation,
        /// Language, ProductEdition and ProductVersion are not passed to SetVisible here.
        /// </summary>
        protected override void CalculateVisible()
        {
            bool notAzure = !SSPlatforms.IsAzure;
            SetVisible(ServerProperties.IsClustered_PropertyName, notAzure);
            SetVisible(ServerProperties.NetworkMashineName_PropertyName, notAzure);
            SetVisible(ServerProperties.AutostartServer_PropertyName, notAzure);
            SetVisible(ServerProperties.ProductName_PropertyName, notAzure);
            SetVisible(ServerProperties.Platform_PropertyName, notAzure);
            SetVisible(ServerProperties.OperatingSystemVersion_PropertyName, notAzure);
            SetVisible(ServerProperties.ProcessorsNumber_PropertyName, notAzure);
            SetVisible(ServerProperties.OperatingSystemPhysicalMemory_PropertyName, notAzure);
            SetVisible(ServerProperties.RootPath_PropertyName, notAzure);
            SetVisible(ServerProperties.AutostartDTC_PropertyName, notAzure);
            SetVisible(ServerProperties.AutostartAgent_PropertyName, notAzure);
            SetVisible(ServerProperties.AzureEditionCountWeb_PropertyName, notAzure == false);
            SetVisible(ServerProperties.AzureEditionCountBusiness_PropertyName, notAzure == false);
        }

        /// <summary>
        /// Returns ServerName, which stays null until LoadProperties sets it.
        /// </summary>
        public override string ToString()
        {
            return ServerName;
        }
        /// <summary>
        /// Fills two instances for the same server and queries only through the configured object's
        /// Trl. serverPropertiesConfigured receives the general fields plus sub-objects built from
        /// sp_configure ConfigValue. serverPropertiesRunning receives sub-objects built from
        /// RunValue, with editing turned off. For Create only ServerName is filled. The method ends
        /// by deep-cloning the configured object into its own OriginalServerProperties, the
        /// baseline for every later comparison.
        /// </summary>
        public static void LoadProperties(ServerProperties serverPropertiesConfigured, ServerProperties serverPropertiesRunning)
        {
            // Parses the object reference held by the Trl; its Schema part becomes the server name
            // for every action type, Create included.
            ObjectTrlParser otpar = new ObjectTrlParser(serverPropertiesConfigured.Trl, serverPropertiesConfigured._actionType);
            serverPropertiesConfigured.ServerName = otpar.Schema;

            if (serverPropertiesConfigured._actionType != EnumActionType.Create)
            {
                // The common table is read on every non-Create load, Azure included. Its
                // Connection and EngineEdition are reused later to build ServerSecurity and
                // ServerSettings.
                ServerPropertiesCommonTrl trlServerPropertiesCommon = ServerPropertiesCommonTrl.GetTrl(serverPropertiesConfigured.Trl);
                FastTable ftable = trlServerPropertiesCommon.FastTable;
                if (ftable.Rows.Count > 0)
                {
                    // Only the first row is read, and each column is optional: IndexOf returns -1
                    // for a missing column, and that field then keeps its current value.
                    int nIndexColumn = int.MinValue;
                    FastRow frow = null;
                    frow = ftable.Rows[0];
                    nIndexColumn = ftable.Columns.IndexOf("Collation");
                    if (nIndexColumn >= 0)
                        serverPropertiesConfigured.Collation = DoeUtils.ReadSqlStringField(frow, nIndexColumn);
                    nIndexColumn = ftable.Columns.IndexOf("Edition");
                    if (nIndexColumn >= 0)
                        serverPropertiesConfigured.ProductEdition = DoeUtils.ReadSqlStringField(frow, nIndexColumn);

                    nIndexColumn = ftable.Columns.IndexOf(ServerProperties.IsClustered_PropertyName);
                    if (nIndexColumn >= 0) serverPropertiesConfigured.IsClustered = DoeUtils.ReadSqlBooleanField(frow, nIndexColumn);
                    nIndexColumn = ftable.Columns.IndexOf("MachineName");
                    if (nIndexColumn >= 0)
                        serverPropertiesConfigured.NetworkMashineName = DoeUtils.ReadSqlStringField(frow, nIndexColumn);

                    nIndexColumn = ftable.Columns.IndexOf("ServerFullDescription");
                    if (nIndexColumn >= 0) serverPropertiesConfigured.ServerFullDescription = DoeUtils.ReadSqlStringField(frow, nIndexColumn);

                    nIndexColumn = ftable.Columns.IndexOf("LanguageIdInternal");
                    if (nIndexColumn >= 0) serverPropertiesConfigured.LanguageId = DoeUtils.ReadSqlInt32Field(frow, nIndexColumn);
                }

                // Both settings structs start from defaults so that ServerSettings can still be
                // built at the end when the non-Azure block is skipped or its tables are empty.
                ServerSettingsStruct serverSettingsStructConfigured = ServerSettingsStruct.Default;
                ServerSettingsStruct serverSettingsStructTarget = ServerSettingsStruct.Default;

                // Decided from the live connection. Azure takes the edition-count branch and gets
                // no resources, connections, security or advanced sub-objects.
                bool isNotAzure = !Quest.Toad.SqlServer.Common.Utils.IsAzure(serverPropertiesConfigured.Trl.Connection);
                if (isNotAzure)
                {
                    ServerPropertiesTrl trlServerProperties = ServerPropertiesTrl.GetTrl(serverPropertiesConfigured.Trl.Connection);
                    FastTable ftableServerProperties = trlServerProperties.FastTable;

                    ServerVersionsTrl trlServerVersions = ServerVersionsTrl.GetTrl(serverPropertiesConfigured.Trl);
                    FastTable ftableServerVersions = trlServerVersions.FastTable;

                    // The sp_configure list and the version list must both have rows; otherwise
                    // none of the sub-objects in this block are created. Without the security
                    // sub-object, GetScriptChanges writes nothing.
                    if ((ftableServerProperties.Rows.Count > 0) && (ftableServerVersions.Rows.Count > 0))
                    {
                        // Naming note: the ...Configured locals receive RunValue and end up on
                        // serverPropertiesRunning. The ...Target locals receive ConfigValue and
                        // end up on serverPropertiesConfigured, the editable object.
                        ServerResourcesStruct serverResourcesStructConfigured = ServerResourcesStruct.Default;
                        ServerResourcesStruct serverResourcesStructTarget = ServerResourcesStruct.Default;
                        ServerConnectionsStruct serverConnectionsStructConfigured = ServerConnectionsStruct.Default;
                        ServerConnectionsStruct serverConnectionsStructTarget = ServerConnectionsStruct.Default;
                        ServerSecurityStruct serverSecurityStructConfigured = ServerSecurityStruct.Default;
                        ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructConfigured = ServerPropertiesAdvancedStruct.Default;
                        ServerPropertiesAdvancedStruct serverPropertiesAdvancedStructTarget = ServerPropertiesAdvancedStruct.Default;

                        int nIndex = int.MinValue;
                        int nIndexColumn = int.MinValue;
                        FastTable ftableServerInstanceSettings = null;
                        FastRow frowServerInstanceSettings = null;
                        ServerInstanceSettingsTrl trlServerInstanceSettings = ServerInstanceSettingsTrl.GetTrl(serverPropertiesConfigured.Trl);
                        ftableServerInstanceSettings = trlServerInstanceSettings.FastTable;
                        // Instance settings come from the first row only. Audit level and login
                        // mode go only to the security struct. Tape wait time and mail account
                        // name are written identically to both settings structs, because this
                        // source has no separate run and config values.
                        if (ftableServerInstanceSettings.Rows.Count > 0)
                        {
                            frowServerInstanceSettings = ftableServerInstanceSettings.Rows[0];
                            nIndexColumn = ftableServerInstanceSettings.Columns.IndexOf("AuditLevel");
                            serverSecurityStructConfigured.AuditLevel = (EnumServiceAuditLevelType)DoeUtils.ReadSqlInt32Field(frowServerInstanceSettings, nIndexColumn);
                            nIndexColumn = ftableServerInstanceSettings.Columns.IndexOf("LoginMode");
                            serverSecurityStructConfigured.AuthenticationType = (EnumAuthenticationTypeSS)DoeUtils.ReadSqlInt32Field(frowServerInstanceSettings, nIndexColumn);
                            nIndexColumn = ftableServerInstanceSettings.Columns.IndexOf("TapeLoadWaitTime");
                            serverSettingsStructTarget.TapeLoadWaitTime = DoeUtils.ReadSqlInt32Field(frowServerInstanceSettings, nIndexColumn);
                            serverSettingsStructConfigured.TapeLoadWaitTime = DoeUtils.ReadSqlInt32Field(frowServerInstanceSettings, nIndexColumn);
                            nIndexColumn = ftableServerInstanceSettings.Columns.IndexOf("MailAccountName");
                            serverSettingsStructTarget.SQLMailProfileName = DoeUtils.ReadSqlStringField(frowServerInstanceSettings, nIndexColumn);
                            serverSettingsStructConfigured.SQLMailProfileName = DoeUtils.ReadSqlStringField(frowServerInstanceSettings, nIndexColumn);
                        }
                        // The chained assignment sets the same bit on both objects. It is set even
                        // when the table had no rows, so an empty result counts as loaded.
                        serverPropertiesConfigured._bv32LoadingState[(int)DataState.ServerInstanceSettings] = serverPropertiesRunning._bv32LoadingState[(int)DataState.ServerInstanceSettings] = true;

                        RegistryHelper.ServiceStartMode serviceStartMode = RegistryHelper.ServiceStartMode.Disabled;

                        // Reads the service account and the MSSQLSERVER start mode without
                        // invalidating cached tables. AutostartServer is true only for Automatic,
                        // so Disabled, Manual or a missing row all read as false.
                        serverSecurityStructConfigured.AcountName = LoadServerServiceAccountProperties(serverPropertiesConfigured.Trl, false, out serviceStartMode);
                        serverPropertiesConfigured.AutostartServer = serviceStartMode == RegistryHelper.ServiceStartMode.Automatic;

                        // Assigned after audit level, login mode and account name are set, so the
                        // Target side starts with those three values. The loop below then sets the
                        // sp_configure security fields on each side separately.
                        ServerSecurityStruct serverSecurityStructTarget = serverSecurityStructConfigured;
                        // Column positions are looked up once and reused for every row of the
                        // sp_configure table.
                        nIndex = ftableServerProperties.Columns.IndexOf("Name");
                        int nRunValueIndex = ftableServerProperties.Columns.IndexOf("RunValue");
                        int nConfigValueIndex = ftableServerProperties.Columns.IndexOf("ConfigValue");
                        string sRowName = null;
                        foreach (FastRow frowServerProperties in ftableServerProperties.Rows)
                        {
                            // The row name is matched against the dictionary names with
                            // DoeUtils.CompareOrdinalStrings. A name with no match keeps the
                            // Ad_Hoc_Distributed_Queries starting value, which the switch ignores,
                            // so unknown options are skipped.
                            sRowName = DoeUtils.ReadSqlStringField(frowServerProperties, nIndex);
                            EnumServerConfigureOptions enumServerConfigureOptions = EnumServerConfigureOptions.Ad_Hoc_Distributed_Queries;
                            foreach (KeyValuePair<EnumServerConfigureOptions, string> kvp in ConfigOptionsNames)
                            {
                                if (DoeUtils.CompareOrdinalStrings(sRowName, kvp.Value, true) == 0)
                                {
                                    enumServerConfigureOptions = kvp.Key;
                                    break;
                                }
                            }
                            // Each case writes RunValue to the ...Configured struct and
                            // ConfigValue to the ...Target struct for the same field. Example: a
                            // max server memory row with RunValue 4096 and ConfigValue 8192 gives
                            // 4096 to the read-only object and 8192 to the editable one. Nothing
                            // is scripted for that gap, because scripting compares the edited
                            // object with its snapshot, not with the running object.
                            switch (enumServerConfigureOptions)
                            {
                                case EnumServerConfigureOptions.contained_database_authentication:
                                    serverPropertiesAdvancedStructConfigured.ContainedDbAuthenticationEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.ContainedDbAuthenticationEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.affinity_I_O_mask:
                                    serverResourcesStructConfigured.AffinityMaskIO = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.AffinityMaskIO = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.affinity_mask:
                                    serverResourcesStructConfigured.AffinityMaskCPU = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.AffinityMaskCPU = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.affinity64_I_O_mask:
                                    serverResourcesStructConfigured.AffinityMaskIO64 = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.AffinityMaskIO64 = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.affinity64_mask:
                                    serverResourcesStructConfigured.AffinityMaskCPU64 = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.AffinityMaskCPU64 = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.allow_updates:
                                    serverSecurityStructConfigured.AllowUpdates = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSecurityStructTarget.AllowUpdates = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.awe_enabled:
                                    serverPropertiesAdvancedStructConfigured.AWEEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.AWEEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.c2_audit_mode:
                                    serverSecurityStructConfigured.AllowC2AuditMode = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSecurityStructTarget.AllowC2AuditMode = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.clr_enabled:
                                    serverSettingsStructConfigured.CLREnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.CLREnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.common_criteria_compliance_enabled:
                                    serverSecurityStructConfigured.CommonCriteriaComplianceEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSecurityStructTarget.CommonCriteriaComplianceEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.cost_threshold_for_parallelism:
                                    serverResourcesStructConfigured.CostThresholdParallelism = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.CostThresholdParallelism = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.cross_db_ownership_chaining:
                                    serverSecurityStructConfigured.CrossDBOwnershipChainingEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSecurityStructTarget.CrossDBOwnershipChainingEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.cursor_threshold:
                                    serverPropertiesAdvancedStructConfigured.CursorThreshold = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.CursorThreshold = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.default_full_text_language:
                                    serverPropertiesAdvancedStructConfigured.DefaultFullTestLanguageID = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.DefaultFullTestLanguageID = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.default_language:
                                    serverSettingsStructConfigured.DefaultLanguageID = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.DefaultLanguageID = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.default_trace_enabled:
                                    serverPropertiesAdvancedStructConfigured.DefaultTraceEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.DefaultTraceEnabled = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.fill_factor:
                                    serverSettingsStructConfigured.FillFactor = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.FillFactor = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.index_create_memory_KB:
                                    serverPropertiesAdvancedStructConfigured.IndexCreateMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.IndexCreateMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.lightweight_pooling:
                                    serverResourcesStructConfigured.LightweightPooling = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.LightweightPooling = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.locks:
                                    serverPropertiesAdvancedStructConfigured.Locks = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.Locks = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.max_degree_of_parallelism:
                                    serverResourcesStructConfigured.MaxDegreeParallelism = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.MaxDegreeParallelism = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.max_server_memory_MB:
                                    serverResourcesStructConfigured.MaxServerMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.MaxServerMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.max_text_repl_size_B:
                                    serverPropertiesAdvancedStructConfigured.MaxTextReplicationSize = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.MaxTextReplicationSize = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.max_worker_threads:
                                    serverResourcesStructConfigured.MaxWorkerThreads = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.MaxWorkerThreads = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.media_retention:
                                    serverSettingsStructConfigured.MediaRetentionDays = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.MediaRetentionDays = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.compress_backup:
                                    serverSettingsStructConfigured.CompressBackups = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.CompressBackups = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.min_memory_per_query_KB:
                                    serverResourcesStructConfigured.MinQueryMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.MinQueryMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.min_server_memory_MB:
                                    serverResourcesStructConfigured.MinServerMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.MinServerMemory = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.nested_triggers:
                                    serverSettingsStructConfigured.AllowNestedTriggers = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.AllowNestedTriggers = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.network_packet_size_B:
                                    serverPropertiesAdvancedStructConfigured.NetPacketSize = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.NetPacketSize = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.open_objects:
                                    serverPropertiesAdvancedStructConfigured.OpenObjects = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.OpenObjects = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.priority_boost:
                                    serverResourcesStructConfigured.BoostServerPriority = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.BoostServerPriority = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.query_governor_cost_limit:
                                    serverSettingsStructConfigured.QueryGovernorCostLimit = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.QueryGovernorCostLimit = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.query_wait_s:
                                    serverPropertiesAdvancedStructConfigured.QueryWaitTimeout = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.QueryWaitTimeout = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.recovery_interval_min:
                                    serverSettingsStructConfigured.RecoveryIntervalTime = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.RecoveryIntervalTime = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.remote_access:
                                    serverConnectionsStructConfigured.RemoteAccessOn = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverConnectionsStructTarget.RemoteAccessOn = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.remote_login_timeout_s:
                                    serverPropertiesAdvancedStructConfigured.RemoteLoginTimeout = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.RemoteLoginTimeout = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.remote_proc_trans:
                                    serverConnectionsStructConfigured.RemoteProcedureThroughDTC = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverConnectionsStructTarget.RemoteProcedureThroughDTC = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.remote_query_timeout_s:
                                    serverConnectionsStructConfigured.RemoteQueryTimeout = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverConnectionsStructTarget.RemoteQueryTimeout = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.scan_for_startup_procs:
                                    serverPropertiesAdvancedStructConfigured.ScanForStartupProcedures = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.ScanForStartupProcedures = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.set_working_set_size:
                                    serverResourcesStructConfigured.SetMemoryWorkingSet = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverResourcesStructTarget.SetMemoryWorkingSet = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                // show_advanced_options is also kept as a plain flag on both
                                // objects. GetScriptAll_Sp_Configure reads the snapshot's copy to
                                // decide whether advanced options must be switched on before the
                                // changes.
                                case EnumServerConfigureOptions.show_advanced_options:
                                    serverPropertiesRunning._bShowAdvancedOptionsRunning = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverPropertiesConfigured._bShowAdvancedOptionsRunning = serverPropertiesRunning._bShowAdvancedOptionsRunning;
                                    serverSettingsStructConfigured.ShowAdvancedOptions = serverPropertiesConfigured._bShowAdvancedOptionsRunning;
                                    serverSettingsStructTarget.ShowAdvancedOptions = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.SQL_Mail_XPs:
                                    serverSettingsStructConfigured.EnableSQLMail = DoeUtils.ReadSqlBooleanField(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.EnableSQLMail = DoeUtils.ReadSqlBooleanField(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.two_digit_year_cutoff:
                                    serverSettingsStructConfigured.TwoDigitYearCutoffBase = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverSettingsStructTarget.TwoDigitYearCutoffBase = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.user_connections:
                                    serverConnectionsStructConfigured.UserConnectionsMaxNumber = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverConnectionsStructTarget.UserConnectionsMaxNumber = DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                // Bit-mask and enum options are read as integers and cast without
                                // a range check.
                                case EnumServerConfigureOptions.user_options:
                                    serverConnectionsStructConfigured.UserOptions = (EnumUserOptions)DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverConnectionsStructTarget.UserOptions = (EnumUserOptions)DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.filestream_access_level:
                                    serverPropertiesAdvancedStructConfigured.FileStreamAccessLevel = (EnumFileStreamAccessLevel)DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                                    serverPropertiesAdvancedStructTarget.FileStreamAccessLevel = (EnumFileStreamAccessLevel)DoeUtils.ReadSqlInt32Field(frowServerProperties, nConfigValueIndex);
                                    break;
                                case EnumServerConfigureOptions.Ad_Hoc_Distributed_Queries:
                                    break;
                                default:
                                    break;
                            }
                        }

                        string sName = null;
                        // Each version row carries an Index that selects the field.
                        // Character_Value is the text for most fields; Internal_Value is used only
                        // for physical memory.
                        nIndex = ftableServerVersions.Columns.IndexOf("Index");
                        int nCharacterValueColumn = ftableServerVersions.Columns.IndexOf("Character_Value");
                        int nInternalValueColumn = ftableServerVersions.Columns.IndexOf("Internal_Value");
                        EnumServerVersions enumServerVersions;
                        int nPhysicalMemory;
                        foreach (FastRow frowServerVersions in ftableServerVersions.Rows)
                        {
                            sName = DoeUtils.ReadSqlStringField(frowServerVersions, nCharacterValueColumn);
                            // Index values with no case here, ProductID among them, leave the
                            // properties unchanged.
                            enumServerVersions = (EnumServerVersions)DoeUtils.ReadSqlInt32Field(frowServerVersions, nIndex);
                            switch (enumServerVersions)
                            {
                                case EnumServerVersions.ProductName: serverPropertiesConfigured.ProductName = sName; break;
                                case EnumServerVersions.ProductVersion: serverPropertiesConfigured.ProductVersion = sName; break;
                                case EnumServerVersions.Language: serverPropertiesConfigured.Language = sName; break;
                                case EnumServerVersions.Platform: serverPropertiesConfigured.Platform = sName; break;
                                case EnumServerVersions.WindowsVersion: serverPropertiesConfigured.OperatingSystemVersion = sName; break;
                                case EnumServerVersions.ProcessorCount: serverPropertiesConfigured.ProcessorsNumber = sName; break;
                                case EnumServerVersions.PhysicalMemory:
                                    nPhysicalMemory = DoeUtils.ReadSqlInt32Field(frowServerVersions, nInternalValueColumn);
                                    sName = nPhysicalMemory.ToString();
                                    serverPropertiesConfigured.OperatingSystemPhysicalMemory = sName;
                                    break;
                                case EnumServerVersions.ProductID: break;
                            }
                        }
                        // Set on both objects only inside this block, so an Azure load or empty
                        // source tables leave the ServerProperties bit clear.
                        serverPropertiesConfigured._bv32LoadingState[(int)DataState.ServerProperties] = serverPropertiesRunning._bv32LoadingState[(int)DataState.ServerProperties] = true;

                        // Paths are read from the first row. The resolved default data and log
                        // paths are written identically to both settings structs.
                        ServerPathesTrl serverPathesTrl = ServerPathesTrl.GetTrl(serverPropertiesConfigured.Trl);
                        ftable = serverPathesTrl.FastTable;
                        if (ftable.Rows.Count > 0)
                        {
                            FastRow frow = ftable.Rows[0];
                            nIndexColumn = ftable.Columns.IndexOf("RootDir");
                            serverPropertiesConfigured.RootPath = DoeUtils.ReadSqlStringField(frow, nIndexColumn);

                            // When GetServerDefaultPath has to fall back to the startup
                            // parameters, it stores that list on serverPropertiesConfigured. The
                            // second call passes null once that has happened, so the stored list
                            // is not replaced. This assignment does not set the
                            // ServerStartupParams loading bit, so LoadStartupParameters will still
                            // read the list again.
                            bool bStartParamsAssigned = false;
                            serverSettingsStructTarget.DefaultDataPath = GetServerDefaultPath(serverPathesTrl, EnumServerPathes.DefaultDataDir, serverPropertiesConfigured,
                                out bStartParamsAssigned);
                            serverSettingsStructConfigured.DefaultDataPath = serverSettingsStructTarget.DefaultDataPath;

                            serverSettingsStructTarget.DefaultLogPath = GetServerDefaultPath(serverPathesTrl, EnumServerPathes.DefaultLogDir
                                , bStartParamsAssigned == true ? null : serverPropertiesConfigured, out bStartParamsAssigned);
                            serverSettingsStructConfigured.DefaultLogPath = serverSettingsStructTarget.DefaultLogPath;
                        }
                        // Set even when the paths table had no rows.
                        serverPropertiesConfigured._bv32LoadingState[(int)DataState.ServerPathes] = serverPropertiesRunning._bv32LoadingState[(int)DataState.ServerPathes] = true;

                        // Only MSDTC and SQLSERVERAGENT are read here; MSSQLSERVER is skipped
                        // because AutostartServer was already set from
                        // LoadServerServiceAccountProperties. A service counts as autostart only
                        // when its StartValue equals the Automatic mode. A service missing from
                        // the table leaves its flag unchanged.
                        SQLServicesAutostartTrl trlSQLServicesAutostart = SQLServicesAutostartTrl.GetTrl(serverPropertiesConfigured.Trl);
                        ftable = trlSQLServicesAutostart.FastTable;
                        nIndex = ftable.Columns.IndexOf("ServiceName");
                        nIndexColumn = ftable.Columns.IndexOf("StartValue");
                        string sServiceName = null;
                        foreach (FastRow frwoServices in ftable.Rows)
                        {
                            sServiceName = DoeUtils.ReadSqlStringField(frwoServices, nIndex);
                            switch (sServiceName)
                            {
                                case "MSSQLSERVER":
                                    break;
                                case "MSDTC":
                                    serverPropertiesConfigured.AutostartDTC = DoeUtils.ReadSqlInt32Field(frwoServices, nIndexColumn) == (int)RegistryHelper.ServiceStartMode.Automatic;
                                    break;
                                case "SQLSERVERAGENT":
                                    serverPropertiesConfigured.AutostartAgent = DoeUtils.ReadSqlInt32Field(frwoServices, nIndexColumn) == (int)RegistryHelper.ServiceStartMode.Automatic;
                                    break;
                            }
                        }
                        serverPropertiesConfigured._bv32LoadingState[(int)DataState.ServerServiceAccount] = serverPropertiesRunning._bv32LoadingState[(int)DataState.ServerServiceAccount] = true;

                        // Each sub-object is built twice: from the RunValue struct for the running
                        // object, whose DefaultEditable is then turned off, and from the
                        // ConfigValue struct for the editable object. The Enterprise flag comes
                        // from the common table's engine edition.
                        serverPropertiesRunning.ServerSecurityVal = new ServerSecurity(serverSecurityStructConfigured, serverPropertiesConfigured._actionType
                            , trlServerPropertiesCommon.Connection, trlServerPropertiesCommon.EngineEdition == EnumEngineEdition.Enterprise);
                        serverPropertiesRunning.ServerSecurityVal.DefaultEditable = false;
                        serverPropertiesConfigured.ServerSecurityVal = new ServerSecurity(serverSecurityStructTarget, serverPropertiesConfigured._actionType
                            , trlServerPropertiesCommon.Connection, trlServerPropertiesCommon.EngineEdition == EnumEngineEdition.Enterprise);

                        // Resources need a processor count parsed from the ProcessorsNumber text.
                        // int.TryParse sets the result to 0 on failure, so "8" gives 8 and empty
                        // or non-numeric text gives 0. Both objects parse the configured object's
                        // text.
                        DatabaseVersion databaseVersion = serverPropertiesConfigured.Trl.Connection.Version;
                        serverPropertiesConfigured.ServerResourcesVal = new ServerResources(serverResourcesStructTarget, serverPropertiesConfigured._actionType, databaseVersion);
                        int nProcessorsNumber = 0;
                        int.TryParse(serverPropertiesConfigured.ProcessorsNumber, out nProcessorsNumber);
                        serverPropertiesConfigured.ServerResourcesVal.ProcessorsNumber = nProcessorsNumber;
                        nProcessorsNumber = 0;
                        serverPropertiesRunning.ServerResourcesVal = new ServerResources(serverResourcesStructConfigured, serverPropertiesConfigured._actionType, databaseVersion);
                        int.TryParse(serverPropertiesConfigured.ProcessorsNumber, out nProcessorsNumber);
                        serverPropertiesRunning.ServerResourcesVal.ProcessorsNumber = nProcessorsNumber;
                        serverPropertiesRunning.ServerResourcesVal.DefaultEditable = false;

                        // Connections and advanced options use the same pairing; only the running
                        // copies are made non-editable.
                        serverPropertiesConfigured.ServerConnectionsVal = new ServerConnections(serverConnectionsStructTarget, serverPropertiesConfigured._actionType);
                        serverPropertiesRunning.ServerConnectionsVal = new ServerConnections(serverConnectionsStructConfigured, serverPropertiesConfigured._actionType);
                        serverPropertiesRunning.ServerConnectionsVal.DefaultEditable = false;

                        serverPropertiesConfigured.ServerPropertiesAdvancedVal = new ServerPropertiesAdvanced(serverPropertiesAdvancedStructTarget
                            , serverPropertiesConfigured._actionType, databaseVersion);
                        serverPropertiesRunning.ServerPropertiesAdvancedVal = new ServerPropertiesAdvanced(serverPropertiesAdvancedStructConfigured
                            , serverPropertiesConfigured._actionType, databaseVersion);
                        serverPropertiesRunning.ServerPropertiesAdvancedVal.DefaultEditable = false;
                    }
                }
                else
                {
                    // AZURE
                    AzureCurrentEditionsListTrl trlAzureEditions = AzureCurrentEditionsListTrl.GetTrl(serverPropertiesConfigured.Trl);
                    // On Azure only the Web and Business counts are read, and a missing key leaves
                    // its count unchanged. No loading bits are set on this path.
                    IDictionary<string, int> dictEditions = trlAzureEditions.Editions;
                    int nValue = 0;
                    if (dictEditions.TryGetValue("Web", out nValue))
                        serverPropertiesConfigured.AzureEditionCountWeb = nValue;
                    if (dictEditions.TryGetValue("Business", out nValue))
                        serverPropertiesConfigured.AzureEditionCountBusiness = nValue;
                }
                // Falls back to the common table's version when the version list supplied none, as
                // on Azure, where that list is not read.
                if (string.IsNullOrEmpty(serverPropertiesConfigured.ProductVersion))
                {
                    serverPropertiesConfigured.ProductVersion = trlServerPropertiesCommon.ProductVersion;
                }
                // ServerSettings is created on every non-Create load, on Azure from the default
                // structs. Both objects then share one Languages list instance loaded from the
                // connection.
                serverPropertiesConfigured.ServerSettingsVal = new ServerSettings(serverSettingsStructTarget, serverPropertiesConfigured._actionType, trlServerPropertiesCommon.Connection
                            , trlServerPropertiesCommon.EngineEdition == EnumEngineEdition.Enterprise);
                serverPropertiesRunning.ServerSettingsVal = new ServerSettings(serverSettingsStructConfigured, serverPropertiesConfigured._actionType
                    , trlServerPropertiesCommon.Connection, trlServerPropertiesCommon.EngineEdition == EnumEngineEdition.Enterprise);
                serverPropertiesRunning.ServerSettingsVal.DefaultEditable = false;
                serverPropertiesConfigured.ServerSettingsVal.Languages = ServerSettings.LoadLanguages(serverPropertiesConfigured.Trl.Connection, false);
                serverPropertiesRunning.ServerSettingsVal.Languages = serverPropertiesConfigured.ServerSettingsVal.Languages;
                // When no language name came from the version list, the name is looked up among
                // the loaded languages by the ObjectID matching LanguageId.
                if (string.IsNullOrEmpty(serverPropertiesConfigured.Language))
                {
                    serverPropertiesConfigured.Language = serverPropertiesRunning.ServerSettingsVal.Languages.FirstOrDefault(dbObjectIdStructPar => dbObjectIdStructPar.ObjectID == serverPropertiesConfigured.LanguageId).ObjectName;
                }
                // When the name is still empty and the id is 0, the constant default language name
                // is used.
                if (string.IsNullOrEmpty(serverPropertiesConfigured.Language) && serverPropertiesConfigured.LanguageId == 0)
                { serverPropertiesConfigured.Language = ConstStrings.DEFAULT_LANGUAGE; }
            }

            // The snapshot is taken after every field above is set, so later edits show up as
            // differences in IsChanged and the GetScriptAll methods. The lazy loaders below also
            // copy their results into this snapshot, so loaded values are not mistaken for edits.
            serverPropertiesConfigured.OriginalServerProperties = (ServerProperties)serverPropertiesConfigured.CloneDeep();

        }
        /// <summary>
        /// Returns the fill factor RunValue from the connection's sp_configure table, or 100 when
        /// no row carries the fill_factor name. The name match uses ==, an exact ordinal
        /// comparison, and the first matching row wins.
        /// </summary>
        public static int GetServerFillFactor(IConnection connection)
        {
            int nFillFactor = 100;

            ServerPropertiesTrl trlServerProperties = ServerPropertiesTrl.GetTrl(connection);
            FastTable fTable = trlServerProperties.FastTable;
            int nIndex = fTable.Columns.IndexOf("Name");
            int nRunValueIndex = fTable.Columns.IndexOf("RunValue");
            string sFillFactorOption = AttributeUtils.GetScriptString(EnumServerConfigureOptions.fill_factor);
            string sRowName = null;
            foreach (FastRow frowServerProperties in fTable.Rows)
            {
                sRowName = DoeUtils.ReadSqlStringField(frowServerProperties, nIndex);
                if (sFillFactorOption == sRowName)
                {
                    nFillFactor = DoeUtils.ReadSqlInt32Field(frowServerProperties, nRunValueIndex);
                    break;
                }
            }
            return nFillFactor;
        }
        /// <summary>
        /// Returns the startup account from the first row of the service account table, or null
        /// when that table has no rows. It sets serviceStartMode from the first MSSQLSERVER row of
        /// the autostart table, or Disabled when there is none. With bInvalidateTrlCashe set, both
        /// tables' caches are invalidated before reading.
        /// </summary>
        public static string LoadServerServiceAccountProperties(ITrl itrl, bool bInvalidateTrlCashe, out RegistryHelper.ServiceStartMode serviceStartMode)
        {
            serviceStartMode = RegistryHelper.ServiceStartMode.Disabled;

            string sAccountName = null;

            ServerServiceAccountTrl serverServiceAccountTrl = ServerServiceAccountTrl.GetTrl(itrl);
            if (bInvalidateTrlCashe) { serverServiceAccountTrl.InvalidateCache(); }
            FastTable ftable = serverServiceAccountTrl.FastTable;
            FastRow frow = null;
            if (ftable.Rows.Count > 0)
            {
                frow = ftable.Rows[0];
                sAccountName = DoeUtils.ReadSqlStringField(frow, "startup_account");
            }
            SQLServicesAutostartTrl trlSQLServicesAutostart = SQLServicesAutostartTrl.GetTrl(itrl);
            if (bInvalidateTrlCashe) { trlSQLServicesAutostart.InvalidateCache(); }
            ftable = trlSQLServicesAutostart.FastTable;
            int nIndex = ftable.Columns.IndexOf("ServiceName");
            string sServiceName = null;
            foreach (FastRow frwoServices in ftable.Rows)
            {
                sServiceName = DoeUtils.ReadSqlStringField(frwoServices, nIndex);
                // Only this service name is matched, and == makes the match exact.
                if (sServiceName == "MSSQLSERVER")
                {
                    serviceStartMode = (RegistryHelper.ServiceStartMode)DoeUtils.ReadSqlInt32Field(frwoServices, "StartValue");
                    break;
                }
            }
            return sAccountName;

        }
        /// <summary>
        /// Loads the startup parameters once per object, guarded by the ServerStartupParams bit.
        /// The snapshot gets its own list with the same entries, so later edits to the live list
        /// show up as changes; a null result stays null on both.
        /// </summary>
        public static void LoadStartupParameters(ServerProperties serverProperties)
        {
            if (!serverProperties._bv32LoadingState[(int)DataState.ServerStartupParams])
            {
                serverProperties.StartupParameters = GetStartupParameters(ServerStartupParamsTrl.GetTrl(serverProperties.Trl));
                if (serverProperties.OriginalServerProperties != null) { serverProperties.OriginalServerProperties.StartupParameters = (serverProperties.StartupParameters == null) ? null : new List<ServerStarupParamsStruct>(serverProperties.StartupParameters); }
                serverProperties._bv32LoadingState[(int)DataState.ServerStartupParams] = true;
            }
        }
        /// <summary>
        /// Loads the proxy account credential once, guarded by the configured object's
        /// ServerAccountProxy bit. It expects ServerSecurityVal on the configured object, on the
        /// running object, and on the snapshot when one exists. For a server version below 9
        /// nothing is read, yet the bit is still set, so later calls skip the read as well.
        /// </summary>
        public static void LoadServerAccountProxy(ServerProperties serverPropertiesConfigured, ServerProperties serverPropertiesRunning)
        {
            if (!serverPropertiesConfigured._bv32LoadingState[(int)DataState.ServerAccountProxy])
            {
                if (serverPropertiesConfigured.Trl.Connection.Version.Major >= 9)
                {
                    CredentialPropertiesTrl tCredentialPropertiesTrl = CredentialPropertiesTrl.GetTrl(serverPropertiesConfigured.Trl.Connection, ConstStrings.SysName_credentials_proxy_account);
                    FastTable tFastTable = tCredentialPropertiesTrl.FastTable;
                    // A credential row means the proxy is in use, and its identity becomes
                    // ProxyName. With no row UseProxy is false and ProxyName keeps whatever it
                    // held.
                    if (tFastTable.Rows.Count > 0)
                    {
                        serverPropertiesConfigured.ServerSecurityVal.UseProxy = true;
                        serverPropertiesConfigured.ServerSecurityVal.ProxyName = tCredentialPropertiesTrl.CredentialIdentity;
                    }
                    else
                    {
                        serverPropertiesConfigured.ServerSecurityVal.UseProxy = false;
                    }
                    // Copying into the snapshot stops the loaded proxy state from counting as an
                    // edit in GetScriptAll_Credentials; the running object receives the same two
                    // values.
                    if (serverPropertiesConfigured.OriginalServerProperties != null)
                    {
                        serverPropertiesConfigured.OriginalServerProperties.ServerSecurityVal.UseProxy = serverPropertiesConfigured.ServerSecurityVal.UseProxy;
                        serverPropertiesConfigured.OriginalServerProperties.ServerSecurityVal.ProxyName = serverPropertiesConfigured.ServerSecurityVal.ProxyName;
                    }
                    serverPropertiesRunning.ServerSecurityVal.UseProxy = serverPropertiesConfigured.ServerSecurityVal.UseProxy;
                    serverPropertiesRunning.ServerSecurityVal.ProxyName = serverPropertiesConfigured.ServerSecurityVal.ProxyName;
                }
                serverPropertiesConfigured._bv32LoadingState[(int)DataState.ServerAccountProxy] = true;
            }
        }
        /// <summary>
        /// Reads the default data or log directory from the first row of the paths table. If that
        /// is null or empty, it falls back to the startup parameters: it stores them on
        /// serverProperties when one is given, reports this through bStartupParamsAssigned, and
        /// takes the directory from the matching parameter.
        /// </summary>
        public static string GetServerDefaultPath(ServerPathesTrl serverPathesTrl, EnumServerPathes enumServerPathes, ServerProperties serverProperties, out bool bStartupParamsAssigned)
        {
            bStartupParamsAssigned = false;
            string sPath = null;
            FastTable ftable = serverPathesTrl.FastTable;
            if (ftable.Rows.Count > 0)
            {
                // Any value other than DefaultLogDir selects the DefaultDataDir column.
                int nIndexColumn = ftable.Columns.IndexOf(enumServerPathes == EnumServerPathes.DefaultLogDir ? "DefaultLogDir" : "DefaultDataDir");
                sPath = DoeUtils.ReadSqlStringField(ftable.Rows[0], nIndexColumn);
            }
            if (string.IsNullOrEmpty(sPath))
            {
                // Obtained through the paths Trl and read only on this fallback.
                ServerStartupParamsTrl serverStartupParamsTrl = ServerStartupParamsTrl.GetTrl(serverPathesTrl);
                IList<ServerStarupParamsStruct> ilistServerStartupParams = GetStartupParameters(serverStartupParamsTrl);
                if (serverProperties != null)
                {
                    serverProperties.StartupParameters = ilistServerStartupParams;
                    bStartupParamsAssigned = true;
                }
                sPath = GetServerDefaultPath(enumServerPathes, ilistServerStartupParams);
            }
            return sPath;
        }
        /// <summary>
        /// Scans the startup parameters for the first one whose cleared value is of the requested
        /// path kind and returns its directory part; for example, a cleared value of
        /// C:\Data\master.mdf gives C:\Data. A null list gives null.
        /// </summary>
        public static string GetServerDefaultPath(EnumServerPathes enumServerPathes, IList<ServerStarupParamsStruct> ilstStartupParams)
        {
            string sPath = null;
            if (ilstStartupParams != null)
            {
                EnumServerPathes enumServerPathes_;
                foreach (ServerStarupParamsStruct serverStarupParamsStruct in ilstStartupParams)
                {
                    sPath = ServerStarupParamsStruct.GetParamClearValue(serverStarupParamsStruct.ParameterValue, out enumServerPathes_);
                    if (enumServerPathes_ == enumServerPathes)
                    {
                        // Path.GetDirectoryName throws for invalid characters and for over-long
                        // paths; both cases become an empty string.
                        try { sPath = System.IO.Path.GetDirectoryName(sPath); }
                        catch (ArgumentException)
                        { sPath = string.Empty; }
                        catch (System.IO.PathTooLongException)
                        { sPath = string.Empty; }
                        break;
                    }
                }

            }
            return sPath;
        }
        /// <summary>
        /// Builds one struct per row from the Value column, in row order. With no rows it returns
        /// null rather than an empty list, so callers check for null before using the result.
        /// </summary>
        public static IList<ServerStarupParamsStruct> GetStartupParameters(ServerStartupParamsTrl serverStartupParamsTrl)
        {
            List<ServerStarupParamsStruct> ilstServerStarupParamsStruct = null;
            FastTable ftable = serverStartupParamsTrl.FastTable;
            ServerStarupParamsStruct serverStarupParamsStruct;
            if (ftable.Rows.Count > 0)
            {
                ilstServerStarupParamsStruct = new List<ServerStarupParamsStruct>(ftable.Rows.Count);
                int nValueIndex = ftable.Columns.IndexOf("Value");
                foreach (FastRow frowServerParam in ftable.Rows)
                {
                    serverStarupParamsStruct = ServerStarupParamsStruct.Default;
                    serverStarupParamsStruct.ParameterValue = DoeUtils.ReadSqlStringField(frowServerParam, nValueIndex);
                    ilstServerStarupParamsStruct.Add(serverStarupParamsStruct);
                }
            }
            else
            { ilstServerStarupParamsStruct = null; }
            return ilstServerStarupParamsStruct;
        }
        /// <summary>
        /// Names the data tables affected by the last script: each notification bit set during
        /// GetScript adds the Trl for that data. It must run after GetScript, because the static
        /// GetScript clears all bits first. The activity is CreateObject for a Create action and
        /// AlterObject otherwise.
        /// </summary>
        public NotificationInfoCollection GetLastScriptingNotifications()
        {
            NotificationInfo notificationInfo = new NotificationInfo((ActionType == EnumActionType.Create) ? ObjectActivity.CreateObject : ObjectActivity.AlterObject, Trl);
            ITrl itrl = null;
            if (_bv32NotificationState[(int)DataState.ServerProperties])
            {
                itrl = ServerPropertiesTrl.GetTrl(Trl.Connection);
                notificationInfo.ExtraTrls.Add(itrl);
            }
            if (_bv32NotificationState[(int)DataState.ServerInstanceSettings])
            {
                itrl = ServerInstanceSettingsTrl.GetTrl(Trl);
                notificationInfo.ExtraTrls.Add(itrl);
            }
            if (_bv32NotificationState[(int)DataState.ServerPathes])
            {
                itrl = ServerPathesTrl.GetTrl(Trl);
                notificationInfo.ExtraTrls.Add(itrl);
                // A path change also adds a database default parameters Trl, built by name from
                // the connection's Trl location.
                itrl = new DatabaseDefaultParamsTrl(Trl.Connection.TypeTrl.Location + "DATABASEDEFAULTPARAMETERS", Trl.Connection);
                notificationInfo.ExtraTrls.Add(itrl);
            }
            if (_bv32NotificationState[(int)DataState.ServerStartupParams])
            {
                itrl = ServerStartupParamsTrl.GetTrl(Trl);
                notificationInfo.ExtraTrls.Add(itrl);
            }
            // Service Start writes map to this bit, so both the service account and autostart Trls
            // are added.
            if (_bv32NotificationState[(int)DataState.ServerServiceAccount])
            {
                itrl = ServerServiceAccountTrl.GetTrl(Trl);
                notificationInfo.ExtraTrls.Add(itrl);
                itrl = SQLServicesAutostartTrl.GetTrl(Trl);
                notificationInfo.ExtraTrls.Add(itrl);
            }
            if (_bv32NotificationState[(int)DataState.ServerAccountProxy])
            {
                // Same credential name as used by LoadServerAccountProxy and
                // GetScriptAll_Credentials.
                itrl = CredentialPropertiesTrl.GetTrl(Trl.Connection, ConstStrings.SysName_credentials_proxy_account);
                notificationInfo.ExtraTrls.Add(itrl);
            }
            if (_bv32NotificationState[(int)DataState.DefaultOrAuditTraces])
            {
                itrl = TraceListTrl.GetTrl(Trl.Connection);
                notificationInfo.ExtraTrls.Add(itrl);
            }
            NotificationInfoCollection notificationInfoCollection = new NotificationInfoCollection(notificationInfo);

            return notificationInfoCollection;
        }
        /// <summary>
        /// Instance entry point. It resets both counters and scripts into the given builder or a
        /// new one. Any exception is reported through NotificationManager instead of being thrown,
        /// so text written before the failure is kept. The script is returned only when no builder
        /// was passed; otherwise the method returns null and the text is in sbScript.
        /// </summary>
        public string GetScript(StringBuilder sbScript)
        {
            _nServerRestartOptionsCount = 0;
            _nAdvanceOptionChangedCount = 0;
            StringBuilder sb = sbScript ?? new StringBuilder(ServerProperties.InitialScriptLength);
            try
            {
                GetScript(this, sb);
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex, true);
            }
            string sRet = sbScript == null ? sb.ToString() : null;
            return sRet;
        }

        /// <summary>
        /// Clears the notification bits and scripts only when IsChanged reports a difference. A GO
        /// separator is appended whenever the builder is non-empty, and that length includes any
        /// text the caller put there beforehand. Unlike the instance overload, it does not reset
        /// the counters.
        /// </summary>
        public static string GetScript(ServerProperties serverProperties, StringBuilder sbScript)
        {
            serverProperties._bv32NotificationState = new BitVector32(0);
            StringBuilder sb = sbScript ?? new StringBuilder(ServerProperties.InitialScriptLength);
            if (serverProperties.IsChanged())
            {
                GetScriptChanges(serverProperties, sb);
                if (sb.Length > 0) { ScriptUtils.AppendGo(sb, serverProperties.ScriptOptions); }
            }
            string sRet = sbScript == null ? sb.ToString() : null;
            return sRet;
        }
        /// <summary>
        /// Requires OriginalServerProperties. Nothing is written unless the security sub-object
        /// exists, which limits scripting to full non-Azure loads where all sub-objects were built.
        /// Registry writes come first, then sp_configure with RECONFIGURE, then the proxy
        /// credential; each step compares the edited object with the snapshot.
        /// </summary>
        public static string GetScriptChanges(ServerProperties serverProperties, StringBuilder sbScript)
        {
            StringBuilder sb = sbScript ?? new StringBuilder(ServerProperties.InitialScriptLength);
            DatabaseVersion databaseVersion = serverProperties.Trl.Connection.Version;
            ServerProperties serverPropertiesOriginal = serverProperties.OriginalServerProperties;
            if (serverProperties._serverSecurity != null)
            {
                GetScriptAll_Registry(serverProperties, serverPropertiesOriginal, sb, databaseVersion);
                GetScriptAll_Sp_Configure(serverProperties, serverPropertiesOriginal, sb, databaseVersion);
                GetScriptAll_Credentials(serverProperties, serverPropertiesOriginal, sb, databaseVersion);
            }
            string sRet = sbScript == null ? sb.ToString() : null;
            return sRet;
        }
        /// <summary>
        /// ICloneable entry point; returns the same deep copy as CloneDeep.
        /// </summary>
        public object Clone()
        {
            return CloneDeep();
        }

        /// <summary>
        /// Copies the general struct, a new list holding the same startup parameters, deep clones
        /// of each sub-object, and the two counters. The snapshot is deep-cloned too, recursing
        /// while a snapshot exists. Loading and notification bits are not copied, so a clone starts
        /// with every bit clear and its lazy loaders run again.
        /// </summary>
        public override BaseGlobalizedObject CloneDeep()
        {
            ServerProperties serverProperties = new ServerProperties(Trl, _actionType);
            serverProperties._bShowAdvancedOptionsRunning = _bShowAdvancedOptionsRunning;
            if (OriginalServerProperties != null) serverProperties.OriginalServerProperties = (ServerProperties)OriginalServerProperties.CloneDeep();
            serverProperties._serverPropertiesStruct = this._serverPropertiesStruct;
            if (_ilstStartupParameters != null) serverProperties._ilstStartupParameters = new List<ServerStarupParamsStruct>(this._ilstStartupParameters);
            if (_serverResources != null) serverProperties._serverResources = (ServerResources)this._serverResources.CloneDeep();
            if (_serverConnections != null) serverProperties._serverConnections = (ServerConnections)this._serverConnections.CloneDeep();
            if (_serverSecurity != null) serverProperties._serverSecurity = (ServerSecurity)this._serverSecurity.CloneDeep();
            if (_serverSettings != null) serverProperties._serverSettings = (ServerSettings)this._serverSettings.CloneDeep();
            if (_serverPropertiesAdvanced != null) serverProperties._serverPropertiesAdvanced = (ServerPropertiesAdvanced)this._serverPropertiesAdvanced.CloneDeep();
            serverProperties._nServerRestartOptionsCount = _nServerRestartOptionsCount;
            serverProperties._nAdvanceOptionChangedCount = _nAdvanceOptionChangedCount;
            return serverProperties;
        }

        #region Private Methods

        /// <summary>
        /// For any action other than Create it returns true at once, so non-Create objects always
        /// reach the per-field comparisons in the GetScriptAll methods. For Create it compares the
        /// general struct, then the startup parameters when either side has any, then each
        /// sub-object's struct with the snapshot's, and returns at the first difference. It expects
        /// the snapshot to be set, with a counterpart for every non-null sub-object.
        /// </summary>
        private bool IsChanged()
        {
            bool ret = false;
            if (ActionType != EnumActionType.Create) { ret = true; }
            if (ret) { return ret; }
            // The general fields are compared all at once through the struct's != operator.
            ret = this._serverPropertiesStruct != this.OriginalServerProperties._serverPropertiesStruct;
            if (ret) { return ret; }
            // Example: a null current list and a snapshot list with two entries give true here, so
            // Compare decides. When both are null or empty, Compare is skipped and the lists count
            // as equal.
            if (this.StartupParameters != null) { ret = this.StartupParameters.Count > 0; }
            if (!ret) { ret = this.OriginalServerProperties.StartupParameters != null && this.OriginalServerProperties.StartupParameters.Count > 0; }
            if (ret)
            {
                ServerStarupParamsStruct serverStarupParamsStruct = ServerStarupParamsStruct.Empty;
                bool bRetOrderChanged = false;
                // Compare returns true when the lists match; its differing-entry and order-changed
                // outputs are not used here.
                ret = !DoeUtils.Compare(this.StartupParameters, this.OriginalServerProperties.StartupParameters, false, out serverStarupParamsStruct, out bRetOrderChanged);
                if (ret) return ret;
            }
            // Each sub-object struct is compared only when the live sub-object exists; after a
            // Create load none of them exist.
            if (_serverResources != null) { ret = _serverResources.ServerResourcesStructVal != OriginalServerProperties._serverResources.ServerResourcesStructVal; }
            if (ret) { return ret; }
            if (_serverConnections != null) { ret = _serverConnections.ServerConnectionsStructVal != OriginalServerProperties._serverConnections.ServerConnectionsStructVal; }
            if (ret) { return ret; }
            if (_serverSecurity != null) { ret = _serverSecurity.ServerSecurityStructVal != OriginalServerProperties._serverSecurity.ServerSecurityStructVal; }
            if (ret) { return ret; }
            if (_serverSettings != null) { ret = _serverSettings.ServerSettingsStructVal != OriginalServerProperties._serverSettings.ServerSettingsStructVal; }
            if (ret) { return ret; }
            if (_serverPropertiesAdvanced != null) { ret = _serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal != OriginalServerProperties._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal; }
            return ret;
        }
        /// <summary>
        /// Compares each sp_configure field of the edited sub-objects with the snapshot and writes
        /// one sp_configure call per difference into a local builder, so the step that enables
        /// advanced options can go in front. These options add to the restart count: affinity I/O
        /// mask, AWE, C2 audit, common criteria, fill factor, lightweight pooling, locks, max
        /// worker threads, media retention, open objects, priority boost, remote access, startup
        /// procedure scan, working set size and user connections. Both sides must have every
        /// sub-object.
        /// </summary>
        private static void GetScriptAll_Sp_Configure(ServerProperties serverPropertiesTarget, ServerProperties serverPropertiesOriginal, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            StringBuilder sb = new StringBuilder(ServerProperties.InitialScriptLength);
            // Boolean options are sent as 1 or 0, numeric ones as their stored integer.
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.ContainedDbAuthenticationEnabled != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.ContainedDbAuthenticationEnabled)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.contained_database_authentication, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.ContainedDbAuthenticationEnabled ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskIO != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.AffinityMaskIO)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.affinity_I_O_mask, serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskIO, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskCPU != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.AffinityMaskCPU)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.affinity_mask, serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskCPU, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskIO64 != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.AffinityMaskIO64)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.affinity64_I_O_mask, serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskIO64, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskCPU64 != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.AffinityMaskCPU64)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.affinity64_mask, serverPropertiesTarget._serverResources.ServerResourcesStructVal.AffinityMaskCPU64, sb, databaseVersion); }
            if (serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AllowUpdates != serverPropertiesOriginal._serverSecurity.ServerSecurityStructVal.AllowUpdates)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.allow_updates, serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AllowUpdates ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.AWEEnabled != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.AWEEnabled)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.awe_enabled, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.AWEEnabled ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AllowC2AuditMode != serverPropertiesOriginal._serverSecurity.ServerSecurityStructVal.AllowC2AuditMode)
            {
                // C2 audit mode and the default trace also set DefaultOrAuditTraces, so the trace
                // list appears in the notifications.
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.c2_audit_mode, serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AllowC2AuditMode ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
                serverPropertiesTarget._bv32NotificationState[(int)DataState.DefaultOrAuditTraces] = true;
            }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.CLREnabled != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.CLREnabled)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.clr_enabled, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.CLREnabled ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.CommonCriteriaComplianceEnabled != serverPropertiesOriginal._serverSecurity.ServerSecurityStructVal.CommonCriteriaComplianceEnabled)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.common_criteria_compliance_enabled, serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.CommonCriteriaComplianceEnabled ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.CostThresholdParallelism != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.CostThresholdParallelism)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.cost_threshold_for_parallelism, serverPropertiesTarget._serverResources.ServerResourcesStructVal.CostThresholdParallelism, sb, databaseVersion); }
            if (serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.CrossDBOwnershipChainingEnabled != serverPropertiesOriginal._serverSecurity.ServerSecurityStructVal.CrossDBOwnershipChainingEnabled)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.cross_db_ownership_chaining, serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.CrossDBOwnershipChainingEnabled ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.CursorThreshold != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.CursorThreshold)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.cursor_threshold, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.CursorThreshold, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.DefaultFullTestLanguageID != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.DefaultFullTestLanguageID)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.default_full_text_language, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.DefaultFullTestLanguageID, sb, databaseVersion); }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.DefaultLanguageID != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.DefaultLanguageID)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.default_language, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.DefaultLanguageID, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.DefaultTraceEnabled != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.DefaultTraceEnabled)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.default_trace_enabled, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.DefaultTraceEnabled ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._bv32NotificationState[(int)DataState.DefaultOrAuditTraces] = true;
            }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.FillFactor != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.FillFactor)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.fill_factor, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.FillFactor, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.IndexCreateMemory != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.IndexCreateMemory)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.index_create_memory_KB, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.IndexCreateMemory, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.LightweightPooling != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.LightweightPooling)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.lightweight_pooling, serverPropertiesTarget._serverResources.ServerResourcesStructVal.LightweightPooling ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.Locks != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.Locks)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.locks, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.Locks, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.MaxDegreeParallelism != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.MaxDegreeParallelism)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.max_degree_of_parallelism, serverPropertiesTarget._serverResources.ServerResourcesStructVal.MaxDegreeParallelism, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.MaxServerMemory != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.MaxServerMemory)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.max_server_memory_MB, serverPropertiesTarget._serverResources.ServerResourcesStructVal.MaxServerMemory, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.MaxTextReplicationSize != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.MaxTextReplicationSize)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.max_text_repl_size_B, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.MaxTextReplicationSize, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.MaxWorkerThreads != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.MaxWorkerThreads)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.max_worker_threads, serverPropertiesTarget._serverResources.ServerResourcesStructVal.MaxWorkerThreads, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.MediaRetentionDays != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.MediaRetentionDays)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.media_retention, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.MediaRetentionDays, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.CompressBackups != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.CompressBackups)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.compress_backup, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.CompressBackups ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.MinQueryMemory != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.MinQueryMemory)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.min_memory_per_query_KB, serverPropertiesTarget._serverResources.ServerResourcesStructVal.MinQueryMemory, sb, databaseVersion); }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.MinServerMemory != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.MinServerMemory)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.min_server_memory_MB, serverPropertiesTarget._serverResources.ServerResourcesStructVal.MinServerMemory, sb, databaseVersion); }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.AllowNestedTriggers != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.AllowNestedTriggers)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.nested_triggers, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.AllowNestedTriggers ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.NetPacketSize != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.NetPacketSize)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.network_packet_size_B, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.NetPacketSize, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.OpenObjects != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.OpenObjects)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.open_objects, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.OpenObjects, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.BoostServerPriority != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.BoostServerPriority)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.priority_boost, serverPropertiesTarget._serverResources.ServerResourcesStructVal.BoostServerPriority ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.QueryGovernorCostLimit != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.QueryGovernorCostLimit)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.query_governor_cost_limit, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.QueryGovernorCostLimit, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.QueryWaitTimeout != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.QueryWaitTimeout)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.query_wait_s, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.QueryWaitTimeout, sb, databaseVersion); }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.RecoveryIntervalTime != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.RecoveryIntervalTime)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.recovery_interval_min, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.RecoveryIntervalTime, sb, databaseVersion); }
            if (serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.RemoteAccessOn != serverPropertiesOriginal._serverConnections.ServerConnectionsStructVal.RemoteAccessOn)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.remote_access, serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.RemoteAccessOn ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.RemoteLoginTimeout != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.RemoteLoginTimeout)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.remote_login_timeout_s, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.RemoteLoginTimeout, sb, databaseVersion); }
            if (serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.RemoteProcedureThroughDTC != serverPropertiesOriginal._serverConnections.ServerConnectionsStructVal.RemoteProcedureThroughDTC)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.remote_proc_trans, serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.RemoteProcedureThroughDTC ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.RemoteQueryTimeout != serverPropertiesOriginal._serverConnections.ServerConnectionsStructVal.RemoteQueryTimeout)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.remote_query_timeout_s, serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.RemoteQueryTimeout, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.ScanForStartupProcedures != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.ScanForStartupProcedures)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.scan_for_startup_procs, serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.ScanForStartupProcedures ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverResources.ServerResourcesStructVal.SetMemoryWorkingSet != serverPropertiesOriginal._serverResources.ServerResourcesStructVal.SetMemoryWorkingSet)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.set_working_set_size, serverPropertiesTarget._serverResources.ServerResourcesStructVal.SetMemoryWorkingSet ? 1 : 0, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.EnableSQLMail != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.EnableSQLMail)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.SQL_Mail_XPs, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.EnableSQLMail ? 1 : 0, sb, databaseVersion); }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.TwoDigitYearCutoffBase != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.TwoDigitYearCutoffBase)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.two_digit_year_cutoff, serverPropertiesTarget._serverSettings.ServerSettingsStructVal.TwoDigitYearCutoffBase, sb, databaseVersion); }
            if (serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.UserConnectionsMaxNumber != serverPropertiesOriginal._serverConnections.ServerConnectionsStructVal.UserConnectionsMaxNumber)
            {
                GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.user_connections, serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.UserConnectionsMaxNumber, sb, databaseVersion);
                serverPropertiesTarget._nServerRestartOptionsCount++;
            }
            // Enum-valued options are sent as their integer value.
            if (serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.UserOptions != serverPropertiesOriginal._serverConnections.ServerConnectionsStructVal.UserOptions)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.user_options, (int)serverPropertiesTarget._serverConnections.ServerConnectionsStructVal.UserOptions, sb, databaseVersion); }
            if (serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.FileStreamAccessLevel != serverPropertiesOriginal._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.FileStreamAccessLevel)
            { GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.filestream_access_level, (int)serverPropertiesTarget._serverPropertiesAdvanced.ServerPropertiesAdvancedStructVal.FileStreamAccessLevel, sb, databaseVersion); }

            // Traced example: the snapshot's running show advanced options is false and one
            // changed option is advanced. The output is show advanced options 1 with RECONFIGURE
            // WITH OVERRIDE, then the buffered calls, then RECONFIGURE WITH OVERRIDE, then show
            // advanced options 0 with another RECONFIGURE when the edited ShowAdvancedOptions is
            // false. ShowAdvancedOptions is never compared in this method, so changing it alone
            // scripts nothing.
            if (sb.Length > 0)
            {
                // The enable step goes straight into sbScript, ahead of the buffered body.
                if (!serverPropertiesOriginal._bShowAdvancedOptionsRunning && serverPropertiesTarget._nAdvanceOptionChangedCount > 0)
                {
                    GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.show_advanced_options, 1, sbScript, databaseVersion);
                    sbScript.AppendLine(ConstStrings.SqlKeyWord_RECONFIGURE_WITH_OVERRIDE);
                }

                sbScript.Append(sb);
                // One RECONFIGURE WITH OVERRIDE applies every buffered change; it is appended
                // without a trailing line break.
                sbScript.Append(ConstStrings.SqlKeyWord_RECONFIGURE_WITH_OVERRIDE);

                // Turns show advanced options off when the edited settings want it off and
                // advanced options changed. This also runs when it was already on at load time,
                // and then switches it off. AppendLine first ends the RECONFIGURE line.
                if (!serverPropertiesTarget._serverSettings.ServerSettingsStructVal.ShowAdvancedOptions && serverPropertiesTarget._nAdvanceOptionChangedCount > 0)
                {
                    GetScript_Sp_Configure(serverPropertiesTarget, EnumServerConfigureOptions.show_advanced_options, 0, sbScript.AppendLine(), databaseVersion);
                    sbScript.AppendLine(ConstStrings.SqlKeyWord_RECONFIGURE_WITH_OVERRIDE);
                }
            }
        }
        /// <summary>
        /// Writes registry changes for each field that differs from the snapshot: the three service
        /// Start values, the startup parameters, and audit level, login mode, tape wait time, mail
        /// profile, default data path and default log path under the MSSQLServer key. Numbers pass
        /// through IntToScriptString and strings through EncloseInScriptString before being placed
        /// in the call.
        /// </summary>
        private static void GetScriptAll_Registry(ServerProperties serverPropertiesTarget, ServerProperties serverPropertiesOriginal, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            // True maps to the Automatic start mode and false to Manual; this code never writes
            // Disabled.
            if (serverPropertiesTarget._serverPropertiesStruct.AutostartServer != serverPropertiesOriginal._serverPropertiesStruct.AutostartServer)
            {
                GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"SYSTEM\CurrentControlSet\Services\MSSQLSERVER", "Start",
                    "REG_DWORD", DoeUtils.IntToScriptString(serverPropertiesTarget._serverPropertiesStruct.AutostartServer ? (int)RegistryHelper.ServiceStartMode.Automatic : (int)RegistryHelper.ServiceStartMode.Manual), sbScript, databaseVersion);
            }
            if (serverPropertiesTarget._serverPropertiesStruct.AutostartDTC != serverPropertiesOriginal._serverPropertiesStruct.AutostartDTC)
            {
                GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"SYSTEM\CurrentControlSet\Services\MSDTC", "Start",
                    "REG_DWORD", DoeUtils.IntToScriptString(serverPropertiesTarget._serverPropertiesStruct.AutostartDTC ? (int)RegistryHelper.ServiceStartMode.Automatic : (int)RegistryHelper.ServiceStartMode.Manual), sbScript, databaseVersion);
            }
            if (serverPropertiesTarget._serverPropertiesStruct.AutostartAgent != serverPropertiesOriginal._serverPropertiesStruct.AutostartAgent)
            {
                GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"SYSTEM\CurrentControlSet\Services\SQLSERVERAGENT", "Start",
                    "REG_DWORD", DoeUtils.IntToScriptString(serverPropertiesTarget._serverPropertiesStruct.AutostartAgent ? (int)RegistryHelper.ServiceStartMode.Automatic : (int)RegistryHelper.ServiceStartMode.Manual), sbScript, databaseVersion);
            }
            ServerStarupParamsStruct serverStarupParamsStruct;
            bool bRetOrderChanged = false;
            // When the lists differ, every SQLArgN of the snapshot is deleted and every SQLArgN of
            // the edited list is written, with N counting from 0 in plain decimal. Example: three
            // original and two new parameters give deletes of SQLArg0, SQLArg1 and SQLArg2, then
            // writes of SQLArg0 and SQLArg1. Deleting all old entries first means a shorter list
            // leaves no stale values.
            if (!DoeUtils.Compare(serverPropertiesTarget.StartupParameters, serverPropertiesOriginal.StartupParameters, false, out serverStarupParamsStruct, out bRetOrderChanged))
            {
                int nDelIndex = 0, nAddIndex = 0;
                if (serverPropertiesOriginal.StartupParameters != null)
                { foreach (ServerStarupParamsStruct serverStarupParamsStruc in serverPropertiesOriginal.StartupParameters) { GetScript_RegDeleteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", c_sStartupParametersKey, "SQLArg" + (nDelIndex++).ToString("G"), sbScript, databaseVersion); } }
                if (serverPropertiesTarget.StartupParameters != null)
                { foreach (ServerStarupParamsStruct serverStarupParamsStruc in serverPropertiesTarget.StartupParameters) { GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", c_sStartupParametersKey, "SQLArg" + (nAddIndex++).ToString("G"), "REG_SZ", DoeUtils.EncloseInScriptString(serverStarupParamsStruc.ParameterValue), sbScript, databaseVersion); } }
            }
            if (serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AuditLevel != serverPropertiesOriginal._serverSecurity.ServerSecurityStructVal.AuditLevel)
            { GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"Software\Microsoft\MSSQLServer\MSSQLServer", "AuditLevel", "REG_DWORD", DoeUtils.IntToScriptString((int)serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AuditLevel), sbScript, databaseVersion); }
            if (serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AuthenticationType != serverPropertiesOriginal._serverSecurity.ServerSecurityStructVal.AuthenticationType)
            { GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"Software\Microsoft\MSSQLServer\MSSQLServer", "LoginMode", "REG_DWORD", DoeUtils.IntToScriptString((int)serverPropertiesTarget._serverSecurity.ServerSecurityStructVal.AuthenticationType), sbScript, databaseVersion); }
            if (serverPropertiesTarget._serverSettings.ServerSettingsStructVal.TapeLoadWaitTime != serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.TapeLoadWaitTime)
            { GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"Software\Microsoft\MSSQLServer\MSSQLServer", "Tapeloadwaittime", "REG_SZ", DoeUtils.IntToScriptString(serverPropertiesTarget._serverSettings.ServerSettingsStructVal.TapeLoadWaitTime), sbScript, databaseVersion); }
            // String settings are compared with CompareOrdinalStrings and the flag true, while the
            // password comparison in GetScriptAll_Credentials passes false.
            if (DoeUtils.CompareOrdinalStrings(serverPropertiesTarget._serverSettings.ServerSettingsStructVal.SQLMailProfileName, serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.SQLMailProfileName, true) != 0)
            { GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"Software\Microsoft\MSSQLServer\MSSQLServer", "MailAccountName", "REG_SZ", DoeUtils.EncloseInScriptString(serverPropertiesTarget._serverSettings.ServerSettingsStructVal.SQLMailProfileName), sbScript, databaseVersion); }
            if (DoeUtils.CompareOrdinalStrings(serverPropertiesTarget._serverSettings.ServerSettingsStructVal.DefaultDataPath, serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.DefaultDataPath, true) != 0)
            { GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"Software\Microsoft\MSSQLServer\MSSQLServer", "DefaultData", "REG_SZ", DoeUtils.EncloseInScriptString(serverPropertiesTarget._serverSettings.ServerSettingsStructVal.DefaultDataPath), sbScript, databaseVersion); }
            if (DoeUtils.CompareOrdinalStrings(serverPropertiesTarget._serverSettings.ServerSettingsStructVal.DefaultLogPath, serverPropertiesOriginal._serverSettings.ServerSettingsStructVal.DefaultLogPath, true) != 0)
            { GetScript_RegWriteValue(serverPropertiesTarget, "HKEY_LOCAL_MACHINE", @"Software\Microsoft\MSSQLServer\MSSQLServer", "DefaultLog", "REG_SZ", DoeUtils.EncloseInScriptString(serverPropertiesTarget._serverSettings.ServerSettingsStructVal.DefaultLogPath), sbScript, databaseVersion); }
        }
        /// <summary>
        /// CreateLike serves here as "no change". Turning the proxy on scripts a Create and turning
        /// it off scripts a Drop. While it stays on, a change of name, password flag or password
        /// (compared case-sensitively) also scripts an Alter. The password is passed only when
        /// UseProxyPassword is set.
        /// </summary>
        private static void GetScriptAll_Credentials(ServerProperties serverPropertiesTarget, ServerProperties serverPropertiesOriginal, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            // The edited object's ScriptOptions shape both the database switch and the credential
            // script.
            ScriptOptions scriptOptions = serverPropertiesTarget.ScriptOptions;
            EnumActionType enumActionType = EnumActionType.CreateLike;
            if (serverPropertiesTarget.ServerSecurityVal.UseProxy != serverPropertiesOriginal.ServerSecurityVal.UseProxy)
            { enumActionType = serverPropertiesTarget.ServerSecurityVal.UseProxy ? EnumActionType.Create : EnumActionType.Drop; }
            else if (serverPropertiesTarget.ServerSecurityVal.UseProxy)
            { if (serverPropertiesTarget.ServerSecurityVal.UseProxyPassword != serverPropertiesOriginal.ServerSecurityVal.UseProxyPassword || DoeUtils.CompareNetworkAccountNames(serverPropertiesTarget.ServerSecurityVal.ProxyName, serverPropertiesOriginal.ServerSecurityVal.ProxyName) != 0 || DoeUtils.CompareOrdinalStrings(serverPropertiesTarget.ServerSecurityVal.ProxyPassword, serverPropertiesOriginal.ServerSecurityVal.ProxyPassword, false) != 0) { enumActionType = EnumActionType.Alter; } }
            if (enumActionType != EnumActionType.CreateLike)
            {
                // The credential script is built in its own builder, so nothing is written, not
                // even the switch to master, when it comes back empty.
                StringBuilder sbScriptCredential = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
                ScriptUtils.GetScriptCredential(sbScriptCredential, scriptOptions, enumActionType, ConstStrings.SysName_credentials_proxy_account, serverPropertiesTarget.ServerSecurityVal.ProxyName
                    , serverPropertiesTarget.ServerSecurityVal.UseProxyPassword ? serverPropertiesTarget.ServerSecurityVal.ProxyPassword : null);
                if (sbScriptCredential.Length > 0)
                {
                    ScriptUtils.GetScriptChangeDB("master", sbScript, scriptOptions);
                    sbScript.Append(sbScriptCredential);
                    // The ServerAccountProxy bit is set only when credential text was actually
                    // appended.
                    serverPropertiesTarget._bv32NotificationState[(int)DataState.ServerAccountProxy] = true;
                }
            }
        }

        /// <summary>
        /// Appends one sp_configure call and a line break, and marks ServerProperties for
        /// notifications. When the option's attribute marks it advanced, it also adds to
        /// _nAdvanceOptionChangedCount, the count that drives the show advanced options wrapping in
        /// GetScriptAll_Sp_Configure.
        /// </summary>
        private static void GetScript_Sp_Configure(ServerProperties serverPropertiesTarget, EnumServerConfigureOptions enumServerConfigureOptions, int nValueTarget, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            ScriptUtils.GetScriptSp_Configure(sbScript, serverPropertiesTarget.ScriptOptions, databaseVersion, enumServerConfigureOptions, nValueTarget);
            sbScript.AppendLine();
            serverPropertiesTarget._bv32NotificationState[(int)DataState.ServerProperties] = true;
            if (AttributesUtils.IsAdvancedElement(enumServerConfigureOptions)) { serverPropertiesTarget._nAdvanceOptionChangedCount++; }
        }
        /// <summary>
        /// Writes the registry call, then records which data the key affects, so every registry
        /// write through this overload is matched by a notification bit.
        /// </summary>
        private static void GetScript_RegWriteValue(ServerProperties serverPropertiesTarget, string sRegRootKey, string sRegKey, string sRegValueName, string sRegValueTypeName, string sRevValueStringValue, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            GetScript_RegWriteValue(sRegRootKey, sRegKey, sRegValueName, sRegValueTypeName, sRevValueStringValue, sbScript, databaseVersion);
            SetNotificationState_Reg(serverPropertiesTarget, sRegRootKey, sRegKey, sRegValueName);
        }

        /// <summary>
        /// Maps a registry location to a notification bit. Under the MSSQLServer key, DefaultData
        /// and DefaultLog mean paths and any other value means instance settings. A Start value
        /// under one of the three service keys means the service account data. Any value under the
        /// startup parameters key means startup parameters. Other locations set nothing. The
        /// Parameters subkey fails the parent-key test and so reaches the last branch.
        /// </summary>
        private static void SetNotificationState_Reg(ServerProperties serverPropertiesTarget, string sRegRootKey, string sRegKey, string sRegValueName)
        {
            if (DoeUtils.CompareOrdinalStrings(sRegRootKey, "HKEY_LOCAL_MACHINE", true) == 0)
            {
                if (DoeUtils.CompareOrdinalStrings(sRegKey, @"Software\Microsoft\MSSQLServer\MSSQLServer", true) == 0)
                {
                    if (DoeUtils.CompareOrdinalStrings(sRegValueName, "DefaultData", true) == 0 || DoeUtils.CompareOrdinalStrings(sRegValueName, "DefaultLog", true) == 0)
                    { serverPropertiesTarget._bv32NotificationState[(int)DataState.ServerPathes] = true; }
                    else { serverPropertiesTarget._bv32NotificationState[(int)DataState.ServerInstanceSettings] = true; }
                }
                else if (DoeUtils.CompareOrdinalStrings(sRegValueName, "Start", true) == 0)
                {
                    if (DoeUtils.CompareOrdinalStrings(sRegKey, @"SYSTEM\CurrentControlSet\Services\MSSQLSERVER", true) == 0 || DoeUtils.CompareOrdinalStrings(sRegKey, @"SYSTEM\CurrentControlSet\Services\MSDTC", true) == 0 || DoeUtils.CompareOrdinalStrings(sRegKey, @"SYSTEM\CurrentControlSet\Services\SQLSERVERAGENT", true) == 0)
                    { serverPropertiesTarget._bv32NotificationState[(int)DataState.ServerServiceAccount] = true; }
                }
                else if (DoeUtils.CompareOrdinalStrings(sRegKey, c_sStartupParametersKey, true) == 0) { serverPropertiesTarget._bv32NotificationState[(int)DataState.ServerStartupParams] = true; }
            }
        }
        /// <summary>
        /// Emits EXEC with a three-part name built from master, the schema that SysOrDbo picks for
        /// the version, and xp_instance_regwrite. It then adds the quoted root key, key path and
        /// value name, the unquoted type name, and the value text exactly as the caller formatted
        /// it. Callers must quote string values themselves, as GetScriptAll_Registry does with
        /// EncloseInScriptString.
        /// </summary>
        private static void GetScript_RegWriteValue(string sRegRootKey, string sRegKey, string sRegValueName, string sRegValueTypeName, string sRevValueStringValue, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            sbScript.Append(ConstStrings.SqlKeyWord_EXEC);
            sbScript.Append(" ");
            sbScript.Append(DoeUtils.EncloseInSquareBrackets("master", ScriptUtils.SysOrDbo(databaseVersion), "xp_instance_regwrite"));
            sbScript.Append(" ");
            sbScript.Append(DoeUtils.EncloseInScriptString(sRegRootKey));
            sbScript.AppendLine(",");
            sbScript.Append(DoeUtils.EncloseInScriptString(sRegKey));
            sbScript.AppendLine(",");
            sbScript.Append(DoeUtils.EncloseInScriptString(sRegValueName));
            sbScript.Append(", ");
            sbScript.Append(sRegValueTypeName);
            sbScript.Append(", ");
            sbScript.AppendLine(sRevValueStringValue);
        }
        /// <summary>
        /// Same pairing as the write overload: the delete call, then the notification bit for the
        /// key.
        /// </summary>
        private static void GetScript_RegDeleteValue(ServerProperties serverPropertiesTarget, string sRegRootKey, string sRegKey, string sRegValueName, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            GetScript_RegDeleteValue(sRegRootKey, sRegKey, sRegValueName, sbScript, databaseVersion);
            SetNotificationState_Reg(serverPropertiesTarget, sRegRootKey, sRegKey, sRegValueName);
        }

        /// <summary>
        /// Like the write form, but calls xp_instance_regdeletevalue and passes only the quoted
        /// root key, key path and value name.
        /// </summary>
        private static void GetScript_RegDeleteValue(string sRegRootKey, string sRegKey, string sRegValueName, StringBuilder sbScript, DatabaseVersion databaseVersion)
        {
            sbScript.Append(ConstStrings.SqlKeyWord_EXEC);
            sbScript.Append(" ");
            sbScript.Append(DoeUtils.EncloseInSquareBrackets("master", ScriptUtils.SysOrDbo(databaseVersion), "xp_instance_regdeletevalue"));
            sbScript.Append(" ");
            sbScript.Append(DoeUtils.EncloseInScriptString(sRegRootKey));
            sbScript.AppendLine(",");
            sbScript.Append(DoeUtils.EncloseInScriptString(sRegKey));
            sbScript.AppendLine(",");
            sbScript.AppendLine(DoeUtils.EncloseInScriptString(sRegValueName));
        }

        #endregion Private Methods

        #region Private Fields
        /// <summary>
        /// Built on first access by ConfigOptionsNames and shared by every instance.
        /// </summary>
        private static Dictionary<EnumServerConfigureOptions, string> s_dicConfigOptionsNames = null;
        /// <summary>
        /// Registry key holding the SQLArgN startup parameter values, a Parameters subkey of the
        /// MSSQLServer key.
        /// </summary>
        private static readonly string c_sStartupParametersKey = @"Software\Microsoft\MSSQLServer\MSSQLServer" + @"\" + "Parameters";

        /// <summary>
        /// Flags for loaded and scripted sections. The int indexer of BitVector32 takes a bit mask,
        /// not a bit position, so each member is a distinct power of two; None is never used as an
        /// index.
        /// </summary>
        [Flags]
        private enum DataState { None = 0, ServerProperties = 1 << 0, ServerPathes = 1 << 1, ServerServiceAccount = 1 << 2
            , ServerInstanceSettings = 1 << 3, ServerStartupParams = 1 << 4, ServerAccountProxy = 1 << 5, DefaultOrAuditTraces = 1 << 6 }

        /// <summary>
        /// General fields behind the grid properties; IsChanged compares them as a whole with the
        /// snapshot, and GetScriptAll_Registry compares them field by field.
        /// </summary>
        private ServerPropertiesStruct _serverPropertiesStruct = ServerPropertiesStruct.Default;
        private EnumActionType _actionType = EnumActionType.Create;
        /// <summary>
        /// Sections already read by LoadProperties and the lazy loaders. For sections read in
        /// LoadProperties, the bit is set on both the configured and the running object.
        /// </summary>
        private BitVector32 _bv32LoadingState = new BitVector32(0);
        /// <summary>
        /// Data tables affected by the last script; the static GetScript clears it and
        /// GetLastScriptingNotifications reads it.
        /// </summary>
        private BitVector32 _bv32NotificationState = new BitVector32(0);
        private ServerProperties _serverPropertiesOriginal;
        /// <summary>
        /// Run value of show advanced options at load time. The snapshot's copy decides whether the
        /// script must switch the option on first.
        /// </summary>
        private bool _bShowAdvancedOptionsRunning = false;
        private IList<ServerStarupParamsStruct> _ilstStartupParameters;
        private ServerResources _serverResources;
        private ServerConnections _serverConnections;
        private ServerSecurity _serverSecurity;
        private ServerSettings _serverSettings;
        private ServerPropertiesAdvanced _serverPropertiesAdvanced;
        /// <summary>
        /// Reset by the instance GetScript and incremented while scripting;
        /// _nAdvanceOptionChangedCount counts the changed options whose attribute marks them
        /// advanced.
        /// </summary>
        private int _nServerRestartOptionsCount = 0;
        private int _nAdvanceOptionChangedCount = 0;

        #endregion Private Fields
    }
}
