/*
 * Serializable holder for a DataTable and a list of script strings. Only the script list is
 * created up front.
 */
using System;
using System.Collections.Specialized;
using System.Data;

namespace Quest.Toad.SqlServer.Trl
{
    [Serializable]
    public sealed class TriggerData
    {
        public DataTable dataTable;
        public StringCollection scripts;

        public TriggerData()
        {
            scripts = new StringCollection();
        }
    }
}
