using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExtendedControls
{
  /// <summary>
  /// Moves and resizes the borderless SkinForm from its title bar and edge panels. On Windows
  /// the system does the drag (WM_NCLBUTTONDOWN with the hit-test code); where there is no user32
  /// (Unix), the form is moved and resized by hand from the mouse position.
  /// </summary>
  internal static class API
  {
    /// <summary>
    /// The Win32 hit-test codes of the regions a drag can start in.
    /// </summary>
    internal enum HitTest
    {
      HTNOWHERE = 0,
      HTCAPTION = 2,
      HTLEFT = 10,
      HTRIGHT = 11,
      HTTOP = 12,
      HTTOPLEFT = 13,
      HTTOPRIGHT = 14,
      HTBOTTOM = 15,
      HTBOTTOMLEFT = 16,
      HTBOTTOMRIGHT = 17
    }

    private const int WM_NCLBUTTONDOWN = 0xA1;

    [DllImport("user32.dll")]
    private static extern bool ReleaseCapture();

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    #region drag state of the manual path
    // Only one drag runs at a time, since there is one mouse.
    private static Form _form;
    private static HitTest _hitTest;
    private static Point _start;
    private static Rectangle _startBounds;
    #endregion

    /// <summary>
    /// Called from the mouse down, move and up handlers. A left-button drag moves the form for
    /// HTCAPTION and resizes it for the edge codes when the form is sizeable; HTNOWHERE and a
    /// maximized or minimized form do nothing.
    /// </summary>
    public static void MoveOrResize(Form form, HitTest ht, MouseEventArgs e)
    {
      SkinForm skinForm = form as SkinForm;
      bool sizeable = skinForm != null && skinForm.IsSizeable;
      bool allowed = ht == HitTest.HTCAPTION || (ht != HitTest.HTNOWHERE && sizeable);

      if ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
      {
        _form = null;
        return;
      }
      if (_form == null)
      {
        if (!allowed || form.WindowState != FormWindowState.Normal)
        {
          return;
        }
        if (Environment.OSVersion.Platform != PlatformID.Unix)
        {
          ReleaseCapture();
          SendMessage(form.Handle, WM_NCLBUTTONDOWN, (IntPtr)(int)ht, IntPtr.Zero);
          return;
        }
        _form = form;
        _hitTest = ht;
        _start = Control.MousePosition;
        _startBounds = form.Bounds;
        return;
      }
      if (_form != form)
      {
        return;
      }

      Point p = Control.MousePosition;
      int dx = p.X - _start.X;
      int dy = p.Y - _start.Y;
      Rectangle b = _startBounds;
      switch (_hitTest)
      {
        case HitTest.HTCAPTION:
          form.Location = new Point(b.X + dx, b.Y + dy);
          return;
        case HitTest.HTLEFT:
        case HitTest.HTTOPLEFT:
        case HitTest.HTBOTTOMLEFT:
          b = Rectangle.FromLTRB(Math.Min(b.Left + dx, b.Right - form.MinimumSize.Width), b.Top, b.Right, b.Bottom);
          break;
        case HitTest.HTRIGHT:
        case HitTest.HTTOPRIGHT:
        case HitTest.HTBOTTOMRIGHT:
          b.Width += dx;
          break;
      }
      switch (_hitTest)
      {
        case HitTest.HTTOP:
        case HitTest.HTTOPLEFT:
        case HitTest.HTTOPRIGHT:
          b = Rectangle.FromLTRB(b.Left, Math.Min(b.Top + dy, b.Bottom - form.MinimumSize.Height), b.Right, b.Bottom);
          break;
        case HitTest.HTBOTTOM:
        case HitTest.HTBOTTOMLEFT:
        case HitTest.HTBOTTOMRIGHT:
          b.Height += dy;
          break;
      }
      form.Bounds = b;
    }
  }
}
