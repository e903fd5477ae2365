using System;
using System.Runtime.InteropServices;

namespace SystemApiWrapper
{
    /// <summary>
    /// libparted's PedPartitionType, in libparted's spelling and in the short one.
    /// </summary>
    [Flags]
    internal enum PedPartitionType
    {
        PED_PARTITION_NORMAL = 0x00,
        PED_PARTITION_LOGICAL = 0x01,
        PED_PARTITION_EXTENDED = 0x02,
        PED_PARTITION_FREESPACE = 0x04,
        PED_PARTITION_METADATA = 0x08,
        PED_PARTITION_PROTECTED = 0x10,
        Normal = PED_PARTITION_NORMAL,
        Logical = PED_PARTITION_LOGICAL,
        Extended = PED_PARTITION_EXTENDED,
    }

    /// <summary>
    /// libparted's PedPartitionFlag (only the flags that are used).
    /// </summary>
    internal enum PedPartitionFlag
    {
        BOOT = 1,
    }

    /// <summary>
    /// libparted's PedCHSGeometry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeLinuxPedCHSGeometry
    {
        public int cylinders;
        public int heads;
        public int sectors;
    }

    /// <summary>
    /// View of libparted's PedDevice.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeLinuxPedDevice
    {
        private IntPtr next;
        private IntPtr model;
        private IntPtr path;
        private int type;
        private long sector_size;
        private long phys_sector_size;
        private long length;
        private int open_count;
        private int read_only;
        private int external_mode;
        private int dirty;
        private int boot_dirty;
        private NativeLinuxPedCHSGeometry hw_geom;
        private NativeLinuxPedCHSGeometry bios_geom;
        private short host;
        private short did;
        private IntPtr arch_specific;

        public string Model { get { return Marshal.PtrToStringAnsi(model); } }
        public string Path { get { return Marshal.PtrToStringAnsi(path); } }
        public long LogicalSectorSize { get { return sector_size; } }
        public long LengthInSectors { get { return length; } }
        public bool ReadyOnly { get { return read_only != 0; } }
        public NativeLinuxPedCHSGeometry HW_Geometry { get { return hw_geom; } }
    }

    /// <summary>
    /// View of libparted's PedDisk.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeLinuxPedDisk
    {
        /// <summary>
        /// libparted's PedDiskFlag (only the flags that are used).
        /// </summary>
        public enum PedDiskFlag
        {
            PED_DISK_CYLINDER_ALIGNMENT = 1,
        }

        private IntPtr dev;
        private IntPtr type;
        private IntPtr block_sizes;
        private IntPtr part_list;
        private IntPtr disk_specific;
        private int needs_clobber;
        private int update_mode;

        public NativeLinuxPedDevice Device { get { return StructCustomMarshaler<NativeLinuxPedDevice>.FromNativePtr(dev); } }
    }

    /// <summary>
    /// libparted's PedGeometry (sectors). Dev stays the device pointer, which
    /// ped_constraint_exact needs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeLinuxPedGeometry
    {
        private IntPtr dev;
        private long start;
        private long length;
        private long end;

        public NativeLinuxPedGeometry(IntPtr device, long start, long length)
        {
            this.dev = device;
            this.start = start;
            this.length = length;
            this.end = start + length - 1;
        }

        public long Start { get { return start; } }
        public long Length { get { return length; } }
        public long End { get { return end; } }
    }

    /// <summary>
    /// View of libparted's PedFileSystemType.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeLinuxPedFileSystemType
    {
        private IntPtr next;
        private IntPtr name;

        /// <summary>
        /// libparted's name, e.g. "ntfs", "fat32"; null where no file system was found.
        /// </summary>
        public string Name { get { return Marshal.PtrToStringAnsi(name); } }
    }

    /// <summary>
    /// View of libparted's PedPartition.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeLinuxPedPartition
    {
        private IntPtr prev;
        private IntPtr next;
        private IntPtr disk;
        private NativeLinuxPedGeometry geom;
        private int num;
        private PedPartitionType type;
        private IntPtr fs_type;
        private IntPtr part_list;
        private IntPtr disk_specific;

        public IntPtr NativeDisk { get { return disk; } }
        public NativeLinuxPedDisk Disk { get { return StructCustomMarshaler<NativeLinuxPedDisk>.FromNativePtr(disk); } }
        public NativeLinuxPedGeometry PartitionGeometry { get { return geom; } }
        /// <summary>
        /// Partition number; -1 for free space and metadata.
        /// </summary>
        public int PartitionNumber { get { return num; } }
        public PedPartitionType PartitionType { get { return type; } }
        public NativeLinuxPedFileSystemType FilesystemType
        {
            get { return fs_type == IntPtr.Zero ? new NativeLinuxPedFileSystemType() : StructCustomMarshaler<NativeLinuxPedFileSystemType>.FromNativePtr(fs_type); }
        }
    }

    /// <summary>
    /// Geometry of a Linux disk, from libparted's device.
    /// </summary>
    internal class NativeLinuxDiskGeometry : IDiskGeometry
    {
        private readonly MediaType _mediaType;
        private readonly long _cylinders;
        private readonly uint _tracksPerCylinder;
        private readonly uint _sectorsPerTrack;
        private readonly uint _bytesPerSector;
        private readonly long _size;

        public NativeLinuxDiskGeometry(MediaType mediaType, long cylinders, uint tracksPerCylinder, uint sectorsPerTrack, uint bytesPerSector, long size)
        {
            _mediaType = mediaType;
            _cylinders = cylinders;
            _tracksPerCylinder = tracksPerCylinder;
            _sectorsPerTrack = sectorsPerTrack;
            _bytesPerSector = bytesPerSector;
            _size = size;
        }

        public MediaType MediaType { get { return _mediaType; } }
        public long Cylinders { get { return _cylinders; } }
        public uint TracksPerCylinder { get { return _tracksPerCylinder; } }
        public uint SectorsPerTrack { get { return _sectorsPerTrack; } }
        public uint BytesPerSector { get { return _bytesPerSector; } }
        /// <summary>
        /// The device's size in bytes (the C/H/S product of a loop device or a large disk is not
        /// its size).
        /// </summary>
        public long Size { get { return _size; } }
    }
}
