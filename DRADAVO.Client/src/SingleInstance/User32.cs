/*
 * Declares two user32.dll functions: one registers a named window message and one posts a message
 * to a window's queue.
 */
using System;
using System.Runtime.InteropServices;

namespace SingleInstance
{
	class User32
	{
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern uint RegisterWindowMessage(string lpString);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

	}

}
