/*
 * Runs the restore jobs of MxDriveBackup against real loop devices. Each test builds a LoopDisk,
 * formats partition 1 with mkntfs and packs its bytes into an image with TestImage. It then reads
 * the target back through the image file and compares it cluster by cluster. List and Part find
 * the disk and partition through a fresh MxDriveBackup listing, Bitmap chooses the clusters an
 * image carries, and AssertRestored checks the result. Parallel runs are off because List sets a
 * process-wide environment variable and a restore may mount under the shared /mnt folder.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MxDrivePackage.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Xunit;

    /// <summary>
    /// The writing jobs on loop devices. Disks of 32 MiB: NTFS partition 1 at sector 2048, partitions
    /// 2 (4 MiB) and 3 (2 MiB) after it, as the test asks; free space behind them.
    /// </summary>
    public class RestoreTests
    {
        /// <summary>
        /// Volume is 4 MiB, the size of P1 and P2. The heading is 64 sectors, which is 32768 bytes
        /// or 8 clusters of 4096, and the 1016 clusters after it fill the rest exactly: 32768 +
        /// 1016 * 4096 = 4194304. Clusters is a multiple of 8, so Bitmap over 0..Clusters gives 127
        /// whole bytes.
        /// </summary>
        internal const int Volume = 4 << 20, Clusters = 1016, HeadingSectors = 64, HeadingBytes = HeadingSectors * 512;
        /// <summary>
        /// Each entry is MBR type, first sector and sector count. P1 spans sectors 2048..10239 (4
        /// MiB), P2 starts right behind it at 10240 with 4 MiB, and P3 starts at 18432 with 4096
        /// sectors, only 2 MiB.
        /// </summary>
        internal static readonly uint[] P1 = { 0x07, 2048, 8192 }, P2 = { 0x07, 10240, 8192 }, P3 = { 0x07, 18432, 4096 };

        internal static IHarddisk List(LoopDisk disk)
        {
            // Set to this disk's device before a new MxDriveBackup is made; Single then fails
            // unless exactly one listed disk has that device path.
            Environment.SetEnvironmentVariable("MXDRIVEPACKAGE_DEVICES", disk.Device);
            return new MxDriveBackup().Harddisks.Single(d => d.DevicePath == disk.Device);
        }

        internal static IPartition Part(IHarddisk hdd, int number)
        {
            return hdd.OnlyPartitions.Single(p => p.PartitionNumber == number);
        }

        /// <summary>Formats partition 1 and returns its bytes.</summary>
        internal static byte[] Ntfs(LoopDisk disk)
        {
            LoopDisk.Run("mkntfs", "-Q -F " + disk.Node(1));
            // Partition 1 starts at byte 2048 * 512 = 1 MiB of the image file, and its whole 4 MiB
            // is read after mkntfs wrote to it.
            return disk.Read(2048 * 512, Volume);
        }

        /// <summary>Clusters from..to-1 of the volume: used unless all zero; the last one as given.</summary>
        private static byte[] Bitmap(byte[] volume, int from, int to, bool lastUsed)
        {
            // One bit per cluster, counted from from, so to - from must be a multiple of 8.
            // Cluster c is read at its absolute place, but its bit is c - from; e.g. from = 8 and
            // c = 10 reads bytes 73728..77823 and sets bit 2 of byte 0.
            var bitmap = new byte[(to - from) / 8];
            for (int c = from; c < to; c++)
                if (volume.Skip(HeadingBytes + c * TestImage.ClusterSize).Take(TestImage.ClusterSize).Any(b => b != 0) || (c == to - 1 && lastUsed))
                    bitmap[(c - from) >> 3] |= (byte)(1 << ((c - from) & 7));
            // Bit 7 of the last byte is cluster to - 1 when the range is whole bytes, so clearing
            // it keeps that cluster out even if it holds data.
            if (!lastUsed)
                bitmap[bitmap.Length - 1] &= 0x7F;
            return bitmap;
        }

        private static bool Used(byte[] bitmap, int c)
        {
            return ((bitmap[c >> 3] >> (c & 7)) & 1) != 0;
        }

        /// <summary>
        /// A used cluster must hold the volume's bytes and a free one must still hold before's, so
        /// a restore that writes free clusters fails. All three arrays are whole volumes indexed by
        /// absolute cluster.
        /// </summary>
        private static void AssertRestored(byte[] volume, byte[] bitmap, int from, byte[] before, byte[] after)
        {
            Assert.Equal(volume.Take(HeadingBytes), after.Take(HeadingBytes));
            for (int c = from; c < from + bitmap.Length * 8; c++)
            {
                int at = HeadingBytes + c * TestImage.ClusterSize;
                Assert.True((Used(bitmap, c - from) ? volume : before).Skip(at).Take(TestImage.ClusterSize).SequenceEqual(after.Skip(at).Take(TestImage.ClusterSize)), "cluster " + c);
            }
        }

        [Fact]
        public void WriteToVolumeRestoresAnImageOntoAMountedPartitionAndMountsItThereAgain()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2))
            {
                var volume = Ntfs(disk);
                var bitmap = Bitmap(volume, 0, Clusters, true);
                var image = Path.Combine(disk.Folder, "a.img");
                TestImage.Write(image, bitmap, volume: volume, headingSectors: HeadingSectors);
                // partition 2: another NTFS over a pattern, mounted in the test's folder
                using (var node = new FileStream(disk.Node(2), FileMode.Open, FileAccess.Write))
                    node.Write(Enumerable.Repeat((byte)0xEE, Volume).ToArray(), 0, Volume);
                LoopDisk.Run("mkntfs", "-Q -F " + disk.Node(2));
                // Read after mkntfs over the 0xEE pattern, so where mkntfs wrote nothing the free
                // clusters still show 0xEE, and zeros written over them would fail AssertRestored.
                var before = disk.Read(10240 * 512, Volume);
                var mountPoint = Directory.CreateDirectory(Path.Combine(disk.Folder, "mnt")).FullName;
                LoopDisk.Run("mount", "-t ntfs-3g " + disk.Node(2) + " " + mountPoint);
                var target = Part(List(disk), 2);
                Assert.Equal(mountPoint, target.MountPoint);
                double progress = -1;

                // No next-part callback for a single file; progress keeps the last value reported,
                // which must be 100.
                new MxDriveBackup().WriteToVolume(image, target, null, p => progress = p);

                Assert.Equal(new[] { mountPoint }, disk.MountPoints());
                Assert.Equal(100, progress);
                LoopDisk.Run("umount", mountPoint);
                AssertRestored(volume, bitmap, 0, before, disk.Read(10240 * 512, Volume));
            }
        }

        [Fact]
        public void WriteToVolumeRestoresTwoPartsOntoFreeSpaceThroughANewPartition()
        {
            using (var disk = new LoopDisk(32 << 20, P1))
            {
                var volume = Ntfs(disk);
                // the first part ends with a free (all zero) cluster, the second goes on from there
                int split = Enumerable.Range(1, 64).Select(i => i * 8).Last(c => volume.Skip(HeadingBytes + (c - 1) * TestImage.ClusterSize).Take(TestImage.ClusterSize).All(b => b == 0));
                var first = Path.Combine(disk.Folder, "part1.img");
                // lastUsed false leaves the all-zero cluster split - 1 out of the first part. Its
                // volumeSize is 1016 * 4096 = 4161536, the clusters behind the heading.
                var firstBitmap = Bitmap(volume, 0, split, false);
                TestImage.Write(first, firstBitmap, volume: volume, headingSectors: HeadingSectors, volumeSize: Clusters * TestImage.ClusterSize);
                var second = Path.Combine(disk.Folder, "part2.img");
                var secondBitmap = Bitmap(volume, split, Clusters, true);
                var rest = volume.Skip(HeadingBytes + split * TestImage.ClusterSize).ToArray();
                // With no heading and rest starting at cluster split, TestImage's cluster c of
                // rest is cluster split + c of the volume, matching a bitmap that counts from
                // split.
                TestImage.Write(second, secondBitmap, volume: rest, headingSectors: 0, volumeSize: Volume);
                var hdd = List(disk);
                // With only P1 on the disk, the last listed entry is the free space behind it.
                var free = hdd.Partitions.Last();
                Assert.Equal(PartitionType.FreeSpace, free.PartitionType);
                int parts = 0;

                new MxDriveBackup().WriteToVolume(first, free, () => { parts++; return second; }, null);

                Assert.Equal(1, parts);
                var created = Part(List(disk), 2);
                // The new partition starts right after P1, at 10240 * 512 = 5242880 bytes.
                Assert.Equal(new object[] { PartitionType.Primary, 10240L * 512, FileSystemType.NTFS }, new object[] { created.PartitionType, created.StartingOffset, created.FileSystem });
                Assert.InRange(created.PartitionLength, Volume, Volume + 2 * 65536);
                Assert.Equal(new[] { "/mnt/" + Path.GetFileName(disk.Node(2)) }, disk.MountPoints());
                LoopDisk.Run("umount", disk.MountPoints()[0]);
                var after = disk.Read(10240 * 512, Volume);
                // Passing after as before lets free clusters pass, so only each part's used
                // clusters are compared with the formatted volume.
                AssertRestored(volume, firstBitmap, 0, after, after);
                AssertRestored(volume, secondBitmap, split, after, after);
            }
        }

        [Fact]
        public void WriteToVolumeRefusesAnImageLargerThanTheVolume()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2, P3))
            {
                var volume = Ntfs(disk);
                var image = Path.Combine(disk.Folder, "a.img");
                TestImage.Write(image, Bitmap(volume, 0, Clusters, true), volume: volume, headingSectors: HeadingSectors);

                // Partition 3 holds 2 MiB, half the image's 4 MiB final size.
                var ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().WriteToVolume(image, Part(List(disk), 3), null, null));

                Assert.Equal(DrivePackageStatus.ImageDataError, ex.ExceptionCause);
                Assert.Equal(DrivePackageStatus.VolumeTooSmallError, ((DrivePackageException)ex.InnerException).ExceptionCause);
                // The area is still all zero, as the image file was created, so the job failed
                // before writing.
                Assert.True(disk.Read(18432 * 512, 2 << 20).All(b => b == 0));
            }
        }
    }
}
