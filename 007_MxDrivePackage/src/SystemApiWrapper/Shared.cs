using System;
using System.Runtime.InteropServices;

namespace SystemApiWrapper
{
    /// <summary>
    /// Geometry of a hard disk.
    /// </summary>
    public interface IDiskGeometry
    {
        uint TracksPerCylinder { get; }
        uint BytesPerSector { get; }
        /// <summary>
        /// Size of the disk in bytes.
        /// </summary>
        long Size { get; }
    }

    /// <summary>
    /// Media type of a disk (Windows' MEDIA_TYPE values).
    /// </summary>
    public enum MediaType
    {
        FixedMedia = 12,
    }

    /// <summary>
    /// Copies structures between native memory and managed values.
    /// </summary>
    internal static class StructCustomMarshaler<T> where T : struct
    {
        public static T FromNativePtr(IntPtr pointer)
        {
            return (T)Marshal.PtrToStructure(pointer, typeof(T));
        }

        /// <summary>
        /// Returns a copy in native memory; the caller frees it with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr FromManagedObject(T value)
        {
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(value, pointer, false);
            return pointer;
        }
    }

    /// <summary>
    /// Access rights. GenericRead and GenericWrite are FILE_GENERIC_READ and FILE_GENERIC_WRITE,
    /// which DiskStream also tests for to open a Linux device read-only or read-write.
    /// </summary>
    [Flags]
    internal enum NativeFileAccess : uint
    {
        Read = 0x0001,
        Write = 0x0002,
        ReadAttributes = 0x0080,
        ReadControl = 0x20000,
        ReadAccessControl = ReadControl,
        Synchronize = 0x100000,
        GenericRead = 0x120089,
        GenericWrite = 0x120116,
        SYNCHRONIZE = Synchronize,
        GENERIC_WRITE = 0x40000000,
        GENERIC_READ = 0x80000000,
    }

    /// <summary>
    /// NTSTATUS values that are tested for.
    /// </summary>
    internal enum NtStatusEnum : uint
    {
        NotImplemented = 0xC0000002,
        NotSupported = 0xC00000BB,
    }

    internal static class NtStatus
    {
        /// <summary>
        /// Success and information values (severity 0 and 1).
        /// </summary>
        public static bool IsSuccess(NtStatusEnum status)
        {
            return (uint)status < 0x80000000u;
        }

        /// <summary>
        /// Error values (severity 3).
        /// </summary>
        public static bool IsError(NtStatusEnum status)
        {
            return (uint)status >= 0xC0000000u;
        }
    }
}
