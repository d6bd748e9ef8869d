/*
 * A value type holding descriptive and configuration properties of a server instance as strings,
 * flags and counts. Default fills every string with an empty string, while Empty is the
 * zero-initialized struct whose strings are null. Every equality member and the hash code route to
 * ValueType's field-by-field comparison, so two instances are equal when all their field values
 * are equal. Cloning returns a plain struct copy.
 */
using System;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    [StructLayout(LayoutKind.Auto)]
    public struct ServerPropertiesStruct : ICloneable
    {
        /// <summary>
        /// Never assigned, so every string is null and every number zero. Because null and empty
        /// strings compare unequal, Empty != Default.
        /// </summary>
        public static ServerPropertiesStruct Empty;

        public string ServerName;
        public string ProductName;
        public string ProductEdition;
        public string ProductVersion;
        public string OperatingSystemVersion;
        public string Language;
        public string Platform;
        public string OperatingSystemPhysicalMemory;
        public string ProcessorsNumber;
        public string RootPath;
        public string Collation;
        public bool AutostartServer;
        public bool AutostartAgent;
        public bool AutostartDTC;
        public string NetworkMashineName;
        public string ServerFullDescription;
        public bool IsClustered;
        public int LanguageId;
        public int AzureEditionCountWeb;
        public int AzureEditionCountBusiness;

        /// <summary>
        /// Builds a new instance on each read.
        /// </summary>
        public static ServerPropertiesStruct Default
        {
            get
            {
                return new ServerPropertiesStruct
                           {
                               ServerName = string.Empty,
                               ProductName = string.Empty,
                               ProductEdition = string.Empty,
                               ProductVersion = string.Empty,
                               OperatingSystemVersion = string.Empty, 
                               Language = string.Empty,
                               Platform = string.Empty,
                               OperatingSystemPhysicalMemory = string.Empty,
                               RootPath = string.Empty,
                               Collation = string.Empty,
                               ProcessorsNumber = string.Empty,
                               AutostartServer = false,
                               AutostartAgent = false,
                               AutostartDTC = false,
                               NetworkMashineName = string.Empty ,
                               ServerFullDescription = string.Empty,
                               IsClustered = false,
                               LanguageId = 0,
                               AzureEditionCountWeb = 0,
                               AzureEditionCountBusiness = 0
                           };
            }
        }
                
        public static bool Equals(ServerPropertiesStruct serverPropertiesStructSource, ServerPropertiesStruct serverPropertiesStructTarget)
        {
            return serverPropertiesStructSource.Equals(serverPropertiesStructTarget);
        }

        public bool Equals(ServerPropertiesStruct serverPropertiesStruct)
        {
            // ValueType.Equals compares each field with that field's own Equals, so strings match
            // by content rather than by reference.
            bool bRetVal = base.Equals(serverPropertiesStruct);
            return bRetVal;
        }

        public override bool Equals(object oDefaultPropertiesStruct)
        {
            return base.Equals(oDefaultPropertiesStruct);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        public static bool operator ==(ServerPropertiesStruct serverPropertiesStructSource, ServerPropertiesStruct serverPropertiesStructTarget)
        {
            return serverPropertiesStructSource.Equals(serverPropertiesStructTarget);
        }

        public static bool operator !=(ServerPropertiesStruct serverPropertiesStructSource, ServerPropertiesStruct serverPropertiesStructTarget)
        {
            // Defined through ==, so both operators always give opposite results.
            return !(serverPropertiesStructSource == serverPropertiesStructTarget);
        }

        #region ICloneable Members

        public object Clone()
        {
            return CloneDeep();
        }

        /// <summary>
        /// Assignment copies every field. The strings are shared references, but strings are
        /// immutable and the remaining fields are value types, so changes to the copy never affect
        /// the original.
        /// </summary>
        public ServerPropertiesStruct CloneDeep()
        {
            ServerPropertiesStruct clone = this;
            return clone;
        }

        #endregion
    }
}
