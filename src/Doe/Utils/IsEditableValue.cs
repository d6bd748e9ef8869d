/*
 * Shape of a check that answers whether the property named propName may be edited.
 */
namespace Quest.Toad.SqlServer.Doe.Utils
{
    public delegate bool IsEditableValue(string propName);
}
