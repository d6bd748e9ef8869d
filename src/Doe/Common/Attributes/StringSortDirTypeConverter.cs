using System;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Attributes
{
    /// <summary>
    /// Offers the localized names of the two sort directions, Ascending and Descending, for a
    /// string property that holds an index column's sort direction.
    /// </summary>
    public sealed class StringSortDirTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new string[]
            {
                DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Ascending),
                DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Descending)
            });
        }
    }
}
