// Stand-in for the host IDE's grid setting override: whether a grid feature follows the user's setting, or is forced on or off.
namespace Quest.Toad.Grid
{
	/// <summary>A grid feature's state: the user's global setting (Default), forced on (Enable) or forced off (Disable). The other names are the same three states.</summary>
	public enum SettingOverride
	{
		Default = 0,
		None = Default,
		Undefined = Default,
		Unset = Default,
		Users = Default,

		Enable = 1,
		Enabled = Enable,
		Yes = Enable,
		True = Enable,
		Allow = Enable,
		Always = Enable,
		ForceOn = Enable,
		btnTrue = Enable,
		On = Enable,
		@true = Enable,

		Disable = 2,
		Disabled = Disable,
		No = Disable,
		False = Disable,
		Disallowed = Disable,
		Hide = Disable,
		@false = Disable,
	}
}
