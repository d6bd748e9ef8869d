using Quest.Toad.SqlServer.Doe.Common.Databases;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    /// <summary>
    /// The keys under which the objects loader stores an item's properties in its property
    /// dictionary: a login's or user's settings (the keys of DBObjectItem.PropertyID) and a
    /// server item's connect options (the keys of ServerOrDBProperties.PropertyID).
    /// </summary>
    public enum EnumItemProperties
    {
        Login_AuthenticationType = (int)DBObjectItem.PropertyID.AuthenticationType,
        Login_Password = (int)DBObjectItem.PropertyID.PasswordHash,
        Login_SID = (int)DBObjectItem.PropertyID.SID,
        Login_DefaultDatabase = (int)DBObjectItem.PropertyID.DefaultDatabaseName,
        Login_Language = (int)DBObjectItem.PropertyID.DefaultLanguageNameNational,
        Login_MustChangePassword = (int)DBObjectItem.PropertyID.MustChangePassword,
        Login_PasswordPolicyEnforced = (int)DBObjectItem.PropertyID.PasswordPolicyEnforced,
        Login_PasswordExpirationEnabled = (int)DBObjectItem.PropertyID.PasswordExpirationEnabled,
        User_DefaultSchema = (int)DBObjectItem.PropertyID.DefaultSchemaName,
        ConnectOptions_UserID = (int)ServerOrDBProperties.PropertyID.Login,
        ConnectOptions_Password = (int)ServerOrDBProperties.PropertyID.Password,
        ConnectOptions_isWindowsAuthentication = (int)ServerOrDBProperties.PropertyID.WindowsAuthentication,
        ConnectOptions_AuthenticationType = ConnectOptions_isWindowsAuthentication,
    }
}
