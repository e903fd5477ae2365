namespace ExtendedControls
{
  /// <summary>
  /// A skinned push button, drawn with the small button slice (127 by 28) stretched to its size.
  /// </summary>
  public class SkinSmallButton : SkinButtonBase
  {
    internal override ImageObject SkinImageObject
    {
      get
      {
        return SkinImage.Instance.Smallbutton;
      }
    }
  }
}
