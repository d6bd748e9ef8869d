/*
 * Validation callback for a named value. oValueActual is passed by ref, so the handler may replace
 * it, and the handler can set Cancel on cancelEventArgs; it also returns a string.
 */
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    public delegate string ValidateValue(
                                                     object oSender,
                                                     string sValueName,
                                                     ref object oValueActual,
                                                     object oValueOld,
                                                     CancelEventArgs cancelEventArgs
                                                );
}
