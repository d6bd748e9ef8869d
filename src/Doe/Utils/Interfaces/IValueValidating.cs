/*
 * A validation invoker gets the value by ref, so it can replace it, and a CancelEventArgs that can
 * be set to cancel.
 */
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface IValueValidatingInvoker
	{
		string ValueValidatingInvoke(object oSender, string sValueName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs);
    }

	public interface IValueValidating
	{
		event ValidateValue ValueValidating;
	}
}
