/*
 * Adapts a ScheduleProperties object for a pick list: the visible properties read straight through
 * to the wrapped schedule, and a list of jobs is kept alongside it, with JobsCount giving its
 * size.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// This class it's required for accessing/changing this properties
    /// </summary>
    internal sealed class SchedulePropertiesForPick
    {

        /// <summary>
        /// Every forwarding getter dereferences this, so it must be non-null before ID, Name,
        /// Enabled or Description is read.
        /// </summary>
        private ScheduleProperties prop;
        private List<JobPropertiesForPick> jobs = new List<JobPropertiesForPick>( );

        [Browsable( false )]
        public ScheduleProperties Prop
        {
            get { return prop; }
            set { prop = value; }
        }

        #region Properties...

        public int ID
        {
            get { return prop.ID; }
        }

        public string Name
        {
            get { return prop.Name; }
        }

        public bool Enabled
        {
            get { return prop.Enabled; }
        }

        public string Description
        {
            get { return prop.Description; }
        }

        /// <summary>
        /// The same list instance is returned on every call, so callers fill it in place;
        /// Browsable(false) hides the collection from property grids while JobsCount stays visible.
        /// </summary>
        [Browsable( false )]
        public List<JobPropertiesForPick> Jobs
        {
            get { return jobs; }
        }

        public int JobsCount
        {
            get { return jobs.Count; }
        }

        #endregion Properties...

        public SchedulePropertiesForPick( ScheduleProperties schedule )
        {
            prop = schedule;
        }
    }
}
