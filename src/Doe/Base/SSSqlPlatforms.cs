/*
 * Packs a SQL Server platform classification into a set of EnumSSSqlPlatforms bit flags held in
 * one unsigned integer. The static ConvertToSSSqlPlatforms overloads map a connection, or a
 * version plus engine edition, to a single enum value. The constructors chain through those
 * overloads down to the int constructor. The indexer tests, sets and clears bit masks, and the Is*
 * properties read platform bits through it. Equality and the operators compare only the stored
 * bits.
 */
namespace Quest.Toad.SqlServer.Doe.Base
{
    using Quest.Toad.Db;
    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Common.Attributes;
    using Quest.Toad.SqlServer.Trl;
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential), Serializable]
    public struct SSSqlPlatforms
    {
        private uint data;

        public SSSqlPlatforms(IConnection iconnection) : this(ConvertToSSSqlPlatforms(iconnection))
        {
        }

        public SSSqlPlatforms(DatabaseVersion databaseVersion, EnumEngineEdition enumEngineEdition) : this(ConvertToSSSqlPlatforms(databaseVersion, enumEngineEdition))
        {
        }

        public SSSqlPlatforms(EnumSSSqlPlatforms enumSSSqlPlatforms) : this((int) enumSSSqlPlatforms)
        {
        }

        public static SSSqlPlatforms.EnumSSSqlPlatforms ConvertToSSSqlPlatforms(IConnection iconnection)
        {
            // A null connection falls back to the minimum version for SS2008OrLater with Unknown
            // edition. Any other connection is cast to SqlServerConnection, so a different
            // IConnection implementation throws InvalidCastException.
            DatabaseVersion version = (iconnection == null) ? SqlServer.Common.Utils.MinDatabaseVersion(EnumSSSqlPlatforms.SS2008OrLater) : iconnection.Version;
            EnumEngineEdition enumEngineEdition = (iconnection == null) ? EnumEngineEdition.Unknown : ((SqlServerConnection) iconnection).EngineEdition;
            return ConvertToSSSqlPlatforms(version, enumEngineEdition);
        }

        public static SSSqlPlatforms.EnumSSSqlPlatforms ConvertToSSSqlPlatforms(DatabaseVersion databaseVersion, EnumEngineEdition enumEngineEdition)
        {
            // Only the SQLAzure edition yields SSAzure, whatever the version; every other edition
            // is classified by major version below.
            EnumSSSqlPlatforms ssAzure = (enumEngineEdition == EnumEngineEdition.SQLAzure) ? EnumSSSqlPlatforms.SSAzure : EnumSSSqlPlatforms.SS2005;
            if (ssAzure != EnumSSSqlPlatforms.SSAzure)
            {
                // Major 8 or below gives SS2000OrEarlier, 9 gives SS2005, 10 gives SS2008OrLater,
                // 11 gives SS2012OrLater, and 12 or above gives SS2014OrLater. For example, major
                // 10 fails the <=8 and >=11 tests and then the <=9 test, giving SS2008OrLater.
                ssAzure = (databaseVersion.Major <= 8) ? EnumSSSqlPlatforms.SS2000OrEarlier : ((databaseVersion.Major >= 11) ? ((databaseVersion.Major >= 12) ? EnumSSSqlPlatforms.SS2014OrLater : EnumSSSqlPlatforms.SS2012OrLater) : ((databaseVersion.Major <= 9) ? EnumSSSqlPlatforms.SS2005 : EnumSSSqlPlatforms.SS2008OrLater));
            }
            return ssAzure;
        }

        /// <summary>
        /// Stores the bits unchanged; a negative int keeps its bit pattern in the uint.
        /// </summary>
        public SSSqlPlatforms(int data)
        {
            this.data = (uint) data;
        }

        public SSSqlPlatforms(SSSqlPlatforms value)
        {
            this.data = value.data;
        }

        public override bool Equals(object o)
        {
            return ((o is SSSqlPlatforms) && (this.data == ((SSSqlPlatforms) o).data));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Casts the bits back to the flags enum, so 0x18 prints as SSSqlPlatforms{SS2014OrLater}
        /// and 0 as SSSqlPlatforms{None}.
        /// </summary>
        public static string ToString(SSSqlPlatforms value)
        {
            EnumSSSqlPlatforms platforms = (EnumSSSqlPlatforms) value.data;
            return new System.Text.StringBuilder(0x2d).Append("SSSqlPlatforms{").Append(platforms.ToString()).Append("}").ToString();
        }

        public override string ToString()
        {
            return ToString(this);
        }

        /// <summary>
        /// Reads true only when every bit of the mask is set, so a mask of 0 always reads true and
        /// a multi-bit mask such as 0x18 needs both bits. Setting ORs the mask in; clearing ANDs
        /// the data with the mask's complement.
        /// </summary>
        public bool this[int bit]
        {
            get
            {
                return ((this.data & bit) == bit);
            }
            set
            {
                if (value)
                {
                    this.data |= (uint) bit;
                }
                else
                {
                    this.data &= (uint) ~bit;
                }
            }
        }

        public int Data
        {
            get
            {
                return (int) this.data;
            }
        }

        public bool Is2000OrEarlier
        {
            get
            {
                return this[1];
            }
        }

        /// <summary>
        /// True for SS2005, SS2008OrLater, SS2012OrLater and SS2014OrLater values; SSAzure (0x100)
        /// and None give false.
        /// </summary>
        public bool Is2005OrLater
        {
            get
            {
                return ((this[2] || this[4]) || this[8]);
            }
        }

        /// <summary>
        /// SS2014OrLater is 0x18 = 0x10 | 0x08, so it carries bit 8. That means 2012 and 2014
        /// values both count here and in Is2012OrLater.
        /// </summary>
        public bool Is2008OrLater
        {
            get
            {
                return (this[4] || this[8]);
            }
        }

        public bool Is2012OrLater
        {
            get
            {
                return this[8];
            }
        }

        public bool IsAzure
        {
            get
            {
                return this[0x100];
            }
        }

        public bool IsPossiblePartitioning
        {
            get
            {
                return this.Is2005OrLater;
            }
        }

        /// <summary>
        /// All bits are clear, so every Is* property reads false.
        /// </summary>
        public static SSSqlPlatforms Empty
        {
            get
            {
                return new SSSqlPlatforms(EnumSSSqlPlatforms.None);
            }
        }

        public static bool operator ==(SSSqlPlatforms ssSqlPlatformsSource, SSSqlPlatforms ssSqlPlatformsTarget)
        {
            return ssSqlPlatformsSource.Equals(ssSqlPlatformsTarget);
        }

        public static bool operator !=(SSSqlPlatforms ssSqlPlatformsSource, SSSqlPlatforms ssSqlPlatformsTarget)
        {
            return !(ssSqlPlatformsSource == ssSqlPlatformsTarget);
        }

        /// <summary>
        /// Values are bit flags rather than a sequence. SS2014OrLater reuses the SS2012OrLater bit
        /// plus 0x10, so tests for bit 8 also match it.
        /// </summary>
        [Flags]
        public enum EnumSSSqlPlatforms
        {
            [DatabaseVersions("0"), GlobalizedName("Unknown"), RegistrySubkey(null), Id(0)]
            None = 0,
            [Id(2), DatabaseVersions("8.0"), RegistrySubkey("80"), GlobalizedName("SQL Server 2000")]
            SS2000OrEarlier = 1,
            [RegistrySubkey("90"), DatabaseVersions("9.0"), GlobalizedName("SQL Server 2005"), Id(3)]
            SS2005 = 2,
            [GlobalizedName("SQL Server 2008"), DatabaseVersions("10.0"), RegistrySubkey("100"), Id(4)]
            SS2008OrLater = 4,
            [RegistrySubkey("110"), Id(5), DatabaseVersions("11.0"), GlobalizedName("SQL Server 2012")]
            SS2012OrLater = 8,
            [GlobalizedName("SQL Server Azure"), Id(4), RegistrySubkey(null), DatabaseVersions("10.25")]
            SSAzure = 0x100,
            [Id(6), GlobalizedName("SQL Server 2014"), DatabaseVersions("12.0"), RegistrySubkey("120")]
            SS2014OrLater = 0x18
        }
    }
}
