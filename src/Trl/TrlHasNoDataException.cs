/*
 * Defines two exceptions raised for TRL results that are unusable. Each message states the column
 * count, or the row and column counts, followed by the TRL, and the TRL is also kept in Path for
 * callers.
 */
namespace Quest.Toad.SqlServer.Trl
{
    #region using...
    using Quest.Toad.Exceptions;

    #endregion

    public sealed class TrlHasNoDataException : BaseException
    {
        #region Fields
        private string path;
        #endregion
        #region Properties
        public string Path
        {
            get { return path; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// For trl X and columns 0 the message reads "FastTable.Columns.Count = 0 for: X".
        /// </summary>
        public TrlHasNoDataException(string trl, int columns)
            : base(string.Format("FastTable.Columns.Count = {0} for: {1}", columns, trl))
        {
            path = trl;
        }        
        #endregion
    }

    public sealed class TrlHasEmptyResultSetException : BaseException
    {
        #region Fields
        private string path;
        #endregion
        #region Properties
        public string Path
        {
            get { return path; }
        }
        #endregion
        #region Constructors
        public TrlHasEmptyResultSetException(string trl, int rows, int columns)
            : base(string.Format("FastTable.Rows.Count = {0}, FastTable.Columns.Count = {1} for: {2}", rows, columns, trl))
        {
            path = trl;
        } 
        #endregion
    }
}
