/*
 * Wraps a Guid as a value-type identifier for actions. Equality is decided only by comparing the
 * wrapped GUID. New identifiers come from NewInstance, and a sentinel comes from Empty.
 */
using System;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Doe.Base.Tree
{
	[StructLayout(LayoutKind.Auto)]
	public struct ActionID
	{
		public Guid GUID;

    /// <summary>
    /// Empty wraps a fixed literal GUID rather than an all-zero one, so default(ActionID) is not
    /// equal to Empty.
    /// </summary>
    public static ActionID Empty = new ActionID(new Guid("38C92BB6-B3F6-4c3e-966F-40BCE21C35DD"));

    private ActionID(Guid guid)
		{
			GUID = guid;
		}

		public static ActionID NewInstance()
		{
			var actionID = new ActionID(Guid.NewGuid());

			return actionID;
		}

		public static bool Equals(ActionID actionIDSource, ActionID actionIDTarget)
		{
			return actionIDSource.Equals(actionIDTarget);
		}

		public bool Equals(ActionID actionID)
		{
			return (GUID == actionID.GUID);
		}

		public override bool Equals(object oActionID)
		{
			// The type test makes null or boxed values of other types return false before the cast
			// can fail.
			return oActionID is ActionID && Equals((ActionID)oActionID);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator == (ActionID actionIDSource, ActionID actionIDTarget)
		{
			return actionIDSource.Equals(actionIDTarget);
		}

		public static bool operator != (ActionID actionIDSource, ActionID actionIDTarget)
		{
			return !(actionIDSource == actionIDTarget);
		}
	}
}
