/*
 * Runs MxDriveBackup and MxDriveGeometryManipulator against real loop devices. Each test builds a
 * LoopDisk of a given size and partition entries, uses helpers imported from RestoreTests to list
 * the disk and pick partitions, and runs one job. It then checks the raw bytes of the device, the
 * refreshed partition list, the partition device nodes or the mount table. Geometry changes are
 * staged on a manipulator and written by Commit inside a using block. Several tests set the
 * process-wide MXDRIVEPACKAGE_DEVICES variable that the drive listing reads.
 */
namespace MxDrivePackage.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Xunit;
    using static RestoreTests;

    /// <summary>
    /// Boot record, mirror, partition table, geometry, mount and check jobs on loop devices.
    /// </summary>
    public class DiskJobTests
    {
        /// <summary>
        /// Byte i is i*7 plus the sector index i/512, truncated to a byte. Since 7*512 = 3584 is a
        /// multiple of 256, the i*7 part alone would repeat every sector; the added index makes
        /// byte 0 of sector 0 read 0 but byte 0 of sector 1 read (3584 + 1) mod 256 = 1, so a
        /// misplaced sector is caught.
        /// </summary>
        private static byte[] Pattern(int length)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(i * 7 + i / 512)).ToArray();
        }

        private static byte[] Entry(LoopDisk disk, int index)
        {
            // The MBR partition table starts at byte 446 with 16-byte entries, so index 0 to 3 are
            // the four primary slots; byte 0 of an entry is the boot flag and byte 4 the partition
            // type.
            return disk.Read(446 + 16 * index, 16);
        }

        [Fact]
        public void WriteMbrToHarddiskWritesTheBootFileAtSectorZero()
        {
            using (var disk = new LoopDisk(4 << 20))
            {
                var boot = Path.Combine(disk.Folder, "boot.bin");
                File.WriteAllBytes(boot, Pattern(1024));

                new MxDriveBackup().WriteMbrToHarddisk(boot, List(disk));

                // The whole 1024-byte file lands from byte 0, including the bytes where the
                // partition table would sit.
                Assert.Equal(Pattern(1024), disk.Read(0, 1024));
            }
        }

        [Fact]
        public void WriteMbrToHarddiskRefusesWrongSizesAndDisksWithVolumes()
        {
            using (var empty = new LoopDisk(4 << 20))
            using (var used = new LoopDisk(4 << 20, new uint[] { 0x83, 2048, 2048 }))
            {
                var mbr = used.Read(0, 512);
                // The refused sizes are one byte short of a sector, a size that is no multiple of
                // 512, and 34 sectors (16896 + 512); the test above shows that 2 sectors are
                // accepted.
                foreach (var size in new[] { 511, 700, 16896 + 512 })
                {
                    var file = Path.Combine(empty.Folder, size + ".bin");
                    File.WriteAllBytes(file, Pattern(size));
                    var ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().WriteMbrToHarddisk(file, List(empty)));
                    Assert.Equal(DrivePackageStatus.FormatError, ex.ExceptionCause);
                }
                var boot = Path.Combine(used.Folder, "boot.bin");
                File.WriteAllBytes(boot, Pattern(512));
                var refused = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().WriteMbrToHarddisk(boot, List(used)));
                // The used disk holds a partition, so even a well-sized file is refused with
                // VolumeWriteError and its MBR stays byte for byte the same.
                Assert.Equal(DrivePackageStatus.VolumeWriteError, refused.ExceptionCause);
                Assert.Equal(mbr, used.Read(0, 512));
                Assert.True(empty.Read(0, 446).All(b => b == 0));
            }
        }

        [Fact]
        public void MirrorVolumeCopiesAPartitionAndRefusesASmallerTarget()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2, P3))
            {
                var volume = Ntfs(disk);
                var hdd = List(disk);
                double progress = -1;

                // The first argument is the target and the second the source, so partition 1 is
                // copied onto partition 2; the callback's last value is 100.
                new MxDriveBackup().MirrorVolume(Part(hdd, 2), Part(hdd, 1), long.MaxValue, p => progress = p);

                Assert.Equal(volume, disk.Read(10240 * 512, Volume));
                Assert.Equal(100, progress);
                // Partition 3 is too small for partition 1, so the copy is refused, and the zero
                // check on 2 MiB from sector 18432 shows nothing was written there.
                var ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().MirrorVolume(Part(hdd, 3), Part(hdd, 1), long.MaxValue, null));
                Assert.Equal(DrivePackageStatus.VolumeTooSmallError, ex.ExceptionCause);
                Assert.True(disk.Read(18432 * 512, 2 << 20).All(b => b == 0));
            }
        }

        [Fact]
        public void MirrorVolumeOntoADiskWithFewerPartitions()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2, P3))
            using (var other = new LoopDisk(16 << 20, P2))
            {
                var volume = Ntfs(disk);
                var source = Part(List(disk), 1);
                var target = Part(List(other), 1);
                // Both devices are listed, separated by a colon; the target is partition 1 of a
                // disk with one partition, copied from partition 1 of a disk with three.
                Environment.SetEnvironmentVariable("MXDRIVEPACKAGE_DEVICES", disk.Device + ":" + other.Device);

                new MxDriveBackup().MirrorVolume(target, source, long.MaxValue, null);

                Assert.Equal(volume, other.Read(10240 * 512, Volume));
            }
        }

        [Fact]
        public void MirrorVolumeGivesUpWhenTheTargetDiskIsNoLongerListed()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2))
            {
                var hdd = List(disk);
                // With the variable cleared the disk is no longer listed, and the job fails with
                // RefreshPartitionTable; the time range holds that it keeps trying for at least 5
                // seconds and gives up within 30.
                Environment.SetEnvironmentVariable("MXDRIVEPACKAGE_DEVICES", null);
                var watch = Stopwatch.StartNew();

                var ex = Assert.Throws<DrivePackageException>(() => new MxDriveBackup().MirrorVolume(Part(hdd, 2), Part(hdd, 1), long.MaxValue, null));

                Assert.Equal(DrivePackageStatus.RefreshPartitionTable, ex.ExceptionCause);
                Assert.InRange(watch.Elapsed.TotalSeconds, 5, 30);
            }
        }

        [Fact]
        public void RefreshPartitionTableGivesTheKernelANewTable()
        {
            using (var disk = new LoopDisk(16 << 20))
            {
                var hdd = List(disk);
                // The entry is written straight to the device, past the kernel, so no node for
                // partition 1 exists until the table is refreshed; the assertion after the refresh
                // expects it to start at sector 2048 and span 8192 sectors.
                using (var device = new FileStream(disk.Device, FileMode.Open, FileAccess.Write))
                {
                    device.Position = 446;
                    device.Write(new byte[] { 0, 0, 0, 0, 0x07, 0, 0, 0, 0, 8, 0, 0, 0, 0x20, 0, 0 }, 0, 16);
                }
                Assert.False(File.Exists(disk.Node(1)));

                new MxDriveBackup().RefreshPartitionTable(hdd);

                Assert.True(File.Exists(disk.Node(1)));
                var part = Part(List(disk), 1);
                Assert.Equal(new object[] { disk.Node(1), 2048L * 512, 8192L * 512 }, new object[] { part.LinkName, part.StartingOffset, part.PartitionLength });
            }
        }

        [Fact]
        public void CleanAndCommitRemoveEveryPartition()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2))
            {
                using (var manipulator = new MxDriveGeometryManipulator(List(disk)))
                {
                    manipulator.Clean();
                    // nothing reaches the device before Commit
                    Assert.Equal(0x07, Entry(disk, 1)[4]);
                    manipulator.Commit();
                }

                // After Commit the list has no partitions, all four table entries are zero and the
                // kernel has dropped node 1.
                Assert.Empty(List(disk).OnlyPartitions);
                Assert.True(disk.Read(446, 64).All(b => b == 0));
                Assert.False(File.Exists(disk.Node(1)));
            }
        }

        [Fact]
        public void CreateNewVolumeFillsAFreeAreaBetweenPartitionsWithAnNtfsPartition()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P3))
            {
                var hdd = List(disk);
                // The free area between the two partitions, starting at sector 10240, is the one
                // filled.
                var free = hdd.Partitions.Single(p => p.PartitionType == PartitionType.FreeSpace && p.StartingOffset == 10240 * 512);
                using (var manipulator = new MxDriveGeometryManipulator(hdd))
                {
                    manipulator.CreateNewVolume(free, FileSystemType.NTFS);
                    manipulator.Commit();
                }

                // The new partition takes the free number 3 and exactly the free area's start and
                // length; bytes 3 to 10 of its first sector carry the NTFS boot sector's
                // identifier.
                var created = Part(List(disk), 3);
                Assert.Equal(new object[] { PartitionType.Primary, free.StartingOffset, free.PartitionLength, FileSystemType.NTFS, disk.Node(3) },
                    new object[] { created.PartitionType, created.StartingOffset, created.PartitionLength, created.FileSystem, created.LinkName });
                Assert.Equal("NTFS    ", System.Text.Encoding.ASCII.GetString(disk.Read(created.StartingOffset + 3, 8)));
            }
        }

        [Fact]
        public void CreateNewVolumeFillsAnUninitializedDiskFromSector63WithAnNtfsPartition()
        {
            using (var disk = new LoopDisk(16 << 20))
            {
                using (var device = new FileStream(disk.Device, FileMode.Open, FileAccess.Write))
                    device.Write(new byte[512], 0, 512);
                var hdd = List(disk);
                Assert.Equal(PartitionType.DiskUninitialized, hdd.Partitions[0].PartitionType);
                using (var manipulator = new MxDriveGeometryManipulator(hdd))
                {
                    manipulator.CreateNewVolume(hdd.Partitions[0], FileSystemType.NTFS);
                    manipulator.Commit();
                }

                var created = Part(List(disk), 1);
                // The partition starts at sector 63 and runs to the end: 16 MiB = 16777216 bytes
                // minus 63 * 512 = 32256 gives 16744960 bytes.
                Assert.Equal(new object[] { 63L * 512, (16L << 20) - 63 * 512, FileSystemType.NTFS },
                    new object[] { created.StartingOffset, created.PartitionLength, created.FileSystem });
                Assert.Equal("NTFS    ", System.Text.Encoding.ASCII.GetString(disk.Read(created.StartingOffset + 3, 8)));
            }
        }

        [Fact]
        public void CreateNewVolumeOfASizeMakesABootablePartition()
        {
            using (var disk = new LoopDisk(32 << 20, P1))
            {
                var hdd = List(disk);
                using (var manipulator = new MxDriveGeometryManipulator(hdd))
                {
                    manipulator.CreateNewVolume(hdd.Partitions.Last(), FileSystemType.RAW, 2 << 20, true);
                    manipulator.Commit();
                }

                var created = Part(List(disk), 2);
                // The 2 MiB partition starts at sector 10240 and gets number 2; only its entry,
                // the second slot, carries the boot flag 0x80.
                Assert.Equal(new object[] { 10240L * 512, 2L << 20, disk.Node(2) }, new object[] { created.StartingOffset, created.PartitionLength, created.LinkName });
                Assert.Equal(0x80, Entry(disk, 1)[0]);
                Assert.Equal(0, Entry(disk, 0)[0]);
            }
        }

        [Fact]
        public void CreateNewVolumeInTheLastPrimarySlotMakesALogicalNtfsPartitionInAnExtendedOne()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2, P3))
            {
                var hdd = List(disk);
                var free = hdd.Partitions.Last();
                using (var manipulator = new MxDriveGeometryManipulator(hdd))
                {
                    manipulator.CreateNewVolume(free, FileSystemType.NTFS, 2 << 20, false);
                    manipulator.Commit();
                }

                var parts = List(disk).OnlyPartitions;
                // With three primary slots used, the free area becomes extended partition 4
                // spanning all of it, and the 2 MiB NTFS volume becomes logical partition 5 inside
                // it.
                Assert.Equal(new object[] { 4, PartitionType.Extended, free.StartingOffset, free.StartingOffset + free.PartitionLength },
                    new object[] { parts[3].PartitionNumber, parts[3].PartitionType, parts[3].StartingOffset, parts[3].StartingOffset + parts[3].PartitionLength });
                Assert.Equal(new object[] { 5, PartitionType.Logical, 2L << 20, FileSystemType.NTFS, disk.Node(5) },
                    new object[] { parts[4].PartitionNumber, parts[4].PartitionType, parts[4].PartitionLength, parts[4].FileSystem, parts[4].LinkName });
            }
        }

        [Fact]
        public void RemoveVolumeAndCommitDeleteThePartition()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2))
            {
                var hdd = List(disk);
                using (var manipulator = new MxDriveGeometryManipulator(hdd))
                {
                    manipulator.RemoveVolume(Part(hdd, 2));
                    manipulator.Commit();
                }

                Assert.Equal(new[] { 1 }, List(disk).OnlyPartitions.Select(p => p.PartitionNumber));
                Assert.True(Entry(disk, 1).All(b => b == 0));
                Assert.False(File.Exists(disk.Node(2)));
            }
        }

        [Fact]
        public void GrowVolumeTakesInTheFreeSpaceAfterAnNtfsPartition()
        {
            using (var disk = new LoopDisk(16 << 20, P1))
            {
                Ntfs(disk);
                var hdd = List(disk);
                var target = Part(hdd, 1);
                var free = hdd.Partitions.Last();
                using (var manipulator = new MxDriveGeometryManipulator(hdd))
                {
                    manipulator.GrowVolume(target, long.MaxValue);
                    manipulator.Commit();
                }

                var grown = Part(List(disk), 1);
                // The partition's length grows by the whole free area behind it, and the NTFS
                // total-sector field read next may lag the partition's sector count by up to 8.
                Assert.Equal(target.PartitionLength + free.PartitionLength, grown.PartitionLength);
                // the NTFS boot sector's total sectors: ntfsresize filled the partition
                Assert.InRange(BitConverter.ToInt64(disk.Read(2048 * 512 + 0x28, 8), 0), grown.PartitionLength / 512 - 8, grown.PartitionLength / 512);
            }
        }

        [Fact]
        public void ReMountMountsAtAGivenFolderAndAtTheDevicesOwn()
        {
            using (var disk = new LoopDisk(32 << 20, P1))
            {
                Ntfs(disk);
                var mountPoint = Directory.CreateDirectory(Path.Combine(disk.Folder, "mnt")).FullName;
                var volume = Part(List(disk), 1);

                volume.ReMount(mountPoint);
                Assert.Equal(new[] { mountPoint }, disk.MountPoints());
                // Mounting again at the same folder, and ReMount with no folder, leave the volume
                // mounted once at that folder rather than adding a second mount.
                volume.ReMount(mountPoint);
                volume.ReMount();
                Assert.Equal(new[] { mountPoint }, disk.MountPoints());
                LoopDisk.Run("umount", mountPoint);

                // A freshly listed partition reflects the unmount with a null MountPoint; ReMount
                // without a folder then mounts it under /mnt, named after its device node, and
                // updates MountPoint.
                var unmounted = Part(List(disk), 1);
                Assert.Null(unmounted.MountPoint);
                unmounted.ReMount();
                Assert.Equal(new[] { "/mnt/" + Path.GetFileName(disk.Node(1)) }, disk.MountPoints());
                Assert.Equal(disk.MountPoints()[0], unmounted.MountPoint);
            }
        }

        [Fact]
        public void CheckFileSystemConsistenceRefusesADamagedNtfsAndRemounts()
        {
            using (var disk = new LoopDisk(32 << 20, P1, P2))
            {
                Ntfs(disk);
                // Partition 2 gets its own NTFS, which is then damaged; partition 1 stays sound.
                LoopDisk.Run("mkntfs", "-Q -F " + disk.Node(2));
                // partition 2's $MFT record 0 (cluster 4 at 4096 bytes per cluster) is wiped
                using (var node = new FileStream(disk.Node(2), FileMode.Open, FileAccess.Write))
                {
                    // Offset 0x30 of the NTFS boot sector holds the $MFT's first cluster number,
                    // scaled here by the 4096-byte clusters.
                    node.Position = BitConverter.ToInt64(disk.Read(10240 * 512 + 0x30, 8), 0) * 4096;
                    node.Write(new byte[4096], 0, 4096);
                }
                var mountPoint = Directory.CreateDirectory(Path.Combine(disk.Folder, "mnt")).FullName;
                LoopDisk.Run("mount", "-t ntfs-3g " + disk.Node(1) + " " + mountPoint);
                var hdd = List(disk);

                Part(hdd, 1).CheckFileSystemConsistence();
                // The check on the mounted sound volume passes and leaves it mounted again at the
                // same folder.
                Assert.Equal(new[] { mountPoint }, disk.MountPoints());

                var ex = Assert.Throws<DrivePackageException>(() => Part(hdd, 2).CheckFileSystemConsistence());
                Assert.Equal(DrivePackageStatus.SourceFileSystemInconsistent, ex.ExceptionCause);
            }
        }

        [Fact]
        public void VirtualDriveIsRefusedOnUnix()
        {
            Assert.Throws<PlatformNotSupportedException>(() => new VirtualDrive("image.vhd"));
        }
    }
}
