/*
 * Shape of a parameterless callback that returns nothing.
 */
namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    public delegate void ProcessingDelegate();
}
