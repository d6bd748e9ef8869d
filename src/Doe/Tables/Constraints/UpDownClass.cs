/*
 * Wraps any object together with an integer order, and its ToString builds a digit string from
 * that order that is meant for sorting.
 */
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
	public class UpDownClass
	{
		#region Members

		private object _obj;
		private int _order;

		#endregion

		#region Constructors

		public UpDownClass(object obj)
		{
			_obj = obj;
		}
		public UpDownClass(object obj, int order)
		{
			_obj = obj;
			_order = order;
		}

		#endregion

		#region Public properties

		public object Obj
		{
			get
			{
				return _obj;
			}
		}

		public int Order
		{
			get
			{
				return _order;
			}
			set
			{
				_order = value;
			}
		}

		#endregion

		#region Overriden methods

		public override string ToString()
		{
			// Example with Order 5: 5 plus 100000 is 100005, ten leading zeros make
			// 0000000000100005, and GetStringTail is then applied with length 10.
			return DoeUtils.GetStringTail("0000000000" + (_order + 100000).ToString(), 10);
		}

		#endregion
	}
}
