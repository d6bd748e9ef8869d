/*
 * Change kinds Remove, Add and ClearAll; Remove is the default value 0.
 */
namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
	public enum EnumChangeAction
	{
		Remove, 
		Add, 
		ClearAll
	}
}
