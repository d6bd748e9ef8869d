// Stand-in for the maker's elevation library, which runs a call with raised rights in a helper process.
using System;
using System.Reflection;
using Torritix.NamedPipeRPC;

namespace Quest.Elevation
{
	public static class Elevation
	{
		/// <summary>
		/// Runs the handler with the given arguments and returns its result. Here the call runs in
		/// this process, with the rights it already has; a failure of the call comes back as a
		/// MessagePumpException, as a failed pipe call would.
		/// </summary>
		public static object Elevate(Delegate handler, params object[] args)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");
			try
			{
				return handler.DynamicInvoke(args);
			}
			catch (TargetInvocationException ex)
			{
				Exception inner = ex.InnerException ?? ex;
				throw new MessagePumpException(inner.Message, inner);
			}
		}
	}
}
