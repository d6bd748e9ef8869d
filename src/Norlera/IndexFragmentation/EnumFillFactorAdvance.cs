/*
 * Fill factor choices, each with a display label and an Id equal to its value, from 1 to 4. No
 * member is 0, so the default value names none of them.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    public enum EnumFillFactorAdvance
    {
		[GlobalizedName("OLTP")]
		[Id(1)]
        OLTP = 1,

		[GlobalizedName("Data warehouse")]
		[Id(2)]
        DataWarehouse = 2,

		[GlobalizedName("Keep existing")]
		[Id(3)]
        KeepExisting = 3,

		[GlobalizedName("Custom")]
		[Id(4)]
		Custom = 4
    }
}
