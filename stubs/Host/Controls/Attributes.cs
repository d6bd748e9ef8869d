// Stand-in for the host IDE's image attributes: the index of a type's or enum value's icon in the global image list.
using System;

namespace Quest.Toad.Controls
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class IconIndexAttribute : Attribute
	{
		private readonly int _index;

		public IconIndexAttribute(int index)
		{
			_index = index;
		}

		public int Index
		{
			get { return _index; }
		}

		public int IconIndex
		{
			get { return _index; }
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class LargeIconIndexAttribute : Attribute
	{
		private readonly int _index;

		public LargeIconIndexAttribute(int index)
		{
			_index = index;
		}

		public int Index
		{
			get { return _index; }
		}
	}
}
