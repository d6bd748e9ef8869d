// Stand-in for the host's iteration helpers.
using System.Collections;

namespace Quest.Toad.Util.Iterators
{
	/// <summary>Iterates over a copy of a collection, so the loop may change the original.</summary>
	public class IterIsolate : IEnumerable
	{
		private readonly ArrayList items;

		public IterIsolate(IEnumerable source)
		{
			items = new ArrayList();
			if (source != null) foreach (object o in source) items.Add(o);
		}

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	/// <summary>Iterates over a copy of a collection, last item first.</summary>
	public class IterReverse : IEnumerable
	{
		private readonly ArrayList items;

		public IterReverse(IEnumerable source)
		{
			items = new ArrayList();
			if (source != null) foreach (object o in source) items.Add(o);
			items.Reverse();
		}

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
}
