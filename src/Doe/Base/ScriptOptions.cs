using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.ScriptSettings;
using Versions = Quest.Toad.SqlServer.Doe.Common.ScriptMachine.ScriptMachine.Versions;

namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// What a script of an object holds and how it is written: which parts are scripted (drops,
    /// existence checks, keys, indexes, bindings, permissions, extended properties), how names and
    /// batches are written, and for which server version and platform.
    /// <p>The static factories give the options of each use: the editors' scripts (ForDOE), the
    /// source and recreate-source views of an object (from the user's script settings for that
    /// kind of object), the ALTER scripts opened in the editor, and drop scripts.</p>
    /// </summary>
    [Serializable]
    public sealed class ScriptOptions
    {
        #region Fields

        private bool _checkForExistenceEnabled;
        private bool _useStatementEnabled = true;
        private bool _schemaQualifyEnabled = true;
        private bool _scriptForScriptPage;
        private bool _batchSeparatorEnabled = true;
        private bool _showPasswordOpenly;
        private bool _bindingsEnabled;
        private bool _alterBodyScript;
        private bool _extendedPropertiesEnabled = true;
        private bool _quotedIdentifierEnabled = true;
        private bool _ansiNullsEnabled = true;
        private bool _scriptDefaultsEnabled;
        private bool _scriptRulesEnabled;
        private bool _scriptUddtsEnabled;
        private bool _scriptPartitionSchemeEnabled;
        private bool _scriptSchemasEnabled;
        private bool _headersEnabled;
        private bool _scriptCollationEnabled;
        private bool _scriptIndexesEnabled = true;
        private bool _scriptTriggersEnabled = true;
        private bool _primaryKeysEnabled = true;
        private bool _uniqueKeysEnabled = true;
        private bool _foreignKeysEnabled = true;
        private bool _checksEnabled = true;
        private bool _defaultsEnabled = true;
        private bool _dropsEnabled;
        private bool _noIdentityInfoEnabled;
        private bool _objectPermissionsEnabled;
        private bool _objectSecurablesEnabled;
        private EnumScriptFormatTypes _scriptFormatType = EnumScriptFormatTypes.Default;
        private SSSqlPlatforms _ssPlatforms = new SSSqlPlatforms(SSSqlPlatforms.EnumSSSqlPlatforms.SS2008OrLater);
        private Versions _versions = Versions.Default;

        #endregion

        #region Constructors

        public ScriptOptions()
        {
        }

        /// <summary>
        /// Options for the server of the connection: its version and platform.
        /// </summary>
        public ScriptOptions(IConnection connection)
            : this()
        {
            if (connection != null)
            {
                _ssPlatforms = new SSSqlPlatforms(connection);
                _versions.ServerVersion = connection.Version;
            }
        }

        #endregion

        #region Factories

        /// <summary>
        /// The options of the scripts the editors build and run: plain CREATE/ALTER statements,
        /// schema-qualified, with USE and batch separators.
        /// </summary>
        public static ScriptOptions GetScriptOptionsForDOE(IConnection connection)
        {
            ScriptOptions options = new ScriptOptions(connection);
            options.ScriptForScriptPage = false;
            options.CheckForExistenceEnabled = false;
            options.DropsEnabled = false;
            options.HeadersEnabled = false;
            options.BindingsEnabled = true; // what the user binds in an editor is scripted
            return options;
        }

        /// <summary>
        /// The options of the source view of an object, from the user's script settings for its
        /// kind of object.
        /// </summary>
        public static ScriptOptions GetScriptOptionsForSource(ITrl trl)
        {
            IConnection connection = trl == null ? null : trl.Connection;
            ScriptOptions options = new ScriptOptions(connection);
            BaseScriptSettings settings = null;
            if (trl != null && trl.Parser != null)
            {
                settings = SqlServerSettings.Instance.GetScriptSettings(SqlServer.Common.Utils.TrlTypeNameToToadObjectType(trl));
            }
            options.ApplySettings(settings);
            options.ScriptForScriptPage = true;
            return options;
        }

        /// <summary>
        /// The options of a recreate script with no server at hand: drop and create, with
        /// existence checks, for the default server version.
        /// </summary>
        public static ScriptOptions ScriptOptionsForRecreateSource
        {
            get { return GetScriptOptionsForRecreateSource(null); }
        }

        /// <summary>
        /// The options of the recreate-source view of an object: its drop checked for existence,
        /// then its creation.
        /// </summary>
        public static ScriptOptions GetScriptOptionsForRecreateSource(IConnection connection)
        {
            ScriptOptions options = new ScriptOptions(connection);
            options.ScriptForScriptPage = true;
            options.DropsEnabled = true;
            options.CheckForExistenceEnabled = true;
            return options;
        }

        /// <summary>
        /// As GetScriptOptionsForRecreateSource, but the object is altered in place: no drop, and
        /// its body scripted as ALTER.
        /// </summary>
        public static ScriptOptions GetScriptOptionsForRecreateSource_Alter(IConnection connection)
        {
            ScriptOptions options = GetScriptOptionsForRecreateSource(connection);
            options.DropsEnabled = false;
            options.CheckForExistenceEnabled = false;
            options.AlterBodyScript = true;
            return options;
        }

        /// <summary>
        /// The options of the ALTER script of an object opened in the editor: its real body
        /// scripted as ALTER, without drops or existence checks.
        /// </summary>
        public static ScriptOptions GetScriptOptionsAlterInEditor(IConnection connection)
        {
            ScriptOptions options = new ScriptOptions(connection);
            options.ScriptForScriptPage = true;
            options.AlterBodyScript = true;
            options.DropsEnabled = false;
            options.CheckForExistenceEnabled = false;
            return options;
        }

        /// <summary>
        /// The options of drop scripts: the drop checked for existence.
        /// </summary>
        public static ScriptOptions GetScriptOptionsForDrop(IConnection connection)
        {
            ScriptOptions options = new ScriptOptions(connection);
            options.DropsEnabled = true;
            options.CheckForExistenceEnabled = true;
            return options;
        }

        /// <summary>
        /// Takes the choices of the user's script settings; null settings leave the defaults.
        /// </summary>
        private void ApplySettings(BaseScriptSettings settings)
        {
            if (settings == null)
                return;
            HeadersEnabled = settings.ScriptHeaders;
            CheckForExistenceEnabled = settings.ScriptExistence;
            DropsEnabled = settings.ScriptDrops;
            SchemaQualifyEnabled = settings.ScriptOwnerQualify;
            ObjectPermissionsEnabled = settings.ScriptObjPermissions;
            ObjectSecurablesEnabled = settings.ScriptObjSecurables;
            PrimaryKeysEnabled = settings.ScriptPrimaryKeys;
            ForeignKeysEnabled = settings.ScriptForeignKeys;
            UniqueKeysEnabled = settings.ScriptUniqueKeys;
            DefaultsEnabled = settings.ScriptDefaults;
            ChecksEnabled = settings.ScriptCheckConstraints;
            BatchSeparatorEnabled = settings.ScriptBatchSeparator;
            NoIdentityInfoEnabled = settings.ScriptNoIdentity;
            BindingsEnabled = settings.ScriptBindings;
            ScriptCollationEnabled = settings.ScriptCollations;
            ScriptIndexesEnabled = settings.ScriptIndexes;
            ScriptTriggersEnabled = settings.ScriptTriggers;
            ScriptRulesEnabled = settings.ScriptRuleObjects;
            ScriptDefaultsEnabled = settings.ScriptDefaultObjects;
            ScriptUddtsEnabled = settings.ScriptUddtObjects;
            ScriptPartitionSchemeEnabled = settings.ScriptPartitionSchemeObjects;
            ExtendedPropertiesEnabled = settings.ScriptExtendedProps;
            UseStatementEnabled = settings.ScriptUseDbStatement;
            ScriptSchemasEnabled = settings.ScriptSchemasForDatabase;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether statements are wrapped in a check that the object exists (or doesn't).
        /// </summary>
        public bool CheckForExistenceEnabled
        {
            get { return _checkForExistenceEnabled; }
            set { _checkForExistenceEnabled = value; }
        }

        /// <summary>
        /// Whether a USE statement for the object's database opens the script.
        /// </summary>
        public bool UseStatementEnabled
        {
            get { return _useStatementEnabled; }
            set { _useStatementEnabled = value; }
        }

        /// <summary>
        /// Whether object names are written with their schema.
        /// </summary>
        public bool SchemaQualifyEnabled
        {
            get { return _schemaQualifyEnabled; }
            set { _schemaQualifyEnabled = value; }
        }

        /// <summary>
        /// Whether the script is for showing (the script page of an editor or a source view)
        /// rather than for running.
        /// </summary>
        public bool ScriptForScriptPage
        {
            get { return _scriptForScriptPage; }
            set { _scriptForScriptPage = value; }
        }

        /// <summary>
        /// Whether batches are ended with the batch separator.
        /// </summary>
        public bool BatchSeparatorEnabled
        {
            get { return _batchSeparatorEnabled; }
            set { _batchSeparatorEnabled = value; }
        }

        /// <summary>
        /// Whether passwords are written as they are; otherwise a placeholder stands in for them.
        /// </summary>
        public bool ShowPasswordOpenly
        {
            get { return _showPasswordOpenly; }
            set { _showPasswordOpenly = value; }
        }

        public bool BindingsEnabled
        {
            get { return _bindingsEnabled; }
            set { _bindingsEnabled = value; }
        }

        /// <summary>
        /// Whether the body of a module is scripted as ALTER rather than CREATE.
        /// </summary>
        public bool AlterBodyScript
        {
            get { return _alterBodyScript; }
            set { _alterBodyScript = value; }
        }

        public bool ExtendedPropertiesEnabled
        {
            get { return _extendedPropertiesEnabled; }
            set { _extendedPropertiesEnabled = value; }
        }

        public bool QuotedIdentifierEnabled
        {
            get { return _quotedIdentifierEnabled; }
            set { _quotedIdentifierEnabled = value; }
        }

        public bool AnsiNullsEnabled
        {
            get { return _ansiNullsEnabled; }
            set { _ansiNullsEnabled = value; }
        }

        /// <summary>
        /// Whether the default objects a table's columns are bound to are scripted.
        /// </summary>
        public bool ScriptDefaultsEnabled
        {
            get { return _scriptDefaultsEnabled; }
            set { _scriptDefaultsEnabled = value; }
        }

        /// <summary>
        /// Whether the rule objects a table's columns are bound to are scripted.
        /// </summary>
        public bool ScriptRulesEnabled
        {
            get { return _scriptRulesEnabled; }
            set { _scriptRulesEnabled = value; }
        }

        /// <summary>
        /// Whether the user-defined data types a table uses are scripted.
        /// </summary>
        public bool ScriptUddtsEnabled
        {
            get { return _scriptUddtsEnabled; }
            set { _scriptUddtsEnabled = value; }
        }

        public bool ScriptPartitionSchemeEnabled
        {
            get { return _scriptPartitionSchemeEnabled; }
            set { _scriptPartitionSchemeEnabled = value; }
        }

        public bool ScriptSchemasEnabled
        {
            get { return _scriptSchemasEnabled; }
            set { _scriptSchemasEnabled = value; }
        }

        public bool HeadersEnabled
        {
            get { return _headersEnabled; }
            set { _headersEnabled = value; }
        }

        public bool ScriptCollationEnabled
        {
            get { return _scriptCollationEnabled; }
            set { _scriptCollationEnabled = value; }
        }

        public bool ScriptIndexesEnabled
        {
            get { return _scriptIndexesEnabled; }
            set { _scriptIndexesEnabled = value; }
        }

        public bool ScriptTriggersEnabled
        {
            get { return _scriptTriggersEnabled; }
            set { _scriptTriggersEnabled = value; }
        }

        public bool PrimaryKeysEnabled
        {
            get { return _primaryKeysEnabled; }
            set { _primaryKeysEnabled = value; }
        }

        public bool UniqueKeysEnabled
        {
            get { return _uniqueKeysEnabled; }
            set { _uniqueKeysEnabled = value; }
        }

        public bool ForeignKeysEnabled
        {
            get { return _foreignKeysEnabled; }
            set { _foreignKeysEnabled = value; }
        }

        public bool ChecksEnabled
        {
            get { return _checksEnabled; }
            set { _checksEnabled = value; }
        }

        /// <summary>
        /// Whether the default constraints of columns are scripted.
        /// </summary>
        public bool DefaultsEnabled
        {
            get { return _defaultsEnabled; }
            set { _defaultsEnabled = value; }
        }

        /// <summary>
        /// Whether a drop of the object comes before its creation.
        /// </summary>
        public bool DropsEnabled
        {
            get { return _dropsEnabled; }
            set { _dropsEnabled = value; }
        }

        /// <summary>
        /// Whether identity columns are scripted without their IDENTITY property.
        /// </summary>
        public bool NoIdentityInfoEnabled
        {
            get { return _noIdentityInfoEnabled; }
            set { _noIdentityInfoEnabled = value; }
        }

        public bool ObjectPermissionsEnabled
        {
            get { return _objectPermissionsEnabled; }
            set { _objectPermissionsEnabled = value; }
        }

        public bool ObjectSecurablesEnabled
        {
            get { return _objectSecurablesEnabled; }
            set { _objectSecurablesEnabled = value; }
        }

        public EnumScriptFormatTypes ScriptFormatType
        {
            get { return _scriptFormatType; }
            set { _scriptFormatType = value; }
        }

        /// <summary>
        /// The platform (version and edition) of the target server.
        /// </summary>
        public SSSqlPlatforms SSPlatforms
        {
            get { return _ssPlatforms; }
            set { _ssPlatforms = value; }
        }

        /// <summary>
        /// The version of the target server.
        /// </summary>
        public Versions Versions
        {
            get { return _versions; }
            set { _versions = value ?? Versions.Default; }
        }

        #endregion

        /// <summary>
        /// A copy that can be changed without changing these options.
        /// </summary>
        public ScriptOptions CloneDeep()
        {
            ScriptOptions clone = (ScriptOptions)MemberwiseClone();
            clone._versions = (Versions)_versions.Clone();
            return clone;
        }
    }
}
