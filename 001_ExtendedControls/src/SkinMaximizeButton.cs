namespace ExtendedControls
{
  /// <summary>
  /// The maximize button of the title bar. Pressed chooses the slice: the pressed one (26 by 22)
  /// while the frame is maximized, else the normal one (27 by 22).
  /// </summary>
  public class SkinMaximizeButton : SkinButtonBase
  {
    private bool _pressed;

    public bool Pressed
    {
      get
      {
        return _pressed;
      }
      set
      {
        _pressed = value;
        Invalidate();
      }
    }

    internal override ImageObject SkinImageObject
    {
      get
      {
        return _pressed ? SkinImage.Instance.MaximizePressed : SkinImage.Instance.MaximizeNormal;
      }
    }
  }
}
