// Stand-in for the host IDE's named indexes into its shared image lists.
namespace Quest.Toad
{
	/// <summary>Object kinds by their image in the global image list.</summary>
	public static class ObjectTag
	{
		public const int PartitionScheme = 655;
	}

	/// <summary>Application images by their index in the global image list.</summary>
	public enum AppImages
	{
		Defaults = 126,
		Alert = 129,
		Certificate = 832,
	}

	/// <summary>16-pixel resource images by their index in the global image list.</summary>
	public enum Resources16
	{
		EV_NT_16 = 838,
		DSM_AGENT_16 = 839,
	}

	/// <summary>Images of the object editors' own image list, in list order.</summary>
	public enum DoeImageList
	{
		Unknown = 0,
		Table,
		View,
		Function,
		StoredProcedure,
		Trigger,
		Schema,
		Script,
		Assemblies,
		Constraints,
		Synonym,
		Sequence,
		User,
		Database,
		SQLAgentJob,
		SQLAgentBackup,
		SQLAgentLanguage,
		Certificate,
		XmlSchemaCollection,
		AsymmetricKey,
		SymmetricKey,
	}

	/// <summary>Command images by their index in the global image list.</summary>
	public enum EnumImageIndex
	{
		Undo = 29,
	}

	/// <summary>Administration images by their index in the global image list.</summary>
	public enum AdminIconEnum
	{
		kiSession = 362,
	}

	/// <summary>Object images by their index in the global image list.</summary>
	public enum ToadImageIndex
	{
		DBMailProfiles = 207,
	}

	/// <summary>Parameter images (8x16 arrow beside a 16x16 image) by their index in the global image list.</summary>
	public enum OneNoteImages
	{
		ImageIndex_MethodArgReadOnly_816x16 = 816,
		ImageIndex_MethodArgWriteRead_816x16 = 817,
	}
}
