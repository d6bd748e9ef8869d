// Stand-in for the host IDE's object-editor tests (placeholder until the test types are written).
namespace Quest.Toad.Doe.Testing
{
	public class DoeTest
	{
	}
}
