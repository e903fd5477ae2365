namespace System.Compressing.ZLib
{
	using System;
	using System.IO;
	using ICSharpCode.SharpZipLib;
	using ICSharpCode.SharpZipLib.Zip.Compression;
	using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

	/// <summary>
	/// Reads a zlib stream (RFC 1950): the 2-byte zlib header, the deflate data, the Adler-32 trailer.
	/// </summary>
	/// <remarks>
	/// SharpZipLib's InflaterInputStream checks the header, inflates the data and checks that it ends
	/// with the right Adler-32. Read fills the whole request unless the data ends, so that a reader
	/// can advance by whole clusters.
	/// </remarks>
	public class ZipStream : Stream
	{
		private readonly Inflater _inflater = new Inflater();
		private readonly InflaterInputStream _inflate;

		/// <summary>
		/// Reads the zlib stream from the current position of stream; the header is checked by the first Read.
		/// </summary>
		/// <param name="stream">the compressed stream, closed with this stream</param>
		/// <param name="mode">only ZLibMode.Decompress is supported</param>
		public ZipStream(Stream stream, ZLibMode mode)
		{
			if (stream == null) throw new ArgumentNullException("stream");
			if (mode != ZLibMode.Decompress) throw new NotSupportedException("ZipStream only decompresses");

			_inflate = new InflaterInputStream(stream, _inflater);
			BufferSize = 1024 * 1024;
		}

		/// <summary>
		/// The number of bytes a reader takes in one Read.
		/// </summary>
		public int BufferSize { get; set; }

		/// <summary>
		/// Reads count bytes, fewer only at the end of the data.
		/// </summary>
		/// <exception cref="ZLibWarningException">the data is corrupt; BytesRead tells the bytes delivered</exception>
		public override int Read(byte[] buffer, int offset, int count)
		{
			long start = _inflater.TotalOut;
			try
			{
				return _inflate.Read(buffer, offset, count);
			}
			catch (Exception ex) when (ex is IOException || ex is SharpZipBaseException)
			{
				// a cut stream, corrupt data or a wrong Adler-32; the inflater counted the bytes it delivered
				throw new ZLibWarningException(_inflater.TotalOut, ex) { BytesRead = _inflater.TotalOut - start };
			}
		}

		/// <summary>
		/// The number of uncompressed bytes read so far.
		/// </summary>
		public override long Position
		{
			get { return _inflater.TotalOut; }
			set { throw new NotSupportedException(); }
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) _inflate.Dispose();
			base.Dispose(disposing);
		}
	}
}
