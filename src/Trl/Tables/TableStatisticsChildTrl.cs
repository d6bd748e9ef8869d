/*
 * Represents one statistics object under a table. It supplies its display text, its DROP
 * statement, update options and a source script built in the background. StartSourcesPreparation
 * creates the script builder and relays its completion through SourcesReady. Until then, Source
 * and RecreateSource return empty strings and IsReady returns false. ActionOptions hands out one
 * lazily created options object that holds a reference to this item.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableStatisticsChildTrl : BaseTrl, ITrlDrop, ITrlSourceAsynchronous, ITrlActionOption
    {
        /// <summary>
        /// Kept so the script builder receives the same location string this item was created with.
        /// </summary>
        string _trl;
        string _filter = string.Empty;
        bool _isFiltered;
        /// <summary>
        /// Null until StartSourcesPreparation runs; each call replaces it with a new builder.
        /// </summary>
        StatisticSqlObject<StatisticsDetailsProperties> _statisticsResult;
        event EventHandler _sourcesReady;
        TableStatisticsUpdateOptions _updateOptions;

        public bool IsFiltered
        {
            get { return _isFiltered; }
            set { _isFiltered = value; }
        }

        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        public TableStatisticsChildTrl(string trl,
                 IConnection conn)
            : base(trl, conn)
        {
            this._trl = trl;
        }

        public override string Description
        {
            get
            {
                // Extra indices 2 and 3 and the object name are joined with dots after the
                // localized word.
                return Strings.GetLocalizedName("{0} {1}.{2}.{3}",
                                                Strings.GetLocalizedName("Statistics"),
                                                Parser.Extra[2], Parser.Extra[3], Parser.DatabaseObject);
            }
            set
            {
                // not possible to set trl description
            }
        }

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            // Each name is bracket-quoted with "]" doubled, so a name of a]b becomes [a]]b]. Extra
            // index 2, which Description uses, is not part of the statement.
            return string.Format("DROP STATISTICS [{0}].[{1}].[{2}];", 
                Parser.Extra[1].Replace("]", "]]"), 
                Parser.Extra[3].Replace("]", "]]"), 
                Parser.DatabaseObject.Replace("]", "]]"));
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion

        #region IBaseTrlSourceAsynchronous Members

        public string Source
        {
            get
            {
                // Returns an empty string until the builder exists and reports ready.
                if (_statisticsResult != null)
                {
                    if (_statisticsResult.IsReady)
                    {
                      return _statisticsResult.Source;
                    }
                }
                return String.Empty;
            }
        }

        public string RecreateSource
        {
            get
            {
                if (_statisticsResult != null)
                {
                    if (_statisticsResult.IsReady)
                    {
                        return _statisticsResult.RecreateSource;
                    }
                }
                return String.Empty;
            }
        }

        public bool IsReady
        {
            get
            {
                // determines if SQL is ready
                if (_statisticsResult != null)
                {
                    return _statisticsResult.IsReady;
                }
                return false;
            }
        }

        public void StartSourcesPreparation(EventArgs eventArgs)
        {
            // start asynchronous operation for displaying text
            _statisticsResult = new StatisticSqlObject<StatisticsDetailsProperties>(this._trl, EnumActionType.CreateLike, this.Connection, true);
            _statisticsResult.SourcesReady += statisticsResult_SourcesReady;

            // When the builder is already ready on creation, the handler is called directly so
            // subscribers are still notified.
            if (_statisticsResult.IsReady == true)
            {
                statisticsResult_SourcesReady(_statisticsResult, new EventArgs());
            }
        }

        void statisticsResult_SourcesReady(object sender, EventArgs e)
        {
            // Detaches from the current builder before forwarding, so that builder's own event
            // does not reach this handler again.
            _statisticsResult.SourcesReady -= statisticsResult_SourcesReady;

            if (_sourcesReady != null)
            {
                // Subscribers receive the builder as sender, not this item.
                _sourcesReady(sender, e);
            }
        }

        /// <summary>
        /// The custom accessors keep subscribers in a private field, so notification reaches them
        /// only through the relay above.
        /// </summary>
        public event EventHandler SourcesReady
        {
            add { _sourcesReady += value; }
            remove { _sourcesReady -= value; }
        }

        #endregion

        #region ITrlActionOption Members

        public object ActionOptions(string actionName)
        {
            // Created on the first request and reused for every later one, whatever actionName is
            // passed.
            if (_updateOptions == null)
            {
                _updateOptions = new TableStatisticsUpdateOptions(this);
            }
            return _updateOptions;
        }

        #endregion
    }
}
