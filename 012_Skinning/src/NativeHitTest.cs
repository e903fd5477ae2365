namespace Skinning
{
    /// <summary>
    /// Win32 hit-test codes (WM_NCHITTEST results). API sends them as the wParam of
    /// WM_NCLBUTTONDOWN, so the values must stay the system's.
    /// </summary>
    enum NativeHitTest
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
}
