#region system

using Quest.Toad.Db;
using Quest.Toad.Trl;

using System;
using System.Collections.Generic;

#endregion system

namespace Quest.Toad.SqlServer.Trl.Tables
{
	/// <summary>
	/// Provides support for TRLs for Table Variables.
	/// </summary>
	public class TableVariableTrl : BaseTrl, ITrlColumnList
	{
        private TrlCollection _columnsTrlCollection;
        private List<string> _columns;

        /// <summary>
        /// Provides support for TRLs for Table Variables
        /// </summary>
        public TableVariableTrl(string trl, IConnection conn) : base(trl, conn) { }

        /// <summary>
        /// Provides support for TRLs for Table Variables
        /// </summary>
        public TableVariableTrl(string trl, IConnection conn, List<string> columns) : this(trl, conn)
        {
            _columns = columns;
        }

        /// <summary>
        /// Returns array of table columns
        /// </summary>
        public TrlCollection GetColumnTrls()
        {
            if (_columnsTrlCollection == null)
            {
                // Get list of columns specified by TRL
                if (_columns == null)
                {
                    // With no column list given, an empty collection is built rather than null, so
                    // callers can always enumerate the result.
                    _columns = new List<string>();
                }

                // Construct the TRLs
                _columnsTrlCollection = new TrlCollection();

                // One parser is reused for every column; only DatabaseObject changes per
                // iteration, and each BaseTrl is built from its current state.
                var parser = new TrlParser(Parser.Trl);
                var ownerDbName = String.Empty;
                // The owner is read from Extra[1] only when present; otherwise an empty owner is
                // passed on to the column locators.
                if (Parser.Extra != null && Parser.Extra.Length > 1)
                {
                    ownerDbName = Parser.Extra[1];
                }
                // Column locators carry the owner in Extra[1] and the table variable name in
                // Extra[2], with DatabaseObject later set to the column name.
                parser.Extra = new[] { String.Empty, ownerDbName, Parser.DatabaseObject };

                foreach (var column in _columns)
                {
                    parser.DatabaseObject = column;
                    var columnTrl = new BaseTrl(parser, Connection);
                    columnTrl.Name = column;

                    _columnsTrlCollection.Add(columnTrl);
                }
            }

            return _columnsTrlCollection;
        }
    }
}
