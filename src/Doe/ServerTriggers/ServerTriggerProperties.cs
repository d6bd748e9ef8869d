/*
 * Models one SQL Server trigger defined ON ALL SERVER or ON DATABASE as a set of property-grid
 * values, and turns those values back into T-SQL. The constructor reads the trigger through the
 * Trl layer and builds the tree of DDL events that can fire it: from the server on version 10 and
 * later or Azure, otherwise from a fixed list. It then parses an unencrypted definition to recover
 * FOR/AFTER, LOGON and the checked events, and snapshots itself through Clone. The Changed*
 * properties compare the live fields with that snapshot, and GetScript uses them to choose between
 * CREATE, ALTER, drop-and-recreate on rename, or only ENABLE/DISABLE. Setters report edits through
 * OnPropertiesUpdated except while _loadingIndicator is set during construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.DatabaseTriggers;
using Quest.Toad.SqlServer.Trl.ServerTriggers;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Logins;
using EditorAttribute = System.ComponentModel.EditorAttribute;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    public sealed class ServerTriggerProperties : BaseSqlObjectProperties, ICloneable
    {
        /// <summary>
        /// Used as the starting capacity of the StringBuilder in GetEventListClause. It is only a
        /// capacity hint, so the event list may grow past it.
        /// </summary>
        public static readonly int InitialScriptLength = Quest.Toad.SqlServer.Common.ScriptUtils.DefaultObjectScriptLength;

        /// <summary>
        /// Public delegate field invoked with this instance and null arguments whenever
        /// LogonOrDdlTrigger really changes on a server trigger, so a listener can rebuild anything
        /// that depends on the trigger kind.
        /// </summary>
        public EventHandler TriggerTypeChanged = null;

        /// <summary>
        /// Fixed at construction. Create starts blank, while Alter and CreateLike load the existing
        /// definition. GetScript branches on this value to emit ALTER-style or CREATE-style text.
        /// </summary>
        private Common.Enums.EnumActionType _actionType;

        /// <summary>
        /// Set once in the constructor from the parser type "DATABASE-TRIGGER". It decides which
        /// event tree is built, whether LOGON is possible, and whether execute-as values go to the
        /// user fields or the login fields.
        /// </summary>
        private bool _isDatabaseTrigger;
        private EnumServerTriggerType _logonOrDdlTrigger;
        private string _database;
        private string _triggerName;
        /// <summary>
        /// Once an unencrypted definition has been parsed, this holds only the text after AS. When
        /// the stored text is encrypted, it holds the localized encrypted placeholder instead.
        /// </summary>
        private string _sBody;

        /// <summary>
        /// Created only when an unencrypted definition is parsed in the constructor. It keeps the
        /// full original text so a stub script can reproduce it verbatim, and it is released in
        /// Dispose.
        /// </summary>
        private QP5ParserDocument _qp5ParserDocument; 

        private EnumWhenServerTriggerFired _whenFired = EnumWhenServerTriggerFired.FiredFor;
        private bool _bIsEncrypted;

        /// <summary>
        /// Two parallel pairs: the user pair serves database triggers and the login pair serves
        /// server triggers. ExecAsEnum and ExecAsString pick the pair from IsDatabaseTrigger, so
        /// other code goes through them rather than through these fields.
        /// </summary>
        private bool _useWithExecuteAs;
        private string _withExecuteAsUser;
        private EnumExecAs _withExecuteAsUserEnum;
        private string _withExecuteAsLogin;
        private EnumExecAs _withExecuteAsLoginEnum;
        private bool _enabledTrigger;

        /// <summary>
        /// Forest of NodeSqlEvent roots. A node with Checked true stands for itself and everything
        /// under it, while a null Checked means the children must be looked at. Both the script
        /// builder and the change check read the tree this way.
        /// </summary>
        private List<NodeSqlEvent> _eventsTree;

        /// <summary>
        /// Данный признак используется для предотвращения возникновения событий при загрузке свойств
        /// 
        ///  true - грузим свойства, не возникают 
        ///  false - работаем в обычном режиме
        /// </summary>
        private bool _loadingIndicator;
        /// <summary>
        /// Name as loaded, captured at the end of the constructor. When TriggerName differs from
        /// it, GetAlterScript drops the trigger under this old name before re-creating it.
        /// </summary>
        private string _oldTriggerName;

        /// <summary>
        /// Snapshot taken by Clone at the end of the constructor. For Create it stays null because
        /// Clone returns null in that mode, which is why Changed treats a missing snapshot as
        /// changed.
        /// </summary>
        private ServerTriggerProperties _originalProperties = null;

        [System.ComponentModel.Browsable(false)]
        public ServerTriggerProperties OriginalProperties { get { return _originalProperties; } }

        /// <summary>
        /// Re-evaluated from the current connection on every read. IsEncrypted, CalculateVisible
        /// and GetScript all consult it.
        /// </summary>
        public bool IsAzure
        {
            get { 
                return Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection); }
        }

        /// <summary>
        /// Compares every scripted field with the constructor snapshot and reports true on the
        /// first difference; for Create, where no snapshot exists, it returns true outright.
        /// GetAlterScript relies on it to decide on an ALTER, so a field added to the script must
        /// also be added here and in Clone, or edits to it will not produce one.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool Changed
        {
            get
            {
                if (null == _originalProperties)
                {
                    return true;
                }

                if (_isDatabaseTrigger != _originalProperties._isDatabaseTrigger)
                {
                    return true;
                }
                if (_logonOrDdlTrigger != _originalProperties._logonOrDdlTrigger)
                {
                    return true;
                }
                if (_database != _originalProperties._database)
                {
                    return true;
                }
                if (_triggerName != _originalProperties._triggerName)
                {
                    return true;
                }
                if (_sBody != _originalProperties._sBody) 
                {
                    return true;
                }
                if (_whenFired != _originalProperties._whenFired)
                {
                    return true;
                }
                if (_bIsEncrypted != _originalProperties._bIsEncrypted)
                {
                    return true;
                }
                if (_useWithExecuteAs != _originalProperties._useWithExecuteAs)
                {
                    return true;
                }
                // The execute-as values are compared through their editor text rather than the raw
                // fields. Both getters return the data for whichever kind (user or login) applies
                // to this trigger, and each call builds the candidate list afresh.
                if (WithExecuteAsUser.ToString() != _originalProperties.WithExecuteAsUser.ToString())
                {
                    return true;
                }
                if (_withExecuteAsUserEnum != _originalProperties._withExecuteAsUserEnum)
                {
                    return true;
                }
                if (WithExecuteAsLogin.ToString() != _originalProperties.WithExecuteAsLogin.ToString())
                {
                    return true;
                }
                if (_withExecuteAsLoginEnum != _originalProperties._withExecuteAsLoginEnum)
                {
                    return true;
                }
                if (AnsiNulls != _originalProperties.AnsiNulls)
                {
                    return true;
                }
                if (QuotedIndentifier != _originalProperties.QuotedIndentifier)
                {
                    return true;
                }

                if (LogonOrDdlTrigger == EnumServerTriggerType.DdlTrigger) // for LogonTrigger event tree is not editable
                {
                    if (treesIsDiffer(EventsTree, _originalProperties.EventsTree))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads _originalProperties without a null check, so it has a value only after a
        /// non-Create constructor has taken the snapshot. GetAlterScript, which runs only for
        /// Alter, is where it is consulted.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool ChangedEnabledTrigger
        {
            get
            {
                if (_enabledTrigger != _originalProperties._enabledTrigger)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when the trigger was renamed since loading; GetAlterScript turns this into a DROP
        /// on the old name followed by a fresh CREATE. It has the same snapshot requirement as
        /// ChangedEnabledTrigger.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool ChangedNameTrigger
        {
            get
            {
                if (_triggerName != _originalProperties._triggerName)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Localized placeholder placed in Body when the stored definition is encrypted.
        /// IsStubScript recognises an untouched placeholder by comparing Body with the snapshot's
        /// Body.
        /// </summary>
        private String _encryptedText = Toad.Util.Global.GetString(typeof(ServerTriggerProperties), "--- Text is encrypted ---");        
        
        /// <summary>
        /// return internationalized text
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string EncryptedText
        {
            get { return _encryptedText; }
        }        

        /// <summary>
        /// Recursively cross this two trees. Tree1 = source
        /// </summary>
        /// <returns> return true if some node has different value (true,false,NULL) or if isn't any node</returns>
        static private bool treesIsDiffer(List<NodeSqlEvent> sourceTree, List<NodeSqlEvent> destinationTree)
        {
            // A missing tree on either side counts as a difference. Each source node is looked up
            // by name anywhere in the destination tree, case-insensitively and depth-first, so
            // only the Checked state per event name is compared, not the structure. Nodes that
            // exist only in the destination are never visited.
            if (sourceTree == null || destinationTree == null)
            {
                return true;
            }

            foreach (NodeSqlEvent sourceNode in sourceTree)
            {
                NodeSqlEvent destinationNode = findNode(destinationTree, sourceNode.EventName);
                if (destinationNode == null)
                {
                    return true;
                }

                // Nullable comparison: true, false and null are three distinct states. A parent
                // fully checked on one side and partially checked (null) on the other therefore
                // counts as changed.
                bool? sourceChecked = sourceNode.Checked;
                bool? destinationChecked = destinationNode.Checked;
                if (sourceChecked != destinationChecked)
                {
                    return true;
                }

                // Children are compared against the whole destination tree again rather than the
                // matching subtree. This works because findNode searches every level.
                if (sourceNode.ChildNodes != null && sourceNode.ChildNodes.Count > 0)
                {
                    bool result = treesIsDiffer(sourceNode.ChildNodes, destinationTree);
                    if (result)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// значение _loadingIndicator
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool LoadingIndicator
        {
            get { return _loadingIndicator; }
        }

        /// <summary>
        /// Тип действия, которое помещено в стек закладки
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Common.Enums.EnumActionType ActionType
        {
            get { return _actionType; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsDatabaseTrigger
        {
            get { return _isDatabaseTrigger; }
        }

        [System.ComponentModel.Browsable(false)]
        public string DatabaseName
        {
            get { return _database; }
            set
            {
                if (value != _database)
                {
                    _database = value;
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string TriggerName
        {
            get { return _triggerName; }
            set
            {
                if (value != _triggerName)
                {
                    _triggerName = value;
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string Body
        {
            get { return _sBody; }
            set
            {
                if (_sBody != value)
                {
                    _sBody = value;
                }

            }
        }

        /// <summary>
        /// Both settings default to on; for Alter and CreateLike the constructor overwrites them
        /// from the stored status.
        /// </summary>
        private bool _ansiNulls = true;
        private bool _quotedIndentifier = true;

        [System.ComponentModel.Browsable(false)]
        public List<NodeSqlEvent> EventsTree
        {
            get { return _eventsTree; }
        }

        /// <summary>
        /// Найти первый попавшийся узел по имени события
        /// </summary>
        private static NodeSqlEvent findNode(List<NodeSqlEvent> nodesList, string eventName)
        {
            // Returns the first match in depth-first order across the given roots, or null when no
            // node matches; an empty list yields null.
            foreach (NodeSqlEvent subNode in nodesList)
            {
                NodeSqlEvent node = findNode(subNode, eventName);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Найти первый попавшийся узел по имени события
        /// </summary>
        private static NodeSqlEvent findNode(NodeSqlEvent node, string eventName)
        {
            // A null node is returned as-is, that is, null. Names match case-insensitively, and a
            // node is tested before its children, so when a parent and a child share a name the
            // parent wins.
            if (node == null || string.Compare(node.EventName, eventName, true) == 0)
            {
                return node;
            }
            if (node.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                return findNode(node.ChildNodes, eventName);
            }

            return null;
        }

        /// <summary>
        /// Тип триггера: LOGON или DDL
        /// </summary>
        [GlobalizedCategory(" General")]
        [PropertyOrder(10)]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        [GlobalizedName("Logon  trigger")]
        public bool LogonTrigger
        {
            // Boolean view of LogonOrDdlTrigger for the grid. The setter writes through only when
            // the value really changes, so the type-change event fires once per real switch.
            get { return LogonOrDdlTrigger == EnumServerTriggerType.LogonTrigger ? true : false; }
            set
            {
                bool bTempValue = LogonOrDdlTrigger == EnumServerTriggerType.LogonTrigger ? true : false;
                if (value != bTempValue)
                {
                    LogonOrDdlTrigger = value ? EnumServerTriggerType.LogonTrigger : EnumServerTriggerType.DdlTrigger;
                }
            }
        }

        /// <summary>
        /// Тип триггера: LOGON или DDL
        /// </summary>
        [GlobalizedCategory(" General")]
        [PropertyOrder(10)]
        [System.ComponentModel.Browsable(false)]
        [GlobalizedName("Trigger type")]
        public EnumServerTriggerType LogonOrDdlTrigger
        {
            get
            {
                // A database trigger is always reported as DDL, whatever the field holds, because
                // only server triggers take the LOGON form in this class.
                if (IsDatabaseTrigger)
                {
                    return EnumServerTriggerType.DdlTrigger;
                }
                return _logonOrDdlTrigger;
            }
            set
            {
                // Ignored for database triggers. On a real change it notifies the grid (outside
                // loading) and then raises TriggerTypeChanged; raising the event is not gated by
                // _loadingIndicator.
                if (!IsDatabaseTrigger && value != _logonOrDdlTrigger)
                {
                    _logonOrDdlTrigger = value;
                    PropertiesUpdate();
                    RiseEventTriggerTypeChanged();
                }
            }
        }

        /// <summary>
        /// Когда сработает триггер: FOR или AFTER
        /// </summary>
        [GlobalizedCategory(" General")]
        [System.ComponentModel.Browsable(false)]
        [GlobalizedName("Execute trigger")]
        [PropertyOrder(20)]
        public EnumWhenServerTriggerFired WhenFired
        {
            // Set from the FOR/AFTER keyword when a definition is parsed. GetScript emits it
            // through AttributeUtils.GetScriptString.
            get { return _whenFired; }
            set
            {
                if (value != _whenFired)
                {
                    _whenFired = value;
                    PropertiesUpdate();
                }
            }
        }

        /// <summary>
        /// Признак использовать ли EXECUTE AS сontext для триггера
        /// </summary>
        [GlobalizedCategory("Execution Context")]
        [GlobalizedName("Use")]
        [PropertyOrder(30)]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        public bool UseWithExecuteAs
        {
            // Gates both the WITH EXECUTE AS clause in the script and the editability of the user
            // and login rows in CalculateEditable.
            get { return _useWithExecuteAs; }
            set
            {
                if (value != _useWithExecuteAs)
                {
                    _useWithExecuteAs = value;
                    PropertiesUpdate();
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public EnumExecAs ExecAsEnum
        {
            // Routes to the user pair for database triggers and to the login pair for server
            // triggers, so callers need not know which kind they hold.
            get
            {
                if (IsDatabaseTrigger)
                {
                    return _withExecuteAsUserEnum;
                }
                return _withExecuteAsLoginEnum;
            }
            set
            {
                if (IsDatabaseTrigger)
                {
                    if (_withExecuteAsUserEnum != value)
                    {
                        _withExecuteAsUserEnum = value;
                        PropertiesUpdate();
                    }
                }
                else
                {
                    if (_withExecuteAsLoginEnum != value)
                    {
                        _withExecuteAsLoginEnum = value;
                        PropertiesUpdate();
                    }
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string ExecAsString
        {
            get
            {
                if (IsDatabaseTrigger)
                {
                    return _withExecuteAsUser;
                }
                return _withExecuteAsLogin;
            }
            // Uses the same routing as ExecAsEnum. Each branch calls PropertiesUpdate only when
            // the stored text actually changes.
            set
            {
                if (IsDatabaseTrigger)
                {
                    if (_withExecuteAsUser != value)
                    {
                        _withExecuteAsUser = value;
                        PropertiesUpdate();
                    }
                }
                else
                {
                    if (_withExecuteAsLogin != value)
                    {
                        _withExecuteAsLogin = value;
                        PropertiesUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Пользователь - в качестве кого исполняется триггер
        /// </summary>
        [GlobalizedCategory("Execution Context")]
        [GlobalizedName("User")]
        [PropertyOrder(40)]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public EditorData WithExecuteAsUser
        {
            get
            {
                // A new EditorData is built on every read, including the dropdown values, so each
                // read reflects the current user list for DatabaseName or the current logins.
                return GetExecuteAsEData(); 
            }
            set
            {
                // The code expects value.ObjectValue to be an EditorData whose own ObjectValue is
                // an EnumExecAs, which is the shape GetExecuteAsEData gives its result. The inner
                // item's text becomes the stored name, and a null value is ignored.
                if (value != null)
                {
                    var eData = (EditorData)value.ObjectValue;
                    ExecAsEnum = (EnumExecAs)eData.ObjectValue;
                    ExecAsString = eData.ToString();
                    // The ExecAsEnum and ExecAsString setters also call PropertiesUpdate on a real
                    // change, so one edit here can notify the grid more than once.
                    PropertiesUpdate();
                }
            }
        }

        /// <summary>
        /// Builds the dropdown data for the execute-as row: first the current value, then CALLER
        /// and SELF, then the candidate principals for this trigger kind.
        /// </summary>
        private EditorData GetExecuteAsEData()
        {
            // During construction an empty EditorData is returned, so reads made while loading do
            // not look up users or logins.
            if (_loadingIndicator)
            {
                return new EditorData();
            }

            EditorData result = getExecAsEData(ExecAsEnum, ExecAsString);
            // ObjectValue holds a second EditorData that describes the same current selection; the
            // user and login setters unwrap this nesting.
            result.ObjectValue = getExecAsEData(ExecAsEnum, ExecAsString);
            result.ValuesList = new System.Collections.ArrayList();
            result.ValuesList.Add(getExecAsEData(EnumExecAs.Caller, ""));
            result.ValuesList.Add(getExecAsEData(EnumExecAs.Self, ""));

            // Database triggers list the users of DatabaseName. With no database name, or with no
            // user list returned, only CALLER and SELF are offered.
            if (IsDatabaseTrigger)
            {
                if (!string.IsNullOrEmpty(DatabaseName))
                {
                    UserListTrl userListTrl = UserListTrl.GetUserListTrl(this.Trl.Connection, DatabaseName);
                    if (userListTrl != null)
                    {
                        foreach (Toad.Trl.ITrl trl in userListTrl.GetTrls())
                        {
                            result.ValuesList.Add(getExecAsEData(EnumExecAs.UserNameString, trl.Parser.DatabaseObject));
                        }
                    }
                }
            }
            else
            {
                // Server triggers offer the logins of the connection, each as a UserNameString
                // entry that carries the login name.
                List<string> logins = LoginListTrl.GetLoginNameList(this.Trl.Connection, false); // false - doesn'r include locked logins
                foreach (string login in logins)
                {
                    result.ValuesList.Add(getExecAsEData(EnumExecAs.UserNameString, login));
                }
            }

            return result;
        }

        /// <summary>
        /// The display text depends on the kind: CALLER and SELF use the enum's script string, and
        /// NotSpecified uses the shared constant. Every other kind shows execAsStr as given, so
        /// (UserNameString, "dbo") shows dbo.
        /// </summary>
        static private EditorData getExecAsEData(EnumExecAs execAsEnum, string execAsStr)
        {
            EditorData result = new EditorData();
            result.ObjectValue = execAsEnum;

            if (execAsEnum == EnumExecAs.Caller || execAsEnum == EnumExecAs.Self)
            {
                result.ToStringValue = AttributeUtils.GetScriptString(execAsEnum);
            }
            else if (execAsEnum == EnumExecAs.NotSpecified)
            {
                result.ToStringValue = Common.ConstStrings.NotSpecified;
            }
            else
            {
                result.ToStringValue = execAsStr;
            }

            return result;
        }

        /// <summary>
        /// Имя login'а - в качестве кого исполняется триггер
        /// </summary>
        [GlobalizedCategory("Execution Context")]
        [GlobalizedName("Login")]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(50)]
        public EditorData WithExecuteAsLogin
        {
            get { return GetExecuteAsEData(); }
            set
            {
                // Unlike the user setter, which takes the inner EditorData's text, this setter
                // takes the stored name from value.ToString().
                if (value != null)
                {
                    var eData = (EditorData)value.ObjectValue;
                    ExecAsEnum = (EnumExecAs)eData.ObjectValue;
                    ExecAsString = value.ToString();
                    PropertiesUpdate();
                }
            }
        }

        /// <summary>
        /// Признак включать ли триггер
        /// </summary>
        [GlobalizedCategory("Settings")]
        [GlobalizedName("Enabled")]
        [PropertyOrder(60)]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        public bool EnabledTrigger
        {
            get { return _enabledTrigger; }
            set
            {
                if (value != _enabledTrigger)
                {
                    _enabledTrigger = value;
                    PropertiesUpdate();
                }
            }
        }

        /// <summary>
        /// Признак шифровать тип текст бади объекта
        /// </summary>
        [GlobalizedCategory("Settings")]
        [GlobalizedName("Encryption")]
        [PropertyOrder(70)]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        public bool IsEncrypted
        {
            get
            {
                // On Azure the getter always reports false, so the script never gets WITH
                // ENCRYPTION there even if the field was set. The field keeps its value, and
                // Changed and Clone work on the raw field.
                return (IsAzure) ? false : _bIsEncrypted;
            }
            set
            {
                if (value != _bIsEncrypted)
                {
                    _bIsEncrypted = value;

                    PropertiesUpdate();
                }
            }
        }

        /// <summary>
        /// Установка режима ANSI NULLS  
        /// при включённом режиме обеспечивает правильность обработки NULL-значений при использовании операторов сравнения = и <> с Unicode-слэш строками 
        /// </summary>
        [GlobalizedCategory("Options")]
        [GlobalizedName("ANSI NULLs")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(0)]
        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        public bool AnsiNulls
        {
            // These are plain setters with no PropertiesUpdate, so edits here do not notify the
            // grid. Changed still compares both values, so an edit does lead GetAlterScript to an
            // ALTER.
            get { return _ansiNulls; }
            set { _ansiNulls = value; }
        }
        /// <summary>
        /// Свойство Quoted identifier указывает, может ли SQL Server Transact-SQL различать  идентификаторы в двойных кавычках от строк.
        /// </summary>
        [GlobalizedCategory("Options")]
        [GlobalizedName("Quoted identifier")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(10)]
        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        public bool QuotedIndentifier
        {
            get { return _quotedIndentifier; }
            set { _quotedIndentifier = value; }
        }

        /// <summary>
        /// The trigger-type rows are read-only on database triggers. The user and login rows are
        /// editable only while UseWithExecuteAs is on.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("LogonTrigger", !IsDatabaseTrigger);
            SetEditable("LogonOrDdlTrigger", !IsDatabaseTrigger);
            SetEditable("WhenFired", true);
            SetEditable("UseWithExecuteAs", true);
            SetEditable("WithExecuteAsUser", UseWithExecuteAs);
            SetEditable("WithExecuteAsLogin", UseWithExecuteAs);
            SetEditable("EnabledTrigger", true);

            SetEditable("IsEncrypted", true);
            SetEditable("QuotedIndentifier", true);
            SetEditable("AnsiNulls", true);
        }

        /// <summary>
        /// Only one execute-as row is shown: User for database triggers and Login for server
        /// triggers. The encryption row is hidden on Azure, matching the IsEncrypted getter.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("LogonTrigger", !IsDatabaseTrigger);
            SetVisible("LogonOrDdlTrigger", !IsDatabaseTrigger);
            SetVisible("WhenFired", true);
            SetVisible("UseWithExecuteAs", true);
            SetVisible("WithExecuteAsUser", IsDatabaseTrigger);
            SetVisible("WithExecuteAsLogin", !IsDatabaseTrigger);
            SetVisible("EnabledTrigger", true);

            SetVisible("IsEncrypted", !IsAzure);
            SetVisible("QuotedIndentifier", true);
            SetVisible("AnsiNulls", true);
        }

        /// <summary>
        /// Invoked with null event arguments, so a handler that reads them must allow for null.
        /// </summary>
        private void RiseEventTriggerTypeChanged()
        {
            if (TriggerTypeChanged != null)
            {
                TriggerTypeChanged(this, null);
            }
        }

        /// <summary>
        /// Central gate for change notifications. Every setter that reports edits goes through
        /// here, so nothing reaches OnPropertiesUpdated while the constructor is loading values.
        /// </summary>
        private void PropertiesUpdate()
        {
            if (!_loadingIndicator)
                OnPropertiesUpdated();
        }

        /// <summary>
        /// Major version 10 and up, or Azure, gets the event hierarchy read from the server, rooted
        /// at DDL_EVENTS at level 0. Older servers get the fixed tree built by
        /// CreateServerEventTree2005.
        /// </summary>
        public static List<NodeSqlEvent> CreateServerEventTree(IConnection connection)
        {
            if (connection.Version.Major >= 10 ||                               // All SQL 2008 and later 
                Quest.Toad.SqlServer.Common.Utils.IsAzure(connection))
            {
                return CreateEventTree2008(connection, "DDL_EVENTS", 0);
            }
            else
            {
                return CreateServerEventTree2005();
            }
        }

        /// <summary>
        /// Follows the same split as for server triggers, but here the server-driven tree is rooted
        /// at DDL_DATABASE_LEVEL_EVENTS, which is passed to the event-type lookup as level 1.
        /// </summary>
        public static List<NodeSqlEvent> CreateDatabaseEventTree(IConnection connection)
        {
            if (connection.Version.Major >= 10 ||                               // All SQL 2008 and later 
                Quest.Toad.SqlServer.Common.Utils.IsAzure(connection))
            {
                return CreateEventTree2008(connection, "DDL_DATABASE_LEVEL_EVENTS", 1);
            }
            else
            {
                return CreateDatabaseEventTree2005();
            }
        }

        /// <summary>
        /// Wraps a single root node in a list and fills its descendants recursively from
        /// ServerTriggerEventTypesTrl. The level number passed in is the root's level in that
        /// hierarchy.
        /// </summary>
        private static List<NodeSqlEvent> CreateEventTree2008(IConnection connection, string parentEventName, int parentEventNumber)
        {
            List<NodeSqlEvent> allTree = new List<NodeSqlEvent>();
            NodeSqlEvent rootNode = new NodeSqlEvent(parentEventName);
            allTree.Add(rootNode);

            AddChildNodes(rootNode, parentEventNumber, ServerTriggerEventTypesTrl.GetTrl(connection));

            return allTree;
        }

        /// <summary>
        /// Hard-coded hierarchy for servers below version 10, with a single DDL_SERVER_LEVEL_EVENTS
        /// root. level1 and level2 are reused as cursors, so each group must be attached to its
        /// parent before the variable is reassigned to the next group.
        /// </summary>
        public static List<NodeSqlEvent> CreateServerEventTree2005()
        {
            List<NodeSqlEvent> allTree = new List<NodeSqlEvent>();
            NodeSqlEvent level0 = new NodeSqlEvent("DDL_SERVER_LEVEL_EVENTS");
            level0.ChildNodes.Add(new NodeSqlEvent("CREATE_DATABASE"));
            level0.ChildNodes.Add(new NodeSqlEvent("ALTER_DATABASE"));
            level0.ChildNodes.Add(new NodeSqlEvent("DROP_DATABASE"));
            NodeSqlEvent level1 = new NodeSqlEvent("DDL_ENDPOINT_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_ENDPOINT"));
            level1.ChildNodes.Add(new NodeSqlEvent("ALTER_ENDPOINT"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_ENDPOINT"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_SERVER_SECURITY_EVENTS");
            NodeSqlEvent level2 = new NodeSqlEvent("DDL_LOGIN_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_LOGIN"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_LOGIN"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_LOGIN"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_GDR_SERVER_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("GRANT_SERVER"));
            level2.ChildNodes.Add(new NodeSqlEvent("DENY_SERVER"));
            level2.ChildNodes.Add(new NodeSqlEvent("REVOKE_SERVER"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_AUTHORIZATION_SERVER_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_AUTHORIZATION_SERVER"));
            level1.ChildNodes.Add(level2);
            level0.ChildNodes.Add(level1);

            allTree.Add(level0);
            return allTree;
        }

        /// <summary>
        /// Hard-coded database-level hierarchy for servers below version 10, under one
        /// DDL_DATABASE_LEVEL_EVENTS root. The same cursor reuse applies here: each level2 group is
        /// attached to the current level1 before the variable moves on to the next group.
        /// </summary>
        public static List<NodeSqlEvent> CreateDatabaseEventTree2005()
        {
            List<NodeSqlEvent> allTree = new List<NodeSqlEvent>();
            NodeSqlEvent level0 = new NodeSqlEvent("DDL_DATABASE_LEVEL_EVENTS");
            NodeSqlEvent level1 = new NodeSqlEvent("DDL_TABLE_VIEW_EVENTS");
            NodeSqlEvent level2 = new NodeSqlEvent("DDL_TABLE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_TABLE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_TABLE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_TABLE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_VIEW_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_VIEW"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_VIEW"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_VIEW"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_INDEX_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_INDEX"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_INDEX"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_INDEX"));
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_XML_INDEX"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_STATISTICS_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_STATISTICS"));
            level2.ChildNodes.Add(new NodeSqlEvent("UPDATE_STATISTICS"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_STATISTICS"));
            level1.ChildNodes.Add(level2);
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_SYNONYM_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_SYNONYM"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_SYNONYM"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_FUNCTION_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_FUNCTION"));
            level1.ChildNodes.Add(new NodeSqlEvent("ALTER_FUNCTION"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_FUNCTION"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_PROCEDURE_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_PROCEDURE"));
            level1.ChildNodes.Add(new NodeSqlEvent("ALTER_PROCEDURE"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_PROCEDURE"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_TRIGGER_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_TRIGGER"));
            level1.ChildNodes.Add(new NodeSqlEvent("ALTER_TRIGGER"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_TRIGGER"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_EVENT_NOTIFICATION_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_EVENT_NOTIFICATION"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_EVENT_NOTIFICATION"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_ASSEMBLY_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_ASSEMBLY"));
            level1.ChildNodes.Add(new NodeSqlEvent("ALTER_ASSEMBLY"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_ASSEMBLY"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_TYPE_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_TYPE"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_TYPE"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_DATABASE_SECURITY_EVENTS");
            level2 = new NodeSqlEvent("DDL_CERTIFICATE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_CERTIFICATE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_CERTIFICATE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_CERTIFICATE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_USER_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_USER"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_USER"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_USER"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_ROLE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_ROLE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_ROLE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_ROLE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_APPLICATION_ROLE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_APPROLE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_APPROLE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_APPROLE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_SCHEMA_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_SCHEMA"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_SCHEMA"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_SCHEMA"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_GDR_DATABASE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("GRANT_DATABASE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DENY_DATABASE"));
            level2.ChildNodes.Add(new NodeSqlEvent("REVOKE_DATABASE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_AUTHORIZATION_DATABASE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_AUTHORIZATION_DATABASE"));
            level1.ChildNodes.Add(level2);
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_SSB_EVENTS");
            level2 = new NodeSqlEvent("DDL_MESSAGE_TYPE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_MESSAGE_TYPE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_MESSAGE_TYPE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_MESSAGE_TYPE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_CONTRACT_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_CONTRACT"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_CONTRACT"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_QUEUE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_QUEUE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_QUEUE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_QUEUE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_SERVICE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_SERVICE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_SERVICE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_SERVICE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_ROUTE_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_ROUTE"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_ROUTE"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_ROUTE"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_REMOTE_SERVICE_BINDING_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_REMOTE_SERVICE_BINDING"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_REMOTE_SERVICE_BINDING"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_REMOTE_SERVICE_BINDING"));
            level1.ChildNodes.Add(level2);
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_XML_SCHEMA_COLLECTION_EVENTS");
            level1.ChildNodes.Add(new NodeSqlEvent("CREATE_XML_SCHEMA_COLLECTION"));
            level1.ChildNodes.Add(new NodeSqlEvent("ALTER_XML_SCHEMA_COLLECTION"));
            level1.ChildNodes.Add(new NodeSqlEvent("DROP_XML_SCHEMA_COLLECTION"));
            level0.ChildNodes.Add(level1);
            level1 = new NodeSqlEvent("DDL_PARTITION_EVENTS");
            level2 = new NodeSqlEvent("DDL_PARTITION_FUNCTION_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_PARTITION_FUNCTION"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_PARTITION_FUNCTION"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_PARTITION_FUNCTION"));
            level1.ChildNodes.Add(level2);
            level2 = new NodeSqlEvent("DDL_PARTITION_SCHEME_EVENTS");
            level2.ChildNodes.Add(new NodeSqlEvent("CREATE_PARTITION_SCHEME"));
            level2.ChildNodes.Add(new NodeSqlEvent("ALTER_PARTITION_SCHEME"));
            level2.ChildNodes.Add(new NodeSqlEvent("DROP_PARTITION_SCHEME"));
            level1.ChildNodes.Add(level2);
            level0.ChildNodes.Add(level1);

            allTree.Add(level0);
            return allTree;
        }

        /// <summary>
        /// Works depth-first: each child returned for (level, name) is attached and immediately
        /// expanded at level + 1. Recursion stops on a null or unnamed node, or when the lookup
        /// returns no children, so a leaf event ends its branch.
        /// </summary>
        private static void AddChildNodes(NodeSqlEvent parentNode, int parentLevel, ServerTriggerEventTypesTrl eventTypesTrl)
        {
            if (parentNode == null || string.IsNullOrEmpty(parentNode.EventName))
            {
                return;
            }

            List<string> childNodes = eventTypesTrl.EventTypes(parentLevel, parentNode.EventName);
            if (childNodes == null || childNodes.Count < 1)
            {
                return;
            }

            foreach (string childName in childNodes)
            {
                NodeSqlEvent newNode = new NodeSqlEvent(childName);
                parentNode.ChildNodes.Add(newNode);

                AddChildNodes(newNode, parentLevel + 1, eventTypesTrl);
            }
        }

        /// <summary>
        /// Takes the two flags from this object's properties but reads the remaining settings from
        /// its own ScriptOptions property, not from any options passed to GetScript.
        /// </summary>
        public string GetAnsiNullsQuotedIdentifierScript()
        {
            return Quest.Toad.SqlServer.Common.ScriptUtils.GetAnsiNullQuotedIdentifierScript(AnsiNulls, QuotedIndentifier, ScriptOptions);
        }

        /// <summary>
        /// Convenience overload that uses the object's own ScriptOptions and returns the script as
        /// a new string.
        /// </summary>
        public string GetScript()
        {
            return GetScript(null, null);
        }

        /// <summary>
        /// Entry point for the full script. The statement text comes from GetAlterScript for Alter
        /// and from the CREATE path for everything else (Create and CreateLike). A database-context
        /// line and the ANSI_NULLS/QUOTED_IDENTIFIER prefix are then put in front of it.
        /// </summary>
        public string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            StringBuilder sbTriggerScript = new StringBuilder();
            if (scriptOptions == null)
            {
                scriptOptions = ScriptOptions;
            }

            StringBuilder sbSupportProcedureScript = null;

            if (ActionType == Common.Enums.EnumActionType.Alter)
            {
                GetAlterScript(sbTriggerScript, scriptOptions);
            }
            else
            {
                GetScript(sbTriggerScript, scriptOptions, Common.Enums.EnumActionType.Create);
            }

            // A result of zero or one character counts as nothing to script and gets no prefix. An
            // Alter where nothing changed is one such case.
            if (sbTriggerScript.Length > 1)
            {
                sbSupportProcedureScript = new StringBuilder();
                if (scriptOptions.UseStatementEnabled && !Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection))
                {
                    // Skipped on Azure. A server trigger passes "master" to GetScriptChangeDB,
                    // while a database trigger passes DatabaseName.
                    Quest.Toad.SqlServer.Common.ScriptUtils.GetScriptChangeDB(this.IsDatabaseTrigger ? this.DatabaseName : "master", sbSupportProcedureScript, scriptOptions);
                }

                // The settings prefix is added only when both options are on; with either one off,
                // neither setting is scripted.
                if (scriptOptions.AnsiNullsEnabled && scriptOptions.QuotedIdentifierEnabled)
                {
                    sbSupportProcedureScript.AppendLine(GetAnsiNullsQuotedIdentifierScript());
                }

                sbSupportProcedureScript.Append(sbTriggerScript.ToString());

                sbTriggerScript = sbSupportProcedureScript;
            }

            // When a builder is supplied, the script is appended to it with a trailing newline,
            // and the builder's entire contents are returned, not just this trigger's part.
            if (sbScript != null)
            {
                sbScript.AppendLine(sbTriggerScript.ToString());
                return sbScript.ToString();
            }

            return sbTriggerScript.ToString();
        }

        /// <summary>
        /// Writes one CREATE or ALTER TRIGGER statement into sbBuilder, optionally wrapped in an
        /// existence check. It is followed by a batch separator and, for stub scripts, an ENABLE or
        /// DISABLE statement.
        /// </summary>
        private void GetScript(StringBuilder sbBuilder, ScriptOptions scriptOptions, Common.Enums.EnumActionType actionType)
        {
            bool isStubScript = IsStubScript(scriptOptions);
            // The existence-check opener is written only for stub scripts. The matching wrap of
            // the statement text is applied after the statement is built.
            if (scriptOptions.CheckForExistenceEnabled)
            {
                if (isStubScript)
                {
                    Quest.Toad.SqlServer.Common.ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(sbBuilder, scriptOptions, Trl).Append(Common.ConstStrings.SqlDelimiter_Blank);
                }
            }

            StringBuilder sbProcedureBuilder = new StringBuilder(sbBuilder.Capacity);

            // ALTER is chosen for the Alter action and also whenever AlterBodyScript is set, so a
            // CreateLike with that option still emits ALTER.
            bool bOption = (actionType == Common.Enums.EnumActionType.Alter) ? true : false;
            if (scriptOptions.AlterBodyScript)
            {
                bOption = true;
            }

            // The int indexer of BitVector32 tests a mask, so scriptTypeVector[1] is true when the
            // lowest bit of ScriptFormatType is set. Together with a stub script, that bit selects
            // the verbatim original text.
            BitVector32 scriptTypeVector = new BitVector32((int)scriptOptions.ScriptFormatType);

            // Keep original trigger script body untouched to handle (/* */ single line) commenting
            // within the original script.
            if (isStubScript && scriptTypeVector[1])
            {
                ToadObjectType objectType = String.IsNullOrEmpty(DatabaseName) ? ToadObjectType.ServerTrigger : ToadObjectType.DatabaseTrigger;
                Quest.Toad.SqlServer.Common.ScriptUtils.GetScriptObjectOriginal(new DBObjectIDStruct(TriggerName, null, DatabaseName, objectType), _qp5ParserDocument, sbProcedureBuilder, scriptOptions);
            }
            else
            {
                sbProcedureBuilder.Append(bOption ? Common.ConstStrings.SqlKeyWord_ALTER : Common.ConstStrings.SqlKeyWord_CREATE).Append(Common.ConstStrings.SqlDelimiter_Blank);
                sbProcedureBuilder.Append(Common.ConstStrings.SqlKeyWord_TRIGGER).Append(Common.ConstStrings.SqlDelimiter_Blank);
                sbProcedureBuilder.AppendLine(Quest.Toad.SqlServer.Common.ScriptUtils.EncloseInSquareBrackets(TriggerName));
                sbProcedureBuilder.Append(Common.ConstStrings.SqlKeyWord_ON).Append(Common.ConstStrings.SqlDelimiter_Blank);
                sbProcedureBuilder.AppendLine(IsDatabaseTrigger ? Common.ConstStrings.SqlKeyWord_DATABASE : Common.ConstStrings.SqlKeyWord_ALL_SERVER);

                // The WITH clause appears only when at least one option applies. ENCRYPTION comes
                // first, and a comma plus line break separates it from EXECUTE AS when both are
                // used. IsEncrypted here is the Azure-aware getter.
                if (IsEncrypted || UseWithExecuteAs)
                {
                    sbProcedureBuilder.Append(Common.ConstStrings.SqlKeyWord_WITH).Append(Common.ConstStrings.SqlDelimiter_Blank);

                    if (IsEncrypted)
                    {
                        sbProcedureBuilder.Append(Common.ConstStrings.SqlKeyWord_ENCRYPTION);
                    }

                    if (UseWithExecuteAs)
                    {
                        if (IsEncrypted)
                        {
                            sbProcedureBuilder.AppendLine(Common.ConstStrings.SqlDelimiter_Comma);
                        }
                        Quest.Toad.SqlServer.Common.ScriptUtils.GetScriptExecAs(sbProcedureBuilder, scriptOptions, this.Trl.Connection.Version, ExecAsEnum, ExecAsString);
                    }
                    sbProcedureBuilder.AppendLine();
                }

                // Next come FOR or AFTER, then the LOGON keyword or the checked event list, then
                // AS on its own line, and finally the body text as stored.
                sbProcedureBuilder.Append(AttributeUtils.GetScriptString(WhenFired)).Append(Common.ConstStrings.SqlDelimiter_Blank);
                sbProcedureBuilder.AppendLine(GetEventListClause(LogonOrDdlTrigger, EventsTree, this.IsDatabaseTrigger));
                sbProcedureBuilder.AppendLine(Common.ConstStrings.SqlKeyWord_AS);
                sbProcedureBuilder.Append(Body);
            }

            // With the existence check on, EncloseInScriptString turns the whole statement into a
            // string literal, which is then terminated, completing the wrapper opened above.
            if (scriptOptions.CheckForExistenceEnabled && isStubScript)
            {
                sbBuilder.Append(DoeUtils.EncloseInScriptString(sbProcedureBuilder.ToString()));
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumn(sbBuilder, scriptOptions);
            }
            else
            {
                sbBuilder.Append(sbProcedureBuilder.ToString());
            }

            Quest.Toad.SqlServer.Common.ScriptUtils.AppendGo(sbBuilder, scriptOptions);

            // The enabled state is scripted separately after the batch. It is left out for
            // body-only scripts and for non-stub scripts.
            if (isStubScript && !scriptOptions.AlterBodyScript)
            {
                GetScriptEnableTrigger(sbBuilder, scriptOptions, EnabledTrigger);
            }
        }

        /// <summary>
        /// Appends ENABLE or DISABLE TRIGGER [name] ON DATABASE or ON ALL SERVER on a new line.
        /// AppendSemicolumnAndGo then adds the terminator according to the options.
        /// </summary>
        private void GetScriptEnableTrigger(StringBuilder sbBuilder, ScriptOptions scriptOptions, bool bEnable)
        {
            sbBuilder.AppendLine().Append(bEnable ? Common.ConstStrings.SqlKeyWord_ENABLE : Common.ConstStrings.SqlKeyWord_DISABLE);
            sbBuilder.Append(Common.ConstStrings.SqlDelimiter_Blank);
            sbBuilder.Append(Common.ConstStrings.SqlKeyWord_TRIGGER).Append(Common.ConstStrings.SqlDelimiter_Blank);
            sbBuilder.Append(Quest.Toad.SqlServer.Common.ScriptUtils.EncloseInSquareBrackets(TriggerName)).Append(Common.ConstStrings.SqlDelimiter_Blank);
            sbBuilder.Append(Common.ConstStrings.SqlKeyWord_ON).Append(Common.ConstStrings.SqlDelimiter_Blank);
            sbBuilder.Append(IsDatabaseTrigger ? Common.ConstStrings.SqlKeyWord_DATABASE : Common.ConstStrings.SqlKeyWord_ALL_SERVER);
            Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumnAndGo(sbBuilder, scriptOptions);
        }

        /// <summary>
        /// Получить в виде строки выбранные пользователем события
        /// </summary>
        public static string GetEventListClause(EnumServerTriggerType enumServerTriggerType, IList<NodeSqlEvent> ilstNodeSqlEvent, bool bIsDatabaseTrigger)
        {
            // A server logon trigger has exactly one event, so the tree is ignored. Database
            // triggers never take this branch, even if the type field says LOGON.
            if (!bIsDatabaseTrigger && enumServerTriggerType == EnumServerTriggerType.LogonTrigger)
            {
                return "LOGON";
            }

            // Events are joined with ", " in tree order. For example, a checked DDL_LOGIN_EVENTS
            // and a checked GRANT_SERVER under null parents give "DDL_LOGIN_EVENTS, GRANT_SERVER".
            // With nothing checked, the clause is empty.
            StringBuilder sb = new StringBuilder(InitialScriptLength);
            foreach (NodeSqlEvent eventNode in ilstNodeSqlEvent)
            {
                AppendEvents(sb, eventNode);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Получить в виде строки выбранные пользователем события
        /// </summary>
        private static void AppendEvents(StringBuilder sb, NodeSqlEvent myNode)
        {
            // A checked node is emitted under its own name and its children are not visited, so a
            // group never also lists its members. An unchecked (false) node is skipped together
            // with its whole subtree; only a null node is descended into.
            if (myNode.Checked.HasValue && myNode.Checked.Value)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(myNode.EventName);
            }
            else
                if (!myNode.Checked.HasValue && myNode.ChildNodes != null && myNode.ChildNodes.Count > 0)
                {
                    foreach (NodeSqlEvent sybNode in myNode.ChildNodes)
                    {
                        AppendEvents(sb, sybNode);
                    }
                }
        }

        /// <summary>
        /// Получить строку с описанием изменения свойств
        /// </summary>
        private void GetAlterScript(StringBuilder sb, ScriptOptions scriptOptions)
        {
            // Chooses the smallest statement that reflects the edits: drop and recreate on rename,
            // ALTER on any other change, or only ENABLE/DISABLE when nothing else moved. When none
            // of these applies, sb stays unchanged.
            bool isStubScript = IsStubScript(scriptOptions);

            if (ChangedNameTrigger)
            {
                // The rename path drops the trigger by _oldTriggerName and then builds a CREATE
                // under the new name. It returns before the ALTER and enable-only branches, and
                // the enable state comes from GetScript's own stub handling.
                sb.AppendFormat("DROP TRIGGER {0} ", Quest.Toad.SqlServer.Common.ScriptUtils.EncloseInSquareBrackets(_oldTriggerName));
                if (IsDatabaseTrigger)
                {
                    sb.AppendLine("ON DATABASE");
                }
                else
                {
                    sb.AppendLine("ON ALL SERVER");
                }

                Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, scriptOptions);
                GetScript(sb, scriptOptions, Common.Enums.EnumActionType.Create);
                sb.AppendLine();
                return;
            }

            // AlterBodyScript forces the ALTER even when no property changed.
            if (Changed || scriptOptions.AlterBodyScript)
            {
                GetScript(sb, scriptOptions, Common.Enums.EnumActionType.Alter);
                sb.AppendLine();
                return;
            }

            if (ChangedEnabledTrigger) // here 'Changed == false'
            {
                // foolproof for the next version: if deault value of '_bEnableTrigger' will depend on the action type ("Create" or "Alter")
                if (isStubScript)
                {
                    GetScriptEnableTrigger(sb, scriptOptions, EnabledTrigger);
                }
            }
        }

        /// <summary>
        /// A stub script is the normal case. It is false only for CreateLike or body-only scripting
        /// when the trigger is encrypted both now and in the snapshot and Body still equals the
        /// snapshot's Body, which means it still holds the placeholder. The snapshot is read only
        /// in that case.
        /// </summary>
        private bool IsStubScript(ScriptOptions scriptOptions)
        {
            bool isStubScript = true;

            if (ActionType == Common.Enums.EnumActionType.CreateLike || scriptOptions.AlterBodyScript)
            {
                if (IsEncrypted && _originalProperties.IsEncrypted && Body == _originalProperties.Body)
                {
                    isStubScript = false;
                }
            }

            return isStubScript;
        }
        /// <summary>
        /// Returns the offset in body where the FOR/AFTER clause begins. It searches for "FOR x"
        /// and "AFTER x", where x is LOGON or any event name in the tree, and takes the smallest
        /// offset found. It throws when no such phrase occurs.
        /// </summary>
        private int findForOrAfterPosition(string body)
        {
            List<int> posList = new List<int>();
            appendPositionList(posList, body, "LOGON");
            foreach (var eventName in _plainEventsList)
            {
                appendPositionList(posList, body, eventName);
            }

            if (posList.Count < 1)
            {
                throw new Exception("Wrong trigger body");
            }

            // Linear minimum over the collected offsets; the list is non-empty here because of the
            // check above.
            int result = posList[0];
            foreach (int value in posList)
            {
                if (value < result)
                {
                    result = value;
                }
            }

            return result;
        }

        /// <summary>
        /// Searches case-insensitively for both phrases and keeps the larger index. Since -1 means
        /// not found, a single hit always wins over a miss, and only offsets of 0 or more are
        /// recorded.
        /// </summary>
        private static void appendPositionList(List<int> posList, string body, string clause)
        {
            int posFor = body.IndexOf("FOR " + clause, StringComparison.OrdinalIgnoreCase);
            int posAfter = body.IndexOf("AFTER " + clause, StringComparison.OrdinalIgnoreCase);

            int result = posFor;
            if (posAfter > result)
            {
                result = posAfter;
            }

            if (result >= 0)
            {
                posList.Add(result);
            }
        }

        /// <summary>
        /// Flattens a tree into names in pre-order, parent before children, so group names are
        /// searched as well as leaf events.
        /// </summary>
        private static void AddPlainListEvent(NodeSqlEvent node, List<string> plainEventsList)
        {
            if (node == null)
            {
                return;
            }
            plainEventsList.Add(node.EventName);
            if (node.ChildNodes != null)
            {
                foreach (NodeSqlEvent childNode in node.ChildNodes)
                {
                    AddPlainListEvent(childNode, plainEventsList);
                }
            }
        }
        /// <summary>
        /// Normalises whitespace for parsing: line breaks become \n, tabs become spaces, runs of
        /// blank lines and spaces collapse, and spaces next to line breaks are removed. For
        /// example, "A\r\n\t B" becomes "A\n\n  B", then "A\n B", then "A\nB".
        /// </summary>
        private string squeezeStr(string script)
        {
            string result = script.Replace("\r", "\n");
            result = result.Replace("\t", " ");
            // Repeats until a pass changes nothing, because one Replace of "  " leaves pairs
            // behind in longer runs.
            while (true)
            {
                string lastResult = result;
                result = result.Replace("\n\n", "\n");
                result = result.Replace("  ", " ");
                if (string.Compare(result, lastResult) == 0)
                {
                    break;
                }
            }
            result = result.Replace(" \n", "\n");
            result = result.Replace("\n ", "\n");
            return result;
        }

        /// <summary>
        /// Filled once in the constructor from the event tree, and used only to locate the
        /// FOR/AFTER clause in a stored definition.
        /// </summary>
        private List<string> _plainEventsList = new List<string>();

        /// <summary>
        /// Loads the trigger in a fixed order: mark loading, pick the trigger kind and build its
        /// event tree, and set defaults. Then it reads stored properties for Alter/CreateLike,
        /// parses the definition, snapshots via Clone, and only then clears the loading flag.
        /// </summary>
        public ServerTriggerProperties(Quest.Toad.Trl.ITrl itrl, Common.Enums.EnumActionType actionType)
        {
            // Must be set before any property setter runs, so that defaults and loaded values are
            // not reported as user edits.
            _loadingIndicator = true;
            Trl = itrl;

            _actionType = actionType;
            // The parser type decides the kind. For a database trigger, Schema is the database
            // name and DatabaseObject is the trigger name; for a server trigger, Schema carries
            // the trigger name.
            if (Trl.Parser.Type == "DATABASE-TRIGGER")
            {
                _isDatabaseTrigger = true;
                _eventsTree = CreateDatabaseEventTree(Trl.Connection);
                DatabaseName = Trl.Parser.Schema;
            }
            else
            {
                _isDatabaseTrigger = false;
                _eventsTree = CreateServerEventTree(Trl.Connection);
            }
            foreach (NodeSqlEvent node in _eventsTree)
            {
                AddPlainListEvent(node, _plainEventsList);
            }
            // Default before parsing; the setter ignores this assignment for a database trigger.
            LogonOrDdlTrigger = EnumServerTriggerType.DdlTrigger;
            if (ActionType == Common.Enums.EnumActionType.Create)
            {
                TriggerName = string.Empty;
            }
            else
            {
                if (Trl.Parser.Type == "DATABASE-TRIGGER")
                {
                    TriggerName = Trl.Parser.DatabaseObject;
                }
                else
                {
                    TriggerName = Trl.Parser.Schema;
                }
            }
            WhenFired = EnumWhenServerTriggerFired.FiredFor;

            // Defaults for a new trigger: no encryption, no execute-as clause, CALLER for both
            // principals, empty principal names, and enabled.
            IsEncrypted = false;
            UseWithExecuteAs = false;
            _withExecuteAsUserEnum = EnumExecAs.Caller;
            _withExecuteAsLoginEnum = EnumExecAs.Caller;
            _withExecuteAsUser = string.Empty;
            _withExecuteAsLogin = string.Empty;
            EnabledTrigger = true;



            // для Create делать не надо (только Alter и CreateLike)
            if (actionType == Common.Enums.EnumActionType.CreateLike || actionType == Common.Enums.EnumActionType.Alter)
            {
                if (IsDatabaseTrigger) // DATABASE trigger
                {
                    // Properties are read from the trigger's Location plus "/PROPERTIES". An
                    // ExecutionContext of 1 maps to CALLER, and any other value maps to the named
                    // principal.
                    DatabaseTriggerPropertiesTrl DTPTrl = new DatabaseTriggerPropertiesTrl(this.Trl.Location + "/PROPERTIES", this.Trl.Connection);
                    if (DTPTrl.ExecutionContext == 1) // клинет
                    {
                        ExecAsEnum = EnumExecAs.Caller;
                    }
                    else
                    {
                        ExecAsEnum = EnumExecAs.UserNameString;
                        ExecAsString = DTPTrl.ExecutionContextPrincipal;
                    }
                    // Loaded triggers always get UseWithExecuteAs switched on, so their scripts
                    // carry an explicit EXECUTE AS clause.
                    UseWithExecuteAs = true;
                    EnabledTrigger = DTPTrl.Enabled;
                    IsEncrypted = DTPTrl.IsEncrypted;
                    Body = DTPTrl.Definition;
                    AnsiNulls = DTPTrl.AnsiNullsStatus;
                    QuotedIndentifier = DTPTrl.QuotedIdentifierStatus;
                }
                else // SERVER trigger
                {
                    ServerTriggerPropertiesTrl STPTrl = new ServerTriggerPropertiesTrl(this.Trl.Location + "/PROPERTIES", this.Trl.Connection);
                    if (STPTrl.ExecutionContext == 1) // клинет
                    {
                        ExecAsEnum = EnumExecAs.Caller;
                    }
                    else
                    {
                        ExecAsEnum = EnumExecAs.UserNameString;
                        ExecAsString = STPTrl.ExecutionContextPrincipal;
                    }
                    UseWithExecuteAs = true;
                    EnabledTrigger = STPTrl.Enabled;
                    IsEncrypted = STPTrl.IsEncrypted;
                    Body = STPTrl.Definition;
                    AnsiNulls = STPTrl.AnsiNullsStatus;
                    QuotedIndentifier = STPTrl.QuotedIdentifierStatus;
                }

                // Only readable definitions are parsed. For an encrypted one, the fields keep
                // their defaults apart from the values the properties reader supplied.
                if (!IsEncrypted)
                {
                    string Script1 = Body;
                    string Script2 = squeezeStr(Body);
                    string Script3 = Script2.Replace("\n", " ");
                    //find position of "FOR" or "AFTER", it'll begin first entrance of "For/After evenName", but we need to find the end
                    int pos = findForOrAfterPosition(Script3);
                    // Example: "CREATE TRIGGER t ON ALL SERVER FOR CREATE_LOGIN, DROP_LOGIN AS
                    // PRINT 1" gives pos 31. The character there is F, so Script4 starts after
                    // "FOR " at 35 and WhenFired becomes FOR. Script3 and Script2 have equal
                    // length, so the offset found in one is valid in the other.
                    string Script4 = null;
                    if ((Script3[pos] == 'F') || (Script3[pos] == 'f'))
                    {
                        Script4 = Script2.Substring(pos + 4);
                        WhenFired = EnumWhenServerTriggerFired.FiredFor;
                    }
                    else
                    {
                        Script4 = Script2.Substring(pos + 6);
                        WhenFired = EnumWhenServerTriggerFired.FiredAfter;
                    }
                    string Script5 = Script4.Replace("\n", " ");
                    // Continuing the example, the first " AS " ends the event list: Script4
                    // becomes "CREATE_LOGIN, DROP_LOGIN" and Body becomes "PRINT 1". Newlines are
                    // turned back into the platform line break afterwards.
                    int Pos3 = Script5.IndexOf(" AS ", StringComparison.OrdinalIgnoreCase);
                    Body = Script4.Substring(Pos3 + 4);
                    Script4 = Script5.Substring(0, Pos3);
                    Body = Body.Replace("\n", System.Environment.NewLine);
                    // Detect whether LOGON or DLL type of trigger
                    if (string.Compare(Script4, "LOGON", true) == 0)
                    {
                        LogonOrDdlTrigger = EnumServerTriggerType.LogonTrigger;
                    }
                    else
                    {
                        LogonOrDdlTrigger = EnumServerTriggerType.DdlTrigger;
                    }
                    // Automatically check events
                    string[] sAllWords = Script4.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Words are split on spaces and commas, and every tree node whose name equals
                    // one of them is checked, at any depth. In the example, CREATE_LOGIN and
                    // DROP_LOGIN are checked while their group is left as it was.
                    foreach (NodeSqlEvent node in EventsTree)
                    {
                        TestAndCheckNode_OnContain(node, sAllWords);
                    }
                    // The earlier Body value is replaced. The parser gets the full original text
                    // and returns body start and end offsets in Size.Width and Size.Height, and
                    // Body becomes the text between them.
                    _qp5ParserDocument = new QP5ParserDocument() {Script = Script1};
                    Size BodyPos = Common.QP5Parser.QP5Parser.GetSQLObjectBodyOffsets(_qp5ParserDocument, ToadObjectType.Trigger);
                    Body = _qp5ParserDocument.Script.Substring(BodyPos.Width, BodyPos.Height - BodyPos.Width);
                }
            }

            _oldTriggerName = TriggerName; // here used actual value for '_triggerName'
            if (actionType == Common.Enums.EnumActionType.Alter || actionType == Common.Enums.EnumActionType.CreateLike)
            {
                // The placeholder is set before Clone, so the snapshot holds the same text and
                // IsStubScript can recognise an untouched encrypted body.
                if (IsEncrypted)
                {
                    Body = _encryptedText;
                }
            }
            // Clone builds a second instance in Create mode, and that instance's own Clone call
            // returns null, so the snapshot chain stops after one level.
            _originalProperties = (ServerTriggerProperties)Clone();

            // установили значение '_loadingIndicator' в 'false'
            _loadingIndicator = false;
        }

        /// <summary>
        /// Checks every node, at any depth, whose name equals one of the words. It never unchecks a
        /// node, and a checked parent does not stop its children from being checked too.
        /// </summary>
        private static void TestAndCheckNode_OnContain(NodeSqlEvent node, string[] clauseStr)
        {
            if (ContainNodeClause(node, clauseStr))
            {
                node.Checked = true;
            }
            if (node.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                foreach (NodeSqlEvent childNode in node.ChildNodes)
                {
                    TestAndCheckNode_OnContain(childNode, clauseStr);
                }
            }
        }

        /// <summary>
        /// Public variant of the method above that compares each string with the node name through
        /// DoeUtils.CompareOrdinalStrings with ignore-case on. The inner loop stops at a node's
        /// first match, but children are always visited.
        /// </summary>
        public static void TestAndCheckNode_OnEqual(NodeSqlEvent node, IEnumerable<string> ienumerableStrings)
        {
            foreach (string str in ienumerableStrings)// sString
            {
                if (EqualNodeClause(node, str))
                {
                    node.Checked = true;
                    break;
                }
            }
            if (node.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                foreach (NodeSqlEvent childNode in node.ChildNodes)
                {
                    TestAndCheckNode_OnEqual(childNode, ienumerableStrings);
                }
            }
        }

        /// <summary>
        /// Whole-word match after both sides are lower-cased invariantly, so DROP_LOGIN does not
        /// match DROP_LOGIN_X.
        /// </summary>
        private static bool ContainNodeClause(NodeSqlEvent node, string[] sScript)
        {
            string nodeClause = node.EventName;
            IEnumerable<string> searchResult = sScript.Where(word => word.ToLowerInvariant() == nodeClause.ToLowerInvariant());
            return searchResult.Any();
        }

        /// <summary>
        /// True when CompareOrdinalStrings returns 0 with the ignore-case flag set.
        /// </summary>
        public static bool EqualNodeClause(NodeSqlEvent node, string sScript)
        {
            string nodeClause = node.EventName;
            bool bResult = 0 == DoeUtils.CompareOrdinalStrings(sScript, nodeClause, true);
            return bResult;
        }

        /// <summary>
        /// Клонируем данный объект, но только для режимов отличных от Create
        /// </summary>
        /// <returns>Объект с оригинальными свойствами</returns>
        public object Clone()
        {
            // Create has nothing to snapshot, so null is returned and OriginalProperties stays
            // null.
            if (ActionType == Common.Enums.EnumActionType.Create)
            {
                return null;
            }
            // The copy is constructed in Create mode, so it does not load the definition again,
            // and then every scripted field is overwritten. The copy's ActionType stays Create.
            ServerTriggerProperties clonObject = new ServerTriggerProperties(Trl, Common.Enums.EnumActionType.Create);
            clonObject._isDatabaseTrigger = _isDatabaseTrigger;
            clonObject._logonOrDdlTrigger = _logonOrDdlTrigger;
            clonObject._database = _database;
            clonObject._triggerName = _triggerName;
            clonObject._sBody = _sBody;
            clonObject._whenFired = _whenFired;
            clonObject._bIsEncrypted = _bIsEncrypted;
            clonObject._useWithExecuteAs = _useWithExecuteAs;
            clonObject._withExecuteAsUser = _withExecuteAsUser;
            clonObject._withExecuteAsUserEnum = _withExecuteAsUserEnum;
            clonObject._withExecuteAsLogin = _withExecuteAsLogin;
            clonObject._withExecuteAsLoginEnum = _withExecuteAsLoginEnum;
            clonObject._enabledTrigger = _enabledTrigger;
            clonObject._quotedIndentifier = _quotedIndentifier;
            clonObject._ansiNulls = _ansiNulls;

            // The copy gets a freshly built tree of the same kind, and treeCopy transfers only the
            // checked marks onto it.
            if (IsDatabaseTrigger)
            {
                clonObject._eventsTree = CreateDatabaseEventTree(Trl.Connection);
            }
            else
            {
                clonObject._eventsTree = CreateServerEventTree(Trl.Connection);
            }
            treeCopy(EventsTree, clonObject.EventsTree);

            return clonObject;
        }

        /// <summary>
        /// Обходим исходное дерево события и определяем обработаны ли эти события в дереве назначения
        /// </summary>
        static private void treeCopy(List<NodeSqlEvent> sourceTree, List<NodeSqlEvent> destinationTree)
        {
            // For each checked source node, the same-named node anywhere in the destination is set
            // to true, and a checked group's children are not visited. Null nodes are descended
            // into and false nodes skipped, mirroring AppendEvents, so the copy produces the same
            // event list.
            foreach (NodeSqlEvent sourceNode in sourceTree)
            {
                if (sourceNode.Checked.HasValue && sourceNode.Checked.Value)
                {
                    NodeSqlEvent destinationNode = findNode(destinationTree, sourceNode.EventName);
                    if (destinationNode == null)
                    {
                        continue; // событие не будет выбранным в дереве назначения
                    }
                    destinationNode.Checked = true;
                }
                else
                {
                    if (!sourceNode.Checked.HasValue && sourceNode.ChildNodes != null && sourceNode.ChildNodes.Count > 0)
                    {
                        treeCopy(sourceNode.ChildNodes, destinationTree);
                    }
                }
            }
        }

        /// <summary>
        /// Releases the parser document only on explicit disposal, then defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_qp5ParserDocument != null)
                {
                    _qp5ParserDocument.Dispose();
                    _qp5ParserDocument = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
