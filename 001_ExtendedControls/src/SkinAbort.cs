namespace ExtendedControls
{
  /// <summary>
  /// The close button of the title bar (27 by 22).
  /// </summary>
  public class SkinAbort : SkinButtonBase
  {
    internal override ImageObject SkinImageObject
    {
      get
      {
        return SkinImage.Instance.Abort;
      }
    }
  }
}
