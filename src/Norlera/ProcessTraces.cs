/*
 * A list of DBObjectIDStruct values that adds nothing beyond List<T>.
 */
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Norlera
{
    public sealed class ProcessTraces : List<DBObjectIDStruct>
    {
        public ProcessTraces()
        {

        }
    }
}
