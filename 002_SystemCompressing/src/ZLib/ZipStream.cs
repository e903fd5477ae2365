namespace System.Compressing.ZLib
{
	using System;
	using System.IO;
	using System.IO.Compression;

	/// <summary>
	/// Reads a zlib stream (RFC 1950): the 2-byte zlib header, then the deflate data.
	/// </summary>
	/// <remarks>
	/// The deflate data is inflated by the framework's DeflateStream. Read fills the whole
	/// request unless the data ends, so that a reader can advance by whole clusters.
	/// </remarks>
	public class ZipStream : Stream
	{
		/// <summary>
		/// Inflate in steps of this size, so that corrupt data loses at most one step of the bytes before it.
		/// </summary>
		private const int Step = 16 * 1024;

		private readonly DeflateStream _deflate;
		private long _position;

		/// <summary>
		/// Reads the zlib header of the stream at its current position.
		/// </summary>
		/// <param name="stream">the compressed stream, closed with this stream</param>
		/// <param name="mode">only ZLibMode.Decompress is supported</param>
		public ZipStream(Stream stream, ZLibMode mode)
		{
			if (stream == null) throw new ArgumentNullException("stream");
			if (mode != ZLibMode.Decompress) throw new NotSupportedException("ZipStream only decompresses");

			// CMF: method 8 (deflate), window at most 32K; FLG: no preset dictionary, CMF*256+FLG a multiple of 31
			int cmf = stream.ReadByte();
			int flg = stream.ReadByte();
			if (flg < 0 || (cmf & 0x0F) != 8 || (cmf >> 4) > 7 || (flg & 0x20) != 0 || (cmf * 256 + flg) % 31 != 0)
				throw new InvalidDataException("no zlib header");
			_deflate = new DeflateStream(stream, CompressionMode.Decompress);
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
			int read = 0;
			try
			{
				int n;
				while (read < count && (n = _deflate.Read(buffer, offset + read, Math.Min(count - read, Step))) > 0)
				{
					read += n;
					_position += n;
				}
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException)
			{
				throw new ZLibWarningException(_position, ex) { BytesRead = read };
			}
			return read;
		}

		/// <summary>
		/// The number of uncompressed bytes read so far.
		/// </summary>
		public override long Position
		{
			get { return _position; }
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
			if (disposing) _deflate.Dispose();
			base.Dispose(disposing);
		}
	}
}
