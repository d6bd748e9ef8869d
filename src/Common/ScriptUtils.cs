using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using Torritix.Common.Attributes;
using Quest.Toad.Db;
using Quest.Toad.Editor;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage;
using Quest.Toad.SqlServer.Doe.ServerTriggers;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using ScriptMachine = Quest.Toad.SqlServer.Doe.Common.ScriptMachine.ScriptMachine;
using ScriptingOptions = Quest.Toad.SqlServer.Doe.Common.ScriptMachine.ScriptMachine.ScriptingOptions;
using ScriptingBehaviour = Quest.Toad.SqlServer.Doe.Common.ScriptMachine.ScriptMachine.ScriptingBehaviour;
using Delimiters = Quest.Toad.SqlServer.Doe.Common.ScriptMachine.ScriptMachine.Delimiters;

namespace Quest.Toad.SqlServer.Common
{
	/// <summary>
	/// Provides means to build certain scripts' parts
	/// </summary>
	public static class ScriptUtils
	{
		/// <summary>
		/// Generates the Set Single User database option and GO delimiter
		/// </summary>
		/// <param name="databaseName">Database name for the statement</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="checkForExists">indicates if an alter statement must be enclosed by an 'if exists' check</param>
		/// <returns><b>sbBuffer</b> extended with required script</returns>
		[NotNull]
		public static string GenerateSetSingleUserDatabaseAndGo([NotNull] string databaseName, [NotNull] ScriptOptions scriptOptions, bool checkForExists = false)
		{
			StringBuilder sbBuffer = new StringBuilder(DefaultObjectScriptLength);
			if( checkForExists )
			{
				// The database name is passed as a quoted script string to DB_ID.
				sbBuffer.AppendFormat("IF DB_ID({0}) IS NOT NULL", DoeUtils.EncloseInScriptString(databaseName));
				sbBuffer.AppendLine();
				// The indent makes the ALTER line read as the body of the IF.
				sbBuffer.Append("  ");
			}
			GenerateSetrDatabaseOptionAndGo(sbBuffer, databaseName, ConstStrings.SqlKeyWord_SINGLE_USER, scriptOptions);
			sbBuffer.AppendLine();
			return sbBuffer.ToString();
		}

		/// <summary>
		/// Generates the Set Multi User database option and GO delimiter
		/// </summary>
		/// <param name="databaseName">Database name for the statement</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns><b>sbBuffer</b> extended with required script</returns>
		[NotNull]
		public static string GenerateSetMultiUserDatabaseAndGo([NotNull] string databaseName, [NotNull] ScriptOptions scriptOptions)
		{
			StringBuilder sbBuffer = GenerateSetrDatabaseOptionAndGo(new StringBuilder(DefaultObjectScriptLength), databaseName, ConstStrings.SqlKeyWord_MULTI_USER, scriptOptions);
			sbBuffer.AppendLine();
			return sbBuffer.ToString();
		}

		/// <summary>
		/// Generates the database option (see <a href="http://technet.microsoft.com/en-us/library/ms174269.aspx">Database Option with 
		/// SET.</a> for options list) suffixed with required <a href="http://technet.microsoft.com/en-us/library/ms188037.aspx">termination clause</a> 
		/// and GO delimiter
		/// </summary>
		/// <param name="sbBuffer">The buffer having the script</param>
		/// <param name="databaseName">Name of the database the statement must be executed in</param>
		/// <param name="sDBOptionName">The database option</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns><b>sbBuffer</b> extended with required script</returns>
		[NotNull]
		public static StringBuilder GenerateSetrDatabaseOptionAndGo(
			[NotNull] StringBuilder sbBuffer, [NotNull] string databaseName, [NotNull] string sDBOptionName, [NotNull] ScriptOptions scriptOptions)
		{
			return GenerateSetrDatabaseOptionAndGo(sbBuffer, databaseName, sDBOptionName, 
				ConstStrings.SqlKeyWord_WITH_ROLLBACK_IMMEDIATE, scriptOptions);
		}
		
		/// <summary>
		/// Generates the database option (see <a href="http://technet.microsoft.com/en-us/library/ms174269.aspx">Database Option with 
		/// SET.</a> for options list) suffixed with required <a href="http://technet.microsoft.com/en-us/library/ms188037.aspx">termination clause</a> 
		/// and GO delimiter
		/// </summary>
		/// <param name="sbBuffer">The buffer having the script</param>
		/// <param name="databaseName">Name of the database the statement must be executed in</param>
		/// <param name="sDBOptionName">The database option</param>
		/// <param name="sTerminationName">The database option termination clause</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns><b>sbBuffer</b> extended with required script</returns>
		[NotNull]
		public static StringBuilder GenerateSetrDatabaseOptionAndGo(
			[NotNull] StringBuilder sbBuffer,
			[NotNull] string databaseName,
			[NotNull] string sDBOptionName,
			[NotNull] string sTerminationName,
			[NotNull] ScriptOptions scriptOptions)
		{
			sbBuffer
				.AppendBlank(ConstStrings.SqlKeyWord_ALTER_DATABASE)
				.AppendBlank(DoeUtils.EncloseInSquareBrackets(databaseName));
			sbBuffer
				.AppendBlank(ConstStrings.SqlKeyWord_SET)
				.AppendBlank(sDBOptionName)
				.Append(sTerminationName);
			AppendSemicolumnAndGo(sbBuffer, scriptOptions);
			return sbBuffer;
		}

		private static string GetNameTemplate(string objectType)
		{
			return "Idx";
		}

		/// <summary>
		/// The default length of any script built with functionality inside ToadSqlServerProvider 
		/// for allocating the memory space neccessary to perform script-strings handling
		/// </summary>
		public static int DefaultObjectScriptLength
		{
			get { return 128; }
		}

		/// <summary>
		/// The delimiter which is used to mark the end of any script's command
		/// </summary>
		[NotNull]
		public static string Delimiter_CommandEnd
		{
			get { return ScriptMachine.ScriptingOptions.GetDelimiterDefault(ScriptMachine.Delimiters.CommandEnd); }
		}

		/// <summary>
		/// Appends <a href="http://support.microsoft.com/kb/314139">semicolumn (GO) to the given statement</a>, if this option is 
		/// is enabled in the given ScriptOptions.
		/// </summary>
		/// <param name="sbStatement">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The same buffer added with the command if appropriate option is on</returns>
		[NotNull]
		public static StringBuilder AppendSemicolumnAndGo([NotNull] StringBuilder sbStatement, [NotNull] ScriptOptions scriptOptions)
		{
			AppendSemicolumn(sbStatement, scriptOptions);
			AppendGo(sbStatement, scriptOptions);
			return sbStatement;
		}
		
		/// <summary>
		/// Appends <a href="http://support.microsoft.com/kb/314139">GO separator to the given statement</a>, when this command is 
		/// absent and this requested by ScriptOptions and also when the last word differ from this specificator
		/// </summary>
		/// <param name="statement">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DoNotUse]
		public static void AppendGoCommand([NotNull] this StringBuilder statement, [NotNull] ScriptOptions scriptOptions)
		{
			// This method ensures a statement ends with the batch separator without adding a
			// second one. It finds the last significant character, then checks whether the
			// trailing word already equals the separator, compared case-insensitively.
			if (scriptOptions.BatchSeparatorEnabled)
			{
				// find the index of first significant character from the end of string
				int nLastIndex = statement.Length;
				char charLast = '\0';
				do
				{
					nLastIndex--;
					if (nLastIndex >= 0)
					{
						charLast = statement[nLastIndex];
					}
				}
				while ((nLastIndex >= 0) && (charLast != ConstStrings.NEWLINE_CHAR_FOR_SCRIPT && char.IsWhiteSpace(charLast)));
				// go back until first non-delimiter char
				if (nLastIndex >= 0)
				{
					// This starts a new line unless one already ends the text, so the separator is
					// written on its own line.
					if (charLast != ConstStrings.NEWLINE_CHAR_FOR_SCRIPT)
					{
						statement.AppendLine();
					}
					// This skips all whitespace, newlines included, to reach the last real
					// character before comparing with the separator.
					while ((nLastIndex >= 0) && char.IsWhiteSpace(statement[nLastIndex]))
					{
						nLastIndex--;
					}
					// compare with end of statement and add GO if the end is false
					string batchSeparatorUpper = SqlServerSettings.Instance.BatchSeparator;
					int nGoLength = batchSeparatorUpper.Length;
					// When the text is shorter than the separator, it cannot already end with it.
					// For example, with "GO" (length 2), a last index below 1 means a separator
					// must be added.
					bool bNoValidGoindex = nLastIndex < nGoLength - 1;
					if (!bNoValidGoindex)
					{
						for (int nGoIndex = 0; nGoIndex < nGoLength; nGoIndex++)
						{
							// This compares from the end backwards, character by character, with
							// the separator's last character first.
							if (char.ToUpperInvariant(statement[nLastIndex - nGoIndex]) != char.ToUpperInvariant(batchSeparatorUpper[nGoLength - 1 - nGoIndex]))
							{
								bNoValidGoindex = true;
								break;
							}
						}
						if (!bNoValidGoindex)
						{
							// The text ends with the separator word. The character just before it
							// decides whether it is a standalone GO or the tail of a longer word
							// such as "CARGO".
							nLastIndex -= nGoLength;
							// If the separator starts the buffer, nothing precedes it and it
							// counts as already present.
							if (nLastIndex >= 0)
							{
								charLast = statement[nLastIndex];
								// Only whitespace or one of these punctuation characters before
								// the word lets it count as an existing separator. Any other
								// character means the separator is appended.
								if (!char.IsWhiteSpace(charLast) && (",;\\(\\)@\\=".IndexOf(charLast) < 0))
								{
									bNoValidGoindex = true;
								}
							}
						}
					}
					if (bNoValidGoindex && scriptOptions.BatchSeparatorEnabled)
					{
						statement.AppendLine(SqlServerSettings.Instance.BatchSeparator);
					}
				}
			}
		}

		/// <summary>
		/// Appends <a href="http://support.microsoft.com/kb/314139">GO delimiter to the given statement</a>, if this option is 
		/// is enabled in the given ScriptOptions.
		/// </summary>
		/// <param name="sbStatement">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The same buffer added with the command delimiter if appropriate option is on</returns>
		[NotNull]
		public static StringBuilder AppendGo([NotNull] this StringBuilder sbStatement, [NotNull] ScriptOptions scriptOptions)
		{
			if (scriptOptions.BatchSeparatorEnabled)
			{
				sbStatement.AppendLine();
				sbStatement.Append(SqlServerSettings.Instance.BatchSeparator);
			}
			return sbStatement;
		}

		/// <summary>
		/// Append by StringBuilder.Append the string "<b>;</b>" (also known as 'statement terminator') indicated by 
		/// <a href="http://msdn.microsoft.com/en-us/library/ms174377.aspx">ISO (International Standards Organization) and ANSI (American National Standards Institute) </a>
		/// </summary>
		/// <param name="sbStatement">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The same buffer plus appended string <b>semicolumn</b></returns>
		[NotNull]
		public static StringBuilder AppendSemicolumn([NotNull] StringBuilder sbStatement, [NotNull] ScriptOptions scriptOptions)
		{
			sbStatement.Append(Delimiter_CommandEnd);
			return sbStatement;
		}

		/// <summary>
		/// Gets the string "SET ANSI NULLS ON" or "SET ANSI NULLS OFF" depending on the boolean value given
		/// </summary>
		/// <param name="bOn">If the value is <b>true</b> the "SET ANSI NULLS ON" is returned otherwise - "SET ANSI NULLS OFF"</param>
		/// <returns>The string "SET ANSI NULLS ON" or "SET ANSI NULLS OFF"</returns>
		[NotNull]
		public static string GetScriptAnsiNulls(bool bOn)
		{
			if( !bOn )
			{
				return ConstStrings.SET_ANSI_NULLS_OFF;
			}
			return ConstStrings.SET_ANSI_NULLS_ON;
		}

		/// <summary>
		/// Gets the string "SET QUOTED_IDENTIFIER ON" or "SET QUOTED_IDENTIFIER OFF" depending on the boolean value given
		/// </summary>
		/// <param name="bOn">The boolean value indicating what text should be returned</param>
		/// <returns>If the value is <b>true</b> the "SET QUOTED_IDENTIFIER ON" is returned otherwise - "SET QUOTED_IDENTIFIER OFF"</returns>
		[NotNull]
		public static string GetScriptQuotedIdentifier(bool bOn)
		{
			if( !bOn )
			{
				return ConstStrings.SET_QUOTED_IDENTIFIER_OFF;
			}
			return ConstStrings.SET_QUOTED_IDENTIFIER_ON;
		}
		
