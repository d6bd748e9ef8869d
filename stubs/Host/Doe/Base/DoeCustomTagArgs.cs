// Stand-in for the host IDE's editor mode tags: what a caller passes an object editor to open it in a special mode.
namespace Quest.Toad.Doe.Base
{
	/// <summary>The tag an editor is opened with: the page to show first, and any caller data.</summary>
	public class DoeCustomTagArgs
	{
		/// <summary>The page shown when the editor opens.</summary>
		public int PageIndexInitial { get; set; }

		/// <summary>The caller's data.</summary>
		public object Tag { get; set; }
	}

	/// <summary>A mode tag that also carries parameters for the editor.</summary>
	public class DoeCustomParamsArgs<T> : DoeCustomTagArgs
	{
		public DoeCustomParamsArgs()
		{
		}

		public DoeCustomParamsArgs(T parameters)
		{
			Parameters = parameters;
		}

		public T Parameters { get; set; }
	}
}
