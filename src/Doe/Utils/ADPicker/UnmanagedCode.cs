/*
 * Platform-invoke declarations for COM object creation, clipboard format registration, global
 * memory locking, storage medium release and ADsOpenObject, plus constants passed to them.
 * Signatures marked PreserveSig = false turn a failing HRESULT into a thrown exception instead of
 * a return code.
 */
using System;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Doe.Utils.ADPicker
{
	internal sealed class UnmanagedCode
	{
		public const int InprocServer = 1;
		public const int LocalServer = 4;

		public const int TYMED_HGLOBAL = 1;
		public const int DVASPECT_CONTENT = 1;
		public const int ADS_SECURE_AUTHENTICATION = 1;

		/// <summary>
		/// The created object is returned as IUnknown; the context argument takes InprocServer or
		/// LocalServer.
		/// </summary>
		[DllImport("ole32.dll", EntryPoint = "CoCreateInstance", CharSet = CharSet.Auto, PreserveSig = false)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		public static extern object CoCreateInstance([In]ref Guid clsid, [MarshalAs(UnmanagedType.IUnknown)] object punkOuter, int context, [In] ref Guid iid);

		[DllImport("User32.Dll", EntryPoint = "RegisterClipboardFormatA", CharSet = CharSet.Ansi)]
		public static extern int RegisterClipboardFormat(string lpszFormat);

		[DllImport("kernel32.Dll", EntryPoint = "GlobalLock")]
		public static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
		public static extern int GlobalUnlock(IntPtr hMem);

		[DllImport("ole32.dll", EntryPoint = "ReleaseStgMedium", PreserveSig = false)]
		public static extern void ReleaseStgMedium(ref StgMedium medium);

		[DllImport("ActiveDS.dll", EntryPoint = "ADsOpenObject", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern void ADsOpenObject(string lpszPath, string UserName, string Password, int dwReserved, ref Guid refIID, [MarshalAs(UnmanagedType.IUnknown)] out object ppObject);

		/// <summary>
		/// A new Guid is built on each read and passed by reference to ADsOpenObject.
		/// </summary>
		public static Guid IID_IADs
		{
			get
			{
				return new Guid("FD8256D0-FD15-11CE-ABC4-02608C9E7553");
			}
		}
	}
}
