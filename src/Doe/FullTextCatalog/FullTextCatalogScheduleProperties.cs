using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Job;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
    /// <summary>
    /// Schedule properties of the fulltext catalog - for population
    /// </summary>
    internal sealed class FullTextCatalogScheduleProperties
    {
        /// <summary>
        /// Pairs a population type with the job schedule that runs it; all other members read
        /// through to the schedule.
        /// </summary>
        private EnumPopulationType _populationType;
        private ScheduleProperties _schedule;

        /// <summary>
        /// Initializes a new instance of the FullTextCatalogScheduleProperties class.
        /// </summary>
        /// <param name="populationType">Type of the population.</param>
        /// <param name="schedule">The schedule.</param>
        public FullTextCatalogScheduleProperties(EnumPopulationType populationType, ScheduleProperties schedule)
        {
            _populationType = populationType;
            // The schedule is stored as given, so changes made here, such as Enabled, show up on
            // the caller's object.
            _schedule = schedule;
        }

        /// <summary>
        /// Gets the type of the population.
        /// </summary>
        /// <value>
        /// The type of the population.
        /// </value>
        public EnumPopulationType PopulationType
        {
            get { return _populationType; }
        }

        /// <summary>
        /// Gets the name of the schedule.
        /// </summary>
        /// <value>
        /// The name of the schedule.
        /// </value>
        public string Name
        {
            // Name, ID and Description need a non-null schedule; setting Schedule to null makes
            // them fail on read.
            get { return _schedule.Name; }
        }

        /// <summary>
        /// Gets the schedule ID.
        /// </summary>
        /// <value>
        /// The schedule ID.
        /// </value>
        public int ID
        {
            get { return _schedule.ID; }
        }

        /// <summary>
        /// Gets the description of the schedule.
        /// </summary>
        /// <value>
        /// The description of the schedule.
        /// </value>
        public string Description
        {
            get { return _schedule.Description; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FullTextCatalogScheduleProperties"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled
        {
            get { return _schedule.Enabled; }
            set { _schedule.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets the schedule.
        /// </summary>
        /// <value>
        /// The schedule.
        /// </value>
        public ScheduleProperties Schedule
        {
            get { return _schedule; }
            set { _schedule = value; }
        }
    }
}
