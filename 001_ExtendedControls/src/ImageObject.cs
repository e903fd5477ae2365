using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ExtendedControls
{
  /// <summary>
  /// The four states a skin element is drawn in, one per resource bitmap (def, dis, sel, hi).
  /// </summary>
  internal enum SkinState
  {
    Normal,
    Disabled,
    Selected,
    Highlighted
  }

  /// <summary>
  /// One skin element: the slice cut from each state bitmap, plus the inner pattern, whose Left,
  /// Top, Right and Bottom are the margins that are not stretched.
  /// </summary>
  internal class ImageObject
  {
    #region Member
    private readonly Image[] _images = new Image[4];
    private readonly Rectangle _innerPattern;
    #endregion

    public ImageObject(Image normal, Rectangle normalRegion, Image disabled, Rectangle disabledRegion,
                       Image selected, Rectangle selectedRegion, Image highlighted, Rectangle highlightedRegion,
                       Rectangle innerPattern)
    {
      _images[(int)SkinState.Normal] = Cut(normal, normalRegion);
      _images[(int)SkinState.Disabled] = Cut(disabled, disabledRegion);
      _images[(int)SkinState.Selected] = Cut(selected, selectedRegion);
      _images[(int)SkinState.Highlighted] = Cut(highlighted, highlightedRegion);
      _innerPattern = innerPattern;
    }

    /// <summary>
    /// A region outside the bitmap throws here, as Bitmap.Clone does.
    /// </summary>
    private static Image Cut(Image image, Rectangle region)
    {
      return ((Bitmap)image).Clone(region, PixelFormat.Format32bppArgb);
    }

    public Image GetImage(SkinState state)
    {
      return _images[(int)state];
    }

    public Rectangle InnerPattern
    {
      get
      {
        return _innerPattern;
      }
    }
  }
}
