/*
 * Describes one partition of a hard disk and offers Unix remount and NTFS check helpers built on
 * DiskStream's mount and umount calls. Other code in the assembly fills layout and file system
 * values through internal setters; only the disk and the partition type come in through the
 * constructor. MountPoint is the shared state: DiskStream unmounts and remounts at whatever it
 * holds, so the ReMount methods set it before mounting. Two instances are equal when their device
 * path, start and length match.
 */
using System;
using System.Runtime.InteropServices;


namespace MxDrivePackage
{
    internal class Partition : IPartition, IEquatable<IPartition>
    {
        long _startingOffset;
        long _partitionLength;
        uint _hiddenSectors;
        Int32 _partitionNumber;
        bool _bootIndicator;
        bool _recognizedPartition;
        string _linkDestination;
        string _linkName;
        string _mountPoint;
        string _volumeLabel;
        FileSystemType _fileSystem;
        long _totalClusters;
        long _freeClusters;
        uint _sectorsPerCluster;
        uint _bytesPerSector;
        long _bitmapSizeBytes;
        PartitionType _partitionType;
        IHarddisk _harddisk;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="harddisk"></param>
        public Partition(IHarddisk harddisk, PartitionType partitionType)
        {
            // A disk is required. It is exposed as Harddisk, and DiskStream.Close uses it on Unix
            // to refresh the partition table.
            if (harddisk == null)
                throw new ArgumentNullException("harddisk");
            this._harddisk = harddisk;
            this._partitionType = partitionType;
        }

        public long BitmapSizeBytes
        {
            get { return _bitmapSizeBytes; }
            internal set { _bitmapSizeBytes = value; }
        }

        public MxDrivePackage.PartitionType PartitionType
        {
            get { return _partitionType; }
            internal set { _partitionType = value; }
        }

        public IHarddisk Harddisk
        {
            get { return _harddisk; }
        }

        public uint BytesPerSector
        {
            get { return _bytesPerSector; }
            internal set { _bytesPerSector = value; }
        }

        public bool BootIndicator
        {
            get { return _bootIndicator; }
            internal set { _bootIndicator = value; }
        }

        public MxDrivePackage.FileSystemType FileSystem
        {
            get { return _fileSystem; }
            internal set { _fileSystem = value; }
        }

        public long FreeClusters
        {
            get { return _freeClusters; }
            internal set { _freeClusters = value; }
        }

        public uint HiddenSectors
        {
            get { return _hiddenSectors; }
            internal set { _hiddenSectors = value; }
        }

        public string LinkDestination
        {
            get { return _linkDestination; }
            internal set { _linkDestination = value; }
        }

        public string LinkName
        {
            get { return _linkName; }
            internal set { _linkName = value; }
        }

        public string MountPoint
        {
            get { return _mountPoint; }
            internal set { _mountPoint = value; }
        }

        public long PartitionLength
        {
            get { return _partitionLength; }
            internal set { _partitionLength = value; }
        }

        public Int32 PartitionNumber
        {
            get { return _partitionNumber; }
            internal set { _partitionNumber = value; }
        }

        public bool RecognizedPartition
        {
            get { return _recognizedPartition; }
            internal set { _recognizedPartition = value; }
        }

        public uint SectorsPerCluster
        {
            get { return _sectorsPerCluster; }
            internal set { _sectorsPerCluster = value; }
        }

        public long StartingOffset
        {
            get { return _startingOffset; }
            internal set { _startingOffset = value; }
        }

        public long TotalClusters
        {
            get { return _totalClusters; }
            internal set { _totalClusters = value; }
        }

        public string VolumeLabel
        {
            get { return _volumeLabel; }
            internal set { _volumeLabel = value; }
        }

