/*
 * A CheckEdit that switches on double buffering when it is created.
 */
using DevExpress.XtraEditors;

namespace  Quest.Toad.SqlServer.Common.Base.XtraEditors
	{
	public class BaseCheckEdit : CheckEdit
		{
		public BaseCheckEdit() : base()
			{
			this.DoubleBuffered = true;
			}
		}
	}
