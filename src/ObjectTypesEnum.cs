namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// Location types of the plug-in's objects; a member's name is the type string of the
    /// object's locations (TrlParser.Type), as SqlServerScheme maps them to Trl classes.
    /// </summary>
    public enum ObjectTypesEnum
    {
        ALERT,
        CERTIFICATE,
        DEFAULT,
        RULE,
        SEQUENCE,
        STOREDPROC,
        TABLE,
        UDDT,
        UDF,
        VIEW
    }
}
