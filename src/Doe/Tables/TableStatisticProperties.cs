/*
 * Holds the editable definition of one table statistic and turns edits into T-SQL. The constructor
 * reads names from the given trl's parser. For an existing statistic it also loads its filter, its
 * last update time and its current columns, then removes those columns from the table's column
 * list so each column sits in only one of the two lists. The original column list and filter are
 * kept, so ChangedStatistics can compare them with the edited values. GetScript uses that
 * comparison and the UpdateStatistics flag to choose which USE, DROP, CREATE and UPDATE STATISTICS
 * statements to emit.
 */
namespace Quest.Toad.SqlServer.Doe.Tables
{
    using System;
    using System.Collections;
    using System.Text;
    using Torritix.Common.Attributes;
    using Quest.Toad.Db;
    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.SqlServer;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.Converters;
    using Quest.Toad.SqlServer.Doe.Common.Editors;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.SqlServer.Trl.Indexes;
    using Quest.Toad.SqlServer.Trl.Tables;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using GlobalizedPropertyAttribute = Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute;

    /// <summary>
    /// Represents statistic properties.
    /// </summary>
    internal sealed class TableStatisticProperties : BaseStatisticProperties
    {
        /// <summary>
        /// Current connection.
        /// </summary>
        private IConnection _connection;

        /// <summary>
        /// for the statistics information
        /// </summary>
        private Quest.Toad.SqlServer.Trl.Indexes.TableStatisticsColumnsInfoTrl _statisticsInfoTrl;

        /// <summary>
        /// Table name.
        /// </summary>
        private string _nametable;

        /// <summary>
        /// Database name.
        /// </summary>
        private string _namedatabase;

        /// <summary>
        /// Statistics name.
        /// </summary>
        private string _namestatistic;

        /// <summary>
        /// Time of updation statistics.
        /// </summary>
        private string _timeupdate;

        /// <summary>
        /// Is Filter exist.
        /// </summary>
        private bool _isFiltered;

        /// <summary>
        /// Original filter of statistics.
        /// </summary>
        private string _origfilter;

        /// <summary>
        /// Filter.
        /// </summary>
        private string _filter = string.Empty;

        /// <summary>
        /// Scheme name.
        /// </summary>
        private string _schemaname;

        /// <summary>
        /// details with data about statistics.
        /// </summary>
        private string _detailsstatitics;

        /// <summary>
        /// Update statistics.
        /// </summary>
        private bool _updatestatistics;

        /// <summary>
        /// Available columns of table.
        /// </summary>
        private ArrayList _availablecolumns;

        /// <summary>
        /// Columns of statistics.
        /// </summary>
        private ArrayList _statisticscolumns;

        /// <summary>
        /// Original statistics columns.
        /// </summary>
        private ArrayList _origstatisticscolumns;

        /// <summary>
        /// Action type.
        /// </summary>
        private EnumActionType _actiontype;

        /// <summary>
        /// Trl.
        /// </summary>
        private ITrl _trl;

