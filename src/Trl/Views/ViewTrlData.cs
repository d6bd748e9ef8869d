using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.CommonPlugin.Nodes;
using Quest.Toad.CommonPlugin.Properties;
using Quest.Toad.Forms.ListView;
using Quest.Toad.Forms.PropertyEditor;
using Quest.Toad.Trl;
using System;

using SSString = Quest.Toad.SqlServer.Common.Strings;
using FormManager = Quest.Toad.CommonPlugin.FormManager;
using Quest.Toad.DataAccess;
using Quest.Toad.SqlServer.Doe.Utils;


namespace Quest.Toad.SqlServer.Trl.Views
{
    /// <summary>
    /// Flags that describe a view. It is marked Serializable, so renaming or changing the fields
    /// changes the serialized form.
    /// </summary>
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
