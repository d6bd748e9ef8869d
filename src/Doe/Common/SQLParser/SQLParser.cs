/*
 * Collects regular-expression templates for scanning SQL Server text: comments, string and integer
 * literals, object names, the AS keyword and WITH CHECK OPTION, plus Windows version and IPv4
 * patterns. Small templates are concatenated into larger constants, and named groups let callers
 * extract content such as literal text, name parts or a body. Static properties compile selected
 * templates on first access and cache them in private static fields. The version and address
 * helpers run those cached expressions against caller strings.
 */
using System.Text.RegularExpressions;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.SQLParser
{
    public abstract class SQLParser
    {
        /// <summary>
        /// The templates use spaces only for layout, so any template containing spaces must be
        /// compiled with IgnorePatternWhitespace, as this set does, or the spaces become literal.
        /// </summary>
        public const RegexOptions CommonRegexOptions = RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture
                                                     | RegexOptions.Compiled | RegexOptions.Singleline
                                                     | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant;

        /// <summary>
        /// These lookarounds check for a neighbouring whitespace character or a string edge without
        /// consuming it, so matches exclude the delimiter.
        /// </summary>
        public const string StartWWhitespaceRegexTmpl = @"(?<=\s|^)";
        public const string EndWWhitespaceRegexTmpl = @"(?=\s|$)";
        public const string WhitespacesDelimiterRegexTmpl = @"(?=\s|$)\s+(?<=\s|^)";

        /// <summary>
        /// The delimiters are comma, semicolon, parentheses, @ and =. The next template adds
        /// whitespace.
        /// </summary>
        public const string NonWhitespaceNonSQLIdentifierCharsTmpl = @",;\(\)@\=";
        public const string NonSQLIdentifierCharsTmpl = @",;\(\)@\=\s";
        public const string NonSQLIdentifierCharTmpl = @"["+ NonSQLIdentifierCharsTmpl + @"]";
        /// <summary>
        /// The lookbehind accepts the start of text or a preceding run of delimiters. The lookahead
        /// on the following line is the mirror image.
        /// </summary>
        public const string StartWNonSQLIdentifierCharTmpl = @"(?<="+NonSQLIdentifierCharTmpl+@"+|^)";
        public const string EndWNonSQLIdentifierCharTmpl = @"(?="+NonSQLIdentifierCharTmpl+@"+|$)";
        /// <summary>
        /// This accepts only delimiters between the match and the end of text, so a word matches
        /// only as the last token, optionally followed by ";" or spaces.
        /// </summary>
        public const string EndOnlyWNonSQLIdentifierCharTmpl = @"(?="+NonSQLIdentifierCharTmpl+@"*$)";

        public const string CommentsSQLRegexTmpl = @"( --.*?(\n|\z) ) | ( /\*.*?\*/ )";
        public const string StringConstsSQLContent_GroupName = "string_const_content";
        /// <summary>
        /// N'abc' and 'abc' both put abc into the content group, without the quotes.
        /// </summary>
        public const string StringConstsSQLRegexTmpl = @"( N?'(?<"+StringConstsSQLContent_GroupName+@">.*?)' )";
        public const string IntConstsSQLContent_GroupName = "int_const_content";
        /// <summary>
        /// "-42" and "+7" are captured with their sign.
        /// </summary>
        public const string IntConstsSQLRegexTmpl = @"(?<" + IntConstsSQLContent_GroupName + @"> (\-|\+)?\d+ )";
        /// <summary>
        /// Comments and strings share one alternation, so the leftmost start wins. In '--x' the
        /// string begins first, so the -- is taken as string content, not as a comment.
        /// </summary>
        public const string StringConstsAndCommnetsSQLRegexTmpl = @"(( --.*?(\n|\z) ) | ( /\*.*?\*/ )|( N?'(?<" + StringConstsSQLContent_GroupName + @">.*?)' ))";

        public const string ObjectNameContent_GroupName = "name";
        /// <summary>
        /// [My]]Table] yields name My]]Table: the outer brackets are stripped, and the doubled
        /// bracket is kept as written.
        /// </summary>
        public const string ObjectSquareBracketedNameRegexTmpl = @"( (\[)(?<"+ObjectNameContent_GroupName+@"> ([^\]]*?\]\][^\]]*?)+| ([^\]]+?) )(\]) )";
        public const string ObjectQuotedNameRegexTmpl = @"( (\"")(?<" + ObjectNameContent_GroupName + @"> ([^\""]*?\""\""[^\""]*?){{1,}} | ([^\""]+?) )(\"") )";
        /// <summary>
        /// A plain name is any run of characters outside the delimiter set.
        /// </summary>
        public const string ObjectSimpleNameRegexTmpl = @"[^" + NonSQLIdentifierCharsTmpl + @"]+";
        /// <summary>
        /// Every spelling fills the same "name" group, so callers read one group whichever form
        /// matched.
        /// </summary>
        public const string ObjectBracketedNameRegexTmpl = @"(" + ObjectSquareBracketedNameRegexTmpl + @"" + @"|" + ObjectQuotedNameRegexTmpl + @"" + @"|(?<" + ObjectNameContent_GroupName + @"> " + ObjectSimpleNameRegexTmpl + @"))";
        /// <summary>
        /// Later parts are optional and dot-separated. Because .NET keeps every capture of a
        /// repeated group, [dbo].[T] gives name Captures "dbo", "T", and Group.Value returns the
        /// last one, "T".
        /// </summary>
        public const string ObjectBracketed2NamesRegexTmpl = @"(" + ObjectBracketedNameRegexTmpl + @")(" + @"\." + @"(" + ObjectBracketedNameRegexTmpl + @"))?";
        public const string ObjectBracked3NamesRegexTmpl = @"(" + ObjectBracketed2NamesRegexTmpl + @")(" + @"\." + @"(" + ObjectBracketedNameRegexTmpl + @"))?";

        public const string CommentsAndQuotedConstsTmpl = @"(( --.*?(\n|\z) ) | ( /\*.*?\*/ )|( (\"")(?<" + ObjectNameContent_GroupName + @"> ([^\""]*?\""\""[^\""]*?){{1,}} | ([^\""]+?) )(\"") ))";

        public const string SQLWordAs_GroupName = "as";
        public const string SQLWordWithCheckOptions_GroupName = "checkopt";
        public const string AnyBody_GroupName = "body";
        public const string ColumnsStart_GroupName = "columns_start";
        public const string Parameter_GroupName = "param";
        public const string DefaultValue_GroupName = "default";

        public const string SQLWordAsTmpl = StartWNonSQLIdentifierCharTmpl + @"(?<" + SQLWordAs_GroupName + @">AS)" + EndWNonSQLIdentifierCharTmpl;
        /// <summary>
        /// The three words may be separated by any whitespace, including newlines.
        /// </summary>
        public const string SQLWordWithCheckOptionsTmpl = StartWNonSQLIdentifierCharTmpl + @"(?<" + SQLWordWithCheckOptions_GroupName + @">WITH\s+CHECK\s+OPTION)" + EndOnlyWNonSQLIdentifierCharTmpl;
        public const string AnyBodyTmpl = @"(?<" + AnyBody_GroupName + @">.*)";

        /// <summary>
        /// EXECUTE AS OWNER matches with name OWNER; a bracketed principal such as [dbo] gives dbo.
        /// </summary>
        public const string SQLWordExecuteAsTmpl = @"EXECUTE\s+" + StartWNonSQLIdentifierCharTmpl + @"(?<" + SQLWordAs_GroupName + @">AS)" + EndWNonSQLIdentifierCharTmpl + @"\s+" + ObjectBracketedNameRegexTmpl;

        /// <summary>
        /// "10.0.19041" gives group 1 = 10 and group 2 = 0. A bare "10" does not match, because the
        /// dot part is required.
        /// </summary>
        public const string WindowsVersionTmpl = @"(\d+)(?:\.(\d+))";

        /// <summary>
        /// Each octet is limited to 0–255 by the alternatives, and \b stops a match from starting
        /// or ending inside a longer digit run.
        /// </summary>
        public const string IPAddressTmpl = @"\b(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b";

        private static Regex _regexCommentsSQLRegex;
        public static Regex CommentsSQLRegex
        {
            get
            {
                // The regex is compiled once and reused by later calls through the static field.
                if (_regexCommentsSQLRegex == null)
                {
                    // ExplicitCapture is not set here, so the unnamed alternation groups are
                    // captured as well.
                    _regexCommentsSQLRegex = new Regex(CommentsSQLRegexTmpl, RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                }
                return _regexCommentsSQLRegex;
            }
        }

        private static Regex _regexStringConstsSQLRegex;
        public static Regex StringConstsSQLRegex
        {
            get
            {
                if (_regexStringConstsSQLRegex == null)
                {
                    _regexStringConstsSQLRegex = new Regex(StringConstsSQLRegexTmpl, RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                }
                return _regexStringConstsSQLRegex;
            }
        }

        private static Regex _regexIntConstsSQLRegex;
        public static Regex IntConstsSQLRegex
        {
            get
            {
                if (_regexIntConstsSQLRegex == null)
                {
                    _regexIntConstsSQLRegex = new Regex(IntConstsSQLRegexTmpl, RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                }
                return _regexIntConstsSQLRegex;
            }
        }

        private static Regex _regexCommnetsAndStringConstsSQLRegex;
        public static Regex CommnetsAndStringConstsSQLRegex
        {
            get
            {
                if (_regexCommnetsAndStringConstsSQLRegex == null)
                {
                    _regexCommnetsAndStringConstsSQLRegex = new Regex(StringConstsAndCommnetsSQLRegexTmpl, RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                }
                return _regexCommnetsAndStringConstsSQLRegex;
            }
        }

        private static Regex _regexObjectBracketedNameRegex;
        public static Regex ObjectBracketedNameRegex
        {
            get
            {
                if (_regexObjectBracketedNameRegex == null)
                {
                    // ExplicitCapture leaves only the "name" group in the result.
                    _regexObjectBracketedNameRegex = new Regex(ObjectBracketedNameRegexTmpl, RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                }
                return _regexObjectBracketedNameRegex;
            }
        }

        private static Regex _regexCommentsAndQuotedConstsRegex;
        public static Regex CommentsAndQuotedConstsRegex
        {
            get
            {
                if (_regexCommentsAndQuotedConstsRegex == null)
                {
                    // This property compiles CommentsAndQuotedConstsTmpl.
                    _regexCommentsAndQuotedConstsRegex = new Regex(CommentsAndQuotedConstsTmpl, RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                }
                return _regexCommentsAndQuotedConstsRegex;
            }
        }

        private static Regex _regexWinVerRegex;
        public static Regex WindowsVersionRegex
        {
            get
            {
                if (_regexWinVerRegex == null)
                {
                    _regexWinVerRegex = new Regex(WindowsVersionTmpl, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                } //if
                return _regexWinVerRegex;
            }
        }

        /// <summary>
        /// "6.1" gives 6. Input that does not match yields -1, and a null argument makes
        /// Regex.Match throw.
        /// </summary>
        public static int GetWindowsMajorVersion(string version)
        {
            int majorV = -1;
            Match match = WindowsVersionRegex.Match(version);
            if (match.Success)
            {
                majorV = int.Parse(match.Groups[1].Value); 
            }
            return majorV;
        }

        /// <summary>
        /// Only the first match is used, so "10.0.19041" gives 0, not 19041.
        /// </summary>
        public static int GetWindowsMinorVersion(string version)
        {
            int minorV = -1;
            Match match = WindowsVersionRegex.Match(version);
            if (match.Success && match.Groups.Count > 2)
            {
                minorV = int.Parse(match.Groups[2].Value);
            }
            return minorV;
        }

        private static Regex _regexIPAddressRegex;
        public static Regex IPAddressRegex
        {
            get
            {
                if (_regexIPAddressRegex == null)
                {
                    _regexIPAddressRegex = new Regex(IPAddressTmpl, RegexOptions.ExplicitCapture | RegexOptions.Singleline);
                } //if
                return _regexIPAddressRegex;
            }
        }

        public static bool CheckIPAddress(string sIPAddress)
        {
            Match match = IPAddressRegex.Match(sIPAddress);
            return match.Success;
        }
    }
}
