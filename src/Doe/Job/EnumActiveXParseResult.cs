/*
 * Results of parsing an ActiveX script: success is 0, and the failures are 1 to 3.
 */
namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumActiveXParseResult
    {
        Successful = 0,
        ScriptControlLibraryIsNotInstalled = 1,
        ScriptLanguageIsNotInstalled = 2,
        SyntaxError = 3
    }
}
