/*
 * Holds one hard disk's geometry and its partition list, and derives views from that list. The
 * list includes an entry for the disk itself, with partition number 0 and a disk partition type.
 * Other code in the assembly fills the list and the geometry through the internal properties and
 * sets the primary-partition and extended-partition flags. The public properties then filter the
 * list and sort it by starting offset on every read, so each view reflects the list as it is at
 * that moment. PartitionTypesPossibleToCreate combines the last partition in that order with the
 * two flags to work out which partition type can be added next.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SystemApiWrapper;

namespace MxDrivePackage
{
    /// <summary>
    /// Represents a hard disk and its partition layout including used, free and fragmented parts.
    /// </summary>
    internal class Harddisk : IHarddisk
    {
        #region Fields
        /// <summary>
        /// The internal device path.
        /// </summary>
        private string _devicePath;
        /// <summary>
        /// The harddisk ID (something like SATA0, SATA1...)
        /// </summary>
        private string _harddiskID;
        /// <summary>
        /// The diskgeometry and partition information of the hard disk
        /// </summary>
        private IDiskGeometry _diskGeometry = new NativeWindowsDiskGeometry();
        /// <summary>
        /// Partitions list of the hard disk
        /// </summary>
        private List<IPartition> _partitions = new List<IPartition>();
        /// <summary>
        /// Indicates if max primary partitions count is reached or lower.
        /// </summary>
        private bool _maxPrimaryPartitionsReached;
        /// <summary>
        /// Indicates the count of primary partitions possible to create.
        /// </summary>
        private int _primaryPartitionsLeft;
        /// <summary>
        /// Indicates the possibility to create extended partitions anyway
        /// </summary>
        private bool _extendedPartitionsAllowed = true;
        /// <summary>
        /// Stores the index of the physical drive.
        /// </summary>
        private int _physicalDeviceIndex;
        #endregion

        #region Public properties
        public string DevicePath { get { return _devicePath; } internal set { _devicePath = value; } }
        public string HarddiskID { get { return _harddiskID; } }
        public IDiskGeometry DiskGeometry { get { return _diskGeometry; } }
        /// <summary>
        /// Returns the end offset of the numbered partition that starts last: its StartingOffset
        /// plus its PartitionLength. For example, a last partition starting at 1048576 with length
        /// 10485760 gives 11534336. The last partition can be an extended container, which gives
        /// the container's end. Returns 0 when only the disk entry, or nothing, is present.
        /// </summary>
        public long UsedSize
        {
            get
            {
                IPartition lastPartition = null;
                foreach(IPartition partition in OnlyPartitions)
                {
                    lastPartition = partition;
                }

                if(lastPartition != null)
                {
                    return lastPartition.StartingOffset + lastPartition.PartitionLength;
                }
                return 0;
            }
        }
        /// <summary>
        /// Sorts the backing list in place on every read, so internalPartitions also sees the
        /// sorted order afterwards. The returned ReadOnlyCollection wraps the live list and is not
        /// a copy.
        /// </summary>
        public ReadOnlyCollection<IPartition> Partitions
        {
            get
            {
                _partitions.Sort(Comparation);
                return new ReadOnlyCollection<IPartition>(_partitions);
            }
        }
        /// <summary>
        /// PartitionNumber &gt; 0 drops the disk entry. Extended containers stay in this view. The
        /// result is a new list, sorted by starting offset.
        /// </summary>
        public ReadOnlyCollection<IPartition> OnlyPartitions
        {
            get
            {
                var partitions = new List<IPartition>();
                    foreach(IPartition partition in _partitions)
                    {
                        if(partition.PartitionNumber > 0)
                        {
                            partitions.Add(partition);
                        }
                    }
                if(partitions.Count > 0)
                {
                    partitions.Sort(Comparation);
                }
                return new ReadOnlyCollection<IPartition>(partitions);
            }
        }
        /// <summary>
        /// Same filter as OnlyPartitions, but also drops Extended containers, leaving only
        /// partitions that can hold a volume.
        /// </summary>
        public ReadOnlyCollection<IPartition> OnlyVolumes
        {
            get
            {
                var partitions = new List<IPartition>();
                foreach(IPartition partition in _partitions)
                {
                    if(partition.PartitionNumber > 0 && partition.PartitionType != PartitionType.Extended)
                    {
                        partitions.Add(partition);
                    }
                }
                if(partitions.Count > 0)
                {
                    partitions.Sort(Comparation);
                }
                return new ReadOnlyCollection<IPartition>(partitions);
            }
        }
        /// <summary>
        /// Holds at most one entry: the partition that starts last, and only when its FileSystem is
        /// NTFS. Otherwise the collection is empty.
        /// </summary>
        public ReadOnlyCollection<IPartition> ExpandablePartitions
        {
            get
            {
                var partitions = new List<IPartition>();
                IPartition lastPartition = null;
                foreach(IPartition partition in OnlyPartitions)
                {
                    lastPartition = partition;
                }
                if(lastPartition != null)
                {
                    if(lastPartition.FileSystem == FileSystemType.NTFS)
                    {
                        partitions.Add(lastPartition);
                    }
                }
                return new ReadOnlyCollection<IPartition>(partitions);
            }
        }
        #endregion

        #region Internal Fields
        internal IDiskGeometry internalDiskGeometry { get { return _diskGeometry; } set { _diskGeometry = value; } }
        /// <summary>
        /// Assigning this replaces the list reference that all the views read.
        /// </summary>
        internal List<IPartition> internalPartitions { get { return _partitions; } set { _partitions = value; } }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Entries of a disk type sort first. Any other entry, x or y, is ordered by
        /// StartingOffset. A null sorts after a non-null, and two nulls compare equal.
        /// </summary>
        private int Comparation(IPartition x, IPartition y)
        {
            if(x != null && y != null)
            {
                if(x.PartitionType == PartitionType.DiskInitialized || x.PartitionType == PartitionType.DiskUninitialized)
                {
                    return -1;
                }
                if(y.PartitionType == PartitionType.DiskInitialized || y.PartitionType == PartitionType.DiskUninitialized)
                {
                    return 1;
                }
                return x.StartingOffset.CompareTo(y.StartingOffset);
            }
            if(x == null && y == null)
            {
                return 0;
            }
            if(x != null)
            {
                return -1;
            }
            return 1;
        }

        private bool IsUnix
        {
            get { return Environment.OSVersion.Platform == PlatformID.Unix; }
        }
        #endregion

        #region Public Fields

        public bool MaxPrimaryPartitionsReached { get { return _maxPrimaryPartitionsReached; } set { _maxPrimaryPartitionsReached = value; } }
        public int PrimaryPartitionsLeft { get { return _primaryPartitionsLeft; } set { _primaryPartitionsLeft = value; } }
        /// <summary>
        /// Works from the last partition by starting offset; a logical or extended last partition
        /// means free space lies inside the container. With the maximum reached, the result is
        /// Logical only if that last partition is in the container, otherwise empty. Below the
        /// maximum, with no extended or logical partition anywhere, the result is Primary and
        /// Extended. If one exists, the result is Logical when it is last and Primary otherwise.
        /// For example, Primary, Primary, Extended (last) gives Logical. With extended partitions
        /// disallowed, the result is Primary alone. An empty disk also gives Primary alone.
        /// </summary>
        public ReadOnlyCollection<PartitionType> PartitionTypesPossibleToCreate
        {
            get
            {
                var typesAvailable = new List<PartitionType>();
                if(OnlyPartitions.Count > 0)
                {
                    // Each OnlyPartitions read builds and sorts a new list, so index Count - 1 is
                    // the partition that starts last.
                    IPartition lastPartition = OnlyPartitions[OnlyPartitions.Count - 1];
                    bool lastPartitionExtended = lastPartition.PartitionType == PartitionType.Extended || lastPartition.PartitionType == PartitionType.Logical;
                    bool isExtendedPartitionAnywhere = false;
                    if(MaxPrimaryPartitionsReached)
                    {
                        if(lastPartitionExtended)
                        {
                            typesAvailable.Add(PartitionType.Logical);
                        }
                    }
                    else
                    {
                        foreach(IPartition partition in OnlyPartitions)
                        {
                            if(partition.PartitionType == PartitionType.Extended || partition.PartitionType == PartitionType.Logical)
                            {
                                isExtendedPartitionAnywhere = true;
                            }
                        }
                        if(ExtendedPartitionsAllowed)
                        {
                            if(isExtendedPartitionAnywhere)
                            {
                                if(lastPartitionExtended)
                                {
                                    typesAvailable.Add(PartitionType.Logical);
                                }
                                else
                                {
                                    typesAvailable.Add(PartitionType.Primary);
                                }
                            }
                            else
                            {
                                typesAvailable.Add(PartitionType.Primary);
                                typesAvailable.Add(PartitionType.Extended);
                            }
                        }
                        else
                        {
                            typesAvailable.Add(PartitionType.Primary);
                        }
                    }
                }
                else // no partitions yet
                {
                    typesAvailable.Add(PartitionType.Primary);
                }
                return new ReadOnlyCollection<PartitionType>(typesAvailable);
            }
        }
        public bool ExtendedPartitionsAllowed { get { return _extendedPartitionsAllowed; } set { _extendedPartitionsAllowed = value; } }
        /// <summary>
        /// The number in the device path, for example 3 for the third physical drive path.
        /// </summary>
        public int PhysicalDeviceIndex { get { return _physicalDeviceIndex; } set { _physicalDeviceIndex = value; } }
        #endregion
    }
}
