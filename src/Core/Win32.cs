/*
 * P/Invoke declarations and constants for user32 and imm32. They cover changing a window's z-order
 * with SetWindowPos, reading a thread's focus and caret with GetGUIThreadInfo, and querying the
 * IME by sending IME_CONTROL to the window ImmGetDefaultIMEWnd returns.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.Core
{
    /// <summary>
    /// Win32 API
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// Passed as hWndInsertAfter to SetWindowPos to put a window above, or take it out of, the
        /// topmost band.
        /// </summary>
        public static readonly IntPtr HWND_TOPMOST = new(-1);
        public static readonly IntPtr HWND_NOTOPMOST = new(-2);
        /// <summary>
        /// Combined as SWP_NOSIZE | SWP_NOMOVE, SetWindowPos ignores X, Y, cx and cy and changes
        /// only the z-order.
        /// </summary>
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;

        public static class WM
        {
            public const uint IME_CONTROL = 0x0283;
        }

        public static class IMC
        {
            /// <summary>
            /// Sent as wParam with WM.IME_CONTROL; SendMessage returns the answer.
            /// </summary>
            public const nint GETCONVERSIONMODE = 0x0001;
            public const nint GETOPENSTATUS = 0x0005;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GUITHREADINFO
        {
            /// <summary>
            /// Must be set to the struct's marshalled size before GetGUIThreadInfo is called, or
            /// the call fails.
            /// </summary>
            public int cbSize;
            public uint flags;
            public IntPtr hwndActive;
            public IntPtr hwndFocus;
            public IntPtr hwndCapture;
            public IntPtr hwndMenuOwner;
            public IntPtr hwndMoveSize;
            public IntPtr hwndCaret;
            public RECT rcCaret;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern nint SendMessage(IntPtr hWnd, uint Msg, nint wParam, nint lParam);

        [DllImport("imm32.dll")]
        public static extern IntPtr ImmGetDefaultIMEWnd(IntPtr hWnd);
    }
}