		/// <summary>
		/// Gets the Ansi or Quoted identifier settings for a script including "GO;"
		/// </summary>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The string with settings as "GO"</returns>
		[NotNull]
		public static string GetAnsiNullQuotedIdentifierScript( bool ansiNulls, bool quotedIdentifier, [NotNull] ScriptOptions scriptOptions)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( GetScriptAnsiNulls( ansiNulls ) );
			// Each SET statement is terminated and put in its own batch, because these settings
			// are usually required to stand apart from the statements after them.
			sb.Append( ";" ); // separator
			AppendGo( sb, scriptOptions ).AppendLine();
			sb.Append( GetScriptQuotedIdentifier( quotedIdentifier ) );
			sb.Append( ";" );// separator
			AppendGo( sb, scriptOptions );
			return( sb.ToString() );
		}

		/// <summary>Clear the text from excessive carriage returns, new lines and spaces</summary>
		/// <param name="str">The text to clear</param>
		/// <returns>Cleared string</returns>
		[DoNotUse]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string SqueezeScript(string str)
		{
			if (string.IsNullOrEmpty(str))
				return str;

			// Carriage returns are removed first, so CRLF pairs collapse in the same way as plain
			// newlines.
			str = str.Replace("\r", "");

			string strPrev = string.Empty;
			// This repeats until nothing changes, because one pass over "\n\n\n" leaves "\n\n".
			do
			{
				strPrev = str;
				str = strPrev.Replace("\n\n", "\n");
			} while (strPrev != str);

			// One leading newline is dropped. Repeated ones were already collapsed above.
			if (str.Length > 0 && str[0] == '\n')
				str = str.Substring(1);

			strPrev = string.Empty;
			// A newline before a semicolon is removed, so a terminator stays on its statement's
			// line.
			do
			{
				strPrev = str;
				str = strPrev.Replace("\n;", ";");
			} while (strPrev != str);

			return str;
		}

		/// <summary>
		/// Gets transact-sql string of the 'Database' bracketed by square brackets - '[]'
		/// </summary>
		/// <param name="objectName">a database name</param>
		/// <returns>Database name bracketed with '[]'</returns>
		[NotNull]
		public static string EncloseInSquareBrackets(string objectName)
		{
			// A null or empty name gives "[]", so callers always get a bracketed token.
			if (string.IsNullOrEmpty(objectName))
			{
				return "[]";
			}
			// A ']' inside the name is doubled, which is the T-SQL escape inside brackets. For
			// example, a]b becomes [a]]b].
			return string.Format("[{0}]", objectName.Replace("]", "]]"));
		}

		/// <summary>
		/// Gets transact-sql string of the "schema"."object" both bracketed by square brackets - '[]'
		/// </summary>
		/// <param name="owner">Database schema</param>
		/// <param name="objectName">objectName a database name</param>
		/// <returns>"schema"."object" bracketed with '[]'</returns>
		[NotNull]
		public static string EncloseInSquareBrackets(
			[NotNull]string owner,
			[NotNull]string objectName)
		{
			// With no owner, the result falls back to a one-part name, so no leading "." is
			// written.
			if (string.IsNullOrEmpty(owner))
			{
				return EncloseInSquareBrackets(objectName);
			}
			if (string.IsNullOrEmpty(objectName))
			{
				return string.Format("{0}.[]", EncloseInSquareBrackets(owner));
			}
			return string.Format("{0}.{1}", EncloseInSquareBrackets(owner), EncloseInSquareBrackets(objectName));
		}

		/// <summary>
		/// Gets transact-sql string of the "database"."schema"."object" the three parts of the name all bracketed by square brackets - '[]'
		/// </summary>
		/// <param name="database">TSQL database name to refer a <b>schema</b></param>
		/// <param name="owner">Database schema</param>
		/// <param name="objectName">objectName a database name</param>
		/// <returns>"database"."schema"."object" bracketed with '[]'</returns>
		[NotNull]
		public static string EncloseInSquareBrackets(
			string database,
			[NotNull]string owner,
			[NotNull]string objectName)
		{
			if (string.IsNullOrEmpty(database))
			{
				return EncloseInSquareBrackets(owner, objectName);
			}
			// With a database but no owner, the result is the database..object form, which leaves
			// the schema to the server's default.
			if (string.IsNullOrEmpty(owner))
			{
				return string.Format("{0}..{1}", EncloseInSquareBrackets(database), EncloseInSquareBrackets(objectName));
			}
			return string.Format("{0}.{1}.{2}", EncloseInSquareBrackets(database), EncloseInSquareBrackets(owner), EncloseInSquareBrackets(objectName));
		}

		/// <summary>
		/// Gets two-part or one-part name depending on the ScriptOption.SchemaQualifyEnabled() property.
		/// If this property is 'true', gets script of the "schema"."object" both bracketed by square brackets,
		/// else, the part having "schema" is missing (just object name bracketed in square brackets)
		/// </summary>
		/// <param name="owner"><b>schema</b> name</param>
		/// <param name="objectName">objectName a database name</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The requested object name with or without indication of the schema</returns>
		[NotNull]
		public static string EncloseInSquareBrackets(
			[NotNull]string owner,
			[NotNull]string objectName,
			[NotNull]ScriptOptions scriptOptions)
		{
			if (scriptOptions.SchemaQualifyEnabled)
			{
				return EncloseInSquareBrackets(owner, objectName);
			}
			return EncloseInSquareBrackets(objectName);
		}

		/// <summary>
		/// Gets three or one-part name depending on the ScriptOption.SchemaQualifyEnabled() property.
		/// If this property is 'true', gets script of the "database"."schema"."object" all bracketed by square brackets,
		/// else, the part 'schema' is missing
		/// </summary>
		/// <param name="database">TSQL database name to refer a <b>schema</b></param>
		/// <param name="owner"><b>schema</b> name</param>
		/// <param name="objectName">objectName a database name</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The requested object name with or without indication of the schema</returns>
		[NotNull]
		public static string EncloseInSquareBrackets(
			string database,
			[NotNull]string owner,
			[NotNull]string objectName,
			[NotNull]ScriptOptions scriptOptions)
		{
			if (scriptOptions.SchemaQualifyEnabled)
			{
				return EncloseInSquareBrackets(database, owner, objectName);
			}
			// Passing a null owner uses the database..object form when a database is given, and a
			// plain object name otherwise.
			return EncloseInSquareBrackets(database, null, objectName);
		}

		/// <summary>
		/// Gets the string representation for the sorting order for columns in indexes (<see cref="ConstStrings.SqlKeyWord_ASC"/> or <see cref="ConstStrings.SqlKeyWord_DESC"/>)
		/// </summary>
		/// <param name="sb">buffer where the script is put into</param>
		/// <param name="enumColumnsSortingDirection">the required sort order for columns</param>
		/// <returns></returns>
		public static StringBuilder GetScriptColumnOrdering([NotNull] StringBuilder sb, EnumColumnsSortingDirection enumColumnsSortingDirection)
		{
			string sTmp = null;
			// Any other direction value writes nothing, so the server default order applies.
			switch (enumColumnsSortingDirection)
			{
				case EnumColumnsSortingDirection.Ascending:
					{
						sTmp = ConstStrings.SqlKeyWord_ASC;
						break;
					}
				case EnumColumnsSortingDirection.Descending:
					{
						sTmp = ConstStrings.SqlKeyWord_DESC;
						break;
					}
			}
			if (sTmp != null)
			{
				sb.Append(sTmp);
			}
			return sb;
		}

		/// <summary>
		/// Get transact-sql string containing script for checking if the object with given name currently exists or null
		/// then open a BEGIN-block 
		/// <example>
		/// For example, for object of type <b>Table</b> the result may be
		/// <para>IF NOT EXISTS(SELECT * FROM sys.objects WHERE [sys].[objects].[object_id] = OBJECT_ID(N'[Marketing].[Customer]') AND type in (N'U'))</para>
		/// <para>BEGIN</para>
		/// </example>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="itrl">The Trl object to get the information</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptIfNotExistsObjectOpen([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] ITrl itrl)
		{
			
			GetScriptIfNotExistsObject(sb, scriptOptions).Append(GetIfExistsClause(itrl)).AppendLine();
			GetScriptBlockOpen(sb, scriptOptions);
			return sb;
		}

