/*
 * Node for availability types in the object tree, shown through an AvailabilityMonitor control.
 * The base class receives CreateControl as its control factory, and the factory tags the new
 * monitor with this node. The node's only child is the availability group list on the same
 * connection.
 */
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera.Availability;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Availability
{
	public sealed class AvailabiltyTypeListTrl : Quest.Toad.Trl.ShowTrl, ITrlList, ITrlDetail, ITrlObject
	{
		
		public AvailabiltyTypeListTrl(string trl, IConnection conn)
			: base(trl, conn, CreateControl)
		{
			HelpFile = "Toad.chm";
			HelpTopic = "Database_Browser\\Object_Explorer.htm";
		
			Name     = Strings.GetLocalizedName("Availability");
		}

		/// <summary>
		/// The old control is ignored, so each call creates a new monitor.
		/// </summary>
		public static Control CreateControl(Quest.Toad.Trl.ShowTrl trl, Control oldControl)
		{
			return new AvailabilityMonitor() { Trl = trl };
		}

		public static string GetTrlLocation(IConnection connection)
		{
			TrlParser parser = new TrlParser(connection.TypeTrl);

		    // The locator carries only the type, with no schema or object part, so there is one
		    // such node per connection.
		    parser.Type = "AVAILABILITYTYPE";
		    
		    return parser.Trl;
		}

		/// <summary>
		/// No row produces a detail node; the result is null for every row.
		/// </summary>
		public Quest.Toad.Trl.ITrl DetailTrl(FastRow row)
		{
			
			Quest.Toad.Trl.ITrl node = null;

			return node;
		}

		public Quest.Toad.Trl.TrlCollection GetTrls()
		{
			// The child list is built fresh on every call.
			return new Quest.Toad.Trl.TrlCollection(new Quest.Toad.Trl.ITrl[] { AvailabilityGroupListTrl.GetTrl(Connection) });
		}

		public bool SystemObject
		{
			get { return false; }
		}

		public string FilterName
		{
			get { return Name; }
		}
        
		public string DisplayName
		{
			get { return Name; }
		}
	}
}
