/*
 * Builds image files with TestImage in a per-test temporary folder and reads them back through
 * MxDriveBackup. The tests cover the header fields, the refusal of a bad identifier or a cut
 * header, and a test extraction that follows a chain of parts through a callback and reports
 * damaged or truncated data as ImageDataError.
 */
namespace MxDrivePackage.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class ImageTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own GUID folder; Dispose
        /// deletes it with all contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mxdp-" + Guid.NewGuid().ToString("N"));

        public ImageTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        // 16 clusters: used 0-2, 5, 9-10, 15 (the last one: a single-part image)
        private static readonly byte[] Bitmap = { 0x27, 0x86 };

        [Fact]
        public void ReadImageHeaderReadsTheFieldsOfABuiltImage()
        {
            var file = Path.Combine(_folder, "a.img");
            TestImage.Write(file, Bitmap);

            var header = new MxDriveBackup().ReadImageHeader(file);

            Assert.Equal("BELRINOR_IMAGE", header.BelrinorImageIdentifier);
            Assert.Equal(0x0a24u, header.HeaderSize);
            Assert.Equal(ImageType.Partition, header.ImageType);
            // Two bitmap bytes cover 16 clusters, of which the seven listed above are used.
            Assert.Equal(2ul, header.VolumeBitmapBytes);
            Assert.Equal(16ul, header.ClustersInVolumeBitmap);
            Assert.Equal(7ul, header.UsedClustersInPartition);
            Assert.Equal((uint)TestImage.ClusterSize, header.ClusterSize);
            Assert.Equal((uint)TestImage.SectorsPerCluster, header.SectorsPerCluster);
            Assert.Equal(TestImage.HeadingSectors, header.ImageHeadingSectors);
            // 16 clusters of 4096 bytes plus 8 sectors of 512 bytes, that is 65536 + 4096 = 69632
            // bytes.
            Assert.Equal(16ul * 4096 + 8 * 512, header.FinalVolumeSize);
            Assert.Equal(FileSystemType.NTFS, header.FileSystem);
            Assert.Equal("test image", header.Comment);
            Assert.Equal("DATA", header.PartitionLabel);
            Assert.Equal(TestImage.Stamp, header.BackupTimeStamp);
        }

        [Fact]
        public void ReadImageHeaderRefusesABadIdentifierAndAShortFile()
        {
            var bad = Path.Combine(_folder, "bad.img");
            TestImage.Write(bad, Bitmap, "OTHER_IMAGE");
            var shortFile = Path.Combine(_folder, "short.img");
            TestImage.Write(shortFile, Bitmap);
            using (var stream = new FileStream(shortFile, FileMode.Open))
                stream.SetLength(0x0a24 - 1);

            foreach (var file in new[] { bad, shortFile })
            {
                var ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().ReadImageHeader(file));
                Assert.Equal(DrivePackageStatus.ReadImageHeaderError, ex.ExceptionCause);
            }
        }

        [Fact]
        public void TestImageExtractionRunsThroughTheParts()
        {
            // The first part's last cluster is free: the next part follows.
            var first = Path.Combine(_folder, "part1.img");
            TestImage.Write(first, new byte[] { 0x27, 0x06 });
            var second = Path.Combine(_folder, "part2.img");
            TestImage.Write(second, Bitmap);
            int parts = 0;
            double progress = -1;

            // The callback is asked for the next part's path; it must be called exactly once,
            // because the second part's last cluster is used and ends the chain.
            new MxDriveBackup().TestImageExtraction(first, () => { parts++; return second; }, p => progress = p);

            Assert.Equal(1, parts);
            // Only the range of the last reported progress is checked, not that it reaches 100.
            Assert.InRange(progress, 0, 100);
        }

        private static void Damage(string file, long start)
        {
            using (var stream = new FileStream(file, FileMode.Open))
            {
                // the first deflate block gets the invalid block type 3
                stream.Position = start + 2;
                // Reads the byte and ORs 0x06 into it, setting the two bits after the lowest,
                // where DEFLATE keeps a block's type; the other bits stay as they were.
                int first = stream.ReadByte();
                stream.Position = start + 2;
                stream.WriteByte((byte)(first | 0x06));
            }
        }

        [Fact]
        public void TestImageExtractionReportsDamagedData()
        {
            var file = Path.Combine(_folder, "damaged.img");
            // TestImage.Write returns the offset Damage works from, so the damaged byte sits two
            // bytes past it.
            Damage(file, TestImage.Write(file, Bitmap));

            var ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().TestImageExtraction(file, null, null));
            Assert.Equal(DrivePackageStatus.ImageDataError, ex.ExceptionCause);

            // a damaged first part is reported after the sound last one
            var first = Path.Combine(_folder, "part1.img");
            Damage(first, TestImage.Write(first, new byte[] { 0x27, 0x06 }));
            var second = Path.Combine(_folder, "part2.img");
            TestImage.Write(second, Bitmap);
            ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().TestImageExtraction(first, () => second, null));
            Assert.Equal(DrivePackageStatus.ImageDataError, ex.ExceptionCause);
        }

        [Fact]
        public void TestImageExtractionReportsACutImage()
        {
            var file = Path.Combine(_folder, "cut.img");
            long start = TestImage.Write(file, Bitmap);
            using (var stream = new FileStream(file, FileMode.Open))
                stream.SetLength((start + stream.Length) / 2);

            var ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().TestImageExtraction(file, null, null));
            Assert.Equal(DrivePackageStatus.ImageDataError, ex.ExceptionCause);
        }
    }
}
