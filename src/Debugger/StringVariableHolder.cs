/*
 * Wraps a string so that ToString returns exactly the value given at construction.
 */
namespace Quest.Toad.SqlServer.Debugger
{
	internal sealed class StringVariableHolder
	{
		private string value;

		public StringVariableHolder( string value )
		{
		    this.value = value;
		}
		
		
		public override string ToString()
		{
			return this.value;
		}
	}
}
