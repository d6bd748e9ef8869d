namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	/// <summary>
	/// What the wizard does with the scripts it builds. SCRIPT_EXECUTE, the default, runs them on
	/// the initiator and target servers; SCRIPT_NONE runs nothing and the execution step is passed.
	/// </summary>
	public enum EnumCreateScriptAction
	{
		SCRIPT_EXECUTE,
		SCRIPT_NONE
	}
}