		/// <summary>
		/// Get transact-sql string containing script for clossing a BEGIN-block like <para>END</para>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		[NotNull]
		public static StringBuilder GetScriptIfNotExistsObjectClose([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			GetScriptBlockClose(sb, scriptOptions);
			return sb;
		}
		
		/// <summary>
		/// Get transact-sql string containing script open the block with checking if the given object is exists,
		/// and and start executing Dynamic Sql Statement using sp_executesql
		/// as a result one may receive a script like the following
		/// <para>IF NOT EXISTS(SELECT * FROM sys.objects WHERE [sys].[objects].[object_id] = OBJECT_ID(N'[Marketing].[Customer]') AND type in (N'U'))</para>
		///	<para>BEGIN EXEC [Marketing].[sp_executesql] @statement =</para>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="dbObjectIDStruct">The object to check the existence of</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptIfNotExistsObject_ExecSqlOpen([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DBObjectIDStruct dbObjectIDStruct)
		{
			GetScriptIfNotExistsObject(sb, scriptOptions);
			ScriptUtils.GetIfExistsClause(sb, scriptOptions, dbObjectIDStruct).AppendLine();
			GetScriptExecSqlOpen(sb, scriptOptions, scriptOptions.Versions.ServerVersion);
			return sb;
		}
		
		/// <summary>
		/// Get transact-sql string containing script open the block with checking if the given object is exists,
		/// and and start executing Dynamic Sql Statement using sp_executesql
		/// as a result one may receive a script like the following
		/// <para>IF NOT EXISTS(SELECT * FROM sys.objects WHERE [sys].[objects].[object_id] = OBJECT_ID(N'[Marketing].[Customer]') AND type in (N'U'))</para>
		///	<para>BEGIN EXEC [Marketing].[sp_executesql] @statement =</para>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="itrl">The Trl object to get the information (must be supprted by method <see cref="ScriptUtils.GetIfExistsClause(ITrl)"/></param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[DoNotUse("Use GetScriptIfNotExistsObject_ExecSqlOpen instead")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[NotNull]
		public static StringBuilder GetScriptIfNotExistsObject_ExecSqlOpen([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] ITrl itrl)
		{
			GetScriptIfNotExistsObject(sb, scriptOptions).Append(ScriptUtils.GetIfExistsClause(itrl)).AppendLine();
			GetScriptExecSqlOpen(sb, scriptOptions, itrl.Connection.Version);
			return sb;
		}

		/// <summary>Creates the script part which precedes dropping or renaming an object,
		/// with accordance to the drop options</summary>
		/// <param name="sbBuffer">Script buffer to put result in</param>
		/// <param name="dbObjectId">A object for operate with</param>
		/// <param name="iconnection">Active and opened connection to the database gathering the information about objects</param>
		/// <param name="dropOptions">production of DROP or RENAME statements to the objects</param>
		/// <returns></returns>
		/// <seealso cref="ScriptUtils.GetScriptIfNotExistsObjectOpen"/>
		[NotNull]
		public static StringBuilder GetScriptDropOrRenameOptions(
			[NotNull] StringBuilder sbBuffer,
			[NotNull] DBObjectIDStruct dbObjectId,
			[NotNull] IConnection iconnection,
			[NotNull] BaseGlobalizedObject dropOptions
			)
		{
			// With UseStatementEnabled, the script is built in a separate buffer and copied into
			// sbBuffer only if something was written. Otherwise sbBuffer is written directly.
			StringBuilder sbWork = dropOptions.ScriptOptions.UseStatementEnabled ? new StringBuilder(DefaultObjectScriptLength) : sbBuffer;
			string sObjectName = dbObjectId.ObjectName;
			// nLengthStart marks where this call began. Comparing lengths shows whether anything
			// has been added yet, which controls the blank line placed between statements.
			int nLengthStart = sbWork.Length;
			if (dbObjectId.ObjectType == ToadObjectType.Database)
			{

				DatabaseDropOptions scSqlObjectDB = (DatabaseDropOptions)dropOptions;
				// These preparatory steps only apply to a regular database. A snapshot is dropped
				// without them.
				if (!scSqlObjectDB.IsSnapshot)
				{
					// Snapshots are scripted only for an actual drop, and only on version 9 or
					// later. Each snapshot gets its own drop script using options that close
					// connections and mark it as a snapshot.
					if (scSqlObjectDB.DropOrRenameState == EnumDropOrRenameState.Drop && scSqlObjectDB.DropSnapshots && iconnection.Version.Major >= 9)
					{
						DatabaseSnapshotsTrl databaseSnapshotsTrl = DatabaseSnapshotsTrl.GetTrl(iconnection, sObjectName);
						ITrlDrop trlDrop;
						DatabaseDropOptions sqlObjectDatabaseDrop = new DatabaseDropOptions(EnumDropOrRenameState.Drop);
						sqlObjectDatabaseDrop.CloseConnections = true;
						sqlObjectDatabaseDrop.ScriptOptions = scSqlObjectDB.ScriptOptions;
						sqlObjectDatabaseDrop.IsSnapshot = true;
						foreach (FastData.FastRow trlParserRow in ((BaseSqlTrl)databaseSnapshotsTrl).FastTable)
						{
							if (sbWork.Length != nLengthStart)
							{
								sbWork.AppendLine();
							}
							// Column 0 of each row is taken as the snapshot database name.
							trlDrop = DatabaseTrl.GetDatabaseTrl(iconnection, trlParserRow[0].ToString());
							sbWork.Append(trlDrop.GetDropSql(sqlObjectDatabaseDrop));
						}
					}
					if (scSqlObjectDB.DropHistory)
					{
						GetScriptExecSP(
							sbWork, scSqlObjectDB.ScriptOptions, ConstStrings.SysName_sp_delete_database_backuphistory, ConstStrings.SqlPrincipal_dbo, "msdb",
							new string[] { DoeUtils.EncloseInScriptString(sObjectName) },
							new string[] { (iconnection.Version.Major >= 9) ? "@database_name" : "@db_nm" }, null);
						AppendSemicolumnAndGo(sbWork, scSqlObjectDB.ScriptOptions);
					}

					// Setting SINGLE_USER WITH ROLLBACK IMMEDIATE ends the other sessions, so the
					// following drop or rename does not fail on open connections.
					if (scSqlObjectDB.CloseConnections)
					{
						if (sbWork.Length != nLengthStart)
						{
							sbWork.AppendLine();
						}
						sbWork
							.AppendBlank(ConstStrings.SqlKeyWord_ALTER_DATABASE)
							.AppendBlank(DoeUtils.EncloseInSquareBrackets(sObjectName))
							.Append("SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
						AppendSemicolumnAndGo(sbWork, scSqlObjectDB.ScriptOptions);
					}
				}
			}
			// This copies back only when a separate buffer was used and it got content. Appending
			// sbBuffer to itself is never attempted.
			if (sbWork.Length != nLengthStart && sbBuffer != sbWork)
			{
				sbBuffer.Append(sbWork);
			}
			return sbBuffer;
		}

		/// <summary>Creates basic part of IF NOT EXISTS(... clause of dynamic transact-sql statement</summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptIfNotExistsObject([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			sb
				.Append(ConstStrings.SqlKeyWord_IF_NOT_EXISTS)
				.Append(ConstStrings.SqlDelimiter_Blank);
			return sb;
		}

		/// <summary>Produces the inner part of the 'IF NOT EXISTS(...' statement during generating the script for dynamic sql backed with 'sp_executesql' called with a parameter @statement</summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="dbObjectIDStruct">Object information to check it's existence in the script by the meta contents of SQL system tables</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		/// <exception cref="NotImplementedException">The object type isn't supported (not yet supported)</exception>
		[NotNull]
		public static StringBuilder GetIfExistsClause([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DBObjectIDStruct dbObjectIDStruct)
		{// http://msdn.microsoft.com/en-us/library/ms177596(v=SQL.90).aspx here is a list of symbols, which specify the objects denoted by object_id
			// Version 9 and later use the sys catalog views and object_id. Earlier servers use
			// dbo.sysobjects and id, plus an OBJECTPROPERTY IsUserTable check.
			bool bIsSQL2005orHigher = scriptOptions.Versions.ServerVersion.Major >= 9;
			switch (dbObjectIDStruct.ObjectType)
			{
				case ToadObjectType.Table:
				{
					sb.Append(ConstStrings.SqlDelimiter_RoundOpen).Append(ConstStrings.SqlKeyWord_SELECT).Append(ConstStrings.SqlDelimiter_Blank);
					sb.Append(ConstStrings.SqlDelimiter_Asterisk).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_FROM);
					sb.Append(ConstStrings.SqlDelimiter_Blank);
					sb.Append(bIsSQL2005orHigher ? "sys.tables" : ConstStrings.SqlPrincipal_dbo_sysobjects).Append(ConstStrings.SqlDelimiter_Blank);
					sb.Append(ConstStrings.SqlKeyWord_WHERE).Append(ConstStrings.SqlDelimiter_Blank);
					sb.Append(bIsSQL2005orHigher ? ConstStrings.SqlSysColumnName_object_id : ConstStrings.SqlSysColumnName_id).Append(ConstStrings.SqlDelimiter_Blank);
					sb.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
					sb.Append(ConstStrings.SqlKeyWord_OBJECT_ID).Append(ConstStrings.SqlDelimiter_RoundOpen);
					sb.Append(DoeUtils.EncloseInScriptString(EncloseInSquareBrackets(dbObjectIDStruct.SchemaName, dbObjectIDStruct.ObjectName)));
					sb.Append(ConstStrings.SqlDelimiter_RoundClose);
					if (!bIsSQL2005orHigher)
					{
						sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_AND).Append(ConstStrings.SqlDelimiter_Blank);
						sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_OBJECTPROPERTY).Append(ConstStrings.SqlDelimiter_RoundOpen);
						sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlSysColumnName_id).Append(ConstStrings.SqlDelimiter_Comma);
						sb.Append(DoeUtils.EncloseInScriptString("IsUserTable")).Append(ConstStrings.SqlDelimiter_RoundClose);
						sb.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
						sb.Append(ConstStrings.SqlConstValue_1);
					}
					sb.Append(ConstStrings.SqlDelimiter_RoundClose);
				}
				break;

