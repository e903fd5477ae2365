/*
 * Win32 helpers for skinned forms: window message and style constants, a few user32 imports, and a
 * small state machine that drags or resizes a form from mouse input. MoveOrResize is meant to be
 * called repeatedly with the current hit-test result and mouse location. It watches the left
 * button go from up to down and back, and decides at the press whether the gesture moves or
 * resizes the form. On platforms other than Unix it hands the gesture to the system through
 * WM_NCLBUTTONDOWN; otherwise it applies mouse offsets itself through MoveWindow and ResizeWindow.
 * SwitchNoActivationState separately toggles a window's no-activate extended style.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Skinning
{
    /// <summary>
    /// Instances hold per-gesture mouse state, so one instance tracks one drag at a time; the
    /// platform check and the style helper are static.
    /// </summary>
    class API
    {
        /// <summary>
        /// Every call to these user32 imports sits behind an IsWindow check, so they are reached
        /// only when the platform is not reported as Unix.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        #region Windows Defines
        /// <summary>
        /// Win32 window message identifiers; only WM_NCLBUTTONDOWN is used in this file. Some names
        /// share one value (WM_SETTINGCHANGE and WM_WININICHANGE, WM_KEYFIRST and WM_KEYDOWN,
        /// WM_MOUSEFIRST and WM_MOUSEMOVE, WM_IME_KEYLAST and WM_IME_COMPOSITION), so two such
        /// aliases cannot both be case labels in one switch.
        /// </summary>
        internal const uint WM_NULL = 0x0;
        internal const uint WM_CREATE = 0x1;
        internal const uint WM_DESTROY = 0x2;
        internal const uint WM_MOVE = 0x3;
        internal const uint WM_SIZE = 0x5;
        internal const uint WM_ACTIVATE = 0x6;
        internal const uint WM_SETFOCUS = 0x7;
        internal const uint WM_KILLFOCUS = 0x8;
        internal const uint WM_ENABLE = 0xA;
        internal const uint WM_SETREDRAW = 0xB;
        internal const uint WM_SETTEXT = 0xC;
        internal const uint WM_GETTEXT = 0xD;
        internal const uint WM_GETTEXTLENGTH = 0xE;
        internal const uint WM_PAINT = 0xF;
        internal const uint WM_CLOSE = 0x10;
        internal const uint WM_QUIT = 0x12;
        internal const uint WM_ERASEBKGND = 0x14;
        internal const uint WM_SYSCOLORCHANGE = 0x15;
        internal const uint WM_SHOWWINDOW = 0x18;
        internal const uint WM_WINDOWPOSCHANGED = 0x47;
        internal const uint WM_WINDOWPOSCHANGING = 0x46;
        internal const uint WM_GETMINMAXINFO = 0x0024;
        internal const uint WM_ACTIVATEAPP = 0x001C;
        internal const uint WM_SETTINGCHANGE = 0x001A;
        internal const uint WM_WININICHANGE = 0x001A;
        internal const uint WM_FONTCHANGE = 0x001D;
        internal const uint WM_TIMECHANGE = 0x001E;
        internal const uint WM_CANCELMODE = 0x001F;
        internal const uint WM_SETCURSOR = 0x20;
        internal const uint WM_MOUSEACTIVATE = 0x0021;
        internal const uint WM_CHILDACTIVATE = 0x0022;
        internal const uint WM_QUEUESYNC = 0x0023;
        internal const uint WM_ENDSESSION = 0x0016;
        internal const uint WM_QUERYENDSESSION = 0x0011;
        internal const uint WM_QUERYOPEN = 0x0013;
        internal const uint WM_POWER = 0x0048;
        internal const uint WM_COPYDATA = 0x004A;
        internal const uint WM_CANCELJOURNAL = 0x004B;
        internal const uint WM_NOTIFY = 0x004E;
        internal const uint WM_INPUTLANGCHANGEREQUEST = 0x0050;
        internal const uint WM_INPUTLANGCHANGE = 0x0051;
        internal const uint WM_TCARD = 0x0052;
        internal const uint WM_HELP = 0x0053;
        internal const uint WM_USERCHANGED = 0x0054;
        internal const uint WM_NOTIFYFORMAT = 0x0055;
        internal const uint WM_CONTEXTMENU = 0x007B;
        internal const uint WM_STYLECHANGING = 0x007C;
        internal const uint WM_STYLECHANGED = 0x007D;
        internal const uint WM_POWERBROADCAST = 0x0218;
        internal const uint WM_KEYDOWN = 0x0100;
        internal const uint WM_KEYUP = 0x0101;
        internal const uint WM_CHAR = 0x0102;
        internal const uint WM_DEADCHAR = 0x0103;
        internal const uint WM_SYSKEYDOWN = 0x0104;
        internal const uint WM_SYSKEYUP = 0x0105;
        internal const uint WM_SYSCHAR = 0x0106;
        internal const uint WM_SYSDEADCHAR = 0x0107;
        internal const uint WM_IME_STARTCOMPOSITION = 0x010D;
        internal const uint WM_IME_ENDCOMPOSITION = 0x010E;
        internal const uint WM_IME_COMPOSITION = 0x010F;
        internal const uint WM_IME_KEYLAST = 0x010F;
        internal const uint WM_INITDIALOG = 0x0110;
        internal const uint WM_COMMAND = 0x0111;
        internal const uint WM_SYSCOMMAND = 0x0112;
        internal const uint WM_TIMER = 0x0113;
        internal const uint WM_HSCROLL = 0x0114;
        internal const uint WM_VSCROLL = 0x0115;
        internal const uint WM_INITMENU = 0x0116;
        internal const uint WM_INITMENUPOPUP = 0x0117;
        internal const uint WM_MENUSELECT = 0x011F;
        internal const uint WM_MENUCHAR = 0x0120;
        internal const uint WM_ENTERIDLE = 0x0121;
        internal const uint WM_MENURBUTTONUP = 0x0122;
        internal const uint WM_MENUDRAG = 0x0123;
        internal const uint WM_MENUGETOBJECT = 0x0124;
        internal const uint WM_UNINITMENUPOPUP = 0x0125;
        internal const uint WM_MENUCOMMAND = 0x0126;
        internal const uint WM_CHANGEUISTATE = 0x0127;
        internal const uint WM_DISPLAYCHANGE = 0x007E;
        internal const uint WM_GETICON = 0x007F;
        internal const uint WM_CTLCOLORMSGBOX = 0x0132;
        internal const uint WM_CTLCOLOREDIT = 0x0133;
        internal const uint WM_CTLCOLORLISTBOX = 0x0134;
        internal const uint WM_CTLCOLORBTN = 0x0135;
        internal const uint WM_CTLCOLORDLG = 0x0136;
        internal const uint WM_CTLCOLORSCROLLBAR = 0x0137;
        internal const uint WM_CTLCOLORSTATIC = 0x0138;
        internal const uint WM_CAPTURECHANGED = 0x0215;
        internal const uint WM_MOVING = 0x0216;
        internal const uint WM_DEVICECHANGE = 0x0219;
        internal const uint WM_MDICREATE = 0x0220;
        internal const uint WM_MDIDESTROY = 0x0221;
        internal const uint WM_MDIACTIVATE = 0x0222;
        internal const uint WM_MDIRESTORE = 0x0223;
        internal const uint WM_MDINEXT = 0x0224;
        internal const uint WM_MDIMAXIMIZE = 0x0225;
        internal const uint WM_MDITILE = 0x0226;
        internal const uint WM_MDICASCADE = 0x0227;
        internal const uint WM_MDIICONARRANGE = 0x0228;
        internal const uint WM_MDIGETACTIVE = 0x0229;
        internal const uint WM_MDISETMENU = 0x0230;
        internal const uint WM_ENTERSIZEMOVE = 0x0231;
        internal const uint WM_EXITSIZEMOVE = 0x0232;
        internal const uint WM_DROPFILES = 0x0233;
        internal const uint WM_MDIREFRESHMENU = 0x0234;
        internal const uint WM_KEYFIRST = 0x0100;
        internal const uint WM_KEYLAST = 0x0108;
        internal const uint WM_CUT = 0x0300;
        internal const uint WM_COPY = 0x0301;
        internal const uint WM_PASTE = 0x0302;
        internal const uint WM_CLEAR = 0x0303;
        internal const uint WM_UNDO = 0x0304;
        internal const uint WM_RENDERFORMAT = 0x0305;
        internal const uint WM_RENDERALLFORMATS = 0x0306;
        internal const uint WM_PAINTICON = 0x26;
        internal const uint WM_SETICON = 0x0080;
        internal const uint WM_SETFONT = 0x30;
        internal const uint WM_NEXTDLGCTL = 0x28;
        internal const uint WM_SPOOLERSTATUS = 0x2A;
        internal const uint WM_DRAWITEM = 0x2B;
        internal const uint WM_MEASUREITEM = 0x2C;
        internal const uint WM_DELETEITEM = 0x2D;
        internal const uint WM_VKEYTOITEM = 0x2E;
        internal const uint WM_CHARTOITEM = 0x2F;
        internal const uint WM_GETFONT = 0x31;
        internal const uint WM_SETHOTKEY = 0x0032;
        internal const uint WM_QUERYDRAGICON = 0x0037;
        internal const uint WM_COMPAREITEM = 0x0039;
        internal const uint WM_GETOBJECT = 0x003D;
        internal const uint WM_SYNCPAINT = 0x0088;
        internal const uint WM_NCCREATE = 0x0081;
        internal const uint WM_NCDESTROY = 0x0082;
        internal const uint WM_NCCALCSIZE = 0x0083;
        internal const uint WM_NCHITTEST = 0x0084;
        internal const uint WM_NCPAINT = 0x0085;
        internal const uint WM_NCACTIVATE = 0x0086;
        internal const uint WM_GETDLGCODE = 0x0087;
        internal const uint WM_NCMOUSEMOVE = 0x00A0;
        internal const uint WM_NCLBUTTONDOWN = 0x00A1;
        internal const uint WM_NCLBUTTONUP = 0x00A2;
        internal const uint WM_NCLBUTTONDBLCLK = 0x00A3;
        internal const uint WM_NCRBUTTONDOWN = 0x00A4;
        internal const uint WM_NCRBUTTONUP = 0x00A5;
        internal const uint WM_NCRBUTTONDBLCLK = 0x00A6;
        internal const uint WM_NCMBUTTONDOWN = 0x00A7;
        internal const uint WM_NCMBUTTONUP = 0x00A8;
        internal const uint WM_NCMBUTTONDBLCLK = 0x00A9;
        internal const uint WM_IME_SETCONTEXT = 0x0281;
        internal const uint WM_IME_NOTIFY = 0x0282;
        internal const uint WM_IME_CONTROL = 0x0283;
        internal const uint WM_IME_COMPOSITIONFULL = 0x0284;
        internal const uint WM_IME_SELECT = 0x0285;
        internal const uint WM_IME_CHAR = 0x0286;
        internal const uint WM_IME_REQUEST = 0x0288;
        internal const uint WM_IME_KEYDOWN = 0x0290;
        internal const uint WM_IME_KEYUP = 0x0291;
        internal const uint WM_MOUSEHOVER = 0x02A1;
        internal const uint WM_MOUSELEAVE = 0x02A3;
        internal const uint WM_MOUSEFIRST = 0x0200;
        internal const uint WM_MOUSEMOVE = 0x0200;
        internal const uint WM_LBUTTONDOWN = 0x0201;
        internal const uint WM_LBUTTONUP = 0x0202;
        internal const uint WM_LBUTTONDBLCLK = 0x0203;
        internal const uint WM_RBUTTONDOWN = 0x0204;
        internal const uint WM_RBUTTONUP = 0x0205;
        internal const uint WM_RBUTTONDBLCLK = 0x0206;
        internal const uint WM_MBUTTONDOWN = 0x0207;
        internal const uint WM_MBUTTONUP = 0x0208;
        internal const uint WM_MBUTTONDBLCLK = 0x0209;
        internal const uint WM_MOUSEWHEEL = 0x020A;
        internal const uint WM_XBUTTONDOWN = 0x020B;
        internal const uint WM_XBUTTONUP = 0x020C;
        internal const uint WM_XBUTTONDBLCLK = 0x020D;
        internal const uint WM_MOUSELAST = 0x020D;
        internal const uint WM_MOUSEHWHEEL = 0x020E;
        internal const uint WM_PARENTNOTIFY = 0x0210;
        internal const uint WM_ENTERMENULOOP = 0x0211;
        internal const uint WM_EXITMENULOOP = 0x0212;
        internal const uint WM_NEXTMENU = 0x0213;
        internal const uint WM_SIZING = 0x0214;
        internal const uint WM_DEVMODECHANGE = 0x001B;
        internal const uint WM_HOTKEY = 0x0312;
        internal const uint WM_PRINT = 0x0317;
        internal const uint WM_PRINTCLIENT = 0x0318;
        internal const uint WM_DESTROYCLIPBOARD = 0x0307;
        internal const uint WM_DRAWCLIPBOARD = 0x0308;
        internal const uint WM_PAINTCLIPBOARD = 0x0309;
        internal const uint WM_VSCROLLCLIPBOARD = 0x030A;
        internal const uint WM_SIZECLIPBOARD = 0x030B;
        internal const uint WM_ASKCBFORMATNAME = 0x030C;
        internal const uint WM_CHANGECBCHAIN = 0x030D;
        internal const uint WM_HSCROLLCLIPBOARD = 0x030E;
        internal const uint WM_QUERYNEWPALETTE = 0x030F;
        internal const uint WM_PALETTEISCHANGING = 0x0310;
        internal const uint WM_PALETTECHANGED = 0x0311;
        internal const uint WM_COMPACTING = 0x00041;
        internal const uint WM_HANDHELDFIRST = 0x0358;
        internal const uint WM_HANDHELDLAST = 0x035F;
        internal const uint WM_AFXFIRST = 0x0360;
        internal const uint WM_AFXLAST = 0x037F;
        internal const uint WM_PENWINFIRST = 0x0380;
        internal const uint WM_PENWINLAST = 0x038F;
        internal const uint WM_USER = 0x0400;
        internal const uint WM_APP = 0x8000;
        internal const uint WM_ICONERASEBKGND = 0x27;
        internal const uint WM_GETHOTKEY = 0x0033;           // HOTKEY

        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong so they read and write the extended
        /// window style rather than the basic style.
        /// </summary>
        private const int GWL_EXSTYLE = -20;

        /// <summary>
        /// Контроль активации окна
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;



        #endregion
        /// <summary>
        /// Button state seen on the previous MoveOrResize call; comparing it with the current state
        /// is how a press (None to Left) and a release (Left to None) are detected.
        /// </summary>
        MouseButtons _lastMouseButtons;

        /// <summary>
        /// Both flags are chosen once at the press and cleared at release, and at most one is set:
        /// move for a caption hit, resize for any other hit on a sizable form.
        /// </summary>
        bool _moveWindow;
        bool _resizeWindow;
        /// <summary>
        /// Mouse location captured at the press; MoveWindow and ResizeWindow measure their offsets
        /// from it. Point.Empty means nothing was captured, and a press at exactly (0,0) also reads
        /// as empty.
        /// </summary>
        Point _lastMouseLocation = Point.Empty;
        /// <summary>
        /// True whenever Environment.OSVersion reports a platform other than Unix; it selects
        /// between the native drag path and the manual offset path.
        /// </summary>
        public static bool IsWindow
        {
            get
            {
                return (Environment.OSVersion.Platform != PlatformID.Unix);
            }
        }
        /// <summary>
        /// Call on every relevant mouse event with the hit-test code under the cursor and the
        /// current mouse location. Nothing happens unless the hit is not HTNOWHERE and the form is
        /// in the Normal state. _lastMouseButtons is still updated on every call, so a press that
        /// begins while the form is maximized is not later treated as a fresh press.
        /// </summary>
        public void MoveOrResize(Form form, NativeHitTest ht, Point mouseLocation)
        {
            // Control.MouseButtons is read live instead of from an event argument, so the value
            // reflects the buttons at the moment of this call.
            MouseButtons mb = Control.MouseButtons;
            if (ht != NativeHitTest.HTNOWHERE && form.WindowState == FormWindowState.Normal)
            {
                if (mb == MouseButtons.Left)
                {
                    // Only the first call after the button goes down starts a gesture; later calls
                    // with the button still held reuse the decision made here.
                    if (_lastMouseButtons == MouseButtons.None)
                    {
                        // Capture the current mouse coordinates.
                        _lastMouseLocation = mouseLocation;
                        // We will not start to move, until we move the mouse.
                        _moveWindow = false;
                        _resizeWindow = false;

                        // A caption hit moves the form. Any other hit, client-area codes included,
                        // becomes a resize when the form is sizable, and the first matching type
                        // check decides which sizable test applies.
                        if (ht == NativeHitTest.HTCAPTION)
                        {
                            _moveWindow = true;
                        }
                        else if (form is SkinnedForm)
                        {
                            SkinnedForm sForm = (SkinnedForm)form;
                            if (sForm.FormBorderStyle == FormBorderStyle.Sizable)
                            {
                                _resizeWindow = true;
                            }
                        }
                        else if (form is SkinForm)
                        {
                            if (((SkinForm)form).IsSizeable)
                            {
                                _resizeWindow = true;
                            }
                        }
                        else
                        {
                            if (form.FormBorderStyle == FormBorderStyle.Sizable)
                            {
                                _resizeWindow = true;
                            }
                        }
                    }
                    // Runs at the press and on every later call while Left stays down and a
                    // gesture is active.
                    if ((_moveWindow) || (_resizeWindow))
                    {
                        if (IsWindow)
                        {
                            // With capture released, the form receives WM_NCLBUTTONDOWN carrying
                            // the hit-test code as wParam, as if the user had pressed on that
                            // non-client area, and the system carries out its own move or size
                            // handling.
                            ReleaseCapture();
                            // Repaints the form synchronously on each move or resize step during
                            // the system-driven drag.
                            EventHandler h = (object sender, EventArgs e)=>
                            {
                                form.Invalidate();
                                form.Update();
                            };  
                            // SendMessage is synchronous, so these handlers are attached only
                            // while the form processes the message and are removed as soon as it
                            // returns; they never pile up across presses.
                            form.Move += h;
                            form.Resize += h;
                            SendMessage(form.Handle, WM_NCLBUTTONDOWN, (IntPtr)(int)ht, IntPtr.Zero);                                                              
                            form.Resize -= h;
                            form.Move -= h;
                        }
                        else
                        {
                            // Manual path: applies the offset from the press location on every
                            // held call. Only the gesture chosen at the press takes effect,
                            // because each helper checks its own flag.
                            MoveWindow(form, mouseLocation);
                            ResizeWindow(form, mouseLocation, ht);
                            form.Invalidate();
                            form.Update();
                        }
                    }
                }
                // Release handling: on the first call after the button returns to None, the manual
                // path applies one last offset. Both flags are then cleared so the next press
                // starts fresh.
                if (mb == MouseButtons.None)
                {
                    if (_lastMouseButtons == MouseButtons.Left)
                    {
                        // Windows message loop sends WM_NCLBUTTONDOWN to the window we use ReleaseCapture.
                        if (!IsWindow)
                        {
                            MoveWindow(form, mouseLocation);
                            ResizeWindow(form, mouseLocation, ht);

                        }
                        // No need to move the window or resize anymore.
                        _moveWindow = false;
                        _resizeWindow = false;
                    }
                }
            }
            _lastMouseButtons = mb;
        }

        /// <summary>
        /// Shifts the form by the mouse offset from the captured press point. For example, a press
        /// at (100,50) with the mouse now at (110,45) gives dx=10 and dy=-5, moving the form 10
        /// right and 5 up. Does nothing unless a move was chosen and a press point was captured.
        /// </summary>
        private void MoveWindow(Form form, Point mouseLocation)
        {

            if ((_moveWindow) && !(_lastMouseLocation.IsEmpty))
            {
                int dx = mouseLocation.X - _lastMouseLocation.X;
                int dy = mouseLocation.Y - _lastMouseLocation.Y;

                form.Location = new Point(form.Location.X + dx, form.Location.Y + dy);
            }
        }


        /// <summary>
        /// Resizes from the edge or corner named by the hit-test code, using the offset from the
        /// press point. For top and left edges it first moves Top or Left by the offset and then
        /// changes the size by the opposite amount, so the far edge stays put; bottom and right
        /// edges only change the size. For example, an HTTOPLEFT drag with dx=-20 and dy=-10 moves
        /// the form 20 left and 10 up and adds 20 to Width and 10 to Height.
        /// </summary>
        private void ResizeWindow(Form form, Point mouseLocation, NativeHitTest ht)
        {
            if (_resizeWindow && !_lastMouseLocation.IsEmpty)
            {
                int dx = mouseLocation.X - _lastMouseLocation.X;
                int dy = mouseLocation.Y - _lastMouseLocation.Y;
                if (ht == NativeHitTest.HTTOPLEFT ||
                    ht == NativeHitTest.HTTOP ||
                    ht == NativeHitTest.HTTOPRIGHT)
                {
                    if (dy != 0)
                    {
                        int top = form.Top + dy;
                        // Caps the new top so the remaining height stays at least
                        // MinimumSize.Height: with Top=100, Height=300 and a minimum of 200, the
                        // top can go no lower than 200.
                        top = Math.Min(top, form.Top + form.Height - form.MinimumSize.Height);
                        form.Top = top;
                    }
                }
                if (ht == NativeHitTest.HTTOPLEFT ||
                    ht == NativeHitTest.HTLEFT ||
                    ht == NativeHitTest.HTBOTTOMLEFT)
                {
                    if (dx != 0)
                    {
                        int left = form.Left + dx;
                        // Same cap for the left edge, measured against MinimumSize.Width.
                        left = Math.Min(left, form.Left + form.Width - form.MinimumSize.Width);
                        form.Left = left;
                    }
                }
                if (ht == NativeHitTest.HTTOPLEFT ||
                    ht == NativeHitTest.HTTOP ||
                    ht == NativeHitTest.HTTOPRIGHT ||
                    ht == NativeHitTest.HTBOTTOMLEFT ||
                    ht == NativeHitTest.HTBOTTOM ||
                    ht == NativeHitTest.HTBOTTOMRIGHT)
                {
                    if (dy != 0)
                    {
                        // Top edges subtract dy, because dragging up (negative dy) must make the
                        // form taller; bottom edges add it.
                        form.Height += ((ht == NativeHitTest.HTTOPLEFT ||
                            ht == NativeHitTest.HTTOP ||
                            ht == NativeHitTest.HTTOPRIGHT) ? -dy : dy);
                    }
                }
                if (ht == NativeHitTest.HTTOPLEFT |
                  ht == NativeHitTest.HTLEFT ||
                  ht == NativeHitTest.HTBOTTOMLEFT ||
                  ht == NativeHitTest.HTTOPRIGHT ||
                  ht == NativeHitTest.HTRIGHT ||
                  ht == NativeHitTest.HTBOTTOMRIGHT)
                {
                    if (dx != 0)
                    {
                        // Left edges subtract dx and right edges add it, mirroring the height
                        // rule.
                        form.Width += ((ht == NativeHitTest.HTTOPLEFT ||
                            ht == NativeHitTest.HTLEFT ||
                            ht == NativeHitTest.HTBOTTOMLEFT) ? -dx : dx);
                    }
                }
            }
        }

        /// <summary>
        /// Sets or clears WS_EX_NOACTIVATE while keeping every other extended style bit: it reads
        /// the current style, changes that one bit and writes the result back. Does nothing when
        /// IsWindow is false.
        /// </summary>
        public static void SwitchNoActivationState(System.IntPtr handle, bool state)
        {
            if (IsWindow)
            {
                int exStyle;
                exStyle = GetWindowLong(handle, GWL_EXSTYLE);
                if (state)
                {
                    exStyle = (int)(exStyle | WS_EX_NOACTIVATE);
                    SetWindowLong(handle, GWL_EXSTYLE, exStyle);
                }
                else
                {
                    exStyle = (int)(exStyle & ~WS_EX_NOACTIVATE);
                    SetWindowLong(handle, GWL_EXSTYLE, exStyle);
                }
            }
        }
    }
}
