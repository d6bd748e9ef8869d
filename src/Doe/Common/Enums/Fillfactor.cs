/*
 * Two enums for index fill factor percentages. EnumFillfactor names every whole number from 0 to
 * 100, and each member's ScriptString and GlobalizedName are that number in plain decimal.
 * EnumFillfactorBrief keeps only the multiples of ten from 10 to 100, with display names but no
 * script text. Both use the same underlying numbers, so an int cast moves a value between them:
 * for example, (EnumFillfactor)(int)EnumFillfactorBrief._30 is EnumFillfactor._30.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    using Quest.Toad.GlobalizedProperties;    
    using Torritix.Common.Attributes;  

    /// <summary>
    /// Underlying values run from 0 to 100 without gaps, so Enum.IsDefined holds for every int in
    /// that range and fails for 101 or -1, which makes it a cheap range check before casting.
    /// </summary>
    public enum EnumFillfactor
    {
        /// <summary>
        /// C# identifiers cannot start with a digit, hence the leading underscore. Enum.Parse of
        /// "7" yields _07 by value, while Enum.Parse of "_07" matches by name.
        /// </summary>
        [ScriptString("0")]
        [GlobalizedName("0")]
        _00 = 0,
        /// <summary>
        /// Names below 10 are zero-padded to two digits, as in _01, but the script and display
        /// texts are not, so _01 produces "1", never "01".
        /// </summary>
        [ScriptString("1")]
        [GlobalizedName("1")]
        _01 = 1,
        [ScriptString("2")]
        [GlobalizedName("2")]
        _02 = 2,
        [ScriptString("3")]
        [GlobalizedName("3")]
        _03 = 3,
        [ScriptString("4")]
        [GlobalizedName("4")]
        _04 = 4,
        [ScriptString("5")]
        [GlobalizedName("5")]
        _05 = 5, 
        [ScriptString("6")]
        [GlobalizedName("6")]
        _06 = 6,
        [ScriptString("7")]
        [GlobalizedName("7")]
        _07 = 7,
        [ScriptString("8")]
        [GlobalizedName("8")]
        _08 = 8,
        [ScriptString("9")]
        [GlobalizedName("9")]
        _09 = 9,
        /// <summary>
        /// ToString gives the member name "_10", not "10"; the plain number comes from the
        /// ScriptString or GlobalizedName text, or from casting to int.
        /// </summary>
        [ScriptString("10")]
        [GlobalizedName("10")]
        _10 = 10,
        [ScriptString("11")]
        [GlobalizedName("11")]
        _11 = 11,
        [ScriptString("12")]
        [GlobalizedName("12")]
        _12 = 12,
        [ScriptString("13")]
        [GlobalizedName("13")]
        _13 = 13,
        [ScriptString("14")]
        [GlobalizedName("14")]
        _14 = 14,
        [ScriptString("15")]
        [GlobalizedName("15")]
        _15 = 15,
        [ScriptString("16")]
        [GlobalizedName("16")]
        _16 = 16,
        [ScriptString("17")]
        [GlobalizedName("17")]
        _17 = 17,
        [ScriptString("18")]
        [GlobalizedName("18")]
        _18 = 18,
        [ScriptString("19")]
        [GlobalizedName("19")]
        _19 = 19,
        [ScriptString("20")]
        [GlobalizedName("20")]
        _20 = 20,
        [ScriptString("21")]
        [GlobalizedName("21")]
        _21 = 21,
        [ScriptString("22")]
        [GlobalizedName("22")]
        _22 = 22,
        [ScriptString("23")]
        [GlobalizedName("23")]
        _23 = 23,
        [ScriptString("24")]
        [GlobalizedName("24")]
        _24 = 24,
        [ScriptString("25")]
        [GlobalizedName("25")]
        _25 = 25,
        [ScriptString("26")]
        [GlobalizedName("26")]
        _26 = 26,
        [ScriptString("27")]
        [GlobalizedName("27")]
        _27 = 27,
        [ScriptString("28")]
        [GlobalizedName("28")]
        _28 = 28,
        [ScriptString("29")]
        [GlobalizedName("29")]
        _29 = 29,
        [ScriptString("30")]
        [GlobalizedName("30")]
        _30 = 30,
        [ScriptString("31")]
        [GlobalizedName("31")]
        _31 = 31,
        [ScriptString("32")]
        [GlobalizedName("32")]
        _32 = 32,
        [ScriptString("33")]
        [GlobalizedName("33")]
        _33 = 33,
        [ScriptString("34")]
        [GlobalizedName("34")]
        _34 = 34,
        [ScriptString("35")]
        [GlobalizedName("35")]
        _35 = 35,
        [ScriptString("36")]
        [GlobalizedName("36")]
        _36 = 36,
        [ScriptString("37")]
        [GlobalizedName("37")]
        _37 = 37,
        [ScriptString("38")]
        [GlobalizedName("38")]
        _38 = 38,
        [ScriptString("39")]
        [GlobalizedName("39")]
        _39 = 39,
        [ScriptString("40")]
        [GlobalizedName("40")]
        _40 = 40,
        [ScriptString("41")]
        [GlobalizedName("41")]
        _41 = 41,
        [ScriptString("42")]
        [GlobalizedName("42")]
        _42 = 42,
        [ScriptString("43")]
        [GlobalizedName("43")]
        _43 = 43,
        [ScriptString("44")]
        [GlobalizedName("44")]
        _44 = 44,
        [ScriptString("45")]
        [GlobalizedName("45")]
        _45 = 45,
        [ScriptString("46")]
        [GlobalizedName("46")]
        _46 = 46,
        [ScriptString("47")]
        [GlobalizedName("47")]
        _47 = 47,
        [ScriptString("48")]
        [GlobalizedName("48")]
        _48 = 48,
        [ScriptString("49")]
        [GlobalizedName("49")]
        _49 = 49,
        /// <summary>
        /// Parsing a number outside 0 to 100, such as Enum.Parse(typeof(EnumFillfactor), "150"),
        /// still succeeds and returns an unnamed value, because Enum.Parse accepts numeric strings
        /// whether or not they are defined.
        /// </summary>
        [ScriptString("50")]
        [GlobalizedName("50")]
        _50 = 50,
        [ScriptString("51")]
        [GlobalizedName("51")]
        _51 = 51,
        [ScriptString("52")]
        [GlobalizedName("52")]
        _52 = 52,
        [ScriptString("53")]
        [GlobalizedName("53")]
        _53 = 53,
        [ScriptString("54")]
        [GlobalizedName("54")]
        _54 = 54,
        [ScriptString("55")]
        [GlobalizedName("55")]
        _55 = 55,
        [ScriptString("56")]
        [GlobalizedName("56")]
        _56 = 56,
        [ScriptString("57")]
        [GlobalizedName("57")]
        _57 = 57,
        [ScriptString("58")]
        [GlobalizedName("58")]
        _58 = 58,
        [ScriptString("59")]
        [GlobalizedName("59")]
        _59 = 59,
        [ScriptString("60")]
        [GlobalizedName("60")]
        _60 = 60,
        [ScriptString("61")]
        [GlobalizedName("61")]
        _61 = 61,
        [ScriptString("62")]
        [GlobalizedName("62")]
        _62 = 62,
        [ScriptString("63")]
        [GlobalizedName("63")]
        _63 = 63,
        [ScriptString("64")]
        [GlobalizedName("64")]
        _64 = 64,
        [ScriptString("65")]
        [GlobalizedName("65")]
        _65 = 65,
        [ScriptString("66")]
        [GlobalizedName("66")]
        _66 = 66,
        [ScriptString("67")]
        [GlobalizedName("67")]
        _67 = 67,
        [ScriptString("68")]
        [GlobalizedName("68")]
        _68 = 68,
        [ScriptString("69")]
        [GlobalizedName("69")]
        _69 = 69,
        [ScriptString("70")]
        [GlobalizedName("70")]
        _70 = 70,
        [ScriptString("71")]
        [GlobalizedName("71")]
        _71 = 71,
        [ScriptString("72")]
        [GlobalizedName("72")]
        _72 = 72,
        [ScriptString("73")]
        [GlobalizedName("73")]
        _73 = 73,
        [ScriptString("74")]
        [GlobalizedName("74")]
        _74 = 74,
        [ScriptString("75")]
        [GlobalizedName("75")]
        _75 = 75,
        [ScriptString("76")]
        [GlobalizedName("76")]
        _76 = 76,
        [ScriptString("77")]
        [GlobalizedName("77")]
        _77 = 77,
        [ScriptString("78")]
        [GlobalizedName("78")]
        _78 = 78,
        [ScriptString("79")]
        [GlobalizedName("79")]
        _79 = 79,
        [ScriptString("80")]
        [GlobalizedName("80")]
        _80 = 80,
        [ScriptString("81")]
        [GlobalizedName("81")]
        _81 = 81,
        [ScriptString("82")]
        [GlobalizedName("82")]
        _82 = 82,
        [ScriptString("83")]
        [GlobalizedName("83")]
        _83 = 83,
        [ScriptString("84")]
        [GlobalizedName("84")]
        _84 = 84,
        [ScriptString("85")]
        [GlobalizedName("85")]
        _85 = 85,
        [ScriptString("86")]
        [GlobalizedName("86")]
        _86 = 86,
        [ScriptString("87")]
        [GlobalizedName("87")]
        _87 = 87,
        [ScriptString("88")]
        [GlobalizedName("88")]
        _88 = 88,
        [ScriptString("89")]
        [GlobalizedName("89")]
        _89 = 89,
        /// <summary>
        /// Every multiple of ten from 10 to 100, such as _90, also exists in EnumFillfactorBrief
        /// with the same number, so casts between the two enums land on named members.
        /// </summary>
        [ScriptString("90")]
        [GlobalizedName("90")]
        _90 = 90,
        [ScriptString("91")]
        [GlobalizedName("91")]
        _91 = 91,
        [ScriptString("92")]
        [GlobalizedName("92")]
        _92 = 92,
        [ScriptString("93")]
        [GlobalizedName("93")]
        _93 = 93,
        [ScriptString("94")]
        [GlobalizedName("94")]
        _94 = 94,
        [ScriptString("95")]
        [GlobalizedName("95")]
        _95 = 95,
        [ScriptString("96")]
        [GlobalizedName("96")]
        _96 = 96,
        [ScriptString("97")]
        [GlobalizedName("97")]
        _97 = 97,
        [ScriptString("98")]
        [GlobalizedName("98")]
        _98 = 98,
        [ScriptString("99")]
        [GlobalizedName("99")]
        _99 = 99,
        /// <summary>
        /// The member for 100 is named _H100, not _100, so building a name as "_" plus the number
        /// works for 10 to 99 but not for 100 or for 0 to 9.
        /// </summary>
        [ScriptString("100")]
        [GlobalizedName("100")]
        _H100 = 100,
        /// <summary>
        /// _0 is a second name for 0, so ToString on 0 may return either "_00" or "_0", and
        /// Enum.GetValues lists 0 twice.
        /// </summary>
        _0 = _00
    }

    /// <summary>
    /// Coarse list of fill factors in steps of ten, with display names only. It has no member for
    /// 0, so default(EnumFillfactorBrief) is an unnamed value, and unlike EnumFillfactor it has no
    /// ScriptString.
    /// </summary>
    public enum EnumFillfactorBrief
    {
        /// <summary>
        /// Members sit at their literal numbers rather than at 0 to 9, so (int)_10 is 10, not 0.
        /// </summary>
        [GlobalizedName("10")]
        _10 = 10,
        [GlobalizedName("20")]
        _20 = 20,
        [GlobalizedName("30")]
        _30 = 30,
        [GlobalizedName("40")]
        _40 = 40,
        [GlobalizedName("50")]
        _50 = 50,
        [GlobalizedName("60")]
        _60 = 60,
        [GlobalizedName("70")]
        _70 = 70,
        [GlobalizedName("80")]
        _80 = 80,
        [GlobalizedName("90")]
        _90 = 90,
        /// <summary>
        /// As in EnumFillfactor, 100 is named _H100, so casting 100 between the two enums keeps the
        /// value and lands on _H100 in both.
        /// </summary>
        [GlobalizedName("100")]
        _H100 = 100,
    }
}
