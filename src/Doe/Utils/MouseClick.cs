/*
 * Simulates a left mouse click on a window by sending button-down and button-up messages through
 * Win32 SendMessage. It passes lParam zero, which places the click at client position (0,0).
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.XtraTreeList;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;

namespace Quest.Toad.SqlServer.Doe.Utils
{
	public sealed class MouseClick
	{
		[DllImport("User32.dll")]
		static extern int SendMessage(IntPtr hWnd, MouseMessagesEnum uMsg, int wParam, IntPtr lParam);

		/// <summary>
		/// wParam flag telling the target that the left button is held.
		/// </summary>
		const int MK_LBUTTON = 0x0001;

		public static void SendLeftKeyClick(IntPtr controlHandle)
		{
			SendMessage(controlHandle, MouseMessagesEnum.WM_LBUTTONDOWN, MK_LBUTTON, IntPtr.Zero);
			SendMessage(controlHandle, MouseMessagesEnum.WM_LBUTTONUP, MK_LBUTTON, IntPtr.Zero);
		}

		/// <summary>
		/// Sends only the release, for a control that already saw a button-down.
		/// </summary>
		public static void SendLeftKeyUp(IntPtr controlHandle)
		{
			SendMessage(controlHandle, MouseMessagesEnum.WM_LBUTTONUP, MK_LBUTTON, IntPtr.Zero);
		}

		enum MouseMessagesEnum : int
		{
			WM_LBUTTONDOWN = 0x0201,
			WM_LBUTTONUP = 0x0202,
		}
	}
}
