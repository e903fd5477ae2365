namespace System.Compressing.ZLib
{
	/// <summary>
	/// DeflateFlavor. Fast, Slow or Store.
	/// </summary>
	/// <remarks>
	/// Mimic assembly language with enum declaration.
	/// </remarks>
	internal enum DeflateFlavor
	{
		/// <summary>
		/// Store, indicates no compression.
		/// </summary>
		Store = 0,

		/// <summary>
		/// Fast, fast compression ratio.
		/// </summary>
		Fast = 1,

		/// <summary>
		/// Slow, slow and best compression ratio.
		/// </summary>
		Slow = 2
	}
}
