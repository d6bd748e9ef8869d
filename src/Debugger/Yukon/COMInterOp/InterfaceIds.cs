/*
 * Holds the COM interface identifiers used by the debugger interop layer as static Guid fields.
 * Code that queries or marshals COM objects reads these values rather than repeating the GUID
 * literals.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp
{
	/// <summary>
	/// Exists only to group the identifier fields; the class is sealed and has no instance members.
	/// </summary>
	public sealed class InterfaceIds
    {
		/// <summary>
		/// IHostDebugDebuggerInstance
		/// </summary>
		public static Guid IHostDebugDebuggerInstance = new Guid("87bc18db-c8b3-11d5-ae96-00b0d0e93cc1");
		/// <summary>
		/// IHostDebugServerInstance
		/// </summary>
		public static Guid IHostDebugServerInstance = new Guid("87bc18dc-c8b3-11d5-ae96-00b0d0e93cc1");
		/// <summary>
		/// IHostDebugEvent
		/// </summary>
		public static Guid IHostDebugEvent = new Guid("87bc18dd-c8b3-11d5-ae96-00b0d0e93cc1");
		/// <summary>
		/// IHostDebugBinary
		/// </summary>
		public static Guid IHostDebugBinary = new Guid("87bc18df-c8b3-11d5-ae96-00b0d0e93cc1");
		/// <summary>
		/// IEnumHostDebugSymbol
		/// </summary>
		public static Guid IEnumHostDebugSymbol = new Guid("87bc18e0-c8b3-11d5-ae96-00b0d0e93cc1");
		/// <summary>
		/// IHostDebug
		/// </summary>
		public static Guid IHostDebug = new Guid("87bc18de-c8b3-11d5-ae96-00b0d0e93cc1");
		/// <summary>
		/// IUnknown
		/// </summary>
		public static Guid IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

		/// <summary>
		/// The private constructor keeps the class from being instantiated, so the fields can only
		/// be reached statically.
		/// </summary>
		private InterfaceIds(){}
	}
}
