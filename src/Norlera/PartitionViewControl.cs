/*
 * Windows Forms control that shows a table's partitioning as a one-row property grid
 * (verticalGrid) and a stacked bar chart of rows per partition. DisplayPartitionInformation loads
 * a TablePropertiesTrl for the table a ShowTrl points at and fills the grid with caption/value
 * pairs. TrlUpdated redraws the chart from the control's own Trl data. CheckControl reuses an
 * existing control when the Trl type, callback and, for SQL Trls, the statement match; otherwise
 * it creates a new one. Either way it refreshes the property grid. Toolbar, popup menu and bar
 * manager all come from verticalGrid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Norlera
{
    public partial class PartitionViewControl : BaseGridViewControl
    {
        /// <summary>
        /// Keeps each column with its value, so the column order and the single row's value order
        /// stay aligned.
        /// </summary>
        private struct ColumnAndValue
        {
            public FastColumn column;
            public object value;
        }

        /// <summary>
        /// CheckControl passes trl as ShowTrl, so any other Trl type ends here and leaves the grid
        /// unchanged.
        /// </summary>
        private void DisplayPartitionInformation(ShowTrl trlToCheck)
        {
            if (trlToCheck == null)
            {
                return;
            }

            var colAndValueList = new List<ColumnAndValue>();

            // The table location is built from the connection, the parser's Schema, its second
            // Extra element and its DatabaseObject.
            string tableTrlLocation = TableTrl.GetTableTrlLocation(
                trlToCheck.Connection,
                trlToCheck.Parser.Schema,
                trlToCheck.Parser.Extra[1],
                trlToCheck.Parser.DatabaseObject);

            TablePropertiesTrl trl = new TablePropertiesTrl(tableTrlLocation + "/PROPERTIES", trlToCheck.Connection);

            // here fill the grid
            string columnCaption = Global.GetString(typeof(PartitionViewControl), "Partitioned");
            // No columns means no property data. The grid then shows only Partitioned = false, and
            // chart visibility is left as it was.
            if (trl.FastTable.Columns.Count > 0)
            {
                colAndValueListAdd(columnCaption, trl.Partitioned, colAndValueList);
                if (trl.Partitioned)
                {
                    chartControl1.Visible = true;

                    columnCaption = Global.GetString(typeof(PartitionViewControl), "Partition column");
                    colAndValueListAdd(columnCaption, trl.PartitionColumn, colAndValueList);

                    columnCaption = Global.GetString(typeof(PartitionViewControl), "Partition scheme");
                    colAndValueListAdd(columnCaption, trl.PartitionScheme, colAndValueList);

                    // Row count varies: a non-partitioned table gives 1 row, a partitioned one
                    // gives 5, or 6 when it has filestream columns.
                    if (trl.FilestreamColumnsCount > 0)
                    {
                        columnCaption = Global.GetString(typeof(PartitionViewControl), "Filestream partition scheme");
                        colAndValueListAdd(columnCaption, trl.FStreamPartitionScheme, colAndValueList);
                    }

                    columnCaption = Global.GetString(typeof(PartitionViewControl), "Partition function");
                    colAndValueListAdd(columnCaption, trl.PartitionFunction, colAndValueList);

                    columnCaption = Global.GetString(typeof(PartitionViewControl), "Range");
                    string leftBoundaryMessage = Global.GetString(typeof(PartitionViewControl), "Left boundary");
                    string rightBoundaryMessage = Global.GetString(typeof(PartitionViewControl), "Right boundary");
                    // PartitionRightBoundary true shows the Right boundary text; false shows Left
                    // boundary.
                    string columnValue = trl.PartitionRightBoundary ? rightBoundaryMessage : leftBoundaryMessage;
                    colAndValueListAdd(columnCaption, columnValue, colAndValueList);
                }
                else
                {
                    // Suspending layout around the change makes the hidden chart cause a single
                    // layout pass.
                    this.SuspendLayout();
                    chartControl1.Visible = false;
                    this.ResumeLayout();
                }
            }
            else
                colAndValueListAdd(columnCaption, false, colAndValueList);

            // A fresh FastTable on each call, with one column per entry named and captioned by its
            // caption text. The values form one row in the same order.
            FastTable ft = new FastTable();
            foreach (ColumnAndValue entry in colAndValueList)
            {
                ft.Columns.Add(entry.column);
            }

            object[] values = new object[colAndValueList.Count];
            for (int i = 0; i < colAndValueList.Count; i++)
            {
                values[i] = colAndValueList[i].value;
            }
            ft.Rows.Add(values);

            // Replaces whatever the grid showed before.
            verticalGrid.VerticalGrid.DataSource = ft;
        }

        /// <summary>
        /// Handle the Trl object updated event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected override void TrlUpdated(object sender, EventArgs eventArgs)
        {
            base.TrlUpdated(sender, eventArgs);
            object dataSource = GetDataObject(Trl);
            FastTable fasttable = dataSource as FastTable;
            // The chart is redrawn only for data with columns; otherwise the previous chart stays.
            if (fasttable != null && fasttable.Columns.Count > 0)
            {
                DrawChart(fasttable);
            }
        }

        private void DrawChart(FastTable fasttable)
        {
            try
            {
                // Partition is the argument label, Section splits the data into series, and
                // NumberOfRows is the bar value.
                System.Data.DataTable table = new System.Data.DataTable("Table1");
                table.Columns.Add("Partition", typeof(string));
                table.Columns.Add("Section", typeof(string));
                table.Columns.Add("NumberOfRows", typeof(long));
                bool hasData = false;
                bool hasDataFlag = false;

                foreach (FastRow row in fasttable)
                {
                    // Example: ID 3, Filegroup PRIMARY and RowsInPartition 1000 give the label "3
                    // - PRIMARY", Section 3 and value 1000. 0 is passed to ReadLongIntField as the
                    // fallback.
                    table.Rows.Add(string.Format("{0} - {1}", row["ID"], row["Filegroup"]),
                                   row["ID"],
                                   DoeUtils.ReadLongIntField(row["RowsInPartition"], 0));
                    // hasData becomes true once any partition has a positive row count. If every
                    // partition has zero rows, the no-data path runs.
                    if (DoeUtils.ReadLongIntField(row["RowsInPartition"], 0) > 0 && !hasDataFlag)
                    {
                        hasData = true;
                        hasDataFlag = true;
                    }
                }

                if (hasData)
                {
                    chartControl1.DataSource = table;
                    DevExpress.XtraCharts.XYDiagram diagram = (DevExpress.XtraCharts.XYDiagram)chartControl1.Diagram;
                    if (diagram == null)
                    {
                        diagram = new DevExpress.XtraCharts.XYDiagram();
                    }
                    diagram.AxisX.Visible = true;
                    diagram.AxisY.Visible = true;
                }
                else
                {
                    // Hides the axes and clears the data, so the chart shows the no-data message
                    // instead of empty bars.
                    HideChartAxis(Global.GetString(typeof(PartitionViewControl), "There is no data in the table"));
                    chartControl1.DataSource = null;
                }
                // One series per Section value, drawn as stacked bars, with series names prefixed
                // by "Partition: ".
                chartControl1.SeriesDataMember = "Section";
                chartControl1.SeriesTemplate.ArgumentDataMember = "Partition";
                chartControl1.SeriesTemplate.ValueDataMembers.AddRange(new string[] { "NumberOfRows" });
                chartControl1.SeriesTemplate.View = new DevExpress.XtraCharts.StackedBarSeriesView();
                chartControl1.SeriesNameTemplate.BeginText = "Partition: ";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Used at construction and when no partition has rows. EmptyChartText is what the chart
        /// shows while it has no data.
        /// </summary>
        private void HideChartAxis(string message)
        {
            DevExpress.XtraCharts.XYDiagram diagram = (DevExpress.XtraCharts.XYDiagram)chartControl1.Diagram;
            if (diagram == null)
            {
                diagram = new DevExpress.XtraCharts.XYDiagram();
            }
            diagram.AxisX.Visible = false;
            diagram.AxisY.Visible = false;
            chartControl1.EmptyChartText.Text = message;            
        }

        private static void colAndValueListAdd(string caption, object value, List<ColumnAndValue> colAndValueList)
        {
            FastColumn columnObject = new FastColumn(caption);
            columnObject.Caption = caption;
            ColumnAndValue entry = new ColumnAndValue();
            entry.column = columnObject;
            entry.value = value;
            colAndValueList.Add(entry);
        }

        /// <summary>
        /// Reuse needs the same callback in both cases. Non-SQL Trls also need the same runtime
        /// type. SQL Trls also need the same type and an equal Statement.
        /// </summary>
        public static PartitionViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createTrlCallback)
        {
            var owner = oldControl as PartitionViewControl;
            if (owner != null)
            {
                var ownerTrl = owner.Trl as BaseSqlTrl;
                var castTrl = trl as BaseSqlTrl;
                // Both casts fail only when neither Trl derives from BaseSqlTrl. A mix of SQL and
                // non-SQL fails the check below and gets a new control.
                if (ownerTrl == null && castTrl == null)
                {
                    // For non-SQL Trls reuse needs the same Trl type and the same callback,
                    // as SQL Trls also need the same callback.
                    if (owner.Trl != null && trl.GetType() == owner.Trl.GetType() && owner.CreateTrlCallback == createTrlCallback)
                    {
                        // Redisplays the owner's existing Trl, since it matches the passed one by
                        // type.
                        owner.DisplayPartitionInformation(owner.Trl as ShowTrl);

                        return owner;
                    }
                }
                else
                {
                    if ((ownerTrl != null && castTrl != null && ownerTrl.GetType() == castTrl.GetType()) && (ownerTrl.Statement == castTrl.Statement) && (owner.CreateTrlCallback == createTrlCallback))
                    {
                        // Displays the passed Trl, which has the same statement as the owner's.
                        owner.DisplayPartitionInformation(castTrl as ShowTrl);

                        return owner;
                    }
                }
            }
            // No reusable control, so a new one is built and filled.
            owner = new PartitionViewControl(trl, createTrlCallback);
            owner.DisplayPartitionInformation(trl as ShowTrl);
            return owner;
        }

        /// <summary>
        /// Create a new grid control and pass it a Trl object
        /// </summary>
        /// <param name="trl">Trl object</param>
        public PartitionViewControl(ITrl trl, CreateTrlCallback createTrl)
            : base(createTrl)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // The help file and topic opened for this view.
            helpTopicProvider.SetHelpFile(this, "TS20.chm");
            helpTopicProvider.SetHelpTopic(this, "Partitioning/Partition_Tables.htm");
            // The legend stays hidden and the axes start hidden with the no-data text until
            // TrlUpdated draws data.
            chartControl1.Legend.Visible = false;
            HideChartAxis(Global.GetString(typeof(PartitionViewControl), "There is no data in the table"));
            // Puts the base grid at the top of the z-order among the child controls.
            this.Grid.BringToFront();
        }

        /// <summary>
        /// The toolbar, popup menu and bar manager are all delegated to the property grid.
        /// </summary>
        public override DevExpress.XtraBars.Bar Toolbar
        {
            get { return verticalGrid.Toolbar; }
        }

        public override DevExpress.XtraBars.PopupMenu PopupMenu
        {
            get { return verticalGrid.PopupMenu; }
        }

        public override DevExpress.XtraBars.BarManager BarManager
        {
            get { return verticalGrid.BarManager; }
        }
    }
}
