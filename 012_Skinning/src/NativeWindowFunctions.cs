/*
 * Wraps User32 window-positioning calls so managed code can change a window's z-order, restore it
 * from minimized, or let another process take the foreground. Each public method first checks
 * API.IsWindow, and the methods that take a handle also skip a zero handle. The native calls'
 * boolean results are ignored, so a failed call passes silently and the caller gets no signal.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Skinning
{
    public static class NativeWindowFunctions
    {
        /// <summary>
        /// Special hWndInsertAfter values that SetWindowPos treats as z-order targets rather than
        /// real window handles. Only HWND_TOP, HWND_TOPMOST and HWND_NOTOPMOST are used below.
        /// </summary>
        static readonly IntPtr HWND_TOP = new IntPtr(0);
        static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        /// <summary>
        /// SetWindowPos flag bits, OR-ed together into uFlags. Passing NOSIZE|NOMOVE makes
        /// SetWindowPos ignore the zero position and size given below, so only the z-order changes.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOREDRAW = 0x0008;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const uint SWP_SHOWWINDOW = 0x0040;
        private const uint SWP_HIDEWINDOW = 0x0080;
        private const uint SWP_NOCOPYBITS = 0x0100;
        private const uint SWP_NOOWNERZORDER = 0x0200;
        private const uint SWP_NOSENDCHANGING = 0x0400;

        private const uint SWP_DRAWFRAME = SWP_FRAMECHANGED;
        private const uint SWP_NOREPOSITION = SWP_NOOWNERZORDER;
        private const uint SWP_DEFERERASE = 0x2000;
        /// <summary>
        /// When the window belongs to another thread, this flag makes the call post the request to
        /// that thread instead of waiting for it. The z-order change may therefore land after the
        /// method returns.
        /// </summary>
        private const uint SWP_ASYNCWINDOWPOS = 0x4000;

        /// <summary>
        /// ShowWindow command values; only SW_RESTORE is passed in this class.
        /// </summary>
        private const uint SW_HIDE = 0;
        private const uint SW_SHOWNORMAL = 1;
        private const uint SW_NORMAL = 1;
        private const uint SW_SHOWMINIMIZED = 2;
        private const uint SW_SHOWMAXIMIZED = 3;
        private const uint SW_MAXIMIZE = 3;
        private const uint SW_SHOWNOACTIVATE = 4;
        private const uint SW_SHOW = 5;
        private const uint SW_MINIMIZE = 6;
        private const uint SW_SHOWMINNOACTIVE = 7;
        private const uint SW_SHOWNA = 8;
        private const uint SW_RESTORE = 9;
        private const uint SW_SHOWDEFAULT = 10;
        private const uint SW_FORCEMINIMIZE = 11;
        private const uint SW_MAX = 11;

        const string USER32DLL = "User32.dll";

        /// <summary>
        /// These native calls are private and reached only through the public wrappers below, which
        /// apply the IsWindow and zero-handle guards first.
        /// </summary>
        [DllImport(USER32DLL)]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
           int X, int Y, int cx, int cy, uint uFlags);

        [DllImport(USER32DLL)]
        static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [DllImport(USER32DLL)]
        static extern bool IsIconic(IntPtr hWnd);

        [DllImport(USER32DLL)]
        static extern bool AllowSetForegroundWindow(uint dwProcessId);

        /// <summary>
        /// Lets the given process call SetForegroundWindow for itself. The process id is cast to
        /// the uint that the native API expects.
        /// </summary>
        public static void AllowSetForegroundWindow(Process process)
        {
            if (API.IsWindow)
            {
                AllowSetForegroundWindow((uint)process.Id);
            }
        }

        /// <summary>
        /// Despite its name, this puts the window in the topmost band without activating, moving or
        /// resizing it. RemoveTopMost undoes it with the same flags by sending the window back to
        /// the non-topmost band.
        /// </summary>
        public static void SetForegroundWindow(IntPtr handle)
        {
            if (API.IsWindow && handle != IntPtr.Zero)
            {
                SetWindowPos(handle, 
                    HWND_TOPMOST,
                    0, 0, 0, 0,
                    SWP_ASYNCWINDOWPOS | SWP_NOACTIVATE | SWP_NOSIZE | SWP_NOMOVE);
            }
        }

        public static void RemoveTopMost(IntPtr handle)
        {
            if (API.IsWindow && handle != IntPtr.Zero)
            {
                SetWindowPos(handle, 
                    HWND_NOTOPMOST,
                    0, 0, 0, 0,
                    SWP_ASYNCWINDOWPOS | SWP_NOACTIVATE | SWP_NOSIZE | SWP_NOMOVE);
            }
        }

        /// <summary>
        /// A minimized window is restored with SW_RESTORE, which also shows and activates it. Any
        /// other window is raised to the top of its z-order band, and because SWP_NOACTIVATE is
        /// absent it may be activated too.
        /// </summary>
        public static void BringWindowToFront(IntPtr handle)
        {
            if (API.IsWindow && handle != IntPtr.Zero)
            {
                if (IsIconic(handle))
                {
                    ShowWindow(handle, SW_RESTORE);
                }
                else
                {
                    SetWindowPos(handle, 
                        HWND_TOP,
                        0, 0, 0, 0,
                        SWP_ASYNCWINDOWPOS | SWP_NOSIZE | SWP_NOMOVE);
                }
            }
        }
    }
}
