namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
	/// <summary>
	/// How far a file moving session has come, in the order of the move script: the databases
	/// are taken offline, the files are moved, the metadata is modified and the databases come back
	/// online. Steps compare by order.
	/// </summary>
	public enum RequiresAction
	{
		None,
		DatabasesOffline,
		FileMoved,
		FilesModified,
		DatabasesOnline
	}
}
