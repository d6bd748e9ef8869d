/*
 * Declares the enums, one struct and two delegates that the editors use to describe SQL Server
 * settings: alert kinds and thresholds, severity levels, editor actions, authentication,
 * availability state, backup media and collation options. Many members carry two separate
 * attributes. The display-name attribute gives the text shown to users, and the script-string
 * attribute gives the literal text written into generated T-SQL, so the two can differ for the
 * same member. Some enums are [Flags] with power-of-two values so that selections combine bitwise.
 * Others declare aliases that share one value, so reflecting over names yields duplicates.
 */
namespace Quest.Toad.SqlServer.Doe.Alerts {
    
    
    /// <summary>
    /// Lists the three alert kinds. The struct below keeps event fields (severity, message),
    /// performance fields (object, counter, instance, threshold) and WMI fields side by side for
    /// all kinds. SqlServerEvent is 0, so a zeroed struct starts as an event alert.
    /// </summary>
    public enum EnumAlertType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"SQL Server Event Alert")]
        SqlServerEvent,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"SQL Server Performance Condition Alert")]
        SqlServerPerfomanceConditon,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"WMI Event Alert")]
        WmiEvent,
    }
    
    /// <summary>
    /// Each member's script string is the comparison operator written into the script. For example,
    /// RaisesAbove scripts as "&gt;". Attribute order on a member has no effect. Values are
    /// implicit: FallsBelow 0, BecomeEqualsTo 1, RaisesAbove 2.
    /// </summary>
    public enum EnumCounterConditions {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Falls Below")]
        [Torritix.Common.Attributes.ScriptStringAttribute("<")]
        FallsBelow,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("=")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Becomes Equal To")]
        BecomeEqualsTo,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Raises Above")]
        [Torritix.Common.Attributes.ScriptStringAttribute(">")]
        RaisesAbove,
    }
    
    /// <summary>
    /// Combinable bits with no zero member, so "no channel chosen" is the unnamed value 0. For
    /// example, Email | NetSend is 5, which ToString prints as "Email, NetSend" because of [Flags].
    /// </summary>
    [System.Flags()]
    public enum EnumIncludeEventDescription {
        
        Email = 1,
        
        Pager = 2,
        
        NetSend = 4,
    }
    
    /// <summary>
    /// Each member's bit is 1 shifted left by the severity it scripts. The script string holds the
    /// decimal severity, not the bit value. For example, severity 10 is 1 &lt;&lt; 10 = 1024, and
    /// severity 25 is 1 &lt;&lt; 25 = 33554432, which still fits in an int. A combined selection
    /// such as MiscSysInfo | FatalError (2 + 33554432) names two severities, so it has to be split
    /// into single members before each script string can be read.
    /// </summary>
    [System.Flags()]
    public enum EnumSeverityLevel {
        
        /// <summary>
        /// The first member uses bit 1 (value 2), not bit 0. Value 1 and value 0 have no member, so
        /// a zeroed field selects no severity at all.
        /// </summary>
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"1 - Miscellaneous System Information")]
        [Torritix.Common.Attributes.ScriptStringAttribute("1")]
        MiscSysInfo = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"2 - Reserved")]
        [Torritix.Common.Attributes.ScriptStringAttribute("2")]
        Reserved2 = 4,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("3")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"3 - Reserved")]
        Reserved3 = 8,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"4 - Reserved")]
        [Torritix.Common.Attributes.ScriptStringAttribute("4")]
        Reserved4 = 16,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"5 - Reserved")]
        [Torritix.Common.Attributes.ScriptStringAttribute("5")]
        Reserved5 = 32,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("6")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"6 - Reserved")]
        Reserved6 = 64,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"7 - Notification: Status Information")]
        [Torritix.Common.Attributes.ScriptStringAttribute("7")]
        Notification1 = 128,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("8")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"8 - Notification: User Intervention Required")]
        Notification2 = 256,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"9 - User Defined")]
        [Torritix.Common.Attributes.ScriptStringAttribute("9")]
        UserDefined = 512,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("10")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"10 - Information")]
        Information2 = 1024,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("11")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"11 - Specified Database Object Not Found")]
        ObjectNotFound = 2048,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("12")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"12 - Unused")]
        Unused = 4096,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"13 - User Transaction Syntax Error")]
        [Torritix.Common.Attributes.ScriptStringAttribute("13")]
        UserTransSyntaxError = 8192,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("14")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"14 - Insufficient Permissions")]
        UnsufficiantPermissions = 16384,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("15")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"15 - Syntax Error in SQL Statement")]
        SyntaxErrorInStatement = 32768,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"16 - Miscellaneous User Error")]
        [Torritix.Common.Attributes.ScriptStringAttribute("16")]
        MiscUserError = 65536,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("17")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"17 - Insufficient Resource")]
        InsufficientResource = 131072,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("18")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"18 - Non Fatal Internal Error")]
        NonFatalInternalError = 262144,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"19 - Fatal Error in Resource")]
        [Torritix.Common.Attributes.ScriptStringAttribute("19")]
        FatalErrorInResource = 524288,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("20")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"20 - Fatal Error In Current Process")]
        FatalErrorInCurrentProcess = 1048576,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("21")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"21 - Fatal Error in Database Process")]
        FatalErrorInDbProcess = 2097152,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("22")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"22 - Fatal Error: Table Integrity Suspect")]
        FatalErrorTableIntegritySuspect = 4194304,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"23 - Fatal Error: Database Integrity Suspect")]
        [Torritix.Common.Attributes.ScriptStringAttribute("23")]
        FatalErrorDbIntegritySuspect = 8388608,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("24")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"24 - Fatal Error: Hardware Error")]
        FatalErrorHardwareError = 16777216,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("25")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"25 - Fatal Error")]
        FatalError = 33554432,
    }
    
    /// <summary>
    /// Holds one alert's basic settings as public fields. Auto layout lets the runtime order the
    /// fields in memory as it likes, so the struct must not be relied on for interop or any fixed
    /// binary layout. Being a value type, every assignment or pass by value copies all fields. In a
    /// default instance Enabled is false, AlertType is SqlServerEvent, CounterConditions is
    /// FallsBelow, SeverityLevel is 0, and every string is null.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
    public struct OriginalBasicAlertProperties {
        
        public bool Enabled;
        
        public EnumAlertDependence AlertDependence;
        
        public string Name;
        
        public string DatabaseName;
        
        public string MessageText;
        
        /// <summary>
        /// Held as a string, not a number, so any parsing or range check happens wherever it is
        /// read.
        /// </summary>
        public string MessageNumber;
        
        public EnumAlertType AlertType;
        
        /// <summary>
        /// Typed as the [Flags] severity enum, so one field can hold several severities at once, or
        /// none (0).
        /// </summary>
        public EnumSeverityLevel SeverityLevel;
        
        /// <summary>
        /// Defaults to FallsBelow, value 0, whenever the struct is zeroed.
        /// </summary>
        public EnumCounterConditions CounterConditions;
        
        /// <summary>
        /// An int, so any number stored here is whole and can be negative.
        /// </summary>
        public int Value;
        
        public string PerformanceObject;
        
        public string PerformanceCounter;
        
        public string PerformanceInstance;
        
        public string JobTrlLocation;
        
        public bool IsJobChecked;
        
        public string WmiNamespace;
        
        public string WmiQuery;
    }
}

