namespace Quest.Toad.SqlServer.Query
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class SystemDataTypes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SystemDataTypes()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quest.Toad.SqlServer.Query.SystemDataTypes", typeof(SystemDataTypes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string SystemDataTypeProperties2005
        {
            get { return ResourceManager.GetString("SystemDataTypeProperties2005", resourceCulture); }
        }

        internal static string SystemDataTypeProperties2008
        {
            get { return ResourceManager.GetString("SystemDataTypeProperties2008", resourceCulture); }
        }

        internal static string SystemDataTypeProperties2K
        {
            get { return ResourceManager.GetString("SystemDataTypeProperties2K", resourceCulture); }
        }

        internal static string SystemDataTypesList2005
        {
            get { return ResourceManager.GetString("SystemDataTypesList2005", resourceCulture); }
        }

        internal static string SystemDataTypesList2008
        {
            get { return ResourceManager.GetString("SystemDataTypesList2008", resourceCulture); }
        }

        internal static string SystemDataTypesList2K
        {
            get { return ResourceManager.GetString("SystemDataTypesList2K", resourceCulture); }
        }
    }
}
