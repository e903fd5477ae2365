using System;
using System.Collections.ObjectModel;
using SystemApiWrapper;
using Enum = System.Enum;

namespace MxDrivePackage
{
    /// <summary>
    /// Contains elaborate information about a hard disk and the volumes as well as partitions available there, it's virtual fragmentation and more.
    /// </summary>
    public interface IHarddisk
    {
        /// <summary>
        /// The harddisk's device path.
        /// </summary>
        string DevicePath { get; }
        /// <summary>
        /// This is only informal as it won't identify the hard disk but tells information about the disk height in the order the cables are connected to the mainboard.
        /// </summary>
        string HarddiskID { get; }
        /// <summary>
        /// Access to the interface IDiskGeometry which contains mostly the important information (like type, bytes per sector, sectors per track).
        /// </summary>
        IDiskGeometry DiskGeometry { get; }
        /// <summary>
        /// The overall last byte of data containing a volume.
        /// Useful to determine if a reduce partition operation is possible.
        /// </summary>
        long UsedSize { get; }
        /// <summary>
        /// Provides an array of IPartition instances containing all available partitions of the harddisk.
        /// The first partition (Partitions[0]) is always the hard disk's partition.
        /// </summary>
        ReadOnlyCollection<IPartition> Partitions { get; }
        /// <summary>
        /// Provides an array of IPartition instances containing all volume containing partitions of the harddisk.
        /// If no volume containing partitions available, the array has 0 entries.
        /// </summary>
        ReadOnlyCollection<IPartition> OnlyPartitions { get; }
        /// <summary>
        /// Returns only commonly visible volumes (Primary or Logical partitions)
        /// </summary>
        ReadOnlyCollection<IPartition> OnlyVolumes { get; }
        /// <summary>
        /// Returns the possibly expandable partition (the last containing of the hard disk if NTFS).
        /// </summary>
        ReadOnlyCollection<IPartition> ExpandablePartitions { get; }
        /// <summary>
        /// Returns the partition types possible to create on the current partition layout.
        /// Usually one or two entries.
        /// </summary>
        ReadOnlyCollection<PartitionType> PartitionTypesPossibleToCreate { get; }
        /// <summary>
        /// Indicates if maximum primary partitions count is reached. Then, you can create only a logical partition where applicable.
        /// </summary>
        bool MaxPrimaryPartitionsReached { get; }
        /// <summary>
        /// Indicates if extended partitions are allowed to be created in general, independant of consumed primary partitions.
        /// This is always true on MBR systems and should be always true on GPT systems.
        /// </summary>
        bool ExtendedPartitionsAllowed { get; }
        /// <summary>
        /// If MaxPrimaryPartitionsReached is false, this is the count of primary partitions left to be created.
        /// </summary>
        int PrimaryPartitionsLeft { get; }
        /// <summary>
        /// The index of the harddisk on the system in case of more harddisks available.
        /// </summary>
        /// <example>
        /// For "\\.\PHYSICALDRIVE3" the physical device index will be 3.
        /// </example>
        int PhysicalDeviceIndex { get; }
    }

    /// <summary>
    /// The type of a system partition.
    /// </summary>
    public enum PartitionType
    {
        /// <summary>
        /// Hard disk only (always shown as the first partition of hard disks with an installed boot loader).
        /// </summary>
        DiskInitialized,
        /// <summary>
        /// Hard disk only (which lack an initialized master/GPT boot record)
        /// </summary>
        DiskUninitialized,
        /// <summary>
        /// Volume on hard disk (MBR/GPT)
        /// </summary>
        Primary,
        /// <summary>
        /// Extended partition only container; do not get a volume mount point and can be replaced by logical volumes (MBR only)
        /// </summary>
        Extended,
        /// <summary>
        /// Same as primary, but always inside an extended partition (MBR only)
        /// </summary>
        Logical,
        /// <summary>
        /// No volume (no more partitions, MBR only)
        /// </summary>
        FreeSpace,
        /// <summary>
        /// No volume and no more volumes allowed (maximum reached, MBR only)
        /// </summary>
        FreeSpaceExtended,
    }
}
