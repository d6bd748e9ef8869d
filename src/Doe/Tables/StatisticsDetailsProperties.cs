namespace Quest.Toad.SqlServer.Doe.Tables
{
    using System;
    using System.Text;
    using Quest.FastData;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Trl.Tables;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.Util;
    using Quest.Toad.Trl;

    /// <summary>
    /// Properties of statistics details.
    /// </summary>
    public sealed class StatisticsDetailsProperties : BaseStatisticProperties
    {
        /// <summary>
        /// Header of table.
        /// </summary>
        private FastTable _STAT_HEADER;

        /// <summary>
        ///  Density vector table.
        /// </summary>
        private FastTable _DENSITY_VECTOR;

        /// <summary>
        /// Histogram table.
        /// </summary>
        private FastTable _HISTOGRAM;

        /// <summary>
        /// Name of statistics.
        /// </summary>
        private string _sStatistic = string.Empty;

        /// <summary>
        /// Initializes a new instance of the StatisticsDetailsProperties class.
        /// </summary>
        public StatisticsDetailsProperties()
        {
        }

        #region Methods
        /// <summary>
        /// Fill encapsulted Trl's.
        /// </summary>
        /// <param name="statheader">Header table.</param>
        /// <param name="densityvector">Density Vector table.</param>
        /// <param name="histrogram">Histogram table.</param>
        public void Fill(FastTable statheader, FastTable densityvector, FastTable histrogram)
        {
                        // Any of the three tables may be null; GetScript then skips that section,
                        // or writes only a notice when the header is null.
                        this._STAT_HEADER = statheader;
            this._DENSITY_VECTOR = densityvector;
            this._HISTOGRAM = histrogram;
        }

        /// <summary>
        /// Get statistics details script.
        /// </summary>
        /// <param name="sbScript">Script.</param>
        /// <param name="scriptOptions">Script options.</param>
        public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // strLine is set only in the header branch; the later sections reuse it, which works
            // because a missing header returns early.
            string strLine = string.Empty;
            string strHeader = string.Empty;
            int i;
            if (null != this._STAT_HEADER)
            {
                // With an empty header there is nothing to title the output, so only a notice is
                // written.
                if (this._STAT_HEADER.Rows.Count == 0)
                {
                    sbScript.AppendLine("--There are no statistics information available.");
                    return;
                }
                // From the first row, fetch the statistics name for titling this column
                strHeader = this._STAT_HEADER.Rows[0].ItemArray[0].ToString();

                // Do not perform a simple concatenation as performance would be terrible. 
                // Appended strings are always copied 
                strLine = string.Format("{0, " + (this._STAT_HEADER.Columns.Count * 32) + "}", string.Empty).Replace(' ', '-');

                // Write the header and title the column
                sbScript.AppendFormat(Global.GetString(typeof(StatisticsDetailsProperties), "Statistics for INDEX {0}"), strHeader);
                // The dash line is 32 characters per header column, e.g. 8 columns give 256
                // dashes, matching the 32-wide left-aligned cells.
                sbScript.Append(Environment.NewLine);                    // Header's header
                sbScript.Append(strLine);
                sbScript.Append(Environment.NewLine);

                for (i = 0; i < this._STAT_HEADER.Columns.Count; i++)
                {
                    sbScript.Append(string.Format("{0, -32}", this._STAT_HEADER.Columns[i].Caption));
                }

                sbScript.Append(Environment.NewLine);
                // Header's header's dash
                sbScript.Append(strLine);
                sbScript.Append(Environment.NewLine);

                // Header rows are not separated by new lines, so several rows would run on one
                // line; a single row is expected.
                foreach (FastRow _oRow in this._STAT_HEADER.Rows)
                {
                    for (int j = 0; j < this._STAT_HEADER.Columns.Count; j++)
                    {
                        sbScript.AppendFormat("{0, -32}", _oRow.ItemArray[j].ToString());
                    }
                }

                sbScript.Append(Environment.NewLine);
            }
            else
            {
                sbScript.AppendLine("--There are no statistics information available.");
                return;
            }

            // The density and histogram sections reuse the header's dash width, so it may not
            // match their column counts.
            if (null != this._DENSITY_VECTOR)
            {
                // Space between header and density_vector
                sbScript.Append(Environment.NewLine);                // Result line's header
                for (i = 0; i < this._DENSITY_VECTOR.Columns.Count; i++)
                {
                    sbScript.AppendFormat("{0, -32}", this._DENSITY_VECTOR.Columns[i].Caption);
                }

                sbScript.Append(Environment.NewLine);
                // Result line's header's dash
                sbScript.Append(strLine);
                sbScript.Append(Environment.NewLine);

                // And now for the result
                foreach (FastRow _oRow in this._DENSITY_VECTOR.Rows)
                {
                    for (int j = 0; j < this._DENSITY_VECTOR.Columns.Count; j++)
                    {
                        sbScript.AppendFormat("{0, -32}", _oRow.ItemArray[j].ToString());
                    }

                    sbScript.Append(Environment.NewLine);
                }
            }

            if (null != this._HISTOGRAM)
            {
                // One space later, here comes the histogram
                sbScript.Append(Environment.NewLine);                // Histogram's header
                // Captions and row values both start at the first column, so each value sits
                // under its caption.
                for (i = 0; i < this._HISTOGRAM.Columns.Count; i++)
                {
                    sbScript.AppendFormat("{0, -32}", this._HISTOGRAM.Columns[i].Caption);
                }

                sbScript.Append(Environment.NewLine);
                // Histogram's header's dash
                sbScript.Append(strLine);
                sbScript.Append(Environment.NewLine);

                // And now for the result
                foreach (FastRow _oRow in this._HISTOGRAM.Rows)
                {
                    for (int j = 0; j < this._HISTOGRAM.Columns.Count; j++)
                    {
                        sbScript.AppendFormat("{0, -32}", _oRow.ItemArray[j].ToString());
                    }

                    sbScript.Append(Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Set Trl's fast tables.
        /// </summary>
        /// <param name="trl">Trl.</param>
        public override void OnPropertiesLoaded(Quest.Toad.Trl.BaseSqlTrl trl)
        {
            // Each loaded trl fills only the table matching its type; any other trl type leaves
            // all three unchanged.
            base.OnPropertiesLoaded(trl);
            if (trl is CurrentQueryOptimizationStatisticsDensityTrl)
            {
                this._DENSITY_VECTOR = trl.FastTable;
            }
            else if (trl is CurrentQueryOptimizationStatisticsHeaderTrl)
            {
                this._STAT_HEADER = trl.FastTable;
            }
            else if (trl is CurrentQueryOptimizationStatisticsHistogramTrl)
            {
                this._HISTOGRAM = trl.FastTable;
            }
        }
        #endregion
    }
}
