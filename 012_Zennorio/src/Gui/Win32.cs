/*
 * Declares the user32 entry points, tab-control and tree-view constants and the structures passed
 * to them. The two scroll-bar checks read a control's window style through GetWindowLong and each
 * tests one style bit.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zennorio.Gui
{
	/// <summary>
	/// The user32 calls, messages and structures that the controls and the start-up use.
	/// </summary>
	internal static class Win32
	{
		internal const int TCM_FIRST = 0x1300;
		/// <summary>
		/// Tab-control message numbers count up from TCM_FIRST. With TCM_HITTEST, lParam points at
		/// a TCHITTESTINFO whose pt is in client coordinates, and the result is the hit tab's index
		/// or -1.
		/// </summary>
		internal const int TCM_HITTEST = TCM_FIRST + 13;

		private const int GWL_STYLE = -16;
		private const int WS_VSCROLL = 0x00200000;
		private const int WS_HSCROLL = 0x00100000;

		internal static class Constants
		{
			internal const int TVIF_STATE = 0x0008;
			internal const int TVIS_STATEIMAGEMASK = 0xF000;
		}

		[Flags]
		internal enum TCHITTESTFLAGS
		{
			TCHT_NOWHERE = 1,
			TCHT_ONITEMICON = 2,
			TCHT_ONITEMLABEL = 4,
			/// <summary>
			/// Combines the icon and label bits, so a test such as (flags &amp; TCHT_ONITEM) != 0
			/// catches a hit on either part: a label hit gives 4 &amp; 6 = 4.
			/// </summary>
			TCHT_ONITEM = TCHT_ONITEMICON | TCHT_ONITEMLABEL
		}

		/// <summary>
		/// Sequential layout keeps the fields in declared order, as the native structure expects.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct TCHITTESTINFO
		{
			public Point pt;
			public TCHITTESTFLAGS flags;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct TVITEM
		{
			public int mask;
			public IntPtr hItem;
			public int state;
			public int stateMask;
			public IntPtr pszText;
			public int cchTextMax;
			public int iImage;
			public int iSelectedImage;
			public int cChildren;
			public IntPtr lParam;
		}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		internal static bool IsHorizontalScrollBarVisible(Control control)
		{
			// Reading Handle creates the window handle if the control has none yet, so the style
			// is read from a live window.
			return (GetWindowLong(control.Handle, GWL_STYLE) & WS_HSCROLL) != 0;
		}

		internal static bool IsVerticalScrollBarVisible(Control control)
		{
			return (GetWindowLong(control.Handle, GWL_STYLE) & WS_VSCROLL) != 0;
		}
	}
}
