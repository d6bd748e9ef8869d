using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraBars;
using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    /// <summary>
    /// Helpers shared by the object editors: quoting of names and literals for scripts, readers of
    /// result fields, conversions, name comparisons, property-wise comparison and copying, and the
    /// checks behind the editors' idle handlers.
    /// <p>This class must not read ConstStrings in its static initialisation: ConstStrings builds
    /// several of its fields through this class.</p>
    /// </summary>
    public static class DoeUtils
    {
        #region Constants

        /// <summary>
        /// The body shown for an object whose text is encrypted on the server.
        /// </summary>
        public static readonly string EncryptedTextString = "/****** The text of this object is encrypted. ******/";

        /// <summary>
        /// The lowest message number an alert can name.
        /// </summary>
        public const int MinMsgNumber = 1;

        /// <summary>
        /// User-defined messages are numbered from 50001 upward (sp_addmessage).
        /// </summary>
        public const int MinUserMsgNum = 50001;

        /// <summary>
        /// The highest number sp_addmessage accepts.
        /// </summary>
        public const int MaxUserMsgNum = int.MaxValue;

        /// <summary>
        /// The highest value sp_configure accepts for 'max degree of parallelism'.
        /// </summary>
        public const int MaxProcessQuantity = 32767;

        private const string PasswordRandomChars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789!#$%*+-=?@";

        #endregion

        #region Quoting

        /// <summary>
        /// Doubles the single quotes of a text so it can go between quotes in a script.
        /// </summary>
        public static string DuplicateQuotas(this string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }

        /// <summary>
        /// A Unicode string literal: O'k gives N'O''k'. A null text gives NULL.
        /// </summary>
        public static string EncloseInScriptString(this string text)
        {
            return text == null ? "NULL" : "N'" + DuplicateQuotas(text) + "'";
        }

        /// <summary>
        /// A string literal without the N prefix: O'k gives 'O''k'. A null text gives NULL.
        /// </summary>
        public static string EncloseInScriptStringWithoutN(this string text)
        {
            return text == null ? "NULL" : "'" + DuplicateQuotas(text) + "'";
        }

        /// <summary>
        /// The default value of a column or parameter as the script needs it: an expression the
        /// server accepts as it is stays as written; otherwise the text is made a literal, a
        /// Unicode one for the Unicode types.
        /// </summary>
        public static string EncloseInScriptStringSmart(string text, IConnection connection, string databaseName, EnumDataTypeStandard dataTypeStandard)
        {
            if (text == null)
                return null;
            string trimmed = text.Trim();
            if (trimmed.Length == 0)
                return text;
            if (IsQuotedLiteral(trimmed))
                return text;
            if (connection != null && CheckExpression(connection, databaseName, trimmed))
                return text;
            bool unicode = dataTypeStandard.ToString().StartsWith("N", StringComparison.OrdinalIgnoreCase) ||
                dataTypeStandard.ToString().IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0 ||
                dataTypeStandard.ToString().IndexOf("sql_variant", StringComparison.OrdinalIgnoreCase) >= 0;
            return unicode ? EncloseInScriptString(text) : EncloseInScriptStringWithoutN(text);
        }

        private static bool IsQuotedLiteral(string text)
        {
            if (text.StartsWith("N'", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(1);
            return text.Length >= 2 && text[0] == '\'' && text[text.Length - 1] == '\'';
        }

        /// <summary>
        /// Each name in square brackets, with its closing brackets doubled, joined with dots:
        /// ("dbo", "a]b") gives [dbo].[a]]b]. Leading and trailing null or empty parts are left out;
        /// an empty part inside the name stays empty (db..object).
        /// </summary>
        public static string EncloseInSquareBrackets(params string[] names)
        {
            if (names == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            bool started = false;
            int last = Array.FindLastIndex(names, n => !string.IsNullOrEmpty(n));
            foreach (string name in names.Take(last + 1))
            {
                if (!started && string.IsNullOrEmpty(name))
                    continue;
                if (started)
                    sb.Append('.');
                started = true;
                if (!string.IsNullOrEmpty(name))
                    sb.Append('[').Append(name.Replace("]", "]]")).Append(']');
            }
            return sb.ToString();
        }

        /// <summary>
        /// The names joined with dots, as they are: ("master", "dbo") gives master.dbo. Null or
        /// empty parts are left out.
        /// </summary>
        public static string CompoundName(params string[] names)
        {
            if (names == null)
                return string.Empty;
            return string.Join(".", names.Where(name => !string.IsNullOrEmpty(name)).ToArray());
        }

        /// <summary>
        /// A bracketed name as a Unicode literal, the form system procedures take names in:
        /// ("dbo", "r") gives N'[dbo].[r]'.
        /// </summary>
        public static string NBr(params string[] names)
        {
            return EncloseInScriptString(EncloseInSquareBrackets(names));
        }

        /// <summary>
        /// As NBr(owner, name), with the owner left out unless the script is schema-qualified.
        /// </summary>
        public static string NBr(string owner, string name, bool schemaQualify)
        {
            return schemaQualify ? NBr(owner, name) : NBr(name);
        }

        /// <summary>
        /// As NBr(owner, table, column), with the owner left out unless the script is
        /// schema-qualified.
        /// </summary>
        public static string NBr(string owner, string table, string column, bool schemaQualify)
        {
            return schemaQualify ? NBr(owner, table, column) : NBr(table, column);
        }

        /// <summary>
        /// [schema].[object].
        /// </summary>
        public static string Schema_Object(string schemaName, string objectName)
        {
            return EncloseInSquareBrackets(schemaName, objectName);
        }

        /// <summary>
        /// [schema].[object], or [object] when the script is not schema-qualified.
        /// </summary>
        public static string Schema_Object(string schemaName, string objectName, bool schemaQualify)
        {
            return schemaQualify ? EncloseInSquareBrackets(schemaName, objectName) : EncloseInSquareBrackets(objectName);
        }

        /// <summary>
        /// The three-part name [schema].[table].[column] that sp_rename takes for a column.
        /// </summary>
        public static string Db_Schema_Object(string schemaName, string objectName, string childName)
        {
            return EncloseInSquareBrackets(schemaName, objectName, childName);
        }

        /// <summary>
        /// [owner].[object], with the owner only when the options ask for schema-qualified names.
        /// </summary>
        public static string OwnerDotObjectName(string owner, string objectName, ScriptOptions scriptOptions)
        {
            bool schemaQualify = scriptOptions == null || scriptOptions.SchemaQualifyEnabled;
            return Schema_Object(owner, objectName, schemaQualify);
        }

        /// <summary>
        /// A password for a script: the literal when the options show passwords openly, the fixed
        /// placeholder otherwise.
        /// </summary>
        public static string PasswordToScriptString(string password, ScriptOptions scriptOptions)
        {
            if (scriptOptions != null && scriptOptions.ShowPasswordOpenly)
                return EncloseInScriptString(password ?? string.Empty);
            return ConstStrings.PWD_FOR_SCRIPT;
        }

        /// <summary>
        /// An integer as the script writes it, without separators.
        /// </summary>
        public static string IntToScriptString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A parameter name as the catalog stores it, with its leading @.
        /// </summary>
        public static string ConvertToParameterNameString(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            name = name.Trim();
            return name.StartsWith("@") ? name : "@" + name;
        }

        /// <summary>
        /// Drops from a parameter name the characters a parameter name can't hold (blanks,
        /// brackets, quotes, dots, commas, semicolons and operators). A leading @ is kept.
        /// </summary>
        public static string RemoveForbiddenCharactersFromParameter(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            StringBuilder sb = new StringBuilder(name.Length);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || (c == '@' && sb.Length == 0) || (c == '@' && sb.ToString() == "@"))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes the -- and /* */ comments of a SQL text; quoted strings and bracketed names are
        /// kept as they are.
        /// </summary>
        public static string RemoveSQLServerComments(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;
            StringBuilder sb = new StringBuilder(sql.Length);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    int j = i + 1;
                    while (j < sql.Length)
                    {
                        if (sql[j] == close)
                        {
                            if (j + 1 < sql.Length && sql[j + 1] == close)
                            {
                                j += 2;
                                continue;
                            }
                            break;
                        }
                        j++;
                    }
                    int end = Math.Min(j, sql.Length - 1);
                    sb.Append(sql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\r' && sql[i] != '\n')
                        i++;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    // Block comments nest in T-SQL.
                    int depth = 0;
                    while (i < sql.Length)
                    {
                        if (sql[i] == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                        {
                            depth++;
                            i += 2;
                        }
                        else if (sql[i] == '*' && i + 1 < sql.Length && sql[i + 1] == '/')
                        {
                            depth--;
                            i += 2;
                            if (depth == 0)
                                break;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Script building

        /// <summary>
        /// Appends the text followed by one blank, so keywords and names can be chained:
        /// sb.AppendBlank("ALTER TABLE").AppendBlank("[t]") gives "ALTER TABLE [t] ".
        /// </summary>
        public static StringBuilder AppendBlank(this StringBuilder sb, string text)
        {
            return sb.Append(text).Append(' ');
        }

        /// <summary>
        /// Appends one parameter of a procedure call, with a comma before it when the builder
        /// already holds one.
        /// </summary>
        public static void AppendToSBuilder(this StringBuilder sb, string text)
        {
            if (sb == null || string.IsNullOrEmpty(text))
                return;
            if (sb.Length > 0)
                sb.Append(", ");
            sb.Append(text);
        }

        /// <summary>
        /// Ends the current line of a parameter list with a comma and a new line, unless it
        /// already ends with a comma.
        /// </summary>
        public static void AddCommaAndNewLineIfNotAdded(StringBuilder sb)
        {
            if (sb == null)
                return;
            string text = sb.ToString().TrimEnd();
            if (text.Length == 0)
                return;
            if (!text.EndsWith(","))
            {
                sb.Length = text.Length;
                sb.Append(",");
            }
            string current = sb.ToString();
            if (!current.EndsWith(Environment.NewLine))
            {
                sb.Length = current.TrimEnd(' ', '\t').Length;
                sb.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// The items' texts joined with the delimiter.
        /// </summary>
        public static string StringConcatWDelimiter(string delimiter, IList items)
        {
            if (items == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (object item in items)
            {
                if (sb.Length > 0)
                    sb.Append(delimiter);
                sb.Append(item == null ? string.Empty : item.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// The items' texts joined with ", ".
        /// </summary>
        public static string ArrayListToString(IList items)
        {
            return StringConcatWDelimiter(", ", items);
        }

        /// <summary>
        /// The text without its tail when it ends with it.
        /// </summary>
        public static string CutTailIfEqual(string text, string tail)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(tail))
                return text;
            return text.EndsWith(tail, StringComparison.Ordinal) ? text.Substring(0, text.Length - tail.Length) : text;
        }

        /// <summary>
        /// The last length characters of the text.
        /// </summary>
        public static string GetStringTail(string text, int length)
        {
            if (text == null || length >= text.Length)
                return text;
            return length <= 0 ? string.Empty : text.Substring(text.Length - length);
        }

        /// <summary>
        /// A size in bytes as text with its unit: 1536 gives "1.5 KB".
        /// </summary>
        public static string IntToStringWithKB_MB_GB(double bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024d && unit < units.Length - 1)
            {
                value /= 1024d;
                unit++;
            }
            return string.Format(CultureInfo.CurrentCulture, unit == 0 ? "{0:0} {1}" : "{0:0.##} {1}", value, units[unit]);
        }

        /// <summary>
        /// A random password of the given length, from letters, digits and signs that read
        /// unambiguously.
        /// </summary>
        public static string GeneratePasswordRandom(int length)
        {
            byte[] bytes = new byte[Math.Max(length, 0)];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            StringBuilder sb = new StringBuilder(length);
            foreach (byte b in bytes)
            {
                sb.Append(PasswordRandomChars[b % PasswordRandomChars.Length]);
            }
            return sb.ToString();
        }

        #endregion

        #region Field readers

        private static bool IsNull(object value)
        {
            return value == null || value is DBNull || (value is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable)value).IsNull);
        }

        /// <summary>
        /// The value of a column of a row: a FastRow, a DataRow, a DataRowView or a data record.
        /// A column the row doesn't have reads as DBNull.
        /// </summary>
        private static object GetFieldValue(object row, string column)
        {
            if (row == null || column == null)
                return DBNull.Value;
            FastRow fastRow = row as FastRow;
            if (fastRow != null)
                return fastRow.Table == null || fastRow.Table.Columns.Contains(column) ? fastRow[column] : DBNull.Value;
            DataRow dataRow = row as DataRow;
            if (dataRow != null)
                return dataRow.Table.Columns.Contains(column) ? dataRow[column] : DBNull.Value;
            DataRowView dataRowView = row as DataRowView;
            if (dataRowView != null)
                return dataRowView.Row.Table.Columns.Contains(column) ? dataRowView[column] : DBNull.Value;
            IDataRecord record = row as IDataRecord;
            if (record != null)
            {
                for (int i = 0; i < record.FieldCount; i++)
                {
                    if (string.Equals(record.GetName(i), column, StringComparison.OrdinalIgnoreCase))
                        return record.GetValue(i);
                }
                return DBNull.Value;
            }
            IFastRow iFastRow = row as IFastRow;
            if (iFastRow != null)
                return iFastRow[column];
            throw new ArgumentException("Unsupported row type " + row.GetType().FullName, "row");
        }

        private static object GetFieldValue(object row, int index)
        {
            if (row == null || index < 0)
                return DBNull.Value;
            FastRow fastRow = row as FastRow;
            if (fastRow != null)
                return fastRow[index];
            DataRow dataRow = row as DataRow;
            if (dataRow != null)
                return index < dataRow.Table.Columns.Count ? dataRow[index] : DBNull.Value;
            DataRowView dataRowView = row as DataRowView;
            if (dataRowView != null)
                return dataRowView[index];
            IDataRecord record = row as IDataRecord;
            if (record != null)
                return index < record.FieldCount ? record.GetValue(index) : DBNull.Value;
            IFastRow iFastRow = row as IFastRow;
            if (iFastRow != null)
                return iFastRow[index];
            throw new ArgumentException("Unsupported row type " + row.GetType().FullName, "row");
        }

        /// <summary>
        /// The raw value of a field (DBNull stays DBNull).
        /// </summary>
        public static object ReadField(object row, string column)
        {
            return GetFieldValue(row, column);
        }

        /// <summary>
        /// The value of a field, or the default when it is null.
        /// </summary>
        public static object ReadField(object row, string column, object defaultValue)
        {
            object value = GetFieldValue(row, column);
            return IsNull(value) ? defaultValue : value;
        }

        public static object ReadField(object row, int index, object defaultValue)
        {
            object value = GetFieldValue(row, index);
            return IsNull(value) ? defaultValue : value;
        }

        /// <summary>
        /// A value with DBNull read as null.
        /// </summary>
        public static object GetValue(object value)
        {
            return IsNull(value) ? null : value;
        }

        public static int ReadIntField(object row, string column)
        {
            return ConvertToInt(GetFieldValue(row, column), 0);
        }

        public static int ReadIntField(object row, string column, int defaultValue)
        {
            return ConvertToInt(GetFieldValue(row, column), defaultValue);
        }

        public static int ReadIntField(object row, int index, int defaultValue)
        {
            return ConvertToInt(GetFieldValue(row, index), defaultValue);
        }

        public static int ReadIntField(this FastRow row, int index, int defaultValue)
        {
            return ConvertToInt(GetFieldValue(row, index), defaultValue);
        }

        public static long ReadLongIntField(object value, long defaultValue)
        {
            return ConvertToInt64(value, defaultValue);
        }

        public static decimal ReadDecimalField(object value, decimal defaultValue)
        {
            if (IsNull(value))
                return defaultValue;
            try
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        public static bool ReadBoolField(object value, bool defaultValue)
        {
            if (IsNull(value))
                return defaultValue;
            if (value is bool)
                return (bool)value;
            string text = value as string;
            if (text != null)
            {
                bool b;
                if (bool.TryParse(text.Trim(), out b))
                    return b;
                int n;
                if (int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    return n != 0;
                return defaultValue;
            }
            try
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
        }

        public static bool ReadBoolField(object row, string column, bool defaultValue)
        {
            return ReadBoolField(GetFieldValue(row, column), defaultValue);
        }

        /// <summary>
        /// A flag stored either as bit or as a number, read as a number: true is 1, false 0.
        /// </summary>
        public static int ReadBoolOrIntField(object value, int defaultValue)
        {
            if (IsNull(value))
                return defaultValue;
            if (value is bool)
                return (bool)value ? 1 : 0;
            return ConvertToInt(value, defaultValue);
        }

        public static int ReadBoolOrIntField(object row, string column, int defaultValue)
        {
            return ReadBoolOrIntField(GetFieldValue(row, column), defaultValue);
        }

        public static int ReadBoolOrIntField(object row, int index, int defaultValue)
        {
            return ReadBoolOrIntField(GetFieldValue(row, index), defaultValue);
        }

        /// <summary>
        /// A text field; null when the field is null.
        /// </summary>
        public static string ReadSqlStringField(object row, string column)
        {
            object value = GetFieldValue(row, column);
            return IsNull(value) ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string ReadSqlStringField(object row, int index)
        {
            object value = GetFieldValue(row, index);
            return IsNull(value) ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An int field; 0 when the field is null.
        /// </summary>
        public static int ReadSqlInt32Field(object row, string column)
        {
            return ConvertToInt(GetFieldValue(row, column), 0);
        }

        public static int ReadSqlInt32Field(object row, int index)
        {
            return ConvertToInt(GetFieldValue(row, index), 0);
        }

        /// <summary>
        /// A bit field; false when the field is null.
        /// </summary>
        public static bool ReadSqlBooleanField(object row, string column)
        {
            return ReadBoolField(GetFieldValue(row, column), false);
        }

        public static bool ReadSqlBooleanField(object row, int index)
        {
            return ReadBoolField(GetFieldValue(row, index), false);
        }

        /// <summary>
        /// A tinyint field; 0 when the field is null.
        /// </summary>
        public static int ReadSqlByteField(object row, string column)
        {
            return ConvertToInt(GetFieldValue(row, column), 0);
        }

        /// <summary>
        /// A uniqueidentifier field; Guid.Empty when the field is null.
        /// </summary>
        public static Guid ReadSqlGuidField(object row, string column)
        {
            object value = GetFieldValue(row, column);
            if (IsNull(value))
                return Guid.Empty;
            if (value is Guid)
                return (Guid)value;
            if (value is System.Data.SqlTypes.SqlGuid)
                return ((System.Data.SqlTypes.SqlGuid)value).Value;
            if (value is byte[] && ((byte[])value).Length == 16)
                return new Guid((byte[])value);
            Guid guid;
            return Guid.TryParse(value.ToString(), out guid) ? guid : Guid.Empty;
        }

        /// <summary>
        /// A datetime field; DateTime.MinValue when the field is null.
        /// </summary>
        public static DateTime ReadSqlDateTimeField(object row, string column)
        {
            return ConvertToDateTime(GetFieldValue(row, column), DateTime.MinValue);
        }

        /// <summary>
        /// The first row whose column (by position) holds the value, compared as text ignoring
        /// case; null when none does.
        /// </summary>
        public static FastRow FindRecord(FastTable table, int columnIndex, string value)
        {
            if (table == null || columnIndex < 0 || columnIndex >= table.Columns.Count)
                return null;
            foreach (FastRow row in table.Rows)
            {
                object cell = row[columnIndex];
                if (!IsNull(cell) && string.Equals(cell.ToString(), value, StringComparison.OrdinalIgnoreCase))
                    return row;
            }
            return null;
        }

        /// <summary>
        /// The first row whose column (by name) holds the value; null when none does.
        /// </summary>
        public static FastRow FindRecord(FastTable table, string column, string value)
        {
            if (table == null)
                return null;
            return FindRecord(table, table.Columns.IndexOf(column), value);
        }

        public static FastRow[] CastFastRowsCollectionToFastRowArray(IEnumerable rows)
        {
            if (rows == null)
                return new FastRow[0];
            return rows.Cast<FastRow>().ToArray();
        }

        /// <summary>
        /// Whether the table has a row in one of the states.
        /// </summary>
        public static bool HasRowWState(DataTable table, DataRowState states)
        {
            if (table == null)
                return false;
            foreach (DataRow row in table.Rows)
            {
                if ((row.RowState & states) != 0)
                    return true;
            }
            return false;
        }

        #endregion

        #region Field readers of a FastRow, as extension methods

        public static object ReadField(this FastRow row, string column)
        {
            return ReadField((object)row, column);
        }

        public static object ReadField(this FastRow row, string column, object defaultValue)
        {
            return ReadField((object)row, column, defaultValue);
        }

        public static object ReadField(this FastRow row, int index, object defaultValue)
        {
            return ReadField((object)row, index, defaultValue);
        }

        public static int ReadIntField(this FastRow row, string column, int defaultValue)
        {
            return ReadIntField((object)row, column, defaultValue);
        }

        public static int ReadBoolOrIntField(this FastRow row, string column, int defaultValue)
        {
            return ReadBoolOrIntField((object)row, column, defaultValue);
        }

        public static int ReadBoolOrIntField(this FastRow row, int index, int defaultValue)
        {
            return ReadBoolOrIntField((object)row, index, defaultValue);
        }

        public static string ReadSqlStringField(this FastRow row, string column)
        {
            return ReadSqlStringField((object)row, column);
        }

        public static string ReadSqlStringField(this FastRow row, int index)
        {
            return ReadSqlStringField((object)row, index);
        }

        /// <summary>
        /// A row's int field; int.MinValue when the field is null (an event type without a parent, say).
        /// </summary>
        public static int ReadSqlInt32Field(this FastRow row, string column)
        {
            return ConvertToInt(GetFieldValue(row, column), int.MinValue);
        }

        public static int ReadSqlInt32Field(this FastRow row, int index)
        {
            return ReadSqlInt32Field((object)row, index);
        }

        public static bool ReadSqlBooleanField(this FastRow row, string column)
        {
            return ReadSqlBooleanField((object)row, column);
        }

        public static bool ReadSqlBooleanField(this FastRow row, int index)
        {
            return ReadSqlBooleanField((object)row, index);
        }

        #endregion

        #region Conversions

        /// <summary>
        /// A check box state for a flag: true is Checked, false Unchecked.
        /// </summary>
        public static EnumCheckEditValue ConvertToEnumCheckEditValue(this bool value)
        {
            return value ? EnumCheckEditValue.Checked : EnumCheckEditValue.Unchecked;
        }

        /// <summary>
        /// A set three-state flag for a bool: True or False, never the unset 0.
        /// </summary>
        public static EnumBoolTriplicate ConvertToEnumBoolTriplicate(this bool value)
        {
            return value ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
        }

        /// <summary>
        /// The sort direction a catalog gives as text: "ASC"/"Ascending" and "DESC"/"Descending"
        /// in any case, surrounding blanks ignored; anything else, null included, is Default.
        /// </summary>
        public static EnumColumnsSortingDirection ConvertToEnumColumnsSortingDirection(this string value)
        {
            if (value == null)
                return EnumColumnsSortingDirection.Default;
            string text = value.Trim();
            if (text.Equals("ASC", StringComparison.OrdinalIgnoreCase) || text.Equals("ASCENDING", StringComparison.OrdinalIgnoreCase))
                return EnumColumnsSortingDirection.Ascending;
            if (text.Equals("DESC", StringComparison.OrdinalIgnoreCase) || text.Equals("DESCENDING", StringComparison.OrdinalIgnoreCase))
                return EnumColumnsSortingDirection.Descending;
            return EnumColumnsSortingDirection.Default;
        }

        public static bool ValueIsNull(object value)
        {
            return IsNull(value);
        }

        /// <summary>
        /// True for null, DBNull and a text of blanks.
        /// </summary>
        public static bool IsBlankValue(object value)
        {
            if (IsNull(value))
                return true;
            string text = value as string;
            return text != null && text.Trim().Length == 0;
        }

        /// <summary>
        /// As IsBlankValue; a blank value also gets the message saying it must be given.
        /// </summary>
        public static bool IsBlankValue(object value, ref string message)
        {
            bool blank = IsBlankValue(value);
            if (blank)
                message = Global.GetString(typeof(DoeUtils), "The value cannot be empty.");
            return blank;
        }

        /// <summary>
        /// True for a null text and for a text of blanks only.
        /// </summary>
        public static bool IsBlankOrEmptyString(string text)
        {
            return text == null || text.Trim().Length == 0;
        }

        public static int ConvertToInt(this object value)
        {
            return ConvertToInt(value, 0);
        }

        /// <summary>
        /// A value as int; the default when it is null or isn't a number.
        /// </summary>
        public static int ConvertToInt(this object value, int defaultValue)
        {
            if (IsNull(value))
                return defaultValue;
            if (value is int)
                return (int)value;
            if (value is System.Data.SqlTypes.SqlInt32)
                return ((System.Data.SqlTypes.SqlInt32)value).Value;
            if (value is bool)
                return (bool)value ? 1 : 0;
            string text = value as string;
            if (text != null)
            {
                int n;
                return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : defaultValue;
            }
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        public static long ConvertToInt64(object value, long defaultValue)
        {
            if (IsNull(value))
                return defaultValue;
            string text = value as string;
            if (text != null)
            {
                long n;
                return long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : defaultValue;
            }
            try
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        public static float ConvertToFloat(object value)
        {
            return ConvertToFloat(value, 0f);
        }

        public static float ConvertToFloat(object value, float defaultValue)
        {
            if (IsNull(value))
                return defaultValue;
            if (value is System.Data.SqlTypes.SqlDouble)
                return (float)((System.Data.SqlTypes.SqlDouble)value).Value;
            string text = value as string;
            if (text != null)
            {
                float f;
                return float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
            }
            try
            {
                return Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
        }

        public static DateTime ConvertToDateTime(object value, DateTime defaultValue)
        {
            if (IsNull(value))
                return defaultValue;
            if (value is DateTime)
                return (DateTime)value;
            if (value is DateTimeOffset)
                return ((DateTimeOffset)value).DateTime;
            DateTime dt;
            return DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : defaultValue;
        }

        /// <summary>
        /// The text of a number entered in an editor: blank gives valueIfEmpty, a number within
        /// [min, max] is kept, anything else gives valueIfInvalid.
        /// </summary>
        public static string ValidateInteger(string value, int min, int max, string valueIfEmpty, string valueIfInvalid)
        {
            if (IsBlankOrEmptyString(value))
                return valueIfEmpty;
            long n;
            if (long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out n) && n >= min && n <= max)
                return n.ToString(CultureInfo.InvariantCulture);
            return valueIfInvalid;
        }

        /// <summary>
        /// The value brought into [min, max].
        /// </summary>
        public static int ValidateIntegerSimplify(int value, int min, int max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        /// <summary>
        /// The entered text as a number brought into [min, max]; a text that isn't a number gives
        /// min.
        /// </summary>
        public static int ValidateIntegerSimplify(string value, int min, int max)
        {
            long n;
            if (value == null || !long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out n))
                return min;
            if (n < min)
                return min;
            if (n > max)
                return max;
            return (int)n;
        }

        /// <summary>
        /// The entered text when it is a whole number (of any size, as identity seeds may be),
        /// the default otherwise.
        /// </summary>
        public static string ValidateIntegerSimplify(string value, string defaultValue)
        {
            if (IsBlankOrEmptyString(value))
                return defaultValue;
            decimal n;
            if (decimal.TryParse(value.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.CurrentCulture, out n))
                return n.ToString(CultureInfo.InvariantCulture);
            return defaultValue;
        }

        /// <summary>
        /// The fill factor typed in an editor: a number from 0 to 100 gives that fill factor,
        /// anything else leaves the current one.
        /// </summary>
        public static EnumFillfactor CheckFillfactorString(string value, EnumFillfactor current, EnumActionType actionType)
        {
            if (IsBlankOrEmptyString(value))
                return current;
            int n;
            if (!int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out n))
            {
                foreach (EnumFillfactor item in Enum.GetValues(typeof(EnumFillfactor)))
                {
                    if (string.Equals(GetGlobalizedName(item), value.Trim(), StringComparison.CurrentCultureIgnoreCase))
                        return item;
                }
                return current;
            }
            if (n < 0 || n > 100 || !Enum.IsDefined(typeof(EnumFillfactor), n))
                return current;
            return (EnumFillfactor)n;
        }

        /// <summary>
        /// The display name of an enum value.
        /// </summary>
        public static string GetGlobalizedName(this Enum value)
        {
            return value == null ? string.Empty : value.GlobalizedName();
        }

        /// <summary>
        /// The member of an enum whose Id attribute has the id; null when none has.
        /// </summary>
        public static object GetEnumById(Type enumType, int id)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                IdAttribute attribute = (IdAttribute)Attribute.GetCustomAttribute(field, typeof(IdAttribute));
                if (attribute != null && attribute.Value == id)
                    return field.GetValue(null);
            }
            return null;
        }

        /// <summary>
        /// The major number of a version text such as "9.0".
        /// </summary>
        public static int GetMajorVersion(this string version)
        {
            if (string.IsNullOrEmpty(version))
                return 0;
            int dot = version.IndexOf('.');
            return ConvertToInt(dot < 0 ? version : version.Substring(0, dot), 0);
        }

        public static int GetMajorVersion(DatabaseVersion version)
        {
            return version == null ? 0 : version.Major;
        }

        /// <summary>
        /// The kind of object a type code of sys.objects (sysobjects.xtype) names, or the code of
        /// another securable class that the object permissions query gives.
        /// </summary>
        public static ToadObjectType ConvertStringToToadObjectType(string typeCode)
        {
            switch ((typeCode ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "U":
                case "S":
                case "IT":
                    return ToadObjectType.Table;
                case "V":
                    return ToadObjectType.View;
                case "P":
                case "PC":
                case "RF":
                    return ToadObjectType.StoredProcedure;
                case "X":
                    return ToadObjectType.ExtendedStoredProcedure;
                case "FN":
                case "IF":
                case "TF":
                case "FS":
                case "FT":
                case "AF":
                    return ToadObjectType.Function;
                case "TR":
                case "TA":
                    return ToadObjectType.Trigger;
                case "D":
                    return ToadObjectType.Default;
                case "R":
                    return ToadObjectType.Rule;
                case "SN":
                    return ToadObjectType.Synonym;
                case "SQ":
                    return ToadObjectType.Queue;
                case "SO":
                    return ToadObjectType.Sequence;
                case "TT":
                    return ToadObjectType.TableUDT;
                case "PK":
                case "UQ":
                case "C":
                case "F":
                case "EC":
                    return ToadObjectType.Constraint;
                case "DB":
                    return ToadObjectType.Database;
                case "SCM":
                    return ToadObjectType.Schema;
                case "P_R":
                    return ToadObjectType.DatabaseRole;
                case "P_A":
                    return ToadObjectType.ApplicationRole;
                case "P_S":
                case "P_U":
                    return ToadObjectType.User;
                case "ASM":
                    return ToadObjectType.Assembly;
                case "TYP":
                    return ToadObjectType.UserDefinedType;
                case "XML":
                    return ToadObjectType.XmlSchemaCollection;
                case "FTC":
                    return ToadObjectType.FullTextCatalog;
                case "SYK":
                    return ToadObjectType.SymmetricKey;
                case "CRT":
                    return ToadObjectType.Certificate;
                case "ASK":
                    return ToadObjectType.AsymmetricKey;
                case "MESSAGE_TYPE":
                    return ToadObjectType.MessageType;
                case "SERVICE_CONTRACT":
                    return ToadObjectType.SqlServerSB2005Contract;
                case "SERVICE":
                    return ToadObjectType.Service;
                case "REMOTE_SERVICE_BINDING":
                    return ToadObjectType.RemoteServiceBinding;
                case "ROUTE":
                    return ToadObjectType.Route;
                case "SR":
                    return ToadObjectType.Server;
                case "LG":
                    return ToadObjectType.Login;
                case "SROLE":
                    return ToadObjectType.ServerRole;
                case "E":
                    return ToadObjectType.Endpoint;
                default:
                    return ToadObjectType.Undefined;
            }
        }

        /// <summary>
        /// The type codes of sys.objects (sysobjects.xtype) that hold a kind of object on the
        /// platform; the CLR kinds exist from SQL Server 2005 on.
        /// </summary>
        public static string[] ConvertEnumDBObjectTypeToTypeStrings(ToadObjectType objectType, SSSqlPlatforms ssSqlPlatforms)
        {
            bool clr = ssSqlPlatforms.Is2005OrLater;
            List<string> result = new List<string>();
            switch (objectType)
            {
                case ToadObjectType.Table:
                    result.Add("U");
                    break;
                case ToadObjectType.SystemTable:
                    result.Add("S");
                    break;
                case ToadObjectType.View:
                    result.Add("V");
                    // Aggregate functions are listed with views where the caller asks for it.
                    if (clr)
                        result.Add("AF");
                    break;
                case ToadObjectType.StoredProcedure:
                    result.Add("P");
                    result.Add("RF");
                    if (clr)
                        result.Add("PC");
                    break;
                case ToadObjectType.ExtendedStoredProcedure:
                    result.Add("X");
                    break;
                case ToadObjectType.Function:
                    result.Add("FN");
                    result.Add("IF");
                    result.Add("TF");
                    if (clr)
                    {
                        result.Add("FS");
                        result.Add("FT");
                        result.Add("AF");
                    }
                    break;
                case ToadObjectType.Trigger:
                case ToadObjectType.TableTrigger:
                case ToadObjectType.DmlTrigger:
                    result.Add("TR");
                    if (clr)
                        result.Add("TA");
                    break;
                case ToadObjectType.Default:
                    result.Add("D");
                    break;
                case ToadObjectType.Rule:
                    result.Add("R");
                    break;
                case ToadObjectType.Synonym:
                    result.Add("SN");
                    break;
                case ToadObjectType.Queue:
                    result.Add("SQ");
                    break;
                case ToadObjectType.Sequence:
                    result.Add("SO");
                    break;
                case ToadObjectType.Constraint:
                    result.Add("PK");
                    result.Add("UQ");
                    result.Add("C");
                    result.Add("F");
                    break;
            }
            return result.ToArray();
        }

        /// <summary>
        /// The kind of securable a permission class number (class of sys.database_permissions and
        /// sys.server_permissions) names.
        /// </summary>
        public static ToadObjectType ConvertIntToTypeEnumDBObjectType(int permissionClass)
        {
            switch (permissionClass)
            {
                case 0:
                    return ToadObjectType.Database;
                case 1:
                    return ToadObjectType.Table;
                case 3:
                    return ToadObjectType.Schema;
                case 4:
                    return ToadObjectType.User;
                case 5:
                    return ToadObjectType.Assembly;
                case 6:
                    return ToadObjectType.Type;
                case 10:
                    return ToadObjectType.XMLSchemaCollection;
                case 15:
                    return ToadObjectType.MessageType;
                case 16:
                    return ToadObjectType.SqlServerSB2005Contract;
                case 17:
                    return ToadObjectType.Service;
                case 18:
                    return ToadObjectType.RemoteServiceBinding;
                case 19:
                    return ToadObjectType.Route;
                case 23:
                    return ToadObjectType.FullTextCatalog;
                case 24:
                    return ToadObjectType.SymmetricKey;
                case 25:
                    return ToadObjectType.Certificate;
                case 26:
                    return ToadObjectType.AsymmetricKey;
                case 100:
                    return ToadObjectType.Server;
                case 101:
                    return ToadObjectType.Login;
                case 105:
                    return ToadObjectType.Endpoint;
                default:
                    return ToadObjectType.Undefined;
            }
        }

        #endregion

        #region Name comparisons

        /// <summary>
        /// Compares two SQL Server identifiers the way a case-insensitive server does: ordinal,
        /// ignoring case; surrounding square brackets are not part of the name. Null sorts as an
        /// empty name.
        /// </summary>
        public static int SqlServerNamesCompare(this string name1, string name2)
        {
            return string.Compare(UnbracketName(name1), UnbracketName(name2), StringComparison.OrdinalIgnoreCase);
        }

        private static string UnbracketName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            if (name.Length >= 2 && name[0] == '[' && name[name.Length - 1] == ']')
                return name.Substring(1, name.Length - 2).Replace("]]", "]");
            return name;
        }

        /// <summary>
        /// Ordinal comparison of two texts; a null text counts as empty.
        /// </summary>
        public static int CompareOrdinalStrings(this string text1, string text2, bool ignoreCase)
        {
            return string.Compare(text1 ?? string.Empty, text2 ?? string.Empty, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// As CompareOrdinalStrings, with the carriage returns taken out first, so that texts
        /// differing only in line ends (CR LF against LF) are equal.
        /// </summary>
        public static int CompareOrdinalStringsWithRemoveCarretSymbol(string text1, string text2, bool ignoreCase)
        {
            return CompareOrdinalStrings(text1 == null ? null : text1.Replace("\r", string.Empty),
                text2 == null ? null : text2.Replace("\r", string.Empty), ignoreCase);
        }

        /// <summary>
        /// Object names compared as the server's default collation does, ignoring case.
        /// </summary>
        public static int CompareDBObjectsNames(string name1, string name2)
        {
            return CompareOrdinalStrings(name1, name2, true);
        }

        public static int CompareDBObjectsNames(string name1, string name2, bool ignoreCase)
        {
            return CompareOrdinalStrings(name1, name2, ignoreCase);
        }

        /// <summary>
        /// Object names compared as a collation with the given comparison style does.
        /// </summary>
        public static int CompareDBObjectsNames(string name1, string name2, EnumCollationComparisonStyle style)
        {
            return string.CompareOrdinal(GetDBObjectNameKey(name1, style), GetDBObjectNameKey(name2, style));
        }

        /// <summary>
        /// A key of a name under which the names a collation counts equal are equal: case is
        /// folded when the style ignores case, accents are taken off when it ignores accents,
        /// full-width forms are made half-width and katakana made hiragana likewise.
        /// </summary>
        public static string GetDBObjectNameKey(string name, EnumCollationComparisonStyle style)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            string key = name;
            if ((style & EnumCollationComparisonStyle.IgnoreWidth) != 0)
                key = key.Normalize(NormalizationForm.FormKC);
            if ((style & EnumCollationComparisonStyle.IgnoreAccent) != 0)
            {
                StringBuilder sb = new StringBuilder(key.Length);
                foreach (char c in key.Normalize(NormalizationForm.FormD))
                {
                    if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                        sb.Append(c);
                }
                key = sb.ToString().Normalize(NormalizationForm.FormC);
            }
            if ((style & EnumCollationComparisonStyle.IgnoreKana) != 0)
            {
                StringBuilder sb = new StringBuilder(key.Length);
                foreach (char c in key)
                {
                    // Katakana U+30A1..U+30F6 map onto hiragana U+3041..U+3096.
                    sb.Append(c >= '\u30A1' && c <= '\u30F6' ? (char)(c - 0x60) : c);
                }
                key = sb.ToString();
            }
            if ((style & EnumCollationComparisonStyle.IgnoreCase) != 0)
                key = key.ToUpperInvariant();
            return key;
        }

        public static int CompareDatabaseNames(string name1, string name2)
        {
            return CompareOrdinalStrings(name1, name2, true);
        }

        /// <summary>
        /// Database names compared as a collation with the given comparison style does.
        /// </summary>
        public static int CompareDatabaseNames(string name1, string name2, EnumCollationComparisonStyle style)
        {
            return CompareDBObjectsNames(name1, name2, style);
        }

        /// <summary>
        /// Server names compared ignoring case and surrounding blanks.
        /// </summary>
        public static int CompareServerNames(string name1, string name2)
        {
            return CompareOrdinalStrings(name1 == null ? null : name1.Trim(), name2 == null ? null : name2.Trim(), true);
        }

        /// <summary>
        /// Account names (DOMAIN\user) compared ignoring case, as Windows does.
        /// </summary>
        public static int CompareNetworkAccountNames(string name1, string name2)
        {
            return CompareOrdinalStrings(name1 == null ? null : name1.Trim(), name2 == null ? null : name2.Trim(), true);
        }

        /// <summary>
        /// E-mail addresses (or address lists) compared ignoring case and blanks.
        /// </summary>
        public static int CompareEmails(string email1, string email2)
        {
            return CompareOrdinalStrings(email1 == null ? null : Regex.Replace(email1, @"\s", string.Empty),
                email2 == null ? null : Regex.Replace(email2, @"\s", string.Empty), true);
        }

        public static int CompareServerProductNames(string name1, string name2)
        {
            return CompareOrdinalStrings(name1 == null ? null : name1.Trim(), name2 == null ? null : name2.Trim(), true);
        }

        #endregion

        #region Comparing, copying and cloning by properties

        private static IEnumerable<PropertyInfo> GetComparableProperties(Type type, IList<string> ignoreNames)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 &&
                    (ignoreNames == null || !ignoreNames.Contains(p.Name)));
        }

        private static object ReadProperty(PropertyInfo property, object obj)
        {
            try
            {
                return property.GetValue(obj, null);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        private static bool ValuesEqual(object value1, object value2)
        {
            if (ReferenceEquals(value1, value2))
                return true;
            if (IsNull(value1) || IsNull(value2))
                return IsNull(value1) && IsNull(value2);
            if (value1 is string || !(value1 is IEnumerable) || !(value2 is IEnumerable))
                return value1.Equals(value2);
            DataTable table1 = value1 as DataTable;
            if (table1 != null)
                return Compare(table1, value2 as DataTable) == 0;
            IEnumerator e1 = ((IEnumerable)value1).GetEnumerator();
            IEnumerator e2 = ((IEnumerable)value2).GetEnumerator();
            while (true)
            {
                bool more1 = e1.MoveNext();
                bool more2 = e2.MoveNext();
                if (more1 != more2)
                    return false;
                if (!more1)
                    return true;
                if (!Equals(e1.Current, e2.Current))
                    return false;
            }
        }

        /// <summary>
        /// Whether two objects have equal values in all their public properties, lists compared
        /// item by item.
        /// </summary>
        public static bool EqualsByProperties(object obj1, object obj2)
        {
            return EqualsByProperties(obj1, obj2, null);
        }

        /// <summary>
        /// As EqualsByProperties, leaving out the properties named in ignoreNames.
        /// </summary>
        public static bool EqualsByProperties(object obj1, object obj2, IList<string> ignoreNames)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;
            if (obj1 == null || obj2 == null || obj1.GetType() != obj2.GetType())
                return false;
            foreach (PropertyInfo property in GetComparableProperties(obj1.GetType(), ignoreNames))
            {
                if (!ValuesEqual(ReadProperty(property, obj1), ReadProperty(property, obj2)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// EqualsByProperties for two objects of one type.
        /// </summary>
        public static bool EqualsByProperties<T>(T obj1, T obj2, IList<string> ignoreNames) where T : class
        {
            return EqualsByProperties((object)obj1, (object)obj2, ignoreNames);
        }

        /// <summary>
        /// A hash code made of the public properties' values, consistent with EqualsByProperties.
        /// </summary>
        public static int GetHashCodeByProperties(object obj)
        {
            return GetHashCodeByProperties(obj, null);
        }

        public static int GetHashCodeByProperties(object obj, IList<string> ignoreNames)
        {
            if (obj == null)
                return 0;
            int hash = 17;
            foreach (PropertyInfo property in GetComparableProperties(obj.GetType(), ignoreNames))
            {
                object value = ReadProperty(property, obj);
                int valueHash = 0;
                if (!IsNull(value))
                {
                    if (value is string || !(value is IEnumerable))
                    {
                        valueHash = value.GetHashCode();
                    }
                    else if (!(value is DataTable))
                    {
                        foreach (object item in (IEnumerable)value)
                            valueHash = unchecked(valueHash * 31 + (item == null ? 0 : item.GetHashCode()));
                    }
                }
                hash = unchecked(hash * 31 + valueHash);
            }
            return hash;
        }

        /// <summary>
        /// Copies the values of the properties declared by type (and its bases) that can be
        /// written, from source to target.
        /// </summary>
        public static void CopyProperties(object source, object target, Type type)
        {
            if (source == null || target == null)
                return;
            foreach (PropertyInfo property in (type ?? target.GetType()).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                CopyProperty(property, source, target);
            }
        }

        /// <summary>
        /// Copies the values of the writable public properties from source to target, but those
        /// named in ignoreNames.
        /// </summary>
        public static void CopyProperties(object source, object target, IList<string> ignoreNames)
        {
            if (source == null || target == null)
                return;
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (ignoreNames != null && ignoreNames.Contains(property.Name))
                    continue;
                CopyProperty(property, source, target);
            }
        }

        private static void CopyProperty(PropertyInfo property, object source, object target)
        {
            if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length != 0)
                return;
            if (property.GetSetMethod() == null || !property.DeclaringType.IsInstanceOfType(source))
                return;
            property.SetValue(target, property.GetValue(source, null), null);
        }

        /// <summary>
        /// A new list with copies of the items: cloneable items are cloned, value types copied.
        /// </summary>
        public static TList CloneDeep<TList, TItem>(TList list) where TList : IList<TItem>, new()
        {
            if (list == null)
                return default(TList);
            TList result = new TList();
            foreach (TItem item in list)
            {
                ICloneable cloneable = item as ICloneable;
                result.Add(cloneable != null ? (TItem)cloneable.Clone() : item);
            }
            return result;
        }

        /// <summary>
        /// A new object of the same type with the values of the properties and fields copied;
        /// cloneable values are cloned.
        /// </summary>
        public static T CloneDeepByProperties<T>(T obj) where T : class
        {
            if (obj == null)
                return null;
            T result = (T)Activator.CreateInstance(obj.GetType(), true);
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                object value = field.GetValue(obj);
                ICloneable cloneable = value as ICloneable;
                field.SetValue(result, cloneable != null && !(value is string) ? cloneable.Clone() : value);
            }
            return result;
        }

        /// <summary>
        /// The values of the options' writable properties, so they can be put back later.
        /// </summary>
        public static Hashtable SaveOptions(object options)
        {
            Hashtable repository = new Hashtable();
            if (options == null)
                return repository;
            foreach (PropertyInfo property in options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    repository[property.Name] = property.GetValue(options, null);
            }
            return repository;
        }

        /// <summary>
        /// Puts back the values SaveOptions took.
        /// </summary>
        public static void RestoreOptions(object options, Hashtable repository)
        {
            if (options == null || repository == null)
                return;
            foreach (PropertyInfo property in options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanWrite && property.GetIndexParameters().Length == 0 && repository.ContainsKey(property.Name))
                    property.SetValue(options, repository[property.Name], null);
            }
        }

        /// <summary>
        /// Sorts a list of values in place by the text each shows, ignoring case.
        /// </summary>
        public static void SortArrayList(IList list)
        {
            if (list == null)
                return;
            ArrayList.Adapter(list).Sort(Comparer<object>.Create((x, y) => string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), true, CultureInfo.CurrentCulture)));
        }

        #endregion

        #region Compare

        /// <summary>
        /// Two tables compared: 0 when they have the same columns and rows with equal values, in
        /// the same order; otherwise the sign tells which has fewer.
        /// </summary>
        public static int Compare(DataTable table1, DataTable table2)
        {
            if (ReferenceEquals(table1, table2))
                return 0;
            if (table1 == null)
                return -1;
            if (table2 == null)
                return 1;
            if (table1.Columns.Count != table2.Columns.Count)
                return table1.Columns.Count.CompareTo(table2.Columns.Count);
            if (table1.Rows.Count != table2.Rows.Count)
                return table1.Rows.Count.CompareTo(table2.Rows.Count);
            for (int r = 0; r < table1.Rows.Count; r++)
            {
                DataRow row1 = table1.Rows[r];
                DataRow row2 = table2.Rows[r];
                if (row1.RowState == DataRowState.Deleted || row2.RowState == DataRowState.Deleted)
                {
                    if (row1.RowState != row2.RowState)
                        return row1.RowState == DataRowState.Deleted ? -1 : 1;
                    continue;
                }
                for (int c = 0; c < table1.Columns.Count; c++)
                {
                    int result = Compare(row1[c], row2[c], false);
                    if (result != 0)
                        return result;
                }
            }
            return 0;
        }

        public static int Compare(object value1, object value2)
        {
            return Compare(value1, value2, false);
        }

        /// <summary>
        /// Two values compared: texts ordinally (ignoring case if asked), comparable values by
        /// their order, tables row by row, other objects by their properties (0 when equal).
        /// </summary>
        public static int Compare(object value1, object value2, bool ignoreCase)
        {
            if (IsNull(value1) && IsNull(value2))
                return 0;
            if (IsNull(value1))
                return -1;
            if (IsNull(value2))
                return 1;
            if (value1 is string && value2 is string)
                return CompareOrdinalStrings((string)value1, (string)value2, ignoreCase);
            if (value1 is DataTable && value2 is DataTable)
                return Compare((DataTable)value1, (DataTable)value2);
            if (value1.GetType() == value2.GetType() && value1 is IComparable)
                return ((IComparable)value1).CompareTo(value2);
            if (value1.Equals(value2))
                return 0;
            if (value1.GetType() == value2.GetType() && EqualsByProperties(value1, value2))
                return 0;
            return string.CompareOrdinal(value1.ToString(), value2.ToString()) < 0 ? -1 : 1;
        }

        /// <summary>
        /// Compares two lists. Returns true when they hold the same items (in the same order
        /// unless ignoreOrder). When an item of one is missing from the other, it is returned in
        /// itemFound, with bFoundInFirst telling which list holds it; when only the order differs,
        /// itemFound is the default and bFoundInFirst is true. Null lists count as empty.
        /// </summary>
        public static bool Compare<T>(IList<T> list1, IList<T> list2, bool ignoreOrder, out T itemFound, out bool bFoundInFirst)
        {
            itemFound = default(T);
            bFoundInFirst = true;
            IList<T> first = list1 ?? new List<T>();
            IList<T> second = list2 ?? new List<T>();

            foreach (T item in first)
            {
                if (!second.Contains(item))
                {
                    itemFound = item;
                    bFoundInFirst = true;
                    return false;
                }
            }
            foreach (T item in second)
            {
                if (!first.Contains(item))
                {
                    itemFound = item;
                    bFoundInFirst = false;
                    return false;
                }
            }
            if (first.Count != second.Count)
                return false;
            if (!ignoreOrder)
            {
                for (int i = 0; i < first.Count; i++)
                {
                    if (!Equals(first[i], second[i]))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two dictionaries of lists: true when they have the same keys and, for each
        /// key, lists with the same items (in the same order unless ignoreOrder). On the first
        /// difference the key is returned in keyFound.
        /// </summary>
        public static bool Compare<TKey, TValue>(IDictionary<TKey, List<TValue>> dictionary1, IDictionary<TKey, List<TValue>> dictionary2, bool ignoreOrder, out TKey keyFound)
        {
            keyFound = default(TKey);
            IDictionary<TKey, List<TValue>> first = dictionary1 ?? new Dictionary<TKey, List<TValue>>();
            IDictionary<TKey, List<TValue>> second = dictionary2 ?? new Dictionary<TKey, List<TValue>>();
            foreach (KeyValuePair<TKey, List<TValue>> pair in first)
            {
                List<TValue> other;
                TValue itemFound;
                bool bFoundInFirst;
                if (!second.TryGetValue(pair.Key, out other) || !Compare<TValue>(pair.Value, other, ignoreOrder, out itemFound, out bFoundInFirst))
                {
                    keyFound = pair.Key;
                    return false;
                }
            }
            foreach (TKey key in second.Keys)
            {
                if (!first.ContainsKey(key))
                {
                    keyFound = key;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two dictionaries: true when they have the same keys and valuesEqual holds for
        /// the values of each key. nDiffrValue counts the keys that differ.
        /// </summary>
        public static bool Compare<TKey, TValue>(IDictionary<TKey, TValue> dictionary1, IDictionary<TKey, TValue> dictionary2, Func<TValue, TValue, bool> valuesEqual, out int nDiffrValue)
        {
            nDiffrValue = 0;
            IDictionary<TKey, TValue> first = dictionary1 ?? new Dictionary<TKey, TValue>();
            IDictionary<TKey, TValue> second = dictionary2 ?? new Dictionary<TKey, TValue>();
            foreach (KeyValuePair<TKey, TValue> pair in first)
            {
                TValue other;
                if (!second.TryGetValue(pair.Key, out other) || !valuesEqual(pair.Value, other))
                    nDiffrValue++;
            }
            foreach (TKey key in second.Keys)
            {
                if (!first.ContainsKey(key))
                    nDiffrValue++;
            }
            return nDiffrValue == 0;
        }

        #endregion

        #region Server queries

        /// <summary>
        /// Runs a query with named parameters on a connection of the plug-in's connection and
        /// returns the first value of its first row (null for none or DBNull).
        /// </summary>
        private static object ExecuteScalar(IConnection connection, string sql, params SqlParameter[] parameters)
        {
            IDbConnection dbConnection = connection.Db();
            try
            {
                using (IDbCommand command = dbConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (SqlParameter parameter in parameters)
                    {
                        IDbDataParameter p = command.CreateParameter();
                        p.ParameterName = parameter.ParameterName;
                        p.Value = parameter.Value ?? DBNull.Value;
                        command.Parameters.Add(p);
                    }
                    object value = command.ExecuteScalar();
                    return IsNull(value) ? null : value;
                }
            }
            finally
            {
                connection.Release(dbConnection);
            }
        }

        /// <summary>
        /// Whether the server compiles the text as an expression in the database: it is compiled
        /// with NOEXEC on, so nothing it names is run.
        /// </summary>
        public static bool CheckExpression(IConnection connection, string databaseName, string expression)
        {
            if (connection == null || IsBlankOrEmptyString(expression))
                return false;
            string procedure = string.IsNullOrEmpty(databaseName) ? "sp_executesql" : EncloseInSquareBrackets(databaseName) + "..sp_executesql";
            try
            {
                ExecuteScalar(connection, "EXEC " + procedure + " @statement",
                    new SqlParameter("@statement", "SET NOEXEC ON;" + Environment.NewLine + "SELECT " + expression + Environment.NewLine + ";SET NOEXEC OFF;"));
                return true;
            }
            catch (DbException)
            {
                // SqlException included: the server refused the text.
                return false;
            }
        }

        /// <summary>
        /// The value of a SERVERPROPERTY of the connection's server.
        /// </summary>
        public static object GetServerPropertyValue(IConnection connection, EnumServerPropertySPParameters property)
        {
            string name = property.GetScriptString();
            if (connection == null || string.IsNullOrEmpty(name))
                return null;
            return ExecuteScalar(connection, "SELECT SERVERPROPERTY(@property)", new SqlParameter("@property", name));
        }

        /// <summary>
        /// The name of the computer the connection's server runs on.
        /// </summary>
        public static string GetServerName(IConnection connection)
        {
            object value = GetServerPropertyValue(connection, EnumServerPropertySPParameters.MachineName);
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// The comparison style of the collation of the database a location is in (of the server
        /// when it names no database): binary collations compare exactly, the others as their
        /// name says (_CI, _AI, without _KS, without _WS).
        /// </summary>
        public static EnumCollationComparisonStyle GetDatabaseComparisonStyle(string location, IConnection connection)
        {
            if (connection == null)
                return EnumCollationComparisonStyle.None;
            string databaseName = string.IsNullOrEmpty(location) ? null : new TrlParser(location).Schema;
            return GetDatabaseComparisonStyle(connection, databaseName);
        }

        /// <summary>
        /// The comparison style of the collation of a database (of the server when no database is
        /// named).
        /// </summary>
        public static EnumCollationComparisonStyle GetDatabaseComparisonStyle(IConnection connection, string databaseName)
        {
            if (connection == null)
                return EnumCollationComparisonStyle.None;
            object collation = string.IsNullOrEmpty(databaseName)
                ? ExecuteScalar(connection, "SELECT CONVERT(nvarchar(128), SERVERPROPERTY('Collation'))")
                : ExecuteScalar(connection, "SELECT CONVERT(nvarchar(128), DATABASEPROPERTYEX(@database, 'Collation'))", new SqlParameter("@database", databaseName));
            return GetCollationComparisonStyle(collation == null ? null : collation.ToString());
        }

        /// <summary>
        /// The comparison style of the collation of the database a location is in.
        /// </summary>
        public static EnumCollationComparisonStyle GetDatabaseComparisonStyle(ITrl trl)
        {
            return trl == null ? EnumCollationComparisonStyle.None : GetDatabaseComparisonStyle(trl.Location, trl.Connection);
        }

        private static EnumCollationComparisonStyle GetCollationComparisonStyle(string collation)
        {
            if (string.IsNullOrEmpty(collation))
                return EnumCollationComparisonStyle.None;
            string[] parts = collation.ToUpperInvariant().Split('_');
            if (parts.Contains("BIN") || parts.Contains("BIN2"))
                return EnumCollationComparisonStyle.Default;
            EnumCollationComparisonStyle style = EnumCollationComparisonStyle.Default;
            if (parts.Contains("CI"))
                style |= EnumCollationComparisonStyle.IgnoreCase;
            if (parts.Contains("AI"))
                style |= EnumCollationComparisonStyle.IgnoreAccent;
            if (!parts.Contains("KS"))
                style |= EnumCollationComparisonStyle.IgnoreKana;
            if (!parts.Contains("WS"))
                style |= EnumCollationComparisonStyle.IgnoreWidth;
            return style;
        }

        /// <summary>
        /// Drops the cached schema list of a database, so it is read again.
        /// </summary>
        public static void RefreshSchemaListTrl(IConnection connection, string databaseName)
        {
            SchemaListTrl schemaListTrl = SchemaListTrl.GetSchemaListTrl(connection, databaseName);
            if (schemaListTrl != null)
                schemaListTrl.InvalidateCache();
        }

        /// <summary>
        /// The tables of a database (of one schema when schemaName is given).
        /// </summary>
        public static List<DBObjectIDStruct> LoadTables(IConnection connection, string databaseName, string schemaName)
        {
            List<DBObjectIDStruct> result = new List<DBObjectIDStruct>();
            TableListTrl tableListTrl = TableListTrl.GetTableListTrl(connection, databaseName);
            if (tableListTrl == null)
                return result;
            foreach (ITrl trl in tableListTrl.GetTrls())
            {
                string owner = trl.Parser.Extra.Length > 1 ? trl.Parser.Extra[1] : null;
                if (!string.IsNullOrEmpty(schemaName) && CompareDBObjectsNames(owner, schemaName) != 0)
                    continue;
                result.Add(new DBObjectIDStruct(trl.Parser.DatabaseObject, owner, databaseName, ToadObjectType.Table));
            }
            return result;
        }

        /// <summary>
        /// The kinds of object a synonym can stand for that the database holds, one item per kind
        /// with the kind in Tag and its type code as ObjectName.
        /// </summary>
        public static IList<DBObjectIDStruct> LoadDBObjectTypes_Synonym(IConnection connection, string databaseName)
        {
            List<DBObjectIDStruct> result = new List<DBObjectIDStruct>();
            if (connection == null || string.IsNullOrEmpty(databaseName))
                return result;
            string catalog = connection.Version.Major >= 9 ? "sys.objects" : "dbo.sysobjects";
            string typeColumn = connection.Version.Major >= 9 ? "type" : "xtype";
            string sql = string.Format(
                "EXEC {0}..sp_executesql N'SELECT DISTINCT RTRIM({1}) FROM {2} WHERE {1} IN (''U'', ''V'', ''P'', ''PC'', ''RF'', ''X'', ''FN'', ''IF'', ''TF'', ''FS'', ''FT'', ''AF'')'",
                EncloseInSquareBrackets(databaseName), typeColumn, catalog);
            List<ToadObjectType> kinds = new List<ToadObjectType>();
            IDbConnection dbConnection = connection.Db();
            try
            {
                using (IDbCommand command = dbConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string code = reader.IsDBNull(0) ? null : reader.GetValue(0).ToString();
                            ToadObjectType kind = ConvertStringToToadObjectType(code);
                            if (kind == ToadObjectType.Undefined || kinds.Contains(kind))
                                continue;
                            kinds.Add(kind);
                            DBObjectIDStruct item = new DBObjectIDStruct(code, kind);
                            item.Tag = kind;
                            result.Add(item);
                        }
                    }
                }
            }
            finally
            {
                connection.Release(dbConnection);
            }
            return result;
        }

        /// <summary>
        /// The column names of a table or view location.
        /// </summary>
        public static List<string> GetColumns(ITrl objectTrl)
        {
            List<string> result = new List<string>();
            if (objectTrl == null)
                return result;
            ITrlParser parser = objectTrl.Parser;
            if (parser.Type == "VIEW")
            {
                string location = ViewTrl.GetViewTrlLocation(objectTrl.Connection, parser.Schema, parser.Extra[1], parser.DatabaseObject);
                result.AddRange(new ViewColumnTrl(location + "/COLUMNS", objectTrl.Connection).ColumnNames);
            }
            else
            {
                string location = TableTrl.GetTableTrlLocation(objectTrl.Connection, parser.Schema, parser.Extra[1], parser.DatabaseObject);
                result.AddRange(new TableColumnTrl(location + "/COLUMNS", objectTrl.Connection).ColumnNames);
            }
            return result;
        }

        #endregion

        #region Action items

        /// <summary>
        /// The first data location of an action item, or its context location when it has no data
        /// locations.
        /// </summary>
        public static ITrl GetDataOrContextTrl(this BarItem item)
        {
            return SqlServer.Common.Utils.GetDataTrl(item) ?? SqlServer.Common.Utils.GetContextTrl(item);
        }

        /// <summary>
        /// The data locations of an action item (an empty array for none).
        /// </summary>
        public static ITrl[] GetDataTrls(BarItem item)
        {
            return SqlServer.Common.Utils.GetDataTrls(item) ?? new ITrl[0];
        }

        /// <summary>
        /// Whether an action item has data locations and all of them are of the type.
        /// </summary>
        public static bool IsValidTrlType(this BarItem item, string trlType)
        {
            ITrl[] trls;
            return IsValidTrlType(item, trlType, out trls);
        }

        public static bool IsValidTrlType(this BarItem item, string trlType, out ITrl[] trls)
        {
            trls = GetDataTrls(item);
            if (trls.Length == 0)
                return false;
            foreach (ITrl trl in trls)
            {
                if (trl == null || trl.Parser == null || !string.Equals(trl.Parser.Type, trlType, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the selection of an action item suits a tool that needs the server version:
        /// there is a selection, it is one location unless several are allowed, every location is
        /// on a server of at least that major version, and none is on Azure unless Azure is
        /// allowed.
        /// </summary>
        public static bool TestTrlsForVersion(BarItem item, int minMajorVersion, bool allowMultiple, bool allowAzure)
        {
            ITrl[] trls = GetDataTrls(item);
            if (trls.Length == 0)
            {
                ITrl contextTrl = SqlServer.Common.Utils.GetContextTrl(item);
                if (contextTrl == null)
                    return false;
                trls = new ITrl[] { contextTrl };
            }
            if (trls.Length > 1 && !allowMultiple)
                return false;
            foreach (ITrl trl in trls)
            {
                if (trl == null || trl.Connection == null || !(trl.Connection is SqlServerConnection))
                    return false;
                if (trl.Connection.Version.Major < minMajorVersion)
                    return false;
                if (!allowAzure && SqlServer.Common.Utils.IsAzure(trl.Connection))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Idle rule of the editors made for Azure (their properties script what Azure allows):
        /// the action is shown only when the item's connection is Azure.
        /// </summary>
        public static void AzureIdle(BarItem item)
        {
            item.Visibility = SqlServer.Common.Utils.IsAzure(SqlServer.Common.Utils.GetConnection(item)) ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        /// <summary>
        /// Idle rule of the editors Azure has editors of its own for: the action is hidden when the
        /// item's connection is Azure.
        /// </summary>
        public static void NotAzureIdle(BarItem item)
        {
            item.Visibility = SqlServer.Common.Utils.IsAzure(SqlServer.Common.Utils.GetConnection(item)) ? BarItemVisibility.Never : BarItemVisibility.Always;
        }

        /// <summary>
        /// Whether the script an editor builds for an object of the location type can be run by
        /// an agent job (the editor's Job page). It can for the objects of databases and servers;
        /// the agent's own objects (jobs, schedules, alerts, operators, maintenance plans) and
        /// the monitoring views are left out.
        /// </summary>
        public static bool IsTrlTypeJobExecutable(string trlType)
        {
            switch ((trlType ?? string.Empty).ToUpperInvariant())
            {
                case "":
                case "JOB":
                case "SCHEDULE":
                case "ALERT":
                case "OPERATOR":
                case "MAINTPLAN":
                case "AGENT":
                case "AGENTERRORLOG":
                case "SQLSERVERERRORLOG":
                case "ACTIVITY":
                case "SESSION":
                case "TRACE":
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Whether a call needing administrator rights must be elevated: on Windows Vista and
        /// later, when the process does not already run as an administrator.
        /// </summary>
        public static bool ElevationIsNeed()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT || os.Version.Major < 6)
                return false;
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return !new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        #endregion
    }
}
