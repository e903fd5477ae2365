namespace System.Compressing.ZLib
{
	/// <summary>
	/// Compression strategy extends Compression Level.
	/// </summary>
	/// <remarks>
	/// CompressingLevel effects both on speed and compression ratio, as well as memory usage,
	/// CompressionStrategy modifies how things are done. This is used when you zip bitmap.
	/// </remarks>
	public enum CompressionStrategy
	{
		/// <summary>
		/// Default strategy
		/// </summary>
		Default = 0,
		
		/// <summary>
		/// Used for data produced by a filter (or predictor), or for image.
		/// </summary>
		/// <remarks>
		/// Filtered data consists mostly of small values with a somewhat random distribution.
		/// In this case, the compression algorithm is tuned to compress them better.
		/// The effect of FILTERED is to force more Huffman coding and less
		/// string matching; it is between Z_DEFAULT_STRATEGY and Z_HUFFMAN_ONLY.
		/// </remarks>
		Filtered = 1,

		/// <summary>
		/// Used to force Huffman encoding only (no string match).
		/// </summary>
		/// <remarks>
		/// Force Huffman encoding only (no string match)
		/// </remarks>
		HuffmanOnly = 2
	}
}
