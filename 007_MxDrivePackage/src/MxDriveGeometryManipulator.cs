/*
 * Edits a disk's partition table: on Unix through libparted, and on Windows only for growing a
 * volume through disk IOCTLs. The constructor probes devices and opens the native disk whose path
 * matches the given IHarddisk. The Unix operations change that in-memory table at once and store a
 * delegate in _commitJob that later writes the table to the device and tells the OS. Commit runs
 * that delegate. Each call replaces the stored job, so only the most recent operation's write-out
 * runs. Several jobs call Dispose, which releases the native handles, so the instance cannot be
 * reused after committing them.
 */
using System;
using System.Runtime.InteropServices;
using SystemApiWrapper;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace MxDrivePackage {
    /// <summary>
    /// Provides the ability to manipulate the partition table of a drive.
    /// </summary>
    public class MxDriveGeometryManipulator : IDisposable {
        /// <summary>
        /// The disk this instance was matched to. It is set only on Unix when a device path
        /// matches, and Dispose clears it. Operations compare a partition's Harddisk against it by
        /// reference.
        /// </summary>
        IHarddisk _hdd;
        /// <summary>
        /// Pending write-out. Each successful Unix operation replaces it, and Commit runs it and
        /// then clears it.
        /// </summary>
        Job _commitJob;

        /// <summary>
        /// Read on every call and used to pick between the libparted path and the Windows path.
        /// </summary>
        bool IsUnix { get {
            return Environment.OSVersion.Platform == PlatformID.Unix;
        } }

        /// <summary>
        /// Destroys the native disk if one is open, clears both handles and _hdd, then frees
        /// libparted's whole probed device list. On non-Unix platforms it does nothing. Commit jobs
        /// call it right after writing, which leaves the instance unusable afterwards.
        /// </summary>
        public void Dispose() {
            if(IsUnix) {
                if(_nativeDisk != IntPtr.Zero)
                    LinuxFunctions.ped_disk_destroy(_nativeDisk);
                _nativeDisk = IntPtr.Zero;
                _nativeDevice = IntPtr.Zero;
                _hdd = null;

                // Freeing all devices invalidates _nativeDevice as well, which is why it is zeroed
                // above instead of being freed on its own.
                LinuxFunctions.ped_device_free_all();
            }
        }

        /// <summary>
        /// A device pointer taken from libparted's probed list. It is released only through
        /// ped_device_free_all in Dispose.
        /// </summary>
        IntPtr _nativeDevice = IntPtr.Zero;
        /// <summary>
        /// Zero when ped_disk_new returned nothing for the device. In that case CreateNewVolume
        /// builds a fresh msdos table, Clean returns without acting, and RemoveVolume and
        /// GrowVolume throw.
        /// </summary>
        IntPtr _nativeDisk = IntPtr.Zero;

        /// <summary>
        /// Instanciates a new instance of the MxDrivePackage.MxDriveGeometryManipulator class
        /// </summary>
        /// <param name="harddisk">The IHarddisk to manipulate</param>
        public MxDriveGeometryManipulator(IHarddisk harddisk) {
            // The null check comes before the platform check, so null is rejected on every
            // platform.
            if(harddisk == null)
                throw new ArgumentNullException("harddisk");

            if(IsUnix) { 
                // Probing fills libparted's device list. Iteration starts from IntPtr.Zero and
                // ends when ped_device_get_next returns zero.
                LinuxFunctions.ped_device_probe_all();

                for(IntPtr d = LinuxFunctions.ped_device_get_next(IntPtr.Zero); d != IntPtr.Zero; d = LinuxFunctions.ped_device_get_next(d)) {
                    // Each device struct is marshaled only to read its Path, which must equal
                    // DevicePath exactly.
                    NativeLinuxPedDevice nativeDev = StructCustomMarshaler<NativeLinuxPedDevice>.FromNativePtr(d);
                    if(d != IntPtr.Zero && nativeDev.Path == harddisk.DevicePath) {
                        _nativeDevice = d;
                        _hdd = harddisk;
                        // The disk table is read only for the first matching device, and the loop
                        // then stops.
                        _nativeDisk = LinuxFunctions.ped_disk_new(_nativeDevice);
                        break;
                    }
                }
                // If no probed device had the path, construction fails with VolumeReadError.
                if(_nativeDevice == IntPtr.Zero)
                    throw new DrivePackageException(DrivePackageStatus.VolumeReadError);
            }
        }

        /// <summary>
        /// Throws before touching the job on non-Unix platforms. If the job itself throws, the
        /// clearing below is skipped and the job stays pending.
        /// </summary>
        public void Commit() {
            if(!IsUnix) throw new PlatformNotSupportedException();

            // With no pending operation, Commit does nothing.
            if(_commitJob != null)
                _commitJob();

            _commitJob = null;
        }

        /// <summary>
        /// Removes every partition from the in-memory table and queues the write. Without an open
        /// native disk it returns and queues nothing.
        /// </summary>
        public void Clean() {
            if(!IsUnix) throw new PlatformNotSupportedException();

            if(_nativeDisk == IntPtr.Zero) return;
            // Every entry in _hdd.Partitions is unmounted before the in-memory delete, so volumes
            // are already released even if the delete then fails.
            foreach(IPartition p in this._hdd.Partitions)
                DiskStream.UnmountVolumeLinux(p);

            // libparted signals success with 1. Any other result throws VolumeWriteError, and no
            // job is queued.
            if(1 != LinuxFunctions.ped_disk_delete_all(_nativeDisk)) throw new DrivePackageException(DrivePackageStatus.VolumeWriteError, new Exception("ped_disk_delete_all FAILED!"));

            // The table is written to the device first and only then announced to the OS, so the
            // OS reads what is on disk.
            _commitJob = delegate() {
                LinuxFunctions.ped_disk_commit_to_dev(_nativeDisk);
                LinuxFunctions.ped_disk_commit_to_os(_nativeDisk);
            };
        }

        /// <summary>
        /// A parameterless action used for the deferred write-out.
        /// </summary>
        delegate void Job();

        /// <summary>
        /// Creates a new volume on an harddisk.
        /// </summary>
        /// <param name="diskAreaToUse">The unused area of the harddisk.</param>
        /// <param name="filesystemToUse">The type of the filesystem which shlud be used.</param>
        /// <remarks>Use this overload to fully use the disk area.</remarks>
        public void CreateNewVolume(IPartition diskAreaToUse, FileSystemType filesystemToUse) {
            // long.MaxValue tells the other overload to use the whole PartitionLength of the area,
            // and the new volume is not marked bootable.
            this.CreateNewVolume(diskAreaToUse, filesystemToUse, long.MaxValue, false);
        }

        /// <summary>
        /// Creates a new volume on an harddisk.
        /// </summary>
        /// <param name="diskAreaToUse">The unused area of the harddisk.</param>
        /// <param name="filesystemToUse">The type of the filesystem which shlud be used.</param>
        /// <param name="sizeOfNewPartition">A partition smaller than <paramref ref="diskAreaToUse"/></param>
        /// <param name="bootable">If <c>true</c>, the new volume is flagged as boot device.</param>
        /// <remarks>using <paramref ref="bootable"/> causes trouble if the geometry have to fit the block device size (determined at startup)</remarks>
        public void CreateNewVolume(IPartition diskAreaToUse, FileSystemType filesystemToUse, long sizeOfNewPartition, bool bootable) {
            if(!IsUnix) throw new PlatformNotSupportedException();

            // Unmanaged geometry copies made by FromManagedObject. Both are freed in the finally
            // block and stay zero if never allocated.
            IntPtr ptrNativeNewGeometry = IntPtr.Zero;
            IntPtr ptrNativeRetryGeometry = IntPtr.Zero;

            try {
                // Compared by reference against the disk given to the constructor.
                if(diskAreaToUse.Harddisk != _hdd) throw new DrivePackageException(DrivePackageStatus.WrongVolumeImageError, new Exception("diskAreaToUse not contains on harddisk"));

                // A device with no readable table gets a fresh msdos table in memory. It reaches
                // the device only when the commit job runs.
                if(_nativeDisk == IntPtr.Zero) {
                    _nativeDisk = LinuxFunctions.ped_disk_new_fresh(_nativeDevice, LinuxFunctions.ped_disk_type_get("msdos"));
                }
                if(_nativeDisk == IntPtr.Zero) throw new DrivePackageException(DrivePackageStatus.VolumeWriteError, new Exception("harddisk could not initialize"));

                // Used as the start sector when the area is Extended or DiskUninitialized.
                int optimalAlignmentOffset = 63;

                // Stays 0 when the possible types contain none of the three checked below.
                PedPartitionType partitionTypeToCreate = 0;

                // For example, a whole-area request over a 10 GiB area gives a partitionSize of 10
                // GiB.
                long partitionSize = (sizeOfNewPartition == long.MaxValue) ? diskAreaToUse.PartitionLength : sizeOfNewPartition;

                // The types the disk can still take. An empty list stops creation with a plain
                // Exception.
                ReadOnlyCollection<PartitionType> possible = this._hdd.PartitionTypesPossibleToCreate;
                if(possible.Count == 0) throw new Exception("cannot determine type of new partition");

                // Extended is chosen only when it is possible, exactly one primary slot is left,
                // and the request is smaller than the area. Its size then becomes long.MaxValue,
                // so the clamp below makes it fill the rest of the area. A whole-area request
                // passes long.MaxValue, which is not smaller, so it falls through to Logical or
                // Primary.
                if(possible.Contains(PartitionType.Extended) && this._hdd.PrimaryPartitionsLeft == 1 && sizeOfNewPartition < diskAreaToUse.PartitionLength) {
                    partitionSize = long.MaxValue;
                    partitionTypeToCreate = PedPartitionType.Extended;
                } else if(possible.Contains(PartitionType.Logical)) {
                    partitionTypeToCreate = PedPartitionType.Logical;
                } else if(possible.Contains(PartitionType.Primary)) {
                    partitionTypeToCreate = PedPartitionType.Normal;
                }

                // An extended partition gets no filesystem type. Other types are looked up by the
                // lowercased enum name, for example NTFS becomes "ntfs".
                IntPtr fileSystemType = (partitionTypeToCreate == PedPartitionType.Extended) ? IntPtr.Zero : LinuxFunctions.ped_file_system_type_get(filesystemToUse.ToString().ToLower());

                // Converts the byte offset to sectors, for example 1048576 bytes at 512 bytes per
                // sector gives sector 2048.
                long partitionStart = diskAreaToUse.StartingOffset / diskAreaToUse.BytesPerSector;

                // For these area types the computed start is discarded in favour of the fixed
                // start sector.
                if(diskAreaToUse.PartitionType == PartitionType.Extended || diskAreaToUse.PartitionType == PartitionType.DiskUninitialized)
                    partitionStart = optimalAlignmentOffset;

                // Logical partitions begin two sectors further on, for example 63 + 2 = 65 inside
                // an Extended area.
                if(partitionTypeToCreate == PedPartitionType.Logical)
                    partitionStart += 2;

                // The size is clamped to the part of the area from the (possibly shifted) start on.
                long areaLeft = diskAreaToUse.StartingOffset + diskAreaToUse.PartitionLength - partitionStart * diskAreaToUse.BytesPerSector;
                // For example, an area starting at byte 32256 with a length of 1048576 and a start
                // of sector 65 leaves 32256 + 1048576 − 33280 = 1047552 bytes. A long.MaxValue
                // size is cut down to that.
                if(partitionSize > areaLeft) partitionSize = areaLeft;

                // The end is the partition's last sector, computed from the byte size. For example,
                // 1 MiB at 512 bytes per sector starting at 63 gives an end of 63 + 2048 - 1 = 2110.
                long partitionEnd = partitionStart + (partitionSize / diskAreaToUse.BytesPerSector) - 1;

                // Creates a partition object that is not yet part of the disk's table.
                IntPtr ptrPedPartition = LinuxFunctions.ped_partition_new(_nativeDisk,
                                                         partitionTypeToCreate,
                fileSystemType, partitionStart, partitionEnd);

                if(ptrPedPartition == IntPtr.Zero) throw new DrivePackageException(DrivePackageStatus.VolumeWriteError, new Exception("could not create partition"));  // ptr_ped_partition

                // A managed copy taken before the add. Its geometry is the requested one that the
                // retry check compares against.
                NativeLinuxPedPartition pedPartition = StructCustomMarshaler<NativeLinuxPedPartition>.FromNativePtr(ptrPedPartition);
                // The geometry is copied into unmanaged memory so that ped_constraint_exact can
                // pin the add to exactly this start and end.
                ptrNativeNewGeometry = StructCustomMarshaler<NativeLinuxPedGeometry>.FromManagedObject(pedPartition.PartitionGeometry);
                IntPtr nativeConstraint = LinuxFunctions.ped_constraint_exact(ptrNativeNewGeometry);
                if(nativeConstraint == IntPtr.Zero) throw new Exception("could not get device constraint"); // native_constraint_exact

                // libparted returns 0 when the partition cannot be placed under the constraint.
                if(0 == LinuxFunctions.ped_disk_add_partition(_nativeDisk, ptrPedPartition, nativeConstraint))
                    throw new DrivePackageException(DrivePackageStatus.VolumeWriteError); // ped_disk_add_partition

                // Read again after the add, because adding can change the geometry stored in the
                // native partition.
                NativeLinuxPedPartition newnew = StructCustomMarshaler<NativeLinuxPedPartition>.FromNativePtr(ptrPedPartition);

                NativeLinuxPedGeometry x2Geometry = newnew.PartitionGeometry;
                // If libparted placed the partition shorter than requested, it is deleted and
                // recreated from the same start with the shortfall added on top. For example, a
                // request of 1000 sectors that comes back as 990 is retried with 1010 sectors from
                // the same start. The retry is added with an exact constraint on its own geometry.
                if(x2Geometry.Length < pedPartition.PartitionGeometry.Length) {
                    // create new ptrPedPartition and remove old partition

                    if(0 == LinuxFunctions.ped_disk_delete_partition(_nativeDisk, ptrPedPartition)) throw new Exception("could not delete partition"); // ped_disk_delete_partition
                    IntPtr newPtrPedPartition = LinuxFunctions.ped_partition_new(_nativeDisk,
                                                                partitionTypeToCreate,
                      fileSystemType, partitionStart,
                    partitionStart + (pedPartition.PartitionGeometry.Length + (pedPartition.PartitionGeometry.Length - newnew.PartitionGeometry.Length)) - 1
                      );
                    // At this point the first partition has already been removed from the
                    // in-memory table, so a failure here leaves neither partition in it.
                    if(newPtrPedPartition == IntPtr.Zero) throw new Exception("could not create partition");  // ptr_ped_partition

                    // The retry's constraint is built from the geometry libparted gave the new
                    // object, not from the computed numbers.
                    newnew = StructCustomMarshaler<NativeLinuxPedPartition>.FromNativePtr(newPtrPedPartition);
                    ptrNativeRetryGeometry = StructCustomMarshaler<NativeLinuxPedGeometry>.FromManagedObject(newnew.PartitionGeometry);
                    if(ptrNativeRetryGeometry == IntPtr.Zero) throw new Exception("geometry error");
                    nativeConstraint = LinuxFunctions.ped_constraint_exact(ptrNativeRetryGeometry);
                    if(nativeConstraint == IntPtr.Zero) throw new Exception("could not get geometry constraint"); // native_constraint_exact

                    if(0 == LinuxFunctions.ped_disk_add_partition(_nativeDisk, newPtrPedPartition, nativeConstraint))
                        throw new DrivePackageException(DrivePackageStatus.VolumeWriteError); // ped_disk_add_partition
                    // Later steps, such as the boot flag, now act on the replacement.
                    ptrPedPartition = newPtrPedPartition;
                }

                if(bootable) {
                    // The boot flag is set on the partition that was added last, the replacement
                    // when the retry created one.
                    if(LinuxFunctions.ped_partition_is_flag_available(ptrPedPartition, PedPartitionFlag.BOOT) == 0) throw new Exception(); // ped_partition_is_flag_available
                    // Both flag calls report failure as 0 and throw a bare Exception. The flag
                    // stays in memory until commit.
                    if(LinuxFunctions.ped_partition_set_flag(ptrPedPartition, PedPartitionFlag.BOOT, 1) == 0) throw new Exception(); // ped_partition_set_flag
                }

                // For an extended partition, the job writes the table, drops the handles and
                // re-reads the disks. It then finds the first FreeSpaceExtended area on the same
                // device path and creates the requested volume there through a new manipulator
                // that commits immediately. The bootable setting is not passed on.
                if(partitionTypeToCreate == PedPartitionType.Extended) {
                    this._commitJob = delegate() {
                        LinuxFunctions.ped_disk_commit_to_dev(_nativeDisk);
                        LinuxFunctions.ped_disk_commit_to_os(_nativeDisk);

                        // Captured before Dispose sets _hdd to null.
                        IHarddisk hdd = this._hdd;
                        // Disposing frees libparted's device list, so the new manipulator below
                        // probes it afresh.
                        this.Dispose();

                        // re-discover all partitions
                        using(MxDriveBackup backup = new MxDriveBackup()) {
                            foreach(IHarddisk hdd_iter in backup.Harddisks) {
                                if(hdd_iter.DevicePath == hdd.DevicePath) {
                                    foreach(IPartition p_iter in hdd_iter.Partitions) {
                                        if(p_iter.PartitionType == PartitionType.FreeSpaceExtended) {
                                            MxDriveGeometryManipulator manipulator = new MxDriveGeometryManipulator(hdd_iter);
                                            try {
                                                // Passes the original requested size, so a
                                                // long.MaxValue request fills the whole free
                                                // extended area.
                                                manipulator.CreateNewVolume(p_iter, filesystemToUse, sizeOfNewPartition, false);
                                                manipulator.Commit();
                                            } finally {
                                                if(manipulator != null) {
                                                    manipulator.Dispose();
                                                }
                                            }
                                            // Stops after the first free extended area. If there
                                            // is none, the job ends without creating a volume
                                            // inside it.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    };
                } else {
                    // After writing, the handles are released before re-reading the table. For
                    // NTFS, the partition whose start matches the new partition's is unmounted,
                    // formatted quickly with mkntfs, and then remounted even if formatting failed.
                    this._commitJob = delegate() {
                        LinuxFunctions.ped_disk_commit_to_dev(_nativeDisk);
                        LinuxFunctions.ped_disk_commit_to_os(_nativeDisk);

                        // Captured before Dispose sets _hdd to null. The path is needed to find
                        // the disk again.
                        IHarddisk hdd = this._hdd;
                        this.Dispose();

                        if(filesystemToUse == FileSystemType.NTFS) {
                            using(MxDriveBackup backup = new MxDriveBackup()) {
                                // The table is re-read so the new partition appears in the
                                // refreshed disk list before matching.
                                backup.RefreshPartitionTable(hdd);
                                foreach(IHarddisk hdd_iter in backup.Harddisks) {
                                    if(hdd_iter.DevicePath == hdd.DevicePath) {
                                        foreach(IPartition p_iter in hdd_iter.OnlyPartitions) {
                                            // Matches on byte offset using the partitionStart
                                            // computed by the enclosing call, for example sector
                                            // 65 at 512 bytes per sector matches offset 33280.
                                            if(p_iter.StartingOffset == partitionStart * diskAreaToUse.BytesPerSector) {
                                                DiskStream.UnmountVolumeLinux(p_iter);
                                                try {
                                                    using(Process ntfsRun = new Process()) {
                                                        ntfsRun.StartInfo = new ProcessStartInfo("mkntfs", "-Q \"" + p_iter.LinkDestination + "\"");
                                                        ntfsRun.StartInfo.CreateNoWindow = true;
                                                        ntfsRun.Start();
                                                        ntfsRun.WaitForExit();
                                                        // A non-zero exit code throws FormatError with the
                                                        // command line and exit code. The finally block
                                                        // still remounts the volume.
                                                        if(ntfsRun.ExitCode != 0) throw new DrivePackageException(DrivePackageStatus.FormatError, new Exception(String.Format("cmd: {0} {1} ExitCode: {2} LastError: {3}", ntfsRun.StartInfo.FileName, ntfsRun.StartInfo.Arguments, ntfsRun.ExitCode, Marshal.GetLastWin32Error())));
                                                    }
                                                }
                                                finally {
                                                    DiskStream.MountVolumeLinux(p_iter);
                                                }
                                                // Only the first partition with that start is
                                                // formatted. Filesystems other than NTFS are not
                                                // formatted here at all.
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    };
                }
            } finally {
                // Runs on every exit path. Freeing a zero pointer does nothing, so buffers that
                // were never allocated cause no harm.
                Marshal.FreeHGlobal(ptrNativeNewGeometry);
                Marshal.FreeHGlobal(ptrNativeRetryGeometry);
            }
        }

        /// <summary>
        /// Removes a volume.
        /// </summary>
        /// <param name="volumeToRemove">The volume to remove. </param>
        public void RemoveVolume(IPartition volumeToRemove) {
            // Partitions on another disk are ignored without error, unlike CreateNewVolume, which
            // throws.
            if(!IsUnix) throw new PlatformNotSupportedException();
            if(volumeToRemove.Harddisk != _hdd) return;
            if(_nativeDisk == IntPtr.Zero) throw new DrivePackageException(DrivePackageStatus.VolumeReadError);

            // Looked up by the partition's number in the native table.
            IntPtr ptrPedPartition = LinuxFunctions.ped_disk_get_partition(_nativeDisk, volumeToRemove.PartitionNumber);

            NativeLinuxPedPartition partition = StructCustomMarshaler<NativeLinuxPedPartition>.FromNativePtr(ptrPedPartition);
            // Deletes only when the number is positive and the native partition reports the same
            // number. Otherwise nothing changes and no job is queued.
            if(volumeToRemove.PartitionNumber > 0 && partition.PartitionNumber == volumeToRemove.PartitionNumber) {
                // Unmounted before the in-memory delete.
                DiskStream.UnmountVolumeLinux(volumeToRemove);

                if(LinuxFunctions.ped_disk_delete_partition(_nativeDisk, ptrPedPartition) == 0) throw new DrivePackageException(DrivePackageStatus.VolumeWriteError);
                // This job does not call Dispose, so the instance stays usable after Commit.
                _commitJob = delegate() {
                    LinuxFunctions.ped_disk_commit_to_dev(_nativeDisk);
                    LinuxFunctions.ped_disk_commit_to_os(_nativeDisk);
                };
            }
        }

        /// <summary>
        /// Grows a volume using free space after it.
        /// </summary>
        /// <param name="target">The volume to grow.</param>
        /// <param name="newSize">The new size.</param>
        /// <remarks>Use long.MaxValue as <paramref ref="newSize"/> to use added space of the next partition.</remarks>
        public void GrowVolume(IPartition target, long newSize) {
            // On Unix the change is deferred until Commit. The Windows branch writes the new
            // layout immediately and needs no Commit.
            if(IsUnix) {
                if(target.Harddisk != _hdd) throw new DrivePackageException(DrivePackageStatus.WrongVolumeImageError);
                // Shrinking is rejected, while a newSize equal to the current length is accepted.
                if(target.PartitionLength > newSize) throw new ArgumentOutOfRangeException("newSize", newSize, string.Empty);
                if(_nativeDisk == IntPtr.Zero) throw new DrivePackageException(DrivePackageStatus.VolumeAccessError);

                // The cylinder alignment flag must be available and is switched off on the
                // in-memory disk before any geometry change. It stays off even if a later check
                // throws.
                if(LinuxFunctions.ped_disk_is_flag_available(_nativeDisk, NativeLinuxPedDisk.PedDiskFlag.PED_DISK_CYLINDER_ALIGNMENT) == 0)
                    throw new Exception("disk alignment flag not available");  // ped_disk_is_flag_available

                if(LinuxFunctions.ped_disk_set_flag(_nativeDisk, NativeLinuxPedDisk.PedDiskFlag.PED_DISK_CYLINDER_ALIGNMENT, 0) == 0)
                    throw new Exception("disk set alignment flag"); // ped_disk_set_flag

                // Partition number 0 is rejected before any lookup.
                if(target.PartitionNumber == 0) throw new Exception();

                // Freed in the finally block whenever it is non-zero.
                IntPtr nativeConstraint = IntPtr.Zero;
                IntPtr nativeFileSystem = IntPtr.Zero;
                try {
                    IntPtr nativePart = LinuxFunctions.ped_disk_get_partition(_nativeDisk, target.PartitionNumber);
                    if(nativePart == IntPtr.Zero) throw new ArgumentNullException("nativePart");
                    NativeLinuxPedPartition pedPartition = StructCustomMarshaler<NativeLinuxPedPartition>.FromNativePtr(nativePart);
                    // Guards against a partition that belongs to a different native disk.
                    if(pedPartition.NativeDisk != _nativeDisk) throw new ArgumentException("pedPartition.NativeDisk != nativeDisk", "pedPartition.NativeDisk");
                    // The grown partition keeps its current start sector, and only its length
                    // changes.
                    var newOffset = pedPartition.PartitionGeometry.Start;
                    int iOfPart = -1;

                    // The target is located by LinkDestination so that the entry right after it,
                    // which may be a free-space entry, can be examined.
                    foreach(var p in this._hdd.Partitions) {
                        if(target.LinkDestination == p.LinkDestination) {
                            iOfPart = this._hdd.Partitions.IndexOf(p);
                            break;
                        }
                    }

                    // The target must be found and must not be the last entry, otherwise there is
                    // no neighbour to grow into.
                    if(iOfPart > -1 && iOfPart < this._hdd.Partitions.Count - 1) {
                        IPartition next = this._hdd.Partitions[iOfPart + 1];
                        // A primary partition may grow only into FreeSpace, and a logical one only
                        // into FreeSpaceExtended.
                        if((target.PartitionType == PartitionType.Primary && next.PartitionType == PartitionType.FreeSpace) ||
                             (target.PartitionType == PartitionType.Logical && next.PartitionType == PartitionType.FreeSpaceExtended)) {
                            if(newSize == long.MaxValue) {
                                // For example, a 4 GiB partition followed by 1 GiB of free space
                                // grows to 5 GiB.
                                newSize = target.PartitionLength + next.PartitionLength;
                            } else {
                                // An explicit size must end no later than the end of the free
                                // area.
                                if(target.StartingOffset + newSize > next.StartingOffset + next.PartitionLength)
                                    throw new ArgumentOutOfRangeException("newSize", newSize, string.Empty);
                            }
                        } else {
                            throw new Exception("no free space after partition");
                        }
                    } else {
                        throw new Exception("invalid partition index");
                    }

                    // Converts bytes to sectors, rounding up. For example 1000000 bytes at 512
                    // bytes per sector gives 1953 sectors, and because 1953 × 512 = 999936 is
                    // short, the length becomes 1954.
                    var newLength = newSize / pedPartition.Disk.Device.LogicalSectorSize;
                    if(newLength * pedPartition.Disk.Device.LogicalSectorSize < newSize) newLength++;

                    // Only extended partitions or NTFS volumes can be grown. Anything else throws
                    // NotSupportedException before a job is queued.
                    if(pedPartition.PartitionType == PedPartitionType.Extended || target.FileSystem == FileSystemType.NTFS) {
                        var nativeNewGeometry = new NativeLinuxPedGeometry(this._nativeDevice, newOffset, newLength);
                        var ptrNativeNewGeometry = StructCustomMarshaler<NativeLinuxPedGeometry>.FromManagedObject(nativeNewGeometry);
                        nativeConstraint = LinuxFunctions.ped_constraint_exact(ptrNativeNewGeometry);
                        // The buffer is freed right after the constraint is built, since only the
                        // constraint is used from here on.
                        Marshal.FreeHGlobal(ptrNativeNewGeometry);
                        ptrNativeNewGeometry = IntPtr.Zero;

                        if(nativeConstraint == IntPtr.Zero) throw new ArgumentNullException("nativeConstraint");

                        if(nativePart == IntPtr.Zero) throw new ArgumentNullException("nativePart");
                        // Sets the new start and end under the exact constraint. A result of 0
                        // means the geometry could not be applied.
                        if(LinuxFunctions.ped_disk_set_partition_geom(this._nativeDisk, nativePart, nativeConstraint, nativeNewGeometry.Start, nativeNewGeometry.End) == 0)
                            throw new Exception("set partition geometry"); // ped_disk_set_partition_geom
                    } else {
                        throw new NotSupportedException();
                    }

                    // Writes the table, releases the handles, then for NTFS runs ntfsresize on the
                    // target's device path. A non-zero exit code throws VolumeWriteError.
                    this._commitJob = delegate() {
                        LinuxFunctions.ped_disk_commit_to_dev(_nativeDisk);
                        LinuxFunctions.ped_disk_commit_to_os(_nativeDisk);

                        this.Dispose();

                        if(target.FileSystem == FileSystemType.NTFS) {
                            using(Process ntfsRun = new Process()) {
                                ntfsRun.StartInfo = new ProcessStartInfo("ntfsresize", "-bf \"" + target.LinkDestination + "\"");
                                ntfsRun.StartInfo.CreateNoWindow = true;
                                ntfsRun.Start();
                                ntfsRun.WaitForExit();
                                if(ntfsRun.ExitCode != 0) throw new DrivePackageException(DrivePackageStatus.VolumeWriteError, new Exception(String.Format("cmd: {0} {1} ExitCode: {2} LastError: {3}", ntfsRun.StartInfo.FileName, ntfsRun.StartInfo.Arguments, ntfsRun.ExitCode, Marshal.GetLastWin32Error())));
                            }
                        }
                    };
                } finally {
                    // The constraint is destroyed whether the geometry change succeeded or failed.
                    // The queued job does not use it.
                    if(nativeConstraint != IntPtr.Zero) {
                        LinuxFunctions.ped_constraint_destroy(nativeConstraint);
                        nativeConstraint = IntPtr.Zero;
                    }
                    if(nativeFileSystem != IntPtr.Zero) {
                        LinuxFunctions.ped_file_system_close(nativeFileSystem);
                        nativeFileSystem = IntPtr.Zero;
                    }
                }
            } else {
                // Opens the target's LinkDestination for read and write, reads the drive layout,
                // and changes the matching entry's length. It then writes the layout back and asks
                // the system to refresh the disk properties.
                IntPtr vdHandle = IntPtr.Zero;
                IntPtr layout = IntPtr.Zero;
                try {
                    var attrib = new NativeObjectAttributes(target.LinkDestination, NativeObjectFlags.OBJ_CASE_INSENSITIVE | NativeObjectFlags.OBJ_KERNEL_HANDLE, IntPtr.Zero);
                    var osHandle = default(NativeIoStatusBlock);
                    long size = 0;
                    var result = WindowsFunctions.NtCreateFile(out vdHandle
                        , NativeFileAccess.GENERIC_READ | NativeFileAccess.GENERIC_WRITE | NativeFileAccess.SYNCHRONIZE// generic read and write and should wait (not need async!)
                        , ref attrib// attributes
                        , out osHandle, ref size // allocation size
                        , NativeFileAttributes.FILE_ATTRIBUTE_NORMAL // normal file
                        , NativeFileShareMode.FILE_SHARE_READ | NativeFileShareMode.FILE_SHARE_WRITE // shared
                        , NativeNtCreateFileDisposition.FILE_OPEN // must exist
                        , NativeNtCreateOptions.FILE_SEQUENTIAL_ONLY | NativeNtCreateOptions.FILE_SYNCHRONOUS_IO_NONALERT // sequential and sync
                        , IntPtr.Zero // ea
                        , 0 // ealength
                    );
                    // Fails with VolumeAccessError if either the handle is invalid or the returned
                    // status is an error.
                    if(!WindowsFunctions.IsValidHandle(vdHandle) || NtStatus.IsError(result)) throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));

                    const int NUM_PARTITION_RECORDS = 50;

                    uint retSize = 0;

                    // The buffer holds the layout header plus room for NUM_PARTITION_RECORDS
                    // partition entries.
                    int layoutSize = Marshal.SizeOf(typeof(NativeDriveLayoutInformation)) + (NUM_PARTITION_RECORDS) * Marshal.SizeOf(typeof(NativePartitionInformation));
                    layout = Marshal.AllocHGlobal(layoutSize);

                    if(!WindowsFunctions.DeviceIoControl(vdHandle, (uint)NativeIoControlCode.IOCTL_DISK_GET_DRIVE_LAYOUT, IntPtr.Zero, 0, layout, (uint)layoutSize, ref retSize, IntPtr.Zero)) {
                        throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                    }

                    // The layout is parsed into a managed object, and the raw buffer is released
                    // straight away.
                    NativeDriveLayoutInformationEx layoutRetrieved = new NativeDriveLayoutInformationEx(layout);

                    Marshal.FreeHGlobal(layout);
                    layout = IntPtr.Zero;

                    foreach(NativePartitionInformation p in layoutRetrieved.PartitionEntries) {
                        // Matches on the partition number, a non-zero type and a recognized
                        // partition.
                        if((long)p._PartitionNumber == target.PartitionNumber && p._PartitionType != 0 && p._RecognizedPartition) {
                            NativePartitionInformation newPartition = p;
                            newPartition._HiddenSectors = 63;
                            // A negative current length counts as 0. The length is replaced only
                            // when it is at most newSize, for example 4 GiB becomes 5 GiB when
                            // newSize is 5 GiB.
                            long newSizer = newPartition._PartitionLength > 0 ? newPartition._PartitionLength : 0;
                            if(newSizer <= newSize) newPartition._PartitionLength = newSize;
                            // Marks the entry so the set-layout call writes it out.
                            newPartition._RewritePartition = true;

                            layoutRetrieved.Modify(layoutRetrieved.PartitionEntries.IndexOf(p), newPartition);

                            // The modified layout is serialized into a new unmanaged buffer, which
                            // is freed right after the set call.
                            layout = layoutRetrieved.ToNativeDriveLayoutInformation();

                            if(!WindowsFunctions.DeviceIoControl(vdHandle, (uint)NativeIoControlCode.IOCTL_DISK_SET_DRIVE_LAYOUT_EX, layout, (uint)layoutRetrieved.NativeSize(), IntPtr.Zero, 0, ref retSize, IntPtr.Zero)) {
                                throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                            }

                            Marshal.FreeHGlobal(layout);
                            layout = IntPtr.Zero;
                            // Only the first matching entry is changed.
                            break;
                        }
                    }
                    // Runs whether or not an entry matched, so the system refreshes the disk
                    // properties in either case.
                    if(!WindowsFunctions.DeviceIoControl(vdHandle, (uint)NativeIoControlCode.IOCTL_DISK_UPDATE_PROPERTIES, IntPtr.Zero, 0, IntPtr.Zero, 0, ref retSize, IntPtr.Zero)) {
                        throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                    }

                } finally {
                    // Releases a buffer left allocated by an exception and closes the handle if it
                    // is valid.
                    if(layout != IntPtr.Zero) {
                        Marshal.FreeHGlobal(layout);
                        layout = IntPtr.Zero;
                    }
                    if(WindowsFunctions.IsValidHandle(vdHandle)) {
                        WindowsFunctions.CloseHandle(vdHandle);
                        vdHandle = IntPtr.Zero;
                    }
                }
            }
        }
    }
}
