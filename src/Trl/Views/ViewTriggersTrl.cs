using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Views
{
    /// <summary>
    /// Implementation of ViewTriggersTrl trl
    /// </summary>
    public sealed class ViewTriggersTrl : DMLTriggersTrl
    {
        /// <summary>
        /// Constructor with parameters		
        /// </summary>
        /// <param name="trl">Specific trl used as model for current ViewTrl instance</param>
        /// <param name="conn">IConnection object</param>
        public ViewTriggersTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // View triggers reuse the DML trigger loading and only change the help topic and
            // display name.
            HelpFile = "TS20.chm";
            HelpTopic = "Tables\\Tables.htm";
            
            // The display name is the localized word "Triggers" rather than anything taken from
            // the trl path.
            Name = SqlServer.Common.Strings.GetLocalizedName("Triggers");
        }
    }
}
