using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.Doe.LinkedServers
{
    /// <summary>
    /// The settings of a linked server: the sp_addlinkedserver values, the sp_serveroption
    /// options and the login mappings. The editor keeps a working copy and the original, and
    /// scripts each option whose value differs.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct LinkedServerPropertiesStruct
    {
        public string LinkedServerName;

        // sp_addlinkedserver
        public string ProductName;
        public string ProviderName;
        public string DataSource;
        public string Location;
        public string ProviderString;
        public string Catalog;

        // sp_serveroption
        public bool IsCollationCompatible;
        public bool IsDataAccessEnabled;
        public bool IsDistributor;
        public bool IsPublisher;
        public bool IsSubscriber;
        public bool IsRemoteLoginEnabled;
        public bool IsRpcOutEnabled;
        public bool UseRemoteCollation;
        public string CollationName;
        public int ConnectTimeout;
        public int QueryTimeout;
        public bool LazySchemaValidation;
        public bool IsRemProcTransactionPromotionEnabled;

        // sp_addlinkedsrvlogin
        public IList<LoginMappedProperties> Logins;
        public LoginMappedProperties LoginsUnmappedDefault;

        /// <summary>
        /// The values a linked server has on the server right after sp_addlinkedserver, so a new
        /// linked server scripts only the options the user changed. Returns a new value on each
        /// read.
        /// </summary>
        public static LinkedServerPropertiesStruct Default
        {
            get
            {
                return new LinkedServerPropertiesStruct
                {
                    LinkedServerName = string.Empty,
                    ProductName = string.Empty,
                    ProviderName = string.Empty,
                    DataSource = string.Empty,
                    Location = string.Empty,
                    ProviderString = string.Empty,
                    Catalog = string.Empty,
                    IsCollationCompatible = false,
                    IsDataAccessEnabled = true,
                    IsDistributor = false,
                    IsPublisher = false,
                    IsSubscriber = false,
                    IsRemoteLoginEnabled = false,
                    IsRpcOutEnabled = false,
                    UseRemoteCollation = true,
                    CollationName = string.Empty,
                    ConnectTimeout = 0,
                    QueryTimeout = 0,
                    LazySchemaValidation = false,
                    IsRemProcTransactionPromotionEnabled = true,
                    Logins = new List<LoginMappedProperties>(),
                    LoginsUnmappedDefault = LoginMappedProperties.Default
                };
            }
        }

        /// <summary>
        /// The starting values of a linked server being created: the defaults, pointing at a SQL
        /// Server, with the special unmapped-login mapping.
        /// </summary>
        public static LinkedServerPropertiesStruct DefaultSpecial
        {
            get
            {
                LinkedServerPropertiesStruct linkedServerPropertiesStruct = Default;
                linkedServerPropertiesStruct.ProductName = ConstStrings.SqlServerProductNameDefault;
                linkedServerPropertiesStruct.LoginsUnmappedDefault = LoginMappedProperties.DefaultSpecial;

                return linkedServerPropertiesStruct;
            }
        }

        /// <summary>
        /// Copy whose login list and mappings are copies too, so editing one leaves the other as
        /// it was.
        /// </summary>
        public LinkedServerPropertiesStruct CloneDeep()
        {
            LinkedServerPropertiesStruct clone = this;
            if (Logins != null)
            {
                clone.Logins = new List<LoginMappedProperties>(Logins.Count);
                foreach (LoginMappedProperties loginMappedProperties in Logins)
                {
                    clone.Logins.Add(loginMappedProperties == null ? null : loginMappedProperties.CloneDeep());
                }
            }
            if (LoginsUnmappedDefault != null)
            {
                clone.LoginsUnmappedDefault = LoginsUnmappedDefault.CloneDeep();
            }

            return clone;
        }

        /// <summary>
        /// Compares the settings; the login list is compared by reference, the unmapped-login
        /// mapping by value.
        /// </summary>
        public bool Equals(LinkedServerPropertiesStruct other)
        {
            return LinkedServerName == other.LinkedServerName
                && ProductName == other.ProductName
                && ProviderName == other.ProviderName
                && DataSource == other.DataSource
                && Location == other.Location
                && ProviderString == other.ProviderString
                && Catalog == other.Catalog
                && IsCollationCompatible == other.IsCollationCompatible
                && IsDataAccessEnabled == other.IsDataAccessEnabled
                && IsDistributor == other.IsDistributor
                && IsPublisher == other.IsPublisher
                && IsSubscriber == other.IsSubscriber
                && IsRemoteLoginEnabled == other.IsRemoteLoginEnabled
                && IsRpcOutEnabled == other.IsRpcOutEnabled
                && UseRemoteCollation == other.UseRemoteCollation
                && CollationName == other.CollationName
                && ConnectTimeout == other.ConnectTimeout
                && QueryTimeout == other.QueryTimeout
                && LazySchemaValidation == other.LazySchemaValidation
                && IsRemProcTransactionPromotionEnabled == other.IsRemProcTransactionPromotionEnabled
                && ReferenceEquals(Logins, other.Logins)
                && object.Equals(LoginsUnmappedDefault, other.LoginsUnmappedDefault);
        }

        public override bool Equals(object obj)
        {
            return (obj is LinkedServerPropertiesStruct) && Equals((LinkedServerPropertiesStruct)obj);
        }

        public override int GetHashCode()
        {
            return (LinkedServerName ?? string.Empty).GetHashCode() ^ (ProductName ?? string.Empty).GetHashCode();
        }

        public static bool operator ==(LinkedServerPropertiesStruct left, LinkedServerPropertiesStruct right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(LinkedServerPropertiesStruct left, LinkedServerPropertiesStruct right)
        {
            return !left.Equals(right);
        }
    }
}
