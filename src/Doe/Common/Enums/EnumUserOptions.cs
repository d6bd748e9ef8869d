/*
 * Bit flags for session options, each with a display name and the keyword used when scripting it.
 * Values are powers of two from 1 to 16384, so any set of options combines into one int.
 */
using System;
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums {
    /// <summary>
    /// [Flags] makes ToString list the combined members. For example, AnsiNulls | QuotedIdentifier
    /// is 32 + 256 = 288 and prints as "AnsiNulls, QuotedIdentifier". Test a single option with
    /// (value &amp; AnsiNulls) != 0.
    /// </summary>
    [Flags]
    public enum EnumUserOptions: int {
        /// <summary>
        /// None is 0, meaning no bit is set. HasFlag(None) is true for every value, so test for
        /// None by equality instead.
        /// </summary>
        [ScriptStringAttribute("")]
        [GlobalizedNameAttribute("(none)")]
        None = 0,
        [ScriptStringAttribute("DISABLE_DEF_CNST_CHK")]
        [GlobalizedNameAttribute("Disable Deffered Constraint Checking")]
        DisableDeferredConstraintChecking = 1,
        [GlobalizedNameAttribute("Implicit Transactions")]
        [ScriptStringAttribute("IMPLICIT_TRANSACTIONS")]
        ImplicitTransactions = 2,
        [ScriptStringAttribute("CURSOR_CLOSE_ON_COMMIT")]
        [GlobalizedNameAttribute("Close Cursor on Commit")]
        CursorCloseOnCommit = 4,
        [ScriptStringAttribute("ANSI_WARNINGS")]
        [GlobalizedNameAttribute("ANSI Warning")]
        AnsiWarnings = 8,
        [ScriptStringAttribute("ANSI_PADDING")]
        [GlobalizedNameAttribute("ANSI Padding")]
        AnsiPadding = 16,
        [GlobalizedNameAttribute("ANSI NULLs")]
        [ScriptStringAttribute("ANSI_NULLS")]
        AnsiNulls = 32,
        [ScriptStringAttribute("ARITHABORT")]
        [GlobalizedNameAttribute("Arithmetic Abort")]
        ArithmeticAbort = 64,
        [ScriptStringAttribute("ARITHIGNORE")]
        [GlobalizedNameAttribute("Arithmetic Ignore")]
        ArithmeticIgnore = 128,
        [ScriptStringAttribute("QUOTED_IDENTIFIER")]
        [GlobalizedNameAttribute("Quoted Identifier")]
        QuotedIdentifier = 256,
        [GlobalizedNameAttribute("Do Not Message How Many Rows Were Affected")]
        [ScriptStringAttribute("NOCOUNT")]
        NoCount = 512,
        [GlobalizedNameAttribute("ANSI NULL Defined On Default")]
        [ScriptStringAttribute("ANSI_NULL_DFLT_ON")]
        AnsiNullOnDefault = 1024,
        [ScriptStringAttribute("ANSI_NULL_DFLT_OFF")]
        [GlobalizedNameAttribute("ANSI Not NULL Defined On Default")]
        AnsiNotNullOnDefault = 2048,
        [ScriptStringAttribute("CONCAT_NULL_YIELDS_NULL")]
        [GlobalizedNameAttribute("NULL When Concatenating NULL with String")]
        ConcatingNullYieldsNull = 4096,
        [GlobalizedNameAttribute("Numeric Rounding Abort")]
        [ScriptStringAttribute("NUMERIC_ROUNDABORT")]
        NumericRoundAbort = 8192,
        /// <summary>
        /// XactAbort is the highest bit at 16384. A new option needs the next power of two, 32768,
        /// or it will overlap an existing bit and be indistinguishable from it.
        /// </summary>
        [ScriptStringAttribute("XACT_ABORT")]
        [GlobalizedNameAttribute("Rollback If Run-Time Error")]
        XactAbort = 16384,
    }   
}
