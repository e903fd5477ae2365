/*
 * Lists a freshly partitioned loop disk through MxDriveBackup.Harddisks and checks the disk entry,
 * both partitions and the trailing free area.
 */
namespace MxDrivePackage.Tests
{
    using System;
    using System.Linq;
    using Xunit;

    public class DriveListTests
    {
        [Fact]
        public void HarddisksListsLoopDeviceWithItsPartitions()
        {
            // 16 MiB: NTFS partition at sector 2048, Linux partition at 10240 (4 MiB each), free rest
            using (var disk = new LoopDisk(16 << 20, new uint[] { 0x07, 2048, 8192 }, new uint[] { 0x83, 10240, 8192 }))
            {
                LoopDisk.Run("mkntfs", "-Q -F " + disk.Node(1));
                // Points the drive listing at the loop device; Single then demands exactly one
                // entry for it.
                Environment.SetEnvironmentVariable("MXDRIVEPACKAGE_DEVICES", disk.Device);

                var hdd = new MxDriveBackup().Harddisks.Single(d => d.DevicePath == disk.Device);

                Assert.Equal(512u, hdd.DiskGeometry.BytesPerSector);
                // Partitions[0] stands for the whole disk: the device itself, number 0, the full
                // 16 MiB.
                Assert.Equal(disk.Device, hdd.Partitions[0].LinkName);
                Assert.Equal(0, hdd.Partitions[0].PartitionNumber);
                Assert.Equal(16L << 20, hdd.Partitions[0].PartitionLength);
                // Two of the four primary slots are used, leaving 2.
                Assert.Equal(2, hdd.PrimaryPartitionsLeft);
                var parts = hdd.OnlyPartitions;
                Assert.Equal(2, parts.Count);
                Assert.Equal(new object[] { 1, PartitionType.Primary, 2048L * 512, 8192L * 512, FileSystemType.NTFS, disk.Node(1) },
                    new object[] { parts[0].PartitionNumber, parts[0].PartitionType, parts[0].StartingOffset, parts[0].PartitionLength, parts[0].FileSystem, parts[0].LinkName });
                // Partition 2 was never formatted, so it is listed as RAW.
                Assert.Equal(new object[] { 2, PartitionType.Primary, 10240L * 512, 8192L * 512, FileSystemType.RAW, disk.Node(2) },
                    new object[] { parts[1].PartitionNumber, parts[1].PartitionType, parts[1].StartingOffset, parts[1].PartitionLength, parts[1].FileSystem, parts[1].LinkName });
                var free = hdd.Partitions.Last();
                Assert.Equal(PartitionType.FreeSpace, free.PartitionType);
                // The free area begins right after partition 2: 10240 + 8192 = 18432 sectors.
                Assert.Equal(18432L * 512, free.StartingOffset);
            }
        }
    }
}
