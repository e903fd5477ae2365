namespace ExtendedControls
{
  /// <summary>
  /// The minimize button of the title bar (27 by 22).
  /// </summary>
  public class SkinMinimizeButton : SkinButtonBase
  {
    internal override ImageObject SkinImageObject
    {
      get
      {
        return SkinImage.Instance.Minimize;
      }
    }
  }
}
