namespace Quest.Toad.SqlServer.Common
{
    /// <summary>
    /// Describes type for UDF
    /// </summary>
    public enum UdfType
    {
		/// <summary>
		/// Aggregate function.
		/// </summary>
		Aggregate=0,
		/// <summary>
		/// Inline table-valued function.
		/// </summary>
		Inline=1,
		/// <summary>
		/// Scalar function.
		/// </summary>
		Scalar=2,
		/// <summary>
		/// Multi-statment table-valued function.
		/// </summary>
		Table=3,
		/// <summary>
		/// Function type is unknown.
		/// </summary>
		Unknown=4
    }
}
