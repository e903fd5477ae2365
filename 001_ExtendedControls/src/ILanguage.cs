namespace ExtendedControls
{
  /// <summary>
  /// The button texts of SkinMessageBox, handed in by its caller in the caller's language.
  /// </summary>
  public interface ILanguage
  {
    string stringOk { get; }
    string stringCancel { get; }
    string stringRetry { get; }
    string stringIgnore { get; }
    string stringYes { get; }
    string stringNo { get; }
    string stringAll { get; }
    string stringNone { get; }
  }
}
