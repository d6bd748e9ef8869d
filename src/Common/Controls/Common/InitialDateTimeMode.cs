namespace Quest.Toad.SqlServer.Common.Controls.Common
{

    /// <summary>
    /// Define the mode for initialization of the date.  The date can be initialized in different ways
    /// depending on user preference.
    /// </summary>
    public enum InitialDateTimeMode
	{
		/// <summary>
		/// The members are ordered from zero, so inserting a member in the middle shifts the values
		/// of every later one.
		/// </summary>
		NullDate,
		DateTimeOffSet,
		TimeSpan,
		SqlDateTime,
		DateTime,
		Garbage
	}

}
