using System;
using System.Globalization;
using System.Linq;
using System.Text;

using Torritix.Common.Attributes;

using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common
{
    /// <summary>
    /// This class contains all the constants used within the project.
    /// </summary>
    public static class ConstStrings
    {
        /// <summary>
        /// Character that starts the name (identifier) of a SQL parameter.
        /// </summary>
        public const char PARAMETERSTART_CHAR_FOR_SCRIPT = '@';
        /// <summary>
        /// Replacement for password character in the user interface.
        /// </summary>
        public const char PWD_CHAR_FOR_UI = '•';
        /// <summary>
        /// The underline character.
        /// </summary>
        public const char UNDERLINE_CHAR = '_';
        /// <summary>
        /// The blank character.
        /// </summary>
        public const char BLANK_CHAR = ' ';
        /// <summary>
        /// Char "["
        /// </summary>
        public const char SQLDELIMITER_SQUAREOPEN = '[';
        /// <summary>
        /// Char "]"
        /// </summary>
        public const char SQLDELIMITER_SQUARECLOSE = ']';
        /// <summary>
        /// The '@' char used to start a SQL parameter name.
        /// </summary>
        public const string SqlIdentifierStart_Parameter = @"@";
        /// <summary>
        /// The metadata name (identifier) of master system database.
        /// </summary>
        public const string SqlPrincipal_master = @"master";
        /// <summary>
        /// The metadata name (identifier) of msdb system database.
        /// </summary>
        public const string SqlPrincipal_msdb = @"msdb";
        /// <summary>
        /// The metadata name (identifier) of model system database.
        /// </summary>
        public const string SqlPrincipal_model = @"model";
        /// <summary>
        /// The metadata name (identifier) of tempdb system database.
        /// </summary>
        public const string SqlPrincipal_tempdb = @"tempdb";
        /// <summary>
        /// Name of the SpotLight Monitoring Application EXE file.
        /// </summary>
        public const string FileName_QuestSpotlight = @"Spotlight.exe";

        #region Public String Constants

        #region Specific chars

        /// <summary>
        /// The new line char for scripts.
        /// </summary>
        public static readonly char NEWLINE_CHAR_FOR_SCRIPT = Environment.NewLine[Environment.NewLine.Length - 1];
        #endregion

        #region Comments

        /// <summary>
        /// The comment text that starts a commented text.
        /// </summary>
        public static readonly string SqlComment_SlashAsterisk = @"/*";
        /// <summary>
        /// The comment text that ends a commented text.
        /// </summary>
        public static readonly string SqlComment_AsteriskSlash = @"*/";
        /// <summary>
        /// The comment text that starts a commented line.
        /// </summary>
        public static readonly string SqlComment_TwoMinuses = @"--";

        /// <summary>
        /// Two minuses, the start of a line comment.
        /// </summary>
        public static readonly string MINUSx2 = SqlComment_TwoMinuses;

        /// <summary>
        /// The suffix that turns an object's Trl location into the location of its script Trl.
        /// </summary>
        public static readonly string SCRIPT = @"/SCRIPT";
        #endregion

        #region Delimiters

        /// <summary>
        /// The dot (.) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Dot = @".";
        /// <summary>
        /// The left bracket ([) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_SquareOpen = '['.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// The right bracket (]) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_SquareClose = ']'.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// The single quotation mark (') delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_QuotationMark = @"'";
        /// <summary>
        /// The semicolumn (';) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Semicolumn = @";";
        /// <summary>
        /// The blank delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Blank = ' '.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// The assignment delimiter (=).
        /// </summary>
        public static readonly string SqlDelimiter_Assignment = @"=";
        /// <summary>
        /// The round left bracket (() delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_RoundOpen = @"(";
        /// <summary>
        /// The round right bracket ()) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_RoundClose = @")";
        /// <summary>
        /// The comma (,) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Comma = @",";
        /// <summary>
        /// The comma and blank (, ) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_CommaBlank = SqlDelimiter_Comma + SqlDelimiter_Blank;
        /// <summary>
        /// The aterisk (*) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Asterisk = @"*";
        /// <summary>
        /// The backslash (\) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Backslash = @"\";
        /// <summary>
        /// The slash (/) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Slash = @"/";
        /// <summary>
        /// The colon (:) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_Colon = @":";
        /// <summary>
        /// The double colon (::) delimiter.
        /// </summary>
        public static readonly string SqlDelimiter_DoubleColon = SqlDelimiter_Colon + SqlDelimiter_Colon;
        #endregion

        #region Identifiers

        /// <summary>
        /// The 'N' char used to start a SQL string constant.
        /// </summary>
        public static readonly string SqlIdentifierStart_StringConst = @"N";
        #endregion

        #region Misc Strings

        /// <summary>
        /// The Default string constant.
        /// </summary>
        public static readonly string Default = Global.GetString(typeof(ConstStrings), "Default");
        /// <summary>
        /// The (none) string constant.
        /// </summary>
        public static readonly string None = Global.GetString(typeof(ConstStrings), "(none)");
        /// <summary>
        /// The (Not Specified) string constant.
        /// </summary>
        public static readonly string NotSpecified = Global.GetString(typeof(ConstStrings), "(Not Specified)");
        /// <summary>
        /// The (Without Login) string constant.
        /// </summary>
        public static readonly string WithoutLogin = Global.GetString(typeof(ConstStrings), "(Without Login)");
        /// <summary>
        /// The script for an encrypted object in SQL Server.
        /// </summary>
        public static readonly string EncryptedObject = Global.GetString(typeof(ConstStrings), "/****** Encrypted object is not transferable, and script cannot be generated. ******/");
        #endregion

        #endregion

        #region Public Constants

        #region Misc

        #region Error Messages

        /// <summary>
        /// The error message thrown when the value is null.
        /// </summary>
        public static readonly string ErrorMessageNullValue = Global.GetString(typeof(ConstStrings), "Null value is not accessible");
        /// <summary>
        /// The error message thrown when the value is empty.
        /// </summary>
        public static readonly string ErrorMessageEmptyValue = Global.GetString(typeof(ConstStrings), "Empty value is not accessible");
        /// <summary>
        /// The error message thrown when the assigned value is the same as the existing value.
        /// </summary>
        public static readonly string ErrorMessageSameValue = Global.GetString(typeof(ConstStrings), "Same value is present already");
        #endregion

        /// <summary>
        /// The value for all databases (virtual database) in the SQL Server context.
        /// </summary>
        public static readonly string ALL_DB = Global.GetString(typeof(ConstStrings), "<All Databases>");
        /// <summary>
        /// The value for the PUBLIC built-in db_role in the SQL Server context.
        /// </summary>
        public static readonly string PUBLIC_ROLE = @"public";
        /// <summary>
        /// The value for password in the script. We do not want to generate the actual 
        /// password in the script as that would not be protective enough.
        /// </summary>
        public static readonly string PWD_FOR_SCRIPT = @"<pwd>";
        /// <summary>
        /// The value for the password in the UI.
        /// </summary>
        public static readonly string PWD_FOR_UI = '•'.ToString(CultureInfo.InvariantCulture)
            + PWD_FOR_SCRIPT
            + new string((char)0x2022 /* · BULLET char*/,
            10 - ('•').ToString(CultureInfo.InvariantCulture).Length - PWD_FOR_SCRIPT.Length);
        /// <summary>
        /// The value of the defuault language id for a user object in MS SQL Server.
        /// </summary>
        public static readonly string DEFAULT_LANGUAGE_ID = @"us_english";
        /// <summary>
        /// The value of the defuault language name for a user object in MS SQL Server.
        /// </summary>
        public static readonly string DEFAULT_LANGUAGE = @"English";
        /// <summary>
        /// The value of the default language used to replace server's default of "English" 
        /// to enable language specific defaults and language-neutral stored procedures.
        /// </summary>
        public static readonly string LANGUAGE_REPLACE = @"British English";
        /// <summary>
        /// The property name that identifies a string as an MS description.
        /// </summary>
        public static readonly string SqlPrincipal_MS_Description = @"MS_Description";
        #endregion

        #region SQL Principals

        #region System user schemas

        /// <summary>
        /// The INFORMATION_SCHEMA schema, which identifies the cobundle of views that return
        /// information about all of the tables, views, columns, and privileges 
        /// defined in a MS SQL Server database.
        /// </summary>
        public static readonly string SqlPrincipal_INFORMATION_SCHEMA = @"INFORMATION_SCHEMA";
        /// <summary>
        /// The sys schema, which contains all system objects that do not require an object 
        /// qualifier in the Transact-SQL syntax.
        /// The sys schema exists in every database.
        /// </summary>
        public static readonly string SqlPrincipal_sys = @"sys";
        /// <summary>
        /// The dbo schema, which is the default schema for specific objects in a newly 
        /// created MS SQL Server database.
        /// </summary>
        public static readonly string SqlPrincipal_dbo = @"dbo";
        /// <summary>
        /// The guest user schema, which exists in every system and user-defined database.
        /// </summary>
        public static readonly string SqlPrincipal_guest = @"guest";
        /// <summary>
        /// The public database-level fixed role.
        /// </summary>
        public static readonly string SqlPrincipal_public = @"public";
        #endregion

        #region Specific metadata names

        /// <summary>
        /// The fully qualified name of the master.sys schema.
        /// </summary>
        public static readonly string SqlPrincipal_master_sys = DoeUtils.CompoundName(SqlPrincipal_master,
            SqlPrincipal_sys);
        /// <summary>
        /// The fully qualified name of the master.dbo schema.
        /// </summary>
        public static readonly string SqlPrincipal_master_dbo = DoeUtils.CompoundName(SqlPrincipal_master,
            SqlPrincipal_dbo);
        /// <summary>
        /// The fully qualified name of the msdb.sys schema.
        /// </summary>
        public static readonly string SqlPrincipal_msdb_sys = DoeUtils.CompoundName(SqlPrincipal_msdb,
            SqlPrincipal_sys);
        /// <summary>
        /// The fully qualified name of the msdb.dbo schema.
        /// </summary>
        public static readonly string SqlPrincipal_msdb_dbo = DoeUtils.CompoundName(SqlPrincipal_msdb,
            SqlPrincipal_dbo);
        /// <summary>
        /// The fully qualified name of the sys.objects view object.
        /// </summary>
        public static readonly string SqlPrincipal_sys_objects = DoeUtils.CompoundName(SqlPrincipal_sys,
            @"objects");
        /// <summary>
        /// The fully qualified name of the dbo.sysobjects view object.
        /// </summary>
        public static readonly string SqlPrincipal_dbo_sysobjects = DoeUtils.CompoundName(SqlPrincipal_dbo,
            @"sysobjects");
        /// <summary>
        /// The fully qualified name of the sys.views view object.
        /// </summary>
        public static readonly string SqlPrincipal_sys_views = DoeUtils.CompoundName(SqlPrincipal_sys,
            @"views");
        /// <summary>
        /// The fully qualified name of the sys.triggers view object.
        /// </summary>
        public static readonly string SqlPrincipal_sys_triggers = DoeUtils.CompoundName(SqlPrincipal_sys,
            @"triggers");
        /// <summary>
        /// The fully qualified name of the master.sys.server_triggers view object.
        /// </summary>
        public static readonly string SqlPrincipal_master_sys_server_triggers = DoeUtils.CompoundName(SqlPrincipal_master,
            SqlPrincipal_sys,
            @"server_triggers");
        #endregion

        #endregion

        #region SQL Key Words

        /// <summary>
        /// The EXEC key word.
        /// </summary>
        public static readonly string SqlKeyWord_EXEC = @"EXEC";
        /// <summary>
        /// The DECLARE key word.
        /// </summary>
        public static readonly string SqlKeyWord_DECLARE = @"DECLARE";
        /// <summary>
        /// The SELECT key word.
        /// </summary>
        public static readonly string SqlKeyWord_SELECT = @"SELECT";
        /// <summary>
        /// The FROM key word.
        /// </summary>
        public static readonly string SqlKeyWord_FROM = @"FROM";
        /// <summary>
        /// The WHERE key word.
        /// </summary>
        public static readonly string SqlKeyWord_WHERE = @"WHERE";
        /// <summary>
        /// The INSERT key word.
        /// </summary>
        public static readonly string SqlKeyWord_INSERT = @"INSERT";
        /// <summary>
        /// The SqlKeyWord_UPDATE key word.
        /// </summary>
        public static readonly string SqlKeyWord_UPDATE = @"UPDATE";
        /// <summary>
        /// The SET key word.
        /// </summary>
        public static readonly string SqlKeyWord_SET = @"SET";
        /// <summary>
        /// The CAST key word.
        /// </summary>
        public static readonly string SqlKeyWord_CAST = @"CAST";
        /// <summary>
        /// The AS key word.
        /// </summary>
        public static readonly string SqlKeyWord_AS = @"AS";
        /// <summary>
        /// The VALUES key word.
        /// </summary>
        public static readonly string SqlKeyWord_VALUES = @"VALUES";
        /// <summary>
        /// The DELETE key word.
        /// </summary>
        public static readonly string SqlKeyWord_DELETE = @"DELETE";
        /// <summary>
        /// The OUTPUT key word.
        /// </summary>
        public static readonly string SqlKeyWord_OUTPUT = @"OUTPUT";
        /// <summary>
        /// The WITH key word.
        /// </summary>
        public static readonly string SqlKeyWord_WITH = @"WITH";
        /// <summary>
        /// The BEGIN key word.
        /// </summary>
        public static readonly string SqlKeyWord_BEGIN = @"BEGIN";
        /// <summary>
        /// The END key word.
        /// </summary>
        public static readonly string SqlKeyWord_END = @"END";
        /// <summary>
        /// The IF key word.
        /// </summary>
        public static readonly string SqlKeyWord_IF = @"IF";
        /// <summary>
        /// The NOT key word.
        /// </summary>
        public static readonly string SqlKeyWord_NOT = @"NOT";
        /// <summary>
        /// The EXISTS key word.
        /// </summary>
        public static readonly string SqlKeyWord_EXISTS = @"EXISTS";
        /// <summary>
        /// The FOR key word.
        /// </summary>
        public static readonly string SqlKeyWord_FOR = @"FOR";
        /// <summary>
        /// The RESTORE key word.
        /// </summary>
        public static readonly string SqlKeyWord_RESTORE = @"RESTORE";
        /// <summary>
        /// The FILESTREAM key word.
        /// </summary>
        public static readonly string SqlKeyWord_FILESTREAM = @"FILESTREAM";
        /// <summary>
        /// The OBJECT_ID key word.
        /// </summary>
        public static readonly string SqlKeyWord_OBJECT_ID = @"OBJECT_ID";
        /// <summary>
        /// The OBJECTPROPERTY key word.
        /// </summary>
        public static readonly string SqlKeyWord_OBJECTPROPERTY = @"OBJECTPROPERTY";
        /// <summary>
        /// The AND key word.
        /// </summary>
        public static readonly string SqlKeyWord_AND = @"AND";
        /// <summary>
        /// The IN key word.
        /// </summary>
        public static readonly string SqlKeyWord_IN = @"IN";
        /// <summary>
        /// The EXTERNAL NAME key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_EXTERNAL_NAME = @"EXTERNAL NAME";
        /// <summary>
        /// The SCHEMABINDING key word.
        /// </summary>
        public static readonly string SqlKeyWord_SCHEMABINDING = @"SCHEMABINDING";
        /// <summary>
        /// The ENCRYPTION key word.
        /// </summary>
        public static readonly string SqlKeyWord_ENCRYPTION = @"ENCRYPTION";
        /// <summary>
        /// The RETURN key word.
        /// </summary>
        public static readonly string SqlKeyWord_RETURN = @"RETURN";
        /// <summary>
        /// The RETURNS key word.
        /// </summary>
        public static readonly string SqlKeyWord_RETURNS = @"RETURNS";
        /// <summary>
        /// The NULL key word.
        /// </summary>
        public static readonly string SqlKeyWord_NULL = @"NULL";
        /// <summary>
        /// The ENABLE key word.
        /// </summary>
        public static readonly string SqlKeyWord_ENABLE = @"ENABLE";
        /// <summary>
        /// The DISABLE key word.
        /// </summary>
        public static readonly string SqlKeyWord_DISABLE = @"DISABLE";
        /// <summary>
        /// The SHRINKDATABASE key word.
        /// </summary>
        public static readonly string SqlKeyWord_SHRINKDATABASE = @"SHRINKDATABASE";
        /// <summary>
        /// The SHRINKFILE key word.
        /// </summary>
        public static readonly string SqlKeyWord_SHRINKFILE = @"SHRINKFILE";
        /// <summary>
        /// The DBCC key word.
        /// </summary>
        public static readonly string SqlKeyWord_DBCC = @"DBCC";
        /// <summary>
        /// The TRUNCATEONLY key word.
        /// </summary>
        public static readonly string SqlKeyWord_TRUNCATEONLY = @"TRUNCATEONLY";
        /// <summary>
        /// The EMPTYFILE key word.
        /// </summary>
        public static readonly string SqlKeyWord_EMPTYFILE = @"EMPTYFILE";
        /// <summary>
        /// The ORDER key word.
        /// </summary>
        public static readonly string SqlKeyWord_ORDER = @"ORDER";
        /// <summary>
        /// The PRIMARY key word.
        /// </summary>
        public static readonly string SqlKeyWord_PRIMARY = @"PRIMARY";
        /// <summary>
        /// The UNIQUE key word.
        /// </summary>
        public static readonly string SqlKeyWord_UNIQUE = @"UNIQUE";
        /// <summary>
        /// The ON key word.
        /// </summary>
        public static readonly string SqlKeyWord_ON = @"ON";
        /// <summary>
        /// The OFF key word.
        /// </summary>
        public static readonly string SqlKeyWord_OFF = @"OFF";
        /// <summary>
        /// The WITH CHECK key word.
        /// </summary>
        public static readonly string SqlKeyWord_WITH_CHECK = @"WITH CHECK";
        /// <summary>
        /// The WITH NOCHECK key word.
        /// </summary>
        public static readonly string SqlKeyWord_WITH_NOCHECK = @"WITH NOCHECK";
        /// <summary>
        /// The CHECK key word.
        /// </summary>
        public static readonly string SqlKeyWord_CHECK = @"CHECK";
        /// <summary>
        /// The NOCHECK key word.
        /// </summary>
        public static readonly string SqlKeyWord_NOCHECK = @"NOCHECK";
        /// <summary>
        /// The READONLY key word.
        /// </summary>
        public static readonly string SqlKeyWord_READONLY = @"READONLY";
        /// <summary>
        /// The VARYING key word.
        /// </summary>
        public static readonly string SqlKeyWord_VARYING = @"VARYING";
        /// <summary>
        /// The ROWGUIDCOL key word.
        /// </summary>
        public static readonly string SqlKeyWord_ROWGUIDCOL = @"ROWGUIDCOL";
        /// <summary>
        /// The COLLATE key word.
        /// </summary>
        public static readonly string SqlKeyWord_COLLATE = @"COLLATE";
        /// <summary>
        /// The IDENTITY key word.
        /// </summary>
        public static readonly string SqlKeyWord_IDENTITY = @"IDENTITY";
        /// <summary>
        /// The RECOMPILE key word.
        /// </summary>
        public static readonly string SqlKeyWord_RECOMPILE = @"RECOMPILE";
        /// <summary>
        /// The IMMEDIATE key word.
        /// </summary>
        public static readonly string SqlKeyWord_IMMEDIATE = @"IMMEDIATE";
        /// <summary>
        /// The ROLLBACK key word.
        /// </summary>
        public static readonly string SqlKeyWord_ROLLBACK = @"ROLLBACK";
        /// <summary>
        /// The SINGLE_USER key word.
        /// </summary>
        public static readonly string SqlKeyWord_SINGLE_USER = @"SINGLE_USER";
        /// <summary>
        /// The MULTI_USER key word.
        /// </summary>
        public static readonly string SqlKeyWord_MULTI_USER = @"MULTI_USER";
        /// <summary>
        /// The RECONFIGURE key word.
        /// </summary>
        public static readonly string SqlKeyWord_RECONFIGURE = @"RECONFIGURE";
        /// <summary>
        /// The SECRET key word.
        /// </summary>
        public static readonly string SqlKeyWord_SECRET = @"SECRET";
        /// <summary>
        /// The INTO key word.
        /// </summary>
        public static readonly string SqlKeyWord_INTO = @"INTO";
        /// <summary>
        /// The TRANSACTION key word.
        /// </summary>
        public static readonly string SqlKeyWord_TRANSACTION = @"TRANSACTION";
        /// <summary>
        /// The COMMIT key word.
        /// </summary>
        public static readonly string SqlKeyWord_COMMIT = @"COMMIT";
        /// <summary>
        /// The FMTONLY key word.
        /// </summary>
        public static readonly string SqlKeyWord_FMTONLY = @"FMTONLY";
        /// <summary>
        /// The INCLUDE key word.
        /// </summary>
        public static readonly string SqlKeyWord_INCLUDE = @"INCLUDE";
        /// <summary>
        /// The DEFAULT CONSTRAINT key word.
        /// </summary>
        public static readonly string SqlKeyWord_default = @"default";
        /// <summary>
        /// The TABLE key word.
        /// </summary>
        public static readonly string SqlKeyWord_TABLE = @"TABLE";
        /// <summary>
        /// The VIEW key word.
        /// </summary>
        public static readonly string SqlKeyWord_VIEW = @"VIEW";
        /// <summary>
        /// The COLUMN key word.
        /// </summary>
        public static readonly string SqlKeyWord_COLUMN = @"COLUMN";
        /// <summary>
        /// The CONSTRAINT key word.
        /// </summary>
        public static readonly string SqlKeyWord_CONSTRAINT = @"CONSTRAINT";
        /// <summary>
        /// The INDEX key word.
        /// </summary>
        public static readonly string SqlKeyWord_INDEX = @"INDEX";
        /// <summary>
        /// The KEY key word.
        /// </summary>
        public static readonly string SqlKeyWord_KEY = @"KEY";
        /// <summary>
        /// The PROCEDURE key word.
        /// </summary>
        public static readonly string SqlKeyWord_PROCEDURE = @"PROCEDURE";
        /// <summary>
        /// The FUNCTION key word.
        /// </summary>
        public static readonly string SqlKeyWord_FUNCTION = @"FUNCTION";
        /// <summary>
        /// The TRIGGER key word.
        /// </summary>
        public static readonly string SqlKeyWord_TRIGGER = @"TRIGGER";
        /// <summary>
        /// The RULE key word.
        /// </summary>
        public static readonly string SqlKeyWord_RULE = @"RULE";
        /// <summary>
        /// The key word DEFAULT.
        /// </summary>
        public static readonly string SqlKeyWord_DEFAULT = @"DEFAULT";
        /// <summary>
        /// The key word SYNONYM.
        /// </summary>
        public static readonly string SqlKeyWord_SYNONYM = @"SYNONYM";
        /// <summary>
        /// The key word USER.
        /// </summary>
        public static readonly string SqlKeyWord_USER = @"USER";
        /// <summary>
        /// The key word SERVER.
        /// </summary>
        public static readonly string SqlKeyWord_SERVER = @"SERVER";
        /// <summary>
        /// The DATABASE key word.
        /// </summary>
        public static readonly string SqlKeyWord_DATABASE = @"DATABASE";
        /// <summary>
        /// The SNAPSHOT key word.
        /// </summary>
        public static readonly string SqlKeyWord_SNAPSHOT = @"SNAPSHOT";
        /// <summary>
        /// The SCHEMA key word.
        /// </summary>
        public static readonly string SqlKeyWord_SCHEMA = @"SCHEMA";
        /// <summary>
        /// The FILEGROUP key word.
        /// </summary>
        public static readonly string SqlKeyWord_FILEGROUP = @"FILEGROUP";
        /// <summary>
        /// The key word TYPE.
        /// </summary>
        public static readonly string SqlKeyWord_TYPE = @"TYPE";
        /// <summary>
        /// The AGGREGATE key word.
        /// </summary>
        public static readonly string SqlKeyWord_AGGREGATE = @"AGGREGATE";
        /// <summary>
        /// The PARAMETER key word.
        /// </summary>
        public static readonly string SqlKeyWord_PARAMETER = @"PARAMETER";
        /// <summary>
        /// The ASSEMBLY key word.
        /// </summary>
        public static readonly string SqlKeyWord_ASSEMBLY = @"ASSEMBLY";
        /// <summary>
        /// The key word XML_SCHEMA_COLLECTION.
        /// </summary>
        public static readonly string SqlKeyWord_XML_SCHEMA_COLLECTION = @"XML SCHEMA COLLECTION";
        /// <summary>
        /// The key word CREDENTIAL.
        /// </summary>
        public static readonly string SqlKeyWord_CREDENTIAL = @"CREDENTIAL";
        /// <summary>
        /// The key word CONTAINMENT.
        /// </summary>
        public static readonly string SqlKeyWord_CONTAINMENT = @"CONTAINMENT";
        /// <summary>
        /// The key word CREATE.
        /// </summary>
        public static readonly string SqlKeyWord_CREATE = EnumActionType.Create.GetScriptString();
        /// <summary>
        /// The key word ALTER.
        /// </summary>
        public static readonly string SqlKeyWord_ALTER = EnumActionType.Alter.GetScriptString();
        /// <summary>
        /// The key word DROP.
        /// </summary>
        public static readonly string SqlKeyWord_DROP = EnumActionType.Drop.GetScriptString();
        /// <summary>
        /// The key word CLUSTERED.
        /// </summary>
        public static readonly string SqlKeyWord_CLUSTERED = EnumIndexType.Clustered.GetScriptString();
        /// <summary>
        /// The key word NONCLUSTERED.
        /// </summary>
        public static readonly string SqlKeyWord_NONCLUSTERED = EnumIndexType.Nonclustered.GetScriptString();
        /// <summary>
        /// The ASC sorting key word.
        /// </summary>
        public static readonly string SqlKeyWord_ASC = EnumColumnsSortingDirection.Ascending.GetScriptString();
        /// <summary>
        /// The DESC sorting key word.
        /// </summary>
        public static readonly string SqlKeyWord_DESC = EnumColumnsSortingDirection.Descending.GetScriptString();
        #endregion

        #region Query format

        /// <summary>
        /// The format of a command that executes a stored procedure with a login parameter.
        /// Format: EXEC {0} @loginame = {1} = Stored procedure name, Login name
        /// </summary>
        public static readonly string EXEC_LOGIN_STRING = @"EXEC {0} @loginame = {1}";
        /// <summary>
        /// The format of the USE database command. {0} = Object Name
        /// </summary>
        public static readonly string USE_DB = @"USE {0};";

        /// <summary>
        /// The SET ANSI NULLS command.
        /// </summary>
        public static readonly string SET_ANSI_NULLS = @"SET ANSI_NULLS";
        /// <summary>
        /// The SET ANSI NULLS ON command.
        /// </summary>
        public static readonly string SET_ANSI_NULLS_ON = SET_ANSI_NULLS
            + SqlDelimiter_Blank
            + SqlKeyWord_ON;
        /// <summary>
        /// The SET ANSI NULLS OFF command.
        /// </summary>
        public static readonly string SET_ANSI_NULLS_OFF = SET_ANSI_NULLS
            + SqlDelimiter_Blank
            + SqlKeyWord_OFF;

        /// <summary>
        /// The SET QUOTED_IDENTIFIER command.
        /// </summary>
        public static readonly string SET_QUOTED_IDENTIFIER = @"SET QUOTED_IDENTIFIER";
        /// <summary>
        /// The SET QUOTED_IDENTIFIER ON command.
        /// </summary>
        public static readonly string SET_QUOTED_IDENTIFIER_ON = SET_QUOTED_IDENTIFIER
            + SqlDelimiter_Blank
            + SqlKeyWord_ON;
        /// <summary>
        /// The SET QUOTED_IDENTIFIER OFF command.
        /// </summary>
        public static readonly string SET_QUOTED_IDENTIFIER_OFF = SET_QUOTED_IDENTIFIER
            + SqlDelimiter_Blank
            + SqlKeyWord_OFF;

        /// <summary>
        /// The SET SHOWPLAN_XML command.
        /// </summary>
        public static readonly string SET_SHOWPLAN_XML = @"SET SHOWPLAN_XML";
        /// <summary>
        /// The SET SHOWPLAN_XML ON command.
        /// </summary>
        public static readonly string SET_SHOWPLAN_XML_ON = SET_SHOWPLAN_XML
            + SqlDelimiter_Blank
            + SqlKeyWord_ON;
        /// <summary>
        /// The SET SHOWPLAN_XML OFF command.
        /// </summary>
        public static readonly string SET_SHOWPLAN_XML_OFF = SET_SHOWPLAN_XML
            + SqlDelimiter_Blank
            + SqlKeyWord_OFF;

        /// <summary>
        /// The SET STATISTICS XML command.
        /// </summary>
        public static readonly string SET_STATISTICS_XML = @"SET STATISTICS XML";
        /// <summary>
        /// The SET STATISTICS XML ON command.
        /// </summary>
        public static readonly string SET_STATISTICS_XML_ON = SET_STATISTICS_XML
            + SqlDelimiter_Blank
            + SqlKeyWord_ON;
        /// <summary>
        /// The SET STATISTICS XML OFF command.
        /// </summary>
        public static readonly string SET_STATISTICS_XML_OFF = SET_STATISTICS_XML
            + SqlDelimiter_Blank
            + SqlKeyWord_OFF;
        /// <summary>
        /// The SET STATISTICS XML ON Statement.
        /// </summary>
        public static readonly string SET_STATISTICS_XML_ON_STM = SET_STATISTICS_XML_ON
            + SqlDelimiter_Semicolumn;
        /// <summary>
        /// The SET STATISTICS XML OFF Statement.
        /// </summary>
        public static readonly string SET_STATISTICS_XML_OFF_STM = SET_STATISTICS_XML_OFF
            + SqlDelimiter_Semicolumn;

        /// <summary>
        /// The "SELECT * FROM" string.
        /// </summary>
        public static readonly string SELECT_ASTERISK_FROM = SqlKeyWord_SELECT
            + SqlDelimiter_Blank
            + SqlDelimiter_Asterisk
            + SqlDelimiter_Blank
            + SqlKeyWord_FROM;
        #endregion

        #region SQL Key Word Pairs

        /// <summary>
        /// The ALTER TABLE key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_ALTER_TABLE = SqlKeyWord_ALTER
            + SqlDelimiter_Blank
            + SqlKeyWord_TABLE;
        /// <summary>
        /// The ALTER DATABASE key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_ALTER_DATABASE = SqlKeyWord_ALTER
            + SqlDelimiter_Blank
            + SqlKeyWord_DATABASE;
        /// <summary>
        /// The RETURNS TABLE key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_RETURNS_TABLE = SqlKeyWord_RETURNS
            + SqlDelimiter_Blank
            + SqlKeyWord_TABLE;
        /// <summary>
        /// The IF EXISTS key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_IF_EXISTS = SqlKeyWord_IF
            + SqlDelimiter_Blank
            + SqlKeyWord_EXISTS;
        /// <summary>
        /// The IF NOT EXISTS key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_IF_NOT_EXISTS = SqlKeyWord_IF
            + SqlDelimiter_Blank
            + SqlKeyWord_NOT
            + SqlDelimiter_Blank
            + SqlKeyWord_EXISTS;
        /// <summary>
        /// The RECONFIGURE WITH OVERRIDE key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_RECONFIGURE_WITH_OVERRIDE = SqlKeyWord_RECONFIGURE
            + SqlDelimiter_Blank
            + SqlKeyWord_WITH
            + SqlDelimiter_Blank
            + "OVERRIDE";
        /// <summary>
        /// The WITH IDENTITY key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_WITH_IDENTITY = SqlKeyWord_WITH
            + SqlDelimiter_Blank
            + SqlKeyWord_IDENTITY;
        /// <summary>
        /// The NOT NULL key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_NOT_NULL = SqlKeyWord_NOT
            + SqlDelimiter_Blank
            + SqlKeyWord_NULL;
        /// <summary>
        /// The ON NULL INPUT key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_ON_NULL_INPUT = SqlKeyWord_ON
            + SqlDelimiter_Blank
            + SqlKeyWord_NULL
            + " INPUT";
        /// <summary>
        /// The RETURNS NULL ON NULL INPUT key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_RETURNS_NULL_ON_NULL_INPUT = SqlKeyWord_RETURNS
            + SqlDelimiter_Blank
            + SqlKeyWord_NULL
            + SqlDelimiter_Blank
            + SqlKeyWord_ON_NULL_INPUT;
        /// <summary>
        /// The CALLED ON NULL INPUT key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_CALLED_ON_NULL_INPUT = "CALLED "
            + SqlKeyWord_ON_NULL_INPUT;
        /// <summary>
        /// The ALL SERVER key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_ALL_SERVER = "ALL "
            + SqlKeyWord_SERVER;
        /// <summary>
        /// The PRIMARY KEY key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_PRIMARY_KEY = SqlKeyWord_PRIMARY
            + SqlDelimiter_Blank
            + SqlKeyWord_KEY;
        /// <summary>
        /// The INSERT INTO key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_INSERT_INTO = SqlKeyWord_INSERT
            + SqlDelimiter_Blank
            + SqlKeyWord_INTO;
        /// <summary>
        /// The SELECT TOP key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_SELECT_TOP = SqlKeyWord_SELECT
            + SqlDelimiter_Blank
            + "TOP";
        /// <summary>
        /// The FOR REPLICATION key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_FOR_REPLICATION = SqlKeyWord_FOR
            + SqlDelimiter_Blank
            + "REPLICATION";
        /// <summary>
        /// The WITH CHECK OPTION key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_WITH_CHECK_OPTION = SqlKeyWord_WITH
            + SqlDelimiter_Blank
            + SqlKeyWord_CHECK
            + SqlDelimiter_Blank
            + "OPTION";
        /// <summary>
        /// The WITH ROLLBACK IMMEDIATE key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_WITH_ROLLBACK_IMMEDIATE = SqlKeyWord_WITH
            + SqlDelimiter_Blank
            + SqlKeyWord_ROLLBACK
            + SqlDelimiter_Blank
            + SqlKeyWord_IMMEDIATE;
        /// <summary>
        /// The ALTER RESOURCE GOVERNOR RECONFIGURE key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_ALTER_RESOURCE_GOVERNOR_RECONFIGURE = SqlKeyWord_ALTER
            + " RESOURCE GOVERNOR "
            + SqlKeyWord_RECONFIGURE;
        /// <summary>
        /// The BEGIN TRANSACTION key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_BEGIN_TRANSACTION = SqlKeyWord_BEGIN
            + SqlDelimiter_Blank
            + SqlKeyWord_TRANSACTION;
        /// <summary>
        /// The COMMIT TRANSACTION key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_COMMIT_TRANSACTION = SqlKeyWord_COMMIT
            + SqlDelimiter_Blank
            + SqlKeyWord_TRANSACTION;
        /// <summary>
        /// The DATABASE_SNAPSHOT key word pair.
        /// </summary>
        public static readonly string SqlKeyWord_DATABASE_SNAPSHOT = SqlKeyWord_DATABASE
            + UNDERLINE_CHAR
            + SqlKeyWord_SNAPSHOT;
        #endregion

        #region Parameter values

        /// <summary>
        /// The default value for SQL Server product name.
        /// </summary>
        public static readonly string SqlServerProductNameDefault = @"SQL Server";
        #endregion

        #region System column names

        /// <summary>
        /// The name (name) of the name column.
        /// </summary>
        public static readonly string SqlSysColumnName_name = @"name";
        /// <summary>
        /// The name (name) of the object_id column.
        /// </summary>
        public static readonly string SqlSysColumnName_object_id = @"object_id";
        /// <summary>
        /// The name (name) of the id column.
        /// </summary>
        public static readonly string SqlSysColumnName_id = @"id";
        /// <summary>
        /// The name (name) of the type type.
        /// </summary>
        public static readonly string SqlSysColumnName_type = @"type";
        /// <summary>
        /// The name (name) of the parent_class_desc column.
        /// </summary>
        public static readonly string SqlSysColumnName_parent_class_desc = @"parent_class_desc";
        /// <summary>
        /// The name (name) of the run_value column.
        /// </summary>
        public static readonly string SqlSysColumnName_run_value = @"run_value";
        /// <summary>
        /// The name (name) of the Microsoft SQL Server 2005 XML Showplan schema.
        /// </summary>
        public static readonly string SqlSysColumnName_Microsoft_SQL_Server_2005_XML_Showplan = @"Microsoft SQL Server 2005 XML Showplan";
        #endregion

        #region System parameter names

        /// <summary>
        /// The name (name) of the IsView parameter name.
        /// </summary>
        public static readonly string SqlSysParameterName_IsView = @"IsView";
        #endregion

        #region Tree DataTable column names

        /// <summary>
        /// The name (name) of the Name DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Name = Toad.SqlServer.Common.ConstantStrings.SqlTrlColumnName_Name;
        /// <summary>
        /// The name (name) of the Alias DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Alias = @"Alias";
        /// <summary>
        /// The name (name) of the Owner DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Owner = @"Owner";
        /// <summary>
        /// The name (name) of the Schema DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Schema = @"Schema";
        /// <summary>
        /// The name (name) of the Id DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Id = Toad.SqlServer.Common.ConstantStrings.SqlTrlColumnName_Id;
        /// <summary>
        /// The name (name) of the Parentid DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ParentId = Toad.SqlServer.Common.ConstantStrings.SqlTrlColumnName_ParentId;
        /// <summary>
        /// The name (name) of the Description DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Description = Toad.SqlServer.Common.ConstantStrings.SqlTrlColumnName_Description;
        /// <summary>
        /// The name (name) of the RowNumber DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_RowNumber = @"RowNumber";
        /// <summary>
        /// The name (name) of the SystemProcess DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_SystemProcess = @"SystemProcess";
        /// <summary>
        /// The name (name) of the ProcessID DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ProcessID = @"ProcessID";
        /// <summary>
        /// The name (name) of the ProcessIDInt32 DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ProcessIDInt32 = @"ProcessIDInt32";
        /// <summary>
        /// The name (name) of the ApplicationName DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ApplicationName = @"ApplicationName";
        /// <summary>
        /// The name (name) of the LockType DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_LockType = @"LockType";
        /// <summary>
        /// The name (name) of the Object DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Object = @"Object";
        /// <summary>
        /// The name (name) of the Mode DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Mode = @"Mode";
        /// <summary>
        /// The name (name) of the Login DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Login = @"Login";
        /// <summary>
        /// The name (name) of the Host DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Host = @"Host";
        /// <summary>
        /// The name (name) of the Status DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Status = @"Status";
        /// <summary>
        /// The name (name) of the StatusEnum DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_StatusEnum = @"StatusEnum";
        /// <summary>
        /// The name (name) of the ActiveStatus DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ActiveStatus = @"ActiveStatus";
        /// <summary>
        /// The name (name) of the HeadBlocker DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_HeadBlocker = @"HeadBlocker";
        /// <summary>
        /// The name (name) of the Blocking DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Blocking = @"Blocking";
        /// <summary>
        /// The name (name) of the BlockingStatusEnum DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_BlockingStatusEnum = @"BlockingStatusEnum";
        /// <summary>
        /// The name (name) of the BlockedByProcessIDString DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_BlockedByProcessIDString = @"BlockedByProcessIDString";
        /// <summary>
        /// The name (name) of the BlockedByEnum DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_BlockedByEnum = @"BlockedByEnum";
        /// <summary>
        /// The name (name) of the Index DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Index = @"Index";
        /// <summary>
        /// The name (name) of the Resource DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Resource = @"Resource";
        /// <summary>
        /// The name (name) of the PhysicalIOMb DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_PhysicalIOMb = @"PhysicalIOMb";
        /// <summary>
        /// The name (name) of the PhysicalIO DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_PhysicalIO = @"PhysicalIO";
        /// <summary>
        /// The name (name) of the OpenTransactions DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_OpenTransactions = @"OpenTransactions";
        /// <summary>
        /// The name (name) of the MemoryUsageKb DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_MemoryUsageKb = @"MemoryUsageKb";
        /// <summary>
        /// The name (name) of the MemoryUsage DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_MemoryUsage = @"MemoryUsage";
        /// <summary>
        /// The name (name) of the WaitTime DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_WaitTime = @"WaitTime";
        /// <summary>
        /// The name (name) of the CPU DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_CPU = @"CPU";
        /// <summary>
        /// The name (name) of the CPUInt32 DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_CPUInt32 = @"CPUInt32";
        /// <summary>
        /// The name (name) of the HasTrace DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_HasTrace = @"HasTrace";
        /// <summary>
        /// The name (name) of the TraceId DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_TraceId = @"TraceId";
        /// <summary>
        /// The name (name) of the ColumnId DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ColumnId = @"ColumnId";
        /// <summary>
        /// The name (name) of the NodeId DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_NodeId = Toad.SqlServer.Common.ConstantStrings.SqlTrlColumnName_NodeId;
        /// <summary>
        /// The name (name) of the LogicalOperator DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_LogicalOperator = @"LogicalOperator";
        /// <summary>
        /// The name (name) of the ComparisonOperator DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ComparisonOperator = @"ComparisonOperator";
        /// <summary>
        /// The name (name) of the FilterValue DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_FilterValue = @"FilterValue";
        /// <summary>
        /// The name (name) of the ServerName DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_ServerName = Toad.SqlServer.Common.ConstantStrings.SqlTrlColumnName_ServerName;
        /// <summary>
        /// The name (name) of the TableSchema DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_TableSchema = @"TableSchema";
        /// <summary>
        /// The name (name) of the TableName DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_TableName = @"TableName";
        /// <summary>
        /// The name (name) of the TableColumnName DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_TableColumnName = @"TableColumnName";
        /// <summary>
        /// The name (name) of the Enabled DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Enabled = @"Enabled";
        /// <summary>
        /// The name (name) of the Checked DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Checked = @"Checked";
        /// <summary>
        /// The name (name) of the Script DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Script = @"Script";
        /// <summary>
        /// The name (name) of the Other DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Other = @"Other";
        /// <summary>
        /// The name (name) of the CurrentDateTime DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_CurrentDateTime = @"CurrentDateTime";
        /// <summary>
        /// The name (name) of the Privilege DataTable column.
        /// </summary>
        public static readonly string SqlTrlColumnName_Privilege = @"Privilege";
        #endregion

        #region SQL constant values

        /// <summary>
        /// The value of the BIT 0.
        /// </summary>
        public static readonly string SqlConstValue_0 = @"0";
        /// <summary>
        /// The value of the BIT 1.
        /// </summary>
        public static readonly string SqlConstValue_1 = @"1";
        /// <summary>
        /// The string value 4 (system process).
        /// </summary>
        public static readonly string SqlConstValue_4 = @"4";
        #endregion

        #region System identifiers

        #region Functions

        /// <summary>
        /// The name of the system table-valued function that returns trace information from a trace file.
        /// </summary>
        public static readonly string SysName_fn_trace_gettable = @"fn_trace_gettable";
        #endregion

        #region Procedures

        /// <summary>
        /// The name of the sp_executesql system procedure.
        /// </summary>
        public static readonly string SysName_sp_executesql = @"sp_executesql";
        /// <summary>
        /// The name of the sp_addtype system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_addtype = @"sp_addtype";
        /// <summary>
        /// The name of the sp_bindrule system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_bindrule = @"sp_bindrule";
        /// <summary>
        /// The name of the sp_unbindrule system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_unbindrule = @"sp_unbindrule";
        /// <summary>
        /// The name of the sp_bindefault system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_bindefault = @"sp_bindefault";
        /// <summary>
        /// The name of the sp_configure system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_configure = @"sp_configure";
        /// <summary>
        /// The name of the sp_delete_database_backuphistory system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_delete_database_backuphistory = @"sp_delete_database_backuphistory";
        /// <summary>
        /// The name of the sp_set_firewall_rule system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_set_firewall_rule = @"sp_set_firewall_rule";
        /// <summary>
        /// The name of the sp_testlinkedserver system stored procedure.
        /// </summary>
        public static readonly string SysName_sp_testlinkedserver = @"sp_testlinkedserver";
        /// <summary>
        /// The name of the system procedure used to set the status of a trace.
        /// </summary>
        public static readonly string SysName_sp_trace_setstatus = @"sp_trace_setstatus";
        /// <summary>
        /// System procedure used to create a trace.
        /// </summary>
        public static readonly string SysName_sp_trace_create = @"sp_trace_create";
        /// <summary>
        /// System procedure used to setup trace events.
        /// </summary>
        public static readonly string SysName_sp_trace_setevent = @"sp_trace_setevent";
        /// <summary>
        /// System procedure used to setup trace filters.
        /// </summary>
        public static readonly string SysName_sp_trace_setfilter = @"sp_trace_setfilter";
        #endregion

        #region Credentials

        /// <summary>
        /// The name of the xp_cmdshell proxy account.
        /// </summary>
        public static readonly string SysName_credentials_proxy_account = @"##xp_cmdshell_proxy_account##";
        #endregion

        #region Parameters

        /// <summary>
        /// Parameter for the @statement parameter.
        /// </summary>
        public static readonly string SysNameParam_statement = SqlIdentifierStart_Parameter
            + @"statement";
        /// <summary>
        /// Parameter for the @servername parameter.
        /// </summary>
        public static readonly string SysNameParam_servername = SqlIdentifierStart_Parameter
            + @"servername";
        /// <summary>
        /// Parameter for the @typename parameter.
        /// </summary>
        public static readonly string SysNameParam_typename = SqlIdentifierStart_Parameter
            + @"typename";
        /// <summary>
        /// Parameter for the @phystype parameter.
        /// </summary>
        public static readonly string SysNameParam_phystype = SqlIdentifierStart_Parameter
            + @"phystype";
        /// <summary>
        /// Parameter for the @nulltype parameter.
        /// </summary>
        public static readonly string SysNameParam_nulltype = SqlIdentifierStart_Parameter
            + @"nulltype";
        /// <summary>
        /// Parameter for the @owner parameter.
        /// </summary>
        public static readonly string SysNameParam_owner = SqlIdentifierStart_Parameter
            + @"owner";
        /// <summary>
        /// Parameter for the @traceid parameter.
        /// </summary>
        public static readonly string SysNameParam_traceid = SqlIdentifierStart_Parameter
            + @"traceid";
        /// <summary>
        /// Parameter for the @status parameter.
        /// </summary>
        public static readonly string SysNameParam_status = SqlIdentifierStart_Parameter
            + @"status";
        /// <summary>
        /// Parameter for the @configname parameter.
        /// </summary>
        public static readonly string SysNameParam_configname = SqlIdentifierStart_Parameter
            + @"configname";
        /// <summary>
        /// Parameter for the @configvalue parameter.
        /// </summary>
        public static readonly string SysNameParam_configvalue = SqlIdentifierStart_Parameter
            + @"configvalue";
        /// <summary>
        /// Parameter for the @name parameter.
        /// </summary>
        public static readonly string SysNameParam_name = SqlIdentifierStart_Parameter
            + @"name";
        /// <summary>
        /// Parameter for the @start_ip_address parameter.
        /// </summary>
        public static readonly string SysNameParam_start_ip_address = SqlIdentifierStart_Parameter
            + @"start_ip_address";
        /// <summary>
        /// Parameter for the @end_ip_address parameter.
        /// </summary>
        public static readonly string SysNameParam_end_ip_address = SqlIdentifierStart_Parameter
            + @"end_ip_address";
        /// <summary>
        /// Parameter for the @options parameter.
        /// </summary>
        public static readonly string SysNameParam_options = SqlIdentifierStart_Parameter
            + @"options";
        /// <summary>
        /// Parameter for the @tracefile parameter.
        /// </summary>
        public static readonly string SysNameParam_tracefile = SqlIdentifierStart_Parameter
            + @"tracefile";
        /// <summary>
        /// Parameter for the @eventid parameter.
        /// </summary>
        public static readonly string SysNameParam_eventid = SqlIdentifierStart_Parameter
            + @"eventid";
        /// <summary>
        /// Parameter for the @columnid parameter.
        /// </summary>
        public static readonly string SysNameParam_columnid = SqlIdentifierStart_Parameter
            + @"columnid";
        /// <summary>
        /// Parameter for the @on parameter.
        /// </summary>
        public static readonly string SysNameParam_on = SqlIdentifierStart_Parameter
            + @"on";
        /// <summary>
        /// Parameter for the @logical_operator parameter.
        /// </summary>
        public static readonly string SysNameParam_logical_operator = SqlIdentifierStart_Parameter
            + @"logical_operator";
        /// <summary>
        /// Parameter for the @comparison_operator parameter.
        /// </summary>
        public static readonly string SysNameParam_comparison_operator = SqlIdentifierStart_Parameter
            + @"comparison_operator";
        /// <summary>
        /// Parameter for the @value parameter.
        /// </summary>
        public static readonly string SysNameParam_value = SqlIdentifierStart_Parameter
            + @"value";
        /// <summary>
        /// Parameter for the @maxfilesize parameter.
        /// </summary>
        public static readonly string SysNameParam_maxfilesize = SqlIdentifierStart_Parameter
            + @"maxfilesize";
        /// <summary>
        /// Parameter for the @stoptime parameter.
        /// </summary>
        public static readonly string SysNameParam_stoptime = SqlIdentifierStart_Parameter
            + @"stoptime";
        #endregion
        #endregion

        #region Formatting

        #region Date and time

        /// <summary>
        /// The format of the short Universal date and time.
        /// </summary>
        public static readonly string DataFormat_UniversalTimeShort = @"yyyy-MM-dd HH:mm:ss";
        #endregion
        #endregion
        #endregion

        #region Internal Only Strings

        #region Startup

        #region ActionId

        /// <summary>
        /// The identifier of the CreateSnapshot ActionId parameter value.
        /// </summary>
        public static readonly string ActionId_CreateSnapshot = @"CreateSnapshot";
        #endregion
        #endregion

        #region SQL system identifiers and names

        #region System types

        #region Physical Types

        /// <summary>
        /// The physical name (sysname) of the [int] physical type (system type).
        /// </summary>
        public static readonly string SqlSysTypeName_int = @"int";
        #endregion

        #region Object Types

        /// <summary>
        /// The object type identifier ([PC]) for a Assembly (CLR) stored procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_PC = @"PC";
        /// <summary>
        /// The object type identifier ('PC') for a Assembly (CLR) stored procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_PC_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_PC);
        /// <summary>
        /// The object type identifier ([P]) for a SQL stored procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_P = @"P";
        /// <summary>
        /// The object type identifier ('P') for a SQL stored procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_P_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_P);
        /// <summary>
        /// The object type identifier ([RF]) for a replication-filter-procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_RF = @"RF";
        /// <summary>
        /// The object type identifier ('RF') for a replication-filter-procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_RF_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_RF);
        /// <summary>
        /// The object type identifier ([FN]) for a SQL scalar-function.
        /// </summary>
        public static readonly string SqlSysTypeName_FN = @"FN";
        /// <summary>
        /// The object type identifier ('FN') for a SQL scalar-function.
        /// </summary>
        public static readonly string SqlSysTypeName_FN_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_FN);
        /// <summary>
        /// The object type identifier ([IF]) for a SQL inline-table-valued function.
        /// </summary>
        public static readonly string SqlSysTypeName_IF = @"IF";
        /// <summary>
        /// The object type identifier ('IF') for a SQL inline-table-valued function.
        /// </summary>
        public static readonly string SqlSysTypeName_IF_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_IF);
        /// <summary>
        /// The object type identifier ([TF]) for a SQL table-valued-function.
        /// </summary>
        public static readonly string SqlSysTypeName_TF = @"TF";
        /// <summary>
        /// The object type identifier ('TF') for a SQL table-valued-function.
        /// </summary>
        public static readonly string SqlSysTypeName_TF_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_TF);
        /// <summary>
        /// The object type identifier ([FT]) for an Assembly (CLR) table-valued function.
        /// </summary>
        public static readonly string SqlSysTypeName_FT = @"FT";
        /// <summary>
        /// The object type identifier ('FT') for an Assembly (CLR) table-valued function.
        /// </summary>
        public static readonly string SqlSysTypeName_FT_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_FT);
        /// <summary>
        /// The object type identifier ([FS]) for an Assembly (CLR) scalar-function.
        /// </summary>
        public static readonly string SqlSysTypeName_FS = @"FS";
        /// <summary>
        /// The object type identifier ('FS') for an Assembly (CLR) scalar-function.
        /// </summary>
        public static readonly string SqlSysTypeName_FS_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_FS);
        /// <summary>
        /// The object type identifier ([AF]) for an Assembly (CLR) aggregate-function.
        /// </summary>
        public static readonly string SqlSysTypeName_AF = @"AF";
        /// <summary>
        /// The object type identifier ('AF') for an Assembly (CLR) aggregate-function.
        /// </summary>
        public static readonly string SqlSysTypeName_AF_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_AF);
        /// <summary>
        /// The object type identifier ([U]) for a user table.
        /// </summary>
        public static readonly string SqlSysTypeName_U = @"U";
        /// <summary>
        /// The object type identifier ('U') for a user table.
        /// </summary>
        public static readonly string SqlSysTypeName_U_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_U);
        /// <summary>
        /// The object type identifier ([S]) for a system table.
        /// </summary>
        public static readonly string SqlSysTypeName_S = @"S";
        /// <summary>
        /// The object type identifier ('S') for a system table.
        /// </summary>
        public static readonly string SqlSysTypeName_S_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_S);
        /// <summary>
        /// The object type identifier ([X]) for an extended stored procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_X = @"X";
        /// <summary>
        /// The object type identifier ('X') for an extended stored procedure.
        /// </summary>
        public static readonly string SqlSysTypeName_X_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_X);
        /// <summary>
        /// The object type identifier ([V]) for a view.
        /// </summary>
        public static readonly string SqlSysTypeName_V = @"V";
        /// <summary>
        /// The object type identifier ('V') for a view.
        /// </summary>
        public static readonly string SqlSysTypeName_V_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_V);
        /// <summary>
        /// The object type identifier ([TR]) for a trigger (SQL).
        /// </summary>
        public static readonly string SqlSysTypeName_TR = @"TR";
        /// <summary>
        /// The object type identifier ('TR') for a trigger (SQL).
        /// </summary>
        public static readonly string SqlSysTypeName_TR_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_TR);
        /// <summary>
        /// The object type identifier ([D]) for a default constraint.
        /// </summary>
        public static readonly string SqlSysTypeName_D = @"D";
        /// <summary>
        /// The object type identifier ('D') for a default constraint.
        /// </summary>
        public static readonly string SqlSysTypeName_D_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_D);
        /// <summary>
        /// The object type identifier ([R]) for a sql rule.
        /// </summary>
        public static readonly string SqlSysTypeName_R = @"R";
        /// <summary>
        /// The object type identifier ('R') for a sql rule.
        /// </summary>
        public static readonly string SqlSysTypeName_R_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_R);
        /// <summary>
        /// The object type identifier ([SN]) for a synonym.
        /// </summary>
        public static readonly string SqlSysTypeName_SN = @"SN";
        /// <summary>
        /// The object type identifier ('SN') for a synonym.
        /// </summary>
        public static readonly string SqlSysTypeName_SN_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_SN);
        /// <summary>
        /// The object type identifier ([PK]) for a primary key (type is K).
        /// </summary>
        public static readonly string SqlSysTypeName_PK = @"PK";
        /// <summary>
        /// The object type identifier ('PK') for a primary key (type is K).
        /// </summary>
        public static readonly string SqlSysTypeName_PK_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_PK);
        /// <summary>
        /// The object type identifier ([UQ]) for a unique constraint (type is K).
        /// </summary>
        public static readonly string SqlSysTypeName_UQ = @"UQ";
        /// <summary>
        /// The object type identifier ('UQ') for a unique constraint (type is K).
        /// </summary>
        public static readonly string SqlSysTypeName_UQ_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_UQ);
        /// <summary>
        /// The object type identifier ([C]) for a check constraint.
        /// </summary>
        public static readonly string SqlSysTypeName_C = @"C";
        /// <summary>
        /// The object type identifier ('C') for a check constraint.
        /// </summary>
        public static readonly string SqlSysTypeName_C_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_C);
        /// <summary>
        /// The object type identifier ([F]) for a foreign key constraint.
        /// </summary>
        public static readonly string SqlSysTypeName_F = @"F";
        /// <summary>
        /// The object type identifier ('F') for a foreign key constraint.
        /// </summary>
        public static readonly string SqlSysTypeName_F_Str = DoeUtils.EncloseInScriptString(SqlSysTypeName_F);
        #endregion

        #region SQL Server versions

        /// <summary>
        /// The product version of the MS SQL Server 2000.
        /// </summary>
        public static readonly string SqlServer2000MinVersion = @"8.0";
        #endregion
        #endregion

        #region Numeric SQL constants

        #region Bit

        /// <summary>
        /// The int value of bit for SQL false.
        /// </summary>
        public static readonly int SqlConstBit_False = 0;
        /// <summary>
        /// The int value of bit for SQL true.
        /// </summary>
        public static readonly int SqlConstBit_True = 1;
        #endregion
        #endregion
        #endregion
        #endregion

        #region Registry Key and Value Name Constants

        #region Registry Keys

        /// <summary>
        /// The HKEY_LOCAL_MACHINE registry key.
        /// </summary>
        public static readonly string RegKeyLM = @"HKEY_LOCAL_MACHINE";
        /// <summary>
        /// The HKEY_LOCAL_MACHINE\SOFTWARE registry key.
        /// </summary>
        public static readonly string RegKeyLM_Software = RegKeyLM
            + SqlDelimiter_Backslash
            + @"SOFTWARE";
        /// <summary>
        /// The HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft registry key.
        /// </summary>
        public static readonly string RegKeyLM_Software_Microsoft = RegKeyLM_Software
            + SqlDelimiter_Backslash
            + @"Microsoft";
        /// <summary>
        /// The HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server registry key.
        /// </summary>
        public static readonly string RegKeyLM_SSRoot = RegKeyLM_Software_Microsoft
            + SqlDelimiter_Backslash
            + @"Microsoft SQL Server";
        /// <summary>
        /// The Tools registry sub-key.
        /// </summary>
        public static readonly string RegSubkeyLM_Tools = @"Tools";
        /// <summary>
        /// The ClientSetup registry sub-key.
        /// </summary>
        public static readonly string RegSubkeyLM_ClientSetup = RegSubkeyLM_Tools
            + SqlDelimiter_Backslash
            + @"ClientSetup";
        #endregion

        #region Registry Values

        /// <summary>
        /// The Path registry value.
        /// </summary>
        public static readonly string RegValue_Path = @"Path";
        #endregion
        #endregion

        #region External File Names

        /// <summary>
        /// SQL Profiler executable file name.
        /// </summary>
        public static readonly string FileName_SQLProfiler = @"Profiler.exe";
        /// <summary>
        /// SQL Profiler executable file name (version 90).
        /// </summary>
        public static readonly string FileName_SQLProfiler90 = @"Profiler90.exe";
        #endregion
    }
}
