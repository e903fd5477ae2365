namespace ExtendedControls.Tree.NodeControls
{
	/// <summary>
	/// How a row's selection is drawn: not selected, selected in a focused view, or selected in a
	/// view without focus.
	/// </summary>
	public enum DrawSelectionMode
	{
		None,
		Active,
		Inactive
	}
}
