/*
 * Enumerates hard disks and their partitions on Linux, through libparted and the mount command,
 * and on Windows, through the NT object manager and the volume APIs. It also restores, verifies
 * and mirrors volume images. Restoring and testing parse the same layout: a fixed image header, an
 * optional volume bitmap (inline, or in a separate file ending in ".b"), a raw volume heading,
 * then a zlib-compressed stream that NativeStream reads against the bitmap. An image can span
 * several files, with each further file obtained through a callback. The Harddisks property
 * rebuilds the whole disk list on every read, so restore, mirror and partition-table refresh
 * re-enumerate disks after changing them. On Linux, partition device links can lag behind a table
 * change, so several methods poll with short sleeps for about five seconds.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
#region zlib
using System.Compressing.ZLib;
using SystemApiWrapper;
#endregion
namespace MxDrivePackage
{
	/// <summary>
	/// Keeps no state between calls apart from the last disk list, so several methods create a
	/// short-lived instance just to get a fresh enumeration.
	/// </summary>
	public class MxDriveBackup: IDisposable
	{
        #region Listing Harddisks
        public void Dispose()
        {

        }

        /// <summary>
        /// Holds the list built by the latest read of Harddisks; every read overwrites it.
        /// </summary>
        private ReadOnlyCollection<IHarddisk> _harddisks;
        /// <summary>
        /// Each read is a full, possibly slow hardware scan, so callers that iterate or index
        /// repeatedly should keep the returned collection.
        /// </summary>
        public ReadOnlyCollection<IHarddisk> Harddisks
        {
            get
            {
                // Unix uses the libparted enumeration; every other platform uses the Windows
                // native enumeration.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    _harddisks = RefreshDriveListLinux();
                else
                    _harddisks = RefreshDriveListWindows();
                return _harddisks;
            }
        }
        /// <summary>
        /// Looks up a disk by an exact, case-sensitive DevicePath, such as "/dev/sdb" on Linux or
        /// "\Device\Harddisk1" on Windows; each lookup triggers a full rescan.
        /// </summary>
        public IHarddisk this[string DevicePath]
        {
            get
            {
                // foreach reads Harddisks once, so the whole loop works on a single scan; a
                // missing path ends in DriveNotFoundException.
                foreach (IHarddisk hdd in this.Harddisks)
                    if (hdd.DevicePath == DevicePath)
                        return hdd;
                throw new DriveNotFoundException();
            }
        }
        #endregion
        #region RestoreImage
        /// <summary>
        /// Returns the path of the next image file when the current part's bitmap shows that the
        /// volume continues in a later part.
        /// </summary>
        public delegate string NextImagePartHandler();
        /// <summary>
        /// Restores an image, possibly split across files, onto targetVolume. All parts are written
        /// through one DiskStream, the image's file system type is recorded, the volume is
        /// remounted, and collected write errors are thrown last. Any exception, including size and
        /// header errors, leaves the method wrapped in a DrivePackageException with ImageDataError.
        /// </summary>
        public void WriteToVolume(string filename, IPartition targetVolume, NextImagePartHandler nextImage, Action<double> percentageProgress)
        {
            // The mount point is captured before targetVolume may be replaced by a newly created
            // partition, so the remount reuses the original mount point; an empty value lets
            // ReMount choose its own.
            var MountPointName = targetVolume != null ? targetVolume.MountPoint : string.Empty;
            try
            {
                // Write errors from all parts are gathered here instead of stopping the copy, and
                // are thrown only after the remount has succeeded.
                var writeExceptions = new List<Exception>();
                var currentImage = filename;

                //read image header
                //perform buffered binary write
                var BufferSize = 1024 * 1024 * 10;
                // FinalVolumeSize of the previous part; zero means no part has been read yet.
                ulong lastImageTotalClusters = 0;

                if(Environment.OSVersion.Platform== PlatformID.Unix)
                {
                    // On Linux the target may be unpartitioned space. A partition is then created
                    // from the image header, and targetVolume stays null until the new partition
                    // is found in a fresh disk list.
                    if(targetVolume.PartitionType == PartitionType.DiskUninitialized 
                        || targetVolume.PartitionType == PartitionType.FreeSpace
                        || targetVolume.PartitionType == PartitionType.FreeSpaceExtended
                        )
                    {
                        var CreateOnDevice = targetVolume;
                        targetVolume = null;

                        // Only the fixed header is needed here, for the file system type and the
                        // final size of the new partition.
                        ImageHeaderV3 header = ReadImageHeader(filename);
                        // The manipulator works on the whole disk that contains the free region.
                        using(var disk = new MxDriveGeometryManipulator(CreateOnDevice.Harddisk))
                        {
                            // The new partition is sized to FinalVolumeSize plus 128 sectors, with
                            // sector size ClusterSize / SectorsPerCluster; for example, 4096-byte
                            // clusters of 8 sectors add 128 × 512 = 65536 bytes. A new partition
                            // table is requested only when the disk had none.
                            disk.CreateNewVolume(CreateOnDevice, header.FileSystem, (long)(header.FinalVolumeSize + 128 *header.ClusterSize / header.SectorsPerCluster),
                                CreateOnDevice.PartitionType == PartitionType.DiskUninitialized );
                            // The changes reach the disk on Commit, which must happen before the
                            // disk list is read again below.
                            disk.Commit();
                        }

                        bool found = false;
                        // Picks the first primary or logical partition on the same device that was
                        // not in the disk's earlier partition list, as judged by the partition
                        // type's equality, and takes it to be the partition just created.
                        foreach (var d in Harddisks)
                        {
                            if (found)
                                break;
                            if(d.DevicePath == CreateOnDevice.Harddisk.DevicePath)
                            {
                                foreach (var p in d.OnlyPartitions)
                                {
                                    if (!CreateOnDevice.Harddisk.OnlyPartitions.Contains(p))
                                        if (p.PartitionType == PartitionType.Logical || p.PartitionType == PartitionType.Primary)
                                        {
                                            found = true;
                                            targetVolume = p;
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }

                //write start

                using (DiskStream target = new DiskStream(targetVolume, NativeFileAccess.GenericRead | NativeFileAccess.GenericWrite | NativeFileAccess.Synchronize, BufferSize))
                {
                    //loop for multiple forced partitions
                    while (true)
                    {
                        //check resources
                        byte[] volumebitmap;
                        // Each pass handles one image file and reads its header and bitmap. The
                        // pass fails if the image's final volume size exceeds the target's length.
                        ImageHeaderV3 header;

                        //read image info
                        ReadImageHeader(currentImage, out header, out volumebitmap, true);

                        //check volume size
                        if (header.FinalVolumeSize > (ulong)target.Length)
                            throw new DrivePackageException(DrivePackageStatus.VolumeTooSmallError);

                        //check final volume size
                        if (lastImageTotalClusters != header.FinalVolumeSize && lastImageTotalClusters != 0)
                            Trace.WriteLine("???");

                        lastImageTotalClusters = header.FinalVolumeSize;

                        //decompressing
                        MxVolumeBitmapHandler Fat = new MxVolumeBitmapHandler(volumebitmap, (int)header.ClusterSize);

                        //open stream
                        using (FileStream readfile = new FileStream(currentImage, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            //calc header end
                            if (header.SectorsPerCluster == 0)
                                throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("SectorsPerCluster is zero"));
                            // The sector size is derived from the header; for example, ClusterSize
                            // 4096 with 8 SectorsPerCluster gives 512. The zero check above keeps
                            // this division from faulting.
                            var SectorSize = (ulong)header.ClusterSize/ (ulong)header.SectorsPerCluster;
                            // After the fixed header come the inline bitmap (if any), then
                            // ImageHeadingSectors raw sectors of volume heading, then the
                            // compressed data. A bitmap read from the ".b" file sets
                            // SeperateIndexTableAndVolumeBitmap, so no bitmap bytes are skipped.
                            var startOfheader = (ulong)header.HeaderSize;
                            if (!header.SeperateIndexTableAndVolumeBitmap)
                                startOfheader += header.VolumeBitmapBytes;
                            // The heading sector count is compared with file length divided by
                            // sector size before any multiplication, so the product cannot
                            // overflow; for example, a 1 MiB file with 512-byte sectors allows at
                            // most 2048 heading sectors.
                            if (startOfheader > (ulong)readfile.Length
                                || (ulong)header.ImageHeadingSectors > (ulong)readfile.Length / Math.Max(SectorSize, 1UL))
                                throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("image heading exceeds image file"));
                            // For example, a header of HeaderSize bytes, a 1000-byte inline bitmap
                            // and 16 heading sectors of 512 bytes put the compressed data at
                            // HeaderSize + 1000 + 8192.
                            var headerend = startOfheader + (ulong)(header.ImageHeadingSectors * (long)SectorSize);
                            // The heading is read with one int-sized Read, so its length must fit
                            // in an int and must end inside the file.
                            if (headerend - startOfheader > int.MaxValue || headerend > (ulong)readfile.Length)
                                throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("image heading exceeds image file"));

                            //read volume heading
                            byte[] vheading = new byte[0];
                            if (header.ImageHeadingSectors > 0)
                            {
                                // The uncompressed heading is written unchanged to the target
                                // before the part's decompressed data.
                                vheading = new byte[header.ImageHeadingSectors * (long)SectorSize];
                                readfile.Seek((long)startOfheader, SeekOrigin.Begin);
                                readfile.Read(vheading, 0, (int)header.ImageHeadingSectors * (int)SectorSize);
                            }

                            //calculate key locations before decompress
                            readfile.Seek((long)headerend, SeekOrigin.Begin);

                            // The Seek above must come first, so that the compressed data is read
                            // starting at headerend.
                            using (ZipStream readzip = new ZipStream(readfile, ZLibMode.Decompress))
                            {
                                if (header.ImageHeadingSectors > 0)
                                    target.Write(vheading, 0, (int)header.ImageHeadingSectors * (int)SectorSize);

                                //write data
                                List<Exception> writeErrors = null;
                                // NativeStream reads the decompressed data together with the
                                // cluster bitmap. long.MaxValue sets no length limit, so copying
                                // runs until the stream ends, and write failures come back through
                                // writeErrors.
                                target.CopyFromNativeStream(new NativeStream(readzip, Fat), long.MaxValue, percentageProgress, out writeErrors);

                                // writeErrors can remain null when nothing failed.
                                if (writeErrors != null)
                                {
                                    foreach (var ex in writeErrors)
                                        writeExceptions.Add(ex);
                                }
                            }
                        }

                        //check if last bitmap sector is filled
                        if (!Fat.IsClusterFree(header.ClustersInVolumeBitmap - 1))
                            break;
                        else if (nextImage != null)
                            currentImage = nextImage();
                        else
                            throw new ArgumentNullException("nextImage");
                    }
                }

                //remount and refresh
                var FireSystem = ReadImageHeader(filename).FileSystem;

                //check if target volume has no file system
                if (targetVolume.FileSystem != FireSystem)
                {
                    // FileSystem is assigned only on a concrete Partition, so the in-memory target
                    // reports the restored file system type afterwards.
                    if (targetVolume is Partition)
                    {
                        var ptar = targetVolume as Partition;
                        if (ptar.FileSystem != FireSystem)
                            ptar.FileSystem = FireSystem;
                    }
                }

                // Remounting is retried for up to 5 seconds with 1 ms pauses, because the device
                // may still be busy right after writing; the last failure is rethrown only if no
                // attempt succeeds.
                Exception lastMountException = null;
                var start = DateTime.Now;
                while (DateTime.Now < start + TimeSpan.FromSeconds(5))
                {
                    //try to remount
                    try
                    {
                        if(string.IsNullOrEmpty( MountPointName))
                            targetVolume.ReMount();
                        else
                            targetVolume.ReMount(MountPointName);
                        // Clearing the error on success keeps an earlier failed attempt from being
                        // rethrown.
                        lastMountException = null;
                        break;
                    }
                    catch (Exception ex)
                    {
                        lastMountException = ex;
                        Thread.Sleep(1);
                    }
                }

                if (lastMountException != null)
                    throw lastMountException;

                // Write errors are raised together as one ExceptionList, and only after a
                // successful remount.
                if (writeExceptions != null && writeExceptions.Count > 0)
                    throw new ExceptionList(writeExceptions);
            }
            catch (Exception ex)
            {
                // Every failure, including VolumeTooSmallError and header errors, is reported
                // under ImageDataError, with the original exception as the inner exception.
                throw new DrivePackageException(DrivePackageStatus.ImageDataError, ex);
            }
        }
        
        /// <summary>
        /// Writes a raw boot-record file to the start of a disk that lists no volumes. The file
        /// must be a whole number of 512-byte sectors, from 1 to 33 sectors (512 to 16896 bytes);
        /// for example, 1024 bytes passes and 1000 bytes fails.
        /// </summary>
        public void WriteMbrToHarddisk(string filename, IHarddisk harddisk)
        {
            // Any listed volume on the disk stops the write before the file is opened.
            if (harddisk.OnlyVolumes.Count != 0)
                throw new DrivePackageException(DrivePackageStatus.VolumeWriteError);

            var BufferSize = 1024 * 1024 * 10;
            // FileShare.None keeps other openers from writing the file while it is copied.
            using (FileStream readfile = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                if (readfile.Length < 512 || readfile.Length % 512 != 0 || readfile.Length > 16896)
                    throw new DrivePackageException(DrivePackageStatus.FormatError);

                // The target is Partitions[0]. In the Linux listing this is the whole-disk entry
                // at offset 0, so the data lands on the first sectors of the device.
                using (DiskStream write = new DiskStream(harddisk.Partitions[0],
                    NativeFileAccess.GenericRead | NativeFileAccess.GenericWrite | NativeFileAccess.Synchronize,
                    BufferSize))
                {
                    // The whole file goes into one buffer of at most 16896 bytes.
                    byte[] buffer = new byte[readfile.Length];
                    // A short read fails before anything is written, so a partial record never
                    // reaches the disk.
                    if (readfile.Read(buffer, 0, buffer.Length) != buffer.Length)
                        throw new DrivePackageException(DrivePackageStatus.FileReadError);
                    write.Write(buffer, 0, buffer.Length);
                }

            }
        }
        /// <summary>
        /// Verifies an image, possibly split across files, by decompressing every part the same way
        /// WriteToVolume does but discarding the data. Header and bounds errors throw at once;
        /// per-chunk read errors from all parts are thrown together after the final part.
        /// </summary>
        public void TestImageExtraction(string filename, NextImagePartHandler nextImage, Action<double> percentageProgress)
        {
            var currentImage = filename;
            // Set once a part's bitmap marks its last cluster as used, which identifies the final
            // part.
            bool LastSector = false;
            List<Exception> errors = new List<Exception>();
            while (!LastSector)
            {
                //check resources
                ImageHeaderV3 header;
                byte[] volumebitmap;
                byte[] volumeHeading = new byte[0];

                //read image info
                ReadImageHeader(currentImage, out header, out volumebitmap, true);

                //decompressing
                using (FileStream readfile = new FileStream(currentImage, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Chunk size for each ReadIntoBuffer call, 2 MiB.
                    int BufferSize = 1024 * 1024 * 2;

                    //calc header end
                    if (header.SectorsPerCluster == 0)
                        throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("SectorsPerCluster is zero"));
                    // The header-end derivation and bounds checks match those in WriteToVolume,
                    // and both must follow the same image layout.
                    var SectorSize = (ulong)header.ClusterSize / (ulong)header.SectorsPerCluster;
                    var startOfheader = (ulong)header.HeaderSize;
                    if (!header.SeperateIndexTableAndVolumeBitmap)
                        startOfheader += header.VolumeBitmapBytes;
                    if (startOfheader > (ulong)readfile.Length
                        || (ulong)header.ImageHeadingSectors > (ulong)readfile.Length / Math.Max(SectorSize, 1UL))
                        throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("image heading exceeds image file"));
                    var headerend = startOfheader + (ulong)(header.ImageHeadingSectors * (long)SectorSize);
                    if (headerend - startOfheader > int.MaxValue || headerend > (ulong)readfile.Length)
                        throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("image heading exceeds image file"));

                    //read volume heading
                    if (header.ImageHeadingSectors > 0)
                    {
                        volumeHeading = new byte[header.ImageHeadingSectors * (long)SectorSize];
                        readfile.Seek((long)startOfheader, SeekOrigin.Begin);
                        readfile.Read(volumeHeading, 0, (int)header.ImageHeadingSectors * (int)SectorSize);
                    }

                    //calculate key locations before decompress
                    readfile.Seek((long)headerend, SeekOrigin.Begin);

                    using (ZipStream readzip = new ZipStream(readfile, ZLibMode.Decompress))
                    {
                        // NativeStream reads the decompressed data against the cluster bitmap;
                        // nothing is written to any disk.
                        MxVolumeBitmapHandler Fat = new MxVolumeBitmapHandler(volumebitmap, (int)header.ClusterSize);
                        //write destination
                        NativeStream dest = new NativeStream(readzip, Fat);

                        long totalread = 0;
                        // The loop below ends only when a call returns zero bytes and a zero total
                        // at the same time.
                        int bytesread = 0;

                        //read data
                        do
                        {
                            byte[] data = null;
                            Exception error = null;
                            // Each call yields up to BufferSize bytes, the running total and an
                            // error for that chunk; a chunk error does not stop the loop.
                            bytesread = dest.ReadIntoBuffer(out data, BufferSize, out totalread, out error);


                            if (error != null)
                                errors.Add(error);

                            // Progress is the compressed file position over the file length,
                            // restarting from 0 for each part; for example, 30 MB read of a 120 MB
                            // part reports 25.
                            if (percentageProgress != null)
                                percentageProgress(100.0 * readfile.Position / readfile.Length);

                        } while (bytesread != 0 || totalread != 0);

                        //check what to do next
                        if (!Fat.IsClusterFree(header.ClustersInVolumeBitmap - 1))
                        {
                            // Errors are raised after the final part, with those of the earlier
                            // parts.
                            if (errors != null && errors.Count > 0)
                                throw new DrivePackageException(DrivePackageStatus.ImageDataError, new ExceptionList(errors));
                            LastSector = true;
                        }
                        else if (nextImage != null)
                            currentImage = nextImage();
                        else
                            throw new ArgumentNullException("nextImage");
                    }
                }
            }
        }

        #endregion
        #region MirrorVolume
        /// <summary>
        /// Copies a source volume onto a target volume, then waits until the target disk's
        /// refreshed partition links are usable. With length == long.MaxValue the whole source is
        /// copied, and the target only needs to be at least as large; any other length requires
        /// both volumes to hold that many bytes.
        /// </summary>
        public void MirrorVolume(IPartition targetVolume, IPartition sourceVolume, Int64 length, Action<double> progressPercentage)
        {
            //do mirror
            using (DiskStream source = new DiskStream(sourceVolume,
                NativeFileAccess.GenericRead | NativeFileAccess.Synchronize, 0))
            using (DiskStream target = new DiskStream(targetVolume,
                NativeFileAccess.GenericRead | NativeFileAccess.GenericWrite | NativeFileAccess.Synchronize, 0))
            {
                if (length != long.MaxValue)
                {
                    if (target.Length < length)
                        throw new DrivePackageException(DrivePackageStatus.VolumeTooSmallError);
                    if (source.Length < length)
                        throw new DrivePackageException(DrivePackageStatus.VolumeTooSmallError);

                } else if (target.Length < source.Length)
                    throw new DrivePackageException(DrivePackageStatus.VolumeTooSmallError);

                // Copy errors are thrown as an ExceptionList before the partition refresh is
                // attempted.
                List<Exception> errors = null;
                target.CopyFromNativeStream(new NativeStream(source), length, progressPercentage, out errors);

                if (errors != null && errors.Count > 0)
                    throw new ExceptionList(errors);
            }

            //mount new target
            var list = new List<Exception>();
                // After mirroring, the partition table is reread until the device links of the
                // target disk's partitions are there (named like the source volume's), or until
                // 5 seconds have passed.
                var sw = Stopwatch.StartNew();
                // Each failed attempt is kept in list; after 5 seconds all of them are thrown
                // inside one DrivePackageException. No pause is taken between attempts other than
                // inside RefreshPartitionTable.
                bool retry = true;
                while (retry)
                {
                    try
                    {
                        // Makes the OS reread the target disk's table and waits in its own retry
                        // loop; a failure there also counts as a failed attempt here.
                        RefreshPartitionTable(targetVolume.Harddisk);

                        // A separate instance gives a disk list taken after the reread.
                        using (var md = new MxDriveBackup())
                        {
                            foreach (var disk in md.Harddisks)
                            {
                                if (disk.DevicePath == targetVolume.Harddisk.DevicePath)
                                {
                                    for (int i = 0; i < disk.OnlyPartitions.Count; i++)
                                    {
                                        // A link passes when it ends in its partition number, such
                                        // as /dev/sdc2 for partition 2. A destination link that
                                        // fell back to the bare disk path fails this test whenever
                                        // the source link passes, which forces another attempt.
                                        var srcpartition = sourceVolume;
                                        var srclink = srcpartition.LinkName;
                                        var dstpartition = disk.OnlyPartitions[i];
                                        var dstlink = dstpartition.LinkName;

                                        //check if device maps matches
                                        if (srclink.EndsWith(srcpartition.PartitionNumber.ToString()))
                                            if (!dstlink.EndsWith(dstpartition.PartitionNumber.ToString()))
                                                throw new Exception(String.Format("source: {0}; destination: {1}", srclink, dstlink));
                                    }

                                    // Stops once the target disk has been found and all of its
                                    // partitions have passed.
                                    retry = false;
                                    break;
                                }

                            }
                        }
                        // A target disk that is missing from the list also counts as a failed
                        // attempt.
                        if (retry)
                            throw new DriveNotFoundException(targetVolume.Harddisk.DevicePath);
                    }
                    catch (Exception ex)
                    {
                        list.Add(ex);
                        if (sw.Elapsed > TimeSpan.FromSeconds(5))
                            throw new DrivePackageException(DrivePackageStatus.RefreshPartitionTable, new ExceptionList(list));
                    }
                }

        }
        #endregion

        /// <summary>
        /// Returns only the fixed header of an image file; no bitmap is loaded, and no ".b" file is
        /// opened.
        /// </summary>
        public ImageHeaderV3 ReadImageHeader(string imagefilename)
        {
            ImageHeaderV3 header = new ImageHeaderV3();
            byte[] volumeBitmap = null;
            this.ReadImageHeader(imagefilename, out header, out volumeBitmap, false);
            return header;
        }

        #region RefreshDriveListLinux
        /// <summary>
        /// Used by Harddisks, so every read discards libparted's current device state and probes
        /// again.
        /// </summary>
        private ReadOnlyCollection<IHarddisk> RefreshDriveListLinux()
        {
            return RefreshDriveListLinux(true);
        }
        /// <summary>
        /// Builds one Harddisk for each writable libparted device: first a whole-disk entry, then
        /// one entry for each primary, logical, extended or free-space region in its table.
        /// InvalidateRecentChanges makes libparted probe all devices again instead of reusing its
        /// current device list.
        /// </summary>
        internal ReadOnlyCollection<IHarddisk> RefreshDriveListLinux(bool InvalidateRecentChanges)
        {
            List<IHarddisk> HDDs = new List<IHarddisk>();
            if (InvalidateRecentChanges)
            {
                // ped_exception_fetch_all makes libparted hold exceptions for this code instead of
                // passing them to a handler; ped_exception_leave_all at the end undoes this.
                LinuxFunctions.ped_exception_fetch_all();
                LinuxFunctions.ped_device_probe_all();
            }

            // Passing IntPtr.Zero returns the first device; passing the previous pointer walks the
            // list until zero is returned.
            var intPtrdevice = LinuxFunctions.ped_device_get_next(IntPtr.Zero);
            for (; intPtrdevice != IntPtr.Zero; intPtrdevice = LinuxFunctions.ped_device_get_next(intPtrdevice))
            {
                var device = StructCustomMarshaler<NativeLinuxPedDevice>.FromNativePtr(intPtrdevice);
                // Read-only devices are left out of the list entirely.
                if (device.ReadyOnly)
                    continue;

                Harddisk hdd = new Harddisk();
                // The size is LengthInSectors × LogicalSectorSize; for example, 2048000 sectors of
                // 512 bytes give 1048576000 bytes.
                var geometry = new NativeLinuxDiskGeometry(MediaType.FixedMedia,
                    (long)device.HW_Geometry.cylinders, (uint)device.HW_Geometry.heads, (uint)device.HW_Geometry.sectors, (uint)device.LogicalSectorSize, device.LengthInSectors * device.LogicalSectorSize);

                // The geometry object must keep exactly that size; a mismatch aborts the whole
                // listing, with the raw values in the message.
                if (geometry.Size != device.LengthInSectors * device.LogicalSectorSize)
                    throw new Exception(string.Format("LengthInSectors={0}; LogicalSectorSize={1}; cylinders={2}; HWsectors={3}; heads={4} tracksPerCylinder={5}",
                        device.LengthInSectors, device.LogicalSectorSize,
                        device.HW_Geometry.cylinders, device.HW_Geometry.sectors, device.HW_Geometry.heads, geometry.TracksPerCylinder));
                hdd.internalDiskGeometry = geometry;
                hdd.DevicePath = device.Path;
                // A zero result means no readable partition table. The whole-disk entry is then
                // DiskUninitialized, and the partition walk is skipped.
                IntPtr intPtrdisk = LinuxFunctions.ped_disk_new(intPtrdevice);
                // The first entry of every disk stands for the whole device: partition number 0,
                // offset 0, RAW file system, one sector per cluster, and a link name equal to the
                // device path.
                Partition partition = new Partition(hdd, intPtrdisk != IntPtr.Zero ? PartitionType.Primary : PartitionType.DiskUninitialized);
                partition.FreeClusters = 0;
                partition.TotalClusters = device.LengthInSectors;
                partition.BytesPerSector = (uint)device.LogicalSectorSize;
                partition.SectorsPerCluster = (uint)1;
                partition.FileSystem = FileSystemType.RAW;
                partition.LinkName = device.Path;
                partition.LinkDestination = device.Path;
                partition.VolumeLabel = device.Model;
                partition.HiddenSectors = 0;
                partition.PartitionLength = partition.TotalClusters * partition.BytesPerSector;
                partition.PartitionNumber =0;
                partition.RecognizedPartition = true;
                partition.StartingOffset =0;
                partition.TotalClusters = device.LengthInSectors;
                // One bitmap bit per sector, rounded up: 1000 sectors need 125 bytes, and 1001
                // sectors need 126.
                partition.BitmapSizeBytes = Convert.ToInt64(Math.Ceiling(Convert.ToDouble(partition.TotalClusters) / Convert.ToDouble(8)));
                partition.HiddenSectors = 0;

                // GetMountPointFromDevice can return a guessed /mnt path, so a mount point is kept
                // only when DriveInfo lists a drive rooted at exactly that path.
                var partitionMountPoint = intPtrdisk!= IntPtr.Zero ? GetMountPointFromDevice(device.Path) : string.Empty;
                if (!string.IsNullOrEmpty(partitionMountPoint))
                {
                    var drives = System.IO.DriveInfo.GetDrives();
                    if(drives!=null)
                        foreach (var d in drives)
                            if(d.RootDirectory.ToString()==partitionMountPoint)
                            {
                                partition.MountPoint = partitionMountPoint;
                                break;
                            }
                }

                // These are the values for a disk without a readable table; they are overwritten
                // from libparted below when a table exists.
                hdd.PhysicalDeviceIndex = 0;
                hdd.MaxPrimaryPartitionsReached = false;
                hdd.ExtendedPartitionsAllowed = true;

                hdd.internalPartitions.Add(partition);
                if (intPtrdisk != IntPtr.Zero)
                {
                    // For example, a table allowing 4 primaries with 3 in use gives
                    // PrimaryPartitionsLeft 1 and MaxPrimaryPartitionsReached false; extended
                    // partitions are allowed only when the maximum is exactly 4.
                    hdd.MaxPrimaryPartitionsReached = LinuxFunctions.ped_disk_get_max_primary_partition_count(intPtrdisk) == LinuxFunctions.ped_disk_get_primary_partition_count(intPtrdisk);
                    hdd.ExtendedPartitionsAllowed = LinuxFunctions.ped_disk_get_max_primary_partition_count(intPtrdisk) == 4;
                    hdd.PrimaryPartitionsLeft = LinuxFunctions.ped_disk_get_max_primary_partition_count(intPtrdisk) - LinuxFunctions.ped_disk_get_primary_partition_count(intPtrdisk);


                    // The walk visits every region of the table. Number 0 is skipped, while other
                    // numbers below 1 are kept but get no link name or mount point.
                    var intPtrpartition = LinuxFunctions.ped_disk_next_partition(intPtrdisk, IntPtr.Zero);
                    for (; intPtrpartition != IntPtr.Zero; intPtrpartition = LinuxFunctions.ped_disk_next_partition(intPtrdisk, intPtrpartition))
                    {
                        var nativepartition = StructCustomMarshaler<NativeLinuxPedPartition>.FromNativePtr(intPtrpartition);
                        if (nativepartition.PartitionNumber == 0)
                            continue;

                        var type = PartitionType.Primary;
                        // Type flags must match exactly. Free space inside an extended partition
                        // carries both FREESPACE and LOGICAL, and any other combination falls to
                        // default and is left out.
                        switch (nativepartition.PartitionType)
                        {
                            case PedPartitionType.PED_PARTITION_FREESPACE | PedPartitionType.PED_PARTITION_LOGICAL:
                                type = PartitionType.FreeSpaceExtended;
                                break;
                            case PedPartitionType.PED_PARTITION_EXTENDED:
                                type = PartitionType.Extended;
                                break;
                            case PedPartitionType.PED_PARTITION_FREESPACE:
                                type = PartitionType.FreeSpace;
                                break;
                            case PedPartitionType.PED_PARTITION_LOGICAL:
                                type = PartitionType.Logical;
                                break;
                            case PedPartitionType.PED_PARTITION_NORMAL:
                                type = PartitionType.Primary;
                                break;
                            default:
                                continue;
                        }

                        Partition volume = new Partition(hdd, type);
                        if (nativepartition.PartitionNumber > 0)
                        {
                            var lnk = partition.LinkName + (char.IsDigit(partition.LinkName[partition.LinkName.Length - 1]) ? "p" : "") + nativepartition.PartitionNumber.ToString();
                            // A partition device node is expected at disk path + number, e.g.
                            // /dev/sdb + 2, with a "p" between when the disk path ends in a digit,
                            // e.g. /dev/loop0p2. If that node does not exist yet, the disk path is used
                            // instead, which RefreshPartitionTable treats as "busy".
                            if (!File.Exists(lnk))
                                lnk = partition.LinkName;

                            volume.LinkName = lnk;
                            volume.LinkDestination = volume.LinkName;

                            // Extended partitions are not looked up in the mount table.
                            if (volume.PartitionType != PartitionType.Extended)
                            {
                                var volumeMountPoint = intPtrdisk != IntPtr.Zero ? GetMountPointFromDevice(lnk) : string.Empty;
                                if (!string.IsNullOrEmpty(volumeMountPoint))
                                {
                                    var drives = System.IO.DriveInfo.GetDrives();
                                    if (drives != null)
                                        foreach (var d in drives)
                                            if (d.RootDirectory.ToString() == volumeMountPoint)
                                            {
                                                volume.MountPoint = volumeMountPoint;
                                                break;
                                            }
                                }
                            }
                        }

                        // libparted gives start and length in sectors; for example, start 2048
                        // with 512-byte sectors gives offset 1048576.
                        volume.StartingOffset = nativepartition.PartitionGeometry.Start * device.LogicalSectorSize;
                        volume.PartitionLength = nativepartition.PartitionGeometry.Length * device.LogicalSectorSize;
                        volume.PartitionNumber = nativepartition.PartitionNumber;

                        volume.BytesPerSector = (uint)device.LogicalSectorSize;
                        volume.SectorsPerCluster = 1;

                        var fileSys = nativepartition.FilesystemType;
                        // The file system name reported by libparted is mapped to FileSystemType.
                        volume.FileSystem = FileSystemTypeConverter.Convert(fileSys.Name);
                        hdd.internalPartitions.Add(volume);
                    }

                    // After the walk, any pending libparted exception is caught and the disk
                    // object is freed; partition pointers from the walk are not used after this.
                    if (intPtrpartition == IntPtr.Zero)
                        LinuxFunctions.ped_exception_catch();
                    LinuxFunctions.ped_disk_destroy(intPtrdisk);
                }
                HDDs.Add(hdd);
            }
            if (intPtrdevice == IntPtr.Zero)
                LinuxFunctions.ped_exception_catch();

            //release ptr
            LinuxFunctions.ped_exception_leave_all();
            // Frees libparted's cached devices, so all needed values are copied into managed
            // objects inside the loop above.
            LinuxFunctions.ped_device_free_all();

            return new ReadOnlyCollection<IHarddisk>(HDDs);
        }
        /// <summary>
        /// Rereads the table and checks device links, with a 5-second timeout.
        /// </summary>
        public void RefreshPartitionTable(IHarddisk harddisk)
        {
            RefreshPartitionTable(harddisk,true,true,TimeSpan.FromSeconds(5));
        }
        /// <summary>
        /// On Linux, makes the kernel reread the disk's partition table through libparted and,
        /// optionally, waits until every volume's device link exists. Failures are retried every
        /// millisecond. The Stopwatch starts only on the first failure, so timeout counts from
        /// then; once it expires, the last error is thrown wrapped.
        /// </summary>
        public void RefreshPartitionTable(IHarddisk harddisk, bool reloadPartitionTable, bool checkFilesystemEntries,TimeSpan timeout)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return; //windows needs no init

            Exception lastError=null;
            var sw = new Stopwatch();
            // The loop is always entered once, because the Stopwatch reads zero until the first
            // failure.
            while (sw.Elapsed < timeout)
            {
                lastError = null;
                try
                {
                    //force ioctl rescan
                    if (reloadPartitionTable)
                    {
                        // Probes all devices and, for the matching one, commits its on-disk table
                        // to the OS so the kernel rereads it; a device without a readable table is
                        // left alone.
                        LinuxFunctions.ped_device_probe_all();
                        var intPtrdevice = LinuxFunctions.ped_device_get_next(IntPtr.Zero);
                        for (; intPtrdevice != IntPtr.Zero; intPtrdevice = LinuxFunctions.ped_device_get_next(intPtrdevice))
                        {
                            var device = StructCustomMarshaler<NativeLinuxPedDevice>.FromNativePtr(intPtrdevice);
                            if (intPtrdevice != IntPtr.Zero && device.Path == harddisk.DevicePath)
                            {
                                var intPtrdisk = LinuxFunctions.ped_disk_new(intPtrdevice);
                                if (intPtrdisk != IntPtr.Zero)
                                {
                                    LinuxFunctions.ped_disk_commit_to_os(intPtrdisk);
                                    LinuxFunctions.ped_disk_destroy(intPtrdisk);
                                }
                            }
                        }
                        //free linux
                        LinuxFunctions.ped_device_free_all();
                    }

                    if (checkFilesystemEntries)
                    {
                        using (var md = new MxDriveBackup())
                        {
                            foreach (var d in md.Harddisks)
                            {
                                if (d.DevicePath == harddisk.DevicePath)
                                {
                                    // With more than one volume, each volume's link must end in
                                    // its partition number. The Linux listing falls back to the
                                    // bare disk path when a partition's device node is missing,
                                    // and that case is reported as busy so the loop retries.
                                    var cnt = d.OnlyVolumes.Count;
                                    if (cnt > 1)
                                        foreach (IPartition p in d.OnlyVolumes)
                                            if (!p.LinkName.EndsWith(p.PartitionNumber.ToString()))
                                                throw new DrivePackageException(DrivePackageStatus.VolumeReadError, 
                                                    new Exception(string.Format("Partition{0} is busy ({1}) since {2}", p.PartitionNumber, p.LinkName, sw.Elapsed)));
                                }
                            }
                        }

                    }
                    break; //get out of while loop
                }
                catch (Exception ex)
                {
                    if (!sw.IsRunning)
                        sw.Start();

                    lastError = ex;
                    Thread.Sleep(1);
                    continue;
                }
            }

            // Only the error from the most recent attempt is reported.
            if (lastError != null)
                throw new DrivePackageException(DrivePackageStatus.RefreshPartitionTable, lastError);
        }

        #endregion
        #region RefreshDriveListWindows
        /// <summary>
        /// Lists disks from the NT object directory \Device, then fills each disk's partitions by
        /// opening each PartitionN link target and querying its file system, label, size and
        /// partition data. Partitions are then matched to mount paths through the volume GUID
        /// enumeration.
        /// </summary>
        private ReadOnlyCollection<IHarddisk> RefreshDriveListWindows()
        {
            List<IHarddisk> HDDs = new List<IHarddisk>();

            // If \Device cannot be opened, the list comes back empty and no disks are reported.
            List<string> fsObjects = GetDirectoryObjectContent("\\Device");
            if (fsObjects.Count > 0)
            {
                // Keeps names made of \Device\Harddisk plus at most three characters ending in a
                // digit. \Device\Harddisk12 passes, \Device\HarddiskVolume3 is too long, and a
                // name ending in a letter fails.
                foreach (var fsObject in fsObjects)
                    if (fsObject.StartsWith("\\Device\\Harddisk") &&
                        fsObject.Length <= "\\Device\\Harddisk".Length + 3 &&
                        fsObject.LastIndexOfAny("0123456789".ToCharArray()) == fsObject.Length - 1)
                    {
                        Harddisk hdd = new Harddisk();
                        hdd.DevicePath = fsObject;
                        int visibleIndex = 0;
                        // The digits after the prefix become PhysicalDeviceIndex; if they do not
                        // parse, the index stays 0.
                        int.TryParse(fsObject.Replace("\\Device\\Harddisk", ""), out visibleIndex);
                        hdd.PhysicalDeviceIndex = visibleIndex;
                        HDDs.Add(hdd);
                    }

                //iterate disks
                foreach (Harddisk disk in HDDs)
                {
                    int volumeIndex = 0;
                    var deEntry = GetDirectoryObjectContent(disk.DevicePath);
                    foreach (var d in deEntry)
                    {
                        // An entry such as \Device\Harddisk0\Partition2 gives index 2; index 0 is
                        // the entry used below to read the disk geometry.
                        int idx = d.LastIndexOf("Partition");
                        if (idx > -1)
                        {
                            string volumeStr = d.Substring(idx + "Partition".Length);
                            try
                            {
                                // Names whose text after "Partition" is not a number are skipped.
                                volumeIndex = int.Parse(volumeStr);
                            }
                            catch (System.FormatException)
                            {
                                continue; //not addressable
                            }
                            //read datails
                            string dev = GetLinkDestination(d);
                            // PartitionN is a symbolic link, and its target is an NT device path.
                            // An empty target means it could not be resolved, and the entry is
                            // skipped.
                            if (dev.Length > 0)
                            {
                                Partition volume = new Partition(disk, PartitionType.Primary);
                                volume.LinkDestination = dev;
                                volume.LinkName = d;

                                #region open informations
                                var volName = new NativeObjectAttributes(dev, NativeObjectFlags.CaseInsensitive | NativeObjectFlags.KernelHandle, IntPtr.Zero);
                                NativeIoStatusBlock status = new NativeIoStatusBlock();
                                long alloc = 0;
                                IntPtr hFile = IntPtr.Zero;
                                IntPtr objp = IntPtr.Zero;
                                int attr = 0;

                                // Opened for reading and querying only, with read/write sharing;
                                // if the open fails, hFile stays zero and the entry is skipped.
                                WindowsFunctions.NtCreateFile(out hFile,
                                        NativeFileAccess.GenericRead | NativeFileAccess.ReadAccessControl | NativeFileAccess.Synchronize,
                                        ref volName,
                                        out status,
                                        ref alloc,
                                        NativeFileAttributes.Normal,
                                        NativeFileShareMode.ReadWrite,
                                        NativeNtCreateFileDisposition.Open,
                                        NativeNtCreateOptions.SequentialOnly | NativeNtCreateOptions.SynchronousIoNonAlert | NativeNtCreateOptions.OpenReparsePoint,
                                        objp,
                                        attr
                                    );

                                if (hFile != IntPtr.Zero)
                                {
                                    //filesystem informationen

                                    int MemSize = 2048;
                                    // Each query gets its own 2048-byte unmanaged buffer, which is
                                    // freed right after; a failed query just leaves that property
                                    // unset.
                                    IntPtr memblock = Marshal.AllocHGlobal(MemSize);
                                    if (NtStatus.IsSuccess(WindowsFunctions.NtQueryVolumeInformationFile(hFile, out status, memblock, MemSize, NativeFsInformationClass.FileFsAttributeInformation)))
                                    {
                                        var attrInfo = NativeFileFsAttributeInformation.FromPtr(memblock);
                                        volume.FileSystem = FileSystemTypeConverter.Convert(attrInfo.FileSystemName);
                                    }
                                    Marshal.FreeHGlobal(memblock);

                                    memblock = Marshal.AllocHGlobal(MemSize);
                                    if (NtStatus.IsSuccess(WindowsFunctions.NtQueryVolumeInformationFile(hFile, out status, memblock, MemSize, NativeFsInformationClass.FileFsVolumeInformation)))
                                    {
                                        var volumeInfo = NativeFileFsVolumeInformation.FromPtr(memblock);
                                        volume.VolumeLabel = volumeInfo.VolumeLabel;
                                    }
                                    Marshal.FreeHGlobal(memblock);

                                    memblock = Marshal.AllocHGlobal(MemSize);
                                    if (NtStatus.IsSuccess(WindowsFunctions.NtQueryVolumeInformationFile(hFile, out status, memblock, MemSize, NativeFsInformationClass.FileFsSizeInformation)))
                                    {
                                        var sizeInfo = StructCustomMarshaler<NativeFileFsSizeInformation>.FromNativePtr(memblock);
                                        // Cluster figures here are file system allocation units,
                                        // so the bitmap size below counts allocation units, not
                                        // disk sectors.
                                        volume.TotalClusters = sizeInfo.TotalAllocationUnits;
                                        volume.SectorsPerCluster = sizeInfo.SectorsPerAllocationUnit;
                                        volume.BytesPerSector = sizeInfo.BytesPerSector;
                                        volume.TotalClusters = volume.TotalClusters;
                                        volume.FreeClusters = sizeInfo.AvailableAllocationUnits;
                                    }
                                    Marshal.FreeHGlobal(memblock);

                                    //partition informationen
                                    memblock = Marshal.AllocHGlobal(MemSize);
                                    if (NtStatus.IsSuccess(WindowsFunctions.NtDeviceIoControlFile(hFile, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out status, (uint)NativeIos.FileIoControlCode.DiskGetPartitionInfo, IntPtr.Zero, 0, memblock, MemSize)))
                                    {
                                        var pinfo = StructCustomMarshaler<NativePartitionInformation>.FromNativePtr(memblock);
                                        volume.BootIndicator = pinfo._BootIndicator;
                                        volume.HiddenSectors = pinfo._HiddenSectors;
                                        volume.PartitionLength = pinfo._PartitionLength;
                                        volume.PartitionNumber = (int)pinfo._PartitionNumber;
                                        volume.RecognizedPartition = pinfo._RecognizedPartition;
                                        volume.StartingOffset = pinfo._StartingOffset;
                                    }
                                    Marshal.FreeHGlobal(memblock);
                                    #endregion
                                    //cal bitmap size
                                    if (volume.TotalClusters > 0)
                                    {
                                        // One bitmap bit per cluster, rounded up; for example, 10
                                        // clusters need 2 bytes.
                                        volume.BitmapSizeBytes = Convert.ToInt64(Math.Ceiling(Convert.ToDouble(volume.TotalClusters) / Convert.ToDouble(8)));

                                        bool isNTFS = volume.FileSystem == FileSystemType.NTFS;
                                        bool isFAT = volume.FileSystem == FileSystemType.FAT;
                                        bool isFAT32 = volume.FileSystem == FileSystemType.FAT32;

                                        if (isNTFS)
                                            volume.HiddenSectors = 0;
                                        else if (isFAT || isFAT32)
                                        {
                                            // Reads the volume's first sector, sized by the disk
                                            // geometry's bytes per sector. That geometry is stored
                                            // when the disk's Partition0 entry is handled, so that
                                            // entry needs to come earlier in the enumeration.
                                            var memblockReadError = Marshal.AllocHGlobal(Convert.ToInt32(disk.DiskGeometry.BytesPerSector));
                                            if (NtStatus.IsSuccess(WindowsFunctions.NtReadFile(hFile, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out status, memblockReadError, Convert.ToInt32(disk.DiskGeometry.BytesPerSector), IntPtr.Zero, IntPtr.Zero)))
                                            {
                                                uint FatSize = 0;
                                                var fatinfo = StructCustomMarshaler<Fat32BootSector>.FromNativePtr(memblockReadError);
                                                if(isFAT)
                                                    FatSize = fatinfo.BpbSectorsPerFat16; // fat_boot.fat_length;
                                                else
                                                    FatSize = fatinfo.FatSize32; // fat32_boot.fat32_length;
                                                // Root directory sectors are rounded up: 512 entries
                                                // × 32 bytes with 512-byte sectors gives (16384 +
                                                // 511) / 512 = 32, and a root entry count of 0 gives
                                                // 0.
                                                var RootDirSectors = ((fatinfo.BpbMaxRootDirectoriesCount * 32) + (fatinfo.BpbBytesPerSector - 1)) / fatinfo.BpbBytesPerSector;
                                                // First data sector = reserved sectors + FAT copies
                                                // × FAT size + root sectors; for example, 1 + 2 ×
                                                // 200 + 32 = 433, which is stored in HiddenSectors.
                                                var FirstDataSector = fatinfo.BpbReservedSectorsCount + (fatinfo.BpbFatCount * FatSize) + RootDirSectors;
                                                volume.HiddenSectors = Convert.ToUInt32(FirstDataSector);
                                            }
                                            Marshal.FreeHGlobal(memblockReadError);
                                        }
                                        else
                                            volume.HiddenSectors = 0;

                                        if (volume.HiddenSectors < 0)
                                            volume.HiddenSectors = 0;
                                    }
                                    else if (volume.TotalClusters == 0)
                                    {
                                        volume.BitmapSizeBytes = 0;
                                        volume.HiddenSectors = 0;
                                    }
                                    else
                                    {
                                        volume.BitmapSizeBytes = 0;
                                        volume.TotalClusters = 0;
                                        volume.HiddenSectors = 0;
                                    }

                                    //readout diskgeometry to get sectorSize
                                    if (volumeIndex == 0)
                                    {
                                        // For the Partition0 entry only, the drive geometry,
                                        // including its sector size, is read and stored on the
                                        // disk.
                                        IntPtr mem = Marshal.AllocHGlobal(MemSize);
                                        if (NtStatus.IsSuccess(WindowsFunctions.NtDeviceIoControlFile(hFile, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out status, (uint)NativeIos.FileIoControlCode.DiskGetDriveGeometry, IntPtr.Zero, 0, mem, MemSize)))
                                            disk.internalDiskGeometry = StructCustomMarshaler<NativeWindowsDiskGeometry>.FromNativePtr(mem);
                                        Marshal.FreeHGlobal(mem);
                                    }
                                    // Entries with zero clusters, such as those whose size query
                                    // failed, are not added to the disk.
                                    if (volume.TotalClusters > 0)
                                        disk.internalPartitions.Add(volume);
                                }
                                WindowsFunctions.NtClose(hFile);
                            }
                        }
                    }
                }

                // idxHdd is the position within volumeDestinations, which lines up with
                // volumeMountPoints.
                int idxHdd;
                {
                    //partition mapping
                    StringBuilder volumeName = new StringBuilder(1024, 1024);
                    var volumeGuids = new StringCollection();
                    var volumeDestinations = new StringCollection();
                    var volumeMountPoints = new StringCollection();

                    // Yields volume GUID paths; the do-while records the first before asking for
                    // the next. Each path is resolved to its NT device path so it can be compared
                    // with a partition's LinkDestination.
                    IntPtr hFindVolume = WindowsFunctions.FindFirstVolume(volumeName, 1024);
                    do
                    {
                        volumeGuids.Add(volumeName.ToString());
                        volumeDestinations.Add(GetLinkDestination(volumeName.ToString()));
                    }
                    while (WindowsFunctions.FindNextVolume(hFindVolume, volumeName, 1024));

                    WindowsFunctions.FindVolumeClose(hFindVolume);

                    StringBuilder volumePathName = new StringBuilder(1024, 1024);
                    uint rLength = 0;
                    
                    // Exactly one mount entry is added for each GUID, empty when the lookup fails,
                    // so the three collections stay index-aligned.
                    foreach (var i in volumeGuids)
                    {
                        if (WindowsFunctions.GetVolumePathNamesForVolumeName(i, volumePathName, 1024, ref rLength))
                            volumeMountPoints.Add(volumePathName.ToString());
                        else
                            volumeMountPoints.Add("");
                    }

                    // A partition takes the mount paths of the volume whose NT device path equals
                    // its link target; unmatched partitions get no mount point.
                    foreach (Harddisk disk in HDDs)
                        foreach (Partition volume in disk.Partitions)
                        {
                            idxHdd = 0;
                            foreach (string guid in volumeDestinations)
                            {
                                if (volume.LinkDestination == guid)
                                {
                                    volume.MountPoint = volumeMountPoints[idxHdd];
                                    break;
                                }
                                else
                                    idxHdd++;
                            }
                        }
                }
            }
            return new ReadOnlyCollection<IHarddisk>(HDDs);
        }
        #endregion

        /// <summary>
        /// Reads the fixed-size header, checks its identifier string and, optionally, loads the
        /// volume bitmap. The bitmap is looked for only when requested and ClustersInVolumeBitmap
        /// is positive; otherwise volumebitmap stays null.
        /// </summary>
        internal void ReadImageHeader(string imagefilename, out ImageHeaderV3 imageheader, out byte[] volumebitmap, bool getvolumebitmap)
        {
            volumebitmap = null;

            using (FileStream readfile = new FileStream(imagefilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Fixed byte count of the header block read from offset 0; a shorter file fails.
                var headersize = 0x0a24;
                //read volume heading
                var vheading = new byte[headersize];

                if (headersize != readfile.Read(vheading, 0, headersize))
                    throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("header to short"));

                // GetFromByteArray parses the fixed block; any other identifier rejects the file
                // as an image.
                ImageHeaderV3 header = ImageHeaderV3.GetFromByteArray(vheading);

                if (header.BelrinorImageIdentifier != "BELRINOR_IMAGE")
                    throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("header.BelrinorImageIdentifier != BELRINOR_IMAGE"));

                imageheader = header;
                if (getvolumebitmap && header.ClustersInVolumeBitmap > 0)
                {
                    // An inline bitmap starts at HeaderSize; its length must fit in an int and
                    // must end inside the file.
                    if (header.VolumeBitmapBytes > 0)
                    {
                        //read bitmap
                        if ((ulong)header.VolumeBitmapBytes > int.MaxValue
                            || (long)header.HeaderSize + (long)header.VolumeBitmapBytes > readfile.Length)
                            throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("VolumeBitmapBytes exceeds image file"));
                        volumebitmap = new byte[header.VolumeBitmapBytes];
                        readfile.Seek((long)header.HeaderSize, SeekOrigin.Begin);
                        int size = (int)header.VolumeBitmapBytes;
                        if ((long)size != readfile.Read(volumebitmap, 0, size))
                            throw new DrivePackageException(DrivePackageStatus.ReadImageHeaderError, new Exception("VolumeBitmapBytes to short"));
                    }
                    else if (header.VolumeBitmapBytes == 0)
                    {
                        // A bitmap length of zero means the bitmap lives in a file named after the
                        // image plus ".b", such as part1.img.b for part1.img. That file is read
                        // recursively as an image of its own, so it repeats the same rules.
                        string filename = imagefilename + ".b";

                        //header.HeaderSize is not present
                        var hedersize = imageheader.HeaderSize;
                        // The recursive call replaces imageheader with the ".b" file's header.
                        // Only HeaderSize is restored from the main file, and the flag tells
                        // callers that no bitmap bytes sit before the heading.
                        ReadImageHeader(filename, out imageheader, out volumebitmap, getvolumebitmap);

                        //restore header sie
                        imageheader.HeaderSize = hedersize;
                        imageheader.SeperateIndexTableAndVolumeBitmap = true;
                    }
                }
            }
        }
        #region Helpers

        /// <summary>
        /// Returns the full names of all objects in an NT object directory, such as
        /// \Device\Harddisk0 under \Device; returns an empty list if the directory cannot be
        /// opened.
        /// </summary>
        private List<string> GetDirectoryObjectContent(string Directory)
        {
            List<string> retval = new List<string>();

            NativeObjectAttributes objAttr = new NativeObjectAttributes(Directory, NativeObjectFlags.CaseInsensitive, IntPtr.Zero);

            IntPtr hDir = new IntPtr();
            var status = WindowsFunctions.NtOpenDirectoryObject(out hDir, NativeDirectoryAccess.Query, ref objAttr);
            if (NtStatus.IsError(status))
            {
                retval.Clear();
                return retval;
            }

            int MemSize = 2048;
            IntPtr memblock = Marshal.AllocHGlobal(MemSize);

            int Context = 0;
            int ReqLength = 0;

            // Fetches one entry per call. The scan restarts only on the first call, while Context
            // is still 0, and the loop stops at the first non-success status, which includes
            // running out of entries.
            while (NtStatus.IsSuccess(WindowsFunctions.NtQueryDirectoryObject(hDir, memblock, MemSize, true, Context == 0, ref Context, out ReqLength)))
            {
                ObjectDirectoryInformation oInfo = StructCustomMarshaler<ObjectDirectoryInformation>.FromNativePtr(memblock);
                string childName = Directory + "\\" + oInfo.ObjectName;
                retval.Add(childName);
            }

            Marshal.FreeHGlobal(memblock);
            WindowsFunctions.NtClose(hDir);

            return retval;
        }
        /// <summary>
        /// Resolves an NT symbolic link to its target path. A Win32 \\?\ prefix becomes the NT \??\
        /// prefix and trailing backslashes are removed, so \\?\Volume{…}\ becomes \??\Volume{…}.
        /// Returns an empty string when the link cannot be opened or queried.
        /// </summary>
        private string GetLinkDestination(string linksource)
        {
            string name = linksource.Replace("\\\\?\\", "\\??\\").TrimEnd("\\".ToCharArray());
            NativeObjectAttributes objAttr = new NativeObjectAttributes(name, NativeObjectFlags.CaseInsensitive, IntPtr.Zero);

            IntPtr hSym = new IntPtr();
            string volumeDest = "";

            if (NtStatus.IsSuccess(WindowsFunctions.NtOpenSymbolicLinkObject(
                 out hSym,
                 NativeSymbolicLinkAccess.Query,
                 ref objAttr)))
            {
                int MemSize = 2048;
                int retLength = 0;
                // The UNICODE_STRING points at a 2048-byte buffer; MaximumLength counts bytes, so
                // targets of up to 1024 UTF-16 characters fit.
                UnicodeString usDos = new UnicodeString();

                IntPtr memblock = Marshal.AllocHGlobal(MemSize);
                usDos.Length = 0;
                usDos.MaximumLength = (ushort)MemSize;
                usDos.Buffer = memblock;

                if (NtStatus.IsSuccess(WindowsFunctions.NtQuerySymbolicLinkObject(hSym, ref usDos, out retLength)))
                    volumeDest = usDos.ToString();

                Marshal.FreeHGlobal(memblock);
                WindowsFunctions.NtClose(hSym);
            }
            return volumeDest;
        }
        #endregion
        #region Helpers - linux only
        /// <summary>
        /// Runs mount and returns the third field of the line for the device; for example,
        /// "/dev/sdb1 on /media/data type ext4 (rw)" gives /media/data. If mount fails or lists no
        /// such device, "dev" is replaced by "mnt" (/dev/sdb1 becomes /mnt/sdb1), and callers must
        /// check that result.
        /// </summary>
        internal static string GetMountPointFromDevice(string devicePath)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                throw new PlatformNotSupportedException();
            try
            {
                var mountOutputLines = new Queue<string>();
                using (var mount = new Process())
                {
                    mount.StartInfo = new ProcessStartInfo("mount");
                    mount.StartInfo.CreateNoWindow = true;
                    mount.StartInfo.UseShellExecute = false;
                    mount.StartInfo.RedirectStandardOutput = true;
                    // The output is read only after the process has exited, then scanned line by
                    // line.
                    mount.Start();
                    mount.WaitForExit();
                    while (!mount.StandardOutput.EndOfStream)
                    {
                        mountOutputLines.Enqueue(mount.StandardOutput.ReadLine());
                    }
                }

                while (mountOutputLines.Count > 0)
                {
                    // The device path is matched together with a trailing space, so /dev/sdb1 does
                    // not match a line for /dev/sdb10.
                    var nextMountLine = mountOutputLines.Dequeue();
                    //examples:
                    //rootfs on / type rootfs(rw)
                    //none on /run/lock type tmpfs(rw, noexec, nosuid, nodev, size = 5242880)
                    //none on /sys/kernel/config type configfs(rw)
                    //none on /run/lock type tmpfs(rw, noexec, nosuid, nodev, size = 5242880)
                    //none on /sys/fs/cgroup type tmpfs(rw)
                    //none on /sys/kernel/config type configfs(rw)
                    if (nextMountLine.StartsWith(devicePath + " "))
                    {
                        var snippets = nextMountLine.Split(' ');
                        if (snippets != null && snippets.Length > 2)
                            return snippets[2];
                    }
                }
            }
            catch (Exception)
            {
                //could not use mount or provide result, return data anyway
            }
            //fail mode
            //maybe /mnt/xxxxx is ever more default in debian based distributions (so;)
            return devicePath.Replace("dev", "mnt");
        }
        #endregion
    }
}
