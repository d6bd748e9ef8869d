/*
 * Event arguments carrying a generic identifier together with its ITrl object.
 */
using Quest.Compare.General.SysInterfaces;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Common.Events
{
	public class TrlEventArgs<T> : EventArgsAdv
	{
		public T TrlId;
		public ITrl Trl;
	}
}