namespace Quest.Toad.SqlServer.Doe.Base {
    
    
    /// <summary>
    /// Has the same shape as System.EventHandler but is a distinct delegate type. An EventHandler
    /// instance cannot be assigned to it directly; it has to be wrapped or its target method passed
    /// instead.
    /// </summary>
    public delegate void KeyPressedEventHandler(object source, System.EventArgs arg);
}

namespace Quest.Toad.SqlServer.Doe.Common.Controls {
    
    
    /// <summary>
    /// The four commands of a paired-grid control. Values are implicit 0 to 3, with Add as the
    /// default.
    /// </summary>
    public enum DoubleGridButton {
        
        Add,
        
        AddAll,
        
        Remove,
        
        RemoveAll,
    }
}

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes {
    
    
    /// <summary>
    /// Combinable bits in which None is 0, so a membership test must use (value &amp; flag) != 0 or
    /// HasFlag rather than comparing with None. Values are not in declaration order: Clr is bit 15
    /// (32768) while UserData, declared after it, is bit 6 (64). For example, Function | Parameter
    /// is 1 + 4 = 5.
    /// </summary>
    [System.Flags()]
    public enum EnumStandardTypeListType {
        
        None = 0,
        
        Function = 1,
        
        Procedure = 2,
        
        Parameter = 4,
        
        ReturnedValue = 8,
        
        Column = 16,
        
        Output = 32,
        
        Clr = 32768,
        
        UserData = 64,
    }
    
    /// <summary>
    /// Takes no arguments and returns a string, so any parameterless method or lambda that returns
    /// a string can be passed as the source of a database name.
    /// </summary>
    public delegate string GetDatabaseNameDelegate();
}