        /// <summary>
        /// Initializes a new instance of the TableStatisticProperties class.
        /// </summary>
        /// <param name="trl">Trl.</param>
        /// <param name="actionType">The type of action.</param>
        public TableStatisticProperties(ITrl trl, EnumActionType actionType)
        {
            // The connection and the name fields below must be set before GetAvailableColumns or
            // GetStatisticsColumns run, because both read these fields rather than their trl
            // argument.
            this._connection = trl.Connection;
            this._trl = trl;
            this._detailsstatitics = Global.GetString(typeof(TableStatisticProperties), "No statistics information available.");
            // Stays "Never" unless the update-info query returns a non-empty time further down.
            this._timeupdate = Global.GetString(typeof(TableStatisticProperties), "Never");
            this._actiontype = actionType;
            // A statistic being created has no name yet; for an existing one the parser's
            // DatabaseObject is the statistic name.
            this._namestatistic = (this._actiontype != EnumActionType.Create)
                ? trl.Parser.DatabaseObject
                : string.Empty;
            this._namedatabase = trl.Parser.Schema;
            this._schemaname = trl.Parser.Extra[1];
            // The parser fields mean different things per action: on Create DatabaseObject names
            // the table, otherwise the table comes from Extra[3].
            this._nametable = (this._actiontype == EnumActionType.Create)
                ? trl.Parser.DatabaseObject
                : trl.Parser.Extra[3];
            this._updatestatistics = false;

            // On Create only the table's columns are loaded; the statistic, original column lists
            // and original filter stay null, so Statisticscolumns must be set before GetScript or
            // UpdateAvailablecolumns(true), which both iterate it.
            if (this._actiontype == EnumActionType.Create)
            {
                this._availablecolumns = this.GetAvailableColumns(trl);
                this._statisticscolumns = null;
                return;
            }

            // Any action other than Create requires a TableStatisticsChildTrl; any other trl type
            // makes this cast throw InvalidCastException.
            TableStatisticsChildTrl tableStatisticsChildTrl = (TableStatisticsChildTrl)trl;
            this._isFiltered = tableStatisticsChildTrl.IsFiltered;
            this._filter = tableStatisticsChildTrl.Filter;
            // Keeps the loaded filter so ChangedStatistics can detect an edit to Filter.
            this._origfilter = tableStatisticsChildTrl.Filter;

            TableStatisticsUpdateInfoTrl statisticsUpDateInfoTrl = TableStatisticsUpdateInfoTrl.GetStatisticsUpdasteInfoTrl(this._trl);
            string strVal = statisticsUpDateInfoTrl.StatisticsUpdateTime;
            // An empty or null time leaves the "Never" default in place.
            if (!string.IsNullOrEmpty(strVal))
            {
                this._timeupdate = strVal;
            }

            // Statistic columns are read first because the next line subtracts them from the
            // table's columns.
            this._statisticscolumns = this.GetStatisticsColumns(trl);
            this._availablecolumns = this.CorrectionArrayList(this.GetAvailableColumns(trl), this._statisticscolumns);
            // This copies the reference, not the list, so in-place edits to the list returned by
            // Statisticscolumns also change the original; only assigning a new list through the
            // setter leaves the original intact for comparison.
            this._origstatisticscolumns = this._statisticscolumns;
        }

        /// <summary>
        /// Initializes a new instance of the TableStatisticProperties class.
        /// </summary>
        public TableStatisticProperties()
        {
        } 
        #region Properties

