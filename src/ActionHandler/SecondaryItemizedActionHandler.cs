using System;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Doe;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.ActionHandler
{
    /// <summary>
    /// A useful action handler for simulating itemized actions on secondary objects.
    /// </summary>
    public abstract class SecondaryItemizedActionHandler : BaseSSItemizedActionHandler
    {
        /// <summary>
        /// Create and execute an object alert notification
        /// </summary>
        protected override void Notify( )
        {
            // The cast assumes Trl is an ActionObjectTrl whose RefObj is a string; anything else
            // throws. The refresh targets the object named by RefObj, not the action's own TRL.
            String refObj = (String)((ActionObjectTrl)Trl).RefObj;
            TrlParser parser = new TrlParser( refObj );

            // Notify databrowser to refresh the object
            NotificationManager.DBObjectAlert( this, TrlScheme.CreateTrl( parser.Trl, this.sqlConnection ), ObjectActivity.Edit, null );
        }
    }
}
