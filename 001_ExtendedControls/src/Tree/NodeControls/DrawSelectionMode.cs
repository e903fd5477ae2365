namespace ExtendedControls.Tree.NodeControls
{
	/// <summary>
	/// How a row's selection is drawn: not selected, or selected.
	/// </summary>
	public enum DrawSelectionMode
	{
		None,
		Active
	}
}