        /// <summary>
        /// Gets/sets Name of schema.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Schema
        {
            get { return this._schemaname; }

            set
            {
                if (this._schemaname != value)
                {
                    this._schemaname = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets name of table.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Table
        {
            get { return this._nametable; }

            set
            {
                if (this._nametable != value)
                {
                    this._nametable = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets name of database.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Database
        {
            get { return this._namedatabase; }

            set
            {
                if (this._namedatabase != value)
                {
                    this._namedatabase = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets name of statistics.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Statistic
        {
            get { return this._namestatistic; }

            set
            {
                if (this._namestatistic != value)
                {
                    this._namestatistic = value;
                }
            }
        }

        /// <summary>
        /// Gets available columns.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ArrayList Availablecolumns
        {
            get { return this._availablecolumns; }
        }

        /// <summary>
        /// Gets/sets statistics columns.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ArrayList Statisticscolumns
        {
            get
            {
                return this._statisticscolumns;
            }

            set
            {
                // Stores the caller's list as is without copying; ChangedStatistics later compares
                // it with the originals by count, names and order.
                this._statisticscolumns = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is ther filter exist.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsFiltered
        {
            get { return this._isFiltered; }
        }

        /// <summary>
        /// Gets/sets filter.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Filter
        {
            get { return this._filter; }

            set
            {
                // Null is stored as an empty string, so the getter never returns null after a set.
                if (string.IsNullOrEmpty(value))
                {
                    value = string.Empty;
                }

                if (value != this._filter)
                {
                    this._filter = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets Time Update.
        /// </summary>
        [GlobalizedProperty("Last updated")]
        [PropertyOrder(0)]
        [GlobalizedCategory("Update Statistics")]
        public string TimeUpdate
        {
            get
            {
                return this._timeupdate;
            }

            set
            {
                if (value != this._timeupdate)
                {
                    this._timeupdate = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets update statistics.
        /// </summary>
        [GlobalizedCategory("Update Statistics")]
        [PropertyOrder(5)]
        [GlobalizedProperty("Update statistics for these columns")]
        [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
        public bool UpdateStatistics
        {
            get
            {
                return this._updatestatistics;
            }

            set
            {
                if (this._updatestatistics != value)
                {
                    this._updatestatistics = value;
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Correction arraylist of columns.
        /// </summary>
        /// <param name="_availablelist">Available columns.</param>
        /// <param name="statisticslist">Statistics columns.</param>
        /// <returns>return ArrayList.</returns>
        private ArrayList CorrectionArrayList(ArrayList _availablelist, ArrayList statisticslist)
        {
            // Returns the available columns whose Name matches no statistic column, in their
            // original order. Example: available [A, B, C] and statistic [B] give [A, C].
            // Duplicate unmatched names are all kept.
            ArrayList resultcolumns = new ArrayList();

            bool flag = false;
            foreach (StatisticColumnProperties availablecolumn in _availablelist)
            {
                flag = false;

                foreach (StatisticColumnProperties statisticscolumn in statisticslist)
                {
                    if (statisticscolumn.Name == availablecolumn.Name)
                    {
                        flag = true;
                    }
                }

                if (!flag)
                {
                    resultcolumns.Add(availablecolumn);
                }
            }

            return resultcolumns;
        }

        /// <summary>
        /// Check - are happen ChangedStatistics.
        /// </summary>
        /// <returns>true if are changed statistics, false - in other case.</returns>
        private bool ChangedStatistics()
        {
            // A new statistic always counts as changed, so the null original lists are never read
            // on Create.
            if (this._actiontype == EnumActionType.Create)
            {
                return true;
            }

            // Besides detecting added or removed columns, this guarantees equal lengths for the
            // index-by-index loop below.
            if (this._origstatisticscolumns.Count != this._statisticscolumns.Count)
            {
                return true;
            }

            // Plain string comparison, so any change in the filter text, including whitespace or
            // case, counts as a change.
            if (this._origfilter != this._filter)
            {
                return true;
            }

            bool flag = false;
            bool flag1 = false;

            // Sets flag1 when any original column name is absent from the edited list.
            foreach (StatisticColumnProperties origColumn in this._origstatisticscolumns)
            {
                flag = true;

                foreach (StatisticColumnProperties resColumn in this._statisticscolumns)
                {
                    if (origColumn.Name == resColumn.Name)
                    {
                        flag = false;
                    }
                }

                if (flag)
                {
                    flag1 = true;
                    break;
                }
            }

            // Compares names position by position, so a reordering also counts as a change:
            // originals [A, B] against edited [B, A] return true here even though every name is
            // present.
            for (int i = 0; i < this._origstatisticscolumns.Count; i++)
            {
                if ((this._origstatisticscolumns[i] as StatisticColumnProperties).Name !=
                (this._statisticscolumns[i] as StatisticColumnProperties).Name)
                {
                    return true;
                }
            }

            // Counts are equal and every position matched, so no original name was missing and
            // flag1 is false here.
            return flag1;
        }

        /// <summary>
        /// Get statistics script.
        /// </summary>
        /// <param name="script">Script.</param>
        /// <param name="scriptOptions">Scrip options.</param>
        public override void GetScript(StringBuilder script, ScriptOptions scriptOptions)
        {
            // Since && binds tighter than ||, script is produced for a new statistic, for a
            // changed existing one, or when UpdateStatistics is checked; otherwise nothing is
            // appended.
            if (this._actiontype != EnumActionType.Create && this.ChangedStatistics() || this._actiontype == EnumActionType.Create || this.UpdateStatistics)
            {
                if (ScriptOptions.UseStatementEnabled)
                {
                    // Selects the database first, then ends the batch through AppendGoCommand with
                    // the given options.
                    script.AppendLine(string.Format("USE {0};", DoeUtils.EncloseInSquareBrackets(this.Database)));
                    script.AppendGoCommand(scriptOptions);
                }

                // An existing statistic whose columns or filter changed is scripted as a drop
                // followed by a create under the same name.
                if (this._actiontype != EnumActionType.Create && this.ChangedStatistics())
                {
                    script.AppendLine(string.Format("DROP STATISTICS {0}.{1}.{2};", DoeUtils.EncloseInSquareBrackets(this.Schema), DoeUtils.EncloseInSquareBrackets(this.Table), DoeUtils.EncloseInSquareBrackets(this.Statistic)));
                }

                // The single & evaluates ChangedStatistics even on Create; it returns true there
                // before touching any list.
                if ((this.ChangedStatistics() & this._actiontype != EnumActionType.Create) || this._actiontype == EnumActionType.Create)
                {
                    // Builds the comma-separated column list, passing each name through
                    // EncloseInSquareBrackets. Example: columns A and B give the two enclosed
                    // names joined by one comma. An empty list leaves the parentheses empty.
                    string columns = string.Empty;
                    foreach (StatisticColumnProperties column in this._statisticscolumns)
                    {
                        if (!string.IsNullOrEmpty(columns))
                        {
                            columns += ",";
                        }

                        columns += string.Format("{0}", DoeUtils.EncloseInSquareBrackets(column.Name));
                    }

                    // No terminator is appended here; the optional WHERE clause and the semicolon
                    // follow.
                    script.AppendFormat("CREATE STATISTICS {0} ON {1}.{2}({3})", DoeUtils.EncloseInSquareBrackets(this.Statistic), DoeUtils.EncloseInSquareBrackets(this.Schema), DoeUtils.EncloseInSquareBrackets(this.Table), columns);

                    if (!string.IsNullOrEmpty(this.Filter))
                    {
                        // The filter text is inserted verbatim as the WHERE predicate, without
                        // enclosing or escaping.
                        script.AppendLine(string.Format(" WHERE {0};", this.Filter));
                    }
                    else
                    {
                        script.AppendLine(";");
                    }
                }

                // Emitted after any drop and create, so a recreated statistic is then updated
                // under the same name.
                if (this.UpdateStatistics)
                {
                    script.AppendLine(string.Format("UPDATE STATISTICS {0}.{1} {2};", DoeUtils.EncloseInSquareBrackets(this.Schema), DoeUtils.EncloseInSquareBrackets(this.Table), DoeUtils.EncloseInSquareBrackets(this.Statistic)));
                }
            }
        }

        /// <summary>
        /// Calculate editing for controls.
        /// </summary>
        protected override void CalculateEditable()
        {
            // Only an existing statistic can be updated; the update time is never editable.
            this.SetEditable("UpdateStatistics", !(this._actiontype == EnumActionType.Create));
            this.SetEditable("TimeUpdate", false);
        }

        /// <summary>
        /// Calculate visible for controls.
        /// </summary>
        protected override void CalculateVisible()
        {
            // A statistic being created has no update history, so both update fields are hidden.
            this.SetVisible("UpdateStatistics", !(this._actiontype == EnumActionType.Create));
            this.SetVisible("TimeUpdate", !(this._actiontype == EnumActionType.Create));
        }   /// <summary>
        /// Update Availablecolumns information.
        /// </summary>
        /// <param name="correction">Correcvtion.</param>
        public void UpdateAvailablecolumns(bool correction)
        {
            // Reloads the table's columns from the server, discarding the current list.
            this._availablecolumns = this.GetAvailableColumns(this._trl);

            if (correction)
            {
                // With correction on, columns already in the statistic are removed; this needs
                // _statisticscolumns to be non-null.
                this._availablecolumns = this.CorrectionArrayList(this._availablecolumns, this._statisticscolumns);
            }
        }

        /// <summary>
        /// Update Statisticscolumns information.
        /// </summary>
        public void UpdateStatisticscolumns()
        {
            // On Create there is no server-side statistic to reload, so the edited list is kept.
            if (this._actiontype != EnumActionType.Create)
            {
                this._statisticscolumns = this.GetStatisticsColumns(this._trl);
            }
        }

        /// <summary>
        /// Get available columns.
        /// </summary>
        /// <param name="trl">Trl.</param>
        /// <returns>return ArrayList.</returns>
        public ArrayList GetAvailableColumns(ITrl trl)
        {
            // The trl argument is not read; the column query uses the connection, database, schema
            // and table fields set in the constructor.
            ArrayList availColumns = new ArrayList();

            TableColumnTrl trlcolumn = TableColumnTrl.GetTrl(this._connection, this._namedatabase, this._schemaname, this._nametable);
            TrlCollection statcoltrls = trlcolumn.GetTrls();

            foreach (ColumnTrl cTrl in statcoltrls)
            {
                // The last argument marks xml columns, found by a case-insensitive match of the
                // data type against the script string of EnumDataTypeStandard.xml_.
                StatisticColumnProperties column = new StatisticColumnProperties(
                cTrl.Name,
                cTrl.Datatype,
                cTrl.Length,
                cTrl.IsIdentity,
                cTrl.AllowNulls,
                cTrl.Datatype.ToLower() == Torritix.Common.Attributes.AttributeUtils.GetScriptString(EnumDataTypeStandard.xml_).ToLower());

                availColumns.Add(column);
            }

            return availColumns;
        }

        /// <summary>
        /// Get statistics columns.
        /// </summary>
        /// <param name="trl">Trl.</param>
        /// <returns>return ArrayList.</returns>
        public ArrayList GetStatisticsColumns(ITrl trl)
        {
            // Each call builds a new info trl from the trl's Location and the connection, keeps it
            // in _statisticsInfoTrl and returns that trl's column list.
            this._statisticsInfoTrl = new Quest.Toad.SqlServer.Trl.Indexes.TableStatisticsColumnsInfoTrl(trl.Location, this._connection);
            return this._statisticsInfoTrl.StatisticsColumnsArrayList;
        }   
        #endregion

    }
}
