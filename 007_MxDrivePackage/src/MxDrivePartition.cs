using System;

namespace MxDrivePackage
{
    /// <summary>
    /// Supported file system types for volumes.
    /// RAW means a volume is not formatted.
    /// </summary>
    public enum FileSystemType
    {
        /// <summary>
        /// Raw
        /// </summary>
        RAW,
        /// <summary>
        /// FAT
        /// </summary>
        FAT,
        /// <summary>
        /// FAT32
        /// </summary>
        FAT32,
        /// <summary>
        /// NTFS
        /// </summary>
        NTFS
    }

    /// <summary>
    /// A partition belonging to a hard disk - it can be a volume or an extended/container partition.
    /// Extended partitions do not have a partition length or a file system, as well as several other properties are empty or zero.
    /// </summary>
    public interface IPartition : IEquatable<IPartition>
    {
        /// <summary>
        /// Starting offset of the partition in bytes.
        /// </summary>
        long StartingOffset { get; }
        /// <summary>
        /// Length of the partition in bytes.
        /// </summary>
        long PartitionLength { get; }
        /// <summary>
        /// Mumber of hidden sectors before this partition.
        /// </summary>
        uint HiddenSectors { get; }
        /// <summary>
        /// The partition number. Is 0 for the hard disk partition itself.
        /// </summary>
        int PartitionNumber { get; }
        /// <summary>
        /// Indicates boot sector.
        /// </summary>
        bool BootIndicator { get; }
        /// <summary>
        /// Indicates if a volume is recognized by the system.
        /// </summary>
        bool RecognizedPartition { get; }
        /// <summary>
        /// The link destination of a symbolic link on the system, can be useful to get the volume id (like \\?\Volume{aa844gaf-33ajee-33e9-ad36-flmama5a438e4}\) of an NTFS partition by connecting the link to a volume id.
        /// </summary>
        string LinkDestination { get; }
        /// <summary>
        /// The link name to get access to the volume by the OS.
        /// </summary>
        string LinkName { get; }
        /// <summary>
        /// Returns the symbolic link's mount point of the volume, delivers null on failure.
        /// </summary>
        string MountPoint { get; }
        /// <summary>
        /// Returns the name of a volume partition, or an empty string.
        /// </summary>
        string VolumeLabel { get; }
        /// <summary>
        /// Returns the file system type in use of the video partition.
        /// </summary>
        FileSystemType FileSystem { get; }
        /// <summary>
        /// The total count of clusters of the volume, resp. 0 if not defined.
        /// </summary>
        long TotalClusters { get; }
        /// <summary>
        /// The count of free clusters of the volume, resp. 0 if not defined.
        /// </summary>
        long FreeClusters { get; }
        /// <summary>
        /// Returns the count of sectors per cluster.
        /// </summary>
        uint SectorsPerCluster { get; }
        /// <summary>
        /// Returns the count of bytes per sector.
        /// </summary>
        uint BytesPerSector { get; }
        /// <summary>
        /// Returns the cluster occupance bitmap size in bytes.
        /// </summary>
        long BitmapSizeBytes { get; }
        /// <summary>
        /// The type of the partition contained in a <see cref="PartitionType"/>.<br/>
        /// Note that the type DiskUninitialized will be useful if you want to restore the image to a disk later.
        /// </summary>
        PartitionType PartitionType { get; }
        /// <summary>
        /// The harddisk where the partition belongs to.
        /// </summary>
        IHarddisk Harddisk { get; }

        /// <summary>
        /// Remounts the volume on the like won't change after a repartition.
        /// If remounting fails (for example you removed the only possible mount paths), no link point or path and invalid volume labels are assigned.
        /// </summary>
        void ReMount();
        /// <summary>
        /// Remounts the volume to a new given link on the like won't change after a repartition.
        /// If remounting fails (for example you removed the only possible mount paths or provided a bad mount point), no link point or path and invalid volume labels are assigned.
        /// </summary>
        /// <param name="newMountPoint">Symbolic link without trailing slash, or a hard disk mount path with trailing slash. Make sure you provide a valid mount point which does not interfere with currently used volumes or other links.</param>
        void ReMount(string newMountPoint);
        /// <summary>
        /// Checks the partition for file system consistency and reports found problems and possible solutions.
        /// </summary>
        void CheckFileSystemConsistence();
    }
}
