/*
 * Generic shape that takes two values of T and returns an int.
 */
namespace Quest.Toad.SqlServer.Doe.Utils
{
    public delegate int ComparingHandler<T>(T tFirst, T tSecond);
}
