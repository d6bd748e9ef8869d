/*
 * Serializable holder for three flags of a view: whether it is a system view, whether it is schema
 * bound and whether it is encrypted. It has no logic beyond plain get and set.
 */
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Trl;
using System;

using SSString = Quest.Toad.SqlServer.Common.Strings;


namespace Quest.Toad.SqlServer.Trl.Views
{
    [Serializable]
    public sealed class ViewTrlData
    {
        bool isSystem;
        bool schemaBinding;
        bool isEncrypted;

        public bool IsSystem
        {
            get { return isSystem; }
            set { isSystem = value; }
        }

        public bool SchemaBinding
        {
            get { return schemaBinding; }
            set { schemaBinding = value; }
        }

        public bool IsEncrypted
        {
            get { return isEncrypted; }
            set { isEncrypted = value; }
        }
    }
}
