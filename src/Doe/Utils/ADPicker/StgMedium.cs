/*
 * Native storage-medium record whose sequential layout keeps field order for marshaling.
 */
using System;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Doe.Utils.ADPicker
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct StgMedium
	{
		public int tymed;

		public IntPtr hGlobal;

		public IntPtr pUnk;
	}
}
