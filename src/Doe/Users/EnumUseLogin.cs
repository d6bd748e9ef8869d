/*
 * User creation modes, each with a display name, a scripted keyword, an icon index and a database
 * version string. Values follow declaration order, from Login at 0 through FromWinPrincipal at 6.
 */
using Quest.Toad.Controls;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.Db;
using Torritix.Common.Attributes;


namespace Quest.Toad.SqlServer.Doe.Users {
    public enum EnumUseLogin : int
    {
        [GlobalizedName("Associated with Sql login")]
        [ScriptString("LOGIN")]
        [IconIndex(428)]
        [AdvancedElement]
        [DatabaseVersions("8.0")]
        Login,
        /// <summary>
        /// SameNameLogin scripts the same LOGIN keyword as Login, so the script string alone cannot
        /// tell the two apart; compare the enum values.
        /// </summary>
        [GlobalizedName("Associated with the same named Sql login")]
        [ScriptString("LOGIN")]
        [IconIndex(109)]
        [DatabaseVersions("8.0")]
        SameNameLogin,
  
        [GlobalizedName("Mapped to a certificate")]
        [ScriptString("CERTIFICATE")]
        [IconIndex(440)]
        [DatabaseVersions("9.0")]
        Certificate,
        [GlobalizedName("Mapped to an asymmetric key")]
        [ScriptString("ASYMMETRIC KEY")]
        [IconIndex(438)]
        [DatabaseVersions("9.0")]
        AsymmetricKey,
        [GlobalizedName("Without a login")]
        [ScriptString("WITHOUT LOGIN")]
        [IconIndex(363)]
        [DatabaseVersions("9.0")]
        WithoutLogin,
        /// <summary>
        /// WithPassword and FromWinPrincipal carry version "11.0", the highest version string in
        /// this enum.
        /// </summary>
        [GlobalizedName("With a password")]
        [ScriptString("WITH PASSWORD")]
        [IconIndex(392)]
        [DatabaseVersions("11.0")]
        WithPassword,
        [GlobalizedName("Associated with Windows principal")]
        [ScriptString("FROM LOGIN")]
        [IconIndex(621)]
        [DatabaseVersions("11.0")]
        FromWinPrincipal,
        /// <summary>
        /// SqlServerLogin aliases Login at 0. Only Login carries AdvancedElement.
        /// </summary>
        SqlServerLogin = Login
    }
}
