/*
 * Holds the details of one table statistic, typed by a properties class that must derive from
 * BaseStatisticProperties and have a parameterless constructor. Loading runs from choosing the
 * three lists, through reading each from the server by names parsed from the base location, to
 * handing each result to the properties. The properties gather the data and also produce the whole
 * script, so what gets scripted depends on TProperties.
 */
namespace Quest.Toad.SqlServer.Doe.Tables
{
    using System;
    using System.Text;
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Trl.Tables;
    using Quest.Toad.Trl;

    /// <summary>
    /// Loads the three parts of a statistic's details (header, density vector and histogram)
    /// for a table statistic location and hands each to the properties; the script is the
    /// properties' script.
    /// </summary>
    internal sealed class StatisticSqlObject<TProperties> : BaseSqlObjectScripts<TProperties>
        where TProperties : BaseStatisticProperties, new()
    {
        /// <summary>
        /// The values are single bits so DefineTrlsToLoad can return all three together, while
        /// GetTrl is asked for one value at a time.
        /// </summary>
        [Flags]
        public enum EnumTrls
        {
            None = 0,
            Header = 0x01,
            DensityVector = 0x02,
            Histogram = 0x04
        }

        /// <summary>
        /// The location is a table statistic's: Schema is the database, DatabaseObject the
        /// statistic, Extra[1] the owner and Extra[3] the table. The lists are loaded without a
        /// workflow.
        /// </summary>
        public StatisticSqlObject(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground)
            : base(null, sLocation, actionType, iconnection, bBackground)
        {
        }

        protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
        {
            Enum enumResult = base.Initialize(iconnection, enumStatesToLoad, bBackground);
            // The properties are created only when none are set, so a target assigned beforehand
            // is kept with its data.
            if (PropertiesTarget == null)
            {
                PropertiesTarget = new TProperties();
                PropertiesTarget.SSPlatforms = new SSSqlPlatforms(iconnection);
            }
            return enumResult;
        }

        protected override Enum DefineTrlsToLoad(EnumStates enumStates, IConnection iconnection)
        {
            EnumTrls trls = EnumTrls.None;
            // Any state other than None loads all three lists, so a request for part of the
            // details still reads the header, density vector and histogram; None loads nothing.
            if (enumStates != EnumStates.None)
            {
                trls = EnumTrls.Header | EnumTrls.DensityVector | EnumTrls.Histogram;
            }
            return trls;
        }

        protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
        {
            BaseSqlTrl baseSqlTrl = null;
            if (IsDisposed)
            {
                return baseSqlTrl;
            }
            // The names are parsed again on each call, so they always match the current
            // BaseLocation.
            TrlParser parser = new TrlParser(BaseLocation);
            string database = parser.Schema;
            string owner = parser.Extra[1];
            string table = parser.Extra[3];
            string statistic = parser.DatabaseObject;
            // A combined value such as Header | Histogram (5) matches no case and yields null.
            switch ((EnumTrls)enumTrls)
            {
                case EnumTrls.Header:
                    baseSqlTrl = CurrentQueryOptimizationStatisticsHeaderTrl.GetTrl(iconnection, database, owner, table, statistic);
                    break;
                case EnumTrls.DensityVector:
                    baseSqlTrl = CurrentQueryOptimizationStatisticsDensityTrl.GetTrl(iconnection, database, owner, table, statistic);
                    break;
                case EnumTrls.Histogram:
                    baseSqlTrl = CurrentQueryOptimizationStatisticsHistogramTrl.GetTrl(iconnection, database, owner, table, statistic);
                    break;
            }
            return baseSqlTrl;
        }

        protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
        {
            // A list that was not read leaves the properties as they were.
            if (IsDisposed || baseSqlTrl == null)
            {
                return;
            }
            PropertiesTarget.OnPropertiesLoaded(baseSqlTrl);
        }

        public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // When disposed or without properties, nothing is appended to the script.
            if (IsDisposed || PropertiesTarget == null)
            {
                return;
            }
            PropertiesTarget.GetScript(sbScript, scriptOptions);
        }
    }
}
