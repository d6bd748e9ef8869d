/*
 * Referential actions for delete or update, fixed at 0 to 3, each with a label text.
 */
using System;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumOnDeleteOrUpdate
    {
        [GlobalizedName("No Action")]
        NoAction = 0,
        [GlobalizedName("Cascade")]
        Cascade = 1,
        [GlobalizedName("Set Null")]
        SetNull = 2,
        [GlobalizedName("Set Default")]
        SetDefault = 3
    }
}
