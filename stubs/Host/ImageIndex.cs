// Stand-in for the host IDE's shared image list: the indexes of its common images.
namespace Quest.Toad
{
	public enum ImageIndex
	{
		TreeFolderOpen = 1,
		TunerWarning = 2,
		AlertJobFail = 3,
		DisabledJob = 4,
		AgentRunning = 5,
	}
}