				// Only tables are supported here. Any other object type throws
				// NotImplementedException instead of returning a partial clause.
				default:
				{
					throw new NotImplementedException(string.Format("'{0}' is not supported yet", dbObjectIDStruct.ObjectType));
				}
			}
			return sb;
		}

		/// <summary>Produces the inner part of the 'IF NOT EXISTS(...' statement during generating the script for dynamic sql backed with 'sp_executesql' called with a parameter @statement</summary>
		/// <param name="itrl">Trl to detect the object type and to pass it deeper</param>
		/// <returns>The script script part for 'IF NOT EXISTS(...' echnanced with the information gathered by Trl analysis</returns>
		/// <exception cref="InvalidOperationException">The Trl type is served by another class</exception>
		[DoNotUse("Use GetIfExistsClause( StringBuilder, ScriptOptions, DBObjectIDStruct ) instead")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[NotNull]
		public static string GetIfExistsClause([NotNull] ITrl itrl)
		{
			string sIfNotNullClause = string.Empty;
			string sSQL = string.Empty;
			bool bIsSQL2005orHigher;
			// http://msdn.microsoft.com/en-us/library/ms177596(v=SQL.90).aspx here is a list of symbols, which specify the objects denoted by object_id
			if (null == itrl)
				return sIfNotNullClause;
			bool bIsAzure = Utils.IsAzure(itrl.Connection);

			bIsSQL2005orHigher = itrl.Connection.Version.Major >= 9;
			StringBuilder sbIfNotExistsClause = null;
			TrlParser trlParser = new TrlParser(itrl.Location);
			// Every case produces a parenthesised subquery ready to follow IF NOT EXISTS. A type
			// not listed here leaves the clause empty.
			switch (trlParser.Type)
			{
				case "TABLE":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID({0}) AND type in (N'U'))";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID({0}) AND OBJECTPROPERTY(id, N'IsUserTable') = 1)";
					}
					// Extra[1] is used as the schema and DatabaseObject as the object name,
					// combined by NBr into the OBJECT_ID argument.
					sIfNotNullClause = string.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				case "VIEW":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.views WHERE object_id = OBJECT_ID({0}))";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID({0}) AND OBJECTPROPERTY(id, N'IsView') = 1)";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				// Stored procedures and UDFs have their own clause builders, so these types throw
				// instead of producing a clause.
				case "STOREDPROC":
				{
					throw new InvalidOperationException(
						string.Format("Do not call ScriptUtils.GetIfExistsClause() for TrlParser.Type == '{0}'. Use SPSqlObject.GetIfExistsClause() instead",
									  trlParser.Type));
				}
				case "TRIGGER":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.triggers WHERE object_id = OBJECT_ID({0}))";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID({0}) AND OBJECTPROPERTY(id, N'IsTrigger') = 1)";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				case "INDEX":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID({0}) AND name = {1})";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysindexes WHERE id = OBJECT_ID({0}) AND name = {1})";
					}
					// For this type the parent object's name is at Extra[2], while the table and
					// view index cases read it from Extra[3]. The index itself is matched by name
					// within that parent.
					string sCondition1 = DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.Extra[2]);
					string sCondition2 = DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject);
					sIfNotNullClause = string.Format(sSQL, sCondition1, sCondition2);
					break;
				}
				case "TABLE-INDEX":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID({0}) AND name = {1})";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysindexes WHERE id = OBJECT_ID({0}) AND name = {1})";
					}
					string sCondition1 = DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.Extra[3]);
					string sCondition2 = DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject);
					sIfNotNullClause = string.Format(sSQL, sCondition1, sCondition2);
					break;
				}
				case "VIEW-INDEX":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID({0}) AND name = {1})";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysindexes WHERE id = OBJECT_ID({0}) AND name = {1})";
					}
					string sCondition1 = DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.Extra[3]);
					string sCondition2 = DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject);
					sIfNotNullClause = string.Format(sSQL, sCondition1, sCondition2);
					break;
				}
				case "DEFAULT":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID({0}) AND OBJECTPROPERTY(object_id, N'IsDefault') = 1)";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID({0}) AND OBJECTPROPERTY(id, N'IsDefault') = 1)";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				case "UDF":
				{
					throw new InvalidOperationException(
						string.Format("Do not call ScriptUtils.GetIfExistsClause() for TrlParser.Type == '{0}'. Use UDFSqlObject.GetIfExistsClause() instead",
									  trlParser.Type));
				}
				case "RULE":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID({0}) AND OBJECTPROPERTY(object_id, N'IsRule') = 1)";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID({0}) AND OBJECTPROPERTY(id, N'IsRule') = 1)";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				case "UDDT":
				{
					// Before version 9 the type is matched by name only, with no schema check.
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.types st JOIN sys.schemas ss ON st.schema_id = ss.schema_id WHERE st.name = {0} AND ss.name = {1})";
						sIfNotNullClause = string.Format(sSQL, 
							DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject), DoeUtils.EncloseInScriptString(itrl.Parser.Extra[1]));
					}
					else
					{
						sSQL = "(SELECT * FROM systypes WHERE name = {0})";
						sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					}
					break;
				}
				case "XMLSCHEMACOLLECTION":
				{
					// The name is compared as quotename(schema) + '.' + quotename(name), so the
					// argument must be bracketed the same way to match.
					sSQL = "(SELECT * FROM sys.xml_schema_collections c, sys.schemas s WHERE c.schema_id = s.schema_id AND (quotename(s.name) + '.' + quotename(c.name)) = N'{0}')";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInSquareBrackets(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				case "JOB":
				{
					sSQL = "(SELECT job_id FROM msdb.dbo.sysjobs_view WHERE name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "ASYMMETRICKEY":
				{
					sSQL = "(SELECT * FROM sys.asymmetric_keys WHERE name={0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "EXSTOREDPROC":
				{
					sSQL = "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID({0}) AND OBJECTPROPERTY(id, N'IsExtendedProc') = 1)";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				case "DATABASE":
				{
					// On Azure no existence check is produced for databases and logins. The empty
					// string is returned at once.
					if (bIsAzure)
					{
						sIfNotNullClause = string.Empty;
						return String.Empty;
					}
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT name FROM sys.databases WHERE name = {0})";
					}
					else
					{
						sSQL = "(SELECT name FROM master.dbo.sysdatabases WHERE name = {0})";
					}
					// For server-level objects, such as databases, credentials, logins, alerts,
					// operators and linked servers, the name is read from Parser.Schema instead of
					// DatabaseObject.
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.Schema));
					break;
				}
				case "USER":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.database_principals WHERE name = {0} AND type in ('U', 'S', 'C', 'K'))";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysusers WHERE name = {0} AND (((issqlrole != 1 and isapprole != 1 ) or (sid=0x00)) and isaliased != 1))";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "CREDENTIAL":
				{
					sSQL = "(SELECT * FROM  sys.credentials WHERE name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.Schema));
					break;
				}
				case "ROLE":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.database_principals WHERE name = {0} AND type in ('A', 'R'))";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysusers WHERE name = {0} AND (issqlrole = 1 OR isapprole = 1))";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "ASSEMBLY":
				{
					sSQL = "(SELECT * FROM sys.assemblies asms WHERE asms.name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "SYNONYM":
				{
					sSQL = "(SELECT * FROM sys.synonyms WHERE object_id = OBJECT_ID({0}))";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
				case "ALERT":
				{
					sSQL = "(SELECT name FROM msdb.dbo.sysalerts WHERE name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.Schema));
					break;
				}
				case "SCHEMA":
				{
					sSQL = "(SELECT * FROM sys.schemas WHERE name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "SCHEDULE":
				{
					// This reads the #tmp_schedules temporary table, so the script from
					// GetIfExistsClauseForScheduleCreateTable must run before it.
					sSQL = "(SELECT * FROM #tmp_schedules WHERE schedule_id ={0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.Schema));
					break;
				}
				case "CERTIFICATE":
				{
					sSQL = "(SELECT * FROM sys.certificates WHERE name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "FULLTEXTCATALOG":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.sysfulltextcatalogs ftc WHERE ftc.name = {0})";
					}
					else
					{
						sSQL = "(SELECT * FROM dbo.sysfulltextcatalogs ftc WHERE ftc.name = {0})";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "SYMMETRICKEY":
				{
					sSQL = "(SELECT * FROM sys.symmetric_keys WHERE name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject));
					break;
				}
				case "OPERATOR":
				{
					sSQL = "(SELECT name FROM msdb.dbo.sysoperators WHERE name = {0})";
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.Schema));
					break;
				}
				case "LOGIN":
				{
					if (bIsAzure)
					{
						sIfNotNullClause = string.Empty;
						return sIfNotNullClause;
					}
					if (bIsSQL2005orHigher)
					{
						sSQL = "(SELECT * FROM sys.server_principals WHERE name = {0})";
					}
					else
					{
						sSQL = "(SELECT * FROM master.dbo.syslogins WHERE name = {0})";
					}
					sIfNotNullClause = string.Format(sSQL, DoeUtils.EncloseInScriptString(itrl.Parser.Schema));
					break;
				}
				case "DATABASE-TRIGGER":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = @"(SELECT * FROM sys.triggers WHERE parent_class_desc = 'DATABASE' AND name = N'{0}')";
					}
					// Quotes are doubled by hand because the name is placed inside a literal
					// N'...' in the template.
					sIfNotNullClause = String.Format(sSQL, itrl.Parser.DatabaseObject.Replace( "'","''" ));
					break;
				}
				case "SERVER-TRIGGER":
				{
					if (bIsSQL2005orHigher)
					{
						sSQL = @"(SELECT * FROM master.sys.server_triggers WHERE parent_class_desc = 'SERVER' AND name = N'{0}')";
					}
					sIfNotNullClause = String.Format(sSQL, itrl.Parser.Schema.Replace( "'","''" ));
					break;
				}
				case "LINKEDSERVER":
				{
					sbIfNotExistsClause = new StringBuilder(DefaultObjectScriptLength);
					sbIfNotExistsClause.Append(ConstStrings.SqlDelimiter_RoundOpen).Append(ConstStrings.SELECT_ASTERISK_FROM).Append(ConstStrings.SqlDelimiter_Blank);
					// This chooses sys.servers or dbo.sysservers in master, by server version.
					sbIfNotExistsClause.Append(
						DoeUtils.CompoundName("master", ScriptUtils.SysOrDbo(itrl),
							itrl.Connection.Version.Major > 8 ? "servers" : "sysservers"));
					sbIfNotExistsClause.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_WHERE).Append(ConstStrings.SqlDelimiter_Blank);
					sbIfNotExistsClause.Append(itrl.Connection.Version.Major > 8 ? "name" : "srvname").Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment); 
					sbIfNotExistsClause.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(itrl.Parser.Schema));
					sbIfNotExistsClause.Append(ConstStrings.SqlDelimiter_RoundClose);
					sIfNotNullClause = sbIfNotExistsClause.ToString();
					break;
				}
				case "RESOURCEPOOL":
				{
					sSQL = "(SELECT name FROM sys.resource_governor_resource_pools WHERE name = {0})";
					string sSchema = DoeUtils.EncloseInScriptString(itrl.Parser.Schema);
					sIfNotNullClause = string.Format(sSQL, sSchema);
					break;
				}
				case "WORKLOAD":
				{
					sSQL = "(SELECT name FROM sys.resource_governor_workload_groups WHERE name = {0})";
					string sWorkloadGroup = DoeUtils.EncloseInScriptString(itrl.Parser.DatabaseObject);
					sIfNotNullClause = string.Format(sSQL, sWorkloadGroup);
					break;
				}
				case "PARTITIONFUNCTION":
				{
					sSQL = @"(SELECT * FROM sys.partition_functions WHERE name = N'{0}')";
					sIfNotNullClause = String.Format(sSQL, itrl.Parser.DatabaseObject.Replace( "'","''" ));
					break;
				}
				case "PARTITIONSCHEME":
				{
					sSQL = @"(SELECT * FROM sys.partition_schemes WHERE name = N'{0}')";
					sIfNotNullClause = String.Format(sSQL, itrl.Parser.DatabaseObject.Replace( "'","''" ));
					break;
				}				
				case "SERVERROLE":
				{
					sSQL = @"(SELECT * FROM sys.server_principals WHERE type = 'R' AND name = N'{0}')";
					sIfNotNullClause = String.Format(sSQL, itrl.Parser.Schema.Replace( "'","''" ));
					break;
				}
				case "SEQUENCE":
				{
					sSQL = @"(SELECT * FROM sys.sequences WHERE object_id = OBJECT_ID({0}))";
					sIfNotNullClause = String.Format(sSQL, DoeUtils.NBr(itrl.Parser.Extra[1], itrl.Parser.DatabaseObject));
					break;
				}
			}
			return sIfNotNullClause;
		}

		/// <summary>Produces the inner part of the 'IF NOT EXISTS(...' statement during generating the script for dynamic sql backed with 'sp_executesql' called with a parameter @statement</summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptExecSqlOpen([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion)
		{
			ScriptUtils.GetScriptExecSP(sb, scriptOptions, databaseVersion, ConstStrings.SysName_sp_executesql).Append(ConstStrings.SqlDelimiter_Blank);
			sb.Append(ConstStrings.SysNameParam_statement).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
			return sb;
		}

		/// <summary>
		/// Command to drop and create again the temporary table #tmp_schedules filled with the schedules
		/// </summary>
		/// <param name="connection">Connection to SQL Server</param>
		/// <returns>The string containing the required component of the script in TSQL language</returns>
		[NotNull]
		public static string GetIfExistsClauseForScheduleCreateTable([NotNull] IConnection connection, [NotNull] ScriptOptions scriptOptions)
		{
			StringBuilder sbIfNotNullClause = new StringBuilder();
			// The temp table is dropped first if it exists, so the script can be run again in the
			// same session.
			sbIfNotNullClause.Append(@" IF OBJECT_ID('tempdb..#tmp_schedules') IS NOT NULL drop table #tmp_schedules");
			sbIfNotNullClause.AppendLine(";");
			ScriptUtils.AppendGoCommand(sbIfNotNullClause, scriptOptions);
			sbIfNotNullClause.Append(
				"CREATE TABLE #tmp_schedules(schedule_id int null, schedule_uid uniqueidentifier null, schedule_name sysname null, " +
				"enabled int null, freq_type int null, freq_interval int null, freq_subday_type int null, " +
				"freq_subday_interval int null, freq_relative_interval int null, freq_recurrence_factor int null, " +
				"active_start_date int null, active_end_date int null, active_start_time int null, active_end_time int null, " +
				"date_created datetime null, schedule_description nvarchar(4000) null, job_count int null )");
			sbIfNotNullClause.AppendLine(";");
			ScriptUtils.AppendGoCommand(sbIfNotNullClause, scriptOptions);
			// This fills the table with the result set of sp_help_schedule. The column list above
			// must match that procedure's output in order and count.
			sbIfNotNullClause.Append(@"INSERT INTO #tmp_schedules EXEC msdb.dbo.sp_help_schedule");
			sbIfNotNullClause.AppendLine(";");
			sbIfNotNullClause.AppendLine(";");
			ScriptUtils.AppendGoCommand(sbIfNotNullClause, scriptOptions);
			return sbIfNotNullClause.ToString();
		}

		/// <summary>
		/// Command to drop table #tmp_schedules
		/// </summary>
		/// <param name="connection">Connection to SQL Server</param>
		/// <returns>The string containing the required component of the script in TSQL language</returns>
		[NotNull]
		public static string GetIfExistsClauseForScheduleDropTable([NotNull] IConnection connection, [NotNull] ScriptOptions scriptOptions)
		{
			StringBuilder sbIfNotNullClause = new StringBuilder();
			sbIfNotNullClause.Append(@"DROP TABLE #tmp_schedules");
			sbIfNotNullClause.AppendLine(";");
			ScriptUtils.AppendGoCommand(sbIfNotNullClause, scriptOptions);
			return sbIfNotNullClause.ToString();
		}

		/// <summary>Returns the WHERE clause for finding the given job step ID</summary>
		/// <param name="jobID">The job ID of the step to find</param>
		/// <param name="jobStepID">The job step ID  to find</param>
		[NotNull]
		public static string GetIfExistsJobStepClause(string jobID, string jobStepID)
		{
			string sSQL = "(SELECT * FROM msdb.dbo.sysjobsteps WHERE job_id = {0} AND step_id = {1})";
			string sIfNotNullClause = string.Format(sSQL, jobID, jobStepID);
			return sIfNotNullClause;
		}

		/// <summary>Adds the sql server string enumeration for the given object type based on the server platform.</summary>
		/// <param name="sb">Script output</param>
		/// <param name="dbObjectIDStruct">Object ID to indicate the object type</param>
		/// <param name="ssSqlPlatforms">Database server platform to take up the required value (type)</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScriptTypeStringsList([NotNull] StringBuilder sb, [NotNull] DBObjectIDStruct dbObjectIDStruct, [NotNull] SSSqlPlatforms ssSqlPlatforms)
		{
			// A view whose Tag is true is matched only by the AF type string. Otherwise every type
			// string for the object type is listed, leaving out AF for views.
			if (dbObjectIDStruct.ObjectType == ToadObjectType.View && dbObjectIDStruct.Tag != null && (bool)dbObjectIDStruct.Tag)
			{
				sb.Append(ConstStrings.SqlSysTypeName_AF_Str);
			}
			else
			{
				bool bFirstIteration = true;
				foreach (string sTypeSetStr in DoeUtils.ConvertEnumDBObjectTypeToTypeStrings(dbObjectIDStruct.ObjectType, ssSqlPlatforms))
				{
					if (dbObjectIDStruct.ObjectType == ToadObjectType.View && sTypeSetStr == ConstStrings.SqlSysTypeName_AF)
					{
						continue;
					}
					// A separator goes before every item except the first. For example, U and V
					// give 'U', 'V'.
					if (bFirstIteration)
					{
						bFirstIteration = false;
					}
					else
					{
						sb.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
					}
					sb.Append(DoeUtils.EncloseInScriptString(sTypeSetStr));
				}
			}
			return sb;
		}

		/// <summary>Opens a TSQL block of statements</summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptBlockOpen([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			sb.Append(ConstStrings.SqlKeyWord_BEGIN);
			return sb;
		}

		/// <summary>Closes a TSQL block of statements</summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptBlockClose([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			sb.Append(ConstStrings.SqlKeyWord_END);
			return sb;
		}

		/// <summary>
		/// Gets the EXECUTE AS script
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <param name="enumExecAs">EXECUTE AS type.</param>
		/// <param name="sContextName">name of the user used when impersonation is used</param>
		/// <returns>a string containing the information for EXECUTE AS</returns>
		[NotNull]
		public static StringBuilder GetScriptExecAs([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] EnumExecAs enumExecAs, [NotNull] string sContextName)
		{
			// For CALLER and SELF the keyword alone is written, so the context name is dropped.
			string sContextNameTmp = (enumExecAs == EnumExecAs.Caller || enumExecAs == EnumExecAs.Self) ? null : sContextName;
			return GetScriptExecAs(sb, scriptOptions, databaseVersion, AttributeUtils.GetScriptString(enumExecAs), sContextNameTmp);
		}

		/// <summary>
		/// Gets the EXECUTE AS script
		/// </summary>
		/// <param name="enumExecuteAsType">Specification how 'execute as' block should be processed. </param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <param name="sContextName">name of the user used when impersonation is used</param>
		/// <returns>a string containing the information for EXECUTE AS</returns>
		[NotNull]
		public static StringBuilder GetScriptExecAs([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] EnumExecuteAsType enumExecuteAsType, [NotNull] string sContextName)
		{
			return GetScriptExecAs(sb, scriptOptions, databaseVersion, AttributeUtils.GetScriptString(enumExecuteAsType), sContextName);
		}

		/// <summary>
		/// Gets the EXECUTE AS script
		/// </summary>
		/// <param name="sExecuteAsType">a EXECUTE AS settings</param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <param name="sContextName">name of the user used when impersonation is used. Can be <see langword="null"/>.</param>
		/// <returns>a string containing the information for EXECUTE AS</returns>
		[NotNull]
		public static StringBuilder GetScriptExecAs([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] string sExecuteAsType, string sContextName)
		{
			// EXECUTE AS is only written for version 9 and later. On older servers the buffer is
			// returned unchanged.
			if (databaseVersion.Major >= 9)
			{
				sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(ConstStrings.SqlDelimiter_Blank);
				sb.Append(ConstStrings.SqlKeyWord_AS).Append(ConstStrings.SqlDelimiter_Blank);
				// A context name, when given, replaces the type keyword and is written as a quoted
				// string.
				sb.Append(string.IsNullOrEmpty(sContextName) ? sExecuteAsType : DoeUtils.EncloseInScriptString(sContextName));
			}
			return sb;
		}

		/// <summary>Creates 2K5 externnal name part of a script</summary>
		/// <param name="sb">Script buffer to put result in</param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <param name="assemblyMethodReferenceID">Object ID, which is a method of the required assembly</param>
		/// <returns>The string with inserted assembly method reference ID</returns>
		[NotNull]
		public static StringBuilder GetScriptExternalName([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] DBObjectIDStruct assemblyMethodReferenceID)
		{
			// EXTERNAL NAME is written as [assembly].[class].[method] from the three parts of the
			// ID, and only for version 9 or later.
			if (databaseVersion.Major >= 9)
			{
				sb.Append(ConstStrings.SqlKeyWord_EXTERNAL_NAME).Append(ConstStrings.SqlDelimiter_Blank);
				sb.Append(DoeUtils.EncloseInSquareBrackets(assemblyMethodReferenceID.SchemaName, assemblyMethodReferenceID.ObjectName, assemblyMethodReferenceID.ChildObjectName));
			}
			return sb;
		}

		/// <summary>
		/// Get the script representing the Grants for the Object 
		/// </summary>
		/// <param name="sbBuffer">a buffer for put the script in</param>
		/// <param name="itrlObject">The Trl or Type object representing an object</param>
		/// <param name="currentOptions">ScriptOptions specific to the current context</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScriptObjectGrants([NotNull] StringBuilder sbBuffer, [NotNull] ITrlObject itrlObject, [NotNull] ScriptOptions currentOptions)
		{
			return GetScriptObjectGrants(sbBuffer, itrlObject, DBObjectIDStruct.Empty, currentOptions);
		}

		/// <summary>
		/// Get the script representing the Grants for the Object
		/// </summary>
		/// <param name="sbBuffer">a buffer for put the script in</param>
		/// <param name="itrlObject">The Trl or Type object representing an object</param>
		/// <param name="dbObjectIDStruct"><see cref="DBObjectIDStruct"/> for denoting the object, which belongs to the currently browsed <paramref name="itrlObject"/></param>
		/// <param name="currentOptions">ScriptOptions specific to the current context</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScriptObjectGrants([NotNull] StringBuilder sbBuffer, [NotNull] ITrlObject itrlObject, [NotNull] DBObjectIDStruct dbObjectIDStruct, [NotNull] ScriptOptions currentOptions)
		{
			ITrl itrl = (ITrl)itrlObject;
			if (currentOptions.ObjectPermissionsEnabled)
			{
				MainPermissionsProperties permissionsPage = dbObjectIDStruct == DBObjectIDStruct.Empty ? new MainPermissionsProperties(itrl, EnumActionType.CreateLike) : new MainPermissionsProperties(itrl, dbObjectIDStruct, EnumActionType.CreateLike);
				permissionsPage.ScriptOptions = currentOptions;
				string sMain = permissionsPage.GetPermissionsScript();
				if (!string.IsNullOrEmpty(sMain))
				{
					sbBuffer.Append(sMain);
				}
			}
			if (currentOptions.ObjectSecurablesEnabled)
			{
				// Securable permissions are scripted only for logins, users and roles. Logins are
				// skipped on Azure.
				if (itrl.Parser.Type == "LOGIN" || itrl.Parser.Type == "USER" || itrl.Parser.Type == "ROLE")
				{
					if (itrl.Parser.Type != "LOGIN" || !Utils.IsAzure(itrl.Connection))
					{
						SecurablesProperties securablesPermissionsPage = new SecurablesProperties(itrl, EnumActionType.CreateLike);
						securablesPermissionsPage.ScriptOptions = currentOptions;
						// An empty ID scripts the securables of the Trl itself. Otherwise the
						// object and database named by the ID are scripted.
						if (dbObjectIDStruct == DBObjectIDStruct.Empty)
						{
							sbBuffer.Append(securablesPermissionsPage.GetPermissionsScript());
						}
						else
						{
							sbBuffer.Append(securablesPermissionsPage.GetPermissionsScript(String.Empty, dbObjectIDStruct.ObjectName, dbObjectIDStruct.DatabaseName));
						}
					}
				}
			}
			return sbBuffer;
		}

		/// <summary>Creates the script for DECLARE clause</summary>
		/// <param name="sbScript">The buffer for the script</param>
		/// <param name="ssSqlPlatforms">Server property in order to check if <b>Azure Database</b> is the target host</param>
		/// <param name="scriptOptions">The script options</param>
		/// <param name="sVariableName">The new variable name</param>
		/// <param name="sVariableTypeScript">The new variable type</param>
		/// <param name="sVariableValueScript">OPTIONAL: The new variable value (will be scripted as it is)</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScriptDeclareVariable([NotNull] StringBuilder sbScript, [NotNull] ScriptOptions scriptOptions, [NotNull] SSSqlPlatforms ssSqlPlatforms, [NotNull] string sVariableName, [NotNull] string sVariableTypeScript, string sVariableValueScript = null)
		{
			sbScript.Append(ConstStrings.SqlKeyWord_DECLARE).Append(ConstStrings.SqlDelimiter_Blank).Append(sVariableName).Append(ConstStrings.SqlDelimiter_Blank);
			sbScript.Append(sVariableTypeScript);
			if (sVariableValueScript != null)
			{
				sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
				sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(sVariableValueScript);
			}
			AppendSemicolumn(sbScript, scriptOptions);
			return sbScript;
		}
		
		/// <summary>Creates the script for SET variable_name = clause</summary>
		/// <param name="sbScript">The buffer for the script</param>
		/// <param name="scriptOptions">The script options</param>
		/// <param name="ssSqlPlatforms">Server property in order to check if <b>Azure Database</b> is the target host</param>
		/// <param name="sVariableName">The new variable name</param>
		/// <param name="sVariableValueScript">The new variable value (will be scripted as it is)</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScriptSetVariable([NotNull] StringBuilder sbScript, [NotNull] ScriptOptions scriptOptions, [NotNull] SSSqlPlatforms ssSqlPlatforms, [NotNull] string sVariableName, [NotNull] string sVariableValueScript)
		{
			sbScript.Append(ConstStrings.SqlKeyWord_SET).Append(ConstStrings.SqlDelimiter_Blank).Append(sVariableName);
			sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
			sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(sVariableValueScript);
			AppendSemicolumn(sbScript, scriptOptions);
			return sbScript;
		}
		
		/// <summary>Creates the script for dropping temporary tables</summary>
		/// <param name="sbScript">The buffer for the script</param>
		/// <param name="scriptOptions">The script options</param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <param name="sTempTableName">The temporary table name, e.g. "#tmp_schedules"</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScripTempTable_Drop([NotNull] StringBuilder sbScript, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] string sTempTableName)
		{
			sbScript.Append(ConstStrings.SqlKeyWord_DROP).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_TABLE);
			sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(sTempTableName);
			AppendSemicolumn(sbScript, scriptOptions);
			return sbScript;
		}

		/// <summary>
		/// Opens a Stored Procedure specified with the given name and adds the given parameters
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="sStoredProcedureName">Stored procedure name</param>
		/// <param name="sSchemaName">TSQL schema name to qualify the name for safety SP invocation</param>
		/// <param name="sDatabaseName">Database for searching the db object or to execute batch statements inside</param>
		/// <param name="iesParamValues">The string collection of values to insert into the script interleaved with Parameter names (if applicable)</param>
		/// <param name="iesParamNames">The string collection to interleave &lt;iesParamValues&gt; with, so the generated sentence would be like:
		/// <para>&lt;Param_1_Name&gt; = &lt;Param_1_Value&gt;, &lt;Param_2_Name&gt; = &lt;Param_2_Value&gt;</para></param>
		/// <param name="iebCRBeforeParam">A CRLF will be inserted in the resulted script before the indexed value, if the condition is = true.</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptExecSP([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] string sStoredProcedureName,
		                                            [CanBeNull] string sSchemaName, [CanBeNull] string sDatabaseName,
		                                            [NotNull] IEnumerable<string> iesParamValues, [CanBeNull] IEnumerable<string> iesParamNames, [CanBeNull] IEnumerable<bool> iebCRBeforeParam)
		{
			sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(ConstStrings.SqlDelimiter_Blank);
			GetScriptSystemSP(sb, scriptOptions, sStoredProcedureName, sSchemaName, sDatabaseName);
			// When iebCRBeforeParam is given, element 0 decides whether the first parameter starts
			// on a new line instead of after a blank. The sequence must then hold at least one
			// element, or ElementAt throws, and this happens even when there are no parameter
			// values.
			if( iebCRBeforeParam == null || !iebCRBeforeParam.ElementAt( 0 ) )
			{
				sb.Append(ConstStrings.SqlDelimiter_Blank);
			}
			GetScriptSPParametersList(sb, scriptOptions, iesParamValues, iesParamNames, iebCRBeforeParam);
			return sb;
		}

		/// <summary>
		/// Opens sp_executesql Stored Procedure with the required parameter @statement
		/// for example, with server version &gt;= SQL Server 2005, a script is created like follows: <b>EXEC [sys].[sp_executesql] @statement =</b>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="sStoredProcedureName">Stored procedure name. May be by default = "sp_executesql" or similar SP.</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptExecSP([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] string sStoredProcedureName)
		{
			return GetScriptExecSP(sb, scriptOptions, sStoredProcedureName, null, null);
		}

		/// <summary>
		/// Opens sp_executesql Stored Procedure with the required parameter @statement
		/// for example, with server version &gt;= SQL Server 2005, a script is created like follows: <b>EXEC [sys].[sp_executesql] @statement =</b>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <param name="sStoredProcedureName">Stored procedure name. May be by default = "sp_executesql" or similar SP.</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[DoNotUse("Use GetScriptExecSP( StringBuilder, ScriptOptions, string ) instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[NotNull]
		public static StringBuilder GetScriptExecSP([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] string sStoredProcedureName)
		{
			return GetScriptExecSP(sb, scriptOptions, sStoredProcedureName, null, databaseVersion, null);
		}

		/// <summary>
		/// Opens a Stored Procedure specified with the given name and called within options
		/// for example, with server version &gt;= SQL Server 2005, a script is created like follows: <b>EXEC [sys].[a_random_sp]</b>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="sStoredProcedureName">Stored procedure name</param>
		/// <param name="sSchemaName">TSQL schema name to qualify the name for safety SP invocation</param>
		/// <param name="sDatabaseName">Database for searching the db object or to execute batch statements inside</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		[NotNull]
		public static StringBuilder GetScriptExecSP([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] string sStoredProcedureName, [CanBeNull] string sSchemaName, [CanBeNull] string sDatabaseName)
		{
			sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(ConstStrings.SqlDelimiter_Blank);
			GetScriptSystemSP(sb, scriptOptions, sStoredProcedureName, sSchemaName, sDatabaseName);
			return sb;
		}

		/// <summary>
		/// Opens a Stored Procedure specified with the given name 
		/// for example, with server version &gt;= SQL Server 2005, a script is created like follows: <b>EXEC [sys].[a_random_sp]</b>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="sStoredProcedureName">Stored procedure name</param>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <returns>The same buffer added with the appropriate script part</returns>
		/// <param name="sSchemaName">TSQL schema name to qualify the name for safety SP invocation</param>
		/// <param name="sDatabaseName">Database for searching the db object or to execute batch statements inside</param>
		[DoNotUse("Use GetScriptExecSP( StringBuilder, ScriptOptions, string, string, string ) instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[NotNull]
		public static StringBuilder GetScriptExecSP([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] string sStoredProcedureName, [CanBeNull] string sSchemaName, [NotNull] DatabaseVersion databaseVersion, [CanBeNull] string sDatabaseName)
		{
			sb.Append(ConstStrings.SqlKeyWord_EXEC).Append(ConstStrings.SqlDelimiter_Blank);
			// A missing schema falls back to dbo or sys based on the given version.
			string schemaName = string.IsNullOrEmpty(sSchemaName) ? ScriptUtils.SysOrDbo(databaseVersion) : sSchemaName;
			string[] nameParts = string.IsNullOrEmpty(sDatabaseName) ? new string[] { schemaName, sStoredProcedureName } : new string[] { sDatabaseName, schemaName, sStoredProcedureName };
			sb.Append(DoeUtils.EncloseInSquareBrackets(nameParts));
			return sb;
		}

		/// <summary>
		/// Adds the name of a Stored Procedure qualified with the schema and, optionally, the database
		/// for example, with server version &gt;= SQL Server 2005, a script is created like follows: <b>[sys].[a_random_sp]</b>
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="sStoredProcedureName">Stored procedure name</param>
		/// <param name="sSchemaName">TSQL schema name to qualify the name for safety SP invocation</param>
		/// <param name="sDatabaseName">Database for searching the db object or to execute batch statements inside</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScriptSystemSP([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] string sStoredProcedureName, [CanBeNull] string sSchemaName, [CanBeNull] string sDatabaseName)
		{
			// With no schema given, the procedure is qualified with dbo or sys depending on the
			// platform. A database name, when given, makes it a three-part name.
			string schemaName = string.IsNullOrEmpty(sSchemaName) ? ScriptUtils.SysOrDbo(scriptOptions) : sSchemaName;
			string[] nameParts = string.IsNullOrEmpty(sDatabaseName) ? new string[] { schemaName, sStoredProcedureName } : new string[] { sDatabaseName, schemaName, sStoredProcedureName };
			sb.Append(DoeUtils.EncloseInSquareBrackets(nameParts));
			return sb;
		}

		/// <summary>
		/// Adds required parameters <b>with a named value</b> to Stored Procedure script
		/// </summary>
		/// <param name="sb">The buffer having the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="iesParamValues">The string collection of values to insert into the script interleaved with Parameter names (if applicable)</param>
		/// <param name="iesParamNames">The string collection to interleave &lt;iesParamValues&gt; with, so the generated sentence would be like:
		/// <para>&lt;Param_1_Name&gt; = &lt;Param_1_Value&gt;, &lt;Param_2_Name&gt; = &lt;Param_2_Value&gt;</para></param>
		/// <param name="iebCRBeforeParam">A CRLF will be inserted in the resulted script before the indexed value, if the condition is = true.</param>
		/// <returns></returns>
		[NotNull]
		public static StringBuilder GetScriptSPParametersList([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions,
															  [NotNull] IEnumerable<string> iesParamValues, [CanBeNull] IEnumerable<string> iesParamNames,
															  [CanBeNull] IEnumerable<bool> iebCRBeforeParam)
		{
			// i starts at -1, so it equals the index of the current value after the increment.
			// That index is used to read the matching name and line-break flag with ElementAt.
			int i = -1;
			foreach (string hParam in iesParamValues)
			{
				i++;
				// A comma goes before every value except the first. For example, values "1","2"
				// with names "@a","@b" give "@a = 1, @b = 2".
				if (i > 0)
				{
					sb.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
				}
				// A true flag puts the line break after the comma, so the comma stays on the
				// preceding line. The flag sequence must be at least as long as the values, or
				// ElementAt throws.
				if (iebCRBeforeParam != null && iebCRBeforeParam.ElementAt( i ) )
				{
					// The coma must be one line, so AppendLine is called after a coma
					sb.AppendLine();
				}
				// The names must line up one-to-one with the values. A shorter names sequence
				// throws from ElementAt.
				if (iesParamNames != null)
				{
					sb.Append(iesParamNames.ElementAt(i)).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
				}
				sb.Append(hParam);
			}
			return sb;
		}

		/// <summary>Provides script for system specifiec database schema as a string</summary>
		/// <remarks>The method behaviour depends on the SQL Server platform given with the script options</remarks>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>dbo</b> else - <b>sys</b></returns>
		[NotNull]
		public static string SysOrDbo([NotNull] ScriptOptions scriptOptions)
		{
			// This decides by platform flag rather than by version number, unlike the
			// DatabaseVersion overload.
			if (scriptOptions.SSPlatforms.Is2000OrEarlier)
			{
				return ConstStrings.SqlPrincipal_dbo;
			}
			return ConstStrings.SqlPrincipal_sys;
		}

		/// <summary>Provides script for system specifiec database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>dbo</b> else - <b>sys</b></returns>
		[DoNotUse("Use SysOrDbo( scriptOptions ) instead..")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[NotNull]
		public static string SysOrDbo(DatabaseVersion databaseVersion)
		{
			if (databaseVersion.Major < 9)
			{
				return ConstStrings.SqlPrincipal_dbo;
			}
			return ConstStrings.SqlPrincipal_sys;
		}

		/// <summary>Provides script for system specifiec database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="iconnection">TSQL server connection, which we receive version from</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>dbo</b> else - <b>sys</b></returns>
		[NotNull]
		public static string SysOrDbo([CanBeNull] IConnection iconnection)
		{
			// A missing connection falls back to dbo.
			string sSys = iconnection == null ? ConstStrings.SqlPrincipal_dbo : ScriptUtils.SysOrDbo(iconnection.Version);
			return sSys;
		}

		/// <summary>Provides script for system specifiec database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="itrl">TrlObject</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>dbo</b> else - <b>sys</b></returns>
		[NotNull]
		public static string SysOrDbo([CanBeNull] ITrl itrl)
		{
			string sSys = itrl == null ? ConstStrings.SqlPrincipal_dbo : ScriptUtils.SysOrDbo(itrl.Connection);
			return sSys;
		}

		/// <summary>Provides script for 'master' specific database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>[master.dbo}</b> else - <b>[master.sys]</b></returns>
		[NotNull]
		public static string NameDB_Master(DatabaseVersion databaseVersion)
		{
			if (databaseVersion.Major < 9)	// dbo for 2000 sys for 2005
			{
				return ConstStrings.SqlPrincipal_master_dbo;
			}
			return ConstStrings.SqlPrincipal_master_sys;
		}

		/// <summary>Provides script for 'master' specific database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="iconnection">TSQL server connection, which we receive version from</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>[master.dbo}</b> else - <b>[master.sys]</b></returns>
		[NotNull]
		public static string NameDB_Master([CanBeNull] IConnection iconnection)
		{
			string sSys = iconnection == null ? ConstStrings.SqlPrincipal_master_dbo : ScriptUtils.NameDB_Master(iconnection.Version);
			return sSys;
		}

		/// <summary>Provides script for 'master' specific database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="itrl">The Trl object to build script for</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>[master.dbo}</b> else - <b>[master.sys]</b></returns>
		[NotNull]
		public static string NameDB_Master([CanBeNull] ITrl itrl)
		{
			string sSys = itrl == null ? ConstStrings.SqlPrincipal_master_dbo : ScriptUtils.NameDB_Master(itrl.Connection);
			return sSys;
		}

		/// <summary>Provides script for 'msdb' specific database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="databaseVersion">The database version object, which denotes version of the server, we execute the generated script on</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>[msdb.dbo}</b> else - <b>[msdb.sys]</b></returns>
		[NotNull]
		public static string NameDB_Msdb(DatabaseVersion databaseVersion)
		{
			if (databaseVersion.Major < 9)	// dbo for 2000 sys for 2005
			{
				return ConstStrings.SqlPrincipal_msdb_dbo;
			}
			return ConstStrings.SqlPrincipal_msdb_sys;
		}

		/// <summary>Provides script for 'msdb' specific database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="iconnection">TSQL server connection, which we receive version from</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>[msdb.dbo}</b> else - <b>[msdb.sys]</b></returns>
		[NotNull]
		public static string NameDB_Msdb([CanBeNull] IConnection iconnection)
		{
			string sSys = iconnection == null ? ConstStrings.SqlPrincipal_msdb_dbo : ScriptUtils.NameDB_Msdb(iconnection.Version);
			return sSys;
		}

		/// <summary>Provides script for 'msdb' specific database schema as a string</summary>
		/// <remarks>The method behaviour depends on local SQL Server version (version of the Server connection we use to build Tsql script)</remarks>
		/// <param name="itrl">The Trl object to build script for</param>
		/// <returns>If server's version is earlier than <strong>SQL Server 2005</strong> - <b>[msdb.dbo}</b> else - <b>[msdb.sys]</b></returns>
		[NotNull]
		public static string NameDB_Msdb([CanBeNull] ITrl itrl)
		{
			string sSys = itrl == null ? ConstStrings.SqlPrincipal_msdb_dbo : ScriptUtils.NameDB_Msdb(itrl.Connection);
			return sSys;
		}



		/// <summary>
		/// Converts string containing a sourceCode into a commented script
		/// </summary>
		/// <param name="sb">buffer of the resulting script text</param>
		/// <param name="scriptingOptions">Options how a script is going to be converted</param>
		/// <param name="asTexts">is a sourceCode for conversion in the form of one string or an array of strings</param>
		/// <returns><b>true</b> - in case where received sourceCode have been converted, <b>false</b> - otherwise.</returns>
		public static bool GetScriptConvertToComments([NotNull] StringBuilder sb,
													  [NotNull] ScriptMachine.ScriptingOptions scriptingOptions,
													  [NotNull] params string[] asTexts)
		{
			bool bResultConverted = false;
			// CommentType is a flag set. The block-comment style wins over the line-comment style
			// when both bits are set.
			BitVector32 bvTemp = new BitVector32((int)scriptingOptions.Behaviour.CommentType);
			if (bvTemp[(int)ScriptMachine.ScriptingBehaviour.CommentTypes.UseAsterisk])
			{
				sb.Append(ConstStrings.SqlComment_SlashAsterisk);
				foreach (string sText in asTexts)
				{
					sb.Append(sText);
				}
				sb.Append(ConstStrings.SqlComment_AsteriskSlash);
				bResultConverted = true;
			}
			else if (bvTemp[(int)ScriptMachine.ScriptingBehaviour.CommentTypes.UseMinimums])
			{
				// A line comment covers only the first line. Texts containing newlines are not
				// fully commented by this branch.
				sb.Append(ConstStrings.SqlComment_TwoMinuses).Append(' ');
				foreach (string sText in asTexts)
				{
					sb.Append(sText);
				}
				bResultConverted = true;
			}
			// False means neither comment style is enabled and nothing was written to sb.
			return bResultConverted;
		}

		/// <summary>
		/// Get a header for a script (i.e. comment) describing each object which is a result of scripting activities
		/// </summary>
		/// <param name="objectOwner">database schema, contaning an object named <paramref name="objectParentName"/></param>
		/// <param name="objectName">a single name for a object</param>
		/// <param name="objectParentName">The name of the object that is the parent of the object that is being commented</param>
		/// <param name="objectTypeEnum">The TSQL object type</param>
		/// <param name="scriptOptions">The data busket with individual script options which should be applied within recent changes</param>
		/// <returns></returns>
		[NotNull]
		public static string GetScriptHeader(string objectOwner, string objectName, string objectParentName, ToadObjectType objectTypeEnum, [NotNull] ScriptOptions scriptOptions)
		{
			string sTemp = string.Empty;

			// The schema is shown only when qualification is on and an owner is known. A parent
			// name is placed between the schema and the object.
			if (scriptOptions.SchemaQualifyEnabled && !string.IsNullOrEmpty(objectOwner))
			{
				if (string.IsNullOrEmpty(objectParentName))
				{
					sTemp = string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(objectOwner), DoeUtils.EncloseInSquareBrackets(objectName));
				}
				else
				{
					sTemp = string.Format("{0}.{1}.{2}", DoeUtils.EncloseInSquareBrackets(objectOwner), DoeUtils.EncloseInSquareBrackets(objectParentName), DoeUtils.EncloseInSquareBrackets(objectName));
				}
			}
			else if (string.IsNullOrEmpty(objectParentName))
			{
				sTemp = DoeUtils.EncloseInSquareBrackets(objectName);
			}
			else
			{
				sTemp = string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(objectParentName), DoeUtils.EncloseInSquareBrackets(objectName));
			}
			// The header includes the current local time in general format, so two runs give
			// different text.
			string sHeader = string.Format("/****** Object: {0} {1}   Script Date: {2} ******/", objectTypeEnum.GlobalizedName(), sTemp, DateTime.Now.ToString("G"));
			return sHeader;
		}

		/// <summary>
		/// Sets up a database "use" statement inside the given script to be executed in the specific database context
		/// </summary>
		/// <param name="sDatabaseName">The database object will be searched in</param>
		/// <param name="sb">The <see cref="System.String">script string</see></param>
		/// <param name="scriptOptions">The required ScriptOptions instance</param>
		/// <seealso cref="ScriptMachine.ScriptingOptions"/>
		public static void GetScriptChangeDB(string sDatabaseName, [NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			ScriptingOptions localScriptingOptions = ConvertToScriptingOptions(scriptOptions);
			ScriptMachine.GetScriptChangeDB(sDatabaseName, sb, localScriptingOptions);
		}

		/// <summary>Creates a list of strings from the given collection, each separated with a comma character.</summary>
		/// <param name="ieStrings">Collection of string values, when empty or null will return empty string</param>
		/// <param name="sb">The StringBuilder</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>List of comma-separated elements</returns>
		[NotNull]
		public static StringBuilder GetScriptList([NotNull] IEnumerable<string> ieStrings, [NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			GetScriptList(ieStrings.Cast<object>(), sb, scriptOptions);
			return sb;
		}

		/// <summary>Creates a list of strings from the given collection, each separated with a comma character.
		/// Items are converted with their ToString()</summary>
		/// <param name="ienumObjectItems">Collection of objects, when empty or null will return empty string</param>
		/// <param name="sb">The StringBuilder</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>List of comma-separated elements</returns>
		[NotNull]
		public static StringBuilder GetScriptList([NotNull] IEnumerable<object> ienumObjectItems, [NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			Action<object, StringBuilder> processObject = delegate(object oItemScriptablePar, StringBuilder sbPar)
						{
							IConvertible iConv = oItemScriptablePar as IConvertible;
							sbPar.Append(iConv == null ? oItemScriptablePar.ToString() : iConv.ToString());
							return;
						};
			ScriptingOptions scriptingOptions = ConvertToScriptingOptions(scriptOptions);
			ScriptMachine.GetScriptList(ienumObjectItems, processObject, sb, scriptingOptions);
			return sb;
		}

		/// <summary>
		/// Add to the script the object without modifications comparing to original script
		/// </summary>
		/// <param name="dbObjectIDStruct">ID of the db object</param>
		/// <param name="qp5ParserDocument">Original script of the object</param>
		/// <param name="sb">The StringBuilder parameter containing the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		public static void GetScriptObjectOriginal([NotNull] DBObjectIDStruct dbObjectIDStruct, [NotNull] QP5ParserDocument qp5ParserDocument, [NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			// nPrefixLength is the offset in the source script up to which text has already been
			// copied into sb (or deliberately dropped). Every later copy starts from it, so it
			// must only move forward.
			int nPrefixLength = 0;
			int nOffsetSQLCommand;
			// With AlterBodyScript, the leading CREATE keyword is replaced by ALTER. Any text
			// before the command (comments, SET lines) is copied first, then ALTER is written,
			// then the CREATE keyword is skipped. For example, a command offset of 20 gives
			// nPrefixLength = 20 + CREATE.Length = 26.
			if (scriptOptions.AlterBodyScript)
			{
				nOffsetSQLCommand = QP5Parser.GetSQLCommandStartOffset(qp5ParserDocument);
				// An offset of zero means the command starts the script, so there is no prefix to
				// copy.
				if (nOffsetSQLCommand > 0)
				{
					sb.Append(qp5ParserDocument.Script, 0, nOffsetSQLCommand);
				}
				sb.Append(ConstStrings.SqlKeyWord_ALTER);
				// This assumes the keyword at the command offset is exactly CREATE as long as
				// ConstStrings.SqlKeyWord_CREATE. A different length would cut or duplicate
				// characters of the body.
				nPrefixLength = nOffsetSQLCommand + ConstStrings.SqlKeyWord_CREATE.Length;
			}
			// This copies the script from the last copied offset up to nOffsetPar, then skips
			// nLengthToRemovePar characters, so the caller can write a replacement there. A length
			// of 0 copies only and skips nothing. nOffsetPar must be >= nPrefixLength, or Append
			// gets a negative count and throws.
			Action<int, int> AddScriptPartUpToOffset = delegate(int nOffsetPar, int nLengthToRemovePar)
						{
							sb.Append(qp5ParserDocument.Script, nPrefixLength, nOffsetPar - nPrefixLength);
							nPrefixLength = nOffsetPar + nLengthToRemovePar;
							return;
						};
			Action<bool> AdjustNamePart;
			// Names are rewritten only when a schema is known. Otherwise the script is copied as
			// is, apart from the optional CREATE to ALTER change.
			if ( !string.IsNullOrEmpty( dbObjectIDStruct.SchemaName ) )
			{
				// The positions are reversed so that index 0 is the object name and index 1, when
				// present, is the schema. Each Point holds an offset in X and a length in Y.
				var objectNamesPostions =
						QP5Parser.GetSQLObjectNamesPositions( qp5ParserDocument, dbObjectIDStruct.ObjectType, 0 ).Reverse().ToArray();
				AdjustNamePart =
					delegate(bool bUseChildObjectNamePar)
						{
							// These are lazy tri-state caches. Null means the comparison has not
							// run yet, so the script substring is parsed at most once per call of
							// AdjustNamePart.
							bool? bReplaceObjectName = null;
							bool? bReplaceSchemaName = null; // means that there are no names for checking
							// The received <Point>s lay in the string in reversed order
							int nOffsetObject = objectNamesPostions[0].X;
							int nLengthObject = objectNamesPostions[0].Y;
							int nOffsetSchema = -1;
							int nLengthSchema = -1;
							if (objectNamesPostions.Length > 1)
							{
								nOffsetSchema = objectNamesPostions[1].X;
								nLengthSchema = objectNamesPostions[1].Y;
							}
							string sObjectName = bUseChildObjectNamePar ? dbObjectIDStruct.ChildObjectName : dbObjectIDStruct.ObjectName;
							Func<bool> replaceObjectName =
								() =>
									{
										if (!bReplaceObjectName.HasValue)
										{
											string sObjectNameInScript;
											ScriptUtils.ParseNameInScript(
												qp5ParserDocument.Script.Substring(nOffsetObject, nLengthObject),
												out sObjectNameInScript);
											// Brackets are stripped before comparing, so
											// [Customer] and Customer count as the same name and
											// are not rewritten.
											bReplaceObjectName = 0 != DoeUtils.CompareDBObjectsNames(sObjectNameInScript, sObjectName, false);
										}
										return bReplaceObjectName.Value;
									};
							Func<bool> replaceSchemaName =
								() =>
									{
										if (!bReplaceSchemaName.HasValue)
										{
											if (objectNamesPostions.Length > 1)
											{
												string sSchemaNameInScript;
												ScriptUtils.ParseNameInScript(
													qp5ParserDocument.Script.Substring(nOffsetSchema, nLengthSchema),
													out sSchemaNameInScript);
												bReplaceSchemaName = 0 != DoeUtils.CompareDBObjectsNames(sSchemaNameInScript, dbObjectIDStruct.SchemaName, false);
											}
											else
											{
												bReplaceObjectName = false;
											}
										}
										return bReplaceSchemaName.Value;
									};
							// When schema qualification is on, a name without a schema part is
							// always rewritten, and so is a name whose object or schema differs.
							// The whole span from the schema (or the object when there is no
							// schema) to the end of the object name is replaced by
							// [schema].[object].
							if (scriptOptions.SchemaQualifyEnabled)
							{
								// The || short-circuits. replaceSchemaName only runs when the
								// object names match, and the Length check comes first, so
								// objectNamesPostions[1] is read only when it exists.
								if (objectNamesPostions.Length <= 1 || replaceObjectName() || replaceSchemaName())
								{
									// For a two-part name the removed span covers "schema.object".
									// For example, a schema at 7 and an object at 12 with length 8
									// give a removed length of 12 + 8 - 7 = 13.
									int nOffcetToUpToCurrentFrame = objectNamesPostions.Length > 1 ? nOffsetSchema : nOffsetObject;
									AddScriptPartUpToOffset(nOffcetToUpToCurrentFrame,
															nOffsetObject + nLengthObject - nOffcetToUpToCurrentFrame);
									sb.Append(DoeUtils.EncloseInSquareBrackets(dbObjectIDStruct.SchemaName, sObjectName));
								}
							}
							else
							{
								if (objectNamesPostions.Length > 1)
								{
									AddScriptPartUpToOffset(nOffsetSchema, nOffsetObject - nOffsetSchema);
								}
								if (replaceObjectName())
								{
									AddScriptPartUpToOffset(nOffsetObject, nLengthObject);
									sb.Append(DoeUtils.EncloseInSquareBrackets(sObjectName));
								}
							}
							return;
						};
				// For an object with a child (such as a trigger or an index on a table), the first
				// pass rewrites the child's own name. The second pass fetches the positions of the
				// parent name and rewrites that too.
				bool bHasChildObject = !string.IsNullOrEmpty(dbObjectIDStruct.ChildObjectName);
				AdjustNamePart(bHasChildObject);
				if (bHasChildObject)
				{
					// Passing 1 requests the positions of the parent (second) name in the
					// statement. This relies on the parser returning them after the child name in
					// the script, because AddScriptPartUpToOffset cannot go backwards.
					objectNamesPostions =
						QP5Parser.GetSQLObjectNamesPositions(qp5ParserDocument, dbObjectIDStruct.ObjectType, 1).Reverse().ToArray();
					// After Reverse, the last element is the first position in source order.
					// Copying up to it flushes the text between the child name and the parent name
					// before the second pass.
					var nOffsetAfterChildObject = objectNamesPostions[objectNamesPostions.Length - 1].X;
					AddScriptPartUpToOffset(nOffsetAfterChildObject, 0);
					AdjustNamePart(!bHasChildObject);
				}
			}
			// This always runs, so the tail of the script after the last rewritten name, or the
			// whole script when nothing was rewritten, is copied.
			AddScriptPartUpToOffset(qp5ParserDocument.Script.Length, 0); // the rest of the script
			return;
		}

		/// <summary>Gets database object name without enclosing square brackets. E.g. for the name in the script
		/// <para>[SimpleTable1]</para>
		/// the sObjectName will have the value <b>SimpleTable1</b>
		/// </summary>
		/// <param name="sNameInScript">The name as written in the original script</param>
		/// <param name="sObjectName">Output parameter - equal to the name of the database object</param>
		/// <returns><b>true</b> if the name was bracketed</returns>
		public static bool ParseNameInScript([NotNull] string sNameInScript, out string sObjectName)
		{
			bool result;
			// This strips one pair of enclosing brackets and turns each escaped "]]" inside into a
			// single "]". For example, "[a]]b]" gives "a]b". Names that do not start with '[' are
			// returned unchanged.
			StringBuilder sbUnbracketed = new StringBuilder(sNameInScript.Length);
			char[] charArray = sNameInScript.ToCharArray();
			// This indexes [0] directly, so an empty sNameInScript throws
			// IndexOutOfRangeException.
			if (charArray[0] == '[')
			{
				result = true;
				// The loop stops before the last character, which is taken to be the closing
				// bracket.
				for (int i = 1; i < charArray.Length - 1; i++) // skip the brackets
				{
					sbUnbracketed.Append(charArray[i]);
					if (charArray[i] == ']')
					{
						// This skips the second ']' of an escaped pair, so it is not appended
						// again.
						i++;
						if (charArray[i] != ']')
						{
							new ArgumentOutOfRangeException("sNameInScript", sNameInScript,
															"The single char ']' inside a database object name is not allowed.");
						}
					}
				}
				sObjectName = sbUnbracketed.ToString();
			}
			else
			{
				sObjectName = sNameInScript;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Copies the script replacing the given text pieces with spaces
		/// </summary>
		/// <param name="iePointPositions">Offsets (X) and lengths (Y) of the pieces to replace</param>
		/// <param name="qp5ParserDocument">The original script</param>
		/// <param name="sb">string buffer</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		public static void ReplacePositionsBySpaces([NotNull] IEnumerable<Point> iePointPositions, [NotNull] QP5ParserDocument qp5ParserDocument, [NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions)
		{
			// The iePointPositions are expected in ascending offset order and must not overlap,
			// because the copy position only moves forward.
			int nPrefixLength = 0;
            Action<int, int> AddScriptPartUpToOffset = delegate(int nOffsetPar, int nLengthToRemovePar)
						{
							sb.Append(qp5ParserDocument.Script, nPrefixLength, nOffsetPar - nPrefixLength);
							sb.Append(new string(' ', nLengthToRemovePar - nOffsetPar));
							nPrefixLength = nLengthToRemovePar;
						};
			// Each Point holds an offset (X) and a length (Y). The second argument passed on is
			// the end offset X + Y.
			foreach (Point p in iePointPositions)
			{
				int nOffset = p.X;
				int nLength = p.Y;
				AddScriptPartUpToOffset(nOffset, nOffset + nLength);
			}
			// This copies whatever follows the last replaced piece. When there are no positions,
			// that is the whole script.
			sb.Append(qp5ParserDocument.Script, nPrefixLength, qp5ParserDocument.Script.Length - nPrefixLength); // the rest
		}

		/// <summary>
		/// Auxilary cast method to convert versions of the Scripting calling logic
		/// </summary>
		/// <param name="scriptOptions">The scriptOtions to convert from</param>
		/// <returns>New version of the scripting options</returns>
		[Pure]
		public static ScriptingOptions ConvertToScriptingOptions(ScriptOptions scriptOptions)
		{
			ScriptingOptions scriptingOptions = ScriptingOptions.Default;

			ScriptingBehaviour scriptingBehaviour = scriptingOptions.Behaviour;
			// DelimitersUsingVal is a flag set. BitVector32 lets single flags be switched on and
			// off before the value is written back at the end.
			var bvDelimUsing = new BitVector32((int)scriptingBehaviour.DelimitersUsingVal);

			// With batch separators on, the batch separator and the statement terminator are both
			// enabled. Default delimiter strings are added only where none are set, so existing
			// entries are kept.
			if (scriptOptions.BatchSeparatorEnabled)
			{
				bvDelimUsing[ScriptingBehaviour.DelimitersUsingVackValueSeparator] = true;
				// DelimitersVal can be null in the default options, so the dictionary is created
				// on demand. Its capacity of 2 fits the two entries added here.
				if (scriptingOptions.DelimitersVal == null)
				{
					scriptingOptions.DelimitersVal = new Dictionary<Delimiters, string>(2);
				}
				if (!scriptingOptions.DelimitersVal.ContainsKey(Delimiters.BatchSeparator))
				{
					scriptingOptions.DelimitersVal.Add(Delimiters.BatchSeparator,
						ScriptingOptions.GetDelimiterDefault(Delimiters.BatchSeparator));
				}

				bvDelimUsing[ScriptingBehaviour.DelimitersUsingStatementTerminator] = true;
				if (!scriptingOptions.DelimitersVal.ContainsKey(Delimiters.CommandEnd))
				{
					scriptingOptions.DelimitersVal.Add(Delimiters.CommandEnd, ScriptingOptions.GetDelimiterDefault(Delimiters.CommandEnd));
				}
			}
			else
			{
				bvDelimUsing[ScriptingBehaviour.DelimitersUsingVackValueSeparator] = false;
			}
			// ScriptingBehaviour is assigned back to scriptingOptions.Behaviour, so the flag
			// changes are stored only through this copy.
			scriptingBehaviour.DelimitersUsingVal = (ScriptMachine.DelimitersUsing)bvDelimUsing.Data;
			scriptingOptions.Behaviour = scriptingBehaviour;
			// The target server versions come from scriptOptions, so version-dependent output
			// matches the caller's context.
			scriptingOptions.VersionsTarget = scriptOptions.Versions;

			return scriptingOptions;
		}

		/// <summary>Opens the script from the StringBuilder parameter in a new editor with the given caption.</summary>
		/// <param name="sb">Source StringBuilder object with the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="itrl">The Trl object the script is built for</param>
		/// <param name="editorCaption">The title of the editor windows</param>
		/// <returns></returns>
		[NotNull]
		public static EditorForm OpenScriptInEditor([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] ITrl itrl, [NotNull] string editorCaption)
		{
			EditorForm editor = OpenScriptInEditor(sb, scriptOptions, itrl);
			if (editor == null)
			{
				return editor;
			}
			((DocumentForm)editor).DocumentAlias = editorCaption;
			// The editor starts in the unmodified state, even though the script was loaded into
			// it.
			editor.EditorControl.IsModified = false;
			return editor;
		}

		/// <summary>Opens the script from the StringBuilder parameter in a new editor.</summary>
		/// <param name="sb">Source StringBuilder object with the script</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="itrl">The Trl object the script is built for</param>
		/// <returns></returns>
		[NotNull]
		public static EditorForm OpenScriptInEditor([NotNull] StringBuilder sb, [NotNull] ScriptOptions scriptOptions, [NotNull] ITrl itrl)
		{
			EditorForm editorForm = null;

			// Editor windows must be created on the UI thread, so calls from other threads are
			// passed to it and the result is returned.
			if (Global.InvokeRequired)
			{
				editorForm = (EditorForm)Global.Invoke(new Func<StringBuilder, ScriptOptions, ITrl, EditorForm>(ScriptUtils.OpenScriptInEditor), sb, scriptOptions, itrl);
			}
			else
			{
				// An empty buffer opens no editor and returns null.
				if (sb.Length > 0)
				{
					StringBuilder sbFinal = sb;
					// Except on Azure, a USE statement is placed before the script. Azure is
					// skipped because it does not switch databases this way. Objects that are not
					// in a schema are opened in master.
					if (scriptOptions != null)
					{
						if (!scriptOptions.SSPlatforms.IsAzure)
						{
							string sSchema = itrl.Parser.Schema;
							if (itrl is ITrlType)
							{
								var iType = (ITrlType)itrl;
								if (!iType.InSchema)
								{
									sSchema = "master";
								}
							}
							sbFinal = new StringBuilder(DefaultObjectScriptLength + sb.Length);
							ScriptUtils.GetScriptChangeDB(sSchema, sbFinal, scriptOptions);
							sbFinal.Append(sb.ToString());
						}
					}
					editorForm = OpenScriptInEditor(sbFinal.ToString(), itrl);
				}
			}
			return editorForm;
		}

		/// <summary>Opens the given script in a new editor.</summary>
		/// <param name="script">Script to replace the content of the editor (<see cref="EditorForm.ReceiveSqlResetCursor"/>)</param>
		/// <param name="itrl">The Trl object the script is built for</param>
		/// <returns>reference to a <see cref="EditorForm"/> object, which was build for the given parameters</returns>
		[NotNull]
		public static EditorForm OpenScriptInEditor([NotNull] string script, [NotNull] ITrl itrl)
		{
			EditorForm editorForm = null;

			if (Global.InvokeRequired)
			{
				editorForm = (EditorForm)Global.Invoke(new Func<string, ITrl, EditorForm>(ScriptUtils.OpenScriptInEditor), script, itrl);
			}
			else
			{
				// A copy of the Trl with Schema cleared is made only to ask whether the object
				// type is bound to a database, and so whether to select that database in the
				// editor.
				ITrl itrlTmp = TrlScheme.CreateTrl(new TrlParser(itrl) { Schema = null }.Trl, itrl.Connection);
				if (itrlTmp.InSchema())
				{
					editorForm = OpenScriptInEditor(script, itrl.Connection, itrl.Parser.Schema);
				}
				else
				{
					editorForm = OpenScriptInEditor(script, itrl.Connection, null);
				}
			}
			return editorForm;
		}

		/// <summary>Opens any the given script in a new Editor form with reset focus carret (cursor)</summary>
		/// <param name="script">Script to replace the content of the editor (<see cref="EditorForm.ReceiveSqlResetCursor"/>)</param>
		/// <param name="iconnection">The connection for the editor</param>
		/// <param name="database">The database for the SQL server connection</param>
		/// <returns>reference to a <see cref="EditorForm"/> object, which was build for the given parameters</returns>
		[NotNull]
		public static EditorForm OpenScriptInEditor([NotNull] string script, [NotNull] IConnection iconnection, [CanBeNull] string database)
		{
			EditorForm editorForm = null;

			if (Global.InvokeRequired)
			{
				editorForm = (EditorForm)Global.Invoke(new Func<string, IConnection, string, EditorForm>(ScriptUtils.OpenScriptInEditor), script, iconnection, database);
			}
			else if (!String.IsNullOrEmpty(script))
			{
				editorForm = EditorForm.NewEditorForm();
				editorForm.ReceiveSqlResetCursor(script);
				((DocumentForm)editorForm).Connection = iconnection;
				if (!String.IsNullOrEmpty(database))
				{
					editorForm.SelectedDatabase = database;
				}
            }

			return editorForm;
		}

		/// <summary>Generates a credential script based on the options provided</summary>
		/// <param name="sbScript">Script to append</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <param name="enumActionType">The action to script</param>
		/// <param name="sCredentialName">Selected credential name</param>
		/// <param name="sIdentity">Identity name</param>
		/// <param name="sSecret">Password property value</param>
		/// <returns>input StringBuilder with script</returns>
		public static StringBuilder GetScriptCredential([NotNull] StringBuilder sbScript, [NotNull] ScriptOptions scriptOptions, [NotNull] EnumActionType enumActionType,
														[NotNull] string sCredentialName, [NotNull] string sIdentity, [CanBeNull] string sSecret)
		{
			// CreateLike produces no credential script. Drop writes only the name, while the other
			// actions also write IDENTITY and, when a secret is given, SECRET.
			if (enumActionType != EnumActionType.CreateLike)
			{
				sbScript.Append(AttributeUtils.GetScriptString(enumActionType)).Append(ConstStrings.SqlDelimiter_Blank);
				sbScript.Append(ConstStrings.SqlKeyWord_CREDENTIAL);
				sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInSquareBrackets(sCredentialName));
				if (enumActionType != EnumActionType.Drop)
				{
					sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_WITH_IDENTITY).Append(ConstStrings.SqlDelimiter_Blank);
					sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(sIdentity));
					if (sSecret != null)
					{
						sbScript.Append(ConstStrings.SqlDelimiter_Comma);
						sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_SECRET).Append(ConstStrings.SqlDelimiter_Blank);
						sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
						// The secret goes through PasswordToScriptString with the script options,
						// which decide how it appears in the script.
						sbScript.Append(DoeUtils.PasswordToScriptString(sSecret, scriptOptions));
					}
				}
				AppendSemicolumn(sbScript, scriptOptions);
			}
			return sbScript;
		}

		/// <summary>Gets a TSQL script command "sp_configure" executed in the master database</summary>
		/// <param name="sbScript">Source-output StringBuilder for the given results</param>
		/// <param name="enumServerConfigureOptions">The Server configuration option to deal with</param>
		/// <param name="nnValueTarget">(OPTIONAL) - the desired valueof the Option or null (Nullable) to don't care about value</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>TSQL script</returns>
		[NotNull]
		public static StringBuilder GetScriptSp_Configure([NotNull] StringBuilder sbScript, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] EnumServerConfigureOptions enumServerConfigureOptions, int? nnValueTarget)
		{ // usage: sp_configure [ [ @configname = ] name[ , [ @configvalue = ] value ]
			// sp_configure is always called in master, qualified with the default system schema.
			GetScriptExecSP(sbScript, scriptOptions, ConstStrings.SysName_sp_configure, null, "master");
			sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SysNameParam_configname).Append(ConstStrings.SqlDelimiter_Blank);
			sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
			sbScript.Append(DoeUtils.EncloseInScriptString(Doe.ServerProperties.ServerProperties.ConfigOptionsNames[enumServerConfigureOptions]));
			// Without a value the call only names the option, which reports its current setting.
			if (nnValueTarget.HasValue)
			{
				sbScript.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SysNameParam_configvalue);
				sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
				sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(nnValueTarget.Value.ToString());
			}
			AppendSemicolumn(sbScript, scriptOptions);
			return sbScript;
		}
		
		/// <summary>Gets a TSQL script command creating a temporary table for the sp_configure results</summary>
		/// <param name="sbScript">Source-output StringBuilder for the given results</param>
		/// <param name="sTempTableName">Temporary table name</param>
		/// <param name="scriptOptions">ScriptOptions specific to the given context</param>
		/// <returns>TSQL script</returns>
		[NotNull]
		public static StringBuilder GetScriptTempTable_Sp_Configure([NotNull] StringBuilder sbScript, [NotNull] ScriptOptions scriptOptions, [NotNull] DatabaseVersion databaseVersion, [NotNull] string sTempTableName)
		{
			sbScript.Append(ConstStrings.SqlKeyWord_CREATE).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_TABLE);
			sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(sTempTableName).Append(ConstStrings.SqlDelimiter_Blank);
			// build the columns
			sbScript.Append(@"(name nvarchar(35), minimum int, maximum int, config_value int, run_value int)");
			AppendSemicolumn(sbScript, scriptOptions);
			return sbScript;
		}
	}
}
