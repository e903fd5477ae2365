namespace System.Compressing.ZLib
{
	/// <summary>
	/// in ZLib. Compression function. Returns the block state.
	/// </summary>
	/// <remarks>
	/// Returns true if block was completed. But true is one.
	/// Mimic assembly language with enum declaration.
	/// </remarks>
	internal enum BlockState
	{
		/// <summary>
		/// need more buffer
		/// </summary>
		NeedMore = 0,
		/// <summary>
		/// block done
		/// </summary>
		BlockDone = 1,
		/// <summary>
		/// finish started, need only more output at next deflate
		/// </summary>
		FinishStarted = 2,
		/// <summary>
		/// finish done, accept no more input or output
		/// </summary>
		FinishDone = 3
	}
}
