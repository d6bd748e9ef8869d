/*
 * Sealed class whose private constructor stops instances being created outside it.
 */
using ConstStrings = Quest.Toad.SqlServer.Doe.Common.ConstStrings;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Common
{
    internal sealed class SmoUtils
    {
        private SmoUtils()
        {
        }
    }
}
