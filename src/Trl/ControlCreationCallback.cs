/*
 * Callback that returns a Control for a BaseObjectModelTrl, receiving the old control.
 */
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Trl
{
	public delegate Control ControlCreationCallback(BaseObjectModelTrl trl, Control old);
}
