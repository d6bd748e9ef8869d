/*
 * Declares a file-change event handler type and a serializable change-type enum.
 */
using System;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
	public delegate void FileChangesEventHandler(object sender, FileChangesEventArgs e);

	[Serializable]
	public enum FileChangesTypes
	{
		None,
		Move
	}
}
