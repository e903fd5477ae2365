namespace Skinning
{
  /// <summary>
  /// The various states for the control
  /// </summary>
  enum State
  {
    /// <summary>
    /// Starts at 1, so default(State), zero, names no member.
    /// </summary>
    Normal = 1,
    MouseOver,
    MouseDown,
    Disable
  }
}
