/*
 * Index kinds and XML index subtypes, each with a display name and most with the keyword scripted
 * for them. Several members have alias names that share a value.
 */
using System.ComponentModel;
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Indexes {
    public enum EnumIndexType : int {
        [GlobalizedNameAttribute("HEAP")]
        [ScriptStringAttribute("HEAP")]
        Heap,
        [GlobalizedNameAttribute("Clustered")]
        [ScriptString("CLUSTERED")]
        Clustered,
        [ScriptStringAttribute("NONCLUSTERED")]
        [GlobalizedNameAttribute("Nonclustered")]
        Nonclustered,
        /// <summary>
        /// Browsable(false) hides XML, Spatial and Columnstore from property grids. XML also has no
        /// script string.
        /// </summary>
        [GlobalizedNameAttribute("XML")]
        [Browsable(false)]
        XML,
        [Browsable(false)]
        [ScriptStringAttribute("SPATIAL")]
        [GlobalizedNameAttribute("Spatial")]
        Spatial,
        /// <summary>
        /// Columnstore is set to 6 and skips 5, so the values are not contiguous: Heap is 0 through
        /// Spatial at 4, then 6.
        /// </summary>
        [GlobalizedNameAttribute("Columnstore")]
        [Browsable(false)]
        [ScriptStringAttribute("NONCLUSTERED COLUMNSTORE")]
        Columnstore = 6,
        /// <summary>
        /// These aliases share values with the members above. Enum.ToString on 2 may give either
        /// Nonclustered or NonClustered, so compare values, not names.
        /// </summary>
        NonClustered = Nonclustered,
        Xml = XML,
        ColumnStore = Columnstore
    }

    public enum EnumXMLSecondaryIndexType : int {
        [ScriptStringAttribute("")]
        [GlobalizedNameAttribute("Default")]
        Default = 0,
        [GlobalizedNameAttribute("Primary XML index")]
        [ScriptStringAttribute("PRIMARY")]
        Primary,
        [ScriptStringAttribute("PATH")]
        [GlobalizedNameAttribute("Path secondary XML index")]
        SecondaryPath,
        [GlobalizedNameAttribute("Value secondary XML index")]
        [ScriptStringAttribute("VALUE")]
        SecondaryValue,
        [GlobalizedNameAttribute("Property secondary XML index")]
        [ScriptStringAttribute("PROPERTY")]
        SecondaryProperty,
        /// <summary>
        /// None aliases Default, both 0. The other members count up from Primary at 1 to
        /// SecondaryProperty at 4.
        /// </summary>
        None = Default
    }
}
