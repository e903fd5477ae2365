using System;
using System.Windows.Forms;
using System.Drawing;

namespace ExtendedControls
{
  /// <summary>
  /// A combo box in the skin font. With DockInTitleBar set, SkinForm.ApplySkin moves it from the
  /// client into the title bar, docked right beside the caption buttons.
  /// </summary>
  public class SkinComboBox : ComboBox
  {
    private bool _dockInTitleBar;

    public SkinComboBox()
    {
      // A type-initialization failure from SkinImage is swallowed, as in SkinLabel.
      try
      {
        base.Font = SkinImage.Instance.BelrinorFont;
      }
      catch { }
    }

    public bool DockInTitleBar
    {
      get
      {
        return _dockInTitleBar;
      }
    }
  }
}
