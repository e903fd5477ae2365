/*
 * Declares the P/Invoke entry points into ntdll, kernel32 and shell32, together with the enums,
 * flag sets and structs that these calls read and write. The NT calls return an NTSTATUS that
 * callers test with NtStatus, while the kernel32 calls report failure through their return value
 * and the last Win32 error. The structs mirror the native layouts so that Marshal can copy them,
 * and several structs parse query buffers at fixed byte offsets. I/O control codes are either
 * built by CTL_CODE or given as constants. The drive layout class reads a native layout, lets its
 * entries be replaced, and writes it back into new native memory that the caller frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SystemApiWrapper
{
    /// <summary>
    /// Windows system calls (ntdll, kernel32, shell32) of the Windows branches. They are only
    /// declared here; on Linux the code takes the LinuxFunctions branches.
    /// </summary>
    internal static class WindowsFunctions
    {
        /// <summary>
        /// A handle is valid unless it is null or INVALID_HANDLE_VALUE (also used for Linux file
        /// descriptors).
        /// </summary>
        public static bool IsValidHandle(IntPtr handle)
        {
            // new IntPtr(-1) has all bits set in both 32- and 64-bit processes, so the same test
            // matches INVALID_HANDLE_VALUE and a -1 file descriptor.
            return handle != IntPtr.Zero && handle != new IntPtr(-1);
        }

        #region ntdll
        /// <summary>
        /// The ntdll calls return their NTSTATUS directly instead of setting a last error, so
        /// callers test the result with NtStatus.IsSuccess or IsError; Marshal.GetLastWin32Error
        /// holds nothing about them.
        /// </summary>
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtCreateFile(out IntPtr handle, NativeFileAccess access, ref NativeObjectAttributes objectAttributes, out NativeIoStatusBlock ioStatus, ref long allocationSize, NativeFileAttributes fileAttributes, NativeFileShareMode share, NativeNtCreateFileDisposition disposition, NativeNtCreateOptions options, IntPtr eaBuffer, int eaLength);
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtQueryVolumeInformationFile(IntPtr handle, out NativeIoStatusBlock ioStatus, IntPtr buffer, int length, NativeFsInformationClass informationClass);
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtDeviceIoControlFile(IntPtr handle, IntPtr evnt, IntPtr apcRoutine, IntPtr apcContext, out NativeIoStatusBlock ioStatus, uint ioControlCode, IntPtr inputBuffer, int inputLength, IntPtr outputBuffer, int outputLength);
        /// <summary>
        /// byteOffset points to a 64-bit offset; IntPtr.Zero instead reads at the current position
        /// of a handle opened for synchronous I/O.
        /// </summary>
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtReadFile(IntPtr handle, IntPtr evnt, IntPtr apcRoutine, IntPtr apcContext, out NativeIoStatusBlock ioStatus, IntPtr buffer, int length, IntPtr byteOffset, IntPtr key);
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtClose(IntPtr handle);
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtOpenDirectoryObject(out IntPtr handle, NativeDirectoryAccess access, ref NativeObjectAttributes objectAttributes);
        /// <summary>
        /// context is an in/out cursor: hand the returned value back to continue the enumeration,
        /// or set restartScan to begin again. Each bool is marshaled as one byte to match the
        /// native BOOLEAN parameters.
        /// </summary>
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtQueryDirectoryObject(IntPtr handle, IntPtr buffer, int length, [MarshalAs(UnmanagedType.U1)] bool returnSingleEntry, [MarshalAs(UnmanagedType.U1)] bool restartScan, ref int context, out int returnLength);
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtOpenSymbolicLinkObject(out IntPtr handle, NativeSymbolicLinkAccess access, ref NativeObjectAttributes objectAttributes);
        /// <summary>
        /// target must already hold a Buffer and a MaximumLength in bytes for the call to fill;
        /// returnLength reports the bytes needed when the buffer is too small.
        /// </summary>
        [DllImport("ntdll.dll")]
        public static extern NtStatusEnum NtQuerySymbolicLinkObject(IntPtr handle, ref UnicodeString target, out int returnLength);
        #endregion

        #region kernel32, shell32
        /// <summary>
        /// SetLastError = true on the kernel32 imports keeps the Win32 error for
        /// Marshal.GetLastWin32Error after a false or invalid-handle result. FindFirstVolume
        /// returns INVALID_HANDLE_VALUE on failure, and its handle is closed with FindVolumeClose.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr FindFirstVolume(StringBuilder volumeName, int length);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool FindNextVolume(IntPtr findHandle, StringBuilder volumeName, int length);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FindVolumeClose(IntPtr findHandle);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool GetVolumePathNamesForVolumeName(string volumeName, StringBuilder pathNames, uint length, ref uint returnLength);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr handle, uint ioControlCode, IntPtr inBuffer, uint inLength, IntPtr outBuffer, uint outLength, ref uint bytesReturned, IntPtr overlapped);
        /// <summary>
        /// moveMethod is FILE_BEGIN (0), FILE_CURRENT (1) or FILE_END (2); newPointer receives the
        /// resulting absolute offset.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetFilePointerEx(IntPtr handle, long distance, ref long newPointer, uint moveMethod);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(IntPtr handle, IntPtr buffer, int length, ref int bytesRead, IntPtr overlapped);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool WriteFile(IntPtr handle, IntPtr buffer, int length, ref int bytesWritten, IntPtr overlapped);
        /// <summary>
        /// On failure this returns INVALID_HANDLE_VALUE, not zero, which is why callers test the
        /// result with IsValidHandle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(string fileName, NativeFileAccess access, NativeFileShareMode share, IntPtr securityAttributes, NativeCreateFileDisposition disposition, NativeCreateFileFlagsAndAttributes flags, IntPtr templateFile);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool DefineDosDevice(uint flags, string deviceName, string targetPath);
        /// <summary>
        /// This overload takes the target as a raw pointer, so a caller can pass IntPtr.Zero or a
        /// buffer it builds itself instead of a marshaled string.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool DefineDosDevice(uint flags, string deviceName, IntPtr targetPath);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);
        /// <summary>
        /// SHChangeNotify reports no error; item1 is marshaled as a Unicode path, which matches
        /// SHCNF_PATH.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern void SHChangeNotify(NativeSHChangeNotifyEventIds eventId, NativeSHChangeNotifyFlags flags, string item1, IntPtr item2);
        #endregion
    }

    internal static class NativeWindowsIoControlsCode
    {
        /// <summary>
        /// The CTL_CODE macro; of the access only the FILE_READ_ACCESS/FILE_WRITE_ACCESS bits
        /// count.
        /// </summary>
        public static uint CTL_CODE(NativeFileDevice deviceType, uint function, NativeFileAccess access, NativeMethod method)
        {
            // Example: device type 7, function 1, Read access (bit value 1) and BUFFERED give (7
            // << 16) | (1 << 14) | (1 << 2) | 0 = 0x74004, the value of DiskGetPartitionInfo.
            // GenericRead (0x120089) masks to 1 and GenericWrite (0x120116) masks to 2, so each
            // composite yields the same bits as Read or Write.
            return ((uint)deviceType << 16) | (((uint)access & 3) << 14) | (function << 2) | (uint)method;
        }
    }

    internal static class NativeIos
    {
        public enum FileIoControlCode : uint
        {
            /// <summary>
            /// 0x00070000 is CTL_CODE with device type 7, function 0, no access bits and BUFFERED;
            /// 0x00074004 differs only by Read access and function 1.
            /// </summary>
            DiskGetDriveGeometry = 0x00070000,
            DiskGetPartitionInfo = 0x00074004,
        }
    }

    internal enum NativeIoControlCode : uint
    {
        IOCTL_DISK_GET_DRIVE_LAYOUT = 0x0007400C,
        IOCTL_DISK_UPDATE_PROPERTIES = 0x00070140,
        /// <summary>
        /// Its access bits are 3 (0xC000 = 3 &lt;&lt; 14), which CTL_CODE produces only from an
        /// access that holds both Read and Write; the other two codes carry Read (0x4000) or no
        /// access bits.
        /// </summary>
        IOCTL_DISK_SET_DRIVE_LAYOUT_EX = 0x0007C054,
    }

    /// <summary>
    /// Selects which structure NtQueryVolumeInformationFile writes into its buffer: the volume,
    /// size and attribute layouts parsed below.
    /// </summary>
    internal enum NativeFsInformationClass
    {
        FileFsVolumeInformation = 1,
        FileFsSizeInformation = 3,
        FileFsAttributeInformation = 5,
    }

    /// <summary>
    /// Has no named values; callers cast a device type number to it for CTL_CODE, which shifts it
    /// into bits 16 and up.
    /// </summary>
    internal enum NativeFileDevice : uint { }

    internal enum NativeMethod : uint
    {
        BUFFERED = 0,
    }

    internal enum NativeDirectoryAccess : uint
    {
        Query = 0x0001,
    }

    internal enum NativeSymbolicLinkAccess : uint
    {
        Query = 0x0001,
    }

    [Flags]
    internal enum NativeFileShareMode : uint
    {
        /// <summary>
        /// ReadWrite lets other handles keep reading and writing the same device while this handle
        /// is open; None asks for exclusive access.
        /// </summary>
        None = 0,
        FILE_SHARE_READ = 1,
        FILE_SHARE_WRITE = 2,
        ReadWrite = FILE_SHARE_READ | FILE_SHARE_WRITE,
    }

    internal enum NativeNtCreateFileDisposition : uint
    {
        Open = 1,
        OPEN = Open,
        FILE_OPEN = Open,
    }

    [Flags]
    internal enum NativeNtCreateOptions : uint
    {
        FILE_WRITE_THROUGH = 0x0002,
        SequentialOnly = 0x0004,
        /// <summary>
        /// SynchronousIoNonAlert makes I/O wait until it completes and keeps a file position; NT
        /// requires the handle to be opened with Synchronize access for it.
        /// </summary>
        SynchronousIoNonAlert = 0x0020,
        OpenReparsePoint = 0x00200000,
        FILE_SEQUENTIAL_ONLY = SequentialOnly,
        FILE_SYNCHRONOUS_IO_NONALERT = SynchronousIoNonAlert,
        FILE_OPEN_REPARSE_POINT = OpenReparsePoint,
    }

    [Flags]
    internal enum NativeObjectFlags : uint
    {
        CaseInsensitive = 0x0040,
        KernelHandle = 0x0200,
        OBJ_CASE_INSENSITIVE = CaseInsensitive,
        OBJ_KERNEL_HANDLE = KernelHandle,
    }

    [Flags]
    internal enum NativeFileAttributes : uint
    {
        Normal = 0x0080,
        FILE_ATTRIBUTE_NORMAL = Normal,
    }

    internal enum NativeCreateFileDisposition : uint
    {
        /// <summary>
        /// OpenExisting fails when the device or file is absent, rather than creating it.
        /// </summary>
        OpenExisting = 3,
    }

    [Flags]
    internal enum NativeCreateFileFlagsAndAttributes : uint
    {
        /// <summary>
        /// With NoBuffering, Windows requires offsets, lengths and buffer addresses of reads and
        /// writes to be aligned to the sector size.
        /// </summary>
        NoBuffering = 0x20000000,
    }

    internal enum NativeSHChangeNotifyEventIds : int
    {
        /// <summary>
        /// These events tell the shell that a drive was removed or added; the drive's path goes in
        /// item1 of SHChangeNotify.
        /// </summary>
        SHCNE_DRIVEREMOVED = 0x00000080,
        SHCNE_DRIVEADD = 0x00000100,
    }

    internal enum NativeSHChangeNotifyFlags : uint
    {
        /// <summary>
        /// SHCNF_PATHW: the item is a Unicode path.
        /// </summary>
        SHCNF_PATH = 0x0005,
    }

    /// <summary>
    /// UNICODE_STRING; Length and MaximumLength in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct UnicodeString
    {
        /// <summary>
        /// Length counts the text without its terminating null, while MaximumLength is the full
        /// size of the buffer.
        /// </summary>
        public ushort Length;
        public ushort MaximumLength;
        public IntPtr Buffer;

        public override string ToString()
        {
            // A Length of 10 bytes gives 5 characters; a zero Buffer yields an empty string
            // instead of a read at address zero.
            return Buffer == IntPtr.Zero ? String.Empty : Marshal.PtrToStringUni(Buffer, Length / 2);
        }
    }

    /// <summary>
    /// OBJECT_ATTRIBUTES; the name is kept in native memory for the handle's lifetime.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeObjectAttributes
    {
        /// <summary>
        /// The field order and types follow OBJECT_ATTRIBUTES, so Sequential layout gives the
        /// native offsets; length must hold the struct's own size.
        /// </summary>
        private int length;
        private IntPtr rootDirectory;
        private IntPtr objectName;
        private NativeObjectFlags attributes;
        private IntPtr securityDescriptor;
        private IntPtr securityQualityOfService;

        public NativeObjectAttributes(string name, NativeObjectFlags flags, IntPtr root)
        {
            // For a 7-character name, Length is 14 and MaximumLength is 16, which covers the null
            // that StringToHGlobalUni appends. objectName points to a native copy of this
            // descriptor, so copies of the struct share the same name memory.
            var text = new UnicodeString();
            text.Buffer = Marshal.StringToHGlobalUni(name);
            text.Length = (ushort)(name.Length * 2);
            text.MaximumLength = (ushort)(text.Length + 2);
            length = Marshal.SizeOf(typeof(NativeObjectAttributes));
            // A root of IntPtr.Zero means the name is absolute in the object namespace; a
            // directory handle makes the name relative to that directory.
            rootDirectory = root;
            objectName = StructCustomMarshaler<UnicodeString>.FromManagedObject(text);
            attributes = flags;
            securityDescriptor = IntPtr.Zero;
            securityQualityOfService = IntPtr.Zero;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeIoStatusBlock
    {
        /// <summary>
        /// Status is pointer-sized because the native IO_STATUS_BLOCK overlays it with a pointer;
        /// Information often holds the byte count of a read or query.
        /// </summary>
        public IntPtr Status;
        public IntPtr Information;
    }

    /// <summary>
    /// OBJECT_DIRECTORY_INFORMATION.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ObjectDirectoryInformation
    {
        /// <summary>
        /// Both names point into native memory, so ObjectName must be read while the buffer that
        /// NtQueryDirectoryObject filled is still allocated.
        /// </summary>
        private UnicodeString name;
        private UnicodeString typeName;

        public string ObjectName { get { return name.ToString(); } }
    }

    /// <summary>
    /// FILE_FS_ATTRIBUTE_INFORMATION: the name's length at offset 8, the name at 12.
    /// </summary>
    internal struct NativeFileFsAttributeInformation
    {
        public string FileSystemName;

        public static NativeFileFsAttributeInformation FromPtr(IntPtr pointer)
        {
            var info = new NativeFileFsAttributeInformation();
            // Offsets 0 and 4 hold the attributes and the maximum component name length. A byte
            // length of 8 at offset 8 reads 4 characters starting at offset 12.
            info.FileSystemName = Marshal.PtrToStringUni(pointer + 12, Marshal.ReadInt32(pointer, 8) / 2);
            return info;
        }
    }

    /// <summary>
    /// FILE_FS_VOLUME_INFORMATION: the label's length at offset 12, the label at 18.
    /// </summary>
    internal struct NativeFileFsVolumeInformation
    {
        public string VolumeLabel;

        public static NativeFileFsVolumeInformation FromPtr(IntPtr pointer)
        {
            var info = new NativeFileFsVolumeInformation();
            // Offset 0 holds an 8-byte creation time and offset 8 the serial number. A one-byte
            // flag at offset 16 puts the label at the next even offset, 18, and a length of 10
            // bytes reads 5 characters.
            info.VolumeLabel = Marshal.PtrToStringUni(pointer + 18, Marshal.ReadInt32(pointer, 12) / 2);
            return info;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeFileFsSizeInformation
    {
        /// <summary>
        /// The volume's total bytes are TotalAllocationUnits × SectorsPerAllocationUnit ×
        /// BytesPerSector, for example 1000 × 8 × 512 = 4,096,000.
        /// </summary>
        public long TotalAllocationUnits;
        public long AvailableAllocationUnits;
        public uint SectorsPerAllocationUnit;
        public uint BytesPerSector;
    }

    /// <summary>
    /// PARTITION_INFORMATION.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativePartitionInformation
    {
        /// <summary>
        /// Offsets and lengths are in bytes. Under Sequential layout the 28 bytes of fields are
        /// padded to 32 to keep the longs 8-byte aligned, so each entry takes 32 bytes in an array.
        /// </summary>
        public long _StartingOffset;
        public long _PartitionLength;
        public uint _HiddenSectors;
        public uint _PartitionNumber;
        public byte _PartitionType;
        /// <summary>
        /// U1 makes each bool one byte to match the native BOOLEAN; the default 4-byte bool
        /// marshaling would shift the fields that follow and change the struct's size.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool _BootIndicator;
        [MarshalAs(UnmanagedType.U1)]
        public bool _RecognizedPartition;
        [MarshalAs(UnmanagedType.U1)]
        public bool _RewritePartition;
    }

    /// <summary>
    /// DRIVE_LAYOUT_INFORMATION without its entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeDriveLayoutInformation
    {
        /// <summary>
        /// This is the 8-byte header; PartitionCount entries follow it directly in native memory.
        /// </summary>
        public uint PartitionCount;
        public uint Signature;
    }

    /// <summary>
    /// A drive layout (count, signature, entries) read from and written to native memory.
    /// </summary>
    internal class NativeDriveLayoutInformationEx
    {
        private readonly NativeDriveLayoutInformation _layout;
        private readonly List<NativePartitionInformation> _entries = new List<NativePartitionInformation>();

        public NativeDriveLayoutInformationEx(IntPtr pointer)
        {
            // pointer must cover the header plus PartitionCount entries; entry i is read at 8 + 32
            // × i bytes, so entry 2 is read at offset 72.
            _layout = StructCustomMarshaler<NativeDriveLayoutInformation>.FromNativePtr(pointer);
            int entrySize = Marshal.SizeOf(typeof(NativePartitionInformation));
            for (int i = 0; i < _layout.PartitionCount; i++)
                _entries.Add(StructCustomMarshaler<NativePartitionInformation>.FromNativePtr(pointer + Marshal.SizeOf(typeof(NativeDriveLayoutInformation)) + i * entrySize));
        }

        public List<NativePartitionInformation> PartitionEntries { get { return _entries; } }

        public void Modify(int index, NativePartitionInformation entry)
        {
            // Replaces an entry in place; the List indexer throws ArgumentOutOfRangeException for
            // an index outside 0 to Count − 1.
            _entries[index] = entry;
        }

        public int NativeSize()
        {
            // Four entries give 8 + 4 × 32 = 136 bytes.
            return Marshal.SizeOf(typeof(NativeDriveLayoutInformation)) + _entries.Count * Marshal.SizeOf(typeof(NativePartitionInformation));
        }

        /// <summary>
        /// Returns the layout in native memory; the caller frees it with Marshal.FreeHGlobal.
        /// </summary>
        public IntPtr ToNativeDriveLayoutInformation()
        {
            IntPtr pointer = Marshal.AllocHGlobal(NativeSize());
            // fDeleteOld is false because freshly allocated memory holds no earlier structure to
            // release. The entries go to the same offsets that the constructor reads from, so the
            // layout round-trips.
            Marshal.StructureToPtr(_layout, pointer, false);
            int entrySize = Marshal.SizeOf(typeof(NativePartitionInformation));
            for (int i = 0; i < _entries.Count; i++)
                Marshal.StructureToPtr(_entries[i], pointer + Marshal.SizeOf(typeof(NativeDriveLayoutInformation)) + i * entrySize, false);
            return pointer;
        }
    }

    /// <summary>
    /// Boot sector of a FAT volume with the BIOS parameter block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Fat32BootSector
    {
        /// <summary>
        /// The 11 bytes of jump instruction and OEM name stay in the layout even though they are
        /// private, so BpbBytesPerSector lands at offset 11. Pack = 1 keeps each following field at
        /// its on-disk offset, ending with FatSize32 at offset 36.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        private byte[] JumpAndOemName;
        public ushort BpbBytesPerSector;
        public byte BpbSectorsPerCluster;
        public ushort BpbReservedSectorsCount;
        public byte BpbFatCount;
        public ushort BpbMaxRootDirectoriesCount;
        public ushort BpbTotalSectors16;
        public byte BpbMedia;
        public ushort BpbSectorsPerFat16;
        public ushort BpbSectorsPerTrack;
        public ushort BpbHeadsCount;
        public uint BpbHiddenSectors;
        public uint BpbTotalSectors32;
        public uint FatSize32;
    }

    /// <summary>
    /// DISK_GEOMETRY.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeWindowsDiskGeometry : IDiskGeometry
    {
        /// <summary>
        /// The field order follows DISK_GEOMETRY: the 8-byte cylinder count, then the 4-byte media
        /// type and the three uint counts.
        /// </summary>
        private long _cylinders;
        private MediaType _mediaType;
        private uint _tracksPerCylinder;
        private uint _sectorsPerTrack;
        private uint _bytesPerSector;

        public MediaType MediaType { get { return _mediaType; } }
        public long Cylinders { get { return _cylinders; } }
        public uint TracksPerCylinder { get { return _tracksPerCylinder; } }
        public uint SectorsPerTrack { get { return _sectorsPerTrack; } }
        public uint BytesPerSector { get { return _bytesPerSector; } }
        /// <summary>
        /// The product is computed as a long because _cylinders is a long; for example 1000 × 255 ×
        /// 63 × 512 = 8,225,280,000 bytes, which is beyond the range of a uint.
        /// </summary>
        public long Size { get { return _cylinders * _tracksPerCylinder * _sectorsPerTrack * _bytesPerSector; } }
    }
}
