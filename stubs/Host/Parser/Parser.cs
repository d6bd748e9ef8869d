// Stand-in for the host's SQL text parser interface.
namespace Quest.Toad.Parser
{
	/// <summary>A platform's SQL parser, as a connection gives it.</summary>
	public interface IParser
	{
	}
}
