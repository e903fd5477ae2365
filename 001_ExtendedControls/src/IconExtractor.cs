using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ExtendedControls
{
  /// <summary>
  /// The shell's large icon (32 pixels) of a file type such as ".txt" or of a drive root such as
  /// "C:\". Where there is no shell (Mono on Unix) or the shell has no icon, FileIcon is null;
  /// nothing is thrown.
  /// </summary>
  public class IconExtractor
  {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct SHFILEINFO
    {
      public IntPtr hIcon;
      public int iIcon;
      public uint dwAttributes;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public string szDisplayName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
      public string szTypeName;
    }

    private const uint SHGFI_ICON = 0x100;
    private const uint SHGFI_LARGEICON = 0x0;
    private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
    private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

    [DllImport("shell32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr hIcon);

    private readonly Image _fileIcon;

    public IconExtractor(string fileType)
    {
      if (Environment.OSVersion.Platform == PlatformID.Unix || string.IsNullOrEmpty(fileType))
      {
        return;
      }
      try
      {
        SHFILEINFO info = new SHFILEINFO();
        // An extension is asked for by its attributes alone; a drive root is asked for as a path.
        uint flags = SHGFI_ICON | SHGFI_LARGEICON;
        if (fileType.StartsWith("."))
        {
          flags |= SHGFI_USEFILEATTRIBUTES;
        }
        SHGetFileInfo(fileType, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags);
        if (info.hIcon != IntPtr.Zero)
        {
          using (Icon icon = Icon.FromHandle(info.hIcon))
          {
            _fileIcon = icon.ToBitmap();
          }
          DestroyIcon(info.hIcon);
        }
      }
      catch (Exception)
      {
        _fileIcon = null;
      }
    }

    public Image FileIcon
    {
      get
      {
        return _fileIcon;
      }
    }
  }
}
