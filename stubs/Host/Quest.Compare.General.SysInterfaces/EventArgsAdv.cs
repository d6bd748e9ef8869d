// Stand-in for the maker's compare library: event data that carries a tag.
using System;

namespace Quest.Compare.General.SysInterfaces
{
	public class EventArgsAdv : EventArgs
	{
		public EventArgsAdv()
		{
		}

		public EventArgsAdv(object tag)
		{
			Tag = tag;
		}

		/// <summary>Whatever the raiser passes along with the event.</summary>
		public object Tag { get; set; }
	}
}
