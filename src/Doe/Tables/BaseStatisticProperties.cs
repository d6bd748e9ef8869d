namespace Quest.Toad.SqlServer.Doe.Tables
{
    using System.Text;
    using Quest.Toad.SqlServer.Doe.Base;

    /// <summary>
    /// Base of the statistics properties: the statistic editor's properties and the statistics
    /// details shown for a statistic. Each builds its own script, and may take the data of the
    /// lists its loader reads.
    /// </summary>
    public abstract class BaseStatisticProperties : BaseSqlObjectProperties
    {
        /// <summary>
        /// Initializes a new instance of the BaseStatisticProperties class.
        /// </summary>
        protected BaseStatisticProperties()
        {
            DefaultVisible = true;
            DefaultEditable = true;
        }

        /// <summary>
        /// Appends the script of the statistic.
        /// </summary>
        /// <param name="sbScript">Script.</param>
        /// <param name="scriptOptions">Script options.</param>
        public abstract void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions);

        /// <summary>
        /// Called for each list the loader has read; the base takes nothing.
        /// </summary>
        /// <param name="trl">The loaded list.</param>
        public virtual void OnPropertiesLoaded(Quest.Toad.Trl.BaseSqlTrl trl)
        {
        }
    }
}
