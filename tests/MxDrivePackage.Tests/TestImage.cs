/*
 * Writes restore images in the layout the code under test reads. The header is built byte by byte
 * at the field offsets Marshal reports for ImageHeaderV3 and its nested Timestamp. After it come
 * the cluster bitmap, the volume heading, and then the used clusters packed in bitmap order as one
 * zlib stream. Write derives the cluster and used counts from the bitmap and returns where the
 * compressed data begins.
 */
namespace MxDrivePackage.Tests
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using ICSharpCode.SharpZipLib.Checksum;

    /// <summary>
    /// Builds image files: the header with its fields at the offsets of ImageHeaderV3's own layout,
    /// the volume bitmap, the volume heading, then the used clusters as one zlib stream.
    /// </summary>
    internal static class TestImage
    {
        /// <summary>
        /// A cluster is 8 sectors of 512 bytes, so heading sectors turn into bytes as sectors *
        /// 4096 / 8.
        /// </summary>
        public const int ClusterSize = 4096, SectorsPerCluster = 8, HeadingSectors = 8;
        public static readonly DateTime Stamp = new DateTime(2024, 5, 17, 13, 45, 30);

        /// <summary>
        /// Writes an image of the clusters marked used in the bitmap (bit c&amp;7 of byte c&gt;&gt;3);
        /// returns the offset of the compressed data. With a volume, the heading and the clusters
        /// are taken from its bytes (cluster c at heading + c * ClusterSize), else made up.
        /// </summary>
        public static long Write(string path, byte[] bitmap, string identifier = "BELRINOR_IMAGE", byte[] volume = null, int headingSectors = HeadingSectors, ulong volumeSize = 0)
        {
            var type = typeof(ImageHeaderV3);
            var header = new byte[Marshal.SizeOf(type)];
            int used = 0;
            // Counts the set bits of every byte, so a 127-byte bitmap covers 1016 clusters.
            for (int c = 0; c < bitmap.Length * 8; c++)
                used += (bitmap[c >> 3] >> (c & 7)) & 1;
            Put(header, type, "ulHeaderSize", BitConverter.GetBytes((uint)header.Length));
            Put(header, type, "ucBelrinorImageIdentifier", Encoding.ASCII.GetBytes(identifier));
            Put(header, type, "itImageType", BitConverter.GetBytes((ushort)ImageType.Partition));
            Put(header, type, "ullVolumeBitmapBytes", BitConverter.GetBytes((ulong)bitmap.Length));
            Put(header, type, "ullClustersInVolumeBitmap", BitConverter.GetBytes((ulong)bitmap.Length * 8));
            Put(header, type, "ullUsedClustersInPartition", BitConverter.GetBytes((ulong)used));
            Put(header, type, "ulClusterSize", BitConverter.GetBytes((uint)ClusterSize));
            // Zero means the bitmap's own span; e.g. 127 bytes gives 1016 * 4096 = 4161536.
            Put(header, type, "ullFinalVolumeSize", BitConverter.GetBytes(volumeSize != 0 ? volumeSize : (ulong)bitmap.Length * 8 * ClusterSize));
            Put(header, type, "ucFileSystemString", Encoding.ASCII.GetBytes("NTFS"));
            Put(header, type, "ucComment", Encoding.Unicode.GetBytes("test image"));
            Put(header, type, "ucPartitionLabel", Encoding.Unicode.GetBytes("DATA"));
            Put(header, type, "llImageHeadingSectors", BitConverter.GetBytes((long)headingSectors));
            Put(header, type, "ulSectorsPerCluster", BitConverter.GetBytes((uint)SectorsPerCluster));
            // Timestamp is a non-public nested struct, so each part goes at the offset of
            // tsBackupTimeStamp plus its own offset inside the struct.
            var stamp = type.GetNestedType("Timestamp", BindingFlags.NonPublic);
            int at = Marshal.OffsetOf(type, "tsBackupTimeStamp").ToInt32();
            var parts = new[] { "usDay", "usMonth", "usYear", "usHour", "usMinute", "usSecond" };
            var values = new[] { Stamp.Day, Stamp.Month, Stamp.Year, Stamp.Hour, Stamp.Minute, Stamp.Second };
            for (int i = 0; i < parts.Length; i++)
                BitConverter.GetBytes((ushort)values[i]).CopyTo(header, at + Marshal.OffsetOf(stamp, parts[i]).ToInt32());

            // 64 sectors give 32768 bytes and the default 8 give 4096.
            int headingBytes = headingSectors * ClusterSize / SectorsPerCluster;
            var heading = new byte[headingBytes];
            var data = new byte[used * ClusterSize];
            // Without a volume, each byte comes from the text for its cluster, so the data is not
            // all zero.
            if (volume == null)
                for (int i = 0; i < data.Length; i++)
                    data[i] = (byte)("cluster data " + i / ClusterSize)[i % 14];
            else
            {
                Array.Copy(volume, heading, headingBytes);
                // n counts the used clusters copied so far, so data holds them back to back with
                // no gaps for free clusters.
                for (int c = 0, n = 0; c < bitmap.Length * 8; c++)
                    if (((bitmap[c >> 3] >> (c & 7)) & 1) != 0)
                        Array.Copy(volume, headingBytes + c * ClusterSize, data, n++ * ClusterSize, ClusterSize);
            }
            using (var file = File.Create(path))
            {
                file.Write(header, 0, header.Length);
                file.Write(bitmap, 0, bitmap.Length);
                file.Write(heading, 0, headingBytes);
                long start = file.Position;
                // 0x78 0x9C is a zlib header, the raw DeflateStream output follows, and the
                // Adler-32 of the uncompressed data closes the stream, most significant byte
                // first.
                file.WriteByte(0x78);
                file.WriteByte(0x9C);
                // leaveOpen keeps file open, and disposing the DeflateStream flushes its last
                // block before the checksum is written behind it.
                using (var deflate = new DeflateStream(file, CompressionMode.Compress, true))
                    deflate.Write(data, 0, data.Length);
                var adler = new Adler32();
                adler.Update(data);
                for (int shift = 24; shift >= 0; shift -= 8) file.WriteByte((byte)(adler.Value >> shift));
                // start is the offset of the zlib header, just past the header, bitmap and
                // heading.
                return start;
            }
        }

        private static void Put(byte[] header, Type type, string field, byte[] value)
        {
            // Marshal.OffsetOf throws for a field the struct lacks; the value's length decides how
            // many bytes are set.
            value.CopyTo(header, Marshal.OffsetOf(type, field).ToInt32());
        }
    }
}
