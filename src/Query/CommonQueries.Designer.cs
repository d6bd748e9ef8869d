namespace Quest.Toad.SqlServer.Query
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CommonQueries {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonQueries() {
        }
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quest.Toad.SqlServer.Query.CommonQueries" +
                            "", typeof(CommonQueries).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AzureColumnGrants1_0 {
            get {
                return ResourceManager.GetString("AzureColumnGrants1_0", resourceCulture);
            }
        }
        
        internal static string AzureObjectPermissions1_0 {
            get {
                return ResourceManager.GetString("AzureObjectPermissions1_0", resourceCulture);
            }
        }
        
        internal static string AzurePrincipalGrants1_0 {
            get {
                return ResourceManager.GetString("AzurePrincipalGrants1_0", resourceCulture);
            }
        }
        
        internal static string AzureTableViewGrants1_0 {
            get {
                return ResourceManager.GetString("AzureTableViewGrants1_0", resourceCulture);
            }
        }
        
        internal static string ColumnGrants2005 {
            get {
                return ResourceManager.GetString("ColumnGrants2005", resourceCulture);
            }
        }
        
        internal static string ColumnGrants2K {
            get {
                return ResourceManager.GetString("ColumnGrants2K", resourceCulture);
            }
        }
        
        internal static string ExtendedPropertiesList2005 {
            get {
                return ResourceManager.GetString("ExtendedPropertiesList2005", resourceCulture);
            }
        }
        
        internal static string ExtendedPropertiesList2K {
            get {
                return ResourceManager.GetString("ExtendedPropertiesList2K", resourceCulture);
            }
        }
        
        internal static string ObjDependency2005 {
            get {
                return ResourceManager.GetString("ObjDependency2005", resourceCulture);
            }
        }
        
        internal static string ObjDependency2K {
            get {
                return ResourceManager.GetString("ObjDependency2K", resourceCulture);
            }
        }
        
        internal static string ObjectPermissions2005 {
            get {
                return ResourceManager.GetString("ObjectPermissions2005", resourceCulture);
            }
        }
        
        internal static string ObjectPermissions2K {
            get {
                return ResourceManager.GetString("ObjectPermissions2K", resourceCulture);
            }
        }
        
        internal static string PrincipalGrants2005 {
            get {
                return ResourceManager.GetString("PrincipalGrants2005", resourceCulture);
            }
        }
        
        internal static string RegReadInteger2005 {
            get {
                return ResourceManager.GetString("RegReadInteger2005", resourceCulture);
            }
        }
        
        internal static string RegReadInteger2K {
            get {
                return ResourceManager.GetString("RegReadInteger2K", resourceCulture);
            }
        }
        
        internal static string RegReadString2005 {
            get {
                return ResourceManager.GetString("RegReadString2005", resourceCulture);
            }
        }
        
        internal static string RegReadString2K {
            get {
                return ResourceManager.GetString("RegReadString2K", resourceCulture);
            }
        }
        
        internal static string SystemDrivesSpaceInformation {
            get {
                return ResourceManager.GetString("SystemDrivesSpaceInformation", resourceCulture);
            }
        }
        
        internal static string TableViewGrants2005 {
            get {
                return ResourceManager.GetString("TableViewGrants2005", resourceCulture);
            }
        }
        
        internal static string TableViewGrants2K {
            get {
                return ResourceManager.GetString("TableViewGrants2K", resourceCulture);
            }
        }
    }
}
