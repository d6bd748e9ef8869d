/*
 * Describes each SQL Server data type as an enum member whose attributes hold its script text,
 * display name, visibility flag, Id, version string, and defaults and bounds for length, precision
 * and scale. Every fact about a type sits on its member, so adding a type means adding one member
 * with the full attribute set. Types that take no size set all three defaults to -1 and carry no
 * min or max attributes. Sized types add LengthMin and LengthMax, or precision and scale bounds
 * for decimal and numeric. In every member ScriptString and GlobalizedName hold the same text.
 */
using System.ComponentModel;
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Values run explicitly from 0 to 40 in declaration order, so a member inserted in the middle
    /// means renumbering the ones after it. Id values repeat: varchar and varchar(MAX) share 167,
    /// for example. Because of this, Id alone cannot tell every member apart.
    /// </summary>
    public enum EnumDataTypeStandard
    {
        /// <summary>
        /// Having -1 for length, precision and scale defaults goes with having no min or max
        /// attributes. That pairing holds for every member that declares no bounds.
        /// </summary>
        [ScriptString("int")]
        [GlobalizedName("int")]
        [Browsable(true)]
        [Id(56)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        int_ = 0,

        /// <summary>
        /// bigint_ and the fixed-size numeric, date and spatial members below repeat int_'s
        /// attribute set, changing only the strings, Id, version and enum value.
        /// </summary>
        [ScriptString("bigint")]
        [GlobalizedName("bigint")]
        [Browsable(true)]
        [Id(127)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        bigint_ = 1,

        /// <summary>
        /// The defaults give decimal(18,0). Precision may be 1 to 38 and scale 0 to 38. The two
        /// ranges are separate attributes with no link between them, so precision 5 with scale 10
        /// falls inside both.
        /// </summary>
        [ScriptString("decimal")]
        [GlobalizedName("decimal")]
        [Browsable(true)]
        [Id(106)]
        [DatabaseVersions("8.0")]
        [PrecisionDefault(18)]
        [ScaleDefault(0)]
        [LengthDefault(-1)]
        [PrecisionMin(1)]
        [ScaleMin(0)]
        [PrecisionMax(38)]
        [ScaleMax(38)]
        decimal_ = 2,

        /// <summary>
        /// Same defaults and bounds as decimal_, only listed in a different attribute order. Apart
        /// from that, only the strings, Id and enum value differ.
        /// </summary>
        [ScriptString("numeric")]
        [GlobalizedName("numeric")]
        [Browsable(true)]
        [Id(108)]
        [DatabaseVersions("8.0")]
        [PrecisionDefault(18)]
        [ScaleDefault(0)]
        [PrecisionMin(1)]
        [ScaleMin(0)]
        [PrecisionMax(38)]
        [ScaleMax(38)]
        [LengthDefault(-1)]
        numeric_ = 3,

        [ScriptString("smallint")]
        [GlobalizedName("smallint")]
        [Browsable(true)]
        [Id(52)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        smallint_ = 4,

        [ScriptString("money")]
        [GlobalizedName("money")]
        [Browsable(true)]
        [Id(60)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        money_ = 5,

        [ScriptString("tinyint")]
        [GlobalizedName("tinyint")]
        [Browsable(true)]
        [Id(48)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        tinyint_ = 6,

        [ScriptString("smallmoney")]
        [GlobalizedName("smallmoney")]
        [Browsable(true)]
        [Id(122)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        smallmoney_ = 7,

        [ScriptString("bit")]
        [GlobalizedName("bit")]
        [Browsable(true)]
        [Id(104)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        bit_ = 8,

        [ScriptString("float")]
        [GlobalizedName("float")]
        [Browsable(true)]
        [Id(62)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        float_ = 9,

        [ScriptString("real")]
        [GlobalizedName("real")]
        [Browsable(true)]
        [Id(59)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        real_ = 10,

        [ScriptString("datetime")]
        [GlobalizedName("datetime")]
        [Browsable(true)]
        [Id(61)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        datetime_ = 11,

        [ScriptString("smalldatetime")]
        [GlobalizedName("smalldatetime")]
        [Browsable(true)]
        [Id(58)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        smalldatetime_ = 12,

        /// <summary>
        /// DatabaseVersions takes one of three strings in this enum, "8.0", "9.0" or "10.0",
        /// written as text rather than as a number. This is the first member with "10.0".
        /// </summary>
        [ScriptString("date")]
        [GlobalizedName("date")]
        [Browsable(true)]
        [Id(40)]
        [DatabaseVersions("10.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        date_ = 13,

        /// <summary>
        /// time, datetime2 and datetimeoffset keep their sizing in the Length attributes, not in
        /// Precision or Scale. Each has default 7 and range 0 to 7, so 3 falls inside and 8 does
        /// not.
        /// </summary>
        [ScriptString("time")]
        [GlobalizedName("time")]
        [Browsable(true)]
        [Id(41)]
        [DatabaseVersions("10.0")]        
        [LengthDefault(7)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(0)]
        [LengthMax(7)]
        time_ = 14,

        [ScriptString("datetime2")]
        [GlobalizedName("datetime2")]
        [Browsable(true)]
        [Id(42)]
        [DatabaseVersions("10.0")]
        [LengthDefault(7)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(0)]
        [LengthMax(7)]
        datetime2_ = 15,

        [ScriptString("datetimeoffset")]
        [GlobalizedName("datetimeoffset")]
        [Browsable(true)]
        [Id(43)]
        [DatabaseVersions("10.0")]
        [LengthDefault(7)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(0)]
        [LengthMax(7)]
        datetimeoffset_ = 16,

        [ScriptString("hierarchyid")]
        [GlobalizedName("hierarchyid")]
        [Browsable(true)]
        [Id(128)]
        [DatabaseVersions("10.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        hierarchyid_ = 17,

        [ScriptString("geometry")]
        [GlobalizedName("geometry")]
        [Browsable(true)]
        [Id(129)]
        [DatabaseVersions("10.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        geometry_ = 18,

        [ScriptString("geography")]
        [GlobalizedName("geography")]
        [Browsable(true)]
        [Id(130)]
        [DatabaseVersions("10.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        geography_ = 19,

        /// <summary>
        /// The default length is 10 within 1 to 8000. varchar, binary and varbinary below default
        /// to 50 with the same 8000 ceiling, while nchar and nvarchar stop at 4000.
        /// </summary>
        [ScriptString("char")]
        [GlobalizedName("char")]
        [Browsable(true)]
        [Id(175)]
        [DatabaseVersions("8.0")]
        [LengthDefault(10)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(1)]
        [LengthMax(8000)]
        char_ = 20,

        /// <summary>
        /// text_, ntext_ and image_ carry no Length bounds and use -1 defaults, unlike the sized
        /// char and binary members around them.
        /// </summary>
        [ScriptString("text")]
        [GlobalizedName("text")]
        [Browsable(true)]
        [Id(35)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        text_ = 21,

        [ScriptString("varchar")]
        [GlobalizedName("varchar")]
        [Browsable(true)]
        [Id(167)]
        [DatabaseVersions("8.0")]
        [LengthDefault(50)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(1)]
        [LengthMax(8000)]
        varchar_ = 22,

        /// <summary>
        /// The size is part of ScriptString itself, so this member has a -1 length default and no
        /// Length bounds. It shares Id 167 with varchar_, and nvarchar(MAX) and varbinary(MAX) pair
        /// the same way with 231 and 165.
        /// </summary>
        [ScriptString("varchar(MAX)")]
        [GlobalizedName("varchar(MAX)")]
        [Browsable(true)]
        [Id(167)]
        [DatabaseVersions("9.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        varcharMax_ = 23,

        [ScriptString("sysname")]
        [GlobalizedName("sysname")]
        [Browsable(true)]
        [Id(256)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        sysname_ = 24,

        [ScriptString("nchar")]
        [GlobalizedName("nchar")]
        [Browsable(true)]
        [Id(239)]
        [DatabaseVersions("8.0")]
        [LengthDefault(50)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(1)]
        [LengthMax(4000)]
        nchar_ = 25,

        [ScriptString("ntext")]
        [GlobalizedName("ntext")]
        [Browsable(true)]
        [Id(99)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        ntext_ = 26,

        [ScriptString("nvarchar")]
        [GlobalizedName("nvarchar")]
        [Browsable(true)]
        [Id(231)]
        [DatabaseVersions("8.0")]
        [LengthDefault(50)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(1)]
        [LengthMax(4000)]
        nvarchar_ = 27,

        [ScriptString("nvarchar(MAX)")]
        [GlobalizedName("nvarchar(MAX)")]
        [Browsable(true)]
        [Id(231)]
        [DatabaseVersions("9.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        nvarcharMax_ = 28,

        [ScriptString("binary")]
        [GlobalizedName("binary")]
        [Browsable(true)]
        [Id(173)]
        [DatabaseVersions("8.0")]
        [LengthDefault(50)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(1)]
        [LengthMax(8000)]
        binary_ = 29,

        [ScriptString("image")]
        [GlobalizedName("image")]
        [Browsable(true)]
        [Id(34)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        image_ = 30,

        [ScriptString("varbinary")]
        [GlobalizedName("varbinary")]
        [Browsable(true)]
        [Id(165)]
        [DatabaseVersions("8.0")]
        [LengthDefault(50)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        [LengthMin(1)]
        [LengthMax(8000)]
        varbinary_ = 31,

        [ScriptString("varbinary(MAX)")]
        [GlobalizedName("varbinary(MAX)")]
        [Browsable(true)]
        [Id(165)]
        [DatabaseVersions("9.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        varbinaryMax_ = 32,

        /// <summary>
        /// Id is -1 here, the only negative Id in the enum.
        /// </summary>
        [ScriptString("cursor")]
        [GlobalizedName("cursor")]
        [Browsable(true)]
        [Id(-1)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        cursor_ = 33,

        /// <summary>
        /// timestamp_ and rowversion_ differ only in their strings and enum value, and both carry
        /// Id 189.
        /// </summary>
        [ScriptString("timestamp")]
        [GlobalizedName("timestamp")]
        [Browsable(true)]
        [Id(189)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        timestamp_ = 34,

        [ScriptString("rowversion")]
        [GlobalizedName("rowversion")]
        [Browsable(true)]
        [Id(189)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        rowversion_ = 35,

        [ScriptString("sql_variant")]
        [GlobalizedName("sql_variant")]
        [Browsable(true)]
        [Id(98)]
        [DatabaseVersions("8.0")]        
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        sql_variant_ = 36,

        [ScriptString("uniqueidentifier")]
        [GlobalizedName("uniqueidentifier")]
        [Browsable(true)]
        [Id(36)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        uniqueidentifier_ = 37,

        [ScriptString("table")]
        [GlobalizedName("table")]
        [Browsable(true)]
        [Id(243)]
        [DatabaseVersions("8.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        table_ = 38,

        [ScriptString("xml")]
        [GlobalizedName("xml")]
        [Browsable(true)]
        [Id(241)]
        [DatabaseVersions("9.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        xml_ = 39,

        /// <summary>
        /// The only member with Browsable(false). It shares Id 241 with xml_, and its ScriptString
        /// is the only one containing spaces.
        /// </summary>
        [ScriptString("xml column set")]
        [GlobalizedName("xml column set")]
        [Browsable(false)]
        [Id(241)]
        [DatabaseVersions("10.0")]
        [LengthDefault(-1)]
        [PrecisionDefault(-1)]
        [ScaleDefault(-1)]
        xmlColumnSet_ = 40
        
    }
}
