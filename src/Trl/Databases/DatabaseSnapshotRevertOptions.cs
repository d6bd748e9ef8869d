using System.ComponentModel;
using System.Diagnostics;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    /// <summary>
    /// Options for database snapshop properties.
    /// </summary>
    internal sealed class DatabaseSnapshotRevertOptions: BaseGlobalizedObject
    {
        private bool closeConnections = false;
        /// <summary>
        /// Dropping the other snapshots starts out on; closing connections starts out off.
        /// </summary>
        private bool dropOtherSnapshots = true;

        /// <summary>
        /// Options for database snapshop properties.
        /// </summary>
        public DatabaseSnapshotRevertOptions()
        {
            DefaultEditable = true;
            DefaultVisible = true;
        }

        /// <summary>
        /// Generate drop command for others snapshot of the database. 
        /// </summary>
        [GlobalizedDescription("Generate drop command for others snapshot of the database.")]
        [Browsable(true)]
        [Quest.Toad.GlobalizedProperties.PropertyOrder( 0 )]
        [GlobalizedCategory("General")]
        [GlobalizedName( "Drop other snapshots of the database" )]
        public bool DropOtherSnapshots
        {
            [DebuggerStepThrough]
            get
            {
                return dropOtherSnapshots;
            }
            [DebuggerStepThrough]
            set
            {
                dropOtherSnapshots = value;
            }
        }

        /// <summary>
        /// Close all existing connection to the current database.
        /// </summary>
        [Browsable(true)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Close existing connections")]
        [PropertyOrder(0)]
        public bool CloseConnections
        {
            [DebuggerStepThrough]
            get
            {
                return closeConnections;
            }
            [DebuggerStepThrough]
            set
            {
                closeConnections = value;
            }
        }

        /// <summary>
        /// Set here default visibility for all properties.
        /// </summary>
        protected override void CalculateVisible()
        {
            base.CalculateVisible();
        }
    }
}
