// Stand-in for the host's description of a parameter for running a procedure or function.
using System.Data;

namespace Quest.Toad.Common.Debugger
{
	public class RunParameterInfo
	{
		public RunParameterInfo(IDataParameter parameter) { Parameter = parameter; }
		public IDataParameter Parameter { get; private set; }
		/// <summary>The type name of a user-defined type parameter.</summary>
		public string UserDefinedTypeName { get; set; }
	}
}
