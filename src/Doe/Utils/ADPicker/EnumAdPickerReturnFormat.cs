/*
 * Picker result formats Name, ADsPath, Class, Object and UPN, numbered 0 to 4.
 */
namespace Quest.Toad.SqlServer.Doe.Utils.ADPicker
{
	public enum EnumAdPickerReturnFormat
	{
		Name, 
		ADsPath, 
		Class, 
		Object, 
		UPN
	}
}
