using System;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common.Async
{
	/// <summary>
	/// Class contains multi threads parameters passed to object parent thread event handler.
	/// </summary>
	/// <typeparam name="T">Type of tag</typeparam>
	[UsableFromNonMainThread("Static members are thread safe only")]
	public class AnotherThreadParameters<T>
	{
		#region Data members

		/// <summary>
		/// The Event or Alert itself.
		/// </summary>
		public Quest.Toad.Trl.ITrl Trl;

		/// <summary>
		/// The parent Event or Alert. This is used by a child job event.
		/// </summary>
		public Quest.Toad.Trl.ITrl ParentTrl;

		/// <summary>
		/// Tag.
		/// </summary>
		public T Tag;

		/// <summary>
		/// Type of Action to be performed on object.
		/// </summary>
		public Doe.Common.Enums.EnumActionType	ActionType = Doe.Common.Enums.EnumActionType.Create;

		#endregion
	}
}
