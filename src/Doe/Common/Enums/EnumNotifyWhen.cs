/*
 * When to notify, numbered 0 to 3. OnComplete's 3 equals OnSuccess plus OnFail numerically, yet
 * the type has no Flags attribute.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Notify When Value
    /// </summary>
    public enum EnumNotifyWhen
    {
        [GlobalizedName("Never")]
        Never=0,
        [GlobalizedName("When succeeds")]
        OnSuccess=1,
        [GlobalizedName("When fails")]
        OnFail=2,
        [GlobalizedName("When completes")]
        OnComplete=3
    }
    
}
