// Stand-in for the host IDE's named images of its global image list.
namespace Quest.Toad.Providers
{
	/// <summary>Named entries of the global image list a control can show.</summary>
	public enum GlobalImageList
	{
		None = -1,
		Procedure = 0,
	}
}
