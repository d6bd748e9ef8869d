/*
 * Holds three parsed script phrases: the whole definition, its type part and its default-value
 * assignment. Each is a plain get/set slot that starts null and stays null until a caller assigns
 * it. Nothing here checks that the three phrases agree with each other.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
	using System.Diagnostics;
    using Quest.Toad.Db;
    using Quest.Toad.Notification;
    using Quest.Toad.Trl;
    using Quest.Toad.SqlServer.Common.Scripting;

    public class ParseParameterPhrases
    {
        private ParseScriptPhrase _parsePhraseDefinition = null;
        public ParseScriptPhrase Definition
        {
            // DebuggerStepThrough makes the debugger step over these trivial accessors.
            [DebuggerStepThrough]
            get { return _parsePhraseDefinition; }
            [DebuggerStepThrough]
            set { _parsePhraseDefinition = value; }
        }

        private ParseScriptPhrase _parsePhraseTypeDefinition = null;
        public ParseScriptPhrase TypeDefinition
        {
            [DebuggerStepThrough]
            get { return _parsePhraseTypeDefinition; }
            [DebuggerStepThrough]
            set { _parsePhraseTypeDefinition = value; }
        }

        private ParseScriptPhrase _parsePhraseDefaultAssigning = null;
        public ParseScriptPhrase DefaultAssigning
        {
            [DebuggerStepThrough]
            get { return _parsePhraseDefaultAssigning; }
            [DebuggerStepThrough]
            set { _parsePhraseDefaultAssigning = value; }
        }
    }
}
