// Stand-in for the maker's compare library: event data that carries a tag and a handled flag.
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

		/// <summary>Set by a handler that dealt with the event; the raiser reads it after raising.</summary>
		public bool Handled { get; set; }
	}
}