        /// <summary>
        /// reopens the volume and remounts it if it up to this point was not mounted (after the mx3 it is not mounted anymore)
        /// </summary>
        public void ReMount()
        {
            // Opening a read-only DiskStream locks and unmounts the volume. Disposing it closes
            // the stream, which on Unix mounts again at MountPoint. A requested buffer size of 0
            // is raised to 512.
            using (var disk = new DiskStream(this, DiskStream.FileGenericRead, 0))
            {
                // When no mount point is known, one is derived from the device and its directory
                // is created here, inside the using block, so the remount on dispose has a target.
                if (IsUnix == true && String.IsNullOrEmpty(_mountPoint))
                {
                    this._mountPoint = MxDriveBackup.GetMountPointFromDevice(this._linkDestination);
                    if (System.IO.Directory.Exists(this._mountPoint) == false)
                        System.IO.Directory.CreateDirectory(this._mountPoint);
                }
            }
        }

        /// <summary>
        /// unmounts the file system (if previously mounted), remounts it to another directory and remembers that directory
        /// </summary>
        /// <param name="newMountPoint"></param>
        public void ReMount(string newMountPoint)
        {
            // Unix only. A new directory that is empty or does not exist leaves the partition as
            // it was, because the nested checks skip all work.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                throw new PlatformNotSupportedException();

            if (String.IsNullOrEmpty(newMountPoint) == false)
                if (System.IO.Directory.Exists(newMountPoint) == true)
                {
                    if (String.IsNullOrEmpty(this.MountPoint) == false)
                    {
                        // The old mount point is unmounted and its directory deleted (unless it is
                        // the new one) before the new one is set. Delete fails if it is not empty.
                        DiskStream.UnmountVolumeLinux(this);
                        if (System.IO.Directory.Exists(this.MountPoint) == true && this.MountPoint != newMountPoint)
                            System.IO.Directory.Delete(this.MountPoint);
                    }
                    // The new mount point is stored before mounting because MountVolumeLinux reads
                    // it from this partition.
                    this._mountPoint = newMountPoint;
                    DiskStream.MountVolumeLinux(this);
                }
        }

        /// <summary>
        /// checks the file system for inconsistencies
        /// </summary>
        public void CheckFileSystemConsistence()
        {
            // Only NTFS volumes are checked; any other file system returns at once. On Windows the
            // unmount call throws.
            if (this.FileSystem == FileSystemType.NTFS)
            {
                DiskStream.UnmountVolumeLinux(this);
                // The device is unmounted so ntfsresize can work on it. The finally block mounts
                // it again at MountPoint whether the check passed, failed or could not start.
                try
                {
                    using (var process = new System.Diagnostics.Process())
                    {
                        process.StartInfo = new System.Diagnostics.ProcessStartInfo("ntfsresize", "-fni " + DiskStream.QuoteArgument(LinkDestination));
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();
                        process.WaitForExit();
                        // Exit code 0 counts as consistent. Any other code raises
                        // SourceFileSystemInconsistent with the command line and the exit code.
                        if (process.ExitCode == 0) //file is ok
                        { }
                        else
                            throw new DrivePackageException(DrivePackageStatus.SourceFileSystemInconsistent, new Exception(String.Format("cmd: {0} {1} ExitCode: {2} LastError: {3}", process.StartInfo.FileName, process.StartInfo.Arguments, process.ExitCode, Marshal.GetLastWin32Error())));
                    }
                }
                finally
                {
                    DiskStream.MountVolumeLinux(this);
                }
            }
        }

        #region IEquatable<IPartition> Members

        /// <summary>
        /// Label, cluster counts and the other layout fields play no part; only device path,
        /// starting offset and length decide.
        /// </summary>
        public bool Equals(IPartition other)
        {
            // I do not compare for MountPoint here...
            return other != null && this.LinkDestination == other.LinkDestination && this.StartingOffset == other.StartingOffset && this.PartitionLength == other.PartitionLength;
        }

        #endregion
        /// <summary>
        /// Checked on each call; only the parameterless ReMount uses it.
        /// </summary>
        private bool IsUnix { get { return Environment.OSVersion.Platform == PlatformID.Unix; } }
    }

}
