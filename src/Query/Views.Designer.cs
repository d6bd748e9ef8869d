namespace Quest.Toad.SqlServer.Query
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Views
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Views()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quest.Toad.SqlServer.Query.Views", typeof(Views).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AzureView1_0
        {
            get
            {
                return ResourceManager.GetString("AzureView1_0", resourceCulture);
            }
        }

        internal static string AzureViewColumns1_0
        {
            get
            {
                return ResourceManager.GetString("AzureViewColumns1_0", resourceCulture);
            }
        }

        internal static string AzureViewIndexes1_0
        {
            get
            {
                return ResourceManager.GetString("AzureViewIndexes1_0", resourceCulture);
            }
        }

        internal static string AzureViewList1_0
        {
            get
            {
                return ResourceManager.GetString("AzureViewList1_0", resourceCulture);
            }
        }

        internal static string AzureViewList1_01
        {
            get
            {
                return ResourceManager.GetString("AzureViewList1_01", resourceCulture);
            }
        }

        internal static string AzureViewProperties1_0
        {
            get
            {
                return ResourceManager.GetString("AzureViewProperties1_0", resourceCulture);
            }
        }

        internal static string View2005
        {
            get
            {
                return ResourceManager.GetString("View2005", resourceCulture);
            }
        }

        internal static string View2K
        {
            get
            {
                return ResourceManager.GetString("View2K", resourceCulture);
            }
        }

        internal static string ViewColumns2005
        {
            get
            {
                return ResourceManager.GetString("ViewColumns2005", resourceCulture);
            }
        }

        internal static string ViewColumns2008
        {
            get
            {
                return ResourceManager.GetString("ViewColumns2008", resourceCulture);
            }
        }

        internal static string ViewColumns2K
        {
            get
            {
                return ResourceManager.GetString("ViewColumns2K", resourceCulture);
            }
        }

        internal static string ViewEstimateCompression2008
        {
            get
            {
                return ResourceManager.GetString("ViewEstimateCompression2008", resourceCulture);
            }
        }

        internal static string ViewExtProperties2005
        {
            get
            {
                return ResourceManager.GetString("ViewExtProperties2005", resourceCulture);
            }
        }

        internal static string ViewExtProperties2K
        {
            get
            {
                return ResourceManager.GetString("ViewExtProperties2K", resourceCulture);
            }
        }

        internal static string ViewIndexes2005
        {
            get
            {
                return ResourceManager.GetString("ViewIndexes2005", resourceCulture);
            }
        }

        internal static string ViewIndexes2k
        {
            get
            {
                return ResourceManager.GetString("ViewIndexes2k", resourceCulture);
            }
        }

        internal static string ViewIndexesCompression2008
        {
            get
            {
                return ResourceManager.GetString("ViewIndexesCompression2008", resourceCulture);
            }
        }

        internal static string ViewList2005
        {
            get
            {
                return ResourceManager.GetString("ViewList2005", resourceCulture);
            }
        }

        internal static string ViewList2K
        {
            get
            {
                return ResourceManager.GetString("ViewList2K", resourceCulture);
            }
        }

        internal static string ViewProperties2005
        {
            get
            {
                return ResourceManager.GetString("ViewProperties2005", resourceCulture);
            }
        }

        internal static string ViewProperties2K
        {
            get
            {
                return ResourceManager.GetString("ViewProperties2K", resourceCulture);
            }
        }
    }
}
