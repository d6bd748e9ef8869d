/*
 * Extension methods that test whether an EnumConstraintType equals one given value or any value in
 * a list. Matching is plain equality, not flag bits, so an empty list returns false.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public static class EnumSqlServerExtensions
    {
        public static bool ContainsAny(this EnumConstraintType value, EnumConstraintType checkValue)
        {
            return value == checkValue;
        }

        public static bool ContainsAny(this EnumConstraintType value, params EnumConstraintType[] checkValues)
        {
            foreach (EnumConstraintType checkValue in checkValues)
            {
                if (value == checkValue) return true;
            }
            return false;
        }
    }
}
