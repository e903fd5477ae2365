namespace System.Compressing.ZLib
{
	using System;

	/// <summary>
	/// The compressed data is corrupt part-way; BytesRead tells the bytes that the Read delivered before.
	/// </summary>
	[Serializable]
	public class ZLibWarningException : Exception
	{
		/// <summary>
		/// Reports corrupt data found at position.
		/// </summary>
		/// <param name="position">the uncompressed position where the data went bad</param>
		/// <param name="innerException">the cause</param>
		public ZLibWarningException(long position, Exception innerException)
			: base("corrupt zlib data at position " + position, innerException)
		{
		}

		/// <summary>
		/// The bytes delivered by the Read that failed.
		/// </summary>
		public long BytesRead { get; internal set; }
	}
}
