namespace Quest.Toad.SqlServer.Doe.Common.ScriptMachine
{
    /// <summary>
    /// The hierarchy of security objects (logins, users, roles) scripted by the script machine.
    /// </summary>
    public static class QuestSecurityObjectHierarchy
    {
        /// <summary>
        /// An item of the hierarchy: a DBObjectItem of a principal.
        /// </summary>
        public static class PrisObjectItem
        {
            /// <summary>
            /// The keys of a principal's properties in the item's property dictionary; they are
            /// the keys DBObjectItem.PropertyID gives them.
            /// </summary>
            public enum ObjectProperty
            {
                AuthenticationType = (int)DBObjectItem.PropertyID.AuthenticationType,
                PasswordHash = (int)DBObjectItem.PropertyID.PasswordHash,
                SID = (int)DBObjectItem.PropertyID.SID,
                DefaultDatabase = (int)DBObjectItem.PropertyID.DefaultDatabaseName,
                DefaultLanguage = (int)DBObjectItem.PropertyID.DefaultLanguageNameNational,
                PasswordMustChange = (int)DBObjectItem.PropertyID.MustChangePassword,
                PasswordPolicyEnforced = (int)DBObjectItem.PropertyID.PasswordPolicyEnforced,
                PasswordExpirationEnabled = (int)DBObjectItem.PropertyID.PasswordExpirationEnabled,
                DefaultSchema = (int)DBObjectItem.PropertyID.DefaultSchemaName,
            }
        }
    }
}
