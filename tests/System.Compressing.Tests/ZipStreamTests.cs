/*
 * Tests ZipStream in decompress mode on zlib streams that the test builds itself. Zlib writes the
 * two-byte header, raw deflate output from DeflateStream and the Adler-32 trailer, so ZipStream is
 * checked against data it did not produce. A read must fill the whole buffer until the end.
 * Corrupt, cut or wrongly checksummed input must raise ZLibWarningException; for corruption, the
 * exception reports how many bytes the failing read still delivered.
 */
using System;
using System.Compressing.ZLib;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Checksum;
using Xunit;

namespace System.Compressing.Tests
{
    public class ZipStreamTests
    {
        const int Buffer = 64 * 1024;

        static byte[] Data(int length)
        {
            var data = new byte[length];
            var random = new Random(3);
            // The fixed seed 3 makes the data repeatable, and multiplying by i % 7 zeroes every
            // seventh byte.
            for (int i = 0; i < length; i++) data[i] = (byte)(random.Next(16) * (i % 7));
            return data;
        }

        // zlib stream as RFC 1950 lays it out: header 78 9C, deflate data, Adler-32 of the data (most significant byte first)
        static MemoryStream Zlib(byte[] data)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            // leaveOpen is true so output stays usable after the deflate stream is disposed, which
            // flushes its last block.
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                deflate.Write(data, 0, data.Length);
            var adler = new Adler32();
            adler.Update(data);
            // Writes the 32-bit checksum high byte first.
            for (int shift = 24; shift >= 0; shift -= 8) output.WriteByte((byte)(adler.Value >> shift));
            output.Position = 0;
            return output;
        }

        [Fact]
        public void ReadsWholeBuffersUntilTheShortLastRead()
        {
            var data = Data(3 * Buffer + 1000);
            using (var zip = new ZipStream(Zlib(data), ZLibMode.Decompress))
            {
                var read = new MemoryStream();
                var buffer = new byte[Buffer];
                int n;
                while ((n = zip.Read(buffer, 0, Buffer)) > 0)
                {
                    // Only the read after three full buffers may be short: 3 * 65536 + 1000 bytes
                    // give three full reads and then one of 1000.
                    Assert.True(n == Buffer || read.Length == 3 * Buffer, "short read before the end");
                    read.Write(buffer, 0, n);
                }
                Assert.Equal(data, read.ToArray());
                // Position counts the decompressed bytes delivered.
                Assert.Equal(data.Length, zip.Position);
            }
        }

        [Fact]
        public void CorruptDataRaisesWarningWithBytesDelivered()
        {
            // three stored deflate blocks of 50000 bytes, then a block of the reserved type 11
            var data = Data(150000);
            var zlib = new MemoryStream();
            zlib.Write(new byte[] { 0x78, 0x01 }, 0, 2);
            for (int i = 0; i < data.Length; i += 50000)
            {
                // Stored block header: a first byte of 0 leaves the final bit clear, then LEN
                // 50000 (0xC350) low byte first, then its one's complement.
                zlib.Write(new byte[] { 0, 0x50, 0xC3, 0xAF, 0x3C }, 0, 5);
                zlib.Write(data, i, 50000);
            }
            zlib.Write(new byte[] { 0x07, 0, 0, 0, 0 }, 0, 5);
            zlib.Position = 0;
            using (var zip = new ZipStream(zlib, ZLibMode.Decompress))
            {
                var buffer = new byte[Buffer];
                // Two full reads take 131072 of the 150000 bytes, so the third read meets the bad
                // block.
                Assert.Equal(Buffer, zip.Read(buffer, 0, Buffer));
                Assert.Equal(Buffer, zip.Read(buffer, 0, Buffer));
                var warning = Assert.Throws<ZLibWarningException>(() => zip.Read(buffer, 0, Buffer));
                Assert.NotNull(warning.InnerException);
                // BytesRead is what the failing read put into the buffer, at most the 18928 bytes
                // that remain.
                Assert.InRange(warning.BytesRead, 1, data.Length - 2 * Buffer);
                // Position also counts the bytes delivered by the failing read.
                Assert.Equal(2 * Buffer + warning.BytesRead, zip.Position);
                for (int i = 0; i < warning.BytesRead; i++) Assert.Equal(data[2 * Buffer + i], buffer[i]);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CutStreamOrWrongAdler32RaisesWarning(bool cut)
        {
            var zlib = Zlib(Data(3 * Buffer)).ToArray();
            // cut keeps the first half of the stream; otherwise the lowest bit of the last
            // checksum byte is flipped, which leaves the deflate data intact.
            if (cut) Array.Resize(ref zlib, zlib.Length / 2);
            else zlib[zlib.Length - 1] ^= 1;
            using (var zip = new ZipStream(new MemoryStream(zlib), ZLibMode.Decompress))
                Assert.Throws<ZLibWarningException>(() => { while (zip.Read(new byte[Buffer], 0, Buffer) > 0) { } });
        }
    }
}
