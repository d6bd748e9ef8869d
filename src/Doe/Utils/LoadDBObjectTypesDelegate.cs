/*
 * Shape of a loader that, given a connection and a database name, returns a list of object ID
 * records.
 */
using System.Collections.Generic;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    public delegate IList<DBObjectIDStruct> LoadDBObjectTypesDelegate
        (
            IConnection connection,
            string dataBaseName
        );
}