namespace Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor {
    
    
    /// <summary>
    /// FullEdit is 0, so an unset field of this type means full editing.
    /// </summary>
    public enum EnumCollectionEditLevel {
        
        FullEdit,
        
        AddOnly,
        
        RemoveOnly,
        
        ReadOnly,
    }
}

namespace Quest.Toad.SqlServer.Doe.Common.Enums {
    
    
    /// <summary>
    /// System is 0, so an unset field of this type means System.
    /// </summary>
    public enum EnumAccountType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"System")]
        System,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Specified Manually")]
        SpecifiedManually,
    }
    
    /// <summary>
    /// Values run from 1 to 48 with 18 unassigned, and 0 has no member, so a default value or a
    /// loop over that range meets unnamed numbers. The display names are not unique:
    /// TableIndexUpdateStatistics (6) and UpdateStatistics (39) both show "Update Statistics", so
    /// the shown text cannot identify the member.
    /// </summary>
    public enum EnumActionRHSType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Rebuild Index")]
        TableIndexRebuild = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Check Filegroup (Data Only)")]
        FileGroupCheckDataOnly = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Foreign Key Disable")]
        TableForeignKeyDisable = 3,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Foreign Key Enable")]
        TableForeignKeyEnable = 4,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Check A Filegroup")]
        FileGroupCheck = 5,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Update Statistics")]
        TableIndexUpdateStatistics = 6,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Check Index")]
        TableIndexCheck = 7,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unbind Column From Default")]
        TableColumnUnbindFromDefault = 8,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Constraint")]
        TableConstraintEnable = 9,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Constraint")]
        TableConstraintDisable = 10,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Compile Dependencies")]
        TableCompileDependencies = 11,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unbind Column From Rule")]
        TableColumnUnbindFromRule = 12,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Start Job")]
        JobStart = 13,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Stop Job")]
        StopStart = 14,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Job")]
        JobEnable = 15,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unbind Column")]
        RuleColumnUnbind = 16,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unbind Data Type")]
        RuleDatatypeUnbind = 17,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable/Disable SQL Mail")]
        SQLMailEnableAndDisable = 19,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable SQL Mail")]
        SQLMailEnable = 20,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable SQL Mail")]
        SQLMailDisable = 21,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Job")]
        JobDisable = 22,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Alert")]
        AlertEnable = 23,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Alert")]
        AlertDisable = 24,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Operator")]
        OperatorEnable = 25,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Operator")]
        OperatorDisable = 26,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unbind UDDT From Default")]
        UDDTUnbindFromDefault = 27,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unbind UDDT From Rule")]
        UDDTUnbindFromRule = 28,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Full-Text Indexing")]
        FullTextIndexingEnable = 29,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Full-Text Indexing")]
        FullTextIndexingDisable = 30,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Trigger")]
        TriggerEnable = 31,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Trigger")]
        TriggerDisable = 32,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Check Table")]
        CheckTable = 33,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Start Trace")]
        TraceStart = 34,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Stop Trace")]
        TraceStop = 35,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Resource Governor")]
        ResourceGovernorEnable = 36,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Resource Governor")]
        ResourceGovernorDisable = 37,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Reset Statistics")]
        ResourceGovernorResetStatistics = 38,
        
        /// <summary>
        /// Shares its display text with TableIndexUpdateStatistics; only the value, 39 against 6,
        /// tells them apart.
        /// </summary>
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Update Statistics")]
        UpdateStatistics = 39,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Create Trace")]
        TraceCreate = 40,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable Index")]
        IndexEnable = 41,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable Index")]
        IndexDisable = 42,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Revert Database to Snapshot")]
        RestoreDbFromSnapshot = 43,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Reset Sequence")]
        ResetSequence = 44,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disable All Constraints")]
        TableConstraintsDisableAll = 45,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Enable All Constraints")]
        TableConstraintsEnableAll = 46,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Check Database")]
        CheckDatabase = 47,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Truncate Table")]
        TruncateTable = 48,
    }
    
    /// <summary>
    /// Create and CreateLike both script as CREATE. Code that needs to tell them apart has to
    /// compare the enum value, not the generated keyword.
    /// The editors name the same actions in several ways (Edit, Modify, ALTER for Alter; New,
    /// CreateDatabase for Create; Copy, Clone for CreateLike; Delete for Drop); those names are
    /// aliases of the same values. NotSet (Unknown) is the action of a form not yet given one, the first value: the
    /// editors that name it take it for the alter path.
    /// </summary>
    public enum EnumActionType {
        
        /// <summary>
        /// The four scripted actions are the implicit values Alter 0, Create 1, CreateLike 2, Drop
        /// 3. Every later alias points at one of them.
        /// </summary>
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Alter")]
        [Torritix.Common.Attributes.ScriptStringAttribute("ALTER")]
        Alter,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Create")]
        [Torritix.Common.Attributes.ScriptStringAttribute("CREATE")]
        Create,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Create Like")]
        [Torritix.Common.Attributes.ScriptStringAttribute("CREATE")]
        CreateLike,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Drop")]
        [Torritix.Common.Attributes.ScriptStringAttribute("DROP")]
        Drop,
        
        Edit = Alter,
        
        EDIT = Alter,
        
        ALTER = Alter,
        
        Modify = Alter,
        
        EditObject = Alter,
        
        AlterProperties = Alter,
        
        AlterMinimal = Alter,
        
        New = Create,
        
        CreateNew = Create,
        
        CreateDatabase = Create,
        
        AlterLike = Alter,
        
        Copy = CreateLike,
        
        Clone = CreateLike,
        
        Delete = Drop,
        
        /// <summary>
        /// NotSet sits on value 0 together with Alter and its aliases, but carries its own display
        /// name. Reflection that goes from the value back to a member name, such as ToString or
        /// Enum.GetName, may return any of the names sharing that value. Which display text a
        /// value-based lookup finds is therefore not fixed.
        /// </summary>
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Not Set")]
        NotSet = Alter,
        
        Unknown = NotSet,
        
        DefaultAction = Alter,
        
        /// <summary>
        /// View, DropCreate and Rebuild take 101 to 103 and NewScript takes 105; 104 is unused.
        /// None of these members carries a script string, so they yield no keyword in generated
        /// text.
        /// </summary>
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"View")]
        View = 101,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Drop and Create")]
        DropCreate = 102,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Rebuild")]
        Rebuild = 103,
        
        /// <summary>
        /// Another alias of value 0, declared among the numbered members; it does not continue
        /// their sequence.
        /// </summary>
        EditOrAdd = Alter,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"New Script")]
        NewScript = 105,
    }
    
    /// <summary>
    /// Values start at 1, so 0 is an unnamed value.
    /// </summary>
    public enum EnumAgentLogMessageType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Error")]
        Error = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Warning")]
        Warning = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Message")]
        Message = 3,
    }
    
    /// <summary>
    /// Zero-based, so DES is the default. Unlike the alert and sort enums here, these members carry
    /// only display names and no script string.
    /// </summary>
    public enum EnumAlgEncryptionSymmetricKey {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"DES")]
        DES,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Triple DES")]
        TRIPLE_DES,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"RC2")]
        RC2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"RC4")]
        RC4,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"DESX")]
        DESX,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"AES 128")]
        AES_128,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"AES 192")]
        AES_192,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"AES 256")]
        AES_256,
    }
    
    /// <summary>
    /// Values start at 1. The string in each DatabaseVersions attribute differs by member: "8.0" on
    /// the first two and "9.0" on the last two. Only WinAuthType carries the AdvancedElement
    /// attribute. Each member also carries its own icon index.
    /// </summary>
    public enum EnumAuthenticationType {
        
        [Quest.Toad.SqlServer.Common.Attributes.AdvancedElement()]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Windows Authentication")]
        [Quest.Toad.Controls.IconIndexAttribute(621)]
        [Quest.Toad.SqlServer.Common.Attributes.DatabaseVersions("8.0")]
        WinAuthType = 1,
        
        [Quest.Toad.SqlServer.Common.Attributes.DatabaseVersions("8.0")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"SQL Server Authentication")]
        [Quest.Toad.Controls.IconIndexAttribute(69)]
        SqlServerAuthType = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Certificate")]
        [Quest.Toad.SqlServer.Common.Attributes.DatabaseVersions("9.0")]
        [Quest.Toad.Controls.IconIndexAttribute(440)]
        MappedCertificate = 3,
        
        [Quest.Toad.Controls.IconIndexAttribute(438)]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Asymmetric Key")]
        [Quest.Toad.SqlServer.Common.Attributes.DatabaseVersions("9.0")]
        MappedAsymmetricKey = 4,
    }
    
    /// <summary>
    /// Zero-based, so anonymous authentication is the default value.
    /// </summary>
    public enum EnumAuthenticationTypeSMTP {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Anonymous authentication")]
        AnonymousAuthType,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Windows authentication using Database Engine service credentials")]
        WinAuthSQLServiceType,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Basic authentication")]
        BasicAuth,
    }
    
    /// <summary>
    /// Uses the same numbers (1 and 2) as WinAuthType and SqlServerAuthType in
    /// EnumAuthenticationType, so casting those two between the enums keeps their meaning. Values 3
    /// and 4 from that enum have no member here.
    /// </summary>
    public enum EnumAuthenticationTypeSS {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Windows Authentication")]
        WinAuthType = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"SQL Server and Windows Authentication")]
        SqlServerAuthType = 2,
    }
    
    /// <summary>
    /// Not a flags enum; each value is a separate state. None is -1, so
    /// default(EnumAvailabilityFailover) is Automatic (0), not None. Code that means "no value" has
    /// to set None explicitly. DataLost and NoDataLost stand apart at 16 and 17.
    /// </summary>
    public enum EnumAvailabilityFailover {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"")]
        None = -1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Automatic")]
        Automatic = 0,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Manual")]
        Manual = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Data loss")]
        DataLost = 16,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"No data loss")]
        NoDataLost = 17,
    }
    
    /// <summary>
    /// None is -1, so a zeroed field reads NotHealthy rather than unknown. NotHealthy and
    /// PartiallyHealthy carry the same small icon index; only their large icon indexes differ.
    /// </summary>
    public enum EnumAvailabilityHealthState {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unknown")]
        [Quest.Toad.Controls.LargeIconIndexAttribute(-1)]
        None = -1,
        
        [Quest.Toad.Controls.IconIndexAttribute(635)]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Not healthy")]
        [Quest.Toad.Controls.LargeIconIndexAttribute(1)]
        NotHealthy = 0,
        
        [Quest.Toad.Controls.IconIndexAttribute(635)]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Partially healthy")]
        [Quest.Toad.Controls.LargeIconIndexAttribute(2)]
        PartiallyHealthy = 1,
        
        [Quest.Toad.Controls.LargeIconIndexAttribute(0)]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Healthy")]
        [Quest.Toad.Controls.IconIndexAttribute(636)]
        Healthy = 2,
    }
    
    /// <summary>
    /// None is -1, so a zeroed field reads AsynchronousCommit. Both commit modes carry the same
    /// icon index.
    /// </summary>
    public enum EnumAvailabilityMode {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"")]
        None = -1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Asynchronous commit")]
        [Quest.Toad.Controls.IconIndexAttribute(635)]
        AsynchronousCommit = 0,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Synchronous commit")]
        [Quest.Toad.Controls.IconIndexAttribute(635)]
        SynchronousCommit = 1,
    }
    
    /// <summary>
    /// Resolving is 0 and therefore the default. Unknown, at 3, carries no icon index, unlike the
    /// other three.
    /// </summary>
    public enum EnumAvailabilityReplicaRole {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Resolving")]
        [Quest.Toad.Controls.IconIndexAttribute(21)]
        Resolving = 0,
        
        [Quest.Toad.Controls.IconIndexAttribute(19)]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Primary")]
        Primary = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Secondary")]
        [Quest.Toad.Controls.IconIndexAttribute(22)]
        Secondary = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"")]
        Unknown = 3,
    }
    
    /// <summary>
    /// Plain zero-based values with no display-name or script attributes, so any shown text comes
    /// from the member names.
    /// </summary>
    public enum EnumAzureDBEdition {
        
        Web,
        
        Business,
    }
    
    public enum EnumBackupComponentType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Database")]
        Database,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Files and FileGroups")]
        FilesAndFileGroups,
    }
    
    /// <summary>
    /// The values are powers of two (1, 2, 8, 16, 32, 4096), but the enum has no [Flags]. A
    /// combined value such as Default | SkipHeader = 9 therefore prints as "9", not as member
    /// names.
    /// </summary>
    public enum EnumBackupDeviceStatus {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Default disk")]
        Default = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Physical disk")]
        Physical = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Skip header")]
        SkipHeader = 8,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Backup file")]
        BackupFile = 16,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Serial writes")]
        SerialWrites = 32,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Read-only")]
        ReadOnly = 4096,
    }
    
    /// <summary>
    /// Values are sparse: 0, 2, 3, 5, 6, 7, 102 and 105. The script strings for the first five are
    /// upper-case words, while FileLS, PermanentDisk and PermanentTape script as their mixed-case
    /// member names.
    /// </summary>
    public enum EnumBackupDeviceType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Non-CD-ROM database file")]
        [Torritix.Common.Attributes.ScriptStringAttribute("NONCDROM")]
        NonCDROM = 0,
        
        [Torritix.Common.Attributes.ScriptStringAttribute("DISK")]
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Disk backup file")]
        Disk = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Diskette backup file")]
        [Torritix.Common.Attributes.ScriptStringAttribute("DISKETTE")]
        Diskette = 3,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Tape backup file")]
        [Torritix.Common.Attributes.ScriptStringAttribute("TAPE")]
        Tape = 5,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Named-pipe fil")]
        [Torritix.Common.Attributes.ScriptStringAttribute("NAMEDPIPE")]
        Named = 6,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"File LS")]
        [Torritix.Common.Attributes.ScriptStringAttribute("FileLS")]
        FileLS = 7,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Permanent Disk")]
        [Torritix.Common.Attributes.ScriptStringAttribute("PermanentDisk")]
        PermanentDisk = 102,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Permanent Tape")]
        [Torritix.Common.Attributes.ScriptStringAttribute("PermanentTape")]
        PermanentTape = 105,
    }
    
    /// <summary>
    /// After is 0 and therefore the default.
    /// </summary>
    public enum EnumBackupExpireType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"After")]
        After,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"On")]
        On,
    }
    
    /// <summary>
    /// File is 0 and therefore the default.
    /// </summary>
    public enum EnumBackupMedia {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"File")]
        File,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Backup Device")]
        BackupDevice,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Database")]
        Database,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Tape")]
        Tape,
        
        /// <summary>
        /// Declared last but valued -1, so it is not reached by counting up from File.
        /// </summary>
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Undefined")]
        Undefingd = -1,
    }
    
    /// <summary>
    /// Values are 1, 2 and then 4 through 9; 3 is unassigned and 0 has no member. NULL is an
    /// ordinary member whose value is 9.
    /// </summary>
    public enum EnumBackupMediaSourceType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Full")]
        D = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Transaction Log")]
        L = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Filegroup")]
        F = 4,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Differential")]
        I = 5,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Filegroup Differential")]
        G = 6,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Partial")]
        P = 7,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Partial Differential")]
        Q = 8,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"NULL")]
        NULL = 9,
    }
    
    /// <summary>
    /// TransactionLog is 0, so an unset field of this type means a log backup, not a full one.
    /// </summary>
    public enum EnumBackupType {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Transaction Log")]
        TransactionLog,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Full")]
        Full,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Differential")]
        Differential,
        
        /// <summary>
        /// Alias of Full (1); reflecting from that value may return either name.
        /// </summary>
        Database = Full,
    }
    
    /// <summary>
    /// True is 1 and False is 2, so 0, the default, is a third state that is neither. For example,
    /// a field never assigned reads as 0 and matches neither member.
    /// </summary>
    public enum EnumBoolTriplicate {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"True")]
        True = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"False")]
        False = 2,
    }
    
    /// <summary>
    /// Implicit values run from BackupDatabase 0 to HDD 12. Only HDD carries a display name.
    /// </summary>
    [System.Serializable()]
    public enum EnumBrowseType {
        
        BackupDatabase,
        
        RestoreDatabase,
        
        RestoreDatabaseFiles,
        
        CreateBackupMedia,
        
        BackupSelectFilesToAttach,
        
        ScriptFile,
        
        FoldersOnly,
        
        AssemblyFile,
        
        AsymmetricKeyFile,
        
        CertificateFile,
        
        PrivateKeyFile,
        
        JobStepOutputFile,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Files")]
        HDD,
        
        /// <summary>
        /// Alias of FoldersOnly, value 6.
        /// </summary>
        Folder = FoldersOnly,
    }
    
    /// <summary>
    /// The display names present the choice as a yes/no for case matching: Ignore (0) shows "False"
    /// and Match (1) shows "True".
    /// </summary>
    public enum EnumCaseIgnoreOrMatch {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"False")]
        Ignore = 0,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"True")]
        Match = 1,
        
        /// <summary>
        /// Alias of Match, value 1.
        /// </summary>
        Sensitive = Match,
    }
    
    /// <summary>
    /// Values start at 1, so 0 is unnamed even though a None member exists at 1.
    /// </summary>
    public enum EnumCatalogAction {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"None")]
        None = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Optimize catalog")]
        Optimize = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Rebuild catalog")]
        Rebuild = 3,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Repopulate catalog")]
        Repopulate = 4,
    }
    
    /// <summary>
    /// Values 1 to 3 with no member at 0, so a zeroed field is none of the three states.
    /// </summary>
    public enum EnumCheckEditValue {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Grayed")]
        Grayed = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Checked")]
        Checked = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Unchecked")]
        Unchecked = 3,
    }
    
    /// <summary>
    /// Mixes low bits (IgnoreCase 1, IgnoreAccent 2) with bits 16 and 17 (IgnoreKana 65536,
    /// IgnoreWidth 131072). For example, IgnoreCase | IgnoreWidth is 131073.
    /// </summary>
    [System.Flags()]
    public enum EnumCollationComparisonStyle {
        
        /// <summary>
        /// None is -1, which has every bit set. A bitwise test like (x &amp; None) != 0 is true for
        /// any nonzero x, and x.HasFlag(None) is true only when x is -1. None therefore has to be
        /// checked with ==, and kept apart from Default (0).
        /// </summary>
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"None")]
        None = -1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Default")]
        Default = 0,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Ignore Case")]
        IgnoreCase = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Ignore Accent")]
        IgnoreAccent = 2,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Ignore Kana")]
        IgnoreKana = 65536,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Ignore Width")]
        IgnoreWidth = 131072,
    }
    
    /// <summary>
    /// Ascending scripts "ASC" and Descending scripts "DESC". Default is 0 and therefore the value
    /// of an unset field.
    /// </summary>
    public enum EnumColumnsSortingDirection {
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Default")]
        [Torritix.Common.Attributes.ScriptStringAttribute("")]
        Default = 0,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Ascending")]
        [Torritix.Common.Attributes.ScriptStringAttribute("ASC")]
        Ascending = 1,
        
        [Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute(@"Descending")]
        [Torritix.Common.Attributes.ScriptStringAttribute("DESC")]
        Descending = 2,
        
        /// <summary>
        /// Lower-case alias of Default, value 0; reflecting from 0 may return either name.
        /// </summary>
        none = Default,
    }
}
